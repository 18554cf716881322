// The development build's tools: the battle debug overlay inside the battle, and the fixed test
// battle that the options' dev panel opens. Both act only when Debug.isDebugBuild (--dev).
using UnityEngine;

public static partial class Scene
{
	static partial void BuildDev()
	{
		GameObject battle = (GameObject)Resources.Load("Prefabs/Battle");
		BattleDebug battleDebug = Child<BattleDebug>(battle, "BattleDebug");
		battleDebug.transform.localPosition = new Vector3(0f, 0f, -60f);
		Fill(battleDebug);
		the.optionsMenu.battlefieldTests = new GameObject("BattlefieldTests").AddComponent<BattlefieldTests>();
	}
}
