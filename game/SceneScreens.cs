// The start's screens: title, main menu and battle confirm (prefabs loaded on first use), the
// versus doors, the starfield, sound, the battle transition and the object pools.
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// Builds the sound and transition managers, the starfield, the versus screen, the title, and
	/// the menu and confirm prefabs, then the object pools. The pools name prefabs such as
	/// CardShell, CardShellYellow and CardAbility, which BuildBattlePrefab registers.
	/// </summary>
	static partial void BuildScreens()
	{
		the.soundMgr = Fill(Add<SoundMgr>("SoundMgr"));
		the.battleTransitionMgr = Add<BattleTransitionManager>("BattleTransitionMgr");
		the.starfield = new GameObject("Starfield").AddComponent<Starfield>();
		// The starfield is at z 100, the deepest position set in these files; the versus screen at
		// -50 is sent away until it is shown.
		the.starfield.transform.position = new Vector3(0f, 0f, 100f);
		the.vs = Fill(new GameObject("Versus").AddComponent<VersusScreen>());
		the.vs.transform.position = new Vector3(0f, 0f, -50f);
		Away(the.vs.gameObject);
		BuildTitle();
		BuildMainMenuPrefab();
		BuildBattleConfirmPrefab();
		// Pool takes the name without the "Prefabs/" prefix that Register uses. This one creates
		// an object named CardShellPool with room for 20.
		the.combatCardPool = Pool("CardShell", 20);
		the.combatCardYellowPool = Pool("CardShellYellow", 10);
		the.cardAbilityPool = Pool("CardAbility", 6);
		the.troopPool = Pool("Troop", 20);
		the.bombEffectPool = Pool("BombEffect", 40);
		the.cardListItemPool = Pool("CardListItem", 40);
		the.cardListItemMiniPool = Pool("CardListItemMini", 40);
	}

	/// <summary>
	/// A pool keeps its instances inactive: its own object is inactive, so whatever is added to it
	/// stops (its coroutines too) until it is popped out again.
	/// </summary>
	static Pooler Pool(string prefabPath, int poolSize)
	{
		// Pool objects are named after the prefab plus "Pool", such as TroopPool.
		Pooler pool = Add<Pooler>(prefabPath + "Pool");
		pool.prefabPath = prefabPath;
		pool.poolSize = poolSize;
		pool.gameObject.SetActive(false);
		return pool;
	}

	static void BuildTitle()
	{
		Title title = new GameObject("Title").AddComponent<Title>();
		// The number button template lives under an extra "numbers" object, not directly under
		// Title.
		GameObject numbers = new GameObject("numbers");
		numbers.transform.parent = title.transform;
		title.numberButtonTemplate = Child<BTButton>(numbers, "numberButton").gameObject;
		title.numberButtonTemplate.AddComponent<Renderer>();
		// Runs after the template is set. The six objects given sprites below are not assigned in
		// this method.
		Fill(title);
		title.calculordsGO.AddComponent<PackedSprite>();
		title.subtitleGO.AddComponent<PackedSprite>();
		title.cardMastersOuterSpaceGO.AddComponent<PackedSprite>();
		title.tapGO.AddComponent<SpriteText>().Text = "TAP";
		title.marineGO.AddComponent<PackedSprite>();
		title.alienGO.AddComponent<PackedSprite>();
		// The overlay button is at z -30 in front of the title.
		title.overlayButton.transform.localPosition = new Vector3(0f, 0f, -30f);
		the.title = title;
	}

	/// <summary>
	/// A prefab's root, kept away from the screen until the screen is shown.
	/// </summary>
	static GameObject PrefabRoot(string name)
	{
		GameObject root = new GameObject(name);
		Away(root);
		return root;
	}

	static void BuildMainMenuPrefab()
	{
		GameObject root = PrefabRoot("MainMenu");
		MainMenu menu = root.AddComponent<MainMenu>();
		// Enum subtraction gives an int, so the count covers SgtSlam to ShadowNerd inclusive. If
		// ShadowNerd were 5 above SgtSlam, the count would be 6.
		int count = EnemyCommander.ShadowNerd - EnemyCommander.SgtSlam + 1;
		menu.commanderButtons = new UIButton[count];
		for (int i = 0; i < count; i++)
		{
			menu.commanderButtons[i] = Child<UIButton>(root, MainMenu.CommanderForButton(i).ToString());
			// Integer division centres the column. With a count of 6, count / 2 is 3, so button 0
			// is at y 72 and button 5 at y -48, 24 apart.
			menu.commanderButtons[i].transform.localPosition = new Vector3(0f, (count / 2 - i) * 24f, -1f);
		}
		// exitConfirm is made before Fill(menu) and is filled on its own further down.
		menu.exitConfirm = Child<ExitConfirm>(root, "exitConfirm");
		Fill(menu);
		menu.deckEditorButton.Text = "DECK EDITOR";
		// Both side buttons go two rows below the column's half height. With a count of 6 that is
		// y -120, and the level label goes the same distance above, at 120.
		menu.deckEditorButton.transform.localPosition = new Vector3(-100f, -(count / 2 + 2) * 24f, -1f);
		menu.optionsButton.Text = "OPTIONS";
		menu.optionsButton.transform.localPosition = new Vector3(100f, -(count / 2 + 2) * 24f, -1f);
		menu.levelLabel.transform.localPosition = new Vector3(0f, (count / 2 + 2) * 24f, -1f);
		Wire(menu.deckEditorButton, menu, "DeckEditorTapped");
		Wire(menu.optionsButton, menu, "OptionsTapped");

		ExitConfirm exit = Fill(menu.exitConfirm);
		exit.transform.localPosition = new Vector3(0f, 0f, -40f);
		// The question and both buttons are children of the overlay button. Cancel goes left at
		// -60 and okay right at 60, the reverse of BattleConfirm, where FIGHT is on the left.
		Child<SpriteText>(exit.overlayButton.gameObject, "question").Text = "QUIT THE GAME?";
		UIButton cancel = Wire(Child<UIButton>(exit.overlayButton.gameObject, "cancelButton"), exit, "CancelTapped");
		cancel.Text = "CANCEL";
		cancel.transform.localPosition = new Vector3(-60f, -40f, -1f);
		UIButton okay = Wire(Child<UIButton>(exit.overlayButton.gameObject, "okayButton"), exit, "OkayTapped");
		okay.Text = "OKAY";
		okay.transform.localPosition = new Vector3(60f, -40f, -1f);
		Resources.Register("Prefabs/MainMenu", root);
	}

	static void BuildBattleConfirmPrefab()
	{
		GameObject root = PrefabRoot("BattleConfirm");
		BattleConfirm confirm = Fill(root.AddComponent<BattleConfirm>());
		confirm.okButton.Text = "FIGHT";
		confirm.okButton.transform.localPosition = new Vector3(-60f, -40f, -1f);
		confirm.cancelButton.Text = "CANCEL";
		confirm.cancelButton.transform.localPosition = new Vector3(60f, -40f, -1f);
		Wire(confirm.okButton, confirm, "OkTapped");
		Wire(confirm.cancelButton, confirm, "CancelTapped");
		Resources.Register("Prefabs/BattleConfirm", root);
	}
}
