using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The computer's (yellow) turn: a turn from the main menu as the scene joins PlayerAI, then the
/// lane rules of UtilAI on a board set up by hand, a commander's own lane rule and the points a
/// turn may spend.
/// </summary>
public class AITests
{
	BattleMgr bm;
	Battlefield bf;

	/// <summary>
	/// A fresh scene with the battle loaded against the commander, without starting it; the turn
	/// stops after combat (as in the on-rails tutorial) so a test sees one yellow turn.
	/// </summary>
	void Board(EnemyCommander commander)
	{
		Boot.Fresh();
		bm = The.One.battleMgr;
		bf = bm.battlefield;
		The.One.gameMgr.opposingCommander = commander;
		The.One.persistenceMgr.isTurboMode = true;
		The.One.gameMgr.isOnRailsTutorial = true;
		bm.cardHandYellow.Reset();
		bm.AI.StartCombat();
		Program.Wait(0.1f);
	}

	void Place(Team team, string card, LaneID lane, ZoneID zone)
	{
		bf.PlaceTroop(team, The.One.csvMgr.GetCard(card), lane, zone);
		Program.Wait(0.1f);
	}

	List<LaneID> Best(string card, params LaneID[] avoid)
	{
		return UtilAI.GetBestLanesForCard(The.One.csvMgr.GetCard(card), avoid.Length > 0 ? avoid.ToList() : null);
	}

	/// <summary>Yellow's deployment as TurnManager starts it, through to the end of combat.</summary>
	void YellowTurn(int turn)
	{
		bm.turnMgr.currentTeam = Team.YellowTeam;
		bm.turnMgr.phase = TurnManager.Phase.Deployment;
		bm.turnMgr.currentTurnCounts[(int)Team.YellowTeam] = turn;
		YellowPlays(bm.AI.StartTurnLoop());
	}

	void YellowPlays(System.Collections.IEnumerator routine)
	{
		bm.AI.StartCoroutine(routine);
		for (int i = 0; i < 1200 && bm.turnMgr.phase != TurnManager.Phase.None; i++)
		{
			Program.Wait(0.05f);
		}
		Assert.Equal(TurnManager.Phase.None, bm.turnMgr.phase);
		Assert.Equal(0, EngineLoop.errorCount);
	}

	List<TroopSprite> YellowTroops(string cardName)
	{
		return The.One.gameMgr.allTroopSprites.FindAll(t => t != null && t.troop != null && t.team == Team.YellowTeam && t.card.cardName == cardName);
	}

	[Fact]
	public void YellowTurnShowsEachCardItPlaysThenHandsOverToThePlayer()
	{
		Boot.StartBattle(EnemyCommander.CplKrak, false);
		bm = The.One.battleMgr;

		List<Card> shown = new List<Card>();
		for (int frame = 0; frame < 120 * 60 && !Boot.IsPlayersTurn(); frame++)
		{
			if (EngineLoop.IsOnScreen(The.One.tapToContinue.button.gameObject))
			{
				// The card stays on show until the player taps.
				Program.Wait(2f);
				Assert.True(EngineLoop.IsOnScreen(The.One.expandedCard.gameObject));
				shown.Add(The.One.expandedCard.GetComponentInChildren<CombatCard>().card);
				Boot.Run("tap TapToContinue/button");
			}
			EngineLoop.Step();
		}

		Assert.Equal(Team.BlueTeam, bm.turnMgr.currentTeam);
		Assert.Equal(0, EngineLoop.errorCount);
		Assert.Equal(bm.cardPileMgr.discardPiles[Team.YellowTeam].Count, shown.Count);
		Assert.InRange(shown.Sum(card => card.metaCost), 1, bm.AI.commanderInfo.meta[0]);
		Assert.All(shown.Where(card => card.role != CardRole.Tactic), card => Assert.NotEmpty(YellowTroops(card.cardName)));
		Assert.False(EngineLoop.IsOnScreen(The.One.expandedCard.gameObject));
		Assert.False(EngineLoop.IsOnScreen(The.One.tapToContinue.button.gameObject));
		Assert.Equal(bm.AI.commanderInfo.handSize, bm.cardHandYellow.GetComponentsInChildren<CombatCardYellow>().Length);
	}

