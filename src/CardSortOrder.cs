/// <summary>DeckEditor cycles (int)0..3 through it; Reset selects Role.</summary>
public enum CardSortOrder { Role, Type, Alpha, Cost }
