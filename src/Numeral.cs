using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One numeral card in the calculator's grid. Its button shows the value; a tap hands it to the
/// calculator, which marks it tapped while it is part of the value being built and used once that
/// value has paid for a card.
/// </summary>
public class Numeral : MonoBehaviour
{
	public UIButton button;
	public CalculatorLogic calculatorLogic;
	private float _width;
	private float _height;

	public int value { get; set; }
	public bool isTapped { get; set; }
	public bool isUsed { get; set; }

	public float width {
		get { return _width; }
		set {
			_width = value;
			button.width = _width;
			button.UpdateCamera();
		}
	}

	public float height {
		get { return _height; }
		set {
			_height = value;
			button.height = _height;
			button.UpdateCamera();
		}
	}

	public void Tapped() {
		calculatorLogic.NumeralTapped(this);
	}

	/// <summary>
	/// Shows the value, hides the card once used or when the deck left this slot empty, and shows
	/// a tapped card in its active state.
	/// </summary>
	public void Refresh(bool dealt, bool enabled) {
		gameObject.SetActive(dealt && !isUsed);
		button.Text = value.ToString();
		button.controlIsEnabled = enabled;
		if (enabled) {
			button.SetControlState(isTapped ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
		}
	}
}
