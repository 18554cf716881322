using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One row of the cards CSV as the dev tools list it; CsvMgr.GetCard gives the Card.</summary>
public class CsvCard
{
	public string name;
	/// <summary>The CSV letter: "O" offensive, "P" push, "T" tactic, "S" structure.</summary>
	public string role;
	/// <summary>The commander whose drops hold the card, or "N/A" for a card that never drops.</summary>
	public string owner;
	/// <summary>The yellow AI's lane rules, the same list as the Card's.</summary>
	public List<Dictionary<AI.LanePriority, string>> lanePriorities;
}
