using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The.One.battleMgr.deploymentMgr: plays the player's paid card. The card shows large
/// with a button over each lane it can go to; a lane tap plays it there (a card that needs no lane
/// plays on any lane tap), cancel puts it back.</summary>
public class DeploymentMgr : MonoBehaviour
{
	public UIButton laneAButton;
	public UIButton laneBButton;
	public UIButton laneCButton;
	public UIButton cancelButton;

	private CombatCard _combatCard;

	/// <summary>
	/// Shows the card being played and the lanes it may take; the hand and the dashboard wait
	/// meanwhile.
	/// </summary>
	public void ShowLaneButtons(CombatCard combatCard)
	{
		_combatCard = combatCard;
		The.One.battleMgr.cardPileMgr.selectedCardGO = combatCard.gameObject;
		The.One.battleMgr.cardHand.DisableAllCards();
		The.One.battleMgr.dashboard.DisableAll();
		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardPlay);
		The.One.expandedCard.Show(combatCard.card, true, true);

		ShowLaneButton(laneAButton, LaneID.A);
		ShowLaneButton(laneBButton, LaneID.B);
		ShowLaneButton(laneCButton, LaneID.C);
		Util.CenterOnParent(cancelButton.gameObject);
	}

	/// <summary>
	/// A troop cannot go into a lane sealed against the player; a tactic may target any lane.
	/// </summary>
	private void ShowLaneButton(UIButton laneButton, LaneID laneID)
	{
		Card card = _combatCard.card;
		if (card.role != CardRole.Tactic && !card.HasAbility("PHALANX") && The.One.battleMgr.battlefield.IsLaneSealed(Team.BlueTeam, laneID))
		{
			Util.MoveOffParent(laneButton.gameObject);
			return;
		}
		Vector3 midway = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.Midway].transform.position;
		laneButton.transform.position = new Vector3(midway.x, midway.y, laneButton.transform.position.z);
	}

	public void HideLaneButtons()
	{
		Util.MoveOffParent(laneAButton.gameObject);
		Util.MoveOffParent(laneBButton.gameObject);
		Util.MoveOffParent(laneCButton.gameObject);
		Util.MoveOffParent(cancelButton.gameObject);
	}

	public void LaneATapped()
	{
		LaneTapped(LaneID.A);
	}

	public void LaneBTapped()
	{
		LaneTapped(LaneID.B);
	}

	public void LaneCTapped()
	{
		LaneTapped(LaneID.C);
	}

	/// <summary>
	/// Puts the card back in the hand unplayed.
	/// </summary>
	public void CancelTapped()
	{
		if (_combatCard == null)
		{
			return;
		}
		_combatCard = null;
		HideLaneButtons();
		The.One.expandedCard.Hide();
		The.One.battleMgr.cardPileMgr.selectedCardGO = null;
		EnableControls();
	}

	private void LaneTapped(LaneID laneID)
	{
		if (_combatCard == null)
		{
			return;
		}
		CombatCard combatCard = _combatCard;
		_combatCard = null;
		HideLaneButtons();
		The.One.expandedCard.Hide();
		StartCoroutine(DeployLoop(combatCard, laneID));
	}

	/// <summary>
	/// The card leaves the hand for the discard pile and takes effect. A tactic reports its own
	/// use (Tactics.Execute); a troop's use is reported here the same way: medals, score, the
	/// calculator's spent numerals, the tutorial, the autosave and the controls.
	/// </summary>
	private IEnumerator DeployLoop(CombatCard combatCard, LaneID laneID)
	{
		Card card = combatCard.card;
		The.One.battleMgr.cardHand.Discard(combatCard.gameObject);

		if (card.role == CardRole.Tactic)
		{
			if (card.troopType == Troop.Type.Instant || card.troopType == Troop.Type.AllLanes)
			{
				yield return StartCoroutine(The.One.battleMgr.tactics.Execute(card, LaneID.LENGTH));
			}
			else
			{
				yield return StartCoroutine(The.One.battleMgr.tactics.Execute(card, laneID));
			}
		}
		else
		{
			if (card.HasAbility("PHALANX"))
			{
				yield return StartCoroutine(The.One.battleMgr.battlefield.DeployPhalanx(card));
			}
			else
			{
				yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(card, laneID, Team.None));
			}

			The.One.medalMgr.CardSuccessfullyUsedEventHandler(card);
			The.One.battleMgr.scoreMgr.CardSuccessfullyUsedEventHandler(card);
			The.One.battleMgr.calcLogic.CardSuccessfullyUsedEventHandler(card);
			if (The.One.gameMgr.isTutorial)
			{
				The.One.battleMgr.tutorialMgr.CardSuccessfullyUsedEventHandler(card);
			}
			The.One.persistenceMgr.SaveGameInProgress();
			EnableControls();
		}

		The.One.battleMgr.cardPileMgr.selectedCardGO = null;
	}

	/// <summary>
	/// As after a tactic: the dashboard while the deployment phase lasts, the numerals and the
	/// hand, unless the on-rails tutorial holds them.
	/// </summary>
	private void EnableControls()
	{
		if (The.One.gameMgr.isOnRailsTutorial || The.One.gameMgr.isGameOver)
		{
			return;
		}
		if (The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment)
		{
			The.One.battleMgr.dashboard.EnableAll();
		}
		The.One.battleMgr.calcLogic.EnableAllNumerals();
		The.One.battleMgr.cardHand.EnableAllCards();
	}
}
