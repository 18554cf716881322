// The tutorial's objects in the battle prefab: the line of the step under way, over the board.
using UnityEngine;

public static partial class Scene
{
	/// <summary>The tutorial manager's hint label (BuildBattlePrefab calls it once BattleMgr's
	/// fields are wired).</summary>
	static void BuildTutorial(BattleMgr battleMgr)
	{
		TutorialMgr tutorial = Fill(battleMgr.tutorialMgr);
		tutorial.hintLabel.transform.localPosition = new Vector3(0f, 0f, -65f);
		Util.MoveOffParent(tutorial.hintLabel.gameObject);
	}
}
