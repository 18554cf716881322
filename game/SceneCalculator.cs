// The calculator: its logic and value label, the nine numerals on the numbers grid's projectors,
// the bonus banners, and the dashboard's operator and clear buttons wired to it.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	static partial void BuildCalculator(BattleMgr battleMgr)
	{
		DashboardRight right = battleMgr.dashboardRight;
		CardHandNumbers numbers = right.dashboardBottom.cardHandNumbers;
		CalculatorLogic calcLogic = Child<CalculatorLogic>(battleMgr.gameObject, "CalculatorLogic");
		calcLogic.cardHandNumbers = numbers;
		calcLogic.valueLabel = Child<SpriteText>(numbers.gameObject, "valueLabel");
		calcLogic.valueLabel.transform.localPosition = new Vector3(4f, 4f, -20f);
		battleMgr.calcLogic = calcLogic;

		// DashboardRight.Start points the clear button at ClearTapped. The operators toggle: the
		// normal button selects, the selected one switches back off.
		right.calculatorLogic = calcLogic;
		right.clearButton.calculatorLogic = calcLogic;
		foreach (DashboardButton button in new DashboardButton[] { right.addButton, right.subtractButton, right.multiplyButton })
		{
			button.calculatorLogic = calcLogic;
			Wire(button.uiButton, button, "Tapped");
			Wire(button.uiButtonSelected, button, "ActiveTapped");
		}

		// Each numeral card sits on its projector, which the grid's layout places.
		numbers.numerals = new List<Numeral>();
		for (int i = 0; i < 9; i++)
		{
			Numeral numeral = Child<Numeral>(numbers.projectors[i].gameObject, "Numeral" + i);
			numeral.transform.localPosition = new Vector3(0f, 0f, -1f);
			numeral.calculatorLogic = calcLogic;
			numeral.button = Wire(numeral.gameObject.AddComponent<UIButton>(), numeral, "Tapped");
			numbers.numerals.Add(numeral);
		}
		numbers.calculordBonusButton.Text = "CALCULORD!";
		numbers.doubleCalculordBonusButton.Text = "DOUBLE CALCULORD!";
	}
}
