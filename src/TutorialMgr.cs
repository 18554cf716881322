using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The.One.battleMgr.tutorialMgr.</summary>
public class TutorialMgr : MonoBehaviour
{
	public IEnumerator DoTutorial()
	{
		throw new NotImplementedException("TutorialMgr.DoTutorial: Tutorial");
	}
	public void FightButtonTappedEventHandler()
	{
		throw new NotImplementedException("TutorialMgr.FightButtonTappedEventHandler: Tutorial");
	}
	public void FinishedDeployingTroopSpriteEventHandler(TroopSprite troopSprite)
	{
		throw new NotImplementedException("TutorialMgr.FinishedDeployingTroopSpriteEventHandler: Tutorial");
	}
	public void CardSuccessfullyUsedEventHandler(Card card)
	{
		throw new NotImplementedException("TutorialMgr.CardSuccessfullyUsedEventHandler: Tutorial");
	}
}
