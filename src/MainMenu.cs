using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The.One.mainMenu: pick the opposing commander, or open the deck editor or the options. A
/// commander is open once the player's level reaches the commander's level (or with the dev
/// option unlockAllEnemies); locked ones can't be tapped. Escape shows the exit prompt.
/// </summary>
public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// One button per commander the menu offers, SgtSlam to ShadowNerd in enum order.
	/// </summary>
	public UIButton[] commanderButtons;
	public UIButton deckEditorButton;
	public UIButton optionsButton;
	public SpriteText levelLabel;
	public ExitConfirm exitConfirm;

	private bool _isShowing;

	public static EnemyCommander CommanderForButton(int index)
	{
		return EnemyCommander.SgtSlam + index;
	}

	public void Awake()
	{
		foreach (UIButton button in commanderButtons)
		{
			button.AddInputDelegate(CommanderButtonDelegate);
		}
	}

	public void InitLayout()
	{
		Hide();
	}

	public void Show()
	{
		// Every way out of a battle ends here: outside a battle, no battle is loaded.
		The.One.UnloadBattle();
		The.One.xpMgr.RefreshLevelInfo();
		The.One.persistenceMgr.LoadPrefs();
		Refresh();
		Util.CenterOnScreen(gameObject);
		_isShowing = true;
	}

	/// <summary>
	/// Shows the player's level and which commanders are open.
	/// </summary>
	public void Refresh()
	{
		levelLabel.Text = "LEVEL " + The.One.xpMgr.levelInfo.level;
		for (int i = 0; i < commanderButtons.Length; i++)
		{
			EnemyCommander commander = CommanderForButton(i);
			bool isOpen = IsUnlocked(commander);
			commanderButtons[i].Text = The.One.csvMgr.GetCommanderInfo(commander).name + (isOpen ? "" : " (LOCKED)");
			commanderButtons[i].controlIsEnabled = isOpen;
		}
	}

	public void Hide()
	{
		Util.MoveOffScreen(gameObject);
		_isShowing = false;
	}

	public bool IsUnlocked(EnemyCommander commander)
	{
		return The.One.persistenceMgr.unlockAllEnemies
			|| The.One.xpMgr.levelInfo.level >= The.One.csvMgr.GetCommanderInfo(commander).level;
	}

	/// <summary>
	/// Options changed over the menu (level, unlock all enemies) show at once.
	/// </summary>
	public void Update()
	{
		if (_isShowing)
		{
			Refresh();
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				exitConfirm.overlayButton.gameObject.SetActive(true);
			}
		}
	}

	void CommanderButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);
			The.One.gameMgr.opposingCommander = CommanderForButton(Array.IndexOf(commanderButtons, (UIButton)ptr.targetObj));
			Hide();
			The.One.battleConfirm.Show();
		}
	}

	public void DeckEditorTapped()
	{
		Hide();
		The.One.deckEditor.Show();
	}

	public void OptionsTapped()
	{
		The.One.optionsMenu.Show();
	}
}
