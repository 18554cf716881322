using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The.One.gameMgr: who is being fought, the battle-wide lists of cards and troops, and
/// the end of a battle.</summary>
public class GameMgr : MonoBehaviour
{
	/// <summary>
	/// The name a commander goes by in the data and the art (commanders.csv): the prefix of its
	/// avatar anims, its deck's name and its speaker name. Empty for a commander without data.
	/// </summary>
	public static string SpriteNameForCommander(EnemyCommander commander)
	{
		CommanderInfo info = The.One.csvMgr.GetCommanderInfo(commander);
		return info == null ? string.Empty : info.name;
	}

	public EnemyCommander opposingCommander;

	/// <summary>The commander's name as the versus screen and the log show it.</summary>
	public string opposingCommanderVersusName
	{
		get { return The.One.csvMgr.GetCommanderInfo(opposingCommander).versusName; }
	}

	public string opposingCommanderSpriteName
	{
		get { return SpriteNameForCommander(opposingCommander); }
	}

	/// <summary>The owner whose cards and numerals the commander's defeat drops.</summary>
	public string opposingCommanderCardOwnerName
	{
		get { return The.One.csvMgr.GetCommanderInfo(opposingCommander).cardOwnerName; }
	}

	public bool isGameOver;

	/// <summary>
	/// Sgt. Slam is the tutorial's commander: the options' tutorial button picks him and the
	/// credits never pick him as a regular opponent.
	/// </summary>
	public bool isTutorial
	{
		get { return opposingCommander == EnemyCommander.SgtSlam; }
	}

	/// <summary>Set by the tutorial while it deals and hands on the turns itself.</summary>
	public bool isOnRailsTutorial;

	public List<CombatCard> allCombatCards = new List<CombatCard>();
	public List<CombatCardYellow> allYellowCombatCards = new List<CombatCardYellow>();
	public List<TroopSprite> allTroopSprites = new List<TroopSprite>();

	/// <summary>Seconds the board stays in view after a base falls, before the debrief.</summary>
	const float _gameOverDelay = 2f;

	#region ES2 Serialization

	public void SaveState(ES2Writer writer)
	{
		writer.Write((int)opposingCommander, "gm-opcm");
	}

	public void RestoreState(ES2Reader reader)
	{
		opposingCommander = (EnemyCommander)reader.Read<int>("gm-opcm");
		isOnRailsTutorial = false;
	}

	#endregion ES2 Serialization

	/// <summary>
	/// The yellow base took more than it had left.
	/// </summary>
	public void Overkill()
	{
		The.One.battleMgr.scoreMgr.StartCoroutine(The.One.battleMgr.scoreMgr.FlashOverkillSprite());
	}

	/// <summary>
	/// A base has fallen: play stops, the loser's portrait shows defeat, and the debrief of the
	/// winner opens (after the ending, when Hate Bit falls). Runs once per battle however many hits
	/// find a base at zero.
	/// </summary>
	public IEnumerator GameOverMan()
	{
		if (isGameOver)
		{
			yield break;
		}
		isGameOver = true;

		bool isVictory = The.One.battleMgr.CommanderBlue.currentHp > 0;
		The.One.gameLogMgr.WriteLine(isVictory ? "PLAYER 1 defeated " + opposingCommanderVersusName : opposingCommanderVersusName + " defeated PLAYER 1");

		// The hit that ended the game may be running inside the computer's play: it is stopped
		// from the next frame on.
		yield return null;
		StopPlay();

		if (isVictory)
		{
			The.One.battleMgr.CommanderYellow.avatar.Defeated();
		}
		else
		{
			The.One.battleMgr.CommanderBlue.avatar.Defeated();
		}

		yield return new WaitForSeconds(The.One.persistenceMgr.isTurboMode ? _gameOverDelay / 4f : _gameOverDelay);

		Util.MoveOffScreen(The.One.battleMgr.gameObject);
		if (isVictory && opposingCommander == EnemyCommander.HateBit)
		{
			// Beating Hate Bit plays the ending, which hands off to the victory debrief.
			The.One.ending.Reset();
			The.One.ending.isVictory = true;
			The.One.ending.PlayEnding();
		}
		else if (isVictory)
		{
			The.One.debrief.StartCoroutine(The.One.debrief.Victory());
		}
		else
		{
			The.One.debrief.StartCoroutine(The.One.debrief.Defeat());
		}
	}

	/// <summary>
	/// Leaves a battle in the middle (restart, quit): play stops, the hands and the board are
	/// cleared and the battle moves off screen.
	/// </summary>
	public IEnumerator EndCombatLoop()
	{
		isGameOver = true;
		StopPlay();
		The.One.expandedCard.Hide();
		yield return null;

		BattleMgr battleMgr = The.One.battleMgr;
		battleMgr.turnMgr.StopAllCoroutines();
		battleMgr.deploymentMgr.StopAllCoroutines();
		battleMgr.cardHand.StopAllCoroutines();
		battleMgr.cardHandYellow.StopAllCoroutines();
		battleMgr.dashboard.StopAllCoroutines();
		battleMgr.battlefield.StopAllCoroutines();
		battleMgr.tactics.StopAllCoroutines();
		battleMgr.battlefield.Reset();
		battleMgr.CommanderBlue.Reset();
		battleMgr.CommanderYellow.Reset();
		battleMgr.cardHand.Reset();
		battleMgr.cardHandYellow.Reset();
		battleMgr.turnMgr.Reset();
		battleMgr.dashboard.Reset();
		Util.MoveOffScreen(battleMgr.gameObject);
		isOnRailsTutorial = false;
	}

	/// <summary>
	/// Stops whatever could still play a card or talk: the computer, the taunts, the player's
	/// controls and any lane choice in progress.
	/// </summary>
	private void StopPlay()
	{
		BattleMgr battleMgr = The.One.battleMgr;
		battleMgr.AI.StopAllCoroutines();
		battleMgr.dashboard.DisableAll();
		battleMgr.cardHand.DisableAllCards();
		battleMgr.deploymentMgr.HideLaneButtons();
		The.One.tapToContinue.Hide();
		The.One.speechMgr.HideAllSpeech();
	}

	/// <summary>
	/// Waits until no troop plays an effect, a death or a summoning flash.
	/// </summary>
	public IEnumerator WaitForAllTroopEffectAnims()
	{
		while (AnyTroop(IsAnimatingEffect))
		{
			yield return null;
		}
	}

	public IEnumerator WaitForAllTroopsToStopDeploying()
	{
		while (AnyTroop(troopSprite => troopSprite.state == TroopSprite.State.Deploying))
		{
			yield return null;
		}
	}

	private static bool IsAnimatingEffect(TroopSprite troopSprite)
	{
		return troopSprite.state == TroopSprite.State.AnimatingEffect
			|| troopSprite.state == TroopSprite.State.AnimatingDeath
			|| (troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.effectSprite.IsAnimating());
	}

	private bool AnyTroop(Predicate<TroopSprite> test)
	{
		for (int i = allTroopSprites.Count - 1; i >= 0; i--)
		{
			if (allTroopSprites[i] != null && test(allTroopSprites[i]))
			{
				return true;
			}
		}
		return false;
	}
}
