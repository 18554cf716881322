using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Board reading for the computer opponent (PlayerAI), which always plays the yellow team.
/// </summary>
public static class UtilAI
{
	/// <summary>
	/// True when a troop of the AI's enemy has moved out of its tube towards the AI's base.
	/// </summary>
	public static bool EnemyHasAdvanced()
	{
		// The AI plays yellow, so its enemy deploys at the blue tube.
		for (int lane = 1; lane <= 3; ++lane)
		{
			foreach (TroopSprite troopSprite in The.One.battleMgr.battlefield.GetEnemyTroopsInLane((LaneID)lane, Team.YellowTeam, Troop.Type.None, CardRole.None))
			{
				if (troopSprite.zone != null && troopSprite.zone.ZoneID != ZoneID.BlueTube)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Whether a card that acts on every lane would find something to act on for the team: some
	/// lane meets one of its lane rules. A card without lane rules is always valid.
	/// </summary>
	public static bool CheckForAtLeastOneValidLane(Card card, Team team)
	{
		if (card.lanePriorities.Count == 0)
		{
			return true;
		}
		List<LaneID> allLaneIDs = new List<LaneID>{ LaneID.A, LaneID.B, LaneID.C };
		foreach (Dictionary<AI.LanePriority, string> rule in card.lanePriorities)
		{
			if (LanesMatchingRule(rule, allLaneIDs, team).Count > 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The lanes where the yellow team should play the card: of the lanes neither avoided nor
	/// sealed for yellow, those left by the first of the card's lane rules that leaves any. A card
	/// without lane rules may go in any of them; an empty list when no rule leaves a lane.
	/// </summary>
	public static List<LaneID> GetBestLanesForCard(Card card, List<LaneID> avoidLaneIDs = null)
	{
		List<LaneID> openLaneIDs = new List<LaneID>();
		for (int lane = 1; lane <= 3; ++lane)
		{
			LaneID laneID = (LaneID)lane;
			if ((avoidLaneIDs == null || !avoidLaneIDs.Contains(laneID)) && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, laneID))
			{
				openLaneIDs.Add(laneID);
			}
		}

		if (card.lanePriorities.Count == 0)
		{
			return openLaneIDs;
		}
		foreach (Dictionary<AI.LanePriority, string> rule in card.lanePriorities)
		{
			List<LaneID> matchingLaneIDs = LanesMatchingRule(rule, openLaneIDs, Team.YellowTeam);
			if (matchingLaneIDs.Count > 0)
			{
				return matchingLaneIDs;
			}
		}
		return new List<LaneID>();
	}

	/// <summary>
	/// Troop counts in the lane from the team's side: "friendlies" and "enemies", the team's
	/// "friendly non-structures", "friendly soldiers", "friendly mutates" and "friendly pushers"
	/// (Push role), and the other side's "enemy soldiers", "enemy mutates", "enemy vehicles",
	/// "enemy flyers" (FLYING) and "enemy non-flyers".
	/// </summary>
	public static Dictionary<string, int> GetLaneStats(LaneID laneID, Team team)
	{
		Dictionary<string, int> laneStats = new Dictionary<string, int>();
		foreach (string key in _laneStatKeys)
		{
			laneStats[key] = 0;
		}

		foreach (TroopSprite troopSprite in The.One.battleMgr.battlefield.GetTroopsInLane(laneID))
		{
			Card card = troopSprite.card;
			if (troopSprite.team == team)
			{
				laneStats["friendlies"]++;
				if (card.role != CardRole.Structure)
				{
					laneStats["friendly non-structures"]++;
				}
				if (card.troopType == Troop.Type.Soldier)
				{
					laneStats["friendly soldiers"]++;
				}
				if (card.troopType == Troop.Type.Mutate)
				{
					laneStats["friendly mutates"]++;
				}
				if (card.role == CardRole.Push)
				{
					laneStats["friendly pushers"]++;
				}
			}
			else
			{
				laneStats["enemies"]++;
				if (card.troopType == Troop.Type.Soldier)
				{
					laneStats["enemy soldiers"]++;
				}
				if (card.troopType == Troop.Type.Mutate)
				{
					laneStats["enemy mutates"]++;
				}
				if (card.troopType == Troop.Type.Vehicle)
				{
					laneStats["enemy vehicles"]++;
				}
				if (card.HasAbility("FLYING"))
				{
					laneStats["enemy flyers"]++;
				}
				else
				{
					laneStats["enemy non-flyers"]++;
				}
			}
		}
		return laneStats;
	}

	static readonly string[] _laneStatKeys = {
		"friendlies", "friendly non-structures", "friendly soldiers", "friendly mutates", "friendly pushers",
		"enemies", "enemy soldiers", "enemy mutates", "enemy vehicles", "enemy flyers", "enemy non-flyers"
	};

	/// <summary>
	/// The lanes among the candidates that pass the rule's With and Without counts, narrowed to
	/// the highest Most count and then the lowest Fewest count.
	/// </summary>
	static List<LaneID> LanesMatchingRule(Dictionary<AI.LanePriority, string> rule, List<LaneID> candidateLaneIDs, Team team)
	{
		Dictionary<LaneID, Dictionary<string, int>> laneStats = new Dictionary<LaneID, Dictionary<string, int>>();
		List<LaneID> laneIDs = new List<LaneID>();
		foreach (LaneID laneID in candidateLaneIDs)
		{
			laneStats[laneID] = GetLaneStats(laneID, team);
			if (rule.ContainsKey(AI.LanePriority.With) && laneStats[laneID][rule[AI.LanePriority.With]] == 0)
			{
				continue;
			}
			if (rule.ContainsKey(AI.LanePriority.Without) && laneStats[laneID][rule[AI.LanePriority.Without]] > 0)
			{
				continue;
			}
			laneIDs.Add(laneID);
		}

		if (rule.ContainsKey(AI.LanePriority.Most))
		{
			laneIDs = LanesWithExtreme(laneIDs, laneStats, rule[AI.LanePriority.Most], 1);
		}
		if (rule.ContainsKey(AI.LanePriority.Fewest))
		{
			laneIDs = LanesWithExtreme(laneIDs, laneStats, rule[AI.LanePriority.Fewest], -1);
		}
		return laneIDs;
	}

	/// <summary>
	/// The lanes whose count is the highest (sign 1) or the lowest (sign -1) among them; ties all
	/// stay.
	/// </summary>
	static List<LaneID> LanesWithExtreme(List<LaneID> laneIDs, Dictionary<LaneID, Dictionary<string, int>> laneStats, string key, int sign)
	{
		List<LaneID> extremeLaneIDs = new List<LaneID>();
		int best = 0;
		foreach (LaneID laneID in laneIDs)
		{
			int value = laneStats[laneID][key] * sign;
			if (extremeLaneIDs.Count == 0 || value > best)
			{
				extremeLaneIDs.Clear();
				best = value;
			}
			if (value == best)
			{
				extremeLaneIDs.Add(laneID);
			}
		}
		return extremeLaneIDs;
	}
}
