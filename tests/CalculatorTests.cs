/*
 * Drives the battle calculator through tap commands passed to StartTests.Run, then checks
 * CalculatorLogic's value label, its counters and which numerals are still on the dashboard. Most
 * tests start with BlueDeployment, which boots fresh, loads the starter numerals and puts the turn
 * manager at blue's deployment so numeral taps are accepted. The test that plays a card starts a
 * full battle instead. Enter turns values and operator symbols into tap paths, and Shown reads the
 * printed hierarchy to tell whether a numeral is still on screen. State lives on The.One, so every
 * test rebuilds it through Boot rather than relying on anything the constructor sets.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The calculator in the battle as the scene builds it: blue's deployment with the starter
/// numerals 1..9 (Numeral0 holds 1 ... Numeral8 holds 9), driven by typed taps.
/// </summary>
public class CalculatorTests
{
	/// <summary>
	/// Prefix for numeral taps: Enter appends "projector{i}/Numeral{i}", so each numeral sits under
	/// its own projector.
	/// </summary>
	const string Numbers = "Battle/Dashboard/DashboardBottom/CardHandNumbers/";
	/// <summary>
	/// Operator and clear buttons hang here; each has a uiButton child in its idle state and a
	/// uiButtonSelected child while it is chosen.
	/// </summary>
	const string Right = "Battle/Dashboard/DashboardRight/";

	/// <summary>
	/// Set only by BlueDeployment; the full-battle test reads The.One into locals instead.
	/// </summary>
	BattleMgr _battleMgr;
	CalculatorLogic _calc;

	/// <summary>The battle on screen at blue's deployment, without the rest of a battle's start.</summary>
	void BlueDeployment()
	{
		Boot.Fresh();
		_battleMgr = The.One.battleMgr;
		_calc = _battleMgr.calcLogic;
		// The layout is built before the battle object is centred and before any numeral is loaded
		// into it.
		_battleMgr.InitLayout();
		Util.CenterOnScreen(_battleMgr.gameObject);
		// Reset runs before the deck loads, so the starter numerals go into a cleared calculator.
		_calc.Reset();
		// LoadCSVDeck is a coroutine started on the calculator itself; the wait at the end of this
		// method gives it time to finish.
		_calc.StartCoroutine(_calc.LoadCSVDeck("STARTER NUMERALS"));
		// No real turn starts here, so the team and phase are set by hand and
		// TurnStartedEventHandler is then called directly; with yellow as the current team the
		// same handler leaves numeral taps disabled.
		_battleMgr.turnMgr.currentTeam = Team.BlueTeam;
		_battleMgr.turnMgr.phase = TurnManager.Phase.Deployment;
		_calc.TurnStartedEventHandler();
		// Without EnableAll the dashboard buttons would not take the taps that Enter sends.
		_battleMgr.dashboard.EnableAll();
		Program.Wait(0.5f);
	}

	static string Run(params string[] commands)
	{
		// The returned text is the command log; tests look in it for "ignored" and "disabled".
		return StartTests.Run(commands);
	}

	/// <summary>Taps the numerals holding these values, with an operator ("+", "-", "x") between.</summary>
	static string Enter(params string[] keys)
	{
		return Run(keys.Select(key =>
		{
			// Only "+", "-" and "x" map to buttons; any other key is read as a numeral value.
			string op = key == "+" ? "addButton" : key == "-" ? "subtractButton" : key == "x" ? "multiplyButton" : null;
			// The numeral holding value v sits at index v − 1; operators never use i.
			int i = op == null ? int.Parse(key) - 1 : 0;
			// Example: "5" gives i = 4 and taps ".../projector4/Numeral4"; "x" taps
			// ".../multiplyButton/uiButton".
			return op != null ? "tap " + Right + op + "/uiButton" : "tap " + Numbers + "projector" + i + "/Numeral" + i;
		}).ToArray());
	}

	static bool Shown(int value)
	{
		// "show" prints the hierarchy; a numeral still shown appears as its path, two spaces, then
		// its quoted value. Shown(3) therefore searches for /Numeral2  "3", and a spent numeral
		// gives no match.
		return Run("show " + Numbers.TrimEnd('/')).Contains("/Numeral" + (value - 1) + "  \"" + value + "\"");
	}

	CombatCard DealOneCard()
	{
		// The card pile is loaded as a coroutine and given 0.2 s, Deal gets 3 s of engine time,
		// and then the cards are enabled so a tap can select them.
		_battleMgr.cardPileMgr.StartCoroutine(_battleMgr.cardPileMgr.LoadCSVDeck("STARTER DECK", Team.BlueTeam));
		Program.Wait(0.2f);
		_battleMgr.cardHand.StartCoroutine(_battleMgr.cardHand.Deal());
		Program.Wait(3f);
		_battleMgr.cardHand.EnableAllCards();
		return _battleMgr.cardHand.GetComponentInChildren<CombatCard>();
	}

	[Fact]
	public void PayingTheCostFromTheDashboardPlaysTheCard()
	{
		// A real battle with turbo on, run up to blue's first turn, so the whole deployment path
		// is exercised.
		Boot.StartBattle(EnemyCommander.Fancybot, true);
		Boot.RunUntil(Boot.IsPlayersTurn);
		BattleMgr battleMgr = The.One.battleMgr;
		CalculatorLogic calc = battleMgr.calcLogic;
		// Taking a card that costs at most 8 keeps cost + 1 within the starter numerals 1..9.
		CombatCard combatCard = Boot.CardsInHand().First(c => c.card.cost <= 8);
		int cost = combatCard.card.cost;
		string cardPath = EngineLoop.PathOf(combatCard.button.gameObject);

		// Example: cost 3 taps 4, minus, then 1, which leaves the value 3 and lets the card be
		// paid.
		Enter((cost + 1).ToString(), "-", "1");
		Assert.Equal(cost.ToString(), calc.valueLabel.Text);
		Run("tap " + cardPath);
		Assert.Equal(combatCard.gameObject, battleMgr.cardPileMgr.selectedCardGO);
		// Deploying to lane A plays the card; the run ends once the selection clears and it is
		// blue's turn again.
		Run("tap Battle/DeploymentMgr/laneAButton");
		Boot.RunUntil(() => battleMgr.cardPileMgr.selectedCardGO == null && Boot.IsPlayersTurn());

		Assert.DoesNotContain(combatCard, Boot.CardsInHand());
		// The two spent numerals, 1 and cost + 1, leave the hand and 2 stays; paying the card
		// empties the value label.
		Assert.False(Shown(1));
		Assert.False(Shown(cost + 1));
		Assert.True(Shown(2));
		Assert.Equal(2, calc.numeralsUsedThisTurn);
		Assert.Equal("", calc.valueLabel.Text);
	}

	/// <summary>
	/// Each row is a op b = expected; the row 2 − 5 shows that a value can go negative.
	/// </summary>
	[Theory]
	[InlineData("5", "+", "2", 7)]
	[InlineData("5", "-", "2", 3)]
	[InlineData("2", "-", "5", -3)]
	[InlineData("5", "x", "2", 10)]
	public void EachOperatorCombinesTheValueWithTheNextNumeral(string a, string op, string b, int expected)
	{
		BlueDeployment();
		Enter(a, op);
		// After the operator the label shows the value, a space and the operator symbol.
		Assert.Equal(a + " " + op, _calc.valueLabel.Text);
		Enter(b);
		Assert.Equal(expected.ToString(), _calc.valueLabel.Text);
		Assert.True(_calc.Pays(expected));
		DashboardRight right = _battleMgr.dashboardRight;
		// Once the next numeral arrives, no operator is left selected.
		Assert.All(new[] { right.addButton, right.subtractButton, right.multiplyButton }, button => Assert.False(button.uiButtonSelected.gameObject.activeSelf));
	}

	[Fact]
	public void OperatorsApplyLeftToRightAsEachNumeralComesIn()
	{
		BlueDeployment();
		// Applied in order: 2 + 3 = 5, × 4 = 20, − 6 = 14. Usual operator precedence would give 8.
		Enter("2", "+", "3", "x", "4", "-", "6");
		Assert.Equal("14", _calc.valueLabel.Text);
	}

	[Fact]
	public void AnOperatorNeedsANumeralBeforeItAndTheNextNumeralNeedsAnOperator()
	{
		BlueDeployment();
		DashboardRight right = _battleMgr.dashboardRight;
		// An operator on an empty value is not taken: the add button stays in its idle state.
		Enter("+");
		Assert.True(right.addButton.uiButton.gameObject.activeSelf);
		Assert.Equal("", _calc.valueLabel.Text);

		// The second numeral has no operator before it, so it is ignored and the label stays "5".
		Enter("5", "3");
		Assert.Equal("5", _calc.valueLabel.Text);
		// A second operator replaces the first, and the add button goes back to its idle state.
		Enter("+", "x");
		Assert.Equal("5 x", _calc.valueLabel.Text);
		Assert.True(right.addButton.uiButton.gameObject.activeSelf);
		// Tapping the selected operator again withdraws it.
		Run("tap " + Right + "multiplyButton/uiButtonSelected");
		Assert.Equal("5", _calc.valueLabel.Text);
		// 3 wants an operator first; 5 is already in the value.
		Enter("3", "-", "5");
		// The "-" is accepted between the two ignored numerals.
		Assert.Equal("5 -", _calc.valueLabel.Text);
	}

	[Fact]
	public void ClearDropsTheValueAndFreesItsNumerals()
	{
		BlueDeployment();
		The.One.medalMgr.isPerfectionist = true;
		// Clearing an empty value leaves the perfectionist flag set.
		Run("tap " + Right + "clearButton/uiButton");
		Assert.True(The.One.medalMgr.isPerfectionist);

		Enter("4", "+");
		// Clearing a real value empties the label, resets the operators and drops the
		// perfectionist flag.
		Run("tap " + Right + "clearButton/uiButton");
		Assert.Equal("", _calc.valueLabel.Text);
		Assert.True(_battleMgr.dashboardRight.addButton.uiButton.gameObject.activeSelf);
		Assert.False(The.One.medalMgr.isPerfectionist);
		// The cleared value pays nothing, and numeral 4 can be tapped again.
		Assert.False(_calc.Pays(4));
		Enter("4");
		Assert.Equal("4", _calc.valueLabel.Text);
	}

	[Fact]
	public void AValueOtherThanTheCostPaysNoCardUnlessPayAnyNumeralIsOn()
	{
		BlueDeployment();
		CombatCard combatCard = DealOneCard();
		string cardPath = EngineLoop.PathOf(combatCard.button.gameObject);
		// With no value, tapping the card does not select it.
		Run("tap " + cardPath, "wait 1");
		Assert.Null(_battleMgr.cardPileMgr.selectedCardGO);

		Enter((combatCard.card.cost + 1).ToString());
		Run("tap " + cardPath, "wait 1");
		Assert.Null(_battleMgr.cardPileMgr.selectedCardGO);
		Assert.Equal((combatCard.card.cost + 1).ToString(), _calc.valueLabel.Text);

		// With payAnyNumeral on, the same non-matching value does select the card.
		The.One.persistenceMgr.payAnyNumeral = true;
		Run("tap " + cardPath);
		Assert.Equal(combatCard.gameObject, _battleMgr.cardPileMgr.selectedCardGO);
	}

	[Fact]
	public void SpentNumeralsStayUsedUntilBluesTurnEnds()
	{
		BlueDeployment();
		Enter("3", "+", "4");
		// The handler is called directly with an empty Card, so the value is spent without
		// deploying anything.
		_calc.CardSuccessfullyUsedEventHandler(new Card());
		Assert.False(Shown(3));
		Assert.False(Shown(4));
		// A spent numeral cannot be tapped again this turn.
		Assert.Contains("ignored", Enter("3"));
		Assert.Equal("", _calc.valueLabel.Text);
		Assert.Equal(2, _calc.numeralsUsedThisTurn);

		// ResetAllNumerals shows the numerals again and sets the used count back to zero.
		_calc.ResetAllNumerals();
		Assert.True(Shown(3));
		Assert.Equal(0, _calc.numeralsUsedThisTurn);
		// When yellow's turn starts, blue's numerals are disabled.
		_battleMgr.turnMgr.currentTeam = Team.YellowTeam;
		_calc.TurnStartedEventHandler();
		Assert.Contains("disabled", Enter("3"));
	}

	/// <summary>Spends every numeral on one card: 1 + 2 + ... + 9.</summary>
	void SpendAll()
	{
		// All nine numerals are chained with "+", so the value is 45 and the whole hand is spent.
		Enter("1", "+", "2", "+", "3", "+", "4", "+", "5", "+", "6", "+", "7", "+", "8", "+", "9");
		Assert.Equal("45", _calc.valueLabel.Text);
		_calc.CardSuccessfullyUsedEventHandler(new Card());
	}

	[Fact]
	public void AValuePastTheCalculatorSizeIsRefusedUntilTheCalculordBonus()
	{
		BlueDeployment();
		// 9 × 8 = 72 is accepted but × 7 = 504 is refused, so the label keeps "72 x".
		Enter("9", "x", "8", "x", "7");
		Assert.Equal("72 x", _calc.valueLabel.Text);
		// Clearing frees 9 and 8, so SpendAll can use all nine.
		Run("tap " + Right + "clearButton/uiButton");

		// Spending every numeral earns the calculord bonus, after which 504 is accepted.
		SpendAll();
		Enter("9", "x", "8", "x", "7");
		Assert.Equal("504", _calc.valueLabel.Text);
	}

	[Fact]
	public void UsingEveryNumeralDealsThemAgainThenEarnsTheDoubleBonus()
	{
		BlueDeployment();
		CardHandNumbers numbers = _calc.cardHandNumbers;
		SpendAll();
		// The first full spend deals 1..9 again and shows the calculord bonus button.
		Assert.True(Shown(1) && Shown(9));
		Assert.True(numbers.calculordBonusButton.gameObject.activeSelf);
		Assert.False(_battleMgr.bonusMgr.doubleCalculordBonus);

		// The second full spend does not deal the numerals again: 18 are used and the double bonus
		// turns on.
		SpendAll();
		Assert.False(Shown(1) || Shown(9));
		Assert.Equal(18, _calc.numeralsUsedThisTurn);
		Assert.True(_battleMgr.bonusMgr.doubleCalculordBonus);
		Assert.True(numbers.doubleCalculordBonusButton.gameObject.activeSelf);
		// The double-bonus button hides again within 2 s of engine time.
		Run("wait 2");
		Assert.False(numbers.doubleCalculordBonusButton.gameObject.activeSelf);
	}

	/// <summary>
	/// The score counts a card that empties the hand before the calculator counts its numerals,
	/// as the deployment and the tactics call them.
	/// </summary>
	[Fact]
	public void EmptyingTheHandEarnsTheStarNerdBonusAndAfterEighteenNumeralsTheDoubleToo()
	{
		BlueDeployment();
		ScoreManager scoreMgr = _battleMgr.scoreMgr;
		// Each pass the score handler runs before the calculator's. After pass 1 the score is 50;
		// after pass 2 it is 50 + 50 + 100 = 200, the 100 coming only once eighteen numerals are
		// used.
		for (int calculator = 1; calculator <= 2; calculator++)
		{
			Enter("1", "+", "2", "+", "3", "+", "4", "+", "5", "+", "6", "+", "7", "+", "8", "+", "9");
			scoreMgr.CardSuccessfullyUsedEventHandler(new Card());
			_calc.CardSuccessfullyUsedEventHandler(new Card());
			Assert.Equal(calculator == 1 ? 50 : 50 + 50 + 100, scoreMgr.currentScore);
		}
	}

	[Fact]
	public void RestoreStateReadsBackWhatSaveStateWrote()
	{
		BlueDeployment();
		// After SpendAll (9 used, bonus on) and 1 + 2, the count is 11, with 1 and 2 spent.
		SpendAll();
		Enter("1", "+", "2");
		_calc.CardSuccessfullyUsedEventHandler(new Card());
		using (ES2Writer writer = ES2Writer.Create("calc.txt"))
		{
			_calc.SaveState(writer);
			// Save is called inside the using block, before the writer is disposed.
			writer.Save();
		}
		// Reset wipes the calculator, so whatever holds afterwards must come from RestoreState.
		_calc.Reset();
		using (ES2Reader reader = ES2Reader.Create("calc.txt"))
		{
			_calc.RestoreState(reader);
		}

		Assert.Equal(11, _calc.numeralsUsedThisTurn);
		Assert.False(Shown(1) || Shown(2));
		// 504 being accepted shows that the calculord bonus came back with the saved state.
		Enter("9", "x", "8", "x", "7");
		Assert.Equal("504", _calc.valueLabel.Text);
	}
}
