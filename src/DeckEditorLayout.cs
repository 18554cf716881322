using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fits the deck editor to the screen: the library and deck strips span its whole width, and are
/// as tall as a card row with its stacked copies.
/// </summary>
public class DeckEditorLayout : MonoBehaviour
{
	/// <summary>Backgrounds of the library and deck strips; the numeral editor hides them.</summary>
	public PackedSprite LibrarySliderBackground;
	public PackedSprite DeckSliderBackground;

	/// <summary>Room above and below a card for the copies stacked behind it.</summary>
	private const float _sliderMargin = 30f;

	public void InitLayout()
	{
		float width = The.One.mainCamera.screenWidthMagnified;
		float height = The.One.mainCamera.cardHeight + _sliderMargin;
		LibrarySliderBackground.SetSize(width, height);
		DeckSliderBackground.SetSize(width, height);
	}
}
