/*
 * Tests the development tools by driving the scene with StartTests command lists and reading the
 * text that "show" commands return. Most tests pass true as the first argument to Boot.ToMainMenu,
 * which the last test leaves out to show that nothing of the dev set appears. OpenDevOptions and
 * OpenBattlefieldTest chain menu taps with short waits, and the battle debug overlay is reached
 * through "click" and "type gui" commands whose results are read as "gui:" lines.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The development build's tools: the dev options, the battlefield test and the battle debug
/// overlay; none of them shows without --dev.
/// </summary>
public class DevTests
{
	/// <summary>
	/// Path prefixes of the normal options set, the dev set and the battle lanes, joined with child
	/// names in the tests.
	/// </summary>
	const string Normal = "OptionsMenu/overlayButton/NormalOptionsGO/";
	const string Dev = "OptionsMenu/overlayButton/DevOptionsGO/";
	const string Lanes = "Battle/Battlefield/BattleLanes/";

	static string Run(params string[] commands)
	{
		// Runs all commands in order and returns what the "show" commands printed, which tests
		// search with Contains.
		return StartTests.Run(commands);
	}

	static void OpenDevOptions()
	{
		Run("tap MainMenu/optionsButton", "wait 0.2", "tap " + Normal + "DevOptionsButton", "wait 0.1");
	}

	static void OpenBattlefieldTest()
	{
		Boot.ToMainMenu(true);
		OpenDevOptions();
		Run("tap " + Dev + "ButtonWrapperOtherDev/BattlefieldTestButton", "wait 1");
	}

	static int TroopCount()
	{
		// Troops on the board are counted as TroopSprite objects under the battlefield's troop
		// bucket.
		return The.One.battleMgr.battlefield.troopBucketGO.GetComponentsInChildren<TroopSprite>().Length;
	}

	static bool Shown(string path)
	{
		return EngineLoop.IsOnScreen(EngineLoop.FindPath(path));
	}

	[Fact]
	public void DevPanelSwapsWithTheNormalOneAndKeepsItsTogglesAndXPWhenTheMenuCloses()
	{
		Boot.ToMainMenu(true, () => PlayerPrefs.SetInt("player1_xp", 500));
		OpenDevOptions();
		Assert.Equal("500", The.One.optionsMenu.XPTextField.Text);
		Assert.True(Shown(Dev + "ButtonWrapperOtherDev/FillLibraryButton"));
		// Outside a battle the dev panel hides its battle group, and it replaces the normal set,
		// whose dev button is hidden while it shows.
		Assert.False(Shown(Dev + "ButtonWrapperBattleDev"));
		Assert.False(Shown(Normal + "DevOptionsButton"));
		Run("tap " + Dev + "BackToNormalOptionsButton");
		Assert.True(Shown(Normal + "DevOptionsButton"));
		Assert.False(Shown(Dev + "XPTextField"));

		// Tapping the overlay closes the menu and stores the toggles and XP; the level is then
		// recomputed for 5000 XP and must be above 1, and Fancybot no longer shows as locked.
		Run("tap " + Normal + "DevOptionsButton", "toggle " + Dev + "UnlockAllEnemiesToggleBtn", "toggle " + Dev + "PayAnyNumeralToggleBtn",
			"toggle " + Dev + "PacifistCommandersToggleBtn", "type " + Dev + "XPTextField 5000", "tap OptionsMenu/overlayButton", "wait 0.2");
		Assert.True(The.One.persistenceMgr.unlockAllEnemies);
		Assert.True(The.One.persistenceMgr.payAnyNumeral);
		Assert.True(The.One.persistenceMgr.pacifistCommanders);
		Assert.Equal(5000, The.One.xpMgr.GetStoredXP());
		Assert.Equal(The.One.csvMgr.GetLevelForXP(5000).level, The.One.xpMgr.levelInfo.level);
		Assert.True(The.One.xpMgr.levelInfo.level > 1);
		Assert.DoesNotContain("LOCKED", Run("tap MainMenu/Fancybot", "tap BattleConfirm/cancelButton", "show MainMenu"));

		// A non-numeric XP field stores zero.
		OpenDevOptions();
		// Typing a non-number stores 0 XP, which puts the player back at level 1.
		Run("type " + Dev + "XPTextField lots", "tap OptionsMenu/overlayButton");
		Assert.Equal(0, PlayerPrefs.GetInt("player1_xp", -1));
		Assert.Equal(1, The.One.xpMgr.levelInfo.level);
	}

	[Fact]
	public void FillAndNukeLibraryAskFirst()
	{
		Boot.ToMainMenu(true);
		int starter = The.One.deckMgr.LoadLibrary().Count;
		OpenDevOptions();
		Run("tap " + Dev + "ButtonWrapperOtherDev/FillLibraryButton");
		Assert.Contains("FILL THE LIBRARY?", Run("show OptionsMenu"));
		Run("tap OptionsMenu/overlayButton/FillLibraryDialogGO/cancelButton");
		Assert.Equal(starter, The.One.deckMgr.LoadLibrary().Count);
		Run("tap " + Dev + "ButtonWrapperOtherDev/FillLibraryButton", "tap OptionsMenu/overlayButton/FillLibraryDialogGO/okayButton");
		// Filling gives three copies of every card whose owner is not "N/A", plus those whose name
		// contains "TRAVEL HATE".
		Assert.Equal(3 * The.One.csvMgr.cards.Count(c => c.owner != "N/A" || c.name.Contains("TRAVEL HATE")), The.One.deckMgr.LoadLibrary().Count);
		Run("tap " + Dev + "ButtonWrapperOtherDev/NukeLibraryButton", "tap OptionsMenu/overlayButton/NukeLibraryDialogGO/okayButton");
		// Nuking goes back to the starting library size, not to an empty library.
		Assert.Equal(starter, The.One.deckMgr.LoadLibrary().Count);
	}

	[Fact]
	public void BattlefieldTestOpensThePresetBoardWithBlueToDeploy()
	{
		OpenBattlefieldTest();
		Assert.Equal(EnemyCommander.HateBit, The.One.gameMgr.opposingCommander);
		Assert.Equal(24, TroopCount());
		Assert.Equal(Team.BlueTeam, The.One.battleMgr.turnMgr.currentTeam);
		Assert.Equal(TurnManager.Phase.Deployment, The.One.battleMgr.turnMgr.phase);
		// Names are wrapped in quotes before joining, so Contains matches a whole display name
		// rather than part of one.
		Assert.Contains("\"HATE WRECKERS\"", string.Join(",", The.One.battleMgr.battlefield.GetTroopsInLane(LaneID.A).Select(t => "\"" + t.card.cardDisplayName + "\"")));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void BattlefieldTestShowsHateBitAndFightsWithoutError()
	{
		OpenBattlefieldTest();
		// The yellow avatar frame shows Hate Bit idle; the fight must run through to the player's
		// next turn.
		Assert.Contains("anim=HATEBIT idle", Run("show Battle/Dashboard/DashboardTop/avatarFrameYellowGO"));
		Run("tap Battle/Dashboard/DashboardRight/fightButton/uiButton", "wait 1");
		Boot.RunUntil(Boot.IsPlayersTurn);
	}

	[Fact]
	public void DebugOverlayPlacesAChosenTroopOnATappedZone()
	{
		OpenBattlefieldTest();
		// Tapping a zone during the test makes the overlay offer to place a troop there.
		Run("tap " + Lanes + "LaneA/Blue3", "wait 0.1");
		Assert.Contains("gui: Place Troop in Lane A Zone Blue3", Run("show Battle/BattleDebug"));
		// Typing into the overlay's field filters the card list, so SMC GRUNT is offered and
		// COMMANDO is not.
		Run("click Place Troop in Lane A Zone Blue3", "wait 0.1", "click Yellow Team", "wait 0.1", "type gui GRUNT", "wait 0.1");
		string cards = Run("show Battle/BattleDebug");
		Assert.Contains("gui: SMC GRUNT", cards);
		Assert.DoesNotContain("gui: COMMANDO", cards);
		Run("click SMC GRUNT", "wait 0.5");
		Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.A][ZoneID.Blue3];
		Assert.Equal("SMC GRUNT", zone.Occupant.card.cardName);
		Assert.Equal(Team.YellowTeam, zone.Occupant.team);
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void DebugOptionsRunEachBattlefieldScenario()
	{
		OpenBattlefieldTest();
		foreach (string scenario in new[] { "Self-Destruct Base", "Long Self-Destruct Chain", "Gajilion Yellow Troops", "Counterstrike Versus Armor" })
		{
			Run("click Debug Options", "wait 0.1", "click Battlefield Scenarios", "wait 0.1");
			Assert.Contains("gui: " + scenario, Run("show Battle/BattleDebug"));
			Run("click " + scenario, "wait 1");
			Assert.True(TroopCount() > 0, scenario);
		}
		// Each scenario starts from an empty board: the last one holds only its own six troops.
		Assert.Equal(6, TroopCount());
		Run("click Debug Options", "wait 0.1", "click Battlefield Scenarios", "wait 0.1", "click Back", "wait 0.1");
		Assert.Contains("gui: Battlefield Scenarios", Run("show Battle/BattleDebug"));
		// Back from the scenario list returns to the entry that lists it, and Cancel then returns
		// to the Debug Options entry.
		Run("click Cancel", "wait 0.1");
		Assert.Contains("gui: Debug Options", Run("show Battle/BattleDebug"));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void SaveStateAndVictoryNowDuringThePlayersTurn()
	{
		Boot.StartBattle(EnemyCommander.Fancybot, true, true);
		Boot.RunUntil(Boot.IsPlayersTurn);
		// In a battle, Escape opens the options; the dev panel then shows its battle group with
		// save state and victory now.
		Run("key Escape", "wait 0.1", "tap " + Normal + "DevOptionsButton", "tap " + Dev + "ButtonWrapperBattleDev/SaveStateButton");
		Assert.Contains("CURRENT GAME STATE SAVED TO FILE: sg", Run("show OptionsMenu"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "asg.txt")));
		// Saving writes asg.txt and exactly one file named sg followed by more text.
		Assert.Single(Directory.GetFiles(Application.persistentDataPath, "sg*.txt"));

		Run("tap OptionsMenu/overlayButton/SaveStateDialogGO/okayButton", "tap " + Dev + "ButtonWrapperBattleDev/VictoryNowButton", "wait 3");
		// Victory now ends the battle: the debrief shows and the opposing commander becomes
		// ShadowNerd.
		Assert.Equal(EnemyCommander.ShadowNerd, The.One.gameMgr.opposingCommander);
		Assert.True(EngineLoop.IsOnScreen(The.One.debrief.gameObject));
	}

	[Fact]
	public void NoDevToolShowsWithoutDev()
	{
		Boot.ToMainMenu(prefs: () => PlayerPrefs.SetInt("player1_turbo_mode", 1));
		Assert.DoesNotContain("DEV OPTIONS", Run("tap MainMenu/optionsButton", "wait 0.2", "show OptionsMenu"));
		Run("tap OptionsMenu/overlayButton", "tap MainMenu/SgtSlam", "tap BattleConfirm/okButton", "wait 6");
		Assert.True(The.One.battleMgrExists);
		// Without dev the whole-scene show prints no "gui:" line, so the battle debug overlay is
		// absent.
		Assert.DoesNotContain("gui:", Run("show"));
	}
}
