/*
 * Runs the options screen: its normal and developer panels, its confirmation popups, a modal wait
 * panel, and the buttons that leave for battles, credits or the main menu. Show lays everything
 * out, waits until csvMgr is ready, then loads stored settings into the controls through Refresh.
 * Tapping the overlay saves the controls back through SaveChanges and hides the screen. Panels are
 * shown and hidden by moving them onto or off their parent with Util rather than by deactivating
 * them, and most popups open over popupOverlayButton after HideAllPopups clears any other popup.
 * Opening the menu during a battle that is not on YellowTeam's turn pauses the game with
 * Time.timeScale 0, and Hide and the leave actions set it back to 1.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class OptionsMenu : MonoBehaviour {
  public Spinner spinner;
  public BattlefieldTests battlefieldTests;

  public GameObject modalWaitPanelGO;
  public SpriteText modalWaitLabel;
  public UIButton modalWaitCancelButton;
  public UIButton modalWaitOkayButton;

  public GameObject NormalOptionsGO;
  public GameObject DevOptionsGO;
  public GameObject CloudOptionsGO;

  public UIStateToggleBtn TurboModeToggleBtn;
  public UISlider MusicVolumeSlider;
  public UISlider SoundFXVolumeSlider;

  public UIStateToggleBtn UnlockAllEnemiesToggleBtn;
  public UIStateToggleBtn PayAnyNumeralToggleBtn;
  public UIStateToggleBtn PacifistCommandersToggleBtn;

  public UITextField XPTextField;

  public PackedSprite TurboFlame;

  public UIButton DevOptionsButton;

  public UIButton overlayButton;
  public UIButton popupOverlayButton;
  public UIButton cloudOptionsOverlayButton;
  public UIButton modalWaitOverlayButton;

  public GameObject FillLibraryDialogGO;
  public GameObject NukeLibraryDialogGO;
  public GameObject SaveStateDialogGO;
  public SpriteText SaveStateDialogLabel;

  public GameObject quitMenuGO;
  public GameObject restartMenuGO;
  public GameObject rateMenuGO;

  public GameObject cloudLoadConfirmDialogGO;
  public GameObject cloudSaveConfirmDialogGO;

  public UIButton CreditsButton;
  public UIButton PrivacyButton;
  public UIButton RestartButton;
  public UIButton QuitButton;
  public UIButton ViewLogButton;
  public UIButton DrawAgainButton;
  public UIButton FeedbackButtonBattle;
  public UIButton FeedbackButtonOther;
  public UIButton RateButtonBattle;
  public UIButton RateButtonOther;
  public UIButton CloudOptionsButton;

  public UIButton PopupQuitOKButton;
  public UIButton PopupQuitCancelButton;

  public UIButton PopupRateOKButton;
  public UIButton PopupRateCancelButton;

  public UIButton PopupRestartOKButton;
  public UIButton PopupRestartCancelButton;

	public UIButton PopupSaveToCloudOkayButton;
	public UIButton PopupSaveToCloudCancelButton;

  public UIButton PopupLoadFromCloudOkayButton;
  public UIButton PopupLoadFromCloudCancelButton;

	public UIButton SaveToCloudButton;
	public UIButton LoadFromCloudButton;

  public GameObject ButtonWrapperBattle;
  public GameObject ButtonWrapperOther;
  public GameObject ButtonWrapperBattleDev;
  public GameObject ButtonWrapperOtherDev;

  /// <summary>
  /// Limits how often dragging the music slider changes the volume: a drag applies a value only
  /// once Time.time reaches this mark, which then moves forward by the increment.
  /// </summary>
  float nextMusicVolumeSliderAdjustTime = 0;
  float musicVolumeSliderAdjustIncrement = 0.25f;

  /// <summary>
  /// Slider input delegates and the privacy button's target are set in Awake, so they exist before
  /// Start and before any call to Show.
  /// </summary>
  public void Awake() {
    MusicVolumeSlider.AddInputDelegate(MusicVolumeSliderInputDelegate);
    SoundFXVolumeSlider.AddInputDelegate(SoundFXVolumeSliderInputDelegate);

    PrivacyButton.scriptWithMethodToInvoke = The.One.privacyInfoMgr;
    PrivacyButton.methodToInvoke = "Show";
  }

  public void Start() {
    overlayButton.soundOnClick = The.One.soundMgr.buttonSource;
    popupOverlayButton.soundOnClick = The.One.soundMgr.buttonSource;
    cloudOptionsOverlayButton.soundOnClick = The.One.soundMgr.buttonSource;
    modalWaitOverlayButton.soundOnClick = The.One.soundMgr.buttonSource;

    CreditsButton.soundOnClick          = The.One.soundMgr.buttonSource;
    PrivacyButton.soundOnClick          = The.One.soundMgr.buttonSource;
    CloudOptionsButton.soundOnClick     = The.One.soundMgr.buttonSource;
    RestartButton.soundOnClick          = The.One.soundMgr.buttonSource;
    QuitButton.soundOnClick             = The.One.soundMgr.buttonSource;
    ViewLogButton.soundOnClick          = The.One.soundMgr.buttonSource;
    DrawAgainButton.soundOnClick        = The.One.soundMgr.buttonSource;
    FeedbackButtonBattle.soundOnClick   = The.One.soundMgr.buttonSource;
    FeedbackButtonOther.soundOnClick    = The.One.soundMgr.buttonSource;
    RateButtonBattle.soundOnClick       = The.One.soundMgr.buttonSource;
    RateButtonOther.soundOnClick        = The.One.soundMgr.buttonSource;

    PopupQuitOKButton.soundOnClick            = The.One.soundMgr.buttonSource;
    PopupQuitCancelButton.soundOnClick        = The.One.soundMgr.buttonSource;

    PopupRateOKButton.soundOnClick            = The.One.soundMgr.buttonSource;
    PopupRateCancelButton.soundOnClick        = The.One.soundMgr.buttonSource;

    PopupRestartOKButton.soundOnClick         = The.One.soundMgr.buttonSource;
    PopupRestartCancelButton.soundOnClick     = The.One.soundMgr.buttonSource;
    
    PopupSaveToCloudOkayButton.soundOnClick   = The.One.soundMgr.buttonSource;
    PopupSaveToCloudCancelButton.soundOnClick = The.One.soundMgr.buttonSource;
    
    PopupLoadFromCloudOkayButton.soundOnClick = The.One.soundMgr.buttonSource;
    PopupLoadFromCloudCancelButton.soundOnClick = The.One.soundMgr.buttonSource;
  }

  /// <summary>
  /// Centers each panel so it can be sized and set up, then HideAllPopups and the MoveOffParent
  /// calls at the end leave every panel and overlay off screen until ShowLoop brings the main
  /// overlay back.
  /// </summary>
  public void InitLayout() {
    Util.CenterOnParent(overlayButton.gameObject);
    Util.CenterOnParent(popupOverlayButton.gameObject);
    Util.CenterOnParent(modalWaitPanelGO.gameObject);
    Util.CenterOnParent(CloudOptionsGO.gameObject);
    
    Util.CenterOnParent(DevOptionsGO);

    // Overlays are 10 units larger than the magnified screen in each direction so they cover the
    // edges. For example, a 1024 by 768 screen gives 1034 by 778.
    float width  = The.One.mainCamera.screenWidthMagnified + 10;
    float height = The.One.mainCamera.screenHeightMagnified + 10;

    overlayButton.SetSize(width, height);
    popupOverlayButton.SetSize(width, height);
    cloudOptionsOverlayButton.SetSize(width, height);
    modalWaitOverlayButton.SetSize(width, height);

    // The developer options button is active only in debug builds. The cloud options button is
    // turned off in every build.
    if (Debug.isDebugBuild) {
      DevOptionsButton.gameObject.SetActive(true);
    }
    else {
      DevOptionsButton.gameObject.SetActive(false);
    }
    CloudOptionsButton.gameObject.SetActive(false);

    HideAllPopups();

    Util.MoveOffParent(DevOptionsGO);
    Util.MoveOffParent(popupOverlayButton.gameObject);
    Util.MoveOffParent(CloudOptionsGO.gameObject);
    Util.MoveOffParent(overlayButton.gameObject);
    Util.MoveOffParent(modalWaitPanelGO.gameObject);
  }

  /// <summary>
  /// Moves every confirmation dialog and the popup overlay off screen. Most popup openers call this
  /// first so that only one dialog shows at a time.
  /// </summary>
  public void HideAllPopups() {
    Util.MoveOffParent(cloudLoadConfirmDialogGO);
    Util.MoveOffParent(cloudSaveConfirmDialogGO);
    Util.MoveOffParent(restartMenuGO);
    Util.MoveOffParent(quitMenuGO);
    Util.MoveOffParent(rateMenuGO);
    Util.MoveOffParent(NukeLibraryDialogGO);
    Util.MoveOffParent(FillLibraryDialogGO);
    Util.MoveOffParent(popupOverlayButton.gameObject);
  }

  /// <summary>
  /// Stores the control values before calling Refresh. Refresh begins with
  /// persistenceMgr.LoadPrefs, so saving after it would store the values just reloaded and lose the
  /// edits.
  /// </summary>
  public void SaveChanges() {
    PlayerPrefs.SetFloat("player1_music_volume", MusicVolumeSlider.Value);
    PlayerPrefs.SetFloat("player1_fx_volume", SoundFXVolumeSlider.Value);
    PlayerPrefs.Save();

    The.One.persistenceMgr.unlockAllEnemies = UnlockAllEnemiesToggleBtn.StateName == "Checked";
    The.One.persistenceMgr.payAnyNumeral = PayAnyNumeralToggleBtn.StateName == "Checked";
    The.One.persistenceMgr.pacifistCommanders = PacifistCommandersToggleBtn.StateName == "Checked";

    // TryParse sets newXP to 0 when the text fails to parse, so an entry like "abc" or one too big
    // for an int stores 0 XP.
    int newXP = 0;
    Int32.TryParse(XPTextField.Text, out newXP);
    The.One.persistenceMgr.xp = newXP;

    The.One.persistenceMgr.SavePrefs();

    Refresh();

    The.One.xpMgr.RefreshLevelInfo();
  }

  /// <summary>
  /// Reloads stored prefs and copies them into the controls. Volumes default to 1 when no value is
  /// stored. This leaves the normal panel showing and the developer panel moved off.
  /// </summary>
  public void Refresh() {
    The.One.persistenceMgr.LoadPrefs();

    MusicVolumeSlider.Value   = PlayerPrefs.GetFloat("player1_music_volume", 1);
    SoundFXVolumeSlider.Value = PlayerPrefs.GetFloat("player1_fx_volume", 1);
      
    Util.CenterOnParent(NormalOptionsGO);
    Util.MoveOffParent(DevOptionsGO);

    // With no battle, or during YellowTeam's turn, the non-battle button set is shown; otherwise
    // the battle button set is shown. DevOptionsButtonTapped and ShowLoop apply the same test.
    if (!The.One.battleMgrExists || The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam) {
      Util.MoveOffParent(ButtonWrapperBattle);
      Util.CenterOnParent(ButtonWrapperOther);
    }
    else {
      Util.CenterOnParent(ButtonWrapperBattle);
      Util.MoveOffParent(ButtonWrapperOther);
    }

    if (The.One.persistenceMgr.isTurboMode) {
      TurboModeToggleBtn.SetToggleState("Checked");
		TurboFlame.gameObject.SetActive(true);
    }
    else {
      TurboModeToggleBtn.SetToggleState("Unchecked");
		TurboFlame.gameObject.SetActive(false);
    }

    // The developer panel is centered while its toggles and XP field are filled in, and moved off
    // again afterward.
    Util.CenterOnParent(DevOptionsGO);
    if (The.One.persistenceMgr.unlockAllEnemies) {
      UnlockAllEnemiesToggleBtn.SetToggleState("Checked");
    }
    else {
      UnlockAllEnemiesToggleBtn.SetToggleState("Unchecked");
    }

    if (The.One.persistenceMgr.payAnyNumeral) {
      PayAnyNumeralToggleBtn.SetToggleState("Checked");
    }
    else {
      PayAnyNumeralToggleBtn.SetToggleState("Unchecked");
    }

    if (The.One.persistenceMgr.pacifistCommanders) {
      PacifistCommandersToggleBtn.SetToggleState("Checked");
    }
    else {
      PacifistCommandersToggleBtn.SetToggleState("Unchecked");
    }

    XPTextField.Text = The.One.xpMgr.GetStoredXP().ToString();

    Util.MoveOffParent(DevOptionsGO);
  }

  /// <summary>
  /// InitLayout runs at once, while the settings load in ShowLoop, which waits on csv data first.
  /// </summary>
  public void Show() {
    InitLayout();
    StartCoroutine(ShowLoop());
  }

  /// <summary>
  /// Waits for csvMgr.isReady and then one more frame before Refresh, so Refresh and the xpMgr XP
  /// lookup run only after the csv data is loaded.
  /// </summary>
  public IEnumerator ShowLoop() {
    while (!The.One.csvMgr.isReady) {
      yield return null;
    }

    yield return null;

    Refresh();

    Util.CenterOnParent(overlayButton.gameObject);
    HideAllPopups();

    // The same condition that picks the battle button set in Refresh decides whether time is
    // paused while the menu is open.
    if (The.One.battleMgrExists && The.One.battleMgr.turnMgr.currentTeam != Team.YellowTeam) {
      Time.timeScale = 0;
    }
  }

  /// <summary>
  /// Sets timeScale back to 1 whether or not ShowLoop paused it.
  /// </summary>
  public void Hide() {
    HideAllPopups();
    Util.MoveOffParent(overlayButton.gameObject);
    Time.timeScale = 1f;
  }

  public void OverlayTapped() {
    SaveChanges();
    Hide();
  }

  /// <summary>
  /// While dragging, the music volume updates at most once per 0.25 seconds of game time. A drag
  /// event at 1.0 applies, and the next one applies at 1.25 or later. A tap, move-off or release
  /// always applies the final value at once.
  /// </summary>
  void MusicVolumeSliderInputDelegate(ref POINTER_INFO ptr) {
    if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG) {
      if (Time.time >= nextMusicVolumeSliderAdjustTime) {
        The.One.soundMgr.SetMusicVolume(MusicVolumeSlider.Value);
        nextMusicVolumeSliderAdjustTime = Time.time + musicVolumeSliderAdjustIncrement;
      }
    }
    else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ||
        ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF ||
        ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) {
      The.One.soundMgr.SetMusicVolume(MusicVolumeSlider.Value);
    }
  }
  
  /// <summary>
  /// Sound effects volume changes only when input ends, then plays the button sound so the new
  /// level can be heard.
  /// </summary>
  void SoundFXVolumeSliderInputDelegate(ref POINTER_INFO ptr) {
    if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ||
        ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF ||
        ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) {
      The.One.soundMgr.SetSoundFXVolume(SoundFXVolumeSlider.Value);
      The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);
    }
  }

  /// <summary>
  /// Reads the toggle's state as it stands when the tap is handled, saves the turbo setting at
  /// once, and shows the flame sprite only while it is checked.
  /// </summary>
  public void TurboModeToggleTapped() {
    The.One.persistenceMgr.isTurboMode = TurboModeToggleBtn.StateName == "Checked";
    The.One.persistenceMgr.SavePrefs();
    if (TurboModeToggleBtn.StateName == "Checked") {
		TurboFlame.gameObject.SetActive(true);
    }
    else {
		TurboFlame.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Swaps to the developer panel and picks its battle or non-battle button set using the same test
  /// as Refresh.
  /// </summary>
  public void DevOptionsButtonTapped() {
    Util.CenterOnParent(DevOptionsGO);
    Util.MoveOffParent(NormalOptionsGO);

    if (!The.One.battleMgrExists || The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam) {
      Util.MoveOffParent(ButtonWrapperBattleDev);
      Util.CenterOnParent(ButtonWrapperOtherDev);
    }
    else {
      Util.CenterOnParent(ButtonWrapperBattleDev);
      Util.MoveOffParent(ButtonWrapperOtherDev);
    }
  }

  public void BackToNormalOptionsButtonTapped() {
    Util.CenterOnParent(NormalOptionsGO);
    Util.MoveOffParent(DevOptionsGO);
  }

  /// <summary>
  /// Moves the battle off screen, sets ShadowNerd as the opposing commander, and runs the debrief's
  /// Victory coroutine on this object.
  /// </summary>
  public void VictoryNowButtonTapped() {
    The.One.mainMenu.Hide();
    Hide();

    Util.MoveOffParent(The.One.battleMgr.gameObject);
    The.One.gameMgr.opposingCommander = EnemyCommander.ShadowNerd;
    StartCoroutine(The.One.debrief.Victory());
  }
  
  public void FillLibraryButtonTapped() {
    HideAllPopups();
    Util.CenterOnParent(popupOverlayButton.gameObject);
    Util.CenterOnParent(FillLibraryDialogGO);
  }
  
  public void NukeLibraryButtonTapped() {
    HideAllPopups();
    Util.CenterOnParent(popupOverlayButton.gameObject);
    Util.CenterOnParent(NukeLibraryDialogGO);
  }

  public void BattlefieldTestButtonTapped() {
    Hide();
    The.One.gameMgr.opposingCommander = EnemyCommander.HateBit;
    The.One.battleMgr.InitLayout();
    battlefieldTests.StartCoroutine(battlefieldTests.OpenDevBattlefield());
    The.One.battleMgr.CommanderYellow.avatar.Idle();
  }

  /// <summary>
  /// Builds the library from every card in the csv data: three copies of each card that has an
  /// owner or whose name contains "TRAVEL HATE". For example, 10 qualifying cards give 30 entries.
  /// </summary>
  public void FillLibraryOkTapped() {
    HideAllPopups();
    
    List<string> librarySaved = new List<string>();
    foreach (CsvCard csvCard in The.One.csvMgr.cards) {
      if (csvCard.owner != "N/A" || csvCard.name.Contains("TRAVEL HATE")) { 
        // Add 3 of each card for the saved deck, excluding those without an owner
        //  (cards like gimps, brawled, etc)
        for (int ii = 0; ii < 3; ii++) {
          librarySaved.Add(csvCard.name);
        }
      }
    }
    The.One.deckMgr.SaveLibrary(librarySaved);

    // Add all numerals to The Library
    List<string> numeralsSaved = new List<string>();
    foreach (CsvNumber csvNumber in The.One.csvMgr.numbers) {
      // Every numeral goes into the numeral library 8 times.
      for (int ii= 0; ii < 8; ii++) {
        numeralsSaved.Add(csvNumber.number);
      }
    }
    The.One.deckMgr.SaveLibraryNumerals(numeralsSaved);
  }

  /// <summary>
  /// Resets all three deck slots and the library to the "STARTER DECK" list, and resets the numeral
  /// library to the "STARTER NUMERALS" list.
  /// </summary>
  public void NukeLibraryOkTapped() {
    HideAllPopups();
    List<string> csvDeck = The.One.csvMgr.GetDeck("STARTER DECK");
    The.One.deckMgr.SaveDeck(csvDeck, "player1_deck1", 3);
    The.One.deckMgr.SaveDeck(csvDeck, "player1_deck2", 3);
    The.One.deckMgr.SaveDeck(csvDeck, "player1_deck3", 3);
    
    The.One.deckMgr.SaveLibrary(csvDeck);
    
    List<string> csvNumeralDeck = The.One.csvMgr.GetDeck("STARTER NUMERALS");
    The.One.deckMgr.SaveLibraryNumerals(csvNumeralDeck);
  }

  public void PopupCancelTapped() {
    HideAllPopups();
  }

  public void TutorialButtonTapped() {
    // The menu may have paused time, so the tutorial battle starts with timeScale restored to 1.
    Time.timeScale = 1f;
    The.One.gameMgr.opposingCommander = EnemyCommander.SgtSlam;
    The.One.battleTransitionMgr.StartCoroutine(The.One.battleTransitionMgr.TransitionIntoBattle());
  }

  public void ViewCreditsButtonTapped() {
    The.One.mainMenu.Hide();
    Hide();

    // A player whose credits flag is set sees the full ending; any other player sees only the
    // credits.
    The.One.ending.Reset();
    The.One.ending.isVictory = false;
    if (The.One.persistenceMgr.credits) {
      The.One.ending.PlayEnding();
    }
    else {
      The.One.ending.PlayOnlyCredits();
    }
  }
  
  /// <summary>
  /// Restart and quit ask for confirmation in a popup before anything changes.
  /// </summary>
  public void RestartButtonTapped() {
    HideAllPopups();
    Util.CenterOnParent(popupOverlayButton.gameObject);
    Util.CenterOnParent(restartMenuGO);
  }
  
  public void RestartConfirmTapped() {
    HideAllPopups();
    StartCoroutine(RestartLoop());
  }
  
  public IEnumerator RestartLoop() {
    // Deletes asg.txt when ES2 reports that it exists, then ends the current combat and starts a
    // new battle transition.
    if (ES2.Exists("asg.txt")) {
      ES2.Delete("asg.txt");
    }

    // Time is unpaused before EndCombatLoop runs, because the menu may have set timeScale to 0
    // while a battle was underway.
    Time.timeScale = 1f;
    yield return StartCoroutine(The.One.gameMgr.EndCombatLoop());

    Hide();
    StartCoroutine(The.One.battleTransitionMgr.TransitionIntoBattle());
  }

  public void QuitButtonTapped() {
    HideAllPopups();
    Util.CenterOnParent(popupOverlayButton.gameObject);
    Util.CenterOnParent(quitMenuGO);
  }
  
  public void QuitConfirmTapped() {
    StartCoroutine(QuitLoop());
  }

  public void FeedbackButtonTapped() {
    Hide();
    Application.OpenURL("mailto:support@studio.example?subject=Calculords%20Feedback");
  }
  
  public void RateButtonTapped() {
    Hide();
    Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.identifier);
  }

  /// <summary>
  /// Quitting deletes asg.txt if present, ends combat, returns to the main menu, and restarts the
  /// main theme one second later.
  /// </summary>
  public IEnumerator QuitLoop() {
    if (ES2.Exists("asg.txt")) {
      ES2.Delete("asg.txt");
    }

    // timeScale must be 1 before the WaitForSeconds below, which counts scaled time and would
    // never finish while time is paused.
    Time.timeScale = 1f;
    The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeBattle);
    Hide();
    yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.EndCombatLoop());
    The.One.mainMenu.Show();
    yield return new WaitForSeconds(1);
    The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeMain);
  }

  public void ViewLogButtonTapped() {
  }

  public void DrawAgainTapped() {
    // Turns off allowRegenerate before the hand is redrawn, and unpauses time so the ReDraw
    // coroutine runs at normal speed.
    The.One.combatCardPool.allowRegenerate = false;
    Time.timeScale = 1;
    Hide();
    StartCoroutine(The.One.battleMgr.cardHand.ReDraw());
  }
  
  public void SaveStateButtonTapped() {
    // The file name uses the month and day, then hours, minutes and seconds joined by dots. The
    // hour has no leading zero, so 9:05:07 gives "9.05.07".
    string filename = string.Format("sg{0}-{1}.txt",
        System.DateTime.Now.ToString("MMMdd"), 
        System.DateTime.Now.ToString("H.mm.ss"));
    // The timestamped copy is saved first, and its name appears in the dialog label.
    The.One.persistenceMgr.SaveGameInProgress(filename);
    // Always save a current game file in addition to the timestamped version: 
    The.One.persistenceMgr.SaveGameInProgress();
    
    SaveStateDialogLabel.Text = "CURRENT GAME STATE SAVED TO FILE: " + filename;

    Util.CenterOnParent(popupOverlayButton);
    Util.CenterOnParent(SaveStateDialogGO);
  }

  public void SaveStateOkayTapped() {
    Util.MoveOffParent(SaveStateDialogGO);
    Util.MoveOffParent(popupOverlayButton);
  }

  public void CloudSyncButtonTapped() {
    Util.MoveOffScreen(NormalOptionsGO);
    Util.CenterOnScreen(CloudOptionsGO);
  }

  public void CloudSyncCancelPressed() {
    Util.CenterOnScreen(NormalOptionsGO);
    Util.MoveOffScreen(CloudOptionsGO);
  }

  public void CloudSyncSavePressed() {
    HideAllPopups();
    Util.CenterOnParent(popupOverlayButton.gameObject);
    Util.CenterOnParent(cloudSaveConfirmDialogGO);
  }

  public void CloudSyncSaveConfirmOkayPressed() {
    // The modal panel shows its spinner while CloudSaveLoop waits one second, after which Show
    // rebuilds and reloads the whole menu.
    ShowModalWait("SAVING TO CLOUD...", true);
    StartCoroutine(CloudSaveLoop());
  }

  public IEnumerator CloudSaveLoop() {
    yield return new WaitForSeconds(1);
    Show();
  }

  public void CloudSyncLoadPressed() {
    HideAllPopups();
    Util.CenterOnParent(popupOverlayButton.gameObject);
    Util.CenterOnParent(cloudLoadConfirmDialogGO);
  }

  public void CloudSyncLoadConfirmOkayPressed() {
    ShowModalWait("LOADING FROM CLOUD...", true);
    StartCoroutine(CloudLoadLoop());
  }

  /// <summary>
  /// After a one second wait, the modal panel reports that no data was found and shows an okay
  /// button that calls HideModalWait.
  /// </summary>
  public IEnumerator CloudLoadLoop() {
    yield return new WaitForSeconds(1);
    ShowModalWait("NO CLOUD DATA FOUND!", false, true, "HideModalWait");
  }

  /// <summary>
  /// Reuses one panel for every wait message. The spinner follows showSpinner, and the okay button
  /// appears only when showOkay is true and okayMethod names a method, which the button then
  /// invokes on tap.
  /// </summary>
  public void ShowModalWait(string message, bool showSpinner = false, bool showOkay = false, string okayMethod = "") {
    Util.CenterOnParent(modalWaitPanelGO);
    modalWaitLabel.Text = message;
    if (showSpinner) {
      spinner.gameObject.SetActive(true);
    }
    else {
      spinner.gameObject.SetActive(false);
    }

    if (showOkay && !okayMethod.Equals(String.Empty)) {
      modalWaitOkayButton.gameObject.SetActive(true);
      modalWaitOkayButton.methodToInvoke = okayMethod;
    }
    else {
      modalWaitOkayButton.gameObject.SetActive(false);
    }
  }

  public void HideModalWait() {
    Util.MoveOffParent(modalWaitPanelGO);
    // Puts the default label text back, so a later ShowModalWait call always sets its own message.
    modalWaitLabel.Text = "UNKNOWN ERROR";
  }
}
