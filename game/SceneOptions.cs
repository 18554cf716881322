// The options menu (normal options, popups, dev options, cloud panel, modal wait), the credits and
// the privacy panel. The exit prompt is part of the main menu prefab (SceneScreens.cs) and the
// tap-to-continue prompt is built with the battle (SceneBattle.cs).
using UnityEngine;

public static partial class Scene
{
	static partial void BuildOptions()
	{
		the.optionsMenu = BuildOptionsMenu();
		the.ending = BuildCredits();
		the.privacyInfoMgr = BuildPrivacyInfo();
	}

	/// <summary>
	/// Everything the menu shows hangs under its full-screen overlay button, so parking the overlay
	/// off its parent hides the whole menu; panels, popups and the modal wait are its children,
	/// each centered on or moved off the overlay by OptionsMenu.
	/// </summary>
	static OptionsMenu BuildOptionsMenu()
	{
		OptionsMenu menu = new GameObject("OptionsMenu").AddComponent<OptionsMenu>();
		// At the screen's center: Dashboard reads the overlay's y 0 as the menu being shown.
		menu.transform.position = new Vector3(0f, 0f, -85f);
		menu.overlayButton = OptionsButton(menu.gameObject, "overlayButton", null, menu, "OverlayTapped", 0f, 0f);
		GameObject overlay = menu.overlayButton.gameObject;

		menu.NormalOptionsGO = Group(overlay, "NormalOptionsGO", 0f, 0f);
		BuildNormalOptions(menu, menu.NormalOptionsGO);

		menu.DevOptionsGO = Group(overlay, "DevOptionsGO", 0f, 0f);
		BuildDevOptions(menu, menu.DevOptionsGO);

		menu.CloudOptionsGO = Group(overlay, "CloudOptionsGO", 0f, 0f, -2f);
		menu.cloudOptionsOverlayButton = OptionsButton(menu.CloudOptionsGO, "cloudOptionsOverlayButton", null, menu, "CloudSyncCancelPressed", 0f, 0f);
		menu.SaveToCloudButton = OptionsButton(menu.CloudOptionsGO, "SaveToCloudButton", "SAVE TO CLOUD", menu, "CloudSyncSavePressed", 0f, 20f);
		menu.LoadFromCloudButton = OptionsButton(menu.CloudOptionsGO, "LoadFromCloudButton", "LOAD FROM CLOUD", menu, "CloudSyncLoadPressed", 0f, -20f);

		// Popups sit in front of the panels, the popup overlay under them.
		menu.popupOverlayButton = OptionsButton(overlay, "popupOverlayButton", null, menu, "PopupCancelTapped", 0f, 0f);
		menu.popupOverlayButton.transform.localPosition = new Vector3(0f, 0f, -3f);
		menu.quitMenuGO = Popup(overlay, "quitMenuGO", "QUIT THE BATTLE?");
		menu.PopupQuitOKButton = OptionsButton(menu.quitMenuGO, "PopupQuitOKButton", "OKAY", menu, "QuitConfirmTapped", -60f, -40f);
		menu.PopupQuitCancelButton = OptionsButton(menu.quitMenuGO, "PopupQuitCancelButton", "CANCEL", menu, "PopupCancelTapped", 60f, -40f);
		menu.restartMenuGO = Popup(overlay, "restartMenuGO", "RESTART THE BATTLE?");
		menu.PopupRestartOKButton = OptionsButton(menu.restartMenuGO, "PopupRestartOKButton", "OKAY", menu, "RestartConfirmTapped", -60f, -40f);
		menu.PopupRestartCancelButton = OptionsButton(menu.restartMenuGO, "PopupRestartCancelButton", "CANCEL", menu, "PopupCancelTapped", 60f, -40f);
		menu.rateMenuGO = Popup(overlay, "rateMenuGO", "RATE THE GAME?");
		menu.PopupRateOKButton = OptionsButton(menu.rateMenuGO, "PopupRateOKButton", "OKAY", menu, "RateButtonTapped", -60f, -40f);
		menu.PopupRateCancelButton = OptionsButton(menu.rateMenuGO, "PopupRateCancelButton", "CANCEL", menu, "PopupCancelTapped", 60f, -40f);
		menu.FillLibraryDialogGO = Popup(overlay, "FillLibraryDialogGO", "FILL THE LIBRARY?");
		OptionsButton(menu.FillLibraryDialogGO, "okayButton", "OKAY", menu, "FillLibraryOkTapped", -60f, -40f);
		OptionsButton(menu.FillLibraryDialogGO, "cancelButton", "CANCEL", menu, "PopupCancelTapped", 60f, -40f);
		menu.NukeLibraryDialogGO = Popup(overlay, "NukeLibraryDialogGO", "NUKE THE LIBRARY?");
		OptionsButton(menu.NukeLibraryDialogGO, "okayButton", "OKAY", menu, "NukeLibraryOkTapped", -60f, -40f);
		OptionsButton(menu.NukeLibraryDialogGO, "cancelButton", "CANCEL", menu, "PopupCancelTapped", 60f, -40f);
		menu.SaveStateDialogGO = Popup(overlay, "SaveStateDialogGO", null);
		menu.SaveStateDialogLabel = Child<SpriteText>(menu.SaveStateDialogGO, "SaveStateDialogLabel");
		OptionsButton(menu.SaveStateDialogGO, "okayButton", "OKAY", menu, "SaveStateOkayTapped", 0f, -40f);
		menu.cloudSaveConfirmDialogGO = Popup(overlay, "cloudSaveConfirmDialogGO", "SAVE TO CLOUD?");
		menu.PopupSaveToCloudOkayButton = OptionsButton(menu.cloudSaveConfirmDialogGO, "PopupSaveToCloudOkayButton", "OKAY", menu, "CloudSyncSaveConfirmOkayPressed", -60f, -40f);
		menu.PopupSaveToCloudCancelButton = OptionsButton(menu.cloudSaveConfirmDialogGO, "PopupSaveToCloudCancelButton", "CANCEL", menu, "PopupCancelTapped", 60f, -40f);
		menu.cloudLoadConfirmDialogGO = Popup(overlay, "cloudLoadConfirmDialogGO", "LOAD FROM CLOUD?");
		menu.PopupLoadFromCloudOkayButton = OptionsButton(menu.cloudLoadConfirmDialogGO, "PopupLoadFromCloudOkayButton", "OKAY", menu, "CloudSyncLoadConfirmOkayPressed", -60f, -40f);
		menu.PopupLoadFromCloudCancelButton = OptionsButton(menu.cloudLoadConfirmDialogGO, "PopupLoadFromCloudCancelButton", "CANCEL", menu, "PopupCancelTapped", 60f, -40f);

		// The modal wait covers everything else; its okay button's method is set when shown.
		menu.modalWaitPanelGO = Group(overlay, "modalWaitPanelGO", 0f, 0f, -5f);
		menu.modalWaitOverlayButton = Child<UIButton>(menu.modalWaitPanelGO, "modalWaitOverlayButton");
		menu.modalWaitLabel = Child<SpriteText>(menu.modalWaitPanelGO, "modalWaitLabel");
		menu.modalWaitLabel.Text = "UNKNOWN ERROR";
		menu.spinner = Child<Spinner>(menu.modalWaitPanelGO, "spinner");
		menu.modalWaitCancelButton = OptionsButton(menu.modalWaitPanelGO, "modalWaitCancelButton", "CANCEL", menu, "HideModalWait", -60f, -40f);
		menu.modalWaitOkayButton = OptionsButton(menu.modalWaitPanelGO, "modalWaitOkayButton", "OKAY", menu, "HideModalWait", 60f, -40f);

		Util.MoveOffParent(menu.SaveStateDialogGO);
		Util.MoveOffParent(menu.modalWaitPanelGO);
		Util.MoveOffParent(menu.CloudOptionsGO);
		Util.MoveOffParent(menu.DevOptionsGO);
		Util.MoveOffParent(menu.overlayButton);
		return menu;
	}

