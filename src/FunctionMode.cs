/// <summary>Debug tap modes read from The.One.functionMode in TroopSprite.Clicked.</summary>
public enum FunctionMode
{
	None,
	SwitcharooTroops, INeedThus, INeedStructure, INeedVehicle, INeedMutate, INeedTactician,
}
