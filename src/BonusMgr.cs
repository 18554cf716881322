using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The.One.battleMgr.bonusMgr: the star nerd bonus for emptying the hand.</summary>
public class BonusMgr : MonoBehaviour
{
	/// <summary>The star nerd badge over the blue hand (CardHandBlue.starNerdBonusButton).</summary>
	public UIButton starNerdBonusButton;

	/// <summary>Seconds the star nerd badge stays up.</summary>
	const float _starNerdShowTime = 1.5f;

	/// <summary>
	/// Two calculators' worth of numerals (18) spent this turn, as the true-calculord medal counts
	/// them, with those paying the card being played (the score reads this before the calculator
	/// has counted them).
	/// </summary>
	public bool doubleCalculordBonus
	{
		get { return The.One.battleMgr.calcLogic.numeralsUsedThisTurn + The.One.battleMgr.calcLogic.tappedCount >= 18; }
	}

	public void TurnStartedEventHandler()
	{
		starNerdBonusButton.gameObject.SetActive(false);
	}

	public IEnumerator ShowStarNerdBonus()
	{
		starNerdBonusButton.gameObject.SetActive(true);
		yield return new WaitForSeconds(The.One.persistenceMgr.isTurboMode ? _starNerdShowTime / 3f : _starNerdShowTime);
		starNerdBonusButton.gameObject.SetActive(false);
	}
}
