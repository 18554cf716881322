using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program's scene on a fresh data folder, as the program does on launch.
/// </summary>
public static class Boot
{
	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Fresh(bool dev = false, int seed = 1)
	{
		string dir = NewDataFolder();
		Program.Boot(dir, dev, seed);
		return dir;
	}

	public static void Again(string dir, bool dev = false, int seed = 1)
	{
		Program.Boot(dir, dev, seed);
	}

	/// <summary>
	/// A player past the tutorial, with the given prefs set too, taps the title of a fresh data
	/// folder: the main menu shows.
	/// </summary>
	public static string ToMainMenu(bool dev = false, Action prefs = null)
	{
		string dir = NewDataFolder();
		Application.persistentDataPath = dir;
		PlayerPrefs.SetInt("tutorial_complete", 1);
		prefs?.Invoke();
		PlayerPrefs.Save();
		Again(dir, dev);
		Run("wait 1");
		Run("tap Title/overlayButton");
		return dir;
	}

	/// <summary>
	/// A player past the tutorial with every commander open picks the commander on the main menu
	/// and confirms the fight.
	/// </summary>
	public static string StartBattle(EnemyCommander commander, bool turbo, bool dev = false)
	{
		string dir = ToMainMenu(dev, () =>
		{
			PlayerPrefs.SetInt("player1_unlock_all_enemies", 1);
			PlayerPrefs.SetInt("player1_turbo_mode", turbo ? 1 : 0);
		});
		Run("tap MainMenu/" + commander);
		Run("tap BattleConfirm/okButton");
		return dir;
	}

	public static void Run(string line)
	{
		Program.Command(line, TextWriter.Null);
	}

	/// <summary>
	/// Runs frames until the condition holds, tapping to continue whenever the computer shows the
	/// card it plays; the number of such taps.
	/// </summary>
	public static int RunUntil(Func<bool> condition, float seconds = 300f)
	{
		int continues = 0;
		for (int frame = 0; frame < seconds * 60f && !condition(); frame++)
		{
			if (EngineLoop.IsOnScreen(The.One.tapToContinue.button.gameObject))
			{
				Run("tap TapToContinue/button");
				continues++;
			}
			EngineLoop.Step();
		}
		Assert.True(condition(), "condition not reached in " + seconds + " s");
		Assert.Equal(0, EngineLoop.errorCount);
		return continues;
	}

	public static bool IsPlayersTurn()
	{
		BattleMgr battle = The.One.battleMgr;
		return battle.turnMgr.currentTeam == Team.BlueTeam && battle.turnMgr.phase == TurnManager.Phase.Deployment
			&& battle.dashboard.fightButton.controlIsEnabled;
	}

	public static List<CombatCard> CardsInHand()
	{
		return The.One.battleMgr.cardHand.GetComponentsInChildren<CombatCard>().ToList();
	}
}
