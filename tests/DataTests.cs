/*
 * Checks the game-data tables in CsvMgr and the player records kept by DeckMgr, PersistenceMgr,
 * XPMgr and MedalMgr. Each test boots fresh; Boot.Again on the same data folder stands for a
 * restart, so saved records must survive it while anything kept only in memory must not.
 * NamedCards and Tactics together must equal the whole card table, so any card added to the data
 * has to be added to one of these lists too.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Game data (CsvMgr) and the player's records (decks, prefs, XP, medals) on the program's scene.
/// </summary>
public class DataTests
{
	// Every card src names: GetCard calls, card-name tests, the 49 tactics, debug scenarios, drops.
	static readonly string[] NamedCards = (
		"ARMOR COLUMN|ASTRO NINJA|BIO SAUCER|COMBAT DATABOT|COMMANDO|COSMIUM ENGINEER|COSMIUM PILLBUG|" +
		"COSMO CAT|COSMO WRECKER|DEATH HAWK|DEFENSOR MK3|FUNGAL TARBEAST|FUNGOIDS|HOVER DOZER|" +
		"LASER ASSASSIN|LT. NAILS|MUTATE HUNTER|MUTATE INTRUDER|MUTATE SHRIEKER|MUTATE SWARM|MUTATRO|" +
		"NEUTRON SNIPER|OMEGA TANK|RESERVE SOLDIER|SHADOW BUNKER|SMC TITAN|SUPPORT GUNNER|VTOL FIRELICH|" +
		"SECTION EIGHTER|SMC GRUNT|ZERO CLONE|TRAVEL HATEBIT").Split('|');
	/// <summary>
	/// Every tactic must load with the role Tactic and a non-empty "big_card" entry.
	/// </summary>
	static readonly string[] Tactics = (
		"AIRLOCK MISHAP|ARM GRENADES!|ARMOR COLUMN!|ARMOR RESUPPLY!|ARTILLERY BARRAGE!|ASTRO NINJAS!|" +
		"BIOAGENT HX|BLOK'S SHOUT!|BRAIN BLAST!|DEPLOY SEMTEX!|ELECWAVE|ENTRENCH!|FIRE AT WILL!|" +
		"FORM MUTATRO|GENERATE CLONE|GRAVITY SMASH|GUERRILLA STRIKE!|GUNG HO!|KILL! KILL!|LASER UPGRADE|" +
		"MAN UP!|MEDIC DISPATCH!|MIND CONTROL|MIND UPGRADE!|MUTATE BIOWEAPON|MUTATE INTRUDER!|" +
		"NEURAL LEECH|ORBITAL PHASER!|ORGANIC ALLOYS|OSCAR MIKE!|PSIONIC ZAPWAVE|PSYCHIC ASSAULT|" +
		"PUSH THROUGH!|QUANTUM OVERLOAD|REALITY SCRAMBLE|RECON ADVANCE!|REMEMBER T-ZAN!|REVERSE TIME|" +
		"SAUCER JACK|SEND THE RESERVES!|SET CHARGES!|SPACE DUMP|SPACE GARBAGE|SPORE BURST|" +
		"STRAFING RUN!|TELEPATH RECON|TRANSPORT SEAL|UNSTABLE PHASER!|VOLATILE BLOOD!").Split('|');

	/// <summary>
	/// A property rather than a field, so after Boot.Again it reads the csvMgr of the new The.One.
	/// </summary>
	static CsvMgr Csv { get { return The.One.csvMgr; } }

	[Fact]
	public void FreshDataFolderLoadsEveryFileAndStartsWithStarterDecks()
	{
		Boot.Fresh();
		Assert.True(Csv.isReady);
		foreach (string name in NamedCards.Concat(Tactics))
		{
			Card card = Csv.GetCard(name);
			Assert.True(card != null, name);
			Assert.Equal(name, card.code);
			// Every ability a card carries has to exist in the ability table.
			foreach (string ability in card.abilityValues.Keys)
			{
				Assert.True(Csv.GetAbility(ability) != null, ability);
			}
		}
		foreach (string name in Tactics)
		{
			Assert.Equal(CardRole.Tactic, Csv.GetCard(name).role);
			Assert.False(string.IsNullOrEmpty(Csv.tacticDict[name]["big_card"]), name);
		}
		// Matching the count proves the two lists cover every card in the table.
		Assert.Equal(NamedCards.Length + Tactics.Length, Csv.cards.Count);
		// The SPLASH description keeps a "{0}" slot for the ability value.
		Assert.Contains("{0}", Csv.GetAbility("SPLASH").description);
		// GetCard returns a new Card on every call, so callers can change it without touching the
		// table.
		Assert.NotSame(Csv.GetCard("SMC GRUNT"), Csv.GetCard("SMC GRUNT"));
		Assert.Null(Csv.GetCard("NO SUCH CARD"));

		// every commander: info with nine turns of meta, a deck under its sprite name, drops of each rarity
		foreach (EnemyCommander commander in new[] { EnemyCommander.SgtSlam, EnemyCommander.Fancybot, EnemyCommander.Stardog,
			EnemyCommander.CplKrak, EnemyCommander.Cytosinor, EnemyCommander.SgtBlok, EnemyCommander.Cosblast,
			EnemyCommander.Uracillon, EnemyCommander.HateBit, EnemyCommander.ShadowNerd })
		{
			CommanderInfo info = Csv.GetCommanderInfo(commander);
			Assert.Equal(9, info.meta.Length);
			Assert.All(info.meta, m => Assert.True(m > 0));
			Assert.All(Csv.GetDeck(info.name), c => Assert.NotNull(Csv.GetCard(c)));
			Assert.NotEmpty(Csv.GetDeck(info.name));
			foreach (CardRarity rarity in new[] { CardRarity.Common, CardRarity.Rare, CardRarity.SuperRare })
			{
				// Each commander needs at least one card of each rarity to drop.
				Assert.NotEqual(string.Empty, Csv.GetRandomCardNameForOwnerAndRarity(info.cardOwnerName, rarity));
			}
			Assert.NotEmpty(Csv.GetSpeech("DEPLOYING", info.name));
		}
		string[] scoreKeys = { "STARNERD_BONUS", "STARNERD_AND_2XCALCULORD", "ENEMY_BASE_1_DAMAGE", "TUTORIAL", "VICTORY_IN_OVER_10" };
		// Calculord ratings run from 0 to 18, which makes 19 keys.
		IEnumerable<string> numbered = Enumerable.Range(1, 6).Select(i => "CARD_PLAYED_" + i)
			.Concat(Enumerable.Range(1, 10).Select(i => "VICTORY_IN_" + i))
			.Concat(Enumerable.Range(1, 10).Select(i => "UNIT_KILLED_" + i))
			.Concat(Enumerable.Range(0, 19).Select(i => "CALCULORD_RATING_" + i));
		Assert.All(scoreKeys.Concat(numbered), key => Assert.True(Csv.scoreAmountDict.ContainsKey(key), key));
		// Every numeral in the starter and tutorial numeral decks has to be defined in
		// Csv.numbers.
		Assert.All(Csv.GetDeck("STARTER NUMERALS").Concat(Csv.GetDeck("TUTORIAL NUMERALS")),
			n => Assert.Contains(Csv.numbers, csvNumber => csvNumber.number == n));

		List<string> starter = Csv.GetDeck("STARTER DECK");
		for (int i = 1; i <= 3; i++)
		{
			// All three player decks start as the starter deck, matching both the total and each
			// card's count, and each has nine numerals.
			Dictionary<Card, int> deck = The.One.deckMgr.LoadDeckAsCardDict("player1_deck" + i);
			Assert.Equal(starter.Count, deck.Values.Sum());
			Assert.All(deck, kvp => Assert.Equal(starter.Count(n => n == kvp.Key.cardName), kvp.Value));
			Assert.Equal(9, The.One.deckMgr.LoadDeckAsIntDict("player1_deck" + i + "_numerals").Values.Sum());
		}
		// The library starts as the starter deck, with the numeral library holding 1..9.
		Assert.Equal(starter.OrderBy(n => n), The.One.deckMgr.LoadLibrary().OrderBy(n => n));
		Assert.Equal(Enumerable.Range(1, 9), The.One.deckMgr.libraryNumeralIntDict.Keys.OrderBy(n => n));
	}

	[Fact]
	public void LevelFollowsStoredXPAtAndBetweenThresholds()
	{
		Boot.Fresh();
		XPMgr xpMgr = The.One.xpMgr;
		Assert.Equal(1, xpMgr.levelInfo.level);

		// XP one below level 5's threshold gives level 4, and one more point reaches level 5.
		int five = Csv.GetLevel(5).xp;
		The.One.persistenceMgr.xp = five - 1;
		xpMgr.RefreshLevelInfo();
		Assert.Equal(4, xpMgr.levelInfo.level);
		xpMgr.AddXP(1);
		xpMgr.RefreshLevelInfo();
		Assert.Equal(5, xpMgr.levelInfo.level);
		Assert.Equal(five, xpMgr.GetStoredXP());
		// Counted from the stored XP: at level 5, with XP exactly at its threshold, the result is
		// level 7's threshold minus level 5's.
		Assert.Equal(Csv.GetLevel(7).xp - five, xpMgr.NeededForLevelAfterNext());

		// past the top threshold: level 21, and from level 20 the level after next is the top one
		The.One.persistenceMgr.xp = int.MaxValue / 2;
		xpMgr.RefreshLevelInfo();
		Assert.Equal(21, xpMgr.levelInfo.level);
		The.One.persistenceMgr.xp = Csv.GetLevel(20).xp;
		xpMgr.RefreshLevelInfo();
		Assert.Equal(20, xpMgr.levelInfo.level);
		// At level 20 the level after next is 21, the top one, not 22.
		Assert.Equal(Csv.GetLevel(21).xp - Csv.GetLevel(20).xp, xpMgr.NeededForLevelAfterNext());
		Assert.True(xpMgr.levelInfo.startingHealth > Csv.GetLevel(1).startingHealth);

		// level modifier: full up to the commander's level, 0.1 less a level above, at least 0.5
		Assert.Equal(1f, Csv.GetLevel(1).multiplier[EnemyCommander.SgtSlam]);
		// Under the stated rule, 0.6 at level 5 means four steps of 0.1 above Sgt Slam's level.
		Assert.Equal(0.6f, Csv.GetLevel(5).multiplier[EnemyCommander.SgtSlam]);
		Assert.Equal(0.5f, Csv.GetLevel(20).multiplier[EnemyCommander.SgtSlam]);
		Assert.Equal(1f, Csv.GetLevel(20).multiplier[EnemyCommander.ShadowNerd]);
	}

	[Fact]
	public void RandomDropsHonourOwnerRarityAndExclusions()
	{
		Boot.Fresh();
		// Forty draws each, so a pick outside the owner or rarity would almost surely show up.
		for (int i = 0; i < 40; i++)
		{
			Card card = Csv.GetCard(Csv.GetRandomCardNameForOwnerAndRarity("CPL KRAK", CardRarity.Rare));
			Assert.Equal("CPL KRAK", card.owner);
			Assert.Equal(CardRarity.Rare, card.rarity);
			string number = Csv.GetRandomNumberForOwnerAndRarity("SGT SLAM", CardRarity.Rare, new List<string> { "1" });
			// With "1" excluded, Sgt Slam's rare numeral always comes out as "2"; with both
			// excluded, the next assert gets an empty string.
			Assert.Equal("2", number);
		}
		Assert.Equal(string.Empty, Csv.GetRandomNumberForOwnerAndRarity("SGT SLAM", CardRarity.Rare, new List<string> { "1", "2" }));
		// An unknown owner gives an empty name, not null.
		Assert.Equal(string.Empty, Csv.GetRandomCardNameForOwnerAndRarity("N/A", CardRarity.Rare));

		// Passing true leaves out common cards.
		List<string> nonCommon = Csv.GetAllEligibleCardNames(true);
		Assert.All(nonCommon, n => Assert.NotEqual(CardRarity.Common, Csv.GetCard(n).rarity));
		Assert.DoesNotContain("TRAVEL HATEBIT", Csv.GetAllEligibleCardNames(false));
		// These two cards are never offered by the eligible list.
		Assert.DoesNotContain("SPACE GARBAGE", Csv.GetAllEligibleCardNames(false));
		Assert.Contains("SMC GRUNT", Csv.GetAllEligibleCardNames(false));
		Assert.All(Csv.GetCardNamesByOwner("STARDOG"), n => Assert.Equal("STARDOG", Csv.GetCard(n).owner));
	}

	[Fact]
	public void DecksAndLibraryRoundTripThroughPlayerPrefsAndSurviveARestart()
	{
		// Boot.Fresh returns the data folder so Boot.Again can reboot onto the same records.
		string dir = Boot.Fresh();
		DeckMgr deckMgr = The.One.deckMgr;
		// The list's repeats are stored as counts: four grunts and one commando.
		deckMgr.SaveDeck(new List<string> { "SMC GRUNT", "SMC GRUNT", "COMMANDO", "SMC GRUNT", "SMC GRUNT" }, "player1_deck2", 3);
		deckMgr.SaveDeck(new List<string> { "7", "9", "7" }, "player1_deck2_numerals", 3);
		deckMgr.AddCardToLibrary("OMEGA TANK");
		deckMgr.AddCardToLibrary("OMEGA TANK");
		// SaveLibraryNumerals replaces the numeral library, so the starter 1..9 are gone after the
		// restart and only 3 ×2 and 100 are left.
		deckMgr.SaveLibraryNumerals(new List<string> { "3", "3" });
		deckMgr.AddCardToNumeralLibrary("100");

		Boot.Again(dir);
		deckMgr = The.One.deckMgr;
		Dictionary<Card, int> deck2 = deckMgr.LoadDeckAsCardDict("player1_deck2");
		Assert.Equal(3, deck2.Single(kvp => kvp.Key.cardName == "SMC GRUNT").Value);
		Assert.Equal(1, deck2.Single(kvp => kvp.Key.cardName == "COMMANDO").Value);
		Assert.Equal(new Dictionary<int, int> { { 7, 2 }, { 9, 1 } }, deckMgr.LoadDeckAsIntDict("player1_deck2_numerals"));
		// Deck 1 was never saved and is still the starter deck.
		Assert.Equal(Csv.GetDeck("STARTER DECK").Count, deckMgr.LoadDeckAsCardDict("player1_deck1").Values.Sum());
		Assert.Equal(2, deckMgr.LoadLibraryDict()["OMEGA TANK"]);
		Assert.Equal(2, deckMgr.LoadLibraryCardDict().Single(kvp => kvp.Key.cardName == "OMEGA TANK").Value);
		Assert.Equal(new Dictionary<int, int> { { 3, 2 }, { 100, 1 } }, deckMgr.libraryNumeralIntDict);
		// A deck that was never saved loads as an empty dictionary.
		Assert.Empty(deckMgr.LoadDeckAsIntDict("player1_deck9_numerals"));

		List<string> library = deckMgr.LoadLibrary();
		library.Add("TRAVEL HATEBIT");
		// SaveLibrary updates libraryDict right away, adding the new card and keeping the earlier
		// counts.
		deckMgr.SaveLibrary(library);
		Assert.Equal(1, deckMgr.libraryDict["TRAVEL HATEBIT"]);
		Assert.Equal(2, deckMgr.libraryDict["OMEGA TANK"]);
	}

	[Fact]
	public void PrefsSurviveARestartButPurchasesDoNot()
	{
		string dir = Boot.Fresh();
		PersistenceMgr prefs = The.One.persistenceMgr;
		// A fresh record starts on overview step 1 with 0 XP and every flag off.
		Assert.Equal(1, prefs.deckEditorOverviewStep);
		Assert.Equal(0, prefs.xp);
		Assert.False(prefs.isTurboMode || prefs.credits || prefs.unlockAllEnemies || prefs.tutorialPointsGot);
		prefs.ownedSkus.Add("funclub");
		prefs.isTurboMode = prefs.unlockAllEnemies = prefs.payAnyNumeral = prefs.pacifistCommanders = true;
		prefs.credits = prefs.tutorialPointsGot = true;
		prefs.xp = Csv.GetLevel(3).xp;
		prefs.deckEditorOverviewStep = 8;
		prefs.SavePrefs();
		// Save followed by Load in the same run keeps the owned SKUs.
		prefs.LoadPrefs();
		Assert.Contains("funclub", prefs.ownedSkus);

		Boot.Again(dir);
		prefs = The.One.persistenceMgr;
		Assert.True(prefs.isTurboMode && prefs.unlockAllEnemies && prefs.payAnyNumeral && prefs.pacifistCommanders);
		Assert.True(prefs.credits && prefs.tutorialPointsGot);
		Assert.Equal(8, prefs.deckEditorOverviewStep);
		// XP restored at level 3's threshold gives level 3 after the restart.
		Assert.Equal(3, The.One.xpMgr.levelInfo.level);
		// Owned SKUs do not come back after a restart.
		Assert.Empty(prefs.ownedSkus);
	}

	[Fact]
	public void MedalsFollowTheBattleFlagsAndAreKeptPerCommander()
	{
		string dir = Boot.Fresh();
		MedalMgr medals = The.One.medalMgr;
		// The opposing commander is set before Reset, because medals are filed under that
		// commander.
		The.One.gameMgr.opposingCommander = EnemyCommander.CplKrak;
		medals.Reset();
		medals.isBorderGuard = false;
		medals.isShockAndAwe = true;
		medals.pointsHealedBlueTotal = 15;
		TroopSprite enemy = new GameObject("Troop").AddComponent<TroopSprite>();
		enemy.team = Team.YellowTeam;
		// Twenty-four yellow deployments award nothing; the twenty-fifth awards UNDER SIEGE.
		for (int i = 0; i < 24; i++)
		{
			medals.FinishedDeployingTroopSpriteEventHandler(enemy);
		}
		Assert.Empty(medals.medalsAwardedThisBattle);
		medals.FinishedDeployingTroopSpriteEventHandler(enemy);
		Assert.Equal(new List<string> { "UNDER SIEGE" }, medals.medalsAwardedThisBattle);

		// a saved battle restores the flags and the medal already won
		ES2Writer writer = ES2Writer.Create("medals.txt");
		medals.SaveState(writer);
		writer.Save();
		// Reset clears the flags, so the values checked next come only from RestoreState.
		medals.Reset();
		using (ES2Reader reader = ES2Reader.Create("medals.txt"))
		{
			medals.RestoreState(reader);
		}
		Assert.False(medals.isBorderGuard);
		Assert.Equal(15, medals.pointsHealedBlueTotal);

		// AwardMedals appends the medals its flags earn, in a fixed order, after the one already
		// won; BORDER GUARD is missing because it was turned off.
		medals.AwardMedals();
		Assert.Equal(new List<string> { "UNDER SIEGE", "INDESTRUCTIBLE", "PERFECTIONIST", "EPIC STAR NERD",
			"TRUE CALCULORD", "SHOCK AND AWE", "MEDIC" }, medals.medalsAwardedThisBattle);

		// After Reset, BORDER GUARD is on again; turning off the four medals that were on by
		// default leaves it and COLLECTOR.
		medals.Reset();
		medals.isCollector = true;
		medals.isIndestructible = medals.isPerfectionist = medals.isEpicStarNerd = medals.isTrueCalculord = false;
		medals.AwardMedals();
		Assert.Equal(new List<string> { "BORDER GUARD", "COLLECTOR" }, medals.medalsAwardedThisBattle);

		Boot.Again(dir);
		// Seven medals from the first award plus two from the second make nine for Cpl Krak after
		// the restart; medals from the battle itself are not kept.
		Assert.Equal(9, The.One.medalMgr.medalsWon[EnemyCommander.CplKrak].Count);
		Assert.Contains("COLLECTOR", The.One.medalMgr.medalsWon[EnemyCommander.CplKrak]);
		Assert.Empty(The.One.medalMgr.medalsWon[EnemyCommander.SgtSlam]);
		Assert.Empty(The.One.medalMgr.medalsAwardedThisBattle);
	}
}
