using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The options menu from the main menu and from a battle, the credits, the privacy panel, the exit
/// prompt and the game log, through the scene; then the menu's rules.
/// </summary>
public class OptionsTests
{
	const string Menu = "OptionsMenu/overlayButton";
	const string Normal = Menu + "/NormalOptionsGO";
	const string Battle = Normal + "/ButtonWrapperBattle";
	const string Other = Normal + "/ButtonWrapperOther";

	static OptionsMenu Options
	{
		get { return The.One.optionsMenu; }
	}

	static void Run(string line)
	{
		Program.Command(line, TextWriter.Null);
	}

	static bool Shown(string path)
	{
		GameObject go = EngineLoop.FindPath(path);
		return go != null && EngineLoop.IsOnScreen(go);
	}

	/// <summary>
	/// A player past the tutorial, with the given prefs, on the main menu.
	/// </summary>
	static void ToMainMenu(bool dev = false, Action prefs = null)
	{
		Application.persistentDataPath = Boot.NewDataFolder();
		PlayerPrefs.SetInt("tutorial_complete", 1);
		PlayerPrefs.SetInt("player1_unlock_all_enemies", 1);
		prefs?.Invoke();
		PlayerPrefs.Save();
		Boot.Again(Application.persistentDataPath, dev);
		Run("wait 1");
		Run("tap Title/overlayButton");
	}

	/// <summary>
	/// Confirms a fight from the main menu and runs until the player's turn, tapping to continue
	/// through the computer's plays.
	/// </summary>
	static void ToPlayersTurn()
	{
		ToMainMenu();
		Run("tap MainMenu/Fancybot");
		Run("tap BattleConfirm/okButton");
		RunUntil(() => The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && The.One.battleMgr.dashboard.fightButton.controlIsEnabled);
	}

	static void RunUntil(Func<bool> condition, float seconds = 120f)
	{
		for (int frame = 0; frame < seconds * 60f && !condition(); frame++)
		{
			if (EngineLoop.IsOnScreen(The.One.tapToContinue.button.gameObject))
			{
				Run("tap TapToContinue/button");
			}
			EngineLoop.Step();
		}
		Assert.True(condition(), "condition not reached in " + seconds + " s");
		Assert.Equal(0, EngineLoop.errorCount);
	}