	[Fact]
	public void BestLanesComeFromTheFirstRuleThatLeavesALane()
	{
		Board(EnemyCommander.Stardog);
		Place(Team.BlueTeam, "SMC GRUNT", LaneID.B, ZoneID.Blue5);
		Place(Team.BlueTeam, "COMMANDO", LaneID.B, ZoneID.Blue3);
		Place(Team.BlueTeam, "MUTATE SWARM", LaneID.C, ZoneID.Blue5);
		Place(Team.YellowTeam, "SMC GRUNT", LaneID.B, ZoneID.Yellow5);

		Assert.Equal(new[] { LaneID.B }, Best("FIRE AT WILL!"));
		Assert.Equal(new[] { LaneID.C }, Best("SMC GRUNT"));
		Assert.Equal(new[] { LaneID.B }, Best("ARM GRENADES!"));
		// MIND CONTROL looks for enemy soldiers before enemy mutates.
		Assert.Equal(new[] { LaneID.B }, Best("MIND CONTROL"));
		Assert.Empty(Best("GRAVITY SMASH"));
		Assert.Equal(new[] { LaneID.A, LaneID.B, LaneID.C }, Best("ASTRO NINJAS!"));

		// Avoided lanes and lanes sealed for yellow are never offered.
		Assert.Equal(new[] { LaneID.C }, Best("FIRE AT WILL!", LaneID.B));
		Assert.Equal(new[] { LaneID.C }, Best("MIND CONTROL", LaneID.B));
		bf.SealLane(LaneID.C, Team.YellowTeam);
		Assert.Equal(new[] { LaneID.B }, Best("SMC GRUNT"));
		Assert.Equal(new[] { LaneID.A, LaneID.B }, Best("ASTRO NINJAS!"));
		Assert.Empty(Best("SMC GRUNT", LaneID.A, LaneID.B));
		// With no enemy left to find, a troop falls back to the lane with the fewest friendlies.
		bf.SealLane(LaneID.B, Team.YellowTeam);
		Assert.Equal(new[] { LaneID.A }, Best("SMC GRUNT"));
	}

	[Fact]
	public void LaneStatsCountEachTroopOnceFromTheTeamsSide()
	{
		Board(EnemyCommander.Stardog);
		Place(Team.YellowTeam, "SMC GRUNT", LaneID.A, ZoneID.Yellow8);
		Place(Team.YellowTeam, "SHADOW BUNKER", LaneID.A, ZoneID.Yellow6);
		Place(Team.YellowTeam, "COSMIUM PILLBUG", LaneID.A, ZoneID.Yellow4);
		Place(Team.YellowTeam, "FUNGAL TARBEAST", LaneID.A, ZoneID.Yellow1);
		Place(Team.BlueTeam, "DEATH HAWK", LaneID.A, ZoneID.Blue2);
		Place(Team.BlueTeam, "MUTATE HUNTER", LaneID.A, ZoneID.Blue4);
		Place(Team.BlueTeam, "HOVER DOZER", LaneID.C, ZoneID.Blue4);

		Dictionary<string, int> yellow = UtilAI.GetLaneStats(LaneID.A, Team.YellowTeam);
		Assert.Equal(4, yellow["friendlies"]);
		Assert.Equal(3, yellow["friendly non-structures"]);
		Assert.Equal(1, yellow["friendly soldiers"]);
		Assert.Equal(1, yellow["friendly mutates"]);
		Assert.Equal(1, yellow["friendly pushers"]);
		Assert.Equal(2, yellow["enemies"]);
		Assert.Equal(0, yellow["enemy soldiers"]);
		Assert.Equal(1, yellow["enemy mutates"]);
		Assert.Equal(1, yellow["enemy vehicles"]);
		Assert.Equal(1, yellow["enemy flyers"]);
		Assert.Equal(1, yellow["enemy non-flyers"]);
		Dictionary<string, int> blue = UtilAI.GetLaneStats(LaneID.A, Team.BlueTeam);
		Assert.Equal(2, blue["friendlies"]);
		Assert.Equal(4, blue["enemies"]);
		Assert.Equal(1, blue["enemy soldiers"]);
		Assert.Equal(0, UtilAI.GetLaneStats(LaneID.B, Team.YellowTeam)["enemies"]);

		// Every lane rule in the card data names one of these counts.
		foreach (CsvCard csvCard in The.One.csvMgr.cards)
		{
			foreach (Dictionary<AI.LanePriority, string> rule in csvCard.lanePriorities)
			{
				Assert.All(rule.Values, count => Assert.True(yellow.ContainsKey(count), csvCard.name + ": " + count));
			}
		}
	}

