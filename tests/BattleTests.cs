/*
 * Drives battles through the scene with Boot. StartBattle and RunUntil advance the game loop, Run
 * sends "tap", "tap2" and "wait" commands to objects by scene path, and EngineLoop reports whether
 * an object is on screen. The pile and hand facts start from Boot.Fresh through StarterPiles and
 * call CardPileMgr, CardHand and CommanderAvatar directly. They step the engine or call
 * Program.Wait so those coroutines can run. Every fact reads the battle through the Battle
 * property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A battle through the scene: from the main menu to the player's turn, playing a card and Fight
/// (a base falling is driven by DebriefTests); then the rules of the piles and the hand.
/// </summary>
public class BattleTests
{
	static BattleMgr Battle
	{
		// Read again on each use, so after Boot.Fresh it returns whatever battle manager The.One
		// now holds.
		get { return The.One.battleMgr; }
	}

	[Fact]
	public void BattleRunsFromTheDoorsToThePlayersTurnAndFightHandsItToTheComputerAndBack()
	{
		Boot.StartBattle(EnemyCommander.Fancybot, false);
		int continues = Boot.RunUntil(Boot.IsPlayersTurn);

		Assert.True(continues > 0);
		// When the player's first turn arrives, yellow's count is already 1 and blue's still 0.
		Assert.Equal(1, Battle.turnMgr.currentTurnCounts[(int)Team.YellowTeam]);
		Assert.Equal(0, Battle.turnMgr.currentTurnCounts[(int)Team.BlueTeam]);
		Assert.True(EngineLoop.IsOnScreen(Battle.gameObject));
		Assert.Equal(The.One.xpMgr.levelInfo.maxCardsInHand, Boot.CardsInHand().Count);
		Assert.All(Boot.CardsInHand(), card => Assert.True(card.tapEnabled));
		Assert.NotEmpty(Battle.cardHandYellow.GetComponentsInChildren<CombatCardYellow>());
		Assert.Equal(The.One.xpMgr.levelInfo.startingHealth, Battle.CommanderBlue.currentHp);
		Assert.Equal("FANCYBOT idle", Battle.CommanderYellow.avatar.sprite.CurAnimName);
		Assert.False(EngineLoop.IsOnScreen(The.One.expandedCard.gameObject));

		Boot.Run("tap Battle/Dashboard/DashboardRight/fightButton/uiButton");
		// After Fight, the run waits for the computer's turn and a new player's turn. By then
		// blue's count is 1, yellow's is 2, and the hand is full again.
		Boot.RunUntil(() => Boot.IsPlayersTurn() && Battle.turnMgr.currentTurnCounts[(int)Team.BlueTeam] == 1);
		Assert.Equal(2, Battle.turnMgr.currentTurnCounts[(int)Team.YellowTeam]);
		Assert.Equal(The.One.xpMgr.levelInfo.maxCardsInHand, Boot.CardsInHand().Count);
	}

	[Fact]
	public void PaidCardPlaysIntoTheTappedLane()
	{
		Boot.StartBattle(EnemyCommander.Fancybot, true);
		Boot.RunUntil(Boot.IsPlayersTurn);
		// Not a tactic, so playing it leaves a troop in the lane; a cost of at most 9 so that it
		// can be matched by a numeral's button text below.
		CombatCard combatCard = Boot.CardsInHand().First(card => card.card.role != CardRole.Tactic && card.card.cost <= 9);
		string cardPath = EngineLoop.PathOf(combatCard.button.gameObject);
		GameObject laneA = Battle.deploymentMgr.laneAButton.gameObject;

		// Unpaid, the card stays in the hand.
		Boot.Run("tap " + cardPath);
		Assert.False(EngineLoop.IsOnScreen(laneA));
		Boot.Run("wait 1");

		// Paying means tapping the numeral whose button text equals the card's cost, such as "4"
		// for a cost-4 card.
		Numeral numeral = Battle.calcLogic.cardHandNumbers.numerals.First(n => n.button.Text == combatCard.card.cost.ToString());
		Boot.Run("tap " + EngineLoop.PathOf(numeral.gameObject));
		// Paid, a double tap still only shows the card.
		Boot.Run("tap2 " + cardPath);
		Assert.True(EngineLoop.IsOnScreen(The.One.expandedCard.gameObject));
		Assert.False(EngineLoop.IsOnScreen(laneA));
		Assert.Null(Battle.cardPileMgr.selectedCardGO);
		Boot.Run("tap ExpandedCard/overlayButton");
		Boot.Run("wait 1");

		// A single tap on the paid card both selects it and shows the lanes, and the expanded card
		// shows the same card.
		Boot.Run("tap " + cardPath);
		Assert.True(EngineLoop.IsOnScreen(laneA));
		Assert.Same(combatCard.gameObject, Battle.cardPileMgr.selectedCardGO);
		Assert.Equal(combatCard.card.cardName, The.One.expandedCard.GetComponentInChildren<CombatCard>().card.cardName);

		Boot.Run("tap Battle/DeploymentMgr/laneAButton");
		// Playing is finished once the selection is cleared and the player has the turn again. By
		// then the troop is in lane A, the card is in the blue discards and the score is above 0.
		Boot.RunUntil(() => Battle.cardPileMgr.selectedCardGO == null && Boot.IsPlayersTurn());
		Assert.Contains(The.One.gameMgr.allTroopSprites, troop => troop.team == Team.BlueTeam && troop.zone.LaneID == LaneID.A
			&& troop.card.cardName == combatCard.card.cardName);
		Assert.DoesNotContain(combatCard, Boot.CardsInHand());
		Assert.Contains(combatCard.gameObject, Battle.cardPileMgr.discardPiles[Team.BlueTeam]);
		Assert.True(Battle.scoreMgr.currentScore > 0);
		Assert.False(EngineLoop.IsOnScreen(laneA));
		Assert.True(Boot.CardsInHand().All(card => card.tapEnabled));
	}

	/// <summary>
	/// A loaded battle away from the screen with the starter deck as the player's piles.
	/// </summary>
	static CardPileMgr StarterPiles()
	{
		Boot.Fresh();
		CardPileMgr piles = Battle.cardPileMgr;
		// One engine step is all these facts give LoadCSVDeck to finish.
		Battle.StartCoroutine(piles.LoadCSVDeck("STARTER DECK", Team.BlueTeam));
		EngineLoop.Step();
		return piles;
	}

	[Fact]
	public void DrawReshufflesTheDiscardsOnceThePileRunsOut()
	{
		CardPileMgr piles = StarterPiles();
		List<string> deck = The.One.csvMgr.GetDeck("STARTER DECK");
		// The names are used only for their count: this draws exactly as many cards as the deck
		// lists.
		List<GameObject> drawn = deck.Select(name => piles.Draw(Team.BlueTeam)).ToList();
		// Both sides are sorted, because the draw order is not fixed, while the set of names must
		// match the deck's.
		Assert.Equal(deck.OrderBy(n => n), drawn.Select(go => go.GetComponent<CombatCard>().card.cardName).OrderBy(n => n));
		Assert.Null(piles.Draw(Team.BlueTeam));

		Battle.cardHand.Discard(drawn[0]);
		Battle.cardHand.Discard(drawn[1]);
		Battle.cardHand.Discard(drawn[2]);
		// A discard that went back to the pool meanwhile is not drawn again.
		drawn[2].GetComponent<CombatCard>().Recycle();
		List<string> again = new List<string> {
			piles.Draw(Team.BlueTeam).GetComponent<CombatCard>().card.cardName,
			piles.Draw(Team.BlueTeam).GetComponent<CombatCard>().card.cardName
		};
		Assert.Equal(new[] { drawn[0], drawn[1] }.Select(go => go.GetComponent<CombatCard>().card.cardName).OrderBy(n => n), again.OrderBy(n => n));
		Assert.Null(piles.Draw(Team.BlueTeam));
		Assert.Empty(piles.discardPiles[Team.BlueTeam]);
	}

	[Fact]
	public void TrapCardsGoBackToThePoolInsteadOfTheDiscardPile()
	{
		StarterPiles();
		Battle.StartCoroutine(Battle.cardHand.InsertTrapCard("SPACE GARBAGE"));
		EngineLoop.Step();
		CombatCard trap = Battle.cardHand.InstancesOfCard("SPACE GARBAGE").Single();
		// While in the hand, the trap is listed in allCombatCards; after the discard it is gone
		// from that list and lies under the pool.
		Assert.Contains(trap, The.One.gameMgr.allCombatCards);

		Battle.cardHand.Discard(trap.gameObject);
		Assert.Same(The.One.combatCardPool.transform, trap.transform.parent);
		Assert.Empty(Battle.cardPileMgr.discardPiles[Team.BlueTeam]);
		Assert.DoesNotContain(trap, The.One.gameMgr.allCombatCards);
		Assert.True(Battle.cardHand.IsEmpty());

		// The yellow hand is reset first, then the same rule is checked with the yellow pool.
		Battle.cardHandYellow.Reset();
		Battle.StartCoroutine(Battle.cardHandYellow.InsertTrapCard("MUTATE INTRUDER!"));
		EngineLoop.Step();
		CombatCardYellow yellowTrap = Battle.cardHandYellow.InstancesOfCard("MUTATE INTRUDER!").Single();
		Battle.cardHandYellow.Discard(yellowTrap.gameObject);
		Assert.Same(The.One.combatCardYellowPool.transform, yellowTrap.transform.parent);
		Assert.Empty(Battle.cardPileMgr.discardPiles[Team.YellowTeam]);
	}

	[Fact]
	public void DefeatedPoseStaysWhenAHurtStillPlayingEnds()
	{
		StarterPiles();
		CommanderAvatar avatar = Battle.CommanderYellow.avatar;
		avatar.commander = EnemyCommander.Fancybot;
		// Hurt is left running when Defeated is called. Two seconds later the defeated pose and
		// its "FANCYBOT defeated" animation must still hold.
		avatar.StartCoroutine(avatar.Hurt());
		EngineLoop.Step();
		avatar.Defeated();
		Program.Wait(2f);
		Assert.Equal(CommanderAvatar.AvatarType.Defeated, avatar.currentAvatarType);
		Assert.Equal("FANCYBOT defeated", avatar.sprite.CurAnimName);
	}

	[Fact]
	public void DealFillsTheHandToTheLevelsLimit()
	{
		StarterPiles();
		Battle.StartCoroutine(Battle.cardHand.Deal());
		Program.Wait(1f);
		// At the starting level the deal stops at 4 cards.
		Assert.Equal(4, Boot.CardsInHand().Count);

		// Setting xp to level 4's threshold and refreshing raises the limit. A second deal adds a
		// fifth card and keeps all four already held.
		The.One.persistenceMgr.xp = The.One.csvMgr.GetLevel(4).xp;
		The.One.xpMgr.RefreshLevelInfo();
		List<CombatCard> before = Boot.CardsInHand();
		Battle.StartCoroutine(Battle.cardHand.Deal());
		Program.Wait(1f);
		Assert.Equal(5, Boot.CardsInHand().Count);
		Assert.Subset(new HashSet<CombatCard>(Boot.CardsInHand()), new HashSet<CombatCard>(before));
	}
}
