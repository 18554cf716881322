using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The.One.battleMgr.battlefield: the lanes, troops and board effects. Runs the advancement,
/// pushing and combat phases of a turn for the current team and hands back to the turn manager.
/// </summary>
public class Battlefield : MonoBehaviour
{
	public BattleLanes battleLanes;
	/// <summary>Parent of the troops on the board.</summary>
	public GameObject troopBucketGO;
	/// <summary>Per lane, the enemies the current team may shoot this combat phase: those standing
	/// right in front of one of its troops when the phase began.</summary>
	public Dictionary<LaneID, List<TroopSprite>> validTargets;
	/// <summary>Lasting tactic effects by lane and caster; they end when the caster's next turn starts.</summary>
	public Dictionary<LaneID, Dictionary<Team, List<string>>> activeEffects;
	/// <summary>Troops hit by the attack being resolved.</summary>
	public List<TroopSprite> casualties;

	/// <summary>Lanes each team may not deploy into.</summary>
	Dictionary<Team, List<LaneID>> _sealedLanes;

	public void Awake()
	{
		Reset();
	}

	/// <summary>
	/// Empties the board: troops go back to the pool, mines, seals and effects are cleared.
	/// </summary>
	public void Reset()
	{
		StopAllCoroutines();
		List<TroopSprite> troops = new List<TroopSprite>();
		foreach (Transform child in troopBucketGO.transform)
		{
			TroopSprite troopSprite = child.GetComponent<TroopSprite>();
			if (troopSprite != null && troopSprite.card != null)
			{
				troops.Add(troopSprite);
			}
		}
		foreach (TroopSprite troopSprite in troops)
		{
			troopSprite.StopAllCoroutines();
			troopSprite.Recycle();
		}

		validTargets = new Dictionary<LaneID, List<TroopSprite>>();
		activeEffects = new Dictionary<LaneID, Dictionary<Team, List<string>>>();
		for (int lane = 1; lane <= 3; ++lane)
		{
			foreach (Zone zone in battleLanes.zoneDict[(LaneID)lane].Values)
			{
				zone.Occupant = null;
				zone.ClearLandMines();
			}
			validTargets[(LaneID)lane] = new List<TroopSprite>();
			activeEffects[(LaneID)lane] = new Dictionary<Team, List<string>>() {
				{ Team.BlueTeam, new List<string>() },
				{ Team.YellowTeam, new List<string>() }
			};
		}
		casualties = new List<TroopSprite>();
		_sealedLanes = new Dictionary<Team, List<LaneID>>() {
			{ Team.BlueTeam, new List<LaneID>() },
			{ Team.YellowTeam, new List<LaneID>() }
		};
	}

	#region ES2 Serialization

	/// <summary>
	/// Writes the troops (lane, zone, team, card, AP/HP and abilities), mines, effects and seals;
	/// RestoreState reads them in the same order.
	/// </summary>
	public void SaveState(ES2Writer writer)
	{
		List<string> troops = new List<string>();
		List<string> mines = new List<string>();
		List<string> effects = new List<string>();
		List<string> seals = new List<string>();
		for (int lane = 1; lane <= 3; ++lane)
		{
			foreach (TroopSprite troopSprite in GetTroopsInLane((LaneID)lane))
			{
				List<string> abilities = new List<string>();
				foreach (KeyValuePair<string, int> kvp in troopSprite.card.abilityValues)
				{
					abilities.Add(kvp.Key + "=" + kvp.Value);
				}
				troops.Add(string.Join("|", lane, (int)troopSprite.zone.ZoneID, (int)troopSprite.team, troopSprite.card.cardName,
					troopSprite.troop.attackPoints, troopSprite.troop.healthPoints, troopSprite.card.maxHealthPoints, string.Join(";", abilities)));
			}
			foreach (Zone zone in battleLanes.zoneDict[(LaneID)lane].Values)
			{
				foreach (Team team in new Team[] { Team.BlueTeam, Team.YellowTeam })
				{
					if (zone.hasLandMine[team])
					{
						mines.Add(string.Join("|", lane, (int)zone.ZoneID, (int)team, zone.LandMineDamage(team)));
					}
				}
			}
			foreach (KeyValuePair<Team, List<string>> kvp in activeEffects[(LaneID)lane])
			{
				foreach (string effect in kvp.Value)
				{
					effects.Add(string.Join("|", lane, (int)kvp.Key, effect));
				}
			}
		}
		foreach (KeyValuePair<Team, List<LaneID>> kvp in _sealedLanes)
		{
			foreach (LaneID laneID in kvp.Value)
			{
				seals.Add(string.Join("|", (int)kvp.Key, (int)laneID));
			}
		}
		writer.Write(troops, "bf-trps");
		writer.Write(mines, "bf-mins");
		writer.Write(effects, "bf-efts");
		writer.Write(seals, "bf-sels");
	}

