/// <summary>Only used as a Card property type; no value is spelled in src.</summary>
public enum TacticTargetType { }
