/*
 * Places troops straight onto the battlefield, then runs a team's turn, a tactic or a deployment
 * as a coroutine and checks occupants, health, mines, seals and commander HP. Each fact gets a new
 * instance, so the constructor gives it a fresh scene with turbo mode on, the on-rails tutorial
 * flag set and both commanders at 30 HP. Turn, Run and Cast poll with Program.Wait until the work
 * ends. They fail if it never ends or if EngineLoop counted an error.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle board as the scene joins it: troops placed and deployed on the lanes, the turn's
/// advancement, pushing and combat phases, tactic cards, mines, seals and saves.
/// </summary>
public class BoardTests
{
	/// <summary>
	/// Set once per fact in the constructor to The.One's battle manager and its battlefield.
	/// </summary>
	BattleMgr bm;
	Battlefield bf;

	/// <summary>
	/// A fresh scene with the battle loaded; the turn stops after combat (as in the on-rails
	/// tutorial) so each test sees one team's turn.
	/// </summary>
	public BoardTests()
	{
		Boot.Fresh();
		bm = The.One.battleMgr;
		bf = bm.battlefield;
		The.One.persistenceMgr.isTurboMode = true;
		The.One.gameMgr.isOnRailsTutorial = true;
		// Both commanders start at 30, so the expected values below are counted down from it: 28,
		// 27, 29 and 26.
		bm.CommanderBlue.currentHp = 30;
		bm.CommanderYellow.currentHp = 30;
		Program.Wait(0.1f);
	}

	TroopSprite Place(Team team, string card, LaneID lane, ZoneID zone)
	{
		// Looks the card up by name in the CSV data and puts its troop straight into the zone,
		// with no deployment or payment.
		return bf.PlaceTroop(team, The.One.csvMgr.GetCard(card), lane, zone);
	}

	Zone Z(LaneID lane, ZoneID zone)
	{
		// The zone for a lane and zone pair, read from the lanes' two-level dictionary.
		return bf.battleLanes.zoneDict[lane][zone];
	}

	/// <summary>The team's advancement phase, as TurnManager starts it, through to the end of combat.</summary>
	void Turn(Team team)
	{
		bm.turnMgr.currentTeam = team;
		bm.turnMgr.phase = TurnManager.Phase.Advancement;
		bm.turnMgr.StartCoroutine(bf.AdvanceTroops());
		// At most 600 waits of 0.05 seconds, 30 seconds of game time, for the phase to return to
		// None.
		for (int i = 0; i < 600 && bm.turnMgr.phase != TurnManager.Phase.None; i++)
		{
			Program.Wait(0.05f);
		}
		Assert.Equal(TurnManager.Phase.None, bm.turnMgr.phase);
		Assert.Equal(0, EngineLoop.errorCount);
	}

	void Run(MonoBehaviour on, IEnumerator routine)
	{
		bool done = false;
		// Then runs the routine and flips done when it has finished; the loop gives it the same 30
		// seconds as Turn.
		on.StartCoroutine(Then(on, routine, () => done = true));
		for (int i = 0; i < 600 && !done; i++)
		{
			Program.Wait(0.05f);
		}
		Assert.True(done);
		Assert.Equal(0, EngineLoop.errorCount);
	}

	IEnumerator Then(MonoBehaviour on, IEnumerator routine, Action done)
	{
		// Yielding a started coroutine resumes only after that coroutine has finished, so done
		// runs last.
		yield return on.StartCoroutine(routine);
		done();
	}

	/// <summary>
	/// A board-wide tactic leaves the lane at its default, LaneID.LENGTH. The caster is made the
	/// current team before Execute runs.
	/// </summary>
	void Cast(Team team, string card, LaneID lane = LaneID.LENGTH)
	{
		bm.turnMgr.currentTeam = team;
		Run(bm.tactics, bm.tactics.Execute(The.One.csvMgr.GetCard(card), lane));
	}

	[Fact]
	public void TroopsAdvanceOneZoneAndStopBehindOccupiedZones()
	{
		TroopSprite grunt = Place(Team.BlueTeam, "SMC GRUNT", LaneID.A, ZoneID.Blue8);
		TroopSprite cat = Place(Team.BlueTeam, "COSMO CAT", LaneID.B, ZoneID.Blue8);
		TroopSprite blocked = Place(Team.BlueTeam, "SMC GRUNT", LaneID.C, ZoneID.Blue5);
		TroopSprite behind = Place(Team.BlueTeam, "SMC GRUNT", LaneID.C, ZoneID.Blue6);
		TroopSprite structure = Place(Team.YellowTeam, "DEFENSOR MK3", LaneID.C, ZoneID.Blue4);
		TroopSprite yellow = Place(Team.YellowTeam, "SMC GRUNT", LaneID.A, ZoneID.Yellow3);
		Turn(Team.BlueTeam);
		// In one blue turn the grunt goes from Blue8 to Blue7 and the cat from Blue8 to Blue6. The
		// troop at Blue5 stays behind the structure at Blue4, and the one at Blue6 stays behind
		// it. Yellow's troop does not move.
		Assert.Same(grunt, Z(LaneID.A, ZoneID.Blue7).Occupant);
		Assert.Same(cat, Z(LaneID.B, ZoneID.Blue6).Occupant);
		Assert.Same(blocked, Z(LaneID.C, ZoneID.Blue5).Occupant);
		Assert.Same(behind, Z(LaneID.C, ZoneID.Blue6).Occupant);
		Assert.Same(yellow, Z(LaneID.A, ZoneID.Yellow3).Occupant);

		Turn(Team.YellowTeam);
		// On yellow's turn its troop moves from Yellow3 to Yellow2 while the yellow structure
		// stays at Blue4.
		Assert.Same(yellow, Z(LaneID.A, ZoneID.Yellow2).Occupant);
		Assert.Same(structure, Z(LaneID.C, ZoneID.Blue4).Occupant);
	}

	[Fact]
	public void PushTroopPushesTheChainAndTheFrontShootsButAStructureHolds()
	{
		// animated, on the laid-out board
		The.One.persistenceMgr.isTurboMode = false;
		// Without turbo the moves are animated, so the zones need their layout for the position
		// check further down.
		bf.battleLanes.InitLayout();
		TroopSprite pillbug = Place(Team.BlueTeam, "COSMIUM PILLBUG", LaneID.A, ZoneID.Blue2);
		TroopSprite grunt = Place(Team.BlueTeam, "SMC GRUNT", LaneID.A, ZoneID.Blue1);
		TroopSprite first = Place(Team.YellowTeam, "SMC GRUNT", LaneID.A, ZoneID.Midway);
		TroopSprite second = Place(Team.YellowTeam, "SMC GRUNT", LaneID.A, ZoneID.Yellow1);
		TroopSprite pillbugB = Place(Team.BlueTeam, "COSMIUM PILLBUG", LaneID.B, ZoneID.Blue1);
		TroopSprite bunker = Place(Team.YellowTeam, "SHADOW BUNKER", LaneID.B, ZoneID.Midway);
		Turn(Team.BlueTeam);
		// The pillbug moves from Blue2 to Blue1 and pushes the grunt from Blue1 to Midway. That
		// pushes first from Midway to Yellow1 and second from Yellow1 to Yellow2.
		Assert.Same(pillbug, Z(LaneID.A, ZoneID.Blue1).Occupant);
		Assert.Same(grunt, Z(LaneID.A, ZoneID.Midway).Occupant);
		Assert.Same(second, Z(LaneID.A, ZoneID.Yellow2).Occupant);
		// grunt and pillbug each hit the troop in front: 2 HP gone, dead and back in the pool
		Assert.Null(Z(LaneID.A, ZoneID.Yellow1).Occupant);
		Assert.Null(first.card);
		Assert.Same(The.One.troopPool.transform, first.transform.parent);
		Assert.Equal(2, second.troop.healthPoints);
		// Once the animation has ended, the grunt stands at Midway's x.
		Assert.Equal(Z(LaneID.A, ZoneID.Midway).transform.position.x, grunt.transform.position.x);
		// a structure is not pushed; the pillbug only shoots it
		Assert.Same(pillbugB, Z(LaneID.B, ZoneID.Blue1).Occupant);
		Assert.Same(bunker, Z(LaneID.B, ZoneID.Midway).Occupant);
		Assert.Equal(8, bunker.troop.healthPoints);
	}

	[Fact]
	public void AttacksUseAbilitiesAndTubesHitTheCommander()
	{
		Place(Team.BlueTeam, "NEUTRON SNIPER", LaneID.A, ZoneID.Blue1);
		Place(Team.YellowTeam, "SMC GRUNT", LaneID.A, ZoneID.Midway);
		TroopSprite behind = Place(Team.YellowTeam, "SMC GRUNT", LaneID.A, ZoneID.Yellow1);
		Place(Team.BlueTeam, "SMC GRUNT", LaneID.B, ZoneID.Yellow8);
		Place(Team.BlueTeam, "SMC GRUNT", LaneID.B, ZoneID.Yellow7);
		Place(Team.YellowTeam, "COSMO WRECKER", LaneID.C, ZoneID.BlueTube);
		Turn(Team.BlueTeam);
		// 3 AP kills the 2 HP grunt and PENETRATE carries the last point to the one behind
		Assert.Null(Z(LaneID.A, ZoneID.Midway).Occupant);
		// The behind grunt drops from 2 to 1 HP.
		Assert.Equal(1, behind.troop.healthPoints);
		// the grunt reaching the yellow tube and the one in its chain both hit the base
		Assert.Equal(28, bm.CommanderYellow.currentHp);
		Turn(Team.YellowTeam);
		// Yellow's wrecker starts at the blue tube; on yellow's turn blue drops from 30 to 27.
		Assert.Equal(27, bm.CommanderBlue.currentHp);
	}

	[Fact]
	public void AFallenTroopIsGoneBeforeTheNextAttackerInItsChainFires()
	{
		// with animations the dying troop leaves its zone before the troop behind would shoot it,
		// a self-destructing one once it has exploded: each kill counts once
		The.One.persistenceMgr.isTurboMode = false;
		TroopSprite reserve = Place(Team.YellowTeam, "RESERVE SOLDIER", LaneID.B, ZoneID.Yellow1);
		Place(Team.BlueTeam, "SMC GRUNT", LaneID.B, ZoneID.Midway);
		Place(Team.BlueTeam, "SMC GRUNT", LaneID.B, ZoneID.Blue1);
		Place(Team.YellowTeam, "COSMO WRECKER", LaneID.A, ZoneID.Blue6);
		Place(Team.BlueTeam, "SMC TITAN", LaneID.A, ZoneID.Blue7);
		Place(Team.BlueTeam, "DEATH HAWK", LaneID.A, ZoneID.Blue8);
		Turn(Team.BlueTeam);
		Program.Wait(1f);
		Assert.Null(reserve.card);
		// Two kills, each counted once.
		Assert.Equal(2, bm.scoreMgr.TroopsKilledThisTurn);
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void CounterStrikeHitsBackAndBandageHeals()
	{
		TroopSprite grunt = Place(Team.BlueTeam, "SMC GRUNT", LaneID.A, ZoneID.Blue1);
		TroopSprite nails = Place(Team.BlueTeam, "LT. NAILS", LaneID.A, ZoneID.Blue2);
		TroopSprite pillbug = Place(Team.YellowTeam, "COSMIUM PILLBUG", LaneID.A, ZoneID.Midway);
		pillbug.card.AddAbility("COUNTER STRIKE", 0);
		// No turn manager started these troops' turn, so each one's turn-start handler is called
		// by hand before the blue turn.
		foreach (TroopSprite troopSprite in The.One.gameMgr.allTroopSprites)
		{
			troopSprite.TurnStartedEventHandler();
		}
		Turn(Team.BlueTeam);
		// both blue troops hit the pillbug (one point through its armor) and are hit back; the
		// one bandage point of LT. NAILS goes to the grunt in front
		Assert.Equal(3, pillbug.troop.healthPoints);
		Assert.Equal(2, grunt.troop.healthPoints);
		Assert.Equal(1, nails.troop.healthPoints);
		Assert.Equal(0, nails.bandagePoints);
	}

	[Fact]
	public void DeployPushesTheTubeAndSquadsFillIt()
	{
		TroopSprite grunt = Place(Team.YellowTeam, "SMC GRUNT", LaneID.A, ZoneID.YellowTube);
		bm.turnMgr.currentTeam = Team.YellowTeam;
		Run(bf, bf.DeployTroop(The.One.csvMgr.GetCard("MUTATE SWARM"), LaneID.A, Team.None));
		// Deploying into an occupied yellow tube pushes the grunt from YellowTube back to Yellow6.
		// The swarm then holds every zone from Yellow7 to YellowTube for yellow.
		Assert.Same(grunt, Z(LaneID.A, ZoneID.Yellow6).Occupant);
		for (ZoneID zone = ZoneID.Yellow7; zone <= ZoneID.YellowTube; zone++)
		{
			Assert.Equal("MUTATE SWARM", Z(LaneID.A, zone).Occupant.card.cardName);
			Assert.Equal(Team.YellowTeam, Z(LaneID.A, zone).Occupant.team);
		}
		// A phalanx puts a wrecker in the yellow tube of lane A and of lane C.
		Run(bf, bf.DeployPhalanx(The.One.csvMgr.GetCard("COSMO WRECKER")));
		Assert.Equal("COSMO WRECKER", Z(LaneID.A, ZoneID.YellowTube).Occupant.card.cardName);
		Assert.Equal("COSMO WRECKER", Z(LaneID.C, ZoneID.YellowTube).Occupant.card.cardName);

		Run(bf, bf.DeployTroop(The.One.csvMgr.GetCard("OMEGA TANK"), LaneID.B, Team.BlueTeam));
		TroopSprite tank = Z(LaneID.B, ZoneID.BlueTube).Occupant;
		// The tank holds two zones, BlueTube and BlueBase. After a blue turn it holds Blue8 and
		// BlueTube, and the base is empty.
		Assert.Same(tank, Z(LaneID.B, ZoneID.BlueBase).Occupant);
		Turn(Team.BlueTeam);
		Assert.Same(tank, Z(LaneID.B, ZoneID.Blue8).Occupant);
		Assert.Same(tank, Z(LaneID.B, ZoneID.BlueTube).Occupant);
		Assert.Null(Z(LaneID.B, ZoneID.BlueBase).Occupant);
	}

	[Fact]
	public void SealedLaneRefusesDeploymentUntilTheCasterTurnStarts()
	{
		Cast(Team.YellowTeam, "TRANSPORT SEAL", LaneID.C);
		// Yellow's seal on lane C closes it to blue only, and blue's grunt cannot be deployed into
		// C.
		Assert.True(bf.IsLaneSealed(Team.BlueTeam, LaneID.C));
		Assert.False(bf.IsLaneSealed(Team.YellowTeam, LaneID.C));
		Run(bf, bf.DeployTroop(The.One.csvMgr.GetCard("SMC GRUNT"), LaneID.C, Team.BlueTeam));
		Assert.Null(Z(LaneID.C, ZoneID.BlueTube).Occupant);

		bm.turnMgr.currentTeam = Team.BlueTeam;
		bf.TurnStartedEventHandler();
		// Blue's turn start keeps the seal; it is lifted at yellow's next turn start, which also
		// clears yellow's effects on C.
		Assert.True(bf.IsLaneSealed(Team.BlueTeam, LaneID.C));
		bm.turnMgr.currentTeam = Team.YellowTeam;
		bf.TurnStartedEventHandler();
		Assert.False(bf.IsLaneSealed(Team.BlueTeam, LaneID.C));
		Assert.Empty(bf.activeEffects[LaneID.C][Team.YellowTeam]);
	}

	[Fact]
	public void LandMinesExplodeUnderEnemies()
	{
		TroopSprite grunt = Place(Team.BlueTeam, "SMC GRUNT", LaneID.A, ZoneID.Yellow8);
		Cast(Team.YellowTeam, "SET CHARGES!", LaneID.A);
		// The charges kill the blue grunt at Yellow8, leaving no yellow mine there. Yellow7 and
		// Yellow6 hold yellow mines.
		Assert.Null(grunt.card);
		Assert.False(Z(LaneID.A, ZoneID.Yellow8).hasLandMine[Team.YellowTeam]);
		Assert.True(Z(LaneID.A, ZoneID.Yellow7).hasLandMine[Team.YellowTeam]);
		Assert.True(Z(LaneID.A, ZoneID.Yellow6).hasLandMine[Team.YellowTeam]);

		// a mine layer drops its mine as it leaves; an enemy walking in sets it off
		TroopSprite layer = Place(Team.BlueTeam, "COSMIUM PILLBUG", LaneID.B, ZoneID.Blue8);
		layer.hasLandMine = true;
		Turn(Team.BlueTeam);
		// The layer drops its mine in the zone it leaves, Blue8. It is then recycled so that zone
		// is free.
		Assert.True(Z(LaneID.B, ZoneID.Blue8).hasLandMine[Team.BlueTeam]);
		layer.Recycle();
		TroopSprite walker = Place(Team.YellowTeam, "SMC TITAN", LaneID.B, ZoneID.Blue7);
		Turn(Team.YellowTeam);
		Assert.Same(walker, Z(LaneID.B, ZoneID.Blue8).Occupant);
		Assert.False(Z(LaneID.B, ZoneID.Blue8).hasLandMine[Team.BlueTeam]);
		// The titan walks from Blue7 into Blue8 and sets off the mine, which is then gone, leaving
		// the titan at 5 HP.
		Assert.Equal(5, walker.troop.healthPoints);
	}

	[Fact]
	public void ElecwaveTakesAMineLayersMineAndManUpsHealthOutlastsAnArmoredHit()
	{
		TroopSprite layer = Place(Team.BlueTeam, "COSMIUM PILLBUG", LaneID.B, ZoneID.Blue8);
		layer.hasLandMine = true;
		Cast(Team.YellowTeam, "ELECWAVE");
		Turn(Team.BlueTeam);
		// After ELECWAVE the layer still moves from Blue8 to Blue7 but leaves no mine.
		Assert.Same(layer, Z(LaneID.B, ZoneID.Blue7).Occupant);
		Assert.False(Z(LaneID.B, ZoneID.Blue8).hasLandMine[Team.BlueTeam]);

		TroopSprite grunt = Place(Team.BlueTeam, "SMC GRUNT", LaneID.A, ZoneID.Blue5);
		Cast(Team.BlueTeam, "MAN UP!", LaneID.A);
		// With MAN UP! on lane A, the grunt has 4 HP after losing 1.
		Run(grunt, grunt.AdjustHealth(-1));
		Assert.Equal(4, grunt.troop.healthPoints);
	}

	[Fact]
	public void LaneAndBoardTacticsResolveForEitherTeam()
	{
		TroopSprite titan = Place(Team.BlueTeam, "SMC TITAN", LaneID.B, ZoneID.Blue5);
		TroopSprite grunt = Place(Team.YellowTeam, "SMC GRUNT", LaneID.B, ZoneID.Yellow5);
		Cast(Team.YellowTeam, "ARTILLERY BARRAGE!", LaneID.B);
		// Yellow's barrage leaves the blue titan at 4. The clone is then a yellow SMC TITAN in
		// lane B's yellow tube.
		Assert.Equal(4, titan.troop.healthPoints);
		Cast(Team.YellowTeam, "GENERATE CLONE", LaneID.B);
		Assert.Equal("SMC TITAN", Z(LaneID.B, ZoneID.YellowTube).Occupant.card.cardName);
		Assert.Equal(Team.YellowTeam, Z(LaneID.B, ZoneID.YellowTube).Occupant.team);
		Cast(Team.BlueTeam, "BIOAGENT HX");
		// Blue's own BIOAGENT HX also hits the blue titan, down to 1, and kills the yellow grunt.
		Assert.Equal(1, titan.troop.healthPoints);
		Assert.Null(grunt.card);
		Cast(Team.YellowTeam, "UNSTABLE PHASER!");
		// UNSTABLE PHASER! from yellow leaves yellow at 29 and blue at 26, and turns off
		// phasersYellow2[2].
		Assert.Equal(29, bm.CommanderYellow.currentHp);
		Assert.Equal(26, bm.CommanderBlue.currentHp);
		Assert.False(bm.tactics.phasersYellow2[2].gameObject.activeSelf);
		Cast(Team.YellowTeam, "MUTATE BIOWEAPON");
		// Cast by yellow, MUTATE BIOWEAPON puts one MUTATE INTRUDER! into the blue hand.
		Assert.Single(bm.cardHand.InstancesOfCard("MUTATE INTRUDER!"));
	}

	[Fact]
	public void SavedBoardRestoresTroopsMinesSealsAndEffects()
	{
		TroopSprite tank = Place(Team.YellowTeam, "OMEGA TANK", LaneID.C, ZoneID.Yellow4);
		tank.troop.healthPoints = 3;
		tank.card.AddAbility("C4");
		Place(Team.BlueTeam, "SMC GRUNT", LaneID.A, ZoneID.Blue2);
		Z(LaneID.B, ZoneID.Midway).DropLandMine(Team.BlueTeam, 2);
		bf.SealLane(LaneID.A, Team.YellowTeam);
		bf.activeEffects[LaneID.C][Team.BlueTeam].Add("REMEMBER T-ZAN!");
		// Board state goes to board.txt. writer.Save() is called inside the using block, before
		// the writer is disposed.
		using (ES2Writer writer = ES2Writer.Create("board.txt"))
		{
			bf.SaveState(writer);
			writer.Save();
		}

		// After Reset the tank's zone is empty and the seal is gone, so all that is checked
		// afterwards comes from the file.
		bf.Reset();
		Assert.Null(Z(LaneID.C, ZoneID.Yellow4).Occupant);
		Assert.False(bf.IsLaneSealed(Team.YellowTeam, LaneID.A));
		using (ES2Reader reader = ES2Reader.Create("board.txt"))
		{
			bf.RestoreState(reader);
		}
		TroopSprite restored = Z(LaneID.C, ZoneID.Yellow4).Occupant;
		// The restored tank again holds Yellow4 and Yellow5, with 3 of its 7 HP, its C4 ability,
		// the 2-damage blue mine at Midway, yellow's seal on A and blue's effect on C.
		Assert.Same(restored, Z(LaneID.C, ZoneID.Yellow5).Occupant);
		Assert.Equal(Team.YellowTeam, restored.team);
		Assert.Equal(3, restored.troop.healthPoints);
		Assert.Equal(7, restored.maxHealth);
		Assert.True(restored.card.HasAbility("C4"));
		Assert.Equal("SMC GRUNT", Z(LaneID.A, ZoneID.Blue2).Occupant.card.cardName);
		Assert.Equal(2, Z(LaneID.B, ZoneID.Midway).LandMineDamage(Team.BlueTeam));
		Assert.True(bf.IsLaneSealed(Team.YellowTeam, LaneID.A));
		Assert.Contains("REMEMBER T-ZAN!", bf.activeEffects[LaneID.C][Team.BlueTeam]);
	}
}