	/// <summary>
	/// Puts back what SaveState wrote, on a board that has just been Reset.
	/// </summary>
	public void RestoreState(ES2Reader reader)
	{
		foreach (string line in reader.ReadList<string>("bf-trps"))
		{
			string[] f = line.Split('|');
			TroopSprite troopSprite = PlaceTroop((Team)Int(f[2]), The.One.csvMgr.GetCard(f[3]), (LaneID)Int(f[0]), (ZoneID)Int(f[1]));
			troopSprite.card.abilityValues = new Dictionary<string, int>();
			foreach (string ability in f[7].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pair = ability.Split('=');
				troopSprite.card.abilityValues[pair[0]] = Int(pair[1]);
			}
			troopSprite.troop.attackPoints = troopSprite.card.attackPoints = Int(f[4]);
			troopSprite.troop.healthPoints = troopSprite.card.healthPoints = Int(f[5]);
			troopSprite.card.maxHealthPoints = Int(f[6]);
			troopSprite.UpdateApHpText();
		}
		foreach (string line in reader.ReadList<string>("bf-mins"))
		{
			string[] f = line.Split('|');
			battleLanes.zoneDict[(LaneID)Int(f[0])][(ZoneID)Int(f[1])].DropLandMine((Team)Int(f[2]), Int(f[3]));
		}
		foreach (string line in reader.ReadList<string>("bf-efts"))
		{
			string[] f = line.Split(new char[] { '|' }, 3);
			activeEffects[(LaneID)Int(f[0])][(Team)Int(f[1])].Add(f[2]);
		}
		foreach (string line in reader.ReadList<string>("bf-sels"))
		{
			string[] f = line.Split('|');
			SealLane((LaneID)Int(f[1]), (Team)Int(f[0]));
		}
	}

	static int Int(string s)
	{
		return int.Parse(s, CultureInfo.InvariantCulture);
	}

	#endregion ES2 Serialization

	/// <summary>
	/// The team whose turn starts ends its lasting effects and lifts the seals it cast.
	/// </summary>
	public void TurnStartedEventHandler()
	{
		Team team = The.One.battleMgr.turnMgr.currentTeam;
		for (int lane = 1; lane <= 3; ++lane)
		{
			activeEffects[(LaneID)lane][team].Clear();
		}
		_sealedLanes[Util.GetOtherTeam(team)].Clear();
	}

	#region Deployment

	/// <summary>
	/// Puts a troop for the team straight onto the zone (a size-two troop also takes the zone
	/// behind it), without deployment abilities. The zone is taken to be free.
	/// </summary>
	public TroopSprite PlaceTroop(Team team, Card card, LaneID laneID, ZoneID zoneID)
	{
		TroopSprite troopSprite = The.One.troopPool.Pop().GetComponent<TroopSprite>();
		troopSprite.team = team;
		troopSprite.StartCoroutine(troopSprite.Deploy(card, battleLanes.zoneDict[laneID][zoneID], true, team));
		return troopSprite;
	}

