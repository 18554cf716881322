/*
 * Asks the player to confirm a battle: InitLayout parks the panel off screen, Show names the
 * chosen opponent and centers it, OK starts the battle transition, and Cancel hides the panel and
 * reopens the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The.One.battleConfirm: asks whether to fight the commander picked on the main menu.
/// </summary>
public class BattleConfirm : MonoBehaviour
{
	public SpriteText commanderLabel;
	public UIButton okButton;
	public UIButton cancelButton;

	public void InitLayout()
	{
		Util.MoveOffScreen(gameObject);
	}

	public void Show()
	{
		// The name is read each time the panel is shown, so the opponent must be chosen before
		// Show is called.
		commanderLabel.Text = "FIGHT " + The.One.gameMgr.opposingCommanderVersusName + "?";
		Util.CenterOnScreen(gameObject);
	}

	public void OkTapped()
	{
		The.One.battleTransitionMgr.StartCoroutine(The.One.battleTransitionMgr.TransitionIntoBattle());
	}

	public void CancelTapped()
	{
		Util.MoveOffScreen(gameObject);
		The.One.mainMenu.Show();
	}
}
