// The battle board: lanes and zones, the troop bucket, the lane sploder, the Tactics object's
// beams, runners and markers, and the "Prefabs/Troop" and "Prefabs/BombEffect" prefabs.
using UnityEngine;

public static partial class Scene
{
	static partial void BuildBattlefield(BattleMgr battleMgr)
	{
		Battlefield battlefield = Child<Battlefield>(battleMgr.gameObject, "Battlefield");
		battleMgr.battlefield = battlefield;
		battlefield.troopBucketGO = Child(battlefield.gameObject, "TroopBucket", typeof(GameObject)).gameObject;

		// Lanes A to C, each with its zones 0 (blue base) to 20 (yellow base), a Zone and a
		// BTButton on each.
		BattleLanes lanes = Child<BattleLanes>(battlefield.gameObject, "BattleLanes");
		battlefield.battleLanes = lanes;
		lanes.selectLaneSprite = Child<PackedSprite>(lanes.gameObject, "selectLaneSprite");
		GameObject[] laneGOs = new GameObject[(int)LaneID.LENGTH];
		for (int lane = 1; lane <= 3; ++lane)
		{
			laneGOs[lane] = Child(lanes.gameObject, "Lane" + (LaneID)lane, typeof(GameObject)).gameObject;
			for (int z = (int)ZoneID.BlueBase; z <= (int)ZoneID.YellowBase; ++z)
			{
				Zone zone = Child<Zone>(laneGOs[lane], ((ZoneID)z).ToString());
				zone.LaneID = (LaneID)lane;
				zone.ZoneID = (ZoneID)z;
				zone.gameObject.AddComponent<BTButton>();
				Fill(zone);
			}
		}

		// Lane-wide explosions, one sprite per lane.
		LaneSploder laneSploder = Child<LaneSploder>(battleMgr.gameObject, "LaneSploder");
		battleMgr.laneSploder = laneSploder;
		laneSploder.splodeSprites = new PackedSprite[(int)LaneID.LENGTH];
		for (int lane = 1; lane <= 3; ++lane)
		{
			laneSploder.splodeSprites[lane] = Child<PackedSprite>(laneSploder.gameObject, "Splode" + (LaneID)lane);
			laneSploder.splodeSprites[lane].gameObject.SetActive(false);
		}

		// Tactics: phaser beams run along each lane from the caster's tube; the width markers
		// sit on lane A's tubes, so a beam spans tube to tube.
		Tactics tactics = battleMgr.tactics;
		tactics.phasersBlue1 = new BTButton[(int)LaneID.LENGTH];
		tactics.phasersBlue2 = new BTButton[(int)LaneID.LENGTH];
		tactics.phasersYellow1 = new BTButton[(int)LaneID.LENGTH];
		tactics.phasersYellow2 = new BTButton[(int)LaneID.LENGTH];
		for (int lane = 1; lane <= 3; ++lane)
		{
			GameObject blueTube = laneGOs[lane].transform.GetChild((int)ZoneID.BlueTube).gameObject;
			GameObject yellowTube = laneGOs[lane].transform.GetChild((int)ZoneID.YellowTube).gameObject;
			tactics.phasersBlue1[lane] = Child<BTButton>(blueTube, "phaserBlue1");
			tactics.phasersBlue2[lane] = Child<BTButton>(blueTube, "phaserBlue2");
			tactics.phasersYellow1[lane] = Child<BTButton>(yellowTube, "phaserYellow1");
			tactics.phasersYellow2[lane] = Child<BTButton>(yellowTube, "phaserYellow2");
		}
		tactics.phaserWidthMarkerBlue = Child(laneGOs[1].transform.GetChild((int)ZoneID.BlueTube).gameObject, "phaserWidthMarkerBlue", typeof(GameObject)).gameObject;
		tactics.phaserWidthMarkerYellow = Child(laneGOs[1].transform.GetChild((int)ZoneID.YellowTube).gameObject, "phaserWidthMarkerYellow", typeof(GameObject)).gameObject;
		tactics.guerrillaStrikeLaneRunner = BuildLaneRunner(tactics.gameObject, "guerrillaStrikeLaneRunner");
		tactics.strafingRunLaneRunner = BuildLaneRunner(tactics.gameObject, "strafingRunLaneRunner");
		tactics.medicDispatchLaneRunner = BuildLaneRunner(tactics.gameObject, "medicDispatchLaneRunner");
		Fill(tactics);

		BuildTroopPrefab();
		GameObject bombEffectGO = new GameObject("BombEffect");
		bombEffectGO.AddComponent<PackedSprite>();
		bombEffectGO.AddComponent<FixedSpriteLayer>();
		Resources.Register("Prefabs/BombEffect", bombEffectGO);
	}

	static LaneRunner BuildLaneRunner(GameObject parent, string name)
	{
		LaneRunner runner = Fill(Child<LaneRunner>(parent, name));
		runner.runnerSprite.gameObject.SetActive(false);
		return runner;
	}

	/// <summary>
	/// A troop: the run, shoot, effect and status sprites, the AP/HP boxes and text, the ability
	/// bubble, and the tap button (scaled to the troop's size) on its own child.
	/// </summary>
	static void BuildTroopPrefab()
	{
		GameObject troopGO = new GameObject("Troop");
		TroopSprite troopSprite = troopGO.AddComponent<TroopSprite>();
		troopSprite.spriteLayer = troopGO.AddComponent<FixedSpriteLayer>();
		troopSprite.abilityBubbleGO = Child(troopGO, "abilityBubbleGO", typeof(GameObject)).gameObject;
		troopSprite.abilityIconSprite = Child<PackedSprite>(troopSprite.abilityBubbleGO, "abilityIconSprite");
		troopSprite.buttonGO = Child(troopGO, "buttonGO", typeof(GameObject)).gameObject;
		troopSprite.button = troopSprite.buttonGO.AddComponent<UIButton3D>();
		troopSprite.aphpText = Child<SpriteText>(troopGO, "aphpText");
		troopSprite.aphpText.gameObject.AddComponent<FixedSpriteLayer>();
		Fill(troopSprite);
		Resources.Register("Prefabs/Troop", troopGO);
	}
}
