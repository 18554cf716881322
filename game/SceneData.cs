// The scene's game data and player record managers.
using UnityEngine;

public static partial class Scene
{
	static partial void BuildData()
	{
		the.csvMgr = Add<CsvMgr>("CsvMgr");
		the.persistenceMgr = Add<PersistenceMgr>("PersistenceMgr");
		the.deckMgr = Add<DeckMgr>("DeckMgr");
		the.xpMgr = Add<XPMgr>("XPMgr");
		the.medalMgr = Add<MedalMgr>("MedalMgr");
	}
}
