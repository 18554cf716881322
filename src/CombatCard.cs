using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Pooled card shell for the blue hand, deck editor rows, debrief loot and the expanded
/// card view. A tap on a card in the player's hand plays it when the calculator pays its cost; a
/// double tap shows it large.</summary>
public class CombatCard : MonoBehaviour
{
	public Card card;
	public bool tapEnabled;
	public bool doubleTapEnabled;
	/// <summary>Set while the card is a deck editor row: a tap moves it between deck and library.</summary>
	public bool deckEditor;
	/// <summary>XP a dropped card that the player already owns three of is worth instead.</summary>
	public int surplusValue;
	public UIButton button;
	public PackedSprite cardSprite;
	public PackedSprite skullSprite;
	public SpriteText cardNameLabel;
	public SpriteText costLabel;
	public SpriteText tacticDescriptionLabel;
	public SpriteText apValueLabel;
	public SpriteText hpValueLabel;
	public SpriteText surplusLabel;

	/// <summary>Two presses this close (seconds) are a double tap.</summary>
	const float _doubleTapThreshold = 0.5f;
	float _lastPressTime = -1f;
	bool _pickedByLastTap;

	public void Awake()
	{
		button.SetInputDelegate(InputDelegate);
	}

	/// <summary>
	/// Called as (string, bool), (string, bool, int, int) and (Card, bool, int, int): the card,
	/// whether the player already owns all its copies (a loot drop worth surplus XP), and the
	/// card's width and height; 0 keeps the size of a card in the hand.
	/// </summary>
	public void Configure(string cardName, bool copyOwned, int width = 0, int height = 0)
	{
		Configure(The.One.csvMgr.GetCard(cardName), copyOwned, width, height);
	}

	public void Configure(Card card, bool copyOwned, int width, int height)
	{
		this.card = card;
		button.width = width > 0 ? width : The.One.mainCamera.cardWidth;
		button.height = height > 0 ? height : The.One.mainCamera.cardHeight;
		button.UpdateCamera();

		surplusValue = copyOwned ? card.cost : 0;
		surplusLabel.Text = copyOwned ? "OWNED\n+" + surplusValue + " XP" : string.Empty;
		surplusLabel.gameObject.SetActive(copyOwned);

		SkullStopBlinking();
		if (!The.One.gameMgr.allCombatCards.Contains(this))
		{
			The.One.gameMgr.allCombatCards.Add(this);
		}
		Redraw();
	}

	/// <summary>
	/// Shows the card's current values: its cost may have been raised since Configure.
	/// </summary>
	public void Redraw()
	{
		cardSprite.PlayAnim(card.role.ToString());
		cardNameLabel.Text = string.IsNullOrEmpty(card.cardDisplayName) ? card.cardName : card.cardDisplayName;
		costLabel.Text = card.cost.ToString();
		if (card.role == CardRole.Tactic)
		{
			tacticDescriptionLabel.Text = card.tacticTextSmall;
			apValueLabel.Text = string.Empty;
			hpValueLabel.Text = string.Empty;
		}
		else
		{
			tacticDescriptionLabel.Text = string.Empty;
			apValueLabel.Text = card.attackPoints.ToString();
			hpValueLabel.Text = card.healthPoints.ToString();
		}
	}

	/// <summary>
	/// Back to the pool, leaving the battle's card list and dropping any tap state.
	/// </summary>
	public void Recycle()
	{
		The.One.gameMgr.allCombatCards.Remove(this);
		tapEnabled = false;
		doubleTapEnabled = false;
		deckEditor = false;
		SkullStopBlinking();
		The.One.combatCardPool.Add(gameObject);
	}

	/// <summary>A trap card in the hand blinks its skull while it hurts the player's base.</summary>
	public void SkullStartBlinking()
	{
		skullSprite.gameObject.SetActive(true);
		skullSprite.PlayAnim("skull blink");
	}

	public void SkullStopBlinking()
	{
		skullSprite.gameObject.SetActive(false);
	}

	public void InputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.PRESS)
		{
			return;
		}
		bool isDoubleTap = _lastPressTime >= 0f && ptr.activeTime - _lastPressTime <= _doubleTapThreshold;
		_lastPressTime = isDoubleTap ? -1f : ptr.activeTime;
		if (isDoubleTap)
		{
			// The first tap of a double tap may have picked the card for playing: the double tap
			// only shows it.
			if (_pickedByLastTap)
			{
				The.One.battleMgr.deploymentMgr.CancelTapped();
				_pickedByLastTap = false;
				DoubleTapped();
			}
			else if (doubleTapEnabled || deckEditor)
			{
				StopCoroutine("TapUnlessDoubled");
				DoubleTapped();
			}
		}
		else
		{
			_pickedByLastTap = false;
			if (tapEnabled && deckEditor)
			{
				StartCoroutine("TapUnlessDoubled");
			}
			else if (tapEnabled)
			{
				Tapped();
			}
		}
	}

	/// <summary>
	/// In the deck editor a press moves the card only once the double-tap time has passed without
	/// a second press: a double tap shows the card and moves nothing.
	/// </summary>
	private IEnumerator TapUnlessDoubled()
	{
		yield return new WaitForSeconds(_doubleTapThreshold);
		Tapped();
	}

	/// <summary>
	/// In the deck editor the card changes lists; in the player's hand on the player's deployment
	/// phase it is picked for playing when the calculator shows its cost.
	/// </summary>
	private void Tapped()
	{
		if (deckEditor)
		{
			The.One.deckEditor.CombatCardDeckEditorTapEventHandler(this);
			return;
		}
		if (!IsInPlayerHand())
		{
			return;
		}
		BattleMgr battleMgr = The.One.battleMgr;
		if (battleMgr.turnMgr.currentTeam != Team.BlueTeam || battleMgr.turnMgr.phase != TurnManager.Phase.Deployment
			|| battleMgr.cardPileMgr.selectedCardGO != null)
		{
			return;
		}
		if (battleMgr.calcLogic.Pays(card.cost))
		{
			battleMgr.deploymentMgr.ShowLaneButtons(this);
			_pickedByLastTap = true;
		}
		else
		{
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
		}
	}

	/// <summary>
	/// Shows the card large; in the deck editor that is its card detail state, which Escape leaves.
	/// </summary>
	private void DoubleTapped()
	{
		The.One.expandedCard.Show(card, true);
		if (deckEditor)
		{
			The.One.deckEditor.state = DeckEditor.State.CardDetail;
		}
	}

	private bool IsInPlayerHand()
	{
		return The.One.battleMgrExists && transform.parent != null && transform.parent.parent == The.One.battleMgr.cardHand.transform;
	}
}
