/// <summary>Holder of AI-related enums used by Card and CardHandYellow. The name `AI` is also
/// the name of the BattleMgr property of type PlayerAI (The.One.battleMgr.AI).</summary>
public class AI
{
	/// <summary>Cast from the ints 0..10 in CardHandYellow.Reset; the yellow AI tries the lower
	/// buckets first.</summary>
	public enum HandPriority { P0, P1, P2, P3, P4, P5, P6, P7, P8, P9, P10 }

	/// <summary>
	/// A key in one of a card's lane rules (Card.lanePriorities); the value names a count from
	/// UtilAI.GetLaneStats. A rule keeps the lanes that have some (With) or none (Without) of
	/// each named count, then those where a count is highest (Most) or lowest (Fewest). The rules
	/// are tried in list order and the first that leaves a lane wins.
	/// </summary>
	public enum LanePriority { With, Without, Most, Fewest }
}
