/// <summary>Sides of a battle. Cast to/from int: None = 0, BlueTeam = 1, YellowTeam = 2
/// (TurnManager keys currentTurnCounts by (int)team and stores (int)team in saves).</summary>
public enum Team { None = 0, BlueTeam = 1, YellowTeam = 2 }
