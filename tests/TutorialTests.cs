using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial: from the first title tap through its steps and the battle against Sgt. Slam to
/// its debrief and the main menu; steps that a wrong action does not advance; leaving or losing
/// it leaves it to be played again.
/// </summary>
public class TutorialTests
{
	const string Right = "Battle/Dashboard/DashboardRight";

	static BattleMgr Battle
	{
		get { return The.One.battleMgr; }
	}

	static string Run(params string[] commands)
	{
		return StartTests.Run(commands);
	}

	/// <summary>
	/// Runs frames until the condition holds, tapping to continue whenever the computer shows the
	/// card it plays (the tutorial's own prompt is left to the test).
	/// </summary>
	static void RunUntil(Func<bool> condition, float seconds = 120f)
	{
		for (int frame = 0; frame < seconds * 60f && !condition(); frame++)
		{
			if (EngineLoop.IsOnScreen(The.One.tapToContinue.button.gameObject) && Battle.turnMgr.currentTeam == Team.YellowTeam)
			{
				Run("tap TapToContinue/button");
			}
			EngineLoop.Step();
		}
		Assert.True(condition(), "condition not reached in " + seconds + " s");
	}

	/// <summary>Sgt. Slam's line for the step, as the speech data has it.</summary>
	static string Line(string key)
	{
		return The.One.csvMgr.GetSpeech(key, "SGT SLAM")[0];
	}

	/// <summary>The line over the board, or empty when none shows.</summary>
	static string Hint()
	{
		SpriteText hint = Battle.tutorialMgr.hintLabel;
		return EngineLoop.IsOnScreen(hint.gameObject) ? hint.Text : string.Empty;
	}

	static string PathOf(Component component)
	{
		return EngineLoop.PathOf(component.gameObject);
	}

	/// <summary>
	/// Taps unused numerals added up to the card's cost (one to three of them); false when they
	/// cannot make it.
	/// </summary>
	static bool Pay(CombatCard combatCard)
	{
		List<Numeral> free = Battle.calcLogic.cardHandNumbers.numerals.Where(n => !n.isUsed && n.value > 0).ToList();
		foreach (int count in new[] { 1, 2, 3 })
		{
			foreach (IEnumerable<Numeral> numerals in Combinations(free, count))
			{
				if (numerals.Sum(n => n.value) == combatCard.card.cost)
				{
					string taps = string.Join("\ntap " + Right + "/addButton/uiButton\n", numerals.Select(n => "tap " + PathOf(n)));
					Run(taps.Split('\n'));
					return true;
				}
			}
		}
		return false;
	}

	static IEnumerable<IEnumerable<Numeral>> Combinations(List<Numeral> numerals, int count)
	{
		if (count == 0)
		{
			return new[] { Enumerable.Empty<Numeral>() };
		}
		return Enumerable.Range(0, numerals.Count).SelectMany(i =>
			Combinations(numerals.Skip(i + 1).ToList(), count - 1).Select(rest => new[] { numerals[i] }.Concat(rest)));
	}

	/// <summary>
	/// The player's turn as a person would play it: every card the numerals can pay, troops
	/// first, each into the next lane, then Fight.
	/// </summary>
	static void PlayTurn(ref int lane)
	{
		bool played = true;
		while (played)
		{
			played = false;
			foreach (CombatCard combatCard in Boot.CardsInHand().OrderBy(c => c.card.role == CardRole.Tactic))
			{
				if (Pay(combatCard))
				{
					Run("tap " + PathOf(combatCard.button));
					Run("tap Battle/DeploymentMgr/lane" + "ABC"[lane++ % 3] + "Button");
					RunUntil(() => Battle.cardPileMgr.selectedCardGO == null || The.One.gameMgr.isGameOver);
					played = true;
					break;
				}
			}
		}
		Run("tap " + Right + "/fightButton/uiButton");
	}

	/// <summary>
	/// A fresh folder, the title tapped, the intro answered: the player is on the pay step.
	/// </summary>
	static string StartTutorial()
	{
		string dir = Boot.Fresh();
		Run("wait 2", "tap Title/overlayButton");
		RunUntil(() => Hint() == Line("TUTORIAL INTRO"));
		return dir;
	}

