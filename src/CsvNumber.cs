using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One row of the numerals CSV as loaded by CsvMgr.</summary>
public class CsvNumber
{
	public string number;
	/// <summary>The commander whose victories can drop the numeral.</summary>
	public string owner;
	/// <summary>Rare or SuperRare, as the numeral drop rolls.</summary>
	public CardRarity rarity;
}