	/// <summary>
	/// Deploys the card at the team's tube in the lane (Team.None: the current team), pushing
	/// whatever stands in the tube out of the way first; a SQUAD card deploys that many troops.
	/// A sealed lane or a tube that cannot be cleared refuses the troop.
	/// </summary>
	public IEnumerator DeployTroop(Card card, LaneID laneID, Team forTeam)
	{
		Team team = forTeam == Team.None ? The.One.battleMgr.turnMgr.currentTeam : forTeam;
		int count = card.HasAbility("SQUAD") ? Math.Max(1, card.abilityValues["SQUAD"]) : 1;
		for (int i = 0; i < count; ++i)
		{
			Zone tube = battleLanes.zoneDict[laneID][team == Team.BlueTeam ? ZoneID.BlueTube : ZoneID.YellowTube];
			if (!IsLaneSealed(team, laneID) && tube.Occupant != null)
			{
				if (tube.Occupant.team == team)
				{
					tube.Occupant.Advance(true, true);
				}
				else
				{
					tube.Occupant.Retreat(true);
				}
				yield return StartCoroutine(WaitForMovingTroops());
			}
			Zone back = card.troopSize == 2 ? (team == Team.BlueTeam ? tube.LeftNeighbor : tube.RightNeighbor) : tube;
			if (IsLaneSealed(team, laneID) || tube.IsOccupied || back.IsOccupied)
			{
				The.One.gameLogMgr.WriteLine(team + " could not deploy " + card.cardName + " in lane " + laneID);
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				if (!The.One.persistenceMgr.isTurboMode)
				{
					yield return StartCoroutine(The.One.battleMgr.tactics.Poof(laneID));
				}
				yield break;
			}

			casualties.Clear();
			TroopSprite troopSprite = The.One.troopPool.Pop().GetComponent<TroopSprite>();
			yield return troopSprite.StartCoroutine(troopSprite.Deploy(card, tube, false, team));
			if (CheckForLandMines())
			{
				yield return StartCoroutine(ProcessLandMines());
			}
		}
	}

	/// <summary>
	/// A PHALANX card deploys one troop in each lane.
	/// </summary>
	public IEnumerator DeployPhalanx(Card card)
	{
		for (int lane = 1; lane <= 3; ++lane)
		{
			yield return StartCoroutine(DeployTroop(card, (LaneID)lane, Team.None));
		}
	}

	public bool IsLaneSealed(Team team, LaneID laneID)
	{
		return _sealedLanes.ContainsKey(team) && _sealedLanes[team].Contains(laneID);
	}

	/// <summary>
	/// The team may not deploy into the lane until the other team's next turn starts.
	/// </summary>
	public void SealLane(LaneID laneID, Team team)
	{
		if (!_sealedLanes[team].Contains(laneID))
		{
			_sealedLanes[team].Add(laneID);
		}
	}

	#endregion Deployment

	#region Phases

	/// <summary>
	/// Advancement phase: every troop of the current team moves one zone forward where it can,
	/// front troops first, then DOUBLE TIME troops once more; after each step enemy mines
	/// stepped on go off. Then the pushing phase starts.
	/// </summary>
	public IEnumerator AdvanceTroops()
	{
		Team team = The.One.battleMgr.turnMgr.currentTeam;
		for (int pass = 0; pass < 2; ++pass)
		{
			List<TroopSprite> movers = new List<TroopSprite>();
			for (int lane = 1; lane <= 3; ++lane)
			{
				foreach (TroopSprite troopSprite in TroopsFrontFirst((LaneID)lane, team))
				{
					if (pass == 0 || troopSprite.card.HasAbility("DOUBLE TIME"))
					{
						if (pass == 1)
						{
							troopSprite.ShoutAbility("DOUBLE TIME");
						}
						troopSprite.Advance();
						movers.Add(troopSprite);
					}
				}
			}
			yield return StartCoroutine(WaitForMovingTroops());
			foreach (TroopSprite troopSprite in movers)
			{
				troopSprite.StopShouting();
			}
			if (CheckForLandMines())
			{
				yield return StartCoroutine(ProcessLandMines());
			}
		}
		The.One.battleMgr.turnMgr.BeginPushingPhase();
	}