	/// <summary>What Application.OpenURL printed while the command ran.</summary>
	static string Opened(string line)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Run(line);
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString().Trim();
	}

	static float[] ThemeVolumes()
	{
		float[] volumes = The.One.soundMgr.GetComponentsInChildren<AudioSource>().Where(s => s.loop).Select(s => s.volume).ToArray();
		Assert.Equal(4, volumes.Length);
		return volumes;
	}

	[Fact]
	public void VolumeSlidersApplyAtOnceAndTappingOutsideSavesAndCloses()
	{
		ToMainMenu();
		Run("tap MainMenu/optionsButton");
		Run("slide " + Normal + "/MusicVolumeSlider 0.3");
		Run("slide " + Normal + "/SoundFXVolumeSlider 0.6");

		Assert.All(ThemeVolumes(), v => Assert.Equal(0.3f, v));
		Assert.Equal(0.6f, The.One.soundMgr.fxSource.volume);
		Assert.Equal(0.6f, The.One.soundMgr.buttonSource.volume);
		Assert.Contains("Button", The.One.soundMgr.fxSource.played);
		Assert.False(PlayerPrefs.HasKey("player1_music_volume"));

		Run("tap " + Menu);
		Assert.False(Shown(Menu));
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("player1_music_volume"));
		Assert.Equal(0.6f, PlayerPrefs.GetFloat("player1_fx_volume"));
		Boot.Again(Application.persistentDataPath);
		Assert.All(ThemeVolumes(), v => Assert.Equal(0.3f, v));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void TurboToggleIsSavedAtOnceAndShowsTheFlame()
	{
		ToMainMenu();
		Run("tap MainMenu/optionsButton");
		Assert.False(Shown(Normal + "/TurboModeToggleBtn/TurboFlame"));
		Run("toggle " + Normal + "/TurboModeToggleBtn");

		Assert.True(Shown(Normal + "/TurboModeToggleBtn/TurboFlame"));
		Assert.Equal(1, PlayerPrefs.GetInt("player1_turbo_mode"));
		Boot.Again(Application.persistentDataPath);
		Assert.True(The.One.persistenceMgr.isTurboMode);
	}

	[Fact]
	public void CreditsAloneScrollThenReturnToTheMainMenu()
	{
		ToMainMenu();
		Run("tap MainMenu/optionsButton");
		Run("tap " + Other + "/CreditsButton");

		Assert.False(Shown("MainMenu"));
		Assert.False(Shown(Menu));
		Assert.Contains("PROGRAMMED BY:", The.One.ending.creditsLabel.Text);
		Assert.False(Shown("Credits/hateBitSprite"));
		Assert.True(Shown("Credits/skipButton"));
		RunUntil(() => !The.One.ending.gameObject.activeSelf, 15f);
		Assert.True(Shown("MainMenu"));
		Assert.False(The.One.persistenceMgr.credits);
		Assert.InRange((int)The.One.gameMgr.opposingCommander, 2, 6);
	}

	[Fact]
	public void EarnedCreditsPlayTheEndingFirstAndSkipGoesBackToTheMainMenu()
	{
		ToMainMenu(prefs: () => PlayerPrefs.SetInt("player1_credits", 1));
		Run("tap MainMenu/optionsButton");
		Run("tap " + Other + "/CreditsButton");
		Run("wait 3");

		Assert.StartsWith("CONG", The.One.ending.creditsLabel.Text);
		Assert.DoesNotContain("PROGRAMMED BY:", The.One.ending.creditsLabel.Text);
		Assert.True(Shown("Credits/hateBitSprite"));
		Run("tap Credits/skipButton");
		Assert.False(The.One.ending.gameObject.activeSelf);
		Assert.True(Shown("MainMenu"));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void EscapeInTheBattleOpensAndPausesThenSavesAndResumes()
	{
		ToPlayersTurn();
		Run("key Escape");
		Assert.True(Shown(Battle + "/RestartButton"));
		Assert.False(Shown(Other));
		Assert.Equal(0f, Time.timeScale);
		Run("slide " + Normal + "/MusicVolumeSlider 0.5");

		Run("key Escape");
		Assert.False(Shown(Menu));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("player1_music_volume"));
	}

	[Fact]
	public void RestartAsksFirstThenStartsTheBattleAgain()
	{
		ToPlayersTurn();
		Run("tap Battle/Dashboard/DashboardRight/optionButton/uiButton");
		Run("tap " + Battle + "/RestartButton");
		Assert.True(Shown(Menu + "/restartMenuGO/question"));
		Run("tap " + Menu + "/restartMenuGO/PopupRestartCancelButton");
		Assert.False(Shown(Menu + "/restartMenuGO"));
		Assert.True(Shown(Battle));
		Assert.Equal(0f, Time.timeScale);

		Run("tap " + Battle + "/RestartButton");
		Run("tap " + Menu + "/restartMenuGO/PopupRestartOKButton");
		Assert.Equal(1f, Time.timeScale);
		RunUntil(() => File.ReadAllLines(Path.Combine(Application.persistentDataPath, "gamelog.txt"))
			.Count(line => line.Contains("started a match")) == 2, 10f);
		Assert.False(Shown(Menu));
	}

	[Fact]
	public void QuitLeavesTheBattleForTheMainMenu()
	{
		ToPlayersTurn();
		Run("key Escape");
		Run("tap " + Battle + "/QuitButton");
		Run("tap " + Menu + "/quitMenuGO/PopupQuitOKButton");
		Run("wait 2");

		Assert.True(Shown("MainMenu/optionsButton"));
		Assert.False(Shown("Battle"));
		Assert.False(Shown(Menu));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(The.One.soundMgr.GetComponentsInChildren<AudioSource>().Single(s => s.clipName == "ThemeMain").isPlaying);
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void DrawAgainDiscardsTheHandAndDealsANewOne()
	{
		ToPlayersTurn();
		CombatCard[] before = The.One.battleMgr.cardHand.GetComponentsInChildren<CombatCard>();
		Run("key Escape");
		Run("tap " + Battle + "/DrawAgainButton");

		Assert.False(Shown(Menu));
		Assert.Equal(1f, Time.timeScale);
		Assert.False(The.One.combatCardPool.allowRegenerate);
		RunUntil(() => The.One.battleMgr.cardHand.GetComponentsInChildren<CombatCard>().Length == before.Length
			&& The.One.battleMgr.cardHand.GetComponentsInChildren<CombatCard>().All(c => c.tapEnabled), 10f);
		Assert.Empty(The.One.battleMgr.cardHand.GetComponentsInChildren<CombatCard>().Intersect(before));
	}

	[Fact]
	public void FeedbackAndRateCloseTheMenuAndOpenTheirUrls()
	{
		ToMainMenu();
		Run("tap MainMenu/optionsButton");
		Assert.StartsWith("open URL: mailto:support@studio.example", Opened("tap " + Other + "/FeedbackButtonOther"));
		Assert.False(Shown(Menu));
		Run("tap MainMenu/optionsButton");
		Assert.Equal("open URL: http://play.google.com/store/apps/details?id=" + Application.identifier, Opened("tap " + Other + "/RateButtonOther"));
		Assert.False(Shown(Menu));
	}

	[Fact]
	public void PrivacyPanelShowsOpensThePolicyAndHides()
	{
		ToMainMenu();
		Assert.False(Shown("PrivacyInfo/EzUiBlocker"));
		Run("tap MainMenu/optionsButton");
		Run("tap " + Other + "/PrivacyButton");

		CanvasGroup panel = The.One.privacyInfoMgr.privacyInfoCanvasGroup;
		Assert.True(Shown("PrivacyInfo/EzUiBlocker"));
		Assert.Equal(1f, panel.alpha);
		Assert.True(panel.interactable && panel.blocksRaycasts);
		Assert.Equal("open URL: http://studio.example/privacy-policy", Opened("tap PrivacyInfo/EzUiBlocker/privacyInfoPanel/policyLinkButton"));
		Run("tap PrivacyInfo/EzUiBlocker/privacyInfoPanel/closeButton");
		Assert.False(Shown("PrivacyInfo/EzUiBlocker"));
		Assert.Equal(0f, panel.alpha);
		Assert.False(panel.interactable || panel.blocksRaycasts);
		Assert.True(Shown(Other));
	}

	[Fact]
	public void ExitPromptCancelsOrQuits()
	{
		ToMainMenu();
		Assert.False(Shown("MainMenu/exitConfirm/overlayButton"));
		Run("key Escape");
		Assert.True(Shown("MainMenu/exitConfirm/overlayButton/question"));
		Run("tap MainMenu/exitConfirm/overlayButton/cancelButton");
		Assert.False(Shown("MainMenu/exitConfirm/overlayButton"));
		Assert.False(Application.quitRequested);

		Run("key Escape");
		try
		{
			Assert.False(Program.Command("tap MainMenu/exitConfirm/overlayButton/okayButton", TextWriter.Null));
			Assert.True(Application.quitRequested);
		}
		finally
		{
			Application.quitRequested = false;
		}
	}

	[Fact]
	public void GameLogKeepsTheLastHundredLinesAcrossARestart()
	{
		string dir = Boot.Fresh();
		for (int i = 0; i < 150; i++)
		{
			The.One.gameLogMgr.WriteLine("line " + i);
		}
		Boot.Again(dir);
		The.One.gameLogMgr.WriteLine("after restart");

		string[] lines = File.ReadAllLines(Path.Combine(dir, "gamelog.txt"));
		Assert.Equal(100, lines.Length);
		Assert.EndsWith("> line 51", lines[0]);
		Assert.EndsWith("> after restart", lines[99]);
	}

	[Theory]
	[InlineData("")]
	[InlineData("lots")]
	public void AnEmptyOrNonNumericXPFieldStoresZero(string typed)
	{
		ToMainMenu(true, () => PlayerPrefs.SetInt("player1_xp", 500));
		Run("tap MainMenu/optionsButton");
		Run("tap " + Normal + "/DevOptionsButton");
		Assert.Equal("500", Options.XPTextField.Text);
		Run("type " + Menu + "/DevOptionsGO/XPTextField " + typed);
		Run("tap " + Menu);

		Assert.Equal(0, The.One.persistenceMgr.xp);
		Assert.Equal(0, PlayerPrefs.GetInt("player1_xp", -1));
		Assert.Equal(1, The.One.xpMgr.levelInfo.level);
	}

	[Fact]
	public void DevOptionsShowOnlyInADevBuild()
	{
		ToMainMenu();
		Run("tap MainMenu/optionsButton");
		Assert.False(Shown(Normal + "/DevOptionsButton"));
		Assert.False(Shown(Menu + "/DevOptionsGO"));

		ToMainMenu(true);
		Run("tap MainMenu/optionsButton");
		Run("tap " + Normal + "/DevOptionsButton");
		Assert.True(Shown(Menu + "/DevOptionsGO/ButtonWrapperOtherDev/FillLibraryButton"));
		Assert.False(Shown(Menu + "/DevOptionsGO/ButtonWrapperBattleDev"));
		Assert.False(Shown(Normal));
		Run("tap " + Menu + "/DevOptionsGO/BackToNormalOptionsButton");
		Assert.True(Shown(Normal));
		Assert.False(Shown(Menu + "/DevOptionsGO"));
	}

	[Fact]
	public void VolumesDefaultToFull()
	{
		ToMainMenu();
		Run("tap MainMenu/optionsButton");

		Assert.Equal(1f, Options.MusicVolumeSlider.Value);
		Assert.Equal(1f, Options.SoundFXVolumeSlider.Value);
		Assert.All(ThemeVolumes(), v => Assert.Equal(1f, v));
		Assert.Equal(1f, The.One.soundMgr.fxSource.volume);
	}

	[Fact]
	public void OnTheComputersTurnTheMenuShowsTheGeneralButtonsAndDoesNotPause()
	{
		ToMainMenu();
		Run("tap MainMenu/Fancybot");
		Run("tap BattleConfirm/okButton");
		for (int frame = 0; frame < 1200 && !The.One.battleMgrExists; frame++)
		{
			EngineLoop.Step();
		}
		RunUntil(() => The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam, 20f);
		Run("key Escape");

		Assert.True(Shown(Other + "/CreditsButton"));
		Assert.False(Shown(Battle));
		Assert.Equal(1f, Time.timeScale);
	}
}