	[Fact]
	public void TitleTapLeadsThroughTheTutorialToItsDebriefAndTheMainMenu()
	{
		StartTutorial();
		Assert.True(The.One.gameMgr.isTutorial && The.One.gameMgr.isOnRailsTutorial);
		Assert.Equal(10, Battle.CommanderBlue.maxHp);
		Assert.Equal(4, Boot.CardsInHand().Count);
		Assert.Equal(Enumerable.Range(1, 9), Battle.calcLogic.cardHandNumbers.numerals.Select(n => n.value));

		Run("tap TapToContinue/button");
		RunUntil(() => Hint() == Line("TUTORIAL PAY") && Battle.turnMgr.phase == TurnManager.Phase.Deployment);
		Assert.Equal(Team.BlueTeam, Battle.turnMgr.currentTeam);
		Assert.False(Battle.dashboard.fightButton.controlIsEnabled);
		Assert.True(Battle.dashboard.addButton.uiButton.controlIsEnabled);

		CombatCard combatCard = Boot.CardsInHand().First(c => Pay(c));
		Run("tap " + PathOf(combatCard.button));
		Assert.Equal(Line("TUTORIAL LANE"), Hint());
		Run("tap Battle/DeploymentMgr/laneBButton");
		RunUntil(() => Hint() == Line("TUTORIAL FIGHT"));
		Assert.True(Battle.dashboard.fightButton.controlIsEnabled);

		Run("tap " + Right + "/fightButton/uiButton", "wait 0.1");
		Assert.Equal(Line("TUTORIAL MARCH"), Hint());
		RunUntil(() => Hint() == Line("TUTORIAL ENEMY TURN"));
		Assert.False(The.One.gameMgr.isOnRailsTutorial);
		Assert.Equal(4, Boot.CardsInHand().Count);
		RunUntil(Boot.IsPlayersTurn);
		Assert.Contains(The.One.gameMgr.allTroopSprites, troop => troop != null && troop.team == Team.YellowTeam);
		Assert.Equal(Line("TUTORIAL ENEMY TROOP"), Hint());
		Assert.Equal(0, EngineLoop.errorCount);

		// The rest is a battle as any other, played to the end.
		int lane = 0;
		for (int turn = 0; turn < 60 && !The.One.gameMgr.isGameOver; turn++)
		{
			PlayTurn(ref lane);
			RunUntil(() => Boot.IsPlayersTurn() || The.One.gameMgr.isGameOver);
			Assert.Equal(string.Empty, Hint());
		}
		RunUntil(() => The.One.debrief.MainMenuButton.gameObject.activeSelf, 30f);

		Assert.True(Battle.CommanderYellow.currentHp <= 0);
		string debrief = Run("show Debrief");
		Assert.Contains("\"COMMANDO\"", debrief);
		Assert.Contains("\"SMC GRUNT\"", debrief);
		Assert.Contains("\"TUTORIAL COMPLETE: 500\"", debrief);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial_complete", 0));
		Run("tap Debrief/victoryGO/MainMenuButton", "wait 1");
		Assert.Contains("MainMenu/Fancybot", Run("show MainMenu"));

		// Back on the main menu no battle is loaded: the options show the general set and replay the tutorial.
		Assert.False(The.One.battleMgrExists);
		Run("tap MainMenu/optionsButton", "wait 0.5", "tap OptionsMenu/overlayButton/NormalOptionsGO/ButtonWrapperOther/TutorialButton");
		RunUntil(() => Hint() == Line("TUTORIAL INTRO"));
		Assert.True(The.One.gameMgr.isOnRailsTutorial);
		Run("tap TapToContinue/button");
		RunUntil(() => Hint() == Line("TUTORIAL PAY") && Battle.turnMgr.phase == TurnManager.Phase.Deployment);
		combatCard = Boot.CardsInHand().First(c => Pay(c));
		Run("tap " + PathOf(combatCard.button), "tap Battle/DeploymentMgr/laneAButton");
		RunUntil(() => Hint() == Line("TUTORIAL FIGHT"));
		Run("tap " + Right + "/fightButton/uiButton");
		RunUntil(Boot.IsPlayersTurn);

		// Won again, it grants its drops but no more points.
		Battle.CommanderYellow.currentHp = 0;
		Run("tap " + Right + "/fightButton/uiButton");
		RunUntil(() => The.One.debrief.MainMenuButton.gameObject.activeSelf);
		Assert.Contains("\"TUTORIAL COMPLETE: 0\"", Run("show Debrief"));
		Assert.Contains("\"SMC GRUNT\"", Run("show Debrief"));
	}

