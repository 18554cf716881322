/*
 * Drives the deck editor through scripted scene commands (tap, tap2, slide, key, wait) run by
 * Boot, then reads the editor's lists, labels and stored decks back to check them. Begin puts a
 * player on the main menu with the overview step preset, lets setup rewrite the stored data, and
 * waits; Open then taps the menu button that builds the editor. The row helpers turn UIScrollList
 * items into card rows or numeral button texts, so assertions compare names, quantities and order.
 * TapCard and TapNumeral tap a row's real on-screen button, so the row must exist and be scrolled
 * into view at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The deck editor through the scene: opened from the main menu, cards and numerals moved between
/// library and deck, sorting, saving, loading, Escape and exit; then its rules.
/// </summary>
public class DeckEditorTests
{
	/// <summary>
	/// Read through The.One on every use rather than cached, because exit destroys the editor
	/// (FindPath then returns null) and Open builds a new one.
	/// </summary>
	static DeckEditor Editor
	{
		get { return The.One.deckEditor; }
	}

	/// <summary>
	/// Card rows of the current deck; the three below are the card library and the numeral deck and
	/// library that the number editor shows.
	/// </summary>
	static UIScrollList Deck { get { return Editor.combatCardDeckScrollList; } }
	static UIScrollList Library { get { return Editor.combatCardLibraryScrollList; } }
	static UIScrollList NumeralDeck { get { return Editor.numeralDeckScrollList; } }
	static UIScrollList NumeralLibrary { get { return Editor.numeralLibraryScrollList; } }

	/// <summary>
	/// A player past the tutorial on the main menu; setup runs once the scene is up (the stored
	/// decks exist). Without the overview the editor opens straight on deck 1.
	/// </summary>
	static string Begin(bool overview = false, Action setup = null)
	{
		// Step 8 marks the overview as finished, so the editor opens on the deck; step 1 starts it
		// at the first of its seven screens.
		string dir = Boot.ToMainMenu(prefs: () => PlayerPrefs.SetInt("player1_deck_editor_overview_step", overview ? 1 : 8));
		setup?.Invoke();
		Boot.Run("wait 2");
		// The returned directory is what Boot.Again takes to restart on the same saved data.
		return dir;
	}

	static void Open()
	{
		Boot.Run("tap MainMenu/deckEditorButton");
		Boot.Run("wait 1");
	}

	static List<string> Names(UIScrollList list)
	{
		// Reads each row's cardName in list order, so an equality check covers both the cards
		// present and the current sort.
		return Enumerable.Range(0, list.Count).Select(i => Row(list, i).cardName).ToList();
	}

	static CombatCardListItem Row(UIScrollList list, int i)
	{
		// Each item is a UIListItemContainer whose CombatCardListItem sits on a child object.
		return ((UIListItemContainer)list.GetItem(i)).GetComponentInChildren<CombatCardListItem>();
	}

	static CombatCardListItem Row(UIScrollList list, string cardName)
	{
		// Yields null when no row has the name; tests use that to see a card leave a list, and the
		// battle test uses it to end its removal loop.
		return Enumerable.Range(0, list.Count).Select(i => Row(list, i)).FirstOrDefault(row => row.cardName == cardName);
	}

	static void TapCard(UIScrollList list, string cardName)
	{
		// The tap goes to the button of the CombatCard inside the row; a row scrolled out of view
		// has no CombatCard yet, so it must be slid on screen first. The half-second wait lets the
		// move complete: the double-tap test shows the counts change only after it.
		Boot.Run("tap " + EngineLoop.PathOf(Row(list, cardName).containerGO.GetComponentInChildren<CombatCard>().button.gameObject));
		Boot.Run("wait 0.5");
	}

	static List<string> Numerals(UIScrollList list)
	{
		// Numerals are known only by their button text, so they compare as strings and "12" is one
		// entry, not two.
		return Enumerable.Range(0, list.Count).Select(i => ((UIListItemContainer)list.GetItem(i)).GetComponentInChildren<UIButton>().Text).ToList();
	}

	static void TapNumeral(UIScrollList list, string numeral)
	{
		int i = Numerals(list).IndexOf(numeral);
		// No wait follows, unlike TapCard: the tests check numeral lists straight after the tap.
		Boot.Run("tap " + EngineLoop.PathOf(((UIListItemContainer)list.GetItem(i)).GetComponentInChildren<UIButton>().gameObject));
	}

	static string[] Stats()
	{
		// Push, offensive, tactic and total counts in that order; the starting deck gives 2 + 9 +
		// 4 = 15.
		return new[] { Editor.deckStatsPushCountLabel.Text, Editor.deckStatsOffensiveCountLabel.Text, Editor.deckStatsTacticCountLabel.Text, Editor.deckStatsTotalCountLabel.Text };
	}

	static bool Shows(Component c)
	{
		return EngineLoop.IsOnScreen(c.gameObject);
	}

	/// <summary>
	/// The seven rows of the starting deck in the default duty order, which the type order also
	/// produces.
	/// </summary>
	static readonly string[] roleOrder = { "COMMANDO", "COSMO CAT", "SECTION EIGHTER", "SMC GRUNT", "COSMIUM PILLBUG", "GUNG HO!", "MAN UP!" };

	[Fact]
	public void FirstVisitStepsThroughTheOverviewThenLoadsDeckOneAndExitReturnsToTheMainMenu()
	{
		Begin(overview: true);
		Open();
		// Each of the seven overview steps shows only its own sprite and keeps the deck list
		// empty; one tap on the overlay advances one step.
		for (int step = 1; step <= 7; step++)
		{
			Assert.Equal(new[] { "overview" + step }, Editor.overviewSprites.Where(Shows).Select(s => s.name));
			Assert.Equal(0, Deck.Count);
			Boot.Run("tap DeckEditor/overviewOverlayButton");
		}
		// After the seventh tap the overview closes and deck 1 loads: seven rows holding 15 cards,
		// three of them SMC GRUNT, with an empty library.
		Boot.Run("wait 1");

		Assert.False(Shows(Editor.overviewOverlayButton));
		Assert.Equal(roleOrder, Names(Deck));
		Assert.Equal(3, Row(Deck, "SMC GRUNT").qty);
		Assert.Equal(1, Row(Deck, "COSMO CAT").qty);
		Assert.Empty(Names(Library));
		Assert.Equal(new[] { "2", "9", "4", "15" }, Stats());
		Assert.Equal("DECK 1", Editor.currentlyLoadedDeckNameLabel.Text);
		Assert.True(Shows(Editor.sortIndicatorDutyGO.transform));
		Assert.True(Shows(Row(Deck, "MAN UP!").containerGO.GetComponentInChildren<CombatCard>()));
		// In the default state only the card lists show; the numeral deck stays hidden until the
		// number editor opens.
		Assert.False(Shows(NumeralDeck));

		// Exit goes back to the main menu; the step is kept: the next visit opens on the deck at once.
		Assert.True(The.One.starfield.isFlying);
		// The starfield flies while the editor is open and stops once exit returns to the menu.
		Boot.Run("tap DeckEditor/exitButton");
		Assert.Null(EngineLoop.FindPath("DeckEditor"));
		Assert.False(The.One.starfield.isFlying);
		Assert.True(EngineLoop.IsOnScreen(EngineLoop.FindPath("MainMenu/deckEditorButton")));
		// The finished overview step was stored, so the second visit loads the seven rows at once.
		Open();
		Assert.False(Shows(Editor.overviewOverlayButton));
		Assert.Equal(7, Deck.Count);
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void TappedCardsMoveBetweenDeckAndLibrary()
	{
		Begin();
		Open();
		// One tap moves one copy: SMC GRUNT goes from 3 to 2 in the deck and gets a library row of
		// 1, and offensive drops 9 to 8 with total 15 to 14, so SMC GRUNT counts as offensive.
		TapCard(Deck, "SMC GRUNT");
		Assert.Equal(2, Row(Deck, "SMC GRUNT").qty);
		Assert.Equal(new[] { "SMC GRUNT" }, Names(Library));
		Assert.Equal(1, Row(Library, "SMC GRUNT").qty);
		Assert.Equal(new[] { "2", "8", "4", "14" }, Stats());

		// Moving the only library copy back deletes the library row and restores the deck row to
		// 3.
		TapCard(Library, "SMC GRUNT");
		Assert.Empty(Names(Library));
		Assert.Equal(3, Row(Deck, "SMC GRUNT").qty);
		Assert.Equal(new[] { "2", "9", "4", "15" }, Stats());
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void DoubleTapOnALastCopyShowsItsDetailAndMovesNothing()
	{
		Begin();
		Open();
		// COSMO CAT has a single copy, so a move would empty its row; the double tap must leave it
		// in place.
		string cat = "DeckEditor/DeckStuffAnchor/combatCardDeckScrollList/mover/COSMO CAT container/CardShell(Clone)/Button";
		// A double tap opens the expanded card in the CardDetail state and moves no copy: the
		// total stays 15.
		Boot.Run("tap2 " + cat);
		Boot.Run("wait 1");
		Assert.True(Shows(The.One.expandedCard));
		Assert.Equal(DeckEditor.State.CardDetail, Editor.state);
		Assert.Equal("15", Stats()[3]);

		Boot.Run("key Escape");
		// A single tap moves the card only after a delay: right after the tap the total is still
		// 15, half a second later it is 14 and the card is in the library.
		Boot.Run("tap " + cat);
		Assert.Equal("15", Stats()[3]);
		Boot.Run("wait 0.5");
		Assert.Equal("14", Stats()[3]);
		Assert.Equal(new[] { "COSMO CAT" }, Names(Library));
	}

	[Fact]
	public void SlidingAFullLibraryBringsItsLastCardsOnScreenToTap()
	{
		// Filling the library before the editor opens makes the list long enough that its last row
		// starts out of view, without a CombatCard.
		Begin(setup: () => The.One.optionsMenu.FillLibraryOkTapped());
		Open();
		string last = Names(Library).Last();
		Assert.Null(Row(Library, last).containerGO.GetComponentInChildren<CombatCard>());
		// Slides the library list to its end so the last row gets its card and can take the tap;
		// the deck then counts 15 + 1 = 16.
		Boot.Run("slide DeckEditor/LibraryStuffAnchor/combatCardLibraryScrollList 1");
		TapCard(Library, last);
		Assert.NotNull(Row(Deck, last));
		Assert.Equal("16", Stats()[3]);

		Boot.Run("tap DeckEditor/numberEditorButton");
		// The deck first gives up "1" so it has room for another numeral; "25" cannot be tapped
		// until the numeral library is slid to its end.
		TapNumeral(NumeralDeck, "1");
		TapNumeral(NumeralLibrary, "25");
		Assert.DoesNotContain("25", Numerals(NumeralDeck));
		Boot.Run("slide DeckEditor/NumberLibraryStuffAnchor/numeralLibraryScrollList 1");
		TapNumeral(NumeralLibrary, "25");
		Assert.Contains("25", Numerals(NumeralDeck));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void SortCyclesThroughFourOrders()
	{
		Begin();
		Open();
		// Each tap on the sort button advances one order: type, alphabet, cost, then back to duty,
		// so four taps close the cycle.
		var steps = new[] {
			(Editor.sortIndicatorTypeGO, roleOrder),
			(Editor.sortIndicatorAlphaGO, new[] { "COMMANDO", "COSMIUM PILLBUG", "COSMO CAT", "GUNG HO!", "MAN UP!", "SECTION EIGHTER", "SMC GRUNT" }),
			(Editor.sortIndicatorCostGO, new[] { "GUNG HO!", "MAN UP!", "SMC GRUNT", "COSMO CAT", "COMMANDO", "COSMIUM PILLBUG", "SECTION EIGHTER" }),
			(Editor.sortIndicatorDutyGO, roleOrder),
		};
		foreach (var (indicator, order) in steps)
		{
			Boot.Run("tap DeckEditor/sortButton");
			Boot.Run("wait 0.2");
			// Only the indicator of the current order is active under the sort button, so exactly
			// one SpriteText name is found.
			Assert.Equal(new[] { indicator.name }, Editor.sortButton.GetComponentsInChildren<SpriteText>().Select(s => s.name));
			Assert.Equal(order, Names(Deck));
		}
		// Sorting only reorders rows; the counts stay those of the starting deck.
		Assert.Equal(new[] { "2", "9", "4", "15" }, Stats());
	}

	[Fact]
	public void NumeralEditorMovesNumeralsBothWays()
	{
		Begin();
		Open();
		Boot.Run("tap DeckEditor/numberEditorButton");
		Assert.Equal(DeckEditor.State.NumberEditor, Editor.state);
		Assert.True(Shows(NumeralDeck));
		Assert.False(Shows(Deck));
		Assert.False(Shows(Editor.sortButton));
		// The number editor replaces the card lists and sort button; the starting numeral deck is
		// 1 to 9.
		Assert.Equal("123456789".Select(c => c.ToString()), Numerals(NumeralDeck));

		TapNumeral(NumeralDeck, "3");
		Assert.Equal(new[] { "3" }, Numerals(NumeralLibrary));
		Assert.Equal("12456789".Select(c => c.ToString()), Numerals(NumeralDeck));

		TapNumeral(NumeralLibrary, "3");
		Assert.Empty(Numerals(NumeralLibrary));
		// The numeral taken back is not checked for position, so the deck is compared after
		// sorting.
		Assert.Equal("123456789".Select(c => c.ToString()), Numerals(NumeralDeck).OrderBy(n => n));

		Boot.Run("tap DeckEditor/backToDeckEditorButton");
		Assert.Equal(DeckEditor.State.Default, Editor.state);
		Assert.True(Shows(Deck));
		Assert.False(Shows(NumeralDeck));
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void SavedDeckWritesEveryCopyAndLoadsAfterARestart()
	{
		// The extra "5" lets the deck swap its 9 for a second 5 before saving.
		string dir = Begin(setup: () => The.One.deckMgr.AddCardToNumeralLibrary("5"));
		Open();
		TapCard(Deck, "COSMO CAT");
		Boot.Run("tap DeckEditor/numberEditorButton");
		TapNumeral(NumeralDeck, "9");
		TapNumeral(NumeralLibrary, "5");
		Boot.Run("tap DeckEditor/backToDeckEditorButton");
		Boot.Run("tap DeckEditor/saveButton");
		// Save opens a popup state; its OK button closes the popup and writes the deck, the
		// numerals and the edited flag.
		Assert.Equal(DeckEditor.State.Popup, Editor.state);
		Assert.True(Shows(Editor.saveDeckOkButton));
		Boot.Run("tap DeckEditor/popupContainer/saveDeckPopupContainer/saveDeckOkButton");
		Assert.False(Editor.popupContainer.gameObject.activeSelf);
		// The stored deck is keyed by card objects, mapped here to names: 15 cards minus COSMO CAT
		// leaves 14, with all three SMC GRUNT.
		Dictionary<string, int> deck = The.One.deckMgr.LoadDeckAsCardDict("player1_deck1").ToDictionary(kvp => kvp.Key.cardName, kvp => kvp.Value);
		Assert.Equal(3, deck["SMC GRUNT"]);
		Assert.Equal(14, deck.Values.Sum());
		Dictionary<int, int> numerals = The.One.deckMgr.LoadDeckAsIntDict("player1_deck1_numerals");
		Assert.Equal(2, numerals[5]);
		Assert.False(numerals.ContainsKey(9));
		Assert.Equal(1, PlayerPrefs.GetInt("player1_deck1_edited", 0));

		// Restarts on the same directory and passes the title screen; the saved deck must come
		// back with COSMO CAT and the 9 left in the libraries.
		Boot.Again(dir);
		Boot.Run("wait 1");
		Boot.Run("tap Title/overlayButton");
		Boot.Run("wait 2");
		Open();
		Assert.Equal(roleOrder.Where(n => n != "COSMO CAT"), Names(Deck));
		Assert.Equal(new[] { "COSMO CAT" }, Names(Library));
		// The numeral library list is filled even while the number editor is closed.
		Assert.Equal(new[] { "9" }, Numerals(NumeralLibrary));
		Assert.Equal(new[] { "2", "8", "4", "14" }, Stats());
	}

	[Fact]
	public void LoadAsksToConfirmAndCancelGoesBackToTheChoice()
	{
		// Deck 2 holds two SMC GRUNT and one GUNG HO!; stats of 0, 2, 1 and 3 then show GUNG HO!
		// counts as a tactic card.
		Begin(setup: () => The.One.deckMgr.SaveDeck(new List<string> { "SMC GRUNT", "GUNG HO!", "SMC GRUNT" }, "player1_deck2", 3));
		Open();
		Boot.Run("tap DeckEditor/loadButton");
		Boot.Run("tap DeckEditor/popupContainer/loadDeckPopupContainer/loadDeck2Button");
		Assert.Equal(DeckEditor.State.PopupLoadConfirm, Editor.state);
		Assert.StartsWith("Load Deck 2?", Editor.loadChosenDeckLabel.Text);

		// Cancel returns to the deck choice, puts the default text back on the confirm label and
		// leaves the seven rows of deck 1 loaded.
		Boot.Run("tap DeckEditor/popupContainer/loadChosenDeckPopupContainer/loadChosenDeckCancelButton");
		Assert.True(Shows(Editor.loadDeck2Button));
		Assert.False(Shows(Editor.loadChosenDeckOkButton));
		Assert.Equal(DeckEditor.defaultLoadChosenDeckLabelText, Editor.loadChosenDeckLabel.Text);
		Assert.Equal(7, Deck.Count);

		Boot.Run("tap DeckEditor/popupContainer/loadDeckPopupContainer/loadDeck2Button");
		Boot.Run("tap DeckEditor/popupContainer/loadChosenDeckPopupContainer/loadChosenDeckOkButton");
		Boot.Run("wait 0.2");
		Assert.False(Editor.popupContainer.gameObject.activeSelf);
		Assert.Equal(new[] { "SMC GRUNT", "GUNG HO!" }, Names(Deck));
		Assert.Equal(new[] { "0", "2", "1", "3" }, Stats());
		Assert.Equal("DECK 2", Editor.currentlyLoadedDeckNameLabel.Text);
		Assert.True(Shows(Editor.deckBackground2));
		Assert.False(Editor.deckBackground1.gameObject.activeSelf);
		// The player owns three SMC GRUNT and deck 2 uses two, so the library lists the third.
		Assert.Equal(1, Row(Library, "SMC GRUNT").qty);
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void EscapeBacksOutOfEachState()
	{
		Begin(overview: true);
		Open();
		// While the overview shows, Escape leaves the editor altogether rather than stepping the
		// overview.
		Boot.Run("key Escape");
		Assert.Null(EngineLoop.FindPath("DeckEditor"));
		Assert.True(EngineLoop.IsOnScreen(EngineLoop.FindPath("MainMenu/deckEditorButton")));

		// Marks the overview finished so the reopened editor goes straight to the deck.
		PlayerPrefs.SetInt("player1_deck_editor_overview_step", 8);
		Open();
		Boot.Run("tap DeckEditor/saveButton");
		Boot.Run("key Escape");
		Assert.False(Editor.popupContainer.gameObject.activeSelf);

		Boot.Run("tap DeckEditor/loadButton");
		Boot.Run("tap DeckEditor/popupContainer/loadDeckPopupContainer/loadDeck3Button");
		// Escape on the load confirm steps back one level to the deck choice, still in the Popup
		// state; only cancel then closes the popup.
		Boot.Run("key Escape");
		Assert.True(Shows(Editor.loadDeck3Button));
		Assert.Equal(DeckEditor.State.Popup, Editor.state);
		Boot.Run("tap DeckEditor/popupContainer/loadDeckPopupContainer/loadDeckCancelButton");
		Assert.False(Editor.popupContainer.gameObject.activeSelf);

		Boot.Run("tap DeckEditor/numberEditorButton");
		Boot.Run("key Escape");
		Assert.True(Shows(Editor.sortButton));
		Assert.False(Shows(NumeralDeck));

		// A double tap on a card shows its detail.
		Boot.Run("tap2 " + EngineLoop.PathOf(Row(Deck, "COMMANDO").containerGO.GetComponentInChildren<CombatCard>().button.gameObject));
		Assert.True(Shows(The.One.expandedCard));
		Assert.Equal(DeckEditor.State.CardDetail, Editor.state);
		Boot.Run("key Escape");
		Assert.False(Shows(The.One.expandedCard));
		Assert.Equal(DeckEditor.State.Default, Editor.state);
		Assert.True(Shows(Editor.exitButton));

		// Escape in the default state exits to the main menu, and that one press does not also
		// open the main menu's exit confirm.
		Boot.Run("key Escape");
		Assert.Null(EngineLoop.FindPath("DeckEditor"));
		Assert.True(EngineLoop.IsOnScreen(EngineLoop.FindPath("MainMenu/deckEditorButton")));
		Assert.False(The.One.mainMenu.exitConfirm.overlayButton.gameObject.activeSelf);
		Assert.Equal(0, EngineLoop.errorCount);
	}

	[Fact]
	public void BattleStartedAfterwardsUsesTheSavedDeck()
	{
		Begin(setup: () => PlayerPrefs.SetInt("player1_unlock_all_enemies", 1));
		Open();
		foreach (string name in roleOrder.Where(n => n != "SMC GRUNT"))
		{
			// TapCard moves a single copy, so each name is tapped until its row is gone, leaving a
			// deck of three SMC GRUNT only.
			while (Row(Deck, name) != null)
			{
				TapCard(Deck, name);
			}
		}
		Boot.Run("tap DeckEditor/saveButton");
		Boot.Run("tap DeckEditor/popupContainer/saveDeckPopupContainer/saveDeckOkButton");
		Boot.Run("tap DeckEditor/exitButton");
		Boot.Run("tap MainMenu/Fancybot");
		Boot.Run("tap BattleConfirm/okButton");
		Boot.RunUntil(() => The.One.battleMgrExists && Boot.CardsInHand().Count >= 3, 60f);
		// A first hand of three SMC GRUNT can only come from the saved deck, since the starting
		// deck holds other cards.
		Assert.Equal(new[] { "SMC GRUNT", "SMC GRUNT", "SMC GRUNT" }, Boot.CardsInHand().Select(c => c.card.cardName));
	}

	[Fact]
	public void MovingTheLastCopyRemovesTheRowAndPoolsItsParts()
	{
		Begin();
		Open();
		// References are taken before the tap because the row leaves the list once its last copy
		// moves.
		CombatCardListItem row = Row(Deck, "COSMO CAT");
		GameObject container = row.containerGO;
		CombatCard card = container.GetComponentInChildren<CombatCard>();
		TapCard(Deck, "COSMO CAT");

		Assert.Null(Row(Deck, "COSMO CAT"));
		Assert.Equal(6, Deck.Count);
		// Unity's equality reports a destroyed object as null even while a reference to it is
		// still held.
		Assert.True(container == null);
		// The row and its card left the container before it was destroyed: both are pooled again.
		Assert.True(row != null && card != null);
		Assert.Equal(1, Row(Library, "COSMO CAT").qty);
	}

	[Fact]
	public void DeckTakesNoTenthNumeral()
	{
		Begin(setup: () => The.One.deckMgr.AddCardToNumeralLibrary("5"));
		Open();
		Boot.Run("tap DeckEditor/numberEditorButton");
		// The deck already holds nine numerals, so this tap moves nothing and the 5 stays in the
		// library.
		TapNumeral(NumeralLibrary, "5");
		Assert.Equal(9, NumeralDeck.Count);
		Assert.Equal(new[] { "5" }, Numerals(NumeralLibrary));

		// Freeing a place by moving out the 1 lets the 5 in, giving two; then the 1 cannot come
		// back because the deck is at nine again.
		TapNumeral(NumeralDeck, "1");
		TapNumeral(NumeralLibrary, "5");
		Assert.Equal(2, Numerals(NumeralDeck).Count(n => n == "5"));
		TapNumeral(NumeralLibrary, "1");
		Assert.Equal(new[] { "1" }, Numerals(NumeralLibrary));
		Assert.Equal(9, NumeralDeck.Count);
	}

	[Fact]
	public void DeckNumeralMissingFromTheLibraryStaysInTheDeck()
	{
		// The saved numeral deck holds 12, which the library lacks; 12 stays in the deck, and the
		// library shows only 9, the one starting numeral the deck does not use.
		Begin(setup: () => The.One.deckMgr.SaveDeck(new List<string> { "1", "2", "3", "4", "5", "6", "7", "8", "12" }, "player1_deck1_numerals", 3));
		Open();
		Assert.Equal(new[] { "9" }, Numerals(NumeralLibrary));
		Assert.Contains("12", Numerals(NumeralDeck));
		Assert.Equal(9, NumeralDeck.Count);
		Assert.Equal(0, EngineLoop.errorCount);
	}
}