	/// <summary>
	/// Volume sliders and turbo always; battle buttons (restart, quit, draw again) and the general
	/// ones (credits, privacy, tutorial) each in a wrapper that Refresh shows by turn.
	/// </summary>
	static void BuildNormalOptions(OptionsMenu menu, GameObject normal)
	{
		menu.MusicVolumeSlider = OptionsControl<UISlider>(normal, "MusicVolumeSlider", "MUSIC", 0f, 160f);
		menu.SoundFXVolumeSlider = OptionsControl<UISlider>(normal, "SoundFXVolumeSlider", "SOUND FX", 0f, 120f);
		menu.TurboModeToggleBtn = OptionsControl<UIStateToggleBtn>(normal, "TurboModeToggleBtn", "TURBO", 0f, 80f);
		menu.TurboModeToggleBtn.scriptWithMethodToInvoke = menu;
		menu.TurboModeToggleBtn.methodToInvoke = "TurboModeToggleTapped";
		menu.TurboFlame = Part<PackedSprite>(menu.TurboModeToggleBtn.gameObject, "TurboFlame", 80f, 0f);

		menu.ButtonWrapperBattle = Group(normal, "ButtonWrapperBattle", 0f, 0f);
		menu.RestartButton = OptionsButton(menu.ButtonWrapperBattle, "RestartButton", "RESTART", menu, "RestartButtonTapped", -100f, 40f);
		menu.QuitButton = OptionsButton(menu.ButtonWrapperBattle, "QuitButton", "QUIT", menu, "QuitButtonTapped", 100f, 40f);
		menu.DrawAgainButton = OptionsButton(menu.ButtonWrapperBattle, "DrawAgainButton", "DRAW AGAIN", menu, "DrawAgainTapped", -100f, 0f);
		menu.FeedbackButtonBattle = OptionsButton(menu.ButtonWrapperBattle, "FeedbackButtonBattle", "FEEDBACK", menu, "FeedbackButtonTapped", 100f, 0f);
		menu.RateButtonBattle = OptionsButton(menu.ButtonWrapperBattle, "RateButtonBattle", "RATE", menu, "RateButtonTapped", 0f, -40f);

		menu.ButtonWrapperOther = Group(normal, "ButtonWrapperOther", 0f, 0f);
		menu.CreditsButton = OptionsButton(menu.ButtonWrapperOther, "CreditsButton", "CREDITS", menu, "ViewCreditsButtonTapped", -100f, 40f);
		// Pointed at privacyInfoMgr by OptionsMenu.Awake.
		menu.PrivacyButton = OptionsButton(menu.ButtonWrapperOther, "PrivacyButton", "PRIVACY", null, null, 100f, 40f);
		menu.FeedbackButtonOther = OptionsButton(menu.ButtonWrapperOther, "FeedbackButtonOther", "FEEDBACK", menu, "FeedbackButtonTapped", -100f, 0f);
		menu.RateButtonOther = OptionsButton(menu.ButtonWrapperOther, "RateButtonOther", "RATE", menu, "RateButtonTapped", 100f, 0f);
		OptionsButton(menu.ButtonWrapperOther, "TutorialButton", "TUTORIAL", menu, "TutorialButtonTapped", 0f, -40f);
		Util.MoveOffParent(menu.ButtonWrapperBattle);

		menu.ViewLogButton = OptionsButton(normal, "ViewLogButton", "VIEW LOG", menu, "ViewLogButtonTapped", -100f, -120f);
		menu.DevOptionsButton = OptionsButton(normal, "DevOptionsButton", "DEV OPTIONS", menu, "DevOptionsButtonTapped", 100f, -120f);
		menu.CloudOptionsButton = OptionsButton(normal, "CloudOptionsButton", "CLOUD", menu, "CloudSyncButtonTapped", 0f, -160f);
	}

