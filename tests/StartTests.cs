/*
 * Runs text commands through Program.Command against the built scene and checks the title, the
 * main menu, the battle confirm, the exit prompt, camera sizing and commander unlocks by searching
 * the printed output. Run sends a sequence of commands to one shared writer and returns everything
 * they printed.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start: title, main menu, battle confirm, exit prompt, and the screen sizes they lay out by.
/// </summary>
public class StartTests
{
	/// <summary>
	/// Output from every command is concatenated, so callers search the combined text rather than
	/// one command's result.
	/// </summary>
	public static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string command in commands)
		{
			Program.Command(command, output);
		}
		return output.ToString();
	}

	[Fact]
	public void TitleSlidesInThenATapOnAFreshFolderStartsTheTutorialBattle()
	{
		Boot.Fresh();
		// Before any wait the TAP prompt is not shown yet; after 2 seconds it appears on
		// Title/tapGO.
		Assert.DoesNotContain("TAP", Run("show Title"));
		Assert.Contains("Title/tapGO  \"TAP\"", Run("wait 2", "show Title"));
		Run("tap Title/overlayButton", "wait 0.5");
		Assert.Null(The.One.title);
		// On a fresh folder the tap starts the tutorial against SgtSlam. After 0.5 seconds either
		// the versus screen has closed or the battle manager exists, so either is accepted.
		Assert.Equal(EnemyCommander.SgtSlam, The.One.gameMgr.opposingCommander);
		Assert.True(The.One.vs.isClosed || The.One.battleMgrExists);
	}

	[Fact]
	public void TitleTapAfterTheTutorialOpensTheMainMenu()
	{
		Boot.ToMainMenu();
		string menu = Run("wait 0.5", "show MainMenu");
		Assert.Contains("MainMenu/SgtSlam  \"SGT SLAM\"", menu);
		// A locked commander shows "(LOCKED)" and is disabled, and no engine errors were logged.
		Assert.Contains("MainMenu/Fancybot  \"FANCYBOT (LOCKED)\" disabled", menu);
		Assert.Contains("\"LEVEL 1\"", menu);
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void PickingAnOpenCommanderGoesThroughTheConfirmToTheBattleTransition()
	{
		Boot.ToMainMenu();
		Run("wait 0.5");
		Assert.Contains("ignored: MainMenu/Fancybot (disabled)", Run("tap MainMenu/Fancybot"));
		Run("tap MainMenu/SgtSlam", "wait 0.2");
		Assert.Contains("\"FIGHT SGT. SLAM?\"", Run("show BattleConfirm"));
		// An empty show means the main menu is hidden while the confirm is open.
		Assert.Equal("", Run("show MainMenu"));

		Run("tap BattleConfirm/cancelButton", "wait 0.2");
		Assert.Equal("", Run("show BattleConfirm"));
		Assert.Contains("SGT SLAM", Run("show MainMenu"));

		Run("tap MainMenu/SgtSlam", "tap BattleConfirm/okButton", "wait 1");
		Assert.Equal(EnemyCommander.SgtSlam, The.One.gameMgr.opposingCommander);
		Assert.True(The.One.vs.isClosed || The.One.battleMgrExists);
	}

	[Fact]
	public void EscapeOnTheMainMenuAsksBeforeQuitting()
	{
		Boot.ToMainMenu();
		Run("wait 0.5", "key Escape", "wait 0.1");
		Assert.Contains("QUIT THE GAME?", Run("show MainMenu/exitConfirm"));
		Run("tap MainMenu/exitConfirm/overlayButton/cancelButton");
		Assert.DoesNotContain("QUIT THE GAME?", Run("show MainMenu/exitConfirm"));
		Assert.False(Application.quitRequested);
		Run("key Escape", "wait 0.1");
		// Program.Command returns false for the okay tap, and quitRequested, false until now,
		// becomes true.
		Assert.False(Program.Command("tap MainMenu/exitConfirm/overlayButton/okayButton", TextWriter.Null));
		Assert.True(Application.quitRequested);
	}

	/// <summary>
	/// 1024x768 is not squished: orthographic size 384 is half of 768, the world is 1024 by 768 and
	/// cards are 39 high. 1136x640 is squished, with size 320 and cards 32 high.
	/// </summary>
	[Theory]
	[InlineData(1024, 768, false, 768f, 1024f, 384f)]
	[InlineData(1136, 640, true, 640f, 1136f, 320f)]
	public void CameraFitsAWholeMultipleAndMeasuresTheScreenInWorldUnits(int width, int height, bool squished, float worldHeight, float worldWidth, float orthographicSize)
	{
		// A new folder and a cleared loop come before setting Screen, so Scene.Build lays out with
		// these sizes.
		Application.persistentDataPath = Boot.NewDataFolder();
		EngineLoop.Clear();
		Screen.width = width;
		Screen.height = height;
		Scene.Build();
		MainCamera camera = The.One.mainCamera;
		Assert.Equal(orthographicSize, camera.cameraToMeasure.orthographicSize);
		Assert.Equal(squished, camera.isSquished);
		Assert.Equal(worldHeight, camera.screenHeightMagnified);
		Assert.Equal(worldWidth, camera.screenWidthMagnified);
		Assert.Equal(worldWidth / 2f, camera.screenHalfWidthMagnified);
		Assert.Equal(squished ? 32f : 39f, camera.cardHeight);
	}

	[Fact]
	public void CommandersOpenAtTheirLevelOrWithUnlockAllEnemies()
	{
		Boot.ToMainMenu();
		MainMenu menu = The.One.mainMenu;
		Assert.True(menu.IsUnlocked(EnemyCommander.SgtSlam));
		Assert.False(menu.IsUnlocked(EnemyCommander.Fancybot));
		// Sets xp to the threshold of Fancybot's level, then saves and refreshes so IsUnlocked
		// sees the new level. Stardog stays locked, and unlockAllEnemies opens ShadowNerd without
		// changing xp.
		The.One.persistenceMgr.xp = The.One.csvMgr.GetLevel(The.One.csvMgr.GetCommanderInfo(EnemyCommander.Fancybot).level).xp;
		The.One.persistenceMgr.SavePrefs();
		The.One.xpMgr.RefreshLevelInfo();
		Assert.True(menu.IsUnlocked(EnemyCommander.Fancybot));
		Assert.False(menu.IsUnlocked(EnemyCommander.Stardog));
		The.One.persistenceMgr.unlockAllEnemies = true;
		Assert.True(menu.IsUnlocked(EnemyCommander.ShadowNerd));
	}
}
