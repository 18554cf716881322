using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The.One.battleMgr.tutorialMgr: the tutorial battle against Sgt. Slam. On rails it
/// deals the hands and leads the player's first turn one step at a time (pay for a card, play it
/// into a lane, tap Fight), each step with its line from the speech data over the board and only
/// the controls it needs; then it hands the turn to Sgt. Slam and the battle goes on as any other.
/// Winning it marks the tutorial complete, so the title opens the main menu from then on.</summary>
public class TutorialMgr : MonoBehaviour
{
	/// <summary>Sgt. Slam's line for the step under way, over the board.</summary>
	public SpriteText hintLabel;

	/// <summary>Height of the line over the centre of the board.</summary>
	const float _hintY = 150f;

	bool _continueTapped;
	bool _cardUsed;
	bool _fightTapped;
	bool _enemyTroopDeployed;

	#region Steps

	/// <summary>
	/// Started by the battle transition once the doors open; runs until the battle ends.
	/// </summary>
	public IEnumerator DoTutorial()
	{
		BattleMgr battleMgr = The.One.battleMgr;
		GameMgr gameMgr = The.One.gameMgr;
		_continueTapped = false;
		_cardUsed = false;
		_fightTapped = false;
		_enemyTroopDeployed = false;

		// The transition deals no hands in the tutorial: the tutorial deals them and hands on the
		// first turns itself.
		gameMgr.isOnRailsTutorial = true;
		battleMgr.cardHandYellow.StartCoroutine(battleMgr.cardHandYellow.Deal());
		yield return battleMgr.cardHand.StartCoroutine(battleMgr.cardHand.Deal());

		// Intro: nothing but the prompt takes a tap.
		Say("TUTORIAL INTRO");
		The.One.tapToContinue.Show(this, "TapToContinue", -_hintY);
		yield return StartCoroutine(Until(() => _continueTapped));
		The.One.tapToContinue.Hide();
		if (gameMgr.isGameOver)
		{
			Hush();
			yield break;
		}

		// The player goes first. The turn start enables the hand; numerals and the dashboard stay
		// off on rails until a step turns them on.
		yield return battleMgr.turnMgr.StartCoroutine(battleMgr.turnMgr.BeginDeploymentPhase(Team.BlueTeam));

		// Pay for a card, then choose its lane; cancelling the lane puts the card back and the
		// payment starts over.
		while (!_cardUsed)
		{
			Say("TUTORIAL PAY");
			EnablePayControls();
			yield return StartCoroutine(Until(() => battleMgr.cardPileMgr.selectedCardGO != null));
			if (gameMgr.isGameOver)
			{
				Hush();
				yield break;
			}

			Say("TUTORIAL LANE");
			yield return StartCoroutine(Until(() => _cardUsed || battleMgr.cardPileMgr.selectedCardGO == null));
			if (gameMgr.isGameOver)
			{
				Hush();
				yield break;
			}
		}

		// Fight: only the fight button (and the options) take taps, once the card has played out.
		yield return StartCoroutine(Until(() => battleMgr.cardPileMgr.selectedCardGO == null));
		Say("TUTORIAL FIGHT");
		battleMgr.calcLogic.DisableAllNumerals();
		battleMgr.cardHand.DisableAllCards();
		battleMgr.dashboard.DisableAll();
		battleMgr.dashboard.optionButton.controlIsEnabled = true;
		battleMgr.dashboard.fightButton.controlIsEnabled = true;
		_fightTapped = false;
		yield return StartCoroutine(Until(() => _fightTapped));
		if (gameMgr.isGameOver)
		{
			Hush();
			yield break;
		}

		// The player's troops march and fight; on rails the turn then stops.
		Say("TUTORIAL MARCH");
		yield return StartCoroutine(Until(() => battleMgr.turnMgr.phase == TurnManager.Phase.None));
		if (gameMgr.isGameOver)
		{
			Hush();
			yield break;
		}

		// Off the rails: the player's hand is topped up as the advancement would have, and Sgt.
		// Slam takes his turn as in any battle.
		yield return battleMgr.cardHand.StartCoroutine(battleMgr.cardHand.Deal());
		gameMgr.isOnRailsTutorial = false;
		Say("TUTORIAL ENEMY TURN");
		_enemyTroopDeployed = false;
		battleMgr.turnMgr.StartCoroutine(battleMgr.turnMgr.BeginDeploymentPhase(Team.YellowTeam));
		yield return StartCoroutine(Until(() => _enemyTroopDeployed || IsPlayersTurn()));
		if (_enemyTroopDeployed)
		{
			Say("TUTORIAL ENEMY TROOP");
		}
		yield return StartCoroutine(Until(IsPlayersTurn));
		if (gameMgr.isGameOver)
		{
			Hush();
			yield break;
		}

		// The player's second turn: the last line stays until a card is played or Fight tapped.
		Say("TUTORIAL ON YOUR OWN");
		_cardUsed = false;
		_fightTapped = false;
		yield return StartCoroutine(Until(() => _cardUsed || _fightTapped));
		Hush();

		while (!gameMgr.isGameOver)
		{
			yield return null;
		}
		// Leaving the battle also ends it, with both bases standing: only a fallen yellow base
		// with the player's standing is a win.
		if (battleMgr.CommanderBlue.currentHp > 0 && battleMgr.CommanderYellow.currentHp <= 0)
		{
			PlayerPrefs.SetInt("tutorial_complete", 1);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Waits until the step is answered or the battle is over (won, lost or left).
	/// </summary>
	IEnumerator Until(Func<bool> answered)
	{
		while (!answered() && !The.One.gameMgr.isGameOver)
		{
			yield return null;
		}
	}

	bool IsPlayersTurn()
	{
		return The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment;
	}

	/// <summary>
	/// Paying needs the numerals, the operators, clear and the hand; not yet the fight button.
	/// </summary>
	void EnablePayControls()
	{
		Dashboard dashboard = The.One.battleMgr.dashboard;
		dashboard.optionButton.controlIsEnabled = true;
		dashboard.fightButton.controlIsEnabled = false;
		dashboard.clearButton.controlIsEnabled = true;
		dashboard.addButton.controlIsEnabled = true;
		dashboard.subtractButton.controlIsEnabled = true;
		dashboard.multiplyButton.controlIsEnabled = true;
		The.One.battleMgr.calcLogic.EnableAllNumerals();
		The.One.battleMgr.cardHand.EnableAllCards();
	}

	/// <summary>
	/// Shows Sgt. Slam's line for the step (speech data, key and the commander's sprite name)
	/// and his portrait talks.
	/// </summary>
	void Say(string key)
	{
		hintLabel.Text = The.One.csvMgr.GetSpeech(key, The.One.gameMgr.opposingCommanderSpriteName)[0];
		hintLabel.transform.localPosition = new Vector3(0f, _hintY, hintLabel.transform.localPosition.z);
		The.One.battleMgr.CommanderYellow.avatar.Talking();
	}

	/// <summary>
	/// Takes the line away.
	/// </summary>
	void Hush()
	{
		hintLabel.Text = string.Empty;
		Util.MoveOffParent(hintLabel.gameObject);
		CommanderAvatar avatar = The.One.battleMgr.CommanderYellow.avatar;
		if (avatar.currentAvatarType == CommanderAvatar.AvatarType.Talking && The.One.speechMgr.state == SpeechManager.State.Silent)
		{
			avatar.Idle();
		}
	}

	#endregion Steps

	#region Event handlers

	/// <summary>
	/// The intro's tap to continue.
	/// </summary>
	public void TapToContinue()
	{
		_continueTapped = true;
	}

	public void FightButtonTappedEventHandler()
	{
		_fightTapped = true;
	}

	/// <summary>
	/// A troop of either side has landed in its lane.
	/// </summary>
	public void FinishedDeployingTroopSpriteEventHandler(TroopSprite troopSprite)
	{
		if (troopSprite.team == Team.YellowTeam)
		{
			_enemyTroopDeployed = true;
		}
	}

	/// <summary>
	/// A card the player paid for took effect (a troop deployed or a tactic fired).
	/// </summary>
	public void CardSuccessfullyUsedEventHandler(Card card)
	{
		_cardUsed = true;
	}

	#endregion Event handlers
}
