/*
 * Holds the score and the troops killed this turn, and saves and restores both. Every change to
 * the score redraws it on two text sprites as a six-digit number. Blue-team card plays earn points
 * looked up from the CSV score table, and emptying the hand earns an extra bonus.
 */
using UnityEngine;
using System;
using System.Collections;

public class ScoreManager : MonoBehaviour
{
	public SpriteText scoreSpriteText;
	public SpriteText scoreSpriteTextMini;
	public PackedSprite overkillSprite;
	public PackedSprite perfectionistSprite;

	private int _currentScore = 0;

	public int currentScore
	{
		get { return _currentScore; }
		set { _currentScore = value; }
	}

	public int TroopsKilledThisTurn { get; set; }

	public void Start()
	{
		Reset();
	}

	public void Reset()
	{
		TroopsKilledThisTurn = 0;
		_currentScore = 0;
		RefreshScoreSprite();
		overkillSprite.gameObject.SetActive(false);
		perfectionistSprite.gameObject.SetActive(false);
	}

	public void SaveState(ES2Writer writer)
	{
		writer.Write(TroopsKilledThisTurn, "sc-tktt");
		writer.Write(_currentScore, "sc-cscr");
	}

	public void RestoreState(ES2Reader reader)
	{
		TroopsKilledThisTurn = reader.Read<int>("sc-tktt");
		_currentScore = reader.Read<int>("sc-cscr");
		RefreshScoreSprite();
	}

	public void RefreshScoreSprite()
	{
		// Adding 1000000000 pads the score to ten digits, and Substring(4, 6) keeps the last six.
		// For example, 1234 becomes "1000001234" and then "001234".
		scoreSpriteText.Text = (_currentScore + 1000000000).ToString().Substring(4, 6);
		scoreSpriteTextMini.Text = (_currentScore + 1000000000).ToString().Substring(4, 6);
	}

	public void AddPoints(float points)
	{
		// Convert.ToInt32 rounds to the nearest integer, with halves going to the even number, so
		// 2.5 gives 2.
		AddPoints(Convert.ToInt32(points));
	}

	public void AddPoints(int points)
	{
		_currentScore += points;
		RefreshScoreSprite();
	}

	public void CardSuccessfullyUsedEventHandler(Card cardUsed)
	{
		// Only blue-team plays count toward the score.
		if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
		{
			++The.One.battleMgr.cardHand.cardsUsedThisTurn;

			if (The.One.battleMgr.cardHand.cardsUsedThisTurn >= 1 && The.One.battleMgr.cardHand.cardsUsedThisTurn <= 6)
			{
				// Only the first six cards of a turn score. The third card of a turn with meta
				// cost 2 earns CARD_PLAYED_3 times 2.
				float amount = The.One.csvMgr.scoreAmountDict["CARD_PLAYED_" + The.One.battleMgr.cardHand.cardsUsedThisTurn] * cardUsed.metaCost;
				The.One.battleMgr.scoreMgr.AddPoints(amount);
			}

			// Emptying the hand earns the bonus unless the last card had RESUPPLY. A
			// double-calculord bonus adds a second amount.
			if (The.One.battleMgr.cardHand.IsEmpty() && !cardUsed.HasAbility("RESUPPLY"))
			{
				The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["STARNERD_BONUS"]);
				if (The.One.battleMgr.bonusMgr.doubleCalculordBonus)
				{
					The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["STARNERD_AND_2XCALCULORD"]);
				}
				StartCoroutine(The.One.battleMgr.bonusMgr.ShowStarNerdBonus());
			}
		}
	}

	public void TurnStartedEventHandler()
	{
		TroopsKilledThisTurn = 0;
	}

	public IEnumerator FlashOverkillSprite()
	{
		overkillSprite.gameObject.SetActive(true);
		yield return new WaitForSeconds(.2f);
		overkillSprite.gameObject.SetActive(false);
	}
}
