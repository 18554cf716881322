/// <summary>Enemy commanders. (int) indexes the debrief portrait arrays; 2..6 are the regular
/// opponents that the credits pick from. Hate is the player-sprite commander of the ending,
/// apart from HateBit.</summary>
public enum EnemyCommander
{
	NotSet, SgtSlam, Fancybot, Stardog, CplKrak, Cytosinor, SgtBlok, Cosblast, Uracillon,
	HateBit, ShadowNerd, Hate,
}
