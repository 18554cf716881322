/*
 * Binds a yellow combat card object to a card looked up by name. Configure registers it in
 * gameMgr.allYellowCombatCards; Recycle removes it and returns the object to its pool.
 */
using System.Collections.Generic;

using UnityEngine;

public class CombatCardYellow : MonoBehaviour {

	public Card card { get; set; }
	public PackedSprite cardBackSprite;
	public bool isGimmick { get; set; }

	public void Configure(string cardName) {
		card = The.One.csvMgr.GetCard(cardName);
		The.One.gameMgr.allYellowCombatCards.Add(this);
	}

	public void Recycle() {
		The.One.gameMgr.allYellowCombatCards.Remove(this);
		The.One.combatCardYellowPool.Add(gameObject);
	}
}