	/// <summary>
	/// Pushing phase: each Push troop of the current team that is engaged pushes its chain one
	/// zone, plus once for every PUSHBACK point; then the combat phase is fought.
	/// </summary>
	public IEnumerator ResolvePushings()
	{
		Team team = The.One.battleMgr.turnMgr.currentTeam;
		for (int lane = 1; lane <= 3; ++lane)
		{
			foreach (TroopSprite troopSprite in TroopsFrontFirst((LaneID)lane, team))
			{
				if (troopSprite.card == null)
				{
					continue;
				}
				bool pushback = troopSprite.card.HasAbility("PUSHBACK");
				int pushes = (troopSprite.card.role == CardRole.Push ? 1 : 0) + (pushback ? troopSprite.card.abilityValues["PUSHBACK"] : 0);
				for (int i = 0; i < pushes && troopSprite.zone != null && troopSprite.isEngaged; ++i)
				{
					if (pushback)
					{
						troopSprite.ShoutAbility("PUSHBACK");
					}
					troopSprite.Advance(true);
					yield return StartCoroutine(WaitForMovingTroops());
					troopSprite.StopShouting();
				}
			}
		}
		if (CheckForLandMines())
		{
			yield return StartCoroutine(ProcessLandMines());
		}
		yield return StartCoroutine(Combat());
	}

	/// <summary>
	/// Combat phase: front troops first, each troop of the current team that can reach the enemy
	/// base or is engaged attacks; a surviving COUNTER STRIKE target hits back, and healers patch
	/// up each lane afterwards. Ends the turn's combat unless the game is over.
	/// </summary>
	IEnumerator Combat()
	{
		The.One.battleMgr.turnMgr.phase = TurnManager.Phase.Combat;
		Team team = The.One.battleMgr.turnMgr.currentTeam;
		for (int lane = 1; lane <= 3; ++lane)
		{
			validTargets[(LaneID)lane].Clear();
			foreach (TroopSprite troopSprite in TroopsFrontFirst((LaneID)lane, team))
			{
				Zone forwardZone = troopSprite.ForwardZone;
				if (forwardZone != null && forwardZone.ContainsEnemy(team) && !validTargets[(LaneID)lane].Contains(forwardZone.Occupant))
				{
					validTargets[(LaneID)lane].Add(forwardZone.Occupant);
				}
			}
		}
		for (int lane = 1; lane <= 3; ++lane)
		{
			foreach (TroopSprite attacker in TroopsFrontFirst((LaneID)lane, team))
			{
				if (attacker.troop == null || attacker.team != team || attacker.zone == null || !(attacker.canAttackBase || attacker.isEngaged))
				{
					continue;
				}
				TroopSprite target = attacker.canAttackBase ? null : attacker.GetNearestTarget();
				casualties.Clear();
				yield return attacker.StartCoroutine(attacker.Attack());
				// A troop killed by this attack (a self-destruct explodes first) leaves before the next attacker aims.
				yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
				if (target != null && target.troop != null && target.troop.healthPoints > 0 && !target.isStunned
					&& target.card.HasAbility("COUNTER STRIKE") && attacker.troop != null && !attacker.isStunned)
				{
					target.ShoutAbility("COUNTER STRIKE");
					The.One.gameLogMgr.WriteLine(target.team + " " + target.name + " struck back at " + attacker.name);
					yield return attacker.StartCoroutine(attacker.AdjustHealth(-target.troop.attackPoints));
					target.StopShouting();
					yield return attacker.StartCoroutine(attacker.CheckForDeath());
				}
				if (The.One.gameMgr.isGameOver)
				{
					yield break;
				}
			}
			yield return StartCoroutine(Heal((LaneID)lane));
		}
		The.One.battleMgr.turnMgr.EndCombatPhase();
	}

	/// <summary>
	/// Each hurt troop in the lane, front troops first, is healed by the healers of its chain
	/// (BANDAGE for soldiers, REPAIR for vehicles, MUTATE FEEDER for mutates), spending their
	/// points for the turn.
	/// </summary>
	IEnumerator Heal(LaneID laneID)
	{
		List<TroopSprite> patients = TroopsFrontFirst(laneID, Team.BlueTeam);
		patients.AddRange(TroopsFrontFirst(laneID, Team.YellowTeam));
		foreach (TroopSprite patient in patients)
		{
			if (patient.troop == null || patient.troop.healthPoints <= 0)
			{
				continue;
			}
			foreach (TroopSprite healer in patient.GetHealers())
			{
				if (healer.team != patient.team)
				{
					continue;
				}
				int missing = patient.maxHealth - patient.troop.healthPoints;
				int points = patient.card.troopType == Troop.Type.Soldier ? healer.bandagePoints
					: patient.card.troopType == Troop.Type.Vehicle ? healer.repairPoints : healer.mutateFeederPoints;
				int amount = Math.Min(missing, points);
				if (amount <= 0)
				{
					continue;
				}
				if (patient.card.troopType == Troop.Type.Soldier)
				{
					healer.bandagePoints -= amount;
					healer.ShoutAbility("BANDAGE");
				}
				else if (patient.card.troopType == Troop.Type.Vehicle)
				{
					healer.repairPoints -= amount;
					healer.ShoutAbility("REPAIR");
				}
				else
				{
					healer.mutateFeederPoints -= amount;
					healer.ShoutAbility("MUTATE FEEDER");
				}
				yield return patient.StartCoroutine(patient.AdjustHealth(amount));
				healer.StopShouting();
			}
		}
	}

