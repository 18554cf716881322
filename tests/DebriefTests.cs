/*
 * Plays battles to their end through Boot and StartTests taps, then reads Debrief's texts, loot
 * objects and the saved records. OnScreen asks EngineLoop whether an object is visible. The screen
 * tests follow each result screen on to the next menu and finish with EngineLoop.errorCount at 0.
 * The rule tests seed UnityEngine.Random so DropCard's first roll lands in a chosen band, then
 * read the last child of lootGO to see what dropped.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The debrief after a battle (drops, points, medals, XP, level-ups) and the store stand-in it
/// opens: won and lost battles, then the debrief started by the dev option "victory now".
/// </summary>
public class DebriefTests
{
	static Debrief Debrief => Scene.the.debrief;

	/// <summary>Wins against Shadow Nerd through the dev option "victory now" and waits until the results are in.</summary>
	static void Win()
	{
		The.One.optionsMenu.VictoryNowButtonTapped();
		// Twelve seconds of engine time let the battle end and the debrief finish filling in.
		EngineLoop.Run(12f);
	}

	static int LibraryCopies()
	{
		DeckMgr deckMgr = Scene.the.deckMgr;
		// LoadLibrary refreshes libraryDict first, so the sum includes drops that were just added.
		deckMgr.LoadLibrary();
		return deckMgr.libraryDict.Values.Sum() + deckMgr.libraryNumeralIntDict.Values.Sum();
	}

	static bool OnScreen(Component c) => EngineLoop.IsOnScreen(c.gameObject);

	#region Screens

	/// <summary>
	/// A battle against the commander, picked on the main menu (turbo on), up to the player's first turn.
	/// </summary>
	static BattleMgr StartBattle(EnemyCommander commander)
	{
		Boot.StartBattle(commander, true);
		Boot.RunUntil(Boot.IsPlayersTurn);
		return The.One.battleMgr;
	}

	[Fact]
	public void VictoryListsDropsPointsMedalsAndXpWithALevelUpThenMainMenu()
	{
		BattleMgr battle = StartBattle(EnemyCommander.Fancybot);
		int copiesBefore = LibraryCopies();
		// Setting yellow's commander to 0 HP and pressing fight ends the battle in blue's favour.
		battle.CommanderYellow.currentHp = 0;
		StartTests.Run("tap Battle/Dashboard/DashboardRight/fightButton/uiButton");
		Boot.RunUntil(() => OnScreen(Debrief.MainMenuButton));

		Assert.True(OnScreen(Debrief.defeatedPortraits[(int)EnemyCommander.Fancybot]));
		Assert.False(Debrief.defeatGO.activeSelf);
		// Two drops join the library; the third slot is the club teaser, as nothing is owned.
		Assert.Equal(2, Debrief.lootGO.transform.Cast<Transform>().Count(t => t.name.Contains("CardShell") || t.name.Contains("Numeral")));
		Assert.Equal(copiesBefore + 2, LibraryCopies());
		Assert.True(OnScreen(Debrief.FunClubJoinButton));
		Assert.Empty(Scene.the.persistenceMgr.ownedSkus);

		Assert.Equal("COMBAT POINTS: " + battle.scoreMgr.currentScore, Debrief.combatPointsText.Text);
		// The victory line begins with blue's turn count.
		Assert.StartsWith("TURN " + battle.turnMgr.currentTurnCounts[(int)Team.BlueTeam] + " VICTORY: ", Debrief.victoryPointsText.Text);
		Assert.NotEmpty(Scene.the.medalMgr.medalsWon[EnemyCommander.Fancybot]);
		// The medal texts on screen match the medals won, in the same order.
		Assert.Equal(Scene.the.medalMgr.medalsWon[EnemyCommander.Fancybot], Debrief.medalTexts.Where(t => OnScreen(t)).Select(t => t.Text));
		string[] left = Debrief.finalScoreLeftText.Text.Split(System.Environment.NewLine);
		string[] right = Debrief.finalScoreRightText.Text.Split(System.Environment.NewLine);
		Assert.Equal(new[] { "XP SUBTOTAL:", "CALCULORD RATING OF 0:", "PLAYER LEVEL MODIFIER:", "", "TOTAL XP EARNED:" }, left);
		Assert.Equal(new[] { "X 1", "X 1", "" }, right.Skip(1).Take(3));

		// The total on the fifth right-hand line is what the saved XP holds afterwards.
		Assert.Equal(int.Parse(right[4]), Scene.the.persistenceMgr.xp);
		Assert.True(OnScreen(Debrief.levelUpNewLevelText));
		Assert.Equal("2", Debrief.levelUpNewLevelText.Text);
		Assert.Equal("+1 STARTING HEALTH", Debrief.levelUpLootText.Text);

		// An empty result means the tap command reported nothing.
		Assert.Equal("", StartTests.Run("tap Debrief/victoryGO/MainMenuButton"));
		EngineLoop.Run(1f);
		Assert.True(OnScreen(The.One.mainMenu));
		Assert.Equal("LEVEL 2", The.One.mainMenu.levelLabel.Text);
		Assert.False(OnScreen(Debrief));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void BeatingHateBitPlaysTheEndingThenTheVictoryDebrief()
	{
		BattleMgr battle = StartBattle(EnemyCommander.HateBit);
		battle.CommanderYellow.currentHp = 0;
		StartTests.Run("tap Battle/Dashboard/DashboardRight/fightButton/uiButton");
		// Beating HateBit runs the ending credits first, and the debrief stays hidden meanwhile.
		Boot.RunUntil(() => The.One.ending.creditsLabel.Text.Contains("GALAXY IS RESCUED."));
		Assert.False(OnScreen(Debrief));

		Boot.RunUntil(() => OnScreen(Debrief.MainMenuButton));
		Assert.False(The.One.ending.gameObject.activeSelf);
		Assert.True(OnScreen(Debrief.defeatedPortraits[(int)EnemyCommander.HateBit]));
		// The credits flag is stored under player1_credits.
		Assert.Equal(1, PlayerPrefs.GetInt("player1_credits"));
	}

	[Fact]
	public void DefeatShowsTheWinnerAndATapAnywhereLeadsToTheMenu()
	{
		BattleMgr battle = StartBattle(EnemyCommander.Fancybot);
		battle.CommanderBlue.currentHp = 1;
		// One HP against 3 damage ends the battle in defeat.
		battle.CommanderBlue.StartCoroutine(battle.CommanderBlue.Damage(3));
		Boot.RunUntil(() => OnScreen(Debrief));
		Assert.True(The.One.gameMgr.isGameOver);
		// At game over the fight button is disabled and the battle leaves the screen.
		Assert.False(battle.dashboard.fightButton.controlIsEnabled);
		Assert.False(EngineLoop.IsOnScreen(battle.gameObject));
		// Four seconds of engine time let the defeat screen fill in.
		EngineLoop.Run(4f);

		Assert.True(OnScreen(Debrief.victoriousPortraits[(int)EnemyCommander.Fancybot]));
		Assert.False(Debrief.victoryGO.activeSelf);
		Assert.Equal("YOU HAVE BEEN OUT-COMPUTED.", Debrief.avatarSpeechText.Text);
		// A loss earns no XP.
		Assert.Equal(0, Scene.the.persistenceMgr.xp);

		Assert.Equal("", StartTests.Run("tap Debrief/defeatGO/tapAnywhereButton"));
		EngineLoop.Run(1f);
		Assert.True(OnScreen(The.One.mainMenu));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void FunClubOpensTheStoreWhichRefusesToSell()
	{
		Boot.Fresh();
		Win();
		Assert.Equal("", StartTests.Run("tap Debrief/victoryGO/lootGO/clubButton/FunClubJoinButton"));
		EngineLoop.Run(1f);
		Assert.True(OnScreen(Scene.the.store));

		StartTests.Run("tap Store/buyButton");
		// Buying reports that nothing was paid and adds no SKU.
		Assert.Equal("NOT PAID: NOTHING WAS BOUGHT", Scene.the.store.answerText.Text);
		Assert.Empty(Scene.the.persistenceMgr.ownedSkus);
		StartTests.Run("tap Store/closeButton");
		Assert.False(OnScreen(Scene.the.store));
		Assert.True(OnScreen(The.One.mainMenu));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void DeckEditorButtonOpensTheEditor()
	{
		Boot.Fresh();
		Win();
		Assert.Equal("", StartTests.Run("tap Debrief/victoryGO/MainMenuButton/deckEditorButton"));
		EngineLoop.Run(1f);
		Assert.True(OnScreen(The.One.deckEditor));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	#endregion

	#region Rules

	/// <summary>A seed whose first roll falls in (low, high].</summary>
	static int SeedForRoll(float low, float high)
	{
		// Tries seeds 1, 2, 3 and so on, returning the first whose first Range(0, 1) roll lies in
		// (low, high]; the loop only ends when such a seed is found.
		for (int seed = 1; ; seed++)
		{
			UnityEngine.Random.InitState(seed);
			float roll = UnityEngine.Random.Range(0f, 1f);
			if (roll > low && roll <= high)
			{
				return seed;
			}
		}
	}

	/// <summary>The rarity of what the drop put in the loot last.</summary>
	static CardRarity Dropped()
	{
		// The drop under test is always the last child added to lootGO.
		Transform last = Debrief.lootGO.transform.GetChild(Debrief.lootGO.transform.childCount - 1);
		return last.name.Contains("Numeral") ? CardRarity.Numeral : last.GetComponent<CombatCard>().card.rarity;
	}

	/// <summary>
	/// Each row pairs a roll band and a condition (none, an UNDER SIEGE medal, or a funclub SKU)
	/// with the rarity that should drop; with UNDER SIEGE the same band drops a higher rarity.
	/// </summary>
	[Theory]
	[InlineData(0.20f, 0.50f, "", CardRarity.Common)]
	[InlineData(0.20f, 0.50f, "UNDER SIEGE", CardRarity.Rare)]
	[InlineData(0.65f, 0.75f, "", CardRarity.Rare)]
	[InlineData(0.65f, 0.75f, "UNDER SIEGE", CardRarity.SuperRare)]
	[InlineData(0.75f, 0.83f, "UNDER SIEGE", CardRarity.Numeral)]
	[InlineData(0.83f, 0.92f, "", CardRarity.SuperRare)]
	[InlineData(0.92f, 1f, "", CardRarity.Numeral)]
	[InlineData(0.45f, 0.65f, "funclub", CardRarity.Rare)]
	public void DropRarityFollowsTheTable(float low, float high, string condition, CardRarity expected)
	{
		Boot.Fresh();
		Scene.the.gameMgr.opposingCommander = EnemyCommander.ShadowNerd;
		bool funClub = condition == "funclub";
		if (funClub)
		{
			Scene.the.persistenceMgr.ownedSkus.Add("funclub");
		}
		else if (condition.Length > 0)
		{
			Scene.the.medalMgr.medalsAwardedThisBattle.Add(condition);
		}
		// The generator is seeded again because SeedForRoll has already used up the chosen seed's
		// first roll.
		UnityEngine.Random.InitState(SeedForRoll(low, high));
		Debrief.DropCard(Vector3.zero, funClub, "", CardRarity.None, false);
		Assert.Equal(expected, Dropped());
	}

	[Fact]
	public void ANamedDropStaysThatCardOnANumeralRoll()
	{
		Boot.Fresh();
		Scene.the.gameMgr.opposingCommander = EnemyCommander.ShadowNerd;
		UnityEngine.Random.InitState(SeedForRoll(0.92f, 1f));
		// A named card is dropped as that card even in the band that would otherwise give a
		// numeral.
		Debrief.DropCard(Vector3.zero, false, "COMMANDO", CardRarity.None, false);
		Assert.Equal("COMMANDO", Debrief.lootGO.GetComponentsInChildren<CombatCard>().Last().card.cardName);
	}

	[Fact]
	public void AFourthCopyIsNotAddedAndGivesItsCostAsSurplusXp()
	{
		Boot.Fresh();
		Scene.the.gameMgr.opposingCommander = EnemyCommander.ShadowNerd;
		DeckMgr deckMgr = Scene.the.deckMgr;
		deckMgr.AddCardToLibrary("SET CHARGES!");
		deckMgr.AddCardToLibrary("SET CHARGES!");
		// Two added copies plus this drop make three, and the drop earns no surplus XP.
		Assert.Equal(0, Debrief.DropCard(Vector3.zero, false, "SET CHARGES!"));
		Assert.Equal(3, deckMgr.libraryDict["SET CHARGES!"]);

		// A fourth copy stays out of the library and earns 8 surplus XP, shown on the card's
		// label.
		Assert.Equal(8, Debrief.DropCard(Vector3.zero, false, "SET CHARGES!"));
		Assert.Equal(3, deckMgr.LoadLibraryDict()["SET CHARGES!"]);
		CombatCard card = Debrief.lootGO.GetComponentsInChildren<CombatCard>().Last();
		Assert.Equal("OWNED\n+8 XP", card.surplusLabel.Text);
	}

	[Fact]
	public void NumeralsHeldEightTimesAreNotDropped()
	{
		Boot.Fresh();
		Scene.the.gameMgr.opposingCommander = EnemyCommander.ShadowNerd;
		DeckMgr deckMgr = Scene.the.deckMgr;
		// Numeral 23 is held eight times and 24 seven times; only 23 is then left out of the
		// numeral drops.
		for (int i = 0; i < 8; i++)
		{
			deckMgr.AddCardToNumeralLibrary("23");
		}
		for (int i = 0; i < 7; i++)
		{
			deckMgr.AddCardToNumeralLibrary("24");
		}
		HashSet<string> dropped = new HashSet<string>();
		for (int i = 0; i < 30; i++)
		{
			Debrief.DropCard(Vector3.zero, false, "", CardRarity.Numeral, false);
			Transform last = Debrief.lootGO.transform.GetChild(Debrief.lootGO.transform.childCount - 1);
			dropped.Add(last.GetComponent<UIButton>().Text);
		}
		// Across 30 drops, the only numerals that come up are exactly 24 and 75.
		Assert.Equal(new[] { "24", "75" }, dropped.OrderBy(n => n));
	}

	[Fact]
	public void XpBelowLevel20StopsJustShortOfTheLevelAfterNext()
	{
		Boot.Fresh();
		// Rating 18 makes the earned total end in 2800, yet from level 1 the stored XP stops at
		// 1499, short of the level after next, and the level shown is 2.
		The.One.battleMgr.calculordRatingMgr.calculordRating = 18;
		Win();
		Assert.EndsWith("2800", Debrief.finalScoreRightText.Text);
		Assert.Equal(1499, Scene.the.persistenceMgr.xp);
		Assert.Equal("2", Debrief.levelUpNewLevelText.Text);
	}

	[Fact]
	public void Level20GrantsTravelHatebitAndPastItABonusCardDropsInsteadOfXp()
	{
		Boot.Fresh();
		// The XP is saved to prefs before the win so the debrief starts from it.
		Scene.the.persistenceMgr.xp = 94000;
		Scene.the.persistenceMgr.SavePrefs();
		Win();
		Assert.Equal("20", Debrief.levelUpNewLevelText.Text);
		Assert.True(Scene.the.deckMgr.LoadLibraryDict().ContainsKey("TRAVEL HATEBIT"));
		// Reaching level 20 grants TRAVEL HATEBIT, and no extra-loot label is shown.
		Assert.False(Debrief.extraLootLabel.gameObject.activeSelf);

		Scene.the.persistenceMgr.xp = 104000;
		Scene.the.persistenceMgr.SavePrefs();
		int copiesBefore = LibraryCopies();
		Win();
		// Past level 20 the win drops three extra copies instead of a level-up, and the XP is set
		// to 95000 both in memory and in PlayerPrefs.
		Assert.True(OnScreen(Debrief.extraLootLabel));
		Assert.False(Debrief.levelUpGO.activeSelf);
		Assert.Equal(copiesBefore + 3, LibraryCopies());
		Assert.Equal(95000, Scene.the.persistenceMgr.xp);
		Assert.Equal(95000, PlayerPrefs.GetInt("player1_xp"));
	}

	#endregion
}
