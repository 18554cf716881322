using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Deck editor layout helper.</summary>
public class DeckEditorLayout : MonoBehaviour
{
	// Only `.gameObject.SetActive(bool)` is used. The fields have no "GO" suffix (DeckEditor names
	// its GameObject fields ...GO), so a component is likely; PackedSprite is a guess.
	public PackedSprite LibrarySliderBackground;
	public PackedSprite DeckSliderBackground;
	public void InitLayout()
	{
		throw new NotImplementedException("DeckEditorLayout.InitLayout: Deck editor");
	}
}