	/// <summary>
	/// Cheat toggles (read when the menu saves), the XP field, and the battle or library tools.
	/// </summary>
	static void BuildDevOptions(OptionsMenu menu, GameObject dev)
	{
		menu.UnlockAllEnemiesToggleBtn = OptionsControl<UIStateToggleBtn>(dev, "UnlockAllEnemiesToggleBtn", "UNLOCK ALL ENEMIES", 0f, 160f);
		menu.PayAnyNumeralToggleBtn = OptionsControl<UIStateToggleBtn>(dev, "PayAnyNumeralToggleBtn", "PAY ANY NUMERAL", 0f, 120f);
		menu.PacifistCommandersToggleBtn = OptionsControl<UIStateToggleBtn>(dev, "PacifistCommandersToggleBtn", "PACIFIST COMMANDERS", 0f, 80f);
		menu.XPTextField = OptionsControl<UITextField>(dev, "XPTextField", null, 0f, 40f);

		menu.ButtonWrapperBattleDev = Group(dev, "ButtonWrapperBattleDev", 0f, 0f);
		OptionsButton(menu.ButtonWrapperBattleDev, "VictoryNowButton", "VICTORY NOW", menu, "VictoryNowButtonTapped", -100f, 0f);
		OptionsButton(menu.ButtonWrapperBattleDev, "SaveStateButton", "SAVE STATE", menu, "SaveStateButtonTapped", 100f, 0f);
		menu.ButtonWrapperOtherDev = Group(dev, "ButtonWrapperOtherDev", 0f, 0f);
		OptionsButton(menu.ButtonWrapperOtherDev, "FillLibraryButton", "FILL LIBRARY", menu, "FillLibraryButtonTapped", -100f, 0f);
		OptionsButton(menu.ButtonWrapperOtherDev, "NukeLibraryButton", "NUKE LIBRARY", menu, "NukeLibraryButtonTapped", 100f, 0f);
		OptionsButton(menu.ButtonWrapperOtherDev, "BattlefieldTestButton", "BATTLEFIELD TEST", menu, "BattlefieldTestButtonTapped", 0f, -40f);
		Util.MoveOffParent(menu.ButtonWrapperBattleDev);
		Util.MoveOffParent(menu.ButtonWrapperOtherDev);

		OptionsButton(dev, "BackToNormalOptionsButton", "BACK", menu, "BackToNormalOptionsButtonTapped", 0f, -160f);
	}