	[Fact]
	public void AllLaneCardsAndReverseTimeWaitForSomethingToActOn()
	{
		Board(EnemyCommander.HateBit);
		Card elecwave = The.One.csvMgr.GetCard("ELECWAVE");
		Card entrench = The.One.csvMgr.GetCard("ENTRENCH!");
		Assert.False(UtilAI.CheckForAtLeastOneValidLane(elecwave, Team.YellowTeam));
		Assert.True(UtilAI.CheckForAtLeastOneValidLane(The.One.csvMgr.GetCard("PSYCHIC ASSAULT"), Team.YellowTeam));

		Place(Team.BlueTeam, "COSMIUM PILLBUG", LaneID.C, ZoneID.BlueTube);
		Place(Team.YellowTeam, "SMC GRUNT", LaneID.A, ZoneID.Blue2);
		bf.SealLane(LaneID.C, Team.YellowTeam);
		Assert.True(UtilAI.CheckForAtLeastOneValidLane(elecwave, Team.YellowTeam));
		Assert.False(UtilAI.CheckForAtLeastOneValidLane(entrench, Team.YellowTeam));
		Assert.True(UtilAI.CheckForAtLeastOneValidLane(entrench, Team.BlueTeam));
		// A blue troop still in its tube and a yellow troop deep in blue's half are no advance.
		Assert.False(UtilAI.EnemyHasAdvanced());

		Place(Team.BlueTeam, "SMC GRUNT", LaneID.B, ZoneID.Blue8);
		Assert.True(UtilAI.EnemyHasAdvanced());
	}

	[Fact]
	public void CplKrakSendsSectionEighterToLaneBAndTheRestElsewhere()
	{
		Board(EnemyCommander.CplKrak);
		Place(Team.BlueTeam, "SMC GRUNT", LaneID.B, ZoneID.Blue2);
		bm.cardHandYellow.DealCard("SECTION EIGHTER");
		bm.cardHandYellow.DealCard("COMMANDO");
		bm.cardHandYellow.DealCard("COSMO CAT");

		YellowTurn(1);

		Assert.Equal(LaneID.B, Assert.Single(YellowTroops("SECTION EIGHTER")).zone.LaneID);
		// COMMANDO goes first (hand priority 5) to the emptier of A and C, COSMO CAT to the other.
		LaneID commandoLane = Assert.Single(YellowTroops("COMMANDO")).zone.LaneID;
		LaneID catLane = Assert.Single(YellowTroops("COSMO CAT")).zone.LaneID;
		Assert.Equal(new[] { LaneID.A, LaneID.C }, new[] { commandoLane, catLane }.OrderBy(l => l));
	}

	[Fact]
	public void AResumedTurnPlaysTheSavedCardIntoTheSavedLane()
	{
		Board(EnemyCommander.CplKrak);
		Place(Team.BlueTeam, "SMC GRUNT", LaneID.B, ZoneID.Blue2);
		bm.cardHandYellow.DealCard("COMMANDO");
		bm.cardHandYellow.DealCard("SECTION EIGHTER");
		// Saved while SECTION EIGHTER was shown for lane B; COMMANDO, before it in the hand, would go to A or C.
		using (ES2Writer writer = ES2Writer.Create("ai.txt"))
		{
			writer.Write(1, "ai-mptt");
			writer.Write("SECTION EIGHTER", "ai-nxcd");
			writer.Write((int)LaneID.B, "ai-nxli");
			writer.Write(true, "ai-rmdt");
			writer.Save();
		}
		using (ES2Reader reader = ES2Reader.Create("ai.txt"))
		{
			bm.AI.RestoreState(reader);
		}
		bm.turnMgr.currentTeam = Team.YellowTeam;
		bm.turnMgr.phase = TurnManager.Phase.Deployment;

		YellowPlays(bm.AI.PlayNextCard());

		Assert.Equal(LaneID.B, Assert.Single(YellowTroops("SECTION EIGHTER")).zone.LaneID);
		Assert.Empty(YellowTroops("COMMANDO"));
	}

	[Theory]
	[InlineData(2, false, false, 5)]
	[InlineData(9, true, false, 3)]
	[InlineData(2, false, true, 0)]
	public void TurnSpendsTheCommandersMetaPoints(int turn, bool psychicAssault, bool pacifist, int played)
	{
		// SGT BLOK's points run 4, 4, 5, 5, 6, 6, 6, 7, 7; from turn 8 on the last one counts.
		Board(EnemyCommander.SgtBlok);
		The.One.persistenceMgr.pacifistCommanders = pacifist;
		for (int i = 0; i < 9; i++)
		{
			bm.cardHandYellow.DealCard("SMC GRUNT");
		}
		if (psychicAssault)
		{
			bm.turnMgr.turnStartTactics[Team.YellowTeam].Add("PSYCHIC ASSAULT");
		}

		YellowTurn(turn);

		Assert.Equal(played, YellowTroops("SMC GRUNT").Count);
		Assert.Equal(9 - played, bm.cardHandYellow.HowManyOfThisCardInHand("SMC GRUNT"));
	}
}
