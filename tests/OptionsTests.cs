/*
 * Tests the options menu from the main menu and from a battle by running Boot commands and reading
 * the menu paths, the sound manager's sources, Time.timeScale and the stored prefs. Shown
 * tolerates missing objects, Opened captures the console while one command runs, and ThemeVolumes
 * reads the four looping theme sources. Restarts through Boot.Again show which settings were
 * stored and which only applied for the session.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The options menu from the main menu and from a battle, the credits, the privacy panel and the
/// game log, through the scene; then the menu's rules. The dev options are in DevTests.
/// </summary>
public class OptionsTests
{
	/// <summary>
	/// Path of the menu overlay; the normal set and its battle and general button groups hang
	/// beneath it.
	/// </summary>
	const string Menu = "OptionsMenu/overlayButton";
	const string Normal = Menu + "/NormalOptionsGO";
	const string Battle = Normal + "/ButtonWrapperBattle";
	const string Other = Normal + "/ButtonWrapperOther";

	static bool Shown(string path)
	{
		GameObject go = EngineLoop.FindPath(path);
		// FindPath gives null for an absent object, so that case counts as not shown instead of
		// reaching IsOnScreen.
		return go != null && EngineLoop.IsOnScreen(go);
	}

	/// <summary>What Application.OpenURL printed while the command ran.</summary>
	static string Opened(string line)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		// Console output is swapped only around the one command and restored in finally, so a
		// failing command leaves the console as it was; Trim drops the trailing newline.
		Console.SetOut(output);
		try
		{
			Boot.Run(line);
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString().Trim();
	}

	static float[] ThemeVolumes()
	{
		// Looping sources are the theme tracks; the count is asserted here so every caller also
		// checks there are four.
		float[] volumes = The.One.soundMgr.GetComponentsInChildren<AudioSource>().Where(s => s.loop).Select(s => s.volume).ToArray();
		Assert.Equal(4, volumes.Length);
		return volumes;
	}

	[Fact]
	public void VolumeSlidersApplyAtOnceAndTappingOutsideSavesAndCloses()
	{
		Boot.ToMainMenu();
		Boot.Run("tap MainMenu/optionsButton");
		Assert.Equal(1f, The.One.optionsMenu.MusicVolumeSlider.Value);
		Assert.Equal(1f, The.One.optionsMenu.SoundFXVolumeSlider.Value);
		Assert.All(ThemeVolumes(), v => Assert.Equal(1f, v));
		// Slider changes reach the sources at once, and the effects slider also plays the button
		// sound, but nothing is stored until the menu closes.
		Boot.Run("slide " + Normal + "/MusicVolumeSlider 0.3");
		Boot.Run("slide " + Normal + "/SoundFXVolumeSlider 0.6");

		Assert.All(ThemeVolumes(), v => Assert.Equal(0.3f, v));
		Assert.Equal(0.6f, The.One.soundMgr.fxSource.volume);
		Assert.Equal(0.6f, The.One.soundMgr.buttonSource.volume);
		Assert.Contains("Button", The.One.soundMgr.fxSource.played);
		Assert.False(PlayerPrefs.HasKey("player1_music_volume"));

		// Tapping outside the panel closes the menu and stores both volumes; the restart then
		// applies the stored 0.3 to every theme.
		Boot.Run("tap " + Menu);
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
		Boot.ToMainMenu();
		Boot.Run("tap MainMenu/optionsButton");
		Assert.False(Shown(Normal + "/TurboModeToggleBtn/TurboFlame"));
		// The turbo toggle stores its pref at once, without closing the menu, and survives the
		// restart.
		Boot.Run("toggle " + Normal + "/TurboModeToggleBtn");

		Assert.True(Shown(Normal + "/TurboModeToggleBtn/TurboFlame"));
		Assert.Equal(1, PlayerPrefs.GetInt("player1_turbo_mode"));
		Boot.Again(Application.persistentDataPath);
		Assert.True(The.One.persistenceMgr.isTurboMode);
	}

	[Fact]
	public void CreditsAloneScrollThenReturnToTheMainMenu()
	{
		Boot.ToMainMenu();
		Boot.Run("tap MainMenu/optionsButton");
		Boot.Run("tap " + Other + "/CreditsButton");

		// Credits viewed before the ending was earned hide both menus and show only the programmer
		// credits, without Hate Bit.
		Assert.False(Shown("MainMenu"));
		Assert.False(Shown(Menu));
		Assert.Contains("PROGRAMMED BY:", The.One.ending.creditsLabel.Text);
		Assert.False(Shown("Credits/hateBitSprite"));
		Assert.True(Shown("Credits/skipButton"));
		// The credits end by themselves within 80 seconds, back on the main menu, without setting
		// the credits flag.
		Boot.RunUntil(() => !The.One.ending.gameObject.activeSelf, 80f);
		Assert.True(Shown("MainMenu"));
		Assert.False(The.One.persistenceMgr.credits);
		Assert.InRange((int)The.One.gameMgr.opposingCommander, 2, 6);

		// The full ending played later shows Hate Bit again.
		PlayerPrefs.SetInt("player1_credits", 1);
		Boot.Run("tap MainMenu/optionsButton");
		Boot.Run("tap " + Other + "/CreditsButton");
		Boot.Run("wait 1");
		Assert.True(Shown("Credits/hateBitSprite"));
	}

	[Fact]
	public void EarnedCreditsPlayTheEndingFirstAndSkipGoesBackToTheMainMenu()
	{
		Boot.ToMainMenu(prefs: () => PlayerPrefs.SetInt("player1_credits", 1));
		Boot.Run("tap MainMenu/optionsButton");
		Boot.Run("tap " + Other + "/CreditsButton");
		Boot.Run("wait 3");

		// With the ending earned, the credits open on the ending text; three seconds in, no
		// programmer credits are shown yet.
		Assert.StartsWith("CONG", The.One.ending.creditsLabel.Text);
		Assert.DoesNotContain("PROGRAMMED BY:", The.One.ending.creditsLabel.Text);
		Assert.True(Shown("Credits/hateBitSprite"));
		Boot.Run("tap Credits/skipButton");
		Assert.False(The.One.ending.gameObject.activeSelf);
		Assert.True(Shown("MainMenu"));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void EscapeInTheBattleOpensAndPausesThenSavesAndResumes()
	{
		Boot.StartBattle(EnemyCommander.Fancybot, false);
		Boot.RunUntil(Boot.IsPlayersTurn);
		// Escape during the player's turn opens the battle set only and pauses time; a second
		// Escape closes, resumes and stores the new volume.
		Boot.Run("key Escape");
		Assert.True(Shown(Battle + "/RestartButton"));
		Assert.False(Shown(Other));
		Assert.Equal(0f, Time.timeScale);
		Boot.Run("slide " + Normal + "/MusicVolumeSlider 0.5");

		Boot.Run("key Escape");
		Assert.False(Shown(Menu));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("player1_music_volume"));
	}

	[Fact]
	public void RestartAsksFirstThenStartsTheBattleAgain()
	{
		Boot.StartBattle(EnemyCommander.Fancybot, false);
		Boot.RunUntil(Boot.IsPlayersTurn);
		// The dashboard's option button opens the same menu as Escape.
		Boot.Run("tap Battle/Dashboard/DashboardRight/optionButton/uiButton");
		Boot.Run("tap " + Battle + "/RestartButton");
		Assert.True(Shown(Menu + "/restartMenuGO/question"));
		// Cancelling the restart question keeps the menu on its battle set and the game paused.
		Boot.Run("tap " + Menu + "/restartMenuGO/PopupRestartCancelButton");
		Assert.False(Shown(Menu + "/restartMenuGO"));
		Assert.True(Shown(Battle));
		Assert.Equal(0f, Time.timeScale);

		Boot.Run("tap " + Battle + "/RestartButton");
		Boot.Run("tap " + Menu + "/restartMenuGO/PopupRestartOKButton");
		Assert.Equal(1f, Time.timeScale);
		// The restart writes a second "started a match" line to the game log, which is polled for
		// up to 10 seconds.
		Boot.RunUntil(() => File.ReadAllLines(Path.Combine(Application.persistentDataPath, "gamelog.txt"))
			.Count(line => line.Contains("started a match")) == 2, 10f);
		Assert.False(Shown(Menu));
	}

	[Fact]
	public void QuitLeavesTheBattleForTheMainMenu()
	{
		Boot.StartBattle(EnemyCommander.Fancybot, false);
		Boot.RunUntil(Boot.IsPlayersTurn);
		Boot.Run("key Escape");
		Boot.Run("tap " + Battle + "/QuitButton");
		// Quitting resumes time, removes the battle and plays the main theme again.
		Boot.Run("tap " + Menu + "/quitMenuGO/PopupQuitOKButton");
		Boot.Run("wait 2");

		Assert.True(Shown("MainMenu/optionsButton"));
		Assert.False(Shown("Battle"));
		Assert.False(Shown(Menu));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(The.One.soundMgr.GetComponentsInChildren<AudioSource>().Single(s => s.clipName == "ThemeMain").isPlaying);
		// Outside the battle the options show the general set again.
		Boot.Run("tap MainMenu/optionsButton");
		Boot.Run("wait 0.5");
		Assert.True(Shown(Other + "/TutorialButton"));
		Assert.False(Shown(Battle));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void DrawAgainDiscardsTheHandAndDealsANewOne()
	{
		Boot.StartBattle(EnemyCommander.Fancybot, false);
		Boot.RunUntil(Boot.IsPlayersTurn);
		// The hand's card objects are kept so the new hand can be shown to share none of them.
		CombatCard[] before = The.One.battleMgr.cardHand.GetComponentsInChildren<CombatCard>();
		Boot.Run("key Escape");
		Boot.Run("tap " + Battle + "/DrawAgainButton");

		Assert.False(Shown(Menu));
		Assert.Equal(1f, Time.timeScale);
		Assert.False(The.One.combatCardPool.allowRegenerate);
		// Drawing again closes and resumes; the new hand must match the old size with every card
		// tappable before the instances are compared.
		Boot.RunUntil(() => The.One.battleMgr.cardHand.GetComponentsInChildren<CombatCard>().Length == before.Length
			&& The.One.battleMgr.cardHand.GetComponentsInChildren<CombatCard>().All(c => c.tapEnabled), 10f);
		Assert.Empty(The.One.battleMgr.cardHand.GetComponentsInChildren<CombatCard>().Intersect(before));
	}

	[Fact]
	public void FeedbackAndRateCloseTheMenuAndOpenTheirUrls()
	{
		Boot.ToMainMenu();
		Boot.Run("tap MainMenu/optionsButton");
		// Feedback and rate each close the menu and open their link; the rate link ends with the
		// app's identifier.
		Assert.StartsWith("open URL: mailto:support@studio.example", Opened("tap " + Other + "/FeedbackButtonOther"));
		Assert.False(Shown(Menu));
		Boot.Run("tap MainMenu/optionsButton");
		Assert.Equal("open URL: http://play.google.com/store/apps/details?id=" + Application.identifier, Opened("tap " + Other + "/RateButtonOther"));
		Assert.False(Shown(Menu));
	}

	[Fact]
	public void PrivacyPanelShowsOpensThePolicyAndHides()
	{
		Boot.ToMainMenu();
		Assert.False(Shown("PrivacyInfo/EzUiBlocker"));
		Boot.Run("tap MainMenu/optionsButton");
		Boot.Run("tap " + Other + "/PrivacyButton");

		// The panel shows and hides through its canvas group's alpha, interactable and raycast
		// flags, all set together.
		CanvasGroup panel = The.One.privacyInfoMgr.privacyInfoCanvasGroup;
		Assert.True(Shown("PrivacyInfo/EzUiBlocker"));
		Assert.Equal(1f, panel.alpha);
		Assert.True(panel.interactable && panel.blocksRaycasts);
		Assert.Equal("open URL: http://studio.example/privacy-policy", Opened("tap PrivacyInfo/EzUiBlocker/privacyInfoPanel/policyLinkButton"));
		// Closing the panel leaves the options menu open on its general set.
		Boot.Run("tap PrivacyInfo/EzUiBlocker/privacyInfoPanel/closeButton");
		Assert.False(Shown("PrivacyInfo/EzUiBlocker"));
		Assert.Equal(0f, panel.alpha);
		Assert.False(panel.interactable || panel.blocksRaycasts);
		Assert.True(Shown(Other));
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
		// Each stored line ends with "> " and the written text, after a prefix the test does not
		// check.
		Assert.EndsWith("> after restart", lines[99]);
	}

	[Fact]
	public void OnTheComputersTurnTheMenuShowsTheGeneralButtonsAndDoesNotPause()
	{
		Boot.StartBattle(EnemyCommander.Fancybot, false);
		// Yellow is the computer's side; during its turn Escape opens the general set and time
		// keeps running.
		Boot.RunUntil(() => The.One.battleMgrExists && The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam, 20f);
		Boot.Run("key Escape");

		Assert.True(Shown(Other + "/CreditsButton"));
		Assert.False(Shown(Battle));
		Assert.Equal(1f, Time.timeScale);
	}
}
