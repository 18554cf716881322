using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One cell of a lane; carries a BTButton on the same GameObject. A size-two troop is
/// the Occupant of two neighbouring zones.</summary>
public class Zone : MonoBehaviour
{
	public LaneID LaneID;
	public ZoneID ZoneID;
	public TroopSprite Occupant;
	public Zone LeftNeighbor;
	public Zone RightNeighbor;
	/// <summary>Whether each team has a mine lying here; a mine goes off under the other team.</summary>
	public Dictionary<Team, bool> hasLandMine;
	/// <summary>Shown while the team's mine lies here.</summary>
	public PackedSprite landMineBlueSprite;
	public PackedSprite landMineYellowSprite;

	Dictionary<Team, int> _landMineDamage;

	public bool IsOccupied { get { return Occupant != null; } }
	public bool IsBase { get { return ZoneID == ZoneID.BlueBase || ZoneID == ZoneID.YellowBase; } }
	public bool ContainsStructure { get { return Occupant != null && Occupant.card != null && Occupant.card.troopType == Troop.Type.Structure; } }

	public void Awake()
	{
		ClearLandMines();
	}

	public bool ContainsEnemy(Team team)
	{
		return Occupant != null && Occupant.team != Team.None && Occupant.team != team;
	}

	public bool ContainsFriendly(Team team)
	{
		return Occupant != null && Occupant.team == team;
	}

	/// <summary>
	/// Damage of the team's mine lying here (0 when there is none).
	/// </summary>
	public int LandMineDamage(Team team)
	{
		return hasLandMine[team] ? _landMineDamage[team] : 0;
	}

	public void DropLandMine(Team team, int damage)
	{
		hasLandMine[team] = true;
		_landMineDamage[team] = damage;
		LandMineSprite(team).gameObject.SetActive(true);
	}

	public void ClearLandMines()
	{
		hasLandMine = new Dictionary<Team, bool>() { { Team.BlueTeam, false }, { Team.YellowTeam, false } };
		_landMineDamage = new Dictionary<Team, int>() { { Team.BlueTeam, 0 }, { Team.YellowTeam, 0 } };
		landMineBlueSprite.gameObject.SetActive(false);
		landMineYellowSprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// The mine of the victim's enemy goes off: it is removed, explodes and hurts the victim, who
	/// dies if that was the last of its health.
	/// </summary>
	public IEnumerator SplodeLandMine(TroopSprite victim)
	{
		Team mineTeam = Util.GetOtherTeam(victim.team);
		int damage = _landMineDamage[mineTeam];
		hasLandMine[mineTeam] = false;
		LandMineSprite(mineTeam).gameObject.SetActive(false);
		The.One.gameLogMgr.WriteLine(mineTeam + " land mine in lane " + LaneID + " zone " + ZoneID + " exploded under " + victim.name);

		GameObject bombEffectGO = The.One.bombEffectPool.Pop();
		bombEffectGO.transform.position = transform.position;
		bombEffectGO.GetComponent<FixedSpriteLayer>().UpdateZ();
		PackedSprite bombEffect = bombEffectGO.GetComponent<PackedSprite>();
		if (!The.One.persistenceMgr.isTurboMode)
		{
			bombEffect.PlayAnim(mineTeam + " big");
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);
			while (bombEffect.IsAnimating())
			{
				yield return null;
			}
		}
		The.One.bombEffectPool.Add(bombEffectGO);

		yield return victim.StartCoroutine(victim.AdjustHealth(-damage));
		yield return victim.StartCoroutine(victim.CheckForDeath());
	}

	PackedSprite LandMineSprite(Team team)
	{
		return team == Team.BlueTeam ? landMineBlueSprite : landMineYellowSprite;
	}
}
