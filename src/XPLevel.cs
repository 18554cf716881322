/*
 * Plain data for one experience level, with float multipliers per EnemyCommander in a dictionary
 * that starts empty for each instance.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class XPLevel {
	public int		level				{ get; set; }
	public int		xp					{ get; set; }
	public string	levelUpFlavorText	{ get; set; }
	public int		startingHealth		{ get; set; }
	public int		maxCalcSize			{ get; set; }
	public int		maxCalcSizeCalculord   { get; set; }
	public int		maxCardsInHand		{ get; set; }
	public Dictionary<EnemyCommander, float> multiplier = new Dictionary<EnemyCommander, float>();
}
