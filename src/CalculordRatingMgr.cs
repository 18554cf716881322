using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The.One.battleMgr.calculordRatingMgr: the most numerals the player spent in one turn
/// this battle (the debrief's CALCULORD_RATING_0..18 multiplier; 18 makes a true calculord).</summary>
public class CalculordRatingMgr : MonoBehaviour
{
	public int calculordRating;

	public void Reset()
	{
		calculordRating = 0;
	}

	/// <summary>
	/// Called as the player's turn ends, before the calculator's numerals are reset: the turn's
	/// count of numerals used raises the rating when it beats it.
	/// </summary>
	public void ResetTurn()
	{
		calculordRating = Mathf.Max(calculordRating, The.One.battleMgr.calcLogic.numeralsUsedThisTurn);
	}

	#region ES2 Serialization

	public void SaveState(ES2Writer writer)
	{
		writer.Write(calculordRating, "cr-rtng");
	}

	public void RestoreState(ES2Reader reader)
	{
		calculordRating = reader.Read<int>("cr-rtng");
	}

	#endregion ES2 Serialization
}
