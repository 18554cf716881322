using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One row of the cards CSV as loaded by CsvMgr; CsvMgr.GetCard makes Cards from it.</summary>
public class CsvCard
{
	public string name;
	/// <summary>The CSV letter: "O" offensive, "P" push, "T" tactic, "S" structure.</summary>
	public string role;
	/// <summary>The commander whose drops hold the card, or "N/A" for a card that never drops.</summary>
	public string owner;
	public int cost;
	public int metaCost;
	public int attackPoints;
	public int healthPoints;
	public Troop.Type troopType;
	public int troopSize;
	public CardRarity rarity;
	public AI.HandPriority handPriority;
	/// <summary>Ability names with their values; -1 where the ability has none.</summary>
	public Dictionary<string, int> abilityValues;
	/// <summary>The yellow AI's lane rules, shared by every Card made from this row.</summary>
	public List<Dictionary<AI.LanePriority, string>> lanePriorities;

	public CardRole cardRole
	{
		get
		{
			switch (role)
			{
				case "O": return CardRole.Offensive;
				case "P": return CardRole.Push;
				case "T": return CardRole.Tactic;
				case "S": return CardRole.Structure;
				default: return CardRole.None;
			}
		}
	}
}
