// The deck editor: the "Prefabs/DeckEditor" prefab (the library and deck strips of combat cards,
// the numeral editor, stats, buttons, the load and save popups, the seven-step overview) and the
// prefabs its lists are made of: the card list items ("Prefabs/CardListItem",
// "Prefabs/CardListItemMini") and the numeral list item and numeral card.
using UnityEngine;

public static partial class Scene
{
	/// <summary>Rows of the editor, from the centre of the screen.</summary>
	const float deckEditorLibraryY = 150f, deckEditorDeckY = -30f, deckEditorButtonsY = -270f;

	static partial void BuildDeckEditorPrefab()
	{
		// The mini rows are for squished screens, where cards are shorter (MainCamera.cardHeight).
		BuildCardListItemPrefab("CardListItem", 39f);
		BuildCardListItemPrefab("CardListItemMini", 32f);

		GameObject root = PrefabRoot("DeckEditor");
		DeckEditor editor = root.AddComponent<DeckEditor>();
		editor.deckEditorLayout = Fill(root.AddComponent<DeckEditorLayout>());
		editor.numeralListItemPrefab = BuildNumeralListItemPrefab();
		editor.numeralCardPrefab = BuildNumeralCardPrefab();

		// Strip backgrounds behind the lists, and behind the deck one background for each deck slot.
		editor.deckEditorLayout.LibrarySliderBackground.transform.localPosition = new Vector3(0f, deckEditorLibraryY, 6f);
		editor.deckEditorLayout.DeckSliderBackground.transform.localPosition = new Vector3(0f, deckEditorDeckY, 6f);
		editor.deckBackground1 = EditorDeckBackground(root, "deckBackground1", true);
		editor.deckBackground2 = EditorDeckBackground(root, "deckBackground2", false);
		editor.deckBackground3 = EditorDeckBackground(root, "deckBackground3", false);

		// Each list sits in an anchor that is moved away while the list is rebuilt or while the
		// other pair of lists is shown.
		editor.LibraryStuffAnchor = EditorAnchor(root, "LibraryStuffAnchor", false);
		editor.DeckStuffAnchor = EditorAnchor(root, "DeckStuffAnchor", false);
		editor.NumberLibraryStuffAnchor = EditorAnchor(root, "NumberLibraryStuffAnchor", true);
		editor.NumberDeckStuffAnchor = EditorAnchor(root, "NumberDeckStuffAnchor", true);
		EditorCaption(editor.LibraryStuffAnchor, "LIBRARY", deckEditorLibraryY + 50f);
		EditorCaption(editor.NumberLibraryStuffAnchor, "NUMERAL LIBRARY", deckEditorLibraryY + 50f);
		editor.combatCardLibraryScrollList = EditorList(editor.LibraryStuffAnchor, "combatCardLibraryScrollList", deckEditorLibraryY, 50f);
		editor.combatCardDeckScrollList = EditorList(editor.DeckStuffAnchor, "combatCardDeckScrollList", deckEditorDeckY, 50f);
		editor.numeralLibraryScrollList = EditorList(editor.NumberLibraryStuffAnchor, "numeralLibraryScrollList", deckEditorLibraryY, 44f);
		editor.numeralDeckScrollList = EditorList(editor.NumberDeckStuffAnchor, "numeralDeckScrollList", deckEditorDeckY, 44f);

		editor.libraryLoadingLabel = EditorLabel(root, "libraryLoadingLabel", "LOADING...", 0f, deckEditorLibraryY);
		editor.deckLoadingLabel = EditorLabel(root, "deckLoadingLabel", "LOADING...", 0f, deckEditorDeckY);
		editor.libraryLoadingLabel.gameObject.SetActive(false);
		editor.deckLoadingLabel.gameObject.SetActive(false);

		editor.currentlyLoadedDeckNameShadowLabel = Part<SpriteText>(root, "currentlyLoadedDeckNameShadowLabel", 1f, deckEditorDeckY + 49f);
		editor.currentlyLoadedDeckNameLabel = Part<SpriteText>(root, "currentlyLoadedDeckNameLabel", 0f, deckEditorDeckY + 50f, -2f);
		editor.lockedNumerals = Part<PackedSprite>(root, "lockedNumerals", 0f, deckEditorDeckY - 50f);
		editor.lockedNumerals.gameObject.SetActive(false);

		editor.statsPanelGO = Group(root, "statsPanelGO", 0f, deckEditorDeckY - 90f);
		editor.deckStatsPushCountLabel = EditorStat(editor.statsPanelGO, "deckStatsPushCountLabel", "PUSH", -240f);
		editor.deckStatsOffensiveCountLabel = EditorStat(editor.statsPanelGO, "deckStatsOffensiveCountLabel", "OFFENSIVE", -80f);
		editor.deckStatsTacticCountLabel = EditorStat(editor.statsPanelGO, "deckStatsTacticCountLabel", "TACTIC", 80f);
		editor.deckStatsTotalCountLabel = EditorStat(editor.statsPanelGO, "deckStatsTotalCountLabel", "TOTAL", 240f);

		editor.helpLabel = EditorLabel(root, "helpLabel", "TAP A CARD TO MOVE IT BETWEEN THE LIBRARY AND THE DECK", 0f, 270f);
		editor.numberEditorHelpLabel = EditorLabel(root, "numberEditorHelpLabel", "TAP A NUMERAL TO MOVE IT. A DECK HOLDS 9 NUMERALS", 0f, 270f);
		editor.numberEditorHelpLabel.gameObject.SetActive(false);

		editor.sortButton = EditorButton(root, "sortButton", "SORT", -320f, deckEditorButtonsY);
		editor.sortIndicatorDutyGO = EditorSortIndicator(editor.sortButton, "sortIndicatorDutyGO", "ROLE");
		editor.sortIndicatorTypeGO = EditorSortIndicator(editor.sortButton, "sortIndicatorTypeGO", "TYPE");
		editor.sortIndicatorAlphaGO = EditorSortIndicator(editor.sortButton, "sortIndicatorAlphaGO", "A-Z");
		editor.sortIndicatorCostGO = EditorSortIndicator(editor.sortButton, "sortIndicatorCostGO", "COST");
		editor.numberEditorButton = EditorButton(root, "numberEditorButton", "NUMERALS", -160f, deckEditorButtonsY);
		editor.backToDeckEditorButton = EditorButton(root, "backToDeckEditorButton", "BACK", -160f, deckEditorButtonsY);
		editor.backToDeckEditorButton.gameObject.SetActive(false);
		editor.loadButton = EditorButton(root, "loadButton", "LOAD", 0f, deckEditorButtonsY);
		editor.saveButton = EditorButton(root, "saveButton", "SAVE", 160f, deckEditorButtonsY);
		editor.exitButton = EditorButton(root, "exitButton", "EXIT", 320f, deckEditorButtonsY);

		BuildDeckEditorPopups(editor);
		BuildDeckEditorOverview(editor);
		Resources.Register("Prefabs/DeckEditor", root);
	}

