using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class UtilAI
{
	public static bool EnemyHasAdvanced()
	{
		throw new NotImplementedException("UtilAI.EnemyHasAdvanced: Enemy AI");
	}
	public static bool CheckForAtLeastOneValidLane(Card card, Team team)
	{
		throw new NotImplementedException("UtilAI.CheckForAtLeastOneValidLane: Enemy AI");
	}
	public static List<LaneID> GetBestLanesForCard(Card card, List<LaneID> avoidLaneIDs = null)
	{
		throw new NotImplementedException("UtilAI.GetBestLanesForCard: Enemy AI");
	}
	public static Dictionary<string, int> GetLaneStats(LaneID laneID, Team team)
	{
		throw new NotImplementedException("UtilAI.GetLaneStats: Enemy AI");
	}
}
