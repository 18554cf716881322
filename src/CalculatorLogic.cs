using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The numeral calculator. The blue player taps numerals and the + - x operators to build a value;
/// a card in hand whose cost equals it can be played, and the numerals that built it are used up
/// for the turn. The value is worked out left to right as each numeral comes in, so 2 + 3 x 4 is
/// 20, and it may not pass the level's calculator size. Using every numeral earns the calculord
/// bonus, which deals them all again and allows the calculord size; using them all a second time
/// earns the double calculord bonus.
/// </summary>
public class CalculatorLogic : MonoBehaviour
{
	public CardHandNumbers cardHandNumbers;
	public SpriteText valueLabel;

	public int numeralsUsedThisTurn;

	private int _numeralCount;
	/// <summary>Every numeral was used once this turn and dealt again.</summary>
	private bool _isCalculord;
	private bool _numeralsEnabled;
	private int _value;
	private int _tappedCount;
	/// <summary>Numerals tapped for the value being built (those paying the card being played).</summary>
	public int tappedCount { get { return _tappedCount; } }
	private DashboardButton _operatorButton;

	/// <summary>True when the value built equals the cost, or the dev option lets any value pay.</summary>
	public bool Pays(int cost) {
		return The.One.persistenceMgr.payAnyNumeral || (_tappedCount > 0 && _value == cost);
	}

	/// <summary>The largest value the calculator holds (either sign): the level's size, larger after the calculord bonus.</summary>
	private int maxCalcSize {
		get { return _isCalculord ? The.One.xpMgr.levelInfo.maxCalcSizeCalculord : The.One.xpMgr.levelInfo.maxCalcSize; }
	}

	public void Reset() {
		StopAllCoroutines();
		_numeralCount = 0;
		_numeralsEnabled = false;
		cardHandNumbers.calculordBonusButton.gameObject.SetActive(false);
		cardHandNumbers.doubleCalculordBonusButton.gameObject.SetActive(false);
		ResetAllNumerals();
	}

	#region ES2 Serialization

	public void SaveState(ES2Writer writer) {
		List<int> values = new List<int>();
		List<int> used = new List<int>();
		for (int i = 0; i < _numeralCount; i++) {
			values.Add(cardHandNumbers.numerals[i].value);
			used.Add(cardHandNumbers.numerals[i].isUsed ? 1 : 0);
		}
		writer.Write(values, "cl-vals");
		writer.Write(used, "cl-used");
		writer.Write(numeralsUsedThisTurn, "cl-nutt");
		writer.Write(_isCalculord, "cl-iscl");
	}

	public void RestoreState(ES2Reader reader) {
		List<int> values = reader.ReadList<int>("cl-vals");
		List<int> used = reader.ReadList<int>("cl-used");
		numeralsUsedThisTurn = reader.Read<int>("cl-nutt");
		_isCalculord = reader.Read<bool>("cl-iscl");
		Deal(values);
		for (int i = 0; i < _numeralCount; i++) {
			cardHandNumbers.numerals[i].isUsed = used[i] == 1;
		}
		// The turn read back before this resumes: blue's numerals take taps again.
		TurnStartedEventHandler();
	}

	#endregion ES2 Serialization

	public IEnumerator LoadCSVDeck(string deckName) {
		while (!The.One.csvMgr.isReady) {
			yield return null;
		}
		List<int> values = new List<int>();
		foreach (string numeral in The.One.csvMgr.GetDeck(deckName)) {
			values.Add(int.Parse(numeral));
		}
		Deal(values);
	}

	/// <summary>
	/// The deck is stored as value to copies; each copy takes a slot, lowest value first.
	/// </summary>
	public void LoadPlayerPrefDeck(string deckName) {
		List<int> values = new List<int>();
		foreach (KeyValuePair<int, int> kvp in The.One.deckMgr.LoadDeckAsIntDict(deckName).SortByKey()) {
			for (int i = 0; i < kvp.Value; i++) {
				values.Add(kvp.Key);
			}
		}
		Deal(values);
	}

	/// <summary>
	/// Puts one value on each numeral, row by row from the top-left; slots past the deck stay
	/// empty and numerals past the grid are left out.
	/// </summary>
	private void Deal(List<int> values) {
		_numeralCount = Mathf.Min(values.Count, cardHandNumbers.numerals.Count);
		if (values.Count > _numeralCount) {
			Debug.LogWarning("numeral deck has " + values.Count + " numerals; the calculator holds " + _numeralCount);
		}
		for (int i = 0; i < _numeralCount; i++) {
			cardHandNumbers.numerals[i].value = values[i];
		}
		RefreshNumerals();
	}