	/// <summary>
	/// Called after an attack, before its casualties are checked for death: drops repeated
	/// casualties, then every SCAVENGE troop in the lane gains a point of health (and of maximum
	/// health) for each casualty about to die.
	/// </summary>
	public IEnumerator CheckForScavengers(LaneID laneID)
	{
		List<TroopSprite> distinct = new List<TroopSprite>();
		List<TroopSprite> dying = new List<TroopSprite>();
		foreach (TroopSprite casualty in casualties)
		{
			if (casualty != null && !distinct.Contains(casualty))
			{
				distinct.Add(casualty);
				if (casualty.troop != null && casualty.troop.healthPoints <= 0)
				{
					dying.Add(casualty);
				}
			}
		}
		casualties.Clear();
		casualties.AddRange(distinct);
		if (dying.Count == 0)
		{
			yield break;
		}
		List<TroopSprite> scavengers = GetTroopsInLaneWithAbility(laneID, "SCAVENGE");
		scavengers.RemoveAll(troopSprite => dying.Contains(troopSprite));
		foreach (TroopSprite scavenger in scavengers)
		{
			scavenger.ShoutAbility("SCAVENGE");
			scavenger.card.maxHealthPoints += dying.Count;
			scavenger.StartCoroutine(scavenger.AdjustHealth(dying.Count));
			scavenger.ShowBuffIcon();
		}
		if (scavengers.Count > 0)
		{
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
		}
		yield return StartCoroutine(WaitForEffects(scavengers));
		foreach (TroopSprite scavenger in scavengers)
		{
			scavenger.StopShouting();
		}
	}

	/// <summary>
	/// Buffs (positive amount) or debuffs the team's troops in the lane, or in every lane.
	/// </summary>
	public IEnumerator BuffDebuffUnits(BuffDebuffType type, int amount, LaneID laneID, Team team, bool allLanes)
	{
		List<TroopSprite> troops = new List<TroopSprite>();
		for (int lane = 1; lane <= 3; ++lane)
		{
			if (allLanes || (LaneID)lane == laneID)
			{
				troops.AddRange(GetFriendlyTroopsInLane((LaneID)lane, team, Troop.Type.None, CardRole.None));
			}
		}
		if (troops.Count > 0)
		{
			The.One.soundMgr.PlayOneShot(amount > 0 ? SoundMgr.SoundName.Buff1 : SoundMgr.SoundName.Debuff1);
		}
		foreach (TroopSprite troopSprite in troops)
		{
			troopSprite.StartCoroutine(troopSprite.BuffDebuff(type, amount));
			if (amount > 0)
			{
				troopSprite.ShowBuffIcon();
			}
			else
			{
				troopSprite.ShowDebuffIcon();
			}
		}
		yield return StartCoroutine(WaitForEffects(troops));
	}

	#endregion Phases

	#region Land mines

	/// <summary>
	/// Whether a mine lies under a troop of the other team.
	/// </summary>
	public bool CheckForLandMines()
	{
		return MinedZones().Count > 0;
	}

	/// <summary>
	/// Sets off every mine lying under a troop of the other team, one after another.
	/// </summary>
	public IEnumerator ProcessLandMines()
	{
		foreach (Zone zone in MinedZones())
		{
			if (zone.Occupant != null && zone.Occupant.troop != null && zone.hasLandMine[Util.GetOtherTeam(zone.Occupant.team)])
			{
				yield return StartCoroutine(zone.SplodeLandMine(zone.Occupant));
			}
		}
	}