	/// <summary>
	/// The popups share one backdrop button (a tap outside them cancels): save, pick a deck to
	/// load, and confirm the load.
	/// </summary>
	static void BuildDeckEditorPopups(DeckEditor editor)
	{
		editor.popupContainer = Part<UIButton>(editor.gameObject, "popupContainer", 0f, 0f, -40f);
		editor.popupContainer.SetSize(980f, 660f);
		GameObject backdrop = editor.popupContainer.gameObject;

		editor.saveDeckPopupContainer = EditorPopup(backdrop, "saveDeckPopupContainer");
		EditorCaption(editor.saveDeckPopupContainer, "SAVE THIS DECK?", 40f);
		editor.saveDeckCancelButton = EditorButton(editor.saveDeckPopupContainer, "saveDeckCancelButton", "CANCEL", -80f, -40f);
		editor.saveDeckOkButton = EditorButton(editor.saveDeckPopupContainer, "saveDeckOkButton", "OK", 80f, -40f);

		editor.loadDeckPopupContainer = EditorPopup(backdrop, "loadDeckPopupContainer");
		EditorCaption(editor.loadDeckPopupContainer, "LOAD WHICH DECK?", 80f);
		editor.loadDeck1Button = EditorButton(editor.loadDeckPopupContainer, "loadDeck1Button", "DECK 1", -160f, 20f);
		editor.loadDeck2Button = EditorButton(editor.loadDeckPopupContainer, "loadDeck2Button", "DECK 2", 0f, 20f);
		editor.loadDeck3Button = EditorButton(editor.loadDeckPopupContainer, "loadDeck3Button", "DECK 3", 160f, 20f);
		editor.loadDeckCancelButton = EditorButton(editor.loadDeckPopupContainer, "loadDeckCancelButton", "CANCEL", 0f, -60f);

		editor.loadChosenDeckPopupContainer = EditorPopup(backdrop, "loadChosenDeckPopupContainer");
		editor.loadChosenDeckLabel = EditorLabel(editor.loadChosenDeckPopupContainer, "loadChosenDeckLabel", DeckEditor.defaultLoadChosenDeckLabelText, 0f, 40f);
		editor.loadChosenDeckCancelButton = EditorButton(editor.loadChosenDeckPopupContainer, "loadChosenDeckCancelButton", "CANCEL", -80f, -60f);
		editor.loadChosenDeckOkButton = EditorButton(editor.loadChosenDeckPopupContainer, "loadChosenDeckOkButton", "OK", 80f, -60f);

		backdrop.SetActive(false);
	}

