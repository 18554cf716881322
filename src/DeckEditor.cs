/*
 * Runs a deck-editing screen where combat cards and numeral cards move between a library list and
 * a deck list, and the result is saved under a deck name. LoadDeck reads deck and library counts
 * from deckMgr, takes the deck copies out of the library counts, sorts them and rebuilds the
 * scroll lists through coroutines. Taps then go through CardTransferLoop or
 * NumeralCardButtonDelegate, which update the four count dictionaries and the visible rows
 * together. The state property records which panel or popup is open, so Escape in Update closes
 * the right one. ShowLoop waits for the seven-step overview overlay before loading deck 1, and
 * SaveDeckOkTapped writes the deck and its numerals back under the loaded name.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class DeckEditor : MonoBehaviour
{
	/// <summary>
	/// Screen layers the editor can be in; Update switches on this value to decide what Escape
	/// closes.
	/// </summary>
	public enum State {
		Default,
		Overview,
		NumberEditor,
		Popup,
		PopupLoadConfirm,
		CardDetail
	}

	/// <summary>
	/// Each popup and panel handler below sets this as it opens or closes, so it must stay in step
	/// with what is visible or Escape will close the wrong layer.
	/// </summary>
	public State state { get; set; }

	public DeckEditorLayout deckEditorLayout;
	public UIScrollList combatCardLibraryScrollList;
	public UIScrollList combatCardDeckScrollList;
	public UIScrollList numeralLibraryScrollList;
	public UIScrollList numeralDeckScrollList;
	public SpriteText libraryLoadingLabel;
	public SpriteText deckLoadingLabel;
	public GameObject numeralListItemPrefab;
	public GameObject numeralCardPrefab;
	public BTButton deckBackground1, deckBackground2, deckBackground3;
	public PackedSprite lockedNumerals;
	/// <summary>
	/// Besides showing stats, these four labels are the only running store of the deck counts:
	/// CardTransferLoop parses them back into numbers before each change.
	/// </summary>
	public SpriteText deckStatsPushCountLabel, deckStatsOffensiveCountLabel, deckStatsTacticCountLabel, deckStatsTotalCountLabel;

	public UIButton popupContainer;
	public GameObject loadDeckPopupContainer, loadChosenDeckPopupContainer;
	public SpriteText loadChosenDeckLabel;
	public GameObject saveDeckPopupContainer;
	
	/// <summary>
	/// DECKNAME is swapped for "Deck 1", "Deck 2" or "Deck 3" by the load buttons, and the label is
	/// set back to this text when the confirmation closes.
	/// </summary>
	public const string defaultLoadChosenDeckLabelText = "Load DECKNAME?\n\nUnsaved changes to the currently loaded deck will be lost.";

	/// <summary>
	/// Deck name that SaveDeckOkTapped writes to; set only once LoadDeck has finished filling the
	/// lists.
	/// </summary>
	private string _currentlyLoadedDeckName;
	/// <summary>
	/// Deck picked in the load popup but not yet loaded; it only takes effect when
	/// LoadChosenDeckOKTapped passes it to LoadDeck.
	/// </summary>
	private string _deckNameToLoad = "player1_deck1";

	public SpriteText currentlyLoadedDeckNameLabel;
	public SpriteText currentlyLoadedDeckNameShadowLabel;

	/// <summary>
	/// Numeral buttons that RebuildNumeralLists adds for the library and deck rows.
	/// </summary>
	private List<UIButton> _numeralButtonsInLibrary = new List<UIButton>();
	private List<UIButton> _numeralButtonsInDeck = new List<UIButton>();

	/// <summary>
	/// Card to copy count. Lookups elsewhere match keys by cardName through SingleOrDefault, not by
	/// key equality, and the row order in the scroll lists follows the enumeration order left by
	/// SortCardDict.
	/// </summary>
	private Dictionary<Card, int> _cardsInLibrary = new Dictionary<Card, int>();
	private Dictionary<Card, int> _cardsInDeck = new Dictionary<Card, int>();

	/// <summary>
	/// Numeral value to copy count, for the library and for the deck.
	/// </summary>
	private Dictionary<int, int> _numeralsInLibrary = new Dictionary<int, int>();
	private Dictionary<int, int> _numeralsInDeck = new Dictionary<int, int>();
	
	/// <summary>
	/// Sort order for both card lists; SortLoop moves it on one step per tap and Reset puts it back
	/// to Role.
	/// </summary>
	private CardSortOrder _currentSortOrder;

	public GameObject sortIndicatorDutyGO, sortIndicatorTypeGO, sortIndicatorAlphaGO, sortIndicatorCostGO;
	public UIButton sortButton, saveButton, loadButton, exitButton, numberEditorButton;
	public SpriteText helpLabel, numberEditorHelpLabel;
	public GameObject statsPanelGO;

	public UIButton backToDeckEditorButton;

	public UIButton saveDeckCancelButton, saveDeckOkButton, loadDeck1Button, loadDeck2Button, loadDeck3Button, loadDeckCancelButton, loadChosenDeckCancelButton, loadChosenDeckOkButton;

	/// <summary>
	/// One-based step of the first-run overview; values up to 7 mean the overlay is still showing,
	/// and the value is saved through persistenceMgr after each step.
	/// </summary>
	private int _overviewStep;
	
	public UIButton overviewOverlayButton;
	/// <summary>
	/// One sprite per overview step; ShowLoop and OverviewNext index it as step - 1, so steps 1 to
	/// 7 need indices 0 to 6.
	/// </summary>
	public PackedSprite[] overviewSprites;

	/// <summary>
	/// Points every button at this component and names the handler it calls, then hides all
	/// overview sprites so ShowLoop can show only the current step.
	/// </summary>
	public void Awake() {

		state = State.Default;

		sortButton.scriptWithMethodToInvoke = this;
		saveButton.scriptWithMethodToInvoke = this;
		loadButton.scriptWithMethodToInvoke = this;
		exitButton.scriptWithMethodToInvoke = this;
		numberEditorButton.scriptWithMethodToInvoke = this;
		backToDeckEditorButton.scriptWithMethodToInvoke = this;
		overviewOverlayButton.scriptWithMethodToInvoke = this;

		popupContainer.scriptWithMethodToInvoke = this;
		loadDeckCancelButton.scriptWithMethodToInvoke = this;
		loadDeck1Button.scriptWithMethodToInvoke = this;
		loadDeck2Button.scriptWithMethodToInvoke = this;
		loadDeck3Button.scriptWithMethodToInvoke = this;

		saveDeckCancelButton.scriptWithMethodToInvoke = this;
		saveDeckOkButton.scriptWithMethodToInvoke = this;

		loadChosenDeckCancelButton.scriptWithMethodToInvoke = this;
		loadChosenDeckOkButton.scriptWithMethodToInvoke = this;

		// Handlers are given as strings and must match public method names on this class; renaming
		// a handler needs the matching string changed here.
		sortButton.methodToInvoke = "SortTapped";
		saveButton.methodToInvoke = "SaveDeckButtonTapped";
		loadButton.methodToInvoke = "LoadDeckButtonTapped";
		exitButton.methodToInvoke = "ExitButtonTapped";
		numberEditorButton.methodToInvoke = "NumberEditorButtonTapped";
		backToDeckEditorButton.methodToInvoke = "BackToDeckEditorButtonTapped";
		overviewOverlayButton.methodToInvoke = "OverviewNext";

		// The popup container behind the dialogs is itself a button, so a tap outside a dialog
		// cancels just like the cancel buttons.
		popupContainer.methodToInvoke = "PopupCancelTapped";
		loadDeckCancelButton.methodToInvoke = "PopupCancelTapped";
		loadDeck1Button.methodToInvoke = "LoadDeck1ButtonTapped";
		loadDeck2Button.methodToInvoke = "LoadDeck2ButtonTapped";
		loadDeck3Button.methodToInvoke = "LoadDeck3ButtonTapped";
		saveDeckCancelButton.methodToInvoke = "PopupCancelTapped";
		saveDeckOkButton.methodToInvoke = "SaveDeckOkTapped";
		loadChosenDeckCancelButton.methodToInvoke = "LoadChosenDeckCancelTapped";
		loadChosenDeckOkButton.methodToInvoke = "LoadChosenDeckOKTapped";
		
		for (int i = 0; i < overviewSprites.Length; i++) {
			overviewSprites[i].gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Gives each wired button the shared click sound from soundMgr; popupContainer is left without
	/// one.
	/// </summary>
	public void Start() {

		sortButton.soundOnClick = The.One.soundMgr.buttonSource;
		saveButton.soundOnClick = The.One.soundMgr.buttonSource;
		loadButton.soundOnClick = The.One.soundMgr.buttonSource;
		exitButton.soundOnClick = The.One.soundMgr.buttonSource;
		numberEditorButton.soundOnClick = The.One.soundMgr.buttonSource;
		backToDeckEditorButton.soundOnClick = The.One.soundMgr.buttonSource;
		saveDeckCancelButton.soundOnClick = The.One.soundMgr.buttonSource;
		saveDeckOkButton.soundOnClick = The.One.soundMgr.buttonSource;
		loadDeck1Button.soundOnClick = The.One.soundMgr.buttonSource;
		loadDeck2Button.soundOnClick = The.One.soundMgr.buttonSource;
		loadDeck3Button.soundOnClick = The.One.soundMgr.buttonSource;
		loadDeckCancelButton.soundOnClick = The.One.soundMgr.buttonSource;
		loadChosenDeckCancelButton.soundOnClick = The.One.soundMgr.buttonSource;
		loadChosenDeckOkButton.soundOnClick = The.One.soundMgr.buttonSource;
		overviewOverlayButton.soundOnClick = The.One.soundMgr.buttonSource;

	}

	/// <summary>
	/// Escape steps back one layer: card detail closes to Default, the numeral editor returns to
	/// the card view, an open popup closes, the load confirmation goes back to the deck chooser,
	/// and in any other state the editor exits through Hide.
	/// </summary>
	public void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			switch (state) {
				case DeckEditor.State.CardDetail:
					The.One.expandedCard.Hide();
					state = State.Default;
					break;

				case DeckEditor.State.NumberEditor:
					BackToDeckEditorButtonTapped();
					break;

				case DeckEditor.State.Popup:
					PopupCancelTapped();
					break;

				case DeckEditor.State.PopupLoadConfirm:
					LoadChosenDeckCancelTapped();
					break;

				default:
					Hide();
					break;
			}
		}
	}
	
	/// <summary>
	/// Passes layout setup to deckEditorLayout; ShowLoop calls this each time the editor is shown.
	/// </summary>
	public void InitLayout () {
		
		deckEditorLayout.InitLayout();
		
	}

	/// <summary>
	/// Puts the editor back to deck 1 with zeroed stats and Role sort. LoadDeck calls it first, so
	/// every load starts from this state and then overwrites the deck names.
	/// </summary>
	public void Reset() {
		_deckNameToLoad = "player1_deck1";
		_currentlyLoadedDeckName = "player1_deck1";

		deckBackground1.gameObject.SetActive (true);
		deckBackground2.gameObject.SetActive (false);
		deckBackground3.gameObject.SetActive (false);

		deckStatsPushCountLabel.Text = "0";
		deckStatsOffensiveCountLabel.Text = "0";
		deckStatsTacticCountLabel.Text = "0";
		deckStatsTotalCountLabel.Text = "0";

		// Role is also the order SortCardDict uses by default, so after a load the indicator and
		// the list order agree.
		_currentSortOrder = CardSortOrder.Role;

		UpdateSortIndicator();
	}

	/// <summary>
	/// Turns all four indicators off and then only the one for the current order back on, so
	/// exactly one shows for the four handled orders.
	/// </summary>
	public void UpdateSortIndicator() {
		
		sortIndicatorAlphaGO.SetActive(false);
		sortIndicatorCostGO.SetActive(false);
		sortIndicatorDutyGO.SetActive(false);
		sortIndicatorTypeGO.SetActive(false);
		
		switch (_currentSortOrder) {
			case CardSortOrder.Alpha:
				sortIndicatorAlphaGO.SetActive(true);
				break;
			case CardSortOrder.Cost:
				sortIndicatorCostGO.SetActive(true);
				break;
			case CardSortOrder.Role:
				sortIndicatorDutyGO.SetActive(true);
				break;
			case CardSortOrder.Type:
				sortIndicatorTypeGO.SetActive(true);
				break;
			default:
				Debug.LogWarning ("unhandled sort type");
				break;
		}
		
	}

	/// <summary>
	/// Copies the pairs into a list, sorts them and builds a new dictionary, which the ref
	/// parameter hands back into the caller's field. Every order breaks ties by cardName, and the
	/// default branch sorts by role, which covers Role and any unhandled value. Example for Cost
	/// with A (cost 2), B (cost 1), C (cost 2): the result is B, A, C.
	/// </summary>
	private void SortCardDict (ref Dictionary<Card, int> cardDict, CardSortOrder sortOrder = CardSortOrder.Role) {
		
		List<KeyValuePair<Card, int>> list = cardDict.ToList();
		
		switch (sortOrder) {
		case CardSortOrder.Type:
			list.Sort(delegate(KeyValuePair<Card, int> kvp1, KeyValuePair<Card, int> kvp2) {
				if (kvp1.Key.troopType == kvp2.Key.troopType) {
					return (kvp1.Key.cardName.CompareTo(kvp2.Key.cardName));
				} else {
					return (kvp1.Key.troopType.CompareTo(kvp2.Key.troopType));
				}
			});
			break;
		case CardSortOrder.Cost:
			list.Sort(delegate(KeyValuePair<Card, int> kvp1, KeyValuePair<Card, int> kvp2) {
				if (kvp1.Key.cost == kvp2.Key.cost) {
					return (kvp1.Key.cardName.CompareTo(kvp2.Key.cardName));
				} else {
					return (kvp1.Key.cost.CompareTo(kvp2.Key.cost));
				}
			});
			break;
		case CardSortOrder.Alpha:
			list.Sort(delegate(KeyValuePair<Card, int> kvp1, KeyValuePair<Card, int> kvp2) {
				return (kvp1.Key.cardName.CompareTo(kvp2.Key.cardName));
			});
			break;
		default:
			list.Sort(delegate(KeyValuePair<Card, int> kvp1, KeyValuePair<Card, int> kvp2) {
				if (kvp1.Key.role == kvp2.Key.role) {
					return (kvp1.Key.cardName.CompareTo(kvp2.Key.cardName));
				} else {
					return (kvp1.Key.role.CompareTo(kvp2.Key.role));
				}
			});
			break;

		}
		
		// The keys come from a dictionary, so ToDictionary meets no duplicates; the code relies on
		// the new dictionary enumerating in this sorted insertion order.
		cardDict = list.ToDictionary(c => c.Key, q => q.Value);
		
	}

	/// <summary>
	/// Loads a deck by name in a fixed order: reset, read deck and library cards, take deck copies
	/// out of the library, sort by role, start the list rebuilds, do the same for numerals, then
	/// record the loaded name and update the label and background.
	/// </summary>
	private void LoadDeck(string deckName) {
		
		Reset();
		
		_deckNameToLoad = deckName;
		
		_cardsInDeck = The.One.deckMgr.LoadDeckAsCardDict(_deckNameToLoad);    // Load deck
		_cardsInLibrary = The.One.deckMgr.LoadLibraryCardDict();    // Load library
		
		foreach (var kvp in _cardsInDeck) {    // Remove all cards in deck from library
			// Matches by cardName; more than one library key with the same name would make
			// SingleOrDefault throw.
			Card c = _cardsInLibrary.Keys.SingleOrDefault(card => card.cardName == kvp.Key.cardName);
			if (c != null) {
				// Takes one library copy per deck copy. Example: library 3 and deck 2 leaves 1;
				// with deck 3 the count reaches 0 and the entry is removed, and a count below zero
				// is removed the same way.
				for (int i = 0; i < kvp.Value; i++) {
					_cardsInLibrary[c]--;
				}
				if (_cardsInLibrary[c] <= 0) {
					_cardsInLibrary.Remove(c);
				}
			}
		}
		
		// Always sort by role when loading
		SortCardDict(ref _cardsInLibrary);
		SortCardDict(ref _cardsInDeck);

		// Both rebuilds are coroutines that yield a frame before refilling, so the card rows
		// appear after LoadDeck has returned.
		StartCoroutine(RebuildCardLibraryScrollList());
		StartCoroutine(RebuildCardDeckScrollList());

		UpdateSortIndicator();

		// Do the numeral lists
		_numeralsInLibrary = The.One.deckMgr.libraryNumeralIntDict;
		// Deck numerals are stored under the deck name plus "_numerals", the same key
		// SaveDeckOkTapped writes to.
		_numeralsInDeck = The.One.deckMgr.LoadDeckAsIntDict(_deckNameToLoad + "_numerals");
		// Both fields are replaced by what SortByKey returns, and the numeral rows are later built
		// in that order.
		_numeralsInLibrary = _numeralsInLibrary.SortByKey();
		_numeralsInDeck = _numeralsInDeck.SortByKey();
		
		foreach (var kvp in _numeralsInDeck) {    // Remove all cards in deck from library
			
			// Checks the library once per copy; a deck numeral missing from the library is logged
			// and left in _numeralsInDeck.
			for (int i = 0; i < kvp.Value; i++) {
				if (_numeralsInLibrary.ContainsKey (kvp.Key)) {
					_numeralsInLibrary[kvp.Key]--;
					if (_numeralsInLibrary[kvp.Key] <= 0) {
						_numeralsInLibrary.Remove(kvp.Key);
					}
				} else {
					Debug.Log ("removing numeral from deck because it doesn't exist in the library");
				}
			}
			
		}
		
		RebuildNumeralLists();

		// Committed only after the lists are loaded, so a later save goes to the deck that is now
		// showing.
		_currentlyLoadedDeckName = _deckNameToLoad;

		deckBackground1.gameObject.SetActive (false);
		deckBackground2.gameObject.SetActive (false);
		deckBackground3.gameObject.SetActive (false);

		// For names like "player1_deck2" only the matching "deckN" test passes, which sets the
		// label, its shadow and that one background.
		if (_currentlyLoadedDeckName.Contains ("deck1")) {
			currentlyLoadedDeckNameLabel.Text = "DECK 1";
			currentlyLoadedDeckNameShadowLabel.Text = "DECK 1";
			deckBackground1.gameObject.SetActive (true);
		}
		if (_currentlyLoadedDeckName.Contains ("deck2")) {
			currentlyLoadedDeckNameLabel.Text = "DECK 2";
			currentlyLoadedDeckNameShadowLabel.Text = "DECK 2";
			deckBackground2.gameObject.SetActive (true);
		}
		if (_currentlyLoadedDeckName.Contains ("deck3")) {
			currentlyLoadedDeckNameLabel.Text = "DECK 3";
			currentlyLoadedDeckNameShadowLabel.Text = "DECK 3";
			deckBackground3.gameObject.SetActive (true);
		}

	}
	
	/// <summary>
	/// Shows the loading label and moves the library anchor off screen, yields one frame, then
	/// returns old rows to the pool and builds one row per library entry with its count. It
	/// finishes by recentering the anchor and checking each row's visibility.
	/// </summary>
	public IEnumerator RebuildCardLibraryScrollList () {
		
		libraryLoadingLabel.gameObject.SetActive(true);

		Util.MoveOffScreen(LibraryStuffAnchor);
		yield return null;

		ClearLibrary();
		
		foreach (var kvp in _cardsInLibrary) {
			
			// The pool depends on isSquished, and every place that returns an item to a pool makes
			// the same test, so items go back to the pool they came from while that flag is
			// unchanged.
			GameObject listItemGO = (The.One.mainCamera.isSquished) ? The.One.cardListItemMiniPool.Pop() : The.One.cardListItemPool.Pop();
			CombatCardListItem listItem = listItemGO.GetComponent<CombatCardListItem>();
			
			listItem.SetRole(kvp.Key.role);
			listItem.cardName = kvp.Key.cardName;
			listItem.HowMany(kvp.Value);

			// Each row gets its own container GameObject; FindContainerByCardName finds rows
			// through the item's cardName field, not through this object name.
			GameObject containerGO = new GameObject(kvp.Key.cardName + " container");
			UIListItemContainer container = containerGO.AddComponent<UIListItemContainer>();
			listItem.containerGO = containerGO;
			listItem.container = container;
			
			listItemGO.transform.parent = containerGO.transform;
			listItemGO.transform.localPosition = Vector3.zero;
			container.AddChild(listItemGO);
			
			combatCardLibraryScrollList.AddItem(containerGO);
		}
		
		libraryLoadingLabel.gameObject.SetActive(false);

		Util.CenterOnParent(LibraryStuffAnchor);

		// Runs after CenterOnParent so each row checks its visibility at its final position.
		for (int i = 0; i < combatCardLibraryScrollList.Count; i++) {
			UIListItemContainer container = (UIListItemContainer)combatCardLibraryScrollList.GetItem(i);
			CombatCardListItem listItem = container.GetComponentInChildren<CombatCardListItem>();
			listItem.CheckVisibility();
		}

	}
	
	/// <summary>
	/// Rebuilds the deck rows like the library rebuild and also totals copies per role for the
	/// stats panel. Example: deck {X Offensive ×3, Y Tactic ×2} gives offensive 3, push 0, tactic
	/// 2, total 5; a role outside the three counts toward the total only.
	/// </summary>
	public IEnumerator RebuildCardDeckScrollList () {
		
		deckLoadingLabel.gameObject.SetActive(true);

		Util.MoveOffScreen(DeckStuffAnchor);
		yield return null;
		
		ClearDeck();
		
		int offensiveCardCount = 0;
		int pushCardCount = 0;
		int tacticCardCount = 0;
		int totalCardCount = 0;
		
		foreach (var kvp in _cardsInDeck) {
			
			GameObject listItemGO = (The.One.mainCamera.isSquished) ? The.One.cardListItemMiniPool.Pop() : The.One.cardListItemPool.Pop();
			
			switch(kvp.Key.role) {
				case CardRole.Offensive:
					offensiveCardCount += kvp.Value;
					break;
				case CardRole.Push:
					pushCardCount += kvp.Value;
					break;
				case CardRole.Tactic:
					tacticCardCount += kvp.Value;
					break;
				default:
					break;
			}
			
			CombatCardListItem listItem = listItemGO.GetComponent<CombatCardListItem>();

			listItem.SetRole(kvp.Key.role);
			listItem.cardName = kvp.Key.cardName;
			listItem.HowMany(kvp.Value);
			totalCardCount += kvp.Value;

			GameObject containerGO = new GameObject(kvp.Key.cardName + " container");
			UIListItemContainer container = containerGO.AddComponent<UIListItemContainer>();
			listItem.containerGO = containerGO;
			listItem.container = container;
			
			listItemGO.transform.parent = containerGO.transform;
			listItemGO.transform.localPosition = Vector3.zero;
			container.AddChild(listItemGO);
			
			combatCardDeckScrollList.AddItem (containerGO);
			
		}
		
		// These labels are the store CardTransferLoop reads, so they must be written here after
		// every full rebuild.
		deckStatsOffensiveCountLabel.Text = offensiveCardCount.ToString();
		deckStatsPushCountLabel.Text = pushCardCount.ToString();
		deckStatsTacticCountLabel.Text = tacticCardCount.ToString();
		deckStatsTotalCountLabel.Text = totalCardCount.ToString();
		
		deckLoadingLabel.gameObject.SetActive(false);

		Util.CenterOnParent(DeckStuffAnchor);

		for (int i = 0; i < combatCardDeckScrollList.Count; i++) {
			UIListItemContainer container = (UIListItemContainer)combatCardDeckScrollList.GetItem(i);
			CombatCardListItem listItem = container.GetComponentInChildren<CombatCardListItem>();
			listItem.CheckVisibility();
		}

	}
	
	/// <summary>
	/// Clears both numeral lists and instantiates new rows from the prefabs on every call. The
	/// library gets one row per value showing its count, and the deck gets one row per copy showing
	/// 1. Example: deck {3:2, 5:1} gives three rows: 3, 3, 5.
	/// </summary>
	public void RebuildNumeralLists () {
		
		ClearNumeralLibrary();
		ClearNumeralDeck();
		
		foreach (KeyValuePair<int, int> kvp in _numeralsInLibrary) {
			
			GameObject containerGO = (GameObject) Instantiate (numeralListItemPrefab);
			GameObject numeralCardGO = (GameObject) Instantiate (numeralCardPrefab);
			numeralCardGO.transform.parent = containerGO.transform;
			numeralCardGO.transform.localPosition = new Vector3 (0f, -14f, 0f);
			numeralCardGO.GetComponent<FixedSpriteLayer>().UpdateZ();
			UIButton numeralCardButton = numeralCardGO.GetComponent<UIButton>();
			// The button text carries the numeral value; NumeralCardButtonDelegate parses it back
			// to find which numeral was tapped.
			numeralCardButton.Text = kvp.Key.ToString();
			numeralCardButton.AddInputDelegate(new EZInputDelegate (NumeralCardButtonDelegate));
			NumeralCardListItem numeralListItem = containerGO.GetComponent<NumeralCardListItem>();
			_numeralButtonsInLibrary.Add (numeralCardButton);
			
			numeralLibraryScrollList.AddItem(containerGO);
			numeralListItem.HowMany(kvp.Value);
		}
		
		foreach (KeyValuePair<int, int> kvp in _numeralsInDeck) {
			
			for (int i = 0; i < kvp.Value; i++) {
				GameObject containerGO = (GameObject) Instantiate (numeralListItemPrefab);
				GameObject numeralCardGO = (GameObject) Instantiate (numeralCardPrefab);
				numeralCardGO.transform.parent = containerGO.transform;
				numeralCardGO.transform.localPosition = new Vector3 (0f, -14f, 0f);
				numeralCardGO.GetComponent<FixedSpriteLayer>().UpdateZ();
				UIButton numeralCardButton = numeralCardGO.GetComponent<UIButton>();
				numeralCardButton.Text = kvp.Key.ToString();
				numeralCardButton.AddInputDelegate(new EZInputDelegate (NumeralCardButtonDelegate));
				
				NumeralCardListItem numeralListItem = containerGO.GetComponent<NumeralCardListItem>();
				_numeralButtonsInDeck.Add(numeralCardButton);
				
				numeralDeckScrollList.AddItem(containerGO);
				numeralListItem.HowMany(1);
			}
		}

	}
	
	/// <summary>
	/// Runs ShowLoop as a coroutine because showing may wait many frames for the overview overlay.
	/// </summary>
	public void Show() {
		StartCoroutine(ShowLoop());
	}
	
	/// <summary>
	/// Centers the editor, hides the expanded card, lays out the screen and moves the numeral
	/// panels off screen so the card view shows first. It then loads prefs, and while the saved
	/// overview step is 7 or less it shows the overlay and waits frame by frame until OverviewNext
	/// moves the step past 7. Only after that does it load deck 1.
	/// </summary>
	public IEnumerator ShowLoop () {

		Util.CenterOnScreen (gameObject);
		The.One.expandedCard.Hide();
		InitLayout();

		Util.MoveOffScreen (NumberDeckStuffAnchor);
		Util.MoveOffScreen (NumberLibraryStuffAnchor);

		The.One.starfield.StartFlyingThroughSpace();
		The.One.persistenceMgr.LoadPrefs();

		_overviewStep = The.One.persistenceMgr.deckEditorOverviewStep;

		if (_overviewStep <= 7) {

			overviewOverlayButton.gameObject.SetActive(true);
			// The step is one-based, so step 1 shows sprite 0.
			overviewSprites[_overviewStep - 1].gameObject.SetActive(true);

			while (_overviewStep <= 7) {
				yield return null;
			}

		}

		overviewOverlayButton.gameObject.SetActive(false);

		LoadDeck ("player1_deck1");
	}
	
	/// <summary>
	/// Leaves the editor: resets state, stops the starfield, moves this object off screen, shows
	/// the main menu and asks The.One to unload the editor.
	/// </summary>
	public void Hide() {
		state = State.Default;
		The.One.starfield.StopFlyingThroughSpace();
		Util.MoveOffScreen(gameObject);
		The.One.mainMenu.Show();
		The.One.UnloadDeckEditor();
	}
	
	/// <summary>
	/// Opens the shared popup container with the save dialog and hides the load dialog; state Popup
	/// lets Escape cancel it.
	/// </summary>
	public void SaveDeckButtonTapped() {
		
		state = State.Popup;
		popupContainer.gameObject.SetActive(true);
		saveDeckPopupContainer.SetActive(true);
		loadDeckPopupContainer.SetActive(false);
		
	}
	
	/// <summary>
	/// Same container as saving but with the load dialog showing; picking a deck moves on to the
	/// confirmation.
	/// </summary>
	public void LoadDeckButtonTapped() {
		
		state = State.Popup;
		popupContainer.gameObject.SetActive(true);
		loadDeckPopupContainer.SetActive(true);
		saveDeckPopupContainer.SetActive(false);
		
	}
	
	/// <summary>
	/// The exit button leaves through the same path as Escape in the default state.
	/// </summary>
	public void ExitButtonTapped() {
		
		Hide();
		
	}
	
	/// <summary>
	/// Runs sorting as a coroutine so the indicator can change a frame before the lists are
	/// rebuilt.
	/// </summary>
	public void SortTapped() {
		
		StartCoroutine(SortLoop());
		
	}

	/// <summary>
	/// Moves the sort order to the next enum value and wraps after the fourth (value 3 goes back to
	/// 0). The indicator updates, one frame passes, then both dictionaries are re-sorted and both
	/// lists rebuilt.
	/// </summary>
	public IEnumerator SortLoop() {
				
		int intNewSortOrder = (int)_currentSortOrder + 1;
		if (intNewSortOrder >= 4) {
			intNewSortOrder = 0;
		}
		
		_currentSortOrder = (CardSortOrder)intNewSortOrder;
		
		UpdateSortIndicator();

		yield return null;

		SortCardDict(ref _cardsInLibrary, _currentSortOrder);
		SortCardDict(ref _cardsInDeck, _currentSortOrder);

		StartCoroutine(RebuildCardLibraryScrollList());
		StartCoroutine(RebuildCardDeckScrollList());

	}

	/// <summary>
	/// Goes from the last row to the first, hiding each list item, detaching it from its container
	/// and returning it active to the current pool, then clears the containers from the list.
	/// </summary>
	private void ClearLibrary() {
		
		for (int i = combatCardLibraryScrollList.Count - 1; i >= 0; i--) {
			var container = (UIListItemContainer)combatCardLibraryScrollList.GetItem(i);
			var cardListItem = container.GetComponentInChildren<CombatCardListItem>();
			if (cardListItem != null) {
				cardListItem.Hide();
				container.RemoveChild(cardListItem.gameObject);
				cardListItem.gameObject.SetActive(true);
				(The.One.mainCamera.isSquished ? The.One.cardListItemMiniPool : The.One.cardListItemPool).Add (cardListItem.gameObject);
			} else {
				Debug.Log (container.name + " has no list item!");
			}
		}
		combatCardLibraryScrollList.ClearList(true);
		
	}
	
	/// <summary>
	/// Returns deck rows to the pool in the same way as ClearLibrary before the list is cleared.
	/// </summary>
	private void ClearDeck() {
		
		for (int i = 0; i < combatCardDeckScrollList.Count; i++) {
			var container = (UIListItemContainer)combatCardDeckScrollList.GetItem(i);
			var cardListItem = container.GetComponentInChildren<CombatCardListItem>();
			if (cardListItem != null) {
				cardListItem.Hide();
				container.RemoveChild(cardListItem.gameObject);
				cardListItem.gameObject.SetActive(true);
				(The.One.mainCamera.isSquished ? The.One.cardListItemMiniPool : The.One.cardListItemPool).Add (cardListItem.gameObject);
			} else {
				Debug.Log (container.name + " has no list item!");
			}
		}

		combatCardDeckScrollList.ClearList(true);
		
	}
	
	/// <summary>
	/// Numeral rows come from Instantiate, not from a pool, so they go straight to ClearList.
	/// </summary>
	private void ClearNumeralLibrary() {
		
		numeralLibraryScrollList.ClearList(true);
		
	}
	
	private void ClearNumeralDeck() {
		
		numeralDeckScrollList.ClearList(true);
		
	}

	/// <summary>
	/// Swaps to the numeral editor: card panels move off screen, numeral panels are centered, and
	/// card-only controls are hidden while the back button and locked numerals show.
	/// BackToDeckEditorButtonTapped reverses each toggle, so anything added here must be undone
	/// there.
	/// </summary>
	public void NumberEditorButtonTapped() {
		
		state = State.NumberEditor;

		Util.MoveOffScreen (DeckStuffAnchor);
		Util.MoveOffScreen (LibraryStuffAnchor);

		Util.CenterOnParent(NumberDeckStuffAnchor);
		Util.CenterOnParent(NumberLibraryStuffAnchor);

		sortButton.gameObject.SetActive(false);
		statsPanelGO.SetActive(false);

		backToDeckEditorButton.gameObject.SetActive(true);
		
		numberEditorButton.gameObject.SetActive(false);
		saveButton.gameObject.SetActive(false);
		loadButton.gameObject.SetActive(false);
		exitButton.gameObject.SetActive(false);

		helpLabel.gameObject.SetActive(false);
		numberEditorHelpLabel.gameObject.SetActive(true);

		lockedNumerals.gameObject.SetActive(true);

		deckEditorLayout.LibrarySliderBackground.gameObject.SetActive(false);
		deckEditorLayout.DeckSliderBackground.gameObject.SetActive(false);

	}

	/// <summary>
	/// Exact reverse of NumberEditorButtonTapped, returning to the card panels with state Default.
	/// </summary>
	public void BackToDeckEditorButtonTapped() {
		
		state = State.Default;

		Util.MoveOffScreen (NumberDeckStuffAnchor);
		Util.MoveOffScreen (NumberLibraryStuffAnchor);

		Util.CenterOnParent (DeckStuffAnchor);
		Util.CenterOnParent (LibraryStuffAnchor);

		sortButton.gameObject.SetActive(true);
		statsPanelGO.SetActive(true);

		backToDeckEditorButton.gameObject.SetActive(false);

		numberEditorButton.gameObject.SetActive(true);
		saveButton.gameObject.SetActive(true);
		loadButton.gameObject.SetActive(true);
		exitButton.gameObject.SetActive(true);
		
		helpLabel.gameObject.SetActive(true);
		numberEditorHelpLabel.gameObject.SetActive(false);
		
		lockedNumerals.gameObject.SetActive(false);

		deckEditorLayout.LibrarySliderBackground.gameObject.SetActive(true);
		deckEditorLayout.DeckSliderBackground.gameObject.SetActive(true);

	}
	
	/// <summary>
	/// Records the pending deck and switches to the confirmation dialog; nothing loads until
	/// LoadChosenDeckOKTapped.
	/// </summary>
	public void LoadDeck1ButtonTapped() {
		
		state = State.PopupLoadConfirm;
		loadChosenDeckLabel.Text = defaultLoadChosenDeckLabelText.Replace("DECKNAME", "Deck 1");
		_deckNameToLoad = "player1_deck1";
		loadDeckPopupContainer.SetActive(false);
		loadChosenDeckPopupContainer.SetActive(true);
		
	}
	
	/// <summary>
	/// Same as LoadDeck1ButtonTapped for the second deck.
	/// </summary>
	public void LoadDeck2ButtonTapped() {
		
		state = State.PopupLoadConfirm;
		loadChosenDeckLabel.Text = defaultLoadChosenDeckLabelText.Replace("DECKNAME", "Deck 2");
		_deckNameToLoad = "player1_deck2";
		loadDeckPopupContainer.SetActive(false);
		loadChosenDeckPopupContainer.SetActive(true);
		
	}
	
	/// <summary>
	/// Same as LoadDeck1ButtonTapped for the third deck.
	/// </summary>
	public void LoadDeck3ButtonTapped() {
		
		state = State.PopupLoadConfirm;
		loadChosenDeckLabel.Text = defaultLoadChosenDeckLabelText.Replace("DECKNAME", "Deck 3");
		_deckNameToLoad = "player1_deck3";
		loadDeckPopupContainer.SetActive(false);
		loadChosenDeckPopupContainer.SetActive(true);
		
	}
	
	/// <summary>
	/// Closes every popup and restores the label first, then loads the pending deck, which also
	/// replaces any unsaved edits.
	/// </summary>
	public void LoadChosenDeckOKTapped() {
		
		state = State.Default;
		loadDeckPopupContainer.SetActive(false);
		loadChosenDeckPopupContainer.SetActive(false);
		popupContainer.gameObject.SetActive(false);
		loadChosenDeckLabel.Text = defaultLoadChosenDeckLabelText;
		LoadDeck(_deckNameToLoad);
		
	}
	
	/// <summary>
	/// Returns to the deck chooser with state Popup; the pending name stays until the next load
	/// button replaces it.
	/// </summary>
	public void LoadChosenDeckCancelTapped() {
		
		state = State.Popup;
		loadChosenDeckPopupContainer.SetActive(false);
		loadDeckPopupContainer.SetActive(true);
		loadChosenDeckLabel.Text = defaultLoadChosenDeckLabelText;
		
	}
	
	/// <summary>
	/// Calls LoadChosenDeckCancelTapped first, which reopens the load dialog and sets Popup, then
	/// hides all dialogs and sets Default, so the state must be set after that call.
	/// </summary>
	public void PopupCancelTapped() {
		
		LoadChosenDeckCancelTapped();
		
		state = State.Default;
		
		saveDeckPopupContainer.SetActive(false);
		loadDeckPopupContainer.SetActive(false);
		popupContainer.gameObject.SetActive(false);
		loadChosenDeckLabel.Text = defaultLoadChosenDeckLabelText;
		
	}
	
	/// <summary>
	/// Flattens the counts into one entry per copy and saves them under the currently loaded name,
	/// not the pending one. Example: {A:2, B:1} becomes A, A, B. Numerals are saved under the name
	/// plus "_numerals", and a PlayerPrefs flag under the name plus "_edited" is set to 1.
	/// </summary>
	public void SaveDeckOkTapped() {

		state = State.Default;
		
		List<string> cardNameStrings = new List<string>();
		
		foreach(var kvp in _cardsInDeck) {
			for (int i = 0; i < kvp.Value; i++) {
				cardNameStrings.Add(kvp.Key.cardName);
			}
		}
		
		The.One.deckMgr.SaveDeck (cardNameStrings, _currentlyLoadedDeckName, 3);

		List<string> numeralStrings = new List<string>();
		
		foreach(var kvp in _numeralsInDeck) {
			for (int i = 0; i < kvp.Value; i++) {
				numeralStrings.Add (kvp.Key.ToString());
			}
		}
		The.One.deckMgr.SaveDeck (numeralStrings, _currentlyLoadedDeckName + "_numerals", 3);
		
		PlayerPrefs.SetInt (_currentlyLoadedDeckName + "_edited", 1);
		
		loadChosenDeckPopupContainer.SetActive(false);
		loadDeckPopupContainer.SetActive(false);
		saveDeckPopupContainer.SetActive(false);
		popupContainer.gameObject.SetActive(false);
		
	}
	
	/// <summary>
	/// Tap events from combat cards are all passed to CardTransferLoop.
	/// </summary>
	public void CombatCardDeckEditorTapEventHandler (CombatCard combatCard) {
		
		CardTransferLoop(combatCard);
		
	}

	/// <summary>
	/// Moves one copy of the tapped card between library and deck in a single call. It reads the
	/// stats back from the labels, adjusts the role and total counts, updates both dictionaries,
	/// removes or decrements the source row, adds or increments the target row, scrolls to it and
	/// writes the stats back.
	/// </summary>
	public void CardTransferLoop(CombatCard combatCard) {

		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardTransfer);

		int offensiveCount = 0;
		int pushCount = 0;
		int tacticCount = 0;
		int totalCount = 0;
		
		// The labels are the store of the counts; TryParse leaves a count at 0 if a label holds no
		// number.
		int.TryParse (deckStatsOffensiveCountLabel.Text, out offensiveCount);
		int.TryParse (deckStatsPushCountLabel.Text, out pushCount);
		int.TryParse (deckStatsTacticCountLabel.Text, out tacticCount);
		int.TryParse(deckStatsTotalCountLabel.Text, out totalCount);
		
		// The source list is found from the card's great-grandparent; if neither scroll list is
		// three levels up, only a warning is logged and the stats are rewritten unchanged.
		if (combatCard.transform.parent.parent.parent.gameObject == combatCardLibraryScrollList.gameObject) {		
			
			switch (combatCard.card.role) {
			case CardRole.Offensive:
				offensiveCount++;
				break;
			case CardRole.Push:
				pushCount++;
				break;
			case CardRole.Tactic:
				tacticCount++;
				break;
			default:
				break;
			}
			totalCount++;
			
			// Finds the deck entry by name so a Card object other than the tapped one still counts
			// as the same card.
			Card c = _cardsInDeck.Keys.SingleOrDefault(card => card.cardName == combatCard.card.cardName);
			if (c != null) {    // add 1 to dict count
				_cardsInDeck[c]++;
			} else {    // create it
				_cardsInDeck[combatCard.card] = 1;
			}
						
			Card l = _cardsInLibrary.Keys.SingleOrDefault(card => card.cardName == combatCard.card.cardName);
			if (l != null) {    // subtract 1 from dict count
				_cardsInLibrary[l]--;
				if (_cardsInLibrary[l] <= 0) {
					_cardsInLibrary.Remove(l);
				}
			} else {
				Debug.LogWarning ("tried to remove a card from the library that doesn't exist in the library");
			}
						
			int index = 0;

			// The index from this search is overwritten further down before it is used for
			// scrolling.
			UIListItemContainer container = FindContainerByCardName(combatCardLibraryScrollList, combatCard.card.cardName, out index);
			CombatCardListItem combatCardListItem = container.GetComponentInChildren<CombatCardListItem>();
			
			// With one copy left the row is hidden, its children removed, the item returned to the
			// pool and the container removed; otherwise the shown quantity drops by 1.
			if (combatCardListItem.qty <= 1) {
				combatCardListItem.Hide();
				combatCardListItem.RemoveChildrenRecursively(combatCardListItem.gameObject.transform);
				(The.One.mainCamera.isSquished ? The.One.cardListItemMiniPool : The.One.cardListItemPool).Add (combatCardListItem.gameObject);
				combatCardLibraryScrollList.RemoveItem(container, true);
			} else {
				combatCardListItem.HowMany(combatCardListItem.qty - 1);
			}
			
			UIListItemContainer existingContainer = FindContainerByCardName(combatCardDeckScrollList, combatCard.card.cardName, out index);
			
			// create a new one
			if (existingContainer == null) {
								
				GameObject newCardListItemGO = (The.One.mainCamera.isSquished) ? The.One.cardListItemMiniPool.Pop() : The.One.cardListItemPool.Pop();
				CombatCardListItem newCardListItem = newCardListItemGO.GetComponent<CombatCardListItem>();
				
				newCardListItem.SetRole(combatCard.card.role);
				newCardListItem.cardName = combatCard.card.cardName;
				newCardListItem.HowMany(1);

				GameObject containerGO = new GameObject(combatCard.card.cardName + " container");
				UIListItemContainer newContainer = containerGO.AddComponent<UIListItemContainer>();
				newCardListItem.containerGO = containerGO;
				newCardListItem.container = newContainer;

				newCardListItemGO.transform.parent = containerGO.transform;
				newCardListItemGO.transform.localPosition = Vector3.zero;
				newContainer.AddChild(newCardListItemGO);
								
				// The deck dictionary is re-sorted so the new row can be inserted where a full
				// rebuild would place it. Example with Alpha order: deck Ant, Cat plus Bee sorts
				// to Ant, Bee, Cat, the loop stops at index 1 and the row goes in at 1.
				SortCardDict(ref _cardsInDeck, _currentSortOrder);
				
				// have to find the new index, since we've sorted it
				index = 0;
				foreach (var kvp in _cardsInDeck) {
					if (kvp.Key.cardName == combatCard.card.cardName) {
						break;
					}
					index++;
				}

				combatCardDeckScrollList.InsertItem(newContainer, index);
				existingContainer = newContainer;
				
				newCardListItem.Show();
			} else {
				CombatCardListItem existingCardListItem = existingContainer.GetComponentInChildren<CombatCardListItem>();
				existingCardListItem.HowMany(existingCardListItem.qty + 1);
			}
			
			// The index is either the existing row's position or the new insertion point; rows
			// among the first three scroll the list to the top, later ones scroll to that row.
			if (index < 3) {
				combatCardDeckScrollList.ScrollListTo(0);	
			} else {
				combatCardDeckScrollList.ScrollToItem(existingContainer, 0f);
			}
			
			// Rows may move after the insert or removal, so every row checks its visibility again;
			// null containers or items are skipped.
			for (int i = 0; i < combatCardDeckScrollList.Count; i++) {
				UIListItemContainer container2 = (UIListItemContainer)combatCardDeckScrollList.GetItem(i);
				if (container2 != null) {
					CombatCardListItem combatCardListItem2 = container2.gameObject.GetComponentInChildren<CombatCardListItem>();
					if (combatCardListItem2 != null) {
						combatCardListItem2.CheckVisibility();
					}
				}
			}
			
		} else if (combatCard.transform.parent.parent.parent.gameObject == combatCardDeckScrollList.gameObject) {	
			
			switch (combatCard.card.role) {
			case CardRole.Offensive:
				offensiveCount--;
				break;
			case CardRole.Push:
				pushCount--;
				break;
			case CardRole.Tactic:
				tacticCount--;
				break;
			default:
				break;
			}
			totalCount--;
			
			// Mirror of the library-to-deck branch: the library entry is incremented, or created
			// with 1 copy if it is missing.
			Card c = _cardsInLibrary.Keys.SingleOrDefault(card => card.cardName == combatCard.card.cardName);
			if (c != null) {
				_cardsInLibrary[c]++;
			} else {
				_cardsInLibrary[combatCard.card] = 1;
			}
			
			Card d = _cardsInDeck.Keys.SingleOrDefault(card => card.cardName == combatCard.card.cardName);
			if (d != null) {
				_cardsInDeck[d]--;
				if (_cardsInDeck[d] <= 0) {
					_cardsInDeck.Remove(d);
				}
			} else {
				Debug.LogWarning ("tried to remove a card from the deck that doesn't exist in the deck");
			}
						
			int index = 0;
			
			UIListItemContainer container = FindContainerByCardName(combatCardDeckScrollList, combatCard.card.cardName, out index);
			CombatCardListItem combatCardListItem = container.GetComponentInChildren<CombatCardListItem>();
			// Same one-copy check as in the library branch, here removing the deck row.
			if (combatCardListItem.qty <= 1) {
				
				// have to remove all the children gameobjects in the container PLUS the combatCardListItem
				combatCardListItem.Hide();
				combatCardListItem.RemoveChildrenRecursively(combatCardListItem.gameObject.transform);
				(The.One.mainCamera.isSquished ? The.One.cardListItemMiniPool : The.One.cardListItemPool).Add (combatCardListItem.gameObject);
				combatCardDeckScrollList.RemoveItem(container, true);
			} else {
				combatCardListItem.HowMany(combatCardListItem.qty - 1);
			}
			
			UIListItemContainer existingContainer = FindContainerByCardName(combatCardLibraryScrollList, combatCard.card.cardName, out index);
			
			// create a new one
			if (existingContainer == null) {
				
				GameObject newCardListItemGO = (The.One.mainCamera.isSquished) ? The.One.cardListItemMiniPool.Pop() : The.One.cardListItemPool.Pop();
				CombatCardListItem newCardListItem = newCardListItemGO.GetComponent<CombatCardListItem>();
				
				newCardListItem.SetRole(combatCard.card.role);
				newCardListItem.cardName = combatCard.card.cardName;
				newCardListItem.HowMany(1);

				GameObject containerGO = new GameObject(combatCard.card.cardName + " container");
				UIListItemContainer newContainer = containerGO.AddComponent<UIListItemContainer>();
				newCardListItem.containerGO = containerGO;
				newCardListItem.container = newContainer;
				
				newCardListItemGO.transform.parent = containerGO.transform;
				newCardListItemGO.transform.localPosition = Vector3.zero;
				newContainer.AddChild(newCardListItemGO);
				
				// Re-sorted for the same reason as the deck insert, so the row lands at the index
				// a rebuild would give it.
				SortCardDict(ref _cardsInLibrary, _currentSortOrder);
				
				// have to find the new index, since we've sorted it
				index = 0;
				foreach (var kvp in _cardsInLibrary) {
					if (kvp.Key.cardName == combatCard.card.cardName) {
						break;
					}
					index++;
				}
				combatCardLibraryScrollList.InsertItem(newContainer, index);
				existingContainer = newContainer;
				
				newCardListItem.Show();

			} else {
				CombatCardListItem existingCardListItem = existingContainer.GetComponentInChildren<CombatCardListItem>();
				existingCardListItem.HowMany(existingCardListItem.qty + 1);
			}
			
			if (index < 3) {
				combatCardLibraryScrollList.ScrollListTo(0);	
			} else {
				combatCardLibraryScrollList.ScrollToItem(existingContainer, 0f);
			}
			
			for (int i = 0; i < combatCardLibraryScrollList.Count; i++) {
				UIListItemContainer container2 = (UIListItemContainer)combatCardLibraryScrollList.GetItem(i);
				if (container2 != null) {
					CombatCardListItem combatCardListItem2 = container2.gameObject.GetComponentInChildren<CombatCardListItem>();
					if (combatCardListItem2 != null) {
						combatCardListItem2.CheckVisibility();
					}
				}
			}
			
		} else {
			Debug.LogWarning("combatCard not in library list or deck list");
		}

		// Writing the labels keeps them as the store for the next transfer.
		deckStatsOffensiveCountLabel.Text = offensiveCount.ToString();
		deckStatsPushCountLabel.Text = pushCount.ToString();
		deckStatsTacticCountLabel.Text = tacticCount.ToString();
		deckStatsTotalCountLabel.Text = totalCount.ToString();

	}
	
	/// <summary>
	/// Handles only tap events on numeral buttons. Library to deck is allowed while the deck list
	/// has fewer than 9 rows; deck to library always goes through. Both directions update the two
	/// dictionaries and then rebuild both numeral lists.
	/// </summary>
	public void NumeralCardButtonDelegate (ref POINTER_INFO ptr) {
		
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
						
			UIButton button = (UIButton)ptr.targetObj;

			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardTransfer);

			int numeralValue = -1;
			// TryParse replaces the -1 with 0 when the button text is not a number.
			int.TryParse(button.Text, out numeralValue);
			
			if (button.transform.parent.parent.parent.gameObject == numeralLibraryScrollList.gameObject) {
				
				// The deck list has one row per copy, so this caps the deck at 9 numerals in
				// total. Example: {3:2, 5:1} is 3 rows, leaving room for 6 more.
				if (numeralDeckScrollList.Count < 9) {
					
					if (_numeralsInDeck.ContainsKey(numeralValue)) {
						_numeralsInDeck[numeralValue]++;
					} else {
						_numeralsInDeck[numeralValue] = 1;
					}
					
					if (_numeralsInLibrary.ContainsKey(numeralValue)) {
						_numeralsInLibrary[numeralValue]--;
						if (_numeralsInLibrary[numeralValue] <= 0) {
							_numeralsInLibrary.Remove(numeralValue);
						}
					} else {
						Debug.LogWarning("tried to remove a numeral from the library that doesn't exist in the library");
					}
					RebuildNumeralLists();
				}
				
			} else if (button.transform.parent.parent.parent.gameObject == numeralDeckScrollList.gameObject) {
				
				if (_numeralsInLibrary.ContainsKey(numeralValue)) {
					_numeralsInLibrary[numeralValue]++;
				} else {
					_numeralsInLibrary[numeralValue] = 1;
				}
					
				if (_numeralsInDeck.ContainsKey(numeralValue)) {
					_numeralsInDeck[numeralValue]--;
					if (_numeralsInDeck[numeralValue] <= 0) {
						_numeralsInDeck.Remove(numeralValue);
					}
				} else {
					Debug.LogWarning("tried to remove a numeral from the deck that doesn't exist in the deck");
				}
				RebuildNumeralLists();
				
			} else {
				
				Debug.LogWarning ("numeralButton not in library list or deck list");
				
			}
			
		}
		
	}

	/// <summary>
	/// Scans rows in order and returns the first whose list item has this cardName, with its
	/// position; if none matches it returns null with index 0. Every container is expected to hold
	/// a CombatCardListItem.
	/// </summary>
	private UIListItemContainer FindContainerByCardName(UIScrollList scrollList, string cardName, out int index) {
		
		for (int i = 0; i < scrollList.Count; i++) {
			UIListItemContainer container = (UIListItemContainer)scrollList.GetItem(i);
			CombatCardListItem cli = container.GetComponentInChildren<CombatCardListItem>();
			if (cli.cardName == cardName) {
				index = i;
				return container;
			}
		}
		
		index = 0;
		return null;
	}

	/// <summary>
	/// Returns the NumeralCardListItem of the first row whose first child button has this text, or
	/// null when no row matches.
	/// </summary>
	private NumeralCardListItem FindContainerByNumeral(UIScrollList scrollList, string numeral) {
		
		for (int i = 0; i < scrollList.Count; i++) {
			UIListItemContainer container = (UIListItemContainer)scrollList.GetItem(i);
			UIButton cardTextButton = container.GetComponentInChildren<UIButton>();
			if (cardTextButton.Text == numeral) {
				return container.GetComponent<NumeralCardListItem>();
			}
		}
		
		return null;
	}

	/// <summary>
	/// Moves the overview on by one step and saves it each time, so a restarted editor resumes at
	/// the same step. Within 7 it hides the previous sprite and shows the current one. Example:
	/// step 3 becomes 4, hiding sprite 2 and showing sprite 3. Once the step passes 7, ShowLoop
	/// stops waiting.
	/// </summary>
	public void OverviewNext() {
		
		_overviewStep++;
		The.One.persistenceMgr.deckEditorOverviewStep = _overviewStep;
		The.One.persistenceMgr.SavePrefs();
		
		if (_overviewStep <= 7) {
			
			if (_overviewStep >= 2) {
				overviewSprites[_overviewStep - 2].gameObject.SetActive(false);
			}
			
			overviewSprites[_overviewStep - 1].gameObject.SetActive(true);
		}
		
	}
	
	/// <summary>
	/// Parent objects moved on or off screen as whole groups to switch between the card view and
	/// the numeral view.
	/// </summary>
	public GameObject LibraryStuffAnchor, DeckStuffAnchor;
	public GameObject NumberLibraryStuffAnchor, NumberDeckStuffAnchor;

}
