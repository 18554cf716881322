/*
 * Tests single components on bare GameObjects without booting the program's scene: card
 * duplication, score rounding and display, sprite depth, pooling, dictionary sorting and list-item
 * stacks. The constructor runs before every test, giving each test its own persistent data folder
 * and an empty EngineLoop.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Parts that run on the engine alone: cards, score, layers, pools, list items.
/// </summary>
public class CoreTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this setup repeats for every test.
	/// </summary>
	public CoreTests()
	{
		Application.persistentDataPath = Boot.NewDataFolder();
		EngineLoop.Clear();
	}

	[Fact]
	public void CardDuplicateCopiesAbilitiesButSharesLanePriorities()
	{
		Card card = new Card();
		card.cardName = "GRUNT";
		card.AddAbility("ARMOR", 2);
		// The copy's abilities are separate: the original keeps ARMOR 2 while the copy stacks it
		// to 4 and adds RESUPPLY.
		Card copy = card.Duplicate();
		copy.StackAbility("ARMOR", 2);
		copy.AddAbility("RESUPPLY");
		copy.lanePriorities.Add(new Dictionary<AI.LanePriority, string>());

		Assert.Equal(2, card.abilityValues["ARMOR"]);
		Assert.Equal(4, copy.abilityValues["ARMOR"]);
		Assert.False(card.HasAbility("RESUPPLY"));
		// An ability added without a value is stored as −1.
		Assert.Equal(-1, copy.abilityValues["RESUPPLY"]);
		// Only the copy added a lane-priority entry, yet the original holds exactly one; the test
		// takes this as both cards sharing one list.
		Assert.Single(card.lanePriorities);
		// Ability indexes follow insertion order; an index past the end returns an empty string.
		Assert.Equal("RESUPPLY", copy.GetAbilityNameAtIndex(1));
		Assert.Equal(string.Empty, copy.GetAbilityNameAtIndex(2));
		copy.RemoveAbility("ARMOR");
		Assert.False(copy.HasAbility("ARMOR"));
	}

	[Fact]
	public void ScoreShowsSixDigitsAndRoundsHalvesToEven()
	{
		GameObject go = new GameObject("Score");
		ScoreManager score = go.AddComponent<ScoreManager>();
		score.scoreSpriteText = new GameObject("a").AddComponent<SpriteText>();
		score.scoreSpriteTextMini = new GameObject("b").AddComponent<SpriteText>();
		score.overkillSprite = new GameObject("c").AddComponent<PackedSprite>();
		score.perfectionistSprite = new GameObject("d").AddComponent<PackedSprite>();
		// Reset comes after the four sprite fields are wired and before any points are added.
		score.Reset();
		score.AddPoints(4319);
		score.AddPoints(2.5f);
		score.AddPoints(0.6f);
		// 4319 + 2.5 + 0.6 = 4322 when 2.5 rounds to even (2) and 0.6 rounds to 1.
		Assert.Equal(4322, score.currentScore);
		// Both score texts are padded with zeros to six digits.
		Assert.Equal("004322", score.scoreSpriteText.Text);
		Assert.Equal("004322", score.scoreSpriteTextMini.Text);
	}

	[Fact]
	public void FixedSpriteLayerSetsDepthFromLayerAndSubLayer()
	{
		FixedSpriteLayer layer = new GameObject("Sprite").AddComponent<FixedSpriteLayer>();
		layer.transform.position = new Vector3(5f, 6f, 0f);
		layer.layer = SpriteLayer.DialogBlack2;
		layer.subLayer = 7;
		layer.UpdateZ();
		// UpdateZ sets z to −(layer × 50 + subLayer) and leaves x and y as they were.
		Assert.Equal(new Vector3(5f, 6f, -((int)SpriteLayer.DialogBlack2 * 50f + 7f)), layer.transform.position);
	}

	[Fact]
	public void PoolerHandsOutItsChildrenThenBuildsNewOnes()
	{
		GameObject prefab = new GameObject("Thing");
		// The prefab is registered under "Prefabs/Thing", while the pool names it only as "Thing".
		Resources.Register("Prefabs/Thing", prefab);
		Pooler pool = new GameObject("Pool").AddComponent<Pooler>();
		pool.prefabPath = "Thing";
		pool.poolSize = 2;
		// Popping an empty pool builds a new clone.
		GameObject first = pool.Pop();
		Assert.Equal("Thing(Clone)", first.name);
		pool.Add(first);
		Assert.Same(pool.transform, first.transform.parent);
		// A pooled object comes back unparented, and the pool is then empty.
		Assert.Same(first, pool.Pop());
		Assert.Null(first.transform.parent);
		Assert.True(pool.IsEmpty());

		pool.allowRegenerate = true;
		// With regeneration on, 0.1 s of engine time refills the pool to poolSize children.
		EngineLoop.Run(0.1f);
		Assert.True(pool.IsFull());
		Assert.Equal(2, pool.transform.childCount);
		pool.Clear();
		Assert.True(pool.IsEmpty());
	}

	[Fact]
	public void SortByKeyReturnsANewDictionaryInKeyOrder()
	{
		Dictionary<int, string> source = new Dictionary<int, string> { { 3, "c" }, { 1, "a" }, { 2, "b" } };
		// The sorted result is a new dictionary; the source keeps its insertion order 3, 1, 2.
		Dictionary<int, string> sorted = source.SortByKey();
		Assert.Equal(new[] { 1, 2, 3 }, sorted.Keys.ToArray());
		Assert.Equal(new[] { 3, 1, 2 }, source.Keys.ToArray());
	}

	[Fact]
	public void ListItemsShowOneStackedCardPerExtraCopy()
	{
		NumeralCardListItem numeral = Scene.Fill(new GameObject("Numeral").AddComponent<NumeralCardListItem>());
		// Quantity n shows the stacked cards 2..n and hides the rest, so 3 shows cards 2 and 3 but
		// not 4.
		numeral.HowMany(3);
		Assert.Equal(3, numeral.qty);
		Assert.False(numeral.emptyCard2.IsHidden());
		Assert.False(numeral.emptyCard3.IsHidden());
		Assert.True(numeral.emptyCard4.IsHidden());
		// A quantity of 0 hides every stacked card.
		numeral.HowMany(0);
		Assert.True(numeral.emptyCard2.IsHidden());

		CombatCardListItem card = Scene.Fill(new GameObject("Card").AddComponent<CombatCardListItem>());
		card.HowMany(2);
		Assert.False(card.emptyCard2.IsHidden());
		Assert.True(card.emptyCard3.IsHidden());
	}
}
