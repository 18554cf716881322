/// <summary>Only used as a Card property type; no value is named anywhere.</summary>
public enum TacticTargetType { }