	List<Zone> MinedZones()
	{
		List<Zone> zones = new List<Zone>();
		for (int lane = 1; lane <= 3; ++lane)
		{
			foreach (Zone zone in battleLanes.zoneDict[(LaneID)lane].Values)
			{
				if (zone.Occupant != null && zone.Occupant.team != Team.None && zone.hasLandMine[Util.GetOtherTeam(zone.Occupant.team)])
				{
					zones.Add(zone);
				}
			}
		}
		return zones;
	}

	#endregion Land mines

	#region Lane queries

	/// <summary>
	/// Every troop in the lane once, from the blue base to the yellow base.
	/// </summary>
	public List<TroopSprite> GetTroopsInLane(LaneID laneID)
	{
		List<TroopSprite> troops = new List<TroopSprite>();
		for (int i = (int)ZoneID.BlueBase; i <= (int)ZoneID.YellowBase; ++i)
		{
			Zone zone = battleLanes.zoneDict[laneID][(ZoneID)i];
			if (zone.Occupant != null && !troops.Contains(zone.Occupant))
			{
				troops.Add(zone.Occupant);
			}
		}
		return troops;
	}

	/// <summary>
	/// Troops in the lane not of the team; Troop.Type.None and CardRole.None match any.
	/// </summary>
	public List<TroopSprite> GetEnemyTroopsInLane(LaneID laneID, Team team, Troop.Type troopType, CardRole role)
	{
		return GetTroopsInLane(laneID).FindAll(troopSprite => troopSprite.team != team && Matches(troopSprite, troopType, role));
	}

	/// <summary>
	/// Troops in the lane of the team; Troop.Type.None and CardRole.None match any.
	/// </summary>
	public List<TroopSprite> GetFriendlyTroopsInLane(LaneID laneID, Team team, Troop.Type troopType, CardRole role)
	{
		return GetTroopsInLane(laneID).FindAll(troopSprite => troopSprite.team == team && Matches(troopSprite, troopType, role));
	}

	static bool Matches(TroopSprite troopSprite, Troop.Type troopType, CardRole role)
	{
		return (troopType == Troop.Type.None || troopSprite.card.troopType == troopType) && (role == CardRole.None || troopSprite.card.role == role);
	}

	public List<TroopSprite> GetTroopsInLaneWithAbility(LaneID laneID, string abilityName)
	{
		return GetTroopsInLane(laneID).FindAll(troopSprite => troopSprite.card.HasAbility(abilityName));
	}

	/// <summary>
	/// The enemy of the current team with the least health in the lane (null if none).
	/// </summary>
	public TroopSprite GetWeakestEnemyInLane(LaneID laneID)
	{
		TroopSprite weakest = null;
		foreach (TroopSprite troopSprite in GetEnemyTroopsInLane(laneID, The.One.battleMgr.turnMgr.currentTeam, Troop.Type.None, CardRole.None))
		{
			if (weakest == null || troopSprite.troop.healthPoints < weakest.troop.healthPoints)
			{
				weakest = troopSprite;
			}
		}
		return weakest;
	}

	/// <summary>
	/// The team's troops in the lane, the one nearest the enemy base first.
	/// </summary>
	List<TroopSprite> TroopsFrontFirst(LaneID laneID, Team team)
	{
		List<TroopSprite> troops = GetFriendlyTroopsInLane(laneID, team, Troop.Type.None, CardRole.None);
		if (team == Team.BlueTeam)
		{
			troops.Reverse();
		}
		return troops;
	}

	#endregion Lane queries

	IEnumerator WaitForMovingTroops()
	{
		while (The.One.gameMgr.allTroopSprites.Exists(troopSprite => troopSprite != null && troopSprite.isMoving))
		{
			yield return null;
		}
	}

	IEnumerator WaitForEffects(List<TroopSprite> troops)
	{
		foreach (TroopSprite troopSprite in troops)
		{
			while (troopSprite.troop != null && (troopSprite.effectSprite.IsAnimating() || troopSprite.state == TroopSprite.State.AnimatingEffect))
			{
				yield return null;
			}
		}
	}
}
