/// <summary>Holder of AI-related enums used by Card and CardHandYellow. The name `AI` is also
/// the name of the BattleMgr property of type PlayerAI (The.One.battleMgr.AI).</summary>
public class AI
{
	/// <summary>Cast from the ints 0..10 in CardHandYellow.Reset; no value is spelled in src.</summary>
	public enum HandPriority { P0, P1, P2, P3, P4, P5, P6, P7, P8, P9, P10 }
	/// <summary>Dictionary key type in Card.lanePriorities; no value is spelled in src.</summary>
	public enum LanePriority { }
}
