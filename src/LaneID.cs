/// <summary>Battle lanes. A/B/C are cast from the ints 1..3 everywhere; LENGTH means "no lane /
/// all lanes" in Tactics.Execute; None is the unset value.</summary>
public enum LaneID { None = 0, A = 1, B = 2, C = 3, LENGTH = 4 }
