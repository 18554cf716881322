using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The.One.battleMgr: owner of all per-battle components.</summary>
public class BattleMgr : MonoBehaviour
{
	public Battlefield battlefield;
	public CardPileMgr cardPileMgr;
	public CalculatorLogic calcLogic;
	public CalculordRatingMgr calculordRatingMgr;
	public DeploymentMgr deploymentMgr;
	public TutorialMgr tutorialMgr;
	public BonusMgr bonusMgr;
	public LaneSploder laneSploder;
	public PlayerAI AI;

	public Dashboard dashboard;
	public DashboardRight dashboardRight;
	public Commander CommanderBlue;
	public Commander CommanderYellow;
	public TurnManager turnMgr;
	public ScoreManager scoreMgr;
	public CardHand cardHand;
	public CardHandYellow cardHandYellow;
	public Tactics tactics;

	/// <summary>
	/// Fits the dashboard to the screen (the right column lays out the bottom and top panels, the
	/// hands and the lanes) and puts the opposing commander in the yellow portrait.
	/// </summary>
	public void InitLayout()
	{
		dashboardRight.InitLayout();
		CommanderYellow.avatar.commander = The.One.gameMgr.opposingCommander;
	}
}
