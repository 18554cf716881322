using System.Collections;
using UnityEngine;

/// <summary>The.One.battleMgr.tutorialMgr: the tutorial battle against Sgt. Slam. On rails it
/// deals the hands and leads the player's first turn one step at a time (pay for a card, play it
/// into a lane, tap Fight), each step with its line from the speech data over the board and only
/// the controls it needs; then it hands the turn to Sgt. Slam and the battle goes on as any other
/// (its debrief grants the tutorial's drops and points and marks the tutorial done).</summary>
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
	/// Started by the battle transition once the doors open.
	/// </summary>
	public IEnumerator DoTutorial()
	{
		_continueTapped = false;
		_cardUsed = false;
		_fightTapped = false;
		_enemyTroopDeployed = false;
		yield return StartCoroutine(Steps());
		// A battle left for the main menu is unloaded with its line.
		if (The.One.battleMgrExists)
		{
			Hush();
		}
	}

	/// <summary>
	/// The steps in turn. Each waits for its answer or for the end of the battle (won, lost or
	/// left), checked in the same frame: a restart clears isGameOver again soon after.
	/// </summary>
	IEnumerator Steps()
	{
		BattleMgr battleMgr = The.One.battleMgr;
		GameMgr gameMgr = The.One.gameMgr;

		// The transition deals no hands in the tutorial: the tutorial deals them and hands on the
		// first turns itself.
		gameMgr.isOnRailsTutorial = true;
		battleMgr.cardHandYellow.StartCoroutine(battleMgr.cardHandYellow.Deal());
		yield return battleMgr.cardHand.StartCoroutine(battleMgr.cardHand.Deal());
		if (gameMgr.isGameOver)
		{
			yield break;
		}

		// Intro: nothing but the prompt takes a tap.
		Say("TUTORIAL INTRO");
		The.One.tapToContinue.Show(this, "TapToContinue", -_hintY);
		while (!_continueTapped && !gameMgr.isGameOver)
		{
			yield return null;
		}
		The.One.tapToContinue.Hide();
		if (gameMgr.isGameOver)
		{
			yield break;
		}

		// The player goes first. The turn start enables the hand; numerals and the dashboard stay
		// off on rails until a step turns them on.
		yield return battleMgr.turnMgr.StartCoroutine(battleMgr.turnMgr.BeginDeploymentPhase(Team.BlueTeam));
		if (gameMgr.isGameOver)
		{
			yield break;
		}

		// Pay for a card, then choose its lane; cancelling the lane puts the card back and the
		// payment starts over.
		while (!_cardUsed)
		{
			Say("TUTORIAL PAY");
			EnablePayControls();
			while (battleMgr.cardPileMgr.selectedCardGO == null && !gameMgr.isGameOver)
			{
				yield return null;
			}
			if (gameMgr.isGameOver)
			{
				yield break;
			}
			Say("TUTORIAL LANE");
			while (!_cardUsed && battleMgr.cardPileMgr.selectedCardGO != null && !gameMgr.isGameOver)
			{
				yield return null;
			}
			if (gameMgr.isGameOver)
			{
				yield break;
			}
		}

		// Fight: once the card has played out, only the fight button (and the options) take taps.
		while (battleMgr.cardPileMgr.selectedCardGO != null && !gameMgr.isGameOver)
		{
			yield return null;
		}
		if (gameMgr.isGameOver)
		{
			yield break;
		}
		Say("TUTORIAL FIGHT");
		battleMgr.calcLogic.DisableAllNumerals();
		battleMgr.cardHand.DisableAllCards();
		battleMgr.dashboard.DisableAll();
		battleMgr.dashboard.optionButton.controlIsEnabled = true;
		battleMgr.dashboard.fightButton.controlIsEnabled = true;
		_fightTapped = false;
		while (!_fightTapped && !gameMgr.isGameOver)
		{
			yield return null;
		}
		if (gameMgr.isGameOver)
		{
			yield break;
		}

		// The player's troops march and fight; on rails the turn then stops.
		Say("TUTORIAL MARCH");
		while (battleMgr.turnMgr.phase != TurnManager.Phase.None && !gameMgr.isGameOver)
		{
			yield return null;
		}
		if (gameMgr.isGameOver)
		{
			yield break;
		}

		// Off the rails: the player's hand is topped up as the advancement would have, and Sgt.
		// Slam takes his turn as in any battle.
		yield return battleMgr.cardHand.StartCoroutine(battleMgr.cardHand.Deal());
		if (gameMgr.isGameOver)
		{
			yield break;
		}
		gameMgr.isOnRailsTutorial = false;
		Say("TUTORIAL ENEMY TURN");
		_enemyTroopDeployed = false;
		battleMgr.turnMgr.StartCoroutine(battleMgr.turnMgr.BeginDeploymentPhase(Team.YellowTeam));
		while (!IsPlayersTurn() && !gameMgr.isGameOver)
		{
			yield return null;
		}
		if (gameMgr.isGameOver)
		{
			yield break;
		}

		// The player's second turn: the last line, which points out Sgt. Slam's troop if one landed,
		// stays until a card is played or Fight tapped.
		Say(_enemyTroopDeployed ? "TUTORIAL ENEMY TROOP" : "TUTORIAL ON YOUR OWN");
		_cardUsed = false;
		_fightTapped = false;
		while (!_cardUsed && !_fightTapped && !gameMgr.isGameOver)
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
		The.One.battleMgr.dashboard.EnableAll();
		The.One.battleMgr.dashboard.fightButton.controlIsEnabled = false;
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