	/// <summary>
	/// A screen-wide button in front of everything; a tap steps to the next of the seven sprites
	/// it holds.
	/// </summary>
	static void BuildDeckEditorOverview(DeckEditor editor)
	{
		editor.overviewOverlayButton = Part<UIButton>(editor.gameObject, "overviewOverlayButton", 0f, 0f, -50f);
		editor.overviewOverlayButton.SetSize(980f, 660f);
		editor.overviewSprites = new PackedSprite[7];
		for (int i = 0; i < editor.overviewSprites.Length; i++)
		{
			editor.overviewSprites[i] = Part<PackedSprite>(editor.overviewOverlayButton.gameObject, "overview" + (i + 1), 0f, 0f);
		}
		editor.overviewOverlayButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// A combat card row: the pooled card shell is added on top while the row is in view, and two
	/// blank cards stacked behind stand for the second and third copy.
	/// </summary>
	static void BuildCardListItemPrefab(string name, float cardHeight)
	{
		GameObject root = PrefabRoot(name);
		CombatCardListItem item = root.AddComponent<CombatCardListItem>();
		item.emptyCard2 = EditorBlankCard(root, "emptyCard2", 1, 40f, cardHeight, -8f);
		item.emptyCard3 = EditorBlankCard(root, "emptyCard3", 2, 40f, cardHeight, -8f);
		Resources.Register("Prefabs/" + name, root);
	}

	/// <summary>
	/// A numeral row, the list entry itself, with up to seven blank numerals stacked behind.
	/// </summary>
	static GameObject BuildNumeralListItemPrefab()
	{
		GameObject root = PrefabRoot("NumeralListItem");
		root.AddComponent<UIListItemContainer>();
		NumeralCardListItem item = root.AddComponent<NumeralCardListItem>();
		item.emptyCard2 = EditorBlankCard(root, "emptyCard2", 1, 32f, 40f, -14f);
		item.emptyCard3 = EditorBlankCard(root, "emptyCard3", 2, 32f, 40f, -14f);
		item.emptyCard4 = EditorBlankCard(root, "emptyCard4", 3, 32f, 40f, -14f);
		item.emptyCard5 = EditorBlankCard(root, "emptyCard5", 4, 32f, 40f, -14f);
		item.emptyCard6 = EditorBlankCard(root, "emptyCard6", 5, 32f, 40f, -14f);
		item.emptyCard7 = EditorBlankCard(root, "emptyCard7", 6, 32f, 40f, -14f);
		item.emptyCard8 = EditorBlankCard(root, "emptyCard8", 7, 32f, 40f, -14f);
		Resources.Register("Prefabs/NumeralListItem", root);
		return root;
	}

	/// <summary>
	/// The numeral's button; its text is the numeral.
	/// </summary>
	static GameObject BuildNumeralCardPrefab()
	{
		GameObject root = PrefabRoot("NumeralCard");
		root.AddComponent<FixedSpriteLayer>().subLayer = 1;
		root.AddComponent<UIButton>().SetSize(32f, 40f);
		Resources.Register("Prefabs/NumeralCard", root);
		return root;
	}

	/// <summary>
	/// A blank card standing for one more copy, a little up and to the right of the row's card (at
	/// y in the row), behind it.
	/// </summary>
	static PackedSprite EditorBlankCard(GameObject parent, string name, int copy, float width, float height, float y)
	{
		PackedSprite sprite = Part<PackedSprite>(parent, name, 3f * copy, y + 3f * copy, copy);
		sprite.SetSize(width, height);
		sprite.Hide(true);
		return sprite;
	}

	static GameObject EditorAnchor(GameObject root, string name, bool away)
	{
		GameObject anchor = Child(root, name, typeof(GameObject)).gameObject;
		if (away)
		{
			Util.MoveOffParent(anchor);
		}
		return anchor;
	}

	/// <summary>
	/// A strip across the screen at row y; items sit side by side from its left edge.
	/// </summary>
	static UIScrollList EditorList(GameObject anchor, string name, float y, float itemSize)
	{
		UIScrollList list = Part<UIScrollList>(anchor, name, 0f, y, 0f);
		list.itemSize = itemSize;
		list.itemSpacing = 6f;
		list.viewableArea = new Vector2(Screen.defaultWidth - 40f, itemSize + 20f);
		return list;
	}

	static BTButton EditorDeckBackground(GameObject root, string name, bool active)
	{
		BTButton background = Part<BTButton>(root, name, 0f, deckEditorDeckY, 5f);
		background.gameObject.SetActive(active);
		return background;
	}

	static GameObject EditorPopup(GameObject backdrop, string name)
	{
		GameObject popup = Group(backdrop, name, 0f, 0f);
		popup.SetActive(false);
		return popup;
	}

	static UIButton EditorButton(GameObject parent, string name, string text, float x, float y)
	{
		UIButton button = Part<UIButton>(parent, name, x, y);
		button.Text = text;
		button.SetSize(120f, 40f);
		return button;
	}

	static GameObject EditorSortIndicator(UIButton sortButton, string name, string text)
	{
		SpriteText label = EditorLabel(sortButton.gameObject, name, text, 0f, 30f);
		label.gameObject.SetActive(false);
		return label.gameObject;
	}

	static SpriteText EditorStat(GameObject panel, string name, string caption, float x)
	{
		EditorLabel(panel, caption, caption, x, 12f);
		return EditorLabel(panel, name, "0", x, -12f);
	}

	static void EditorCaption(GameObject parent, string text, float y)
	{
		EditorLabel(parent, text, text, 0f, y);
	}

	static SpriteText EditorLabel(GameObject parent, string name, string text, float x, float y)
	{
		SpriteText label = Part<SpriteText>(parent, name, x, y);
		label.Text = text;
		return label;
	}
}
