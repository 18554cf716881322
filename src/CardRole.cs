/// <summary>
/// None is 0, the default of an unset field of this type; the other roles number from 1 in the
/// order listed.
/// </summary>
public enum CardRole { None, Offensive, Push, Tactic, Structure }
