/// <summary>
/// None is 0 and so the default of an unset field of this type; Numeral is the last value, 4.
/// </summary>
public enum CardRarity { None, Common, Rare, SuperRare, Numeral }
