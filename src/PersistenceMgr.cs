using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The.One.persistenceMgr: the player's settings and records kept in PlayerPrefs (loaded in Awake
/// so they are ready for everyone) and the save files (ES2).
/// </summary>
public class PersistenceMgr : MonoBehaviour
{
	public bool isTurboMode;
	public bool credits;
	public bool tutorialPointsGot;
	public int xp;
	public int deckEditorOverviewStep;
	public bool unlockAllEnemies;
	public bool payAnyNumeral;
	public bool pacifistCommanders;
	/// <summary>
	/// Store items paid for. Nothing records a purchase, so it starts empty on every run and the
	/// prefs do not touch it.
	/// </summary>
	public List<string> ownedSkus;

	public void Awake()
	{
		ownedSkus = new List<string>();
		LoadPrefs();
	}

	/// <summary>
	/// Reads every setting back from PlayerPrefs; a first run gets everything off, no XP and the
	/// deck editor overview at its first step.
	/// </summary>
	public void LoadPrefs()
	{
		isTurboMode = PlayerPrefs.GetInt("player1_turbo_mode", 0) == 1;
		unlockAllEnemies = PlayerPrefs.GetInt("player1_unlock_all_enemies", 0) == 1;
		payAnyNumeral = PlayerPrefs.GetInt("player1_pay_any_numeral", 0) == 1;
		pacifistCommanders = PlayerPrefs.GetInt("player1_pacifist_commanders", 0) == 1;
		xp = PlayerPrefs.GetInt("player1_xp", 0);
		credits = PlayerPrefs.GetInt("player1_credits", 0) == 1;
		tutorialPointsGot = PlayerPrefs.GetInt("tutorial_complete", 0) == 1;
		deckEditorOverviewStep = PlayerPrefs.GetInt("player1_deck_editor_overview_step", 1);
	}

	public void SavePrefs()
	{
		PlayerPrefs.SetInt("player1_turbo_mode", isTurboMode ? 1 : 0);
		PlayerPrefs.SetInt("player1_unlock_all_enemies", unlockAllEnemies ? 1 : 0);
		PlayerPrefs.SetInt("player1_pay_any_numeral", payAnyNumeral ? 1 : 0);
		PlayerPrefs.SetInt("player1_pacifist_commanders", pacifistCommanders ? 1 : 0);
		PlayerPrefs.SetInt("player1_xp", xp);
		PlayerPrefs.SetInt("player1_credits", credits ? 1 : 0);
		PlayerPrefs.SetInt("tutorial_complete", tutorialPointsGot ? 1 : 0);
		PlayerPrefs.SetInt("player1_deck_editor_overview_step", deckEditorOverviewStep);
		PlayerPrefs.Save();
	}

	#region Save files

	/// <summary>
	/// The battle in progress, written after each play and read back by TransitionIntoSavedBattle.
	/// </summary>
	public const string autoSaveFile = "asg.txt";

	/// <summary>
	/// A won battle whose debrief is not finished, read back by TransitionIntoSavedVictory.
	/// </summary>
	public const string victorySaveFile = "dbv.txt";

	public ES2Reader GetAutoSaveReader()
	{
		return ES2Reader.Create(autoSaveFile);
	}

	public void SaveGameInProgress()
	{
		SaveGameInProgress(autoSaveFile);
	}

	/// <summary>
	/// Writes the game state, then every part of the battle in the order that
	/// BattleTransitionManager.TransitionIntoSavedBattle reads them.
	/// </summary>
	public void SaveGameInProgress(string fileName)
	{
		BattleMgr battleMgr = The.One.battleMgr;
		using (ES2Writer writer = ES2Writer.Create(fileName))
		{
			The.One.gameMgr.SaveState(writer);
			battleMgr.battlefield.SaveState(writer);
			battleMgr.CommanderBlue.SaveState(writer);
			battleMgr.CommanderYellow.SaveState(writer);
			battleMgr.turnMgr.SaveState(writer);
			battleMgr.scoreMgr.SaveState(writer);
			The.One.medalMgr.SaveState(writer);
			battleMgr.cardPileMgr.SaveState(writer);
			battleMgr.cardHand.SaveState(writer);
			battleMgr.cardHandYellow.SaveState(writer);
			battleMgr.calculordRatingMgr.SaveState(writer);
			battleMgr.AI.SaveState(writer);
			battleMgr.calcLogic.SaveState(writer);
			writer.Save();
		}
	}

	/// <summary>
	/// Writes the game state, then the debrief's parts in the order that
	/// BattleTransitionManager.TransitionIntoSavedVictory reads them.
	/// </summary>
	public void SaveVictoryInProgress()
	{
		BattleMgr battleMgr = The.One.battleMgr;
		using (ES2Writer writer = ES2Writer.Create(victorySaveFile))
		{
			The.One.gameMgr.SaveState(writer);
			The.One.debrief.SaveState(writer);
			battleMgr.turnMgr.SaveState(writer);
			The.One.medalMgr.SaveState(writer);
			battleMgr.scoreMgr.SaveState(writer);
			battleMgr.calculordRatingMgr.SaveState(writer);
			writer.Save();
		}
	}

	#endregion
}
