// The debrief (the result of a battle: the defeat, or the victory with its drops, points, medals,
// XP and level-ups), its number card prefab, and the store that its fun club teaser opens.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	/// <summary>Every medal MedalMgr can award in one battle, so every one gets a place.</summary>
	const int _debriefMedalCount = 11;

	static partial void BuildDebrief()
	{
		BuildDebriefPrefab();
		the.store = BuildStore();
	}

	/// <summary>
	/// The debrief, laid out for the default screen as InitLayout would: the enemy's portrait and
	/// line at the top, then either the defeat (red haze, tap anywhere) or the victory (loot on
	/// the left, the scoreboard on the right, the buttons at the bottom).
	/// </summary>
	static void BuildDebriefPrefab()
	{
		GameObject root = PrefabRoot("Debrief");
		root.transform.position = new Vector3(root.transform.position.x, root.transform.position.y, -20f);
		Debrief debrief = root.AddComponent<Debrief>();

		// One portrait of each kind for every commander index (the arrays are indexed by the
		// commander's value).
		debrief.enemyGO = Group(root, "enemyGO", 0f, 320f);
		int commanderCount = Enum.GetValues(typeof(EnemyCommander)).Length;
		debrief.defeatedPortraits = new PackedSprite[commanderCount];
		debrief.victoriousPortraits = new PackedSprite[commanderCount];
		for (int i = 0; i < commanderCount; i++)
		{
			debrief.defeatedPortraits[i] = Part<PackedSprite>(debrief.enemyGO, "defeated " + (EnemyCommander)i, 0f, -70f);
			debrief.victoriousPortraits[i] = Part<PackedSprite>(debrief.enemyGO, "victorious " + (EnemyCommander)i, 0f, -70f);
		}
		debrief.avatarSpeechText = Part<SpriteText>(debrief.enemyGO, "avatarSpeechText", 0f, -130f);

		// Defeat: the haze is sized to the screen by Defeat; a tap anywhere leaves.
		debrief.defeatGO = Group(root, "defeatGO", 0f, 0f);
		debrief.redHazeButton = Part<UIButton>(debrief.defeatGO, "redHazeButton", 0f, 0f, 2f);
		debrief.redHazeButton.Text = "DEFEAT";
		debrief.tapAnywhereButton = Part<UIButton>(debrief.defeatGO, "tapAnywhereButton", 0f, 0f, -2f);
		debrief.tapAnywhereButton.SetSize(960f, 640f);
		debrief.tapAnywhereLabelGO = Group(debrief.defeatGO, "tapAnywhereLabelGO", 0f, -320f);
		debrief.tapAnywhereLabelGO.AddComponent<SpriteText>().Text = "TAP ANYWHERE TO CONTINUE";

		// Victory.
		GameObject victory = debrief.victoryGO = Group(root, "victoryGO", 0f, 0f);
		debrief.blueBackground = Part<BTButton>(victory, "blueBackground", 0f, 0f, 4f);
		debrief.blueBackground.SetSize(960f, 640f);
		debrief.scoreboardBackground = Part<BTButton>(victory, "scoreboardBackground", 240f, 0f, 3f);
		debrief.scoreboardBackground.SetSize(440f, 560f);
		debrief.victoryBanner = Part<PackedSprite>(victory, "victoryBanner", -240f, 250f);

		// The loot: DropCard's slots are local to lootGO; the third is the fun club slot, where
		// the club teaser and its join button show.
		debrief.lootGO = Group(victory, "lootGO", -160f, 40f);
		debrief.clubButton = Group(debrief.lootGO, "clubButton", 41f, -1f);
		debrief.FunClubJoinButton = Part<UIButton>(debrief.clubButton, "FunClubJoinButton", 0f, 0f);
		debrief.FunClubJoinButton.Text = "JOIN THE FUN CLUB";
		debrief.FunClubJoinButton.SetSize(80f, 79f);
		debrief.extraLootLabel = Part<SpriteText>(debrief.lootGO, "extraLootLabel", -70f, -30f);
		debrief.extraLootLabel.Text = "BONUS CARD";

		// The scoreboard: points, medals (the mini texts are for a squished screen), the XP sum.
		debrief.combatPointsText = Part<SpriteText>(victory, "combatPointsText", 240f, 230f);
		debrief.combatPointsTextMini = Part<SpriteText>(victory, "combatPointsTextMini", 240f, 230f);
		debrief.victoryPointsText = Part<SpriteText>(victory, "victoryPointsText", 240f, 205f);
		debrief.victoryPointsTextMini = Part<SpriteText>(victory, "victoryPointsTextMini", 240f, 205f);
		debrief.combatPointsTextMini.gameObject.SetActive(false);
		debrief.victoryPointsTextMini.gameObject.SetActive(false);
		debrief.medalSprites = new List<PackedSprite>();
		debrief.medalTexts = new List<SpriteText>();
		debrief.medalTextsMini = new List<SpriteText>();
		// Nothing shows a new medal apart from the medals awarded, so there are none of these.
		debrief.newMedalSprites = new List<PackedSprite>();
		for (int i = 0; i < _debriefMedalCount; i++)
		{
			float x = 90f + i % 4 * 100f;
			float y = 160f - i / 4 * 55f;
			debrief.medalSprites.Add(Part<PackedSprite>(victory, "medalSprite" + (i + 1), x, y));
			debrief.medalTexts.Add(Part<SpriteText>(victory, "medalText" + (i + 1), x, y - 22f));
			debrief.medalTextsMini.Add(Part<SpriteText>(victory, "medalTextMini" + (i + 1), x, y - 22f));
		}
		debrief.finalScoreLeftText = Part<SpriteText>(victory, "finalScoreLeftText", 150f, -110f);
		debrief.finalScoreRightText = Part<SpriteText>(victory, "finalScoreRightText", 390f, -110f);

		debrief.levelUpGO = Group(victory, "levelUpGO", -240f, -200f);
		debrief.levelUpGO.AddComponent<SpriteText>().Text = "LEVEL UP!";
		debrief.levelUpNewLevelText = Part<SpriteText>(debrief.levelUpGO, "levelUpNewLevelText", 0f, -25f);
		debrief.levelUpLootText = Part<SpriteText>(debrief.levelUpGO, "levelUpLootText", 0f, -50f);

		// The way out once the results are in (Awake wires the main menu, club and tap anywhere
		// buttons): the deck editor button shows with the main menu button.
		debrief.MainMenuButton = Part<UIButton>(victory, "MainMenuButton", 330f, -275f);
		debrief.MainMenuButton.Text = "MAIN MENU";
		UIButton deckEditorButton = Wire(Part<UIButton>(debrief.MainMenuButton.gameObject, "deckEditorButton", -180f, 0f), debrief, "DeckEditorTapped");
		deckEditorButton.Text = "DECK EDITOR";

		debrief.numberCardPrefab = BuildNumberCardPrefab();
		Resources.Register("Prefabs/Debrief", root);
	}

	/// <summary>
	/// A numeral dropped in the debrief: a button showing the number. DropCard instantiates it;
	/// Reset finds the copies by "Numeral" in their names.
	/// </summary>
	static GameObject BuildNumberCardPrefab()
	{
		GameObject root = PrefabRoot("NumeralCard");
		root.AddComponent<UIButton>().SetSize(40f, 39f);
		Resources.Register("Prefabs/DebriefNumeralCard", root);
		return root;
	}

	/// <summary>
	/// The store stand-in: a buy button for the fun club that is always refused, a way back.
	/// </summary>
	static Store BuildStore()
	{
		GameObject root = new GameObject("Store");
		root.transform.position = new Vector3(0f, 0f, -30f);
		Away(root);
		Store store = Fill(root.AddComponent<Store>());
		store.answerText.transform.localPosition = new Vector3(0f, 40f, -1f);
		Wire(store.buyButton, store, "BuyTapped").Text = "JOIN THE FUN CLUB";
		store.buyButton.transform.localPosition = new Vector3(-80f, -40f, -1f);
		Wire(store.closeButton, store, "CloseTapped").Text = "CLOSE";
		store.closeButton.transform.localPosition = new Vector3(80f, -40f, -1f);
		return store;
	}

	/// <summary>
	/// An empty child object at (x, y) on its parent, z in front of it (the options and the deck
	/// editor build with it too).
	/// </summary>
	static GameObject Group(GameObject parent, string name, float x, float y, float z = -1f)
	{
		GameObject go = Child(parent, name, typeof(GameObject)).gameObject;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// A child object carrying one component at (x, y) on its parent, z in front of it.
	/// </summary>
	static T Part<T>(GameObject parent, string name, float x, float y, float z = -1f) where T : Component
	{
		T part = Child<T>(parent, name);
		part.transform.localPosition = new Vector3(x, y, z);
		return part;
	}
}