	[Fact]
	public void AWrongActionDoesNotAdvanceAStep()
	{
		StartTutorial();
		List<Numeral> numerals = Battle.calcLogic.cardHandNumbers.numerals;
		CombatCard combatCard = Boot.CardsInHand()[0];

		// Intro: only the prompt takes a tap.
		Assert.Contains("ignored", Run("tap " + Right + "/fightButton/uiButton"));
		Run("tap " + PathOf(combatCard.button), "wait 1");
		Assert.Equal(Line("TUTORIAL INTRO"), Hint());
		Assert.Equal(TurnManager.Phase.None, Battle.turnMgr.phase);

		// Pay: Fight is off, and a card the calculator does not pay stays in the hand.
		Run("tap TapToContinue/button");
		RunUntil(() => Hint() == Line("TUTORIAL PAY") && Battle.turnMgr.phase == TurnManager.Phase.Deployment);
		Assert.Contains("ignored", Run("tap " + Right + "/fightButton/uiButton"));
		Run("tap " + PathOf(numerals.First(n => n.value != combatCard.card.cost)), "tap " + PathOf(combatCard.button), "wait 1");
		Assert.Equal(Line("TUTORIAL PAY"), Hint());
		Assert.Null(Battle.cardPileMgr.selectedCardGO);

		// Lane: cancelling puts the card back and the payment step's controls come back on.
		Run("tap " + Right + "/clearButton/uiButton");
		Assert.True(Pay(combatCard));
		Run("tap " + PathOf(combatCard.button));
		Assert.Equal(Line("TUTORIAL LANE"), Hint());
		Run("tap Battle/DeploymentMgr/cancelButton", "wait 0.5");
		Assert.Equal(Line("TUTORIAL PAY"), Hint());
		Assert.True(combatCard.tapEnabled && Battle.dashboard.clearButton.controlIsEnabled);
		Assert.False(Battle.dashboard.fightButton.controlIsEnabled);

		// Fight: with the card played, numerals and cards are off until Fight is tapped.
		Run("tap " + PathOf(combatCard.button), "tap Battle/DeploymentMgr/laneAButton");
		RunUntil(() => Hint() == Line("TUTORIAL FIGHT"));
		Assert.Contains("ignored", Run("tap " + PathOf(numerals.First(n => !n.isUsed))));
		Run("tap " + PathOf(Boot.CardsInHand()[0].button), "wait 1");
		Assert.Equal(Line("TUTORIAL FIGHT"), Hint());
		Assert.Null(Battle.cardPileMgr.selectedCardGO);
		Assert.Equal(TurnManager.Phase.Deployment, Battle.turnMgr.phase);
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void LeavingOrLosingTheTutorialLeavesItIncomplete()
	{
		string dir = StartTutorial();
		Run("tap TapToContinue/button");
		RunUntil(() => Hint() == Line("TUTORIAL PAY") && Battle.turnMgr.phase == TurnManager.Phase.Deployment);

		// Quitting the battle from its options: off the rails, nothing marked, the line gone.
		Run("tap " + Right + "/optionButton/uiButton", "tap OptionsMenu/overlayButton/NormalOptionsGO/ButtonWrapperBattle/QuitButton",
			"tap OptionsMenu/overlayButton/quitMenuGO/PopupQuitOKButton");
		RunUntil(() => EngineLoop.IsOnScreen(The.One.mainMenu.gameObject));
		Assert.False(The.One.gameMgr.isOnRailsTutorial);
		Assert.Equal(string.Empty, Hint());
		Assert.Equal(0, PlayerPrefs.GetInt("tutorial_complete", 0));

		// So the next launch's title tap starts it again; the player's base falls.
		Boot.Again(dir);
		Run("wait 2", "tap Title/overlayButton");
		RunUntil(() => Hint() == Line("TUTORIAL INTRO"));
		Assert.True(The.One.gameMgr.isOnRailsTutorial);
		RunUntil(() => Battle.CommanderBlue.currentHp == 10);
		Battle.CommanderBlue.StartCoroutine(Battle.CommanderBlue.Damage(10));
		RunUntil(() => EngineLoop.IsOnScreen(The.One.debrief.gameObject) && The.One.debrief.defeatGO.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("tutorial_complete", 0));
		Assert.Equal(0, EngineLoop.errorCount);
	}
}