	/// <summary>Numerals take taps only in blue's turn, and the on-rails tutorial turns them on itself.</summary>
	public void TurnStartedEventHandler() {
		if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && !The.One.gameMgr.isOnRailsTutorial) {
			EnableAllNumerals();
		} else {
			DisableAllNumerals();
		}
	}

	/// <summary>
	/// The tapped numerals paid for the card: they are used up until the next turn. Using the last
	/// of them earns the calculord bonus, and using them all again the double calculord bonus
	/// (BonusMgr counts it by the numerals used).
	/// </summary>
	public void CardSuccessfullyUsedEventHandler(Card card) {
		int spent = 0;
		foreach (Numeral numeral in cardHandNumbers.numerals) {
			if (numeral.isTapped) {
				numeral.isUsed = true;
				spent++;
			}
		}
		numeralsUsedThisTurn += spent;
		ClearSelection();

		if (spent > 0 && NumeralsLeft() == 0) {
			if (!_isCalculord) {
				_isCalculord = true;
				for (int i = 0; i < _numeralCount; i++) {
					cardHandNumbers.numerals[i].isUsed = false;
				}
				RefreshNumerals();
				StartCoroutine(ShowBonus(cardHandNumbers.calculordBonusButton));
			} else if (The.One.battleMgr.bonusMgr.doubleCalculordBonus) {
				StartCoroutine(ShowBonus(cardHandNumbers.doubleCalculordBonusButton));
			}
		}
	}

	/// <summary>Drops the value being built. Clearing a value the player built spoils a perfect battle.</summary>
	public void ClearTapped() {
		if (_tappedCount > 0 || _operatorButton != null) {
			The.One.medalMgr.isPerfectionist = false;
		}
		ClearSelection();
	}

	/// <summary>Ends blue's turn for the calculator: every numeral is back and the bonuses start over.</summary>
	public void ResetAllNumerals() {
		numeralsUsedThisTurn = 0;
		_isCalculord = false;
		foreach (Numeral numeral in cardHandNumbers.numerals) {
			numeral.isUsed = false;
		}
		ClearSelection();
	}

	public void EnableAllNumerals() {
		_numeralsEnabled = true;
		RefreshNumerals();
	}

	public void DisableAllNumerals() {
		_numeralsEnabled = false;
		RefreshNumerals();
	}

	/// <summary>
	/// Called after the button has switched its own state: a button now showing selected becomes
	/// the operator for the next numeral, replacing any other; one switched back off cancels it.
	/// An operator needs a numeral before it.
	/// </summary>
	public void OperatorButtonTapped(DashboardButton button) {
		bool selected = button.uiButtonSelected.gameObject.activeSelf;
		if (selected && _tappedCount == 0) {
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
			button.Deselect();
			return;
		}
		if (_operatorButton != null && _operatorButton != button) {
			_operatorButton.Deselect();
		}
		_operatorButton = selected ? button : null;
		RefreshLabel();
	}

	/// <summary>
	/// The first numeral starts the value; each later one needs an operator, which it uses up.
	/// Numerals already in the value, any that would take it past the calculator size, and taps
	/// outside blue's deployment or while a card is being played are refused.
	/// </summary>
	public void NumeralTapped(Numeral numeral) {
		DashboardRight dashboardRight = cardHandNumbers.dashboardRight;
		int result = numeral.value;
		if (_tappedCount > 0 && _operatorButton == dashboardRight.addButton) {
			result = _value + numeral.value;
		} else if (_tappedCount > 0 && _operatorButton == dashboardRight.subtractButton) {
			result = _value - numeral.value;
		} else if (_tappedCount > 0 && _operatorButton == dashboardRight.multiplyButton) {
			result = _value * numeral.value;
		}
		BattleMgr battleMgr = The.One.battleMgr;
		if (battleMgr.turnMgr.currentTeam != Team.BlueTeam || battleMgr.turnMgr.phase != TurnManager.Phase.Deployment
			|| battleMgr.cardPileMgr.selectedCardGO != null || numeral.isTapped || numeral.isUsed
			|| (_tappedCount > 0 && _operatorButton == null) || Mathf.Abs(result) > maxCalcSize) {
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
			return;
		}
		_value = result;
		if (_operatorButton != null) {
			_operatorButton.Deselect();
			_operatorButton = null;
		}
		numeral.isTapped = true;
		_tappedCount++;
		RefreshNumerals();
		RefreshLabel();
	}

	private void ClearSelection() {
		_value = 0;
		_tappedCount = 0;
		foreach (Numeral numeral in cardHandNumbers.numerals) {
			numeral.isTapped = false;
		}
		if (_operatorButton != null) {
			_operatorButton.Deselect();
			_operatorButton = null;
		}
		RefreshNumerals();
		RefreshLabel();
	}

	private int NumeralsLeft() {
		int left = 0;
		for (int i = 0; i < _numeralCount; i++) {
			if (!cardHandNumbers.numerals[i].isUsed) {
				left++;
			}
		}
		return left;
	}

	private void RefreshNumerals() {
		for (int i = 0; i < cardHandNumbers.numerals.Count; i++) {
			cardHandNumbers.numerals[i].Refresh(i < _numeralCount, _numeralsEnabled);
		}
	}

	/// <summary>Shows the value, followed by the operator waiting for its numeral.</summary>
	private void RefreshLabel() {
		if (_tappedCount == 0) {
			valueLabel.Text = string.Empty;
		} else if (_operatorButton != null) {
			valueLabel.Text = _value + " " + _operatorButton.labelGO.GetComponent<SpriteText>().Text;
		} else {
			valueLabel.Text = _value.ToString();
		}
	}

	private IEnumerator ShowBonus(UIButton bonusButton) {
		bonusButton.gameObject.SetActive(true);
		yield return new WaitForSeconds(The.One.persistenceMgr.isTurboMode ? 0.5f : 1.5f);
		bonusButton.gameObject.SetActive(false);
	}
}