	/// <summary>
	/// A dialog in front of the popup overlay, with its question.
	/// </summary>
	static GameObject Popup(GameObject parent, string name, string question)
	{
		GameObject popup = Group(parent, name, 0f, 0f, -4f);
		if (question != null)
		{
			Child<SpriteText>(popup, "question").Text = question;
		}
		return popup;
	}

	/// <summary>
	/// A control at (x, y) on its parent, labelled when a label is given.
	/// </summary>
	static T OptionsControl<T>(GameObject parent, string name, string label, float x, float y) where T : EZControl
	{
		T control = Part<T>(parent, name, x, y);
		if (label != null)
		{
			control.Text = label;
		}
		return control;
	}

	/// <summary>
	/// A button at (x, y) on its parent, labelled when a label is given, calling the method.
	/// </summary>
	static UIButton OptionsButton(GameObject parent, string name, string label, MonoBehaviour script, string method, float x, float y)
	{
		UIButton button = OptionsControl<UIButton>(parent, name, label, x, y);
		if (script != null)
		{
			Wire(button, script, method);
		}
		return button;
	}

	/// <summary>
	/// The ending and credits; Credits.Awake deactivates it until played. The skip button covers
	/// the screen.
	/// </summary>
	static Credits BuildCredits()
	{
		Credits credits = Fill(new GameObject("Credits").AddComponent<Credits>());
		credits.transform.position = new Vector3(0f, 0f, -20f);
		Wire(credits.skipButton, credits, "SkipButtonTapped").Text = "SKIP";
		credits.skipButton.transform.localPosition = new Vector3(0f, 0f, -5f);
		return credits;
	}

	/// <summary>
	/// The privacy panel over a blocker that catches taps behind it. The panel is the blocker's
	/// child, so it is shown and hidden with the blocker: the stand-in's show and tap do not read
	/// a CanvasGroup's alpha.
	/// </summary>
	static PrivacyInfoMgr BuildPrivacyInfo()
	{
		PrivacyInfoMgr privacy = new GameObject("PrivacyInfo").AddComponent<PrivacyInfoMgr>();
		privacy.transform.position = new Vector3(0f, 0f, -95f);
		privacy.EzUiBlocker = Child<UIButton>(privacy.gameObject, "EzUiBlocker");
		privacy.privacyInfoCanvasGroup = Part<CanvasGroup>(privacy.EzUiBlocker.gameObject, "privacyInfoPanel", 0f, 0f);
		GameObject panel = privacy.privacyInfoCanvasGroup.gameObject;
		OptionsButton(panel, "policyLinkButton", "PRIVACY POLICY", privacy, "GoToPrivacyPolicy", 0f, 0f);
		OptionsButton(panel, "closeButton", "CLOSE", privacy, "Hide", 0f, -40f);
		return privacy;
	}
}
