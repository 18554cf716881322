/*
 * One entry in a scrolling card list that holds a card shell only while it is near the screen.
 * Update compares the entry's world x with thresholds 80 units past each screen edge. It pops and
 * configures a shell on entering that band and recycles it on leaving. The two stacked empty-card
 * sprites show how many copies the entry stands for.
 */
using System;

using UnityEngine;

public class CombatCardListItem : MonoBehaviour {

	private CombatCard _cardShell;
	private float _leftThreshold;
	private float _rightThreshold;


	#region Short Accessor Properties

	public GameObject containerGO { get; set; }
	public UIListItemContainer container { get; set; }
	public string cardName { get; set; }
	public int qty { get; set; }


	#endregion Short Accessor Properties

	#region Unity Array Fields

	public PackedSprite emptyCard2;
	public PackedSprite emptyCard3;


	#endregion Unity Array Fields

	#region Unity Methods

	public void Start() {
		// Both thresholds are 0 until Start runs, so an earlier CheckVisibility shows nothing.
		_leftThreshold = -The.One.mainCamera.screenHalfWidthMagnified - 80;
		_rightThreshold = The.One.mainCamera.screenHalfWidthMagnified + 80;
	}

	public void Update() {

		if(_cardShell != null) {
			if(gameObject.transform.position.x < _leftThreshold || gameObject.transform.position.x > _rightThreshold) {
				Hide();
			}
		}
		if(_cardShell == null) {
			if(gameObject.transform.position.x > _leftThreshold) {
				if(gameObject.transform.position.x < _rightThreshold) {
					Show();
				}
			}
		}
	}
	#endregion


	public void CheckVisibility() {
		if(gameObject.transform.position.x > _leftThreshold) {
			if(gameObject.transform.position.x < _rightThreshold) {
				Show();
			}
		}
	}

	public void Show() {
		if(_cardShell == null) {
			GameObject card = The.One.combatCardPool.Pop();
			_cardShell = card.GetComponent<CombatCard>();
			_cardShell.Configure(cardName, false, 0, 0);
			_cardShell.deckEditor = true;
			_cardShell.tapEnabled = true;
			card.transform.parent = containerGO.transform;
			card.transform.localPosition = Vector3.zero;
			card.GetComponent<FixedSpriteLayer>().UpdateZ();
			card.transform.Translate(new Vector3(0, -8, -1));
			// Only the shell's Button child is registered with the list container; Hide removes
			// the whole subtree.
			container.AddChild(card.transform.Find("Button").gameObject);
		} else {
			// With a shell already held, Show only refreshes the depth of the card under
			// containerGO.
			containerGO.GetComponentInChildren<CombatCard>().GetComponent<FixedSpriteLayer>().UpdateZ();
		}
	}

	public void Hide() {
		if(_cardShell != null) {
			_cardShell.deckEditor = false;
			// Children are removed from the container deepest first, before the shell is recycled.
			RemoveChildrenRecursively(_cardShell.gameObject.transform);
			_cardShell.Recycle();
			_cardShell = null;
		}
	}

	public void RemoveChildrenRecursively(Transform transform) {
		foreach (Transform child in transform) {
			RemoveChildrenRecursively(child);
		}
		container.RemoveChild(transform.gameObject);
	}

	/// <summary>
	/// A count of 1 or less shows neither extra sprite, 2 shows one and 3 or more shows both.
	/// </summary>
	public void HowMany(int howMany) {
		emptyCard2.Hide(true);
		emptyCard3.Hide(true);
		qty = howMany;
		if (howMany >= 2) {
			emptyCard2.Hide(false);
		}
		if (howMany >= 3) {
			emptyCard3.Hide(false);
		}
	}

	public void SetRole(CardRole role) {
		emptyCard2.PlayAnim(role.ToString());
		emptyCard3.PlayAnim(role.ToString());
	}

}
