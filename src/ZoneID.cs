/// <summary>Zones along a lane, 0..20 from the blue base to the yellow base. Blue advances
/// towards higher numbers (RightNeighbor), yellow towards lower ones.</summary>
public enum ZoneID
{
	BlueBase = 0,
	BlueTube = 1,
	Blue8, Blue7, Blue6, Blue5, Blue4, Blue3, Blue2, Blue1,
	Midway = 10,
	Yellow1, Yellow2, Yellow3, Yellow4, Yellow5, Yellow6, Yellow7, Yellow8,
	YellowTube = 19,
	YellowBase = 20,
}
