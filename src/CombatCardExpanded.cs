/*
 * Shows a full-screen card detail view. A card shell and one ability row per ability are popped
 * from pools and parented under positioner, and the labels are filled from the card. Any press on
 * the overlay, background, card or a row closes the view when tapEnabled is true. Hide moves the
 * view off screen and returns the rows to their pool. Each Show adds rows to _abilityGOs and only
 * Hide clears it, so every Show needs a matching Hide. The shell is kept between shows.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CombatCardExpanded : MonoBehaviour {

	private GameObject _combatCardGO;
	private CombatCard _combatCard;
	private bool _isVisible;
	/// <summary>
	/// Rows popped by Show. Hide hands them back to cardAbilityPool and empties the list.
	/// </summary>
	private List<GameObject> _abilityGOs = new List<GameObject>();


	#region Unity Array Fields

	public GameObject positioner;
	public UIButton overlayButton;
	public UIButton backgroundButton;
	public PackedSprite backgroundSprite;
	public SpriteText typeLabel;
	public SpriteText rarityLabel;
	public SpriteText ownerLabel;


	#endregion Unity Array Fields

	#region Short Accessor Properties

	/// <summary>
	/// When false, presses are ignored and the view stays open. Show sets it on every call.
	/// </summary>
	public bool tapEnabled { get; set; }
	/// <summary>
	/// Read only by Hide. When set, Hide clears the card pile's selected card; Hide then resets it
	/// to false.
	/// </summary>
	public bool aiDeploy { get; set; }
	public bool isVisible {
		get { return _isVisible; }
		set { _isVisible = value; }
	}


	#endregion Short Accessor Properties

	#region Unity Methods

	public void Awake() {
		tapEnabled = true;
		aiDeploy = false;

		overlayButton.SetInputDelegate(InputDelegate);
		backgroundButton.SetInputDelegate(InputDelegate);
	}

	public void Start() {
		EnsureCombatCard();
	}

	#endregion Unity Methods

	#region Methods

	private void EnsureCombatCard() {
		// A shell is fetched when none is held or the held one no longer sits under positioner;
		// otherwise the same shell is reused.
		if (_combatCardGO == null || _combatCardGO.transform.parent != positioner.transform) {
			_combatCardGO = The.One.combatCardPool.Pop();
			_combatCardGO.transform.parent = positioner.transform;
			_combatCardGO.transform.localPosition = new Vector3(-80, 0, -1);
			_combatCard = _combatCardGO.GetComponent<CombatCard>();
			// card may get tapped too, and that needs to close
			_combatCard.button.SetInputDelegate(InputDelegate);
			// Moves the shell and its four labels onto the expanded-view layers, then broadcasts
			// UpdateZ so every component recomputes its depth.
			_combatCardGO.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.ExpandedCardBackground;

			_combatCard.cardNameLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			_combatCard.tacticDescriptionLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			_combatCard.apValueLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			_combatCard.hpValueLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			_combatCard.gameObject.BroadcastMessage("UpdateZ");
		}
	}

	public void Show(Card card, bool showOverlay, bool deploying = false) {
		EnsureCombatCard();
		overlayButton.width = The.One.mainCamera.screenWidthMagnified + 20;
		overlayButton.height = The.One.mainCamera.screenHeightMagnified + 20;
		overlayButton.UpdateCamera();
		overlayButton.SetColor(new Color(0, 0, 0, 0.65f));
		_combatCard.Configure(card, false, 80, 79);
		// Taken out of gameMgr.allCombatCards right after Configure, so the detail shell is not in
		// that list while shown here.
		The.One.gameMgr.allCombatCards.Remove(_combatCard);

		Util.CenterOnScreen(gameObject);
		overlayButton.Hide(!showOverlay);
		backgroundSprite.PlayAnim(card.role.ToString());
		rarityLabel.Text = "RARITY:\n" + card.rarity.ToString().ToUpper();
		ownerLabel.Text = "SOURCE:\n" + card.owner.ToUpper();
		typeLabel.Text = "TYPE:\n";
		// TargetLane reads LANE and AllLanes reads INSTANT. Any other troop type shows its enum
		// name in upper case.
		if (card.troopType == Troop.Type.TargetLane) {
			typeLabel.Text += "LANE";
		} else if (card.troopType == Troop.Type.AllLanes) {
			typeLabel.Text += "INSTANT";
		} else
			typeLabel.Text += card.troopType.ToString().ToUpper();

		int count = 0;
		// CARD ICONS
		if (card.role == CardRole.Tactic) {
			GameObject cardAbilityGO = The.One.cardAbilityPool.Pop();
			CombatCardAbility ability = cardAbilityGO.GetComponent<CombatCardAbility>();

			ability.RedrawTactic(The.One.csvMgr.tacticDict[card.cardName]["big_card"]);
			ability.transform.parent = positioner.transform;
			ability.transform.localPosition = new Vector3(0, -102 , -1);
			ability.button.SetInputDelegate(InputDelegate);
			ability.abilityText.transform.localPosition = new Vector3(0, -1, -1);
			ability.abilityText.GetComponent<FixedSpriteLayer>().UpdateZ();
			_abilityGOs.Add(cardAbilityGO);
			++count;
		} else {
			foreach (string key in card.abilityValues.Keys) {
				GameObject cardAbilityGO = The.One.cardAbilityPool.Pop();
				CombatCardAbility ability = cardAbilityGO.GetComponent<CombatCardAbility>();

				ability.Redraw(card.role, key, card.abilityValues[key]);
				ability.transform.parent = positioner.transform;
				ability.transform.localPosition = new Vector3(0, -102 - count * 46, -1);
				ability.button.SetInputDelegate(InputDelegate);
				ability.abilityText.transform.localPosition = new Vector3(4, -1, -1);
				ability.abilityText.GetComponent<FixedSpriteLayer>().UpdateZ();
				_abilityGOs.Add(cardAbilityGO);
				++count;
				if (count > 5) {
					break;
				}
			}
		}

		// Caps the positioner at 62 but keeps 76 units to the top edge. A half height of 160 keeps
		// 62; a half height of 120 lowers it to 44.
		float maxScreenY = 62;
		if (The.One.mainCamera.screenHalfHeightMagnified - maxScreenY < 76) {
			maxScreenY = The.One.mainCamera.screenHalfHeightMagnified - 76;
		}
		// While deploying, presses are ignored on BlueTeam's turn and the lane selector goes 2
		// units below the cap. Otherwise the view is centred by row count with integer division:
		// four rows give (80 + 184) / 2 = 132.
		if (deploying) {
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
				tapEnabled = false;
			} else {
				tapEnabled = true;
			}
			The.One.battleMgr.battlefield.battleLanes.selectLaneSprite.transform.position = new Vector3(0, maxScreenY - 2, The.One.battleMgr.battlefield.battleLanes.selectLaneSprite.transform.localPosition.z);
		} else {
			tapEnabled = true;
			maxScreenY = (80 + (count * 46)) / 2;
		}
		positioner.transform.localPosition = new Vector3(0, maxScreenY, 0);
        // Broadcast after moving, so the new rows also recompute their depth.
        positioner.BroadcastMessage("UpdateZ");
		_isVisible = true;
	}

	/// <summary>
	/// The shell stays under positioner for the next Show; only the rows go back to the pool.
	/// </summary>
	public void Hide() {
		Util.MoveOffScreen(gameObject);
		_isVisible = false;
		if (aiDeploy) {
			The.One.battleMgr.cardPileMgr.selectedCardGO = null;
		}
		aiDeploy = false;
		foreach (GameObject abilityGO in _abilityGOs) {
			The.One.cardAbilityPool.Add(abilityGO);
		}
		_abilityGOs.Clear();
	}

	/// <summary>
	/// Shared by the overlay, background, card and every row.
	/// </summary>
	public void InputDelegate(ref POINTER_INFO ptr) {
		if (tapEnabled && ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			Hide();
		}
	}

	#endregion Methods

}
