using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The.One.medalMgr: the flags and counters a battle sets, the medals they earn on a victory and
/// the medals won against each commander (kept in PlayerPrefs under "player1_medals_" plus the
/// commander's name, "|" between medals). Medals, awarded in this order:
/// UNDER SIEGE: the enemy deployed 25 troops this battle (awarded at once, so it already counts
/// for the victory's card drops); BORDER GUARD: your base took no damage; INDESTRUCTIBLE: none of
/// your troops died; PERFECTIONIST: the calculator was never cleared by hand; EPIC STAR NERD: 6
/// cards used on every turn; TRUE CALCULORD: 18 numerals used on every turn; SHOCK AND AWE: 40
/// damage to the enemy base in one turn; MASTER KILLER: 10 kills in one turn; MEDIC: 15 points
/// healed on your side; COLLECTOR and EPIC COLLECTOR: one, then three, of every card of the
/// commander in your library (checked by the debrief).
/// </summary>
public class MedalMgr : MonoBehaviour
{
	public int cardsUsedThisTurn;
	public int damageDoneThisTurn;
	public int pointsHealedBlueTotal;
	public bool isBorderGuard;
	public bool isCollector;
	public bool isEpicCollector;
	public bool isPerfectionist;
	public bool isEpicStarNerd;
	public bool isTrueCalculord;
	public bool isShockAndAwe;
	public bool isMasterKiller;
	public bool isIndestructible;
	public Dictionary<EnemyCommander, List<string>> medalsWon;
	public List<string> medalsAwardedThisBattle;

	const int UnderSiegeEnemyTroops = 25;
	const int MedicPointsHealed = 15;

	int _enemyTroopsDeployed;

	public void Awake()
	{
		medalsWon = new Dictionary<EnemyCommander, List<string>>();
		foreach (EnemyCommander commander in Enum.GetValues(typeof(EnemyCommander)))
		{
			string stored = PlayerPrefs.GetString(MedalsKey(commander), string.Empty);
			medalsWon[commander] = new List<string>(stored.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries));
		}
		Reset();
	}

	/// <summary>Starts a battle: every "never" medal is still possible, every "once" medal not yet.</summary>
	public void Reset()
	{
		cardsUsedThisTurn = 0;
		damageDoneThisTurn = 0;
		pointsHealedBlueTotal = 0;
		_enemyTroopsDeployed = 0;
		isBorderGuard = true;
		isIndestructible = true;
		isPerfectionist = true;
		isEpicStarNerd = true;
		isTrueCalculord = true;
		isShockAndAwe = false;
		isMasterKiller = false;
		isCollector = false;
		isEpicCollector = false;
		medalsAwardedThisBattle = new List<string>();
	}

	/// <summary>Must write exactly what RestoreState reads, in the same order.</summary>
	public void SaveState(ES2Writer writer)
	{
		writer.Write(cardsUsedThisTurn, "md-cutt");
		writer.Write(damageDoneThisTurn, "md-ddtt");
		writer.Write(pointsHealedBlueTotal, "md-phbt");
		writer.Write(_enemyTroopsDeployed, "md-etdp");
		writer.Write(isBorderGuard, "md-bgrd");
		writer.Write(isIndestructible, "md-inds");
		writer.Write(isPerfectionist, "md-prfc");
		writer.Write(isEpicStarNerd, "md-esnd");
		writer.Write(isTrueCalculord, "md-tcal");
		writer.Write(isShockAndAwe, "md-shaw");
		writer.Write(isMasterKiller, "md-mkil");
		writer.Write(medalsAwardedThisBattle, "md-matb");
	}

	public void RestoreState(ES2Reader reader)
	{
		cardsUsedThisTurn = reader.Read<int>("md-cutt");
		damageDoneThisTurn = reader.Read<int>("md-ddtt");
		pointsHealedBlueTotal = reader.Read<int>("md-phbt");
		_enemyTroopsDeployed = reader.Read<int>("md-etdp");
		isBorderGuard = reader.Read<bool>("md-bgrd");
		isIndestructible = reader.Read<bool>("md-inds");
		isPerfectionist = reader.Read<bool>("md-prfc");
		isEpicStarNerd = reader.Read<bool>("md-esnd");
		isTrueCalculord = reader.Read<bool>("md-tcal");
		isShockAndAwe = reader.Read<bool>("md-shaw");
		isMasterKiller = reader.Read<bool>("md-mkil");
		medalsAwardedThisBattle = reader.ReadList<string>("md-matb");
	}

	/// <summary>
	/// Adds the medals this victory earned to medalsAwardedThisBattle and records them as won
	/// against the opposing commander.
	/// </summary>
	public void AwardMedals()
	{
		Award("BORDER GUARD", isBorderGuard);
		Award("INDESTRUCTIBLE", isIndestructible);
		Award("PERFECTIONIST", isPerfectionist);
		Award("EPIC STAR NERD", isEpicStarNerd);
		Award("TRUE CALCULORD", isTrueCalculord);
		Award("SHOCK AND AWE", isShockAndAwe);
		Award("MASTER KILLER", isMasterKiller);
		Award("MEDIC", pointsHealedBlueTotal >= MedicPointsHealed);
		Award("COLLECTOR", isCollector);
		Award("EPIC COLLECTOR", isEpicCollector);

		EnemyCommander commander = The.One.gameMgr.opposingCommander;
		foreach (string medal in medalsAwardedThisBattle)
		{
			if (!medalsWon[commander].Contains(medal))
			{
				medalsWon[commander].Add(medal);
			}
		}
		PlayerPrefs.SetString(MedalsKey(commander), string.Join("|", medalsWon[commander].ToArray()));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Counts the troops deploying: the player's paid-for troops on its turn (troops that tactics
	/// bring in cost 0 and belong to the tactic, counted by CardSuccessfullyUsedEventHandler) and
	/// every enemy troop.
	/// </summary>
	public void FinishedDeployingTroopSpriteEventHandler(TroopSprite troopSprite)
	{
		if (troopSprite.team == Team.YellowTeam)
		{
			_enemyTroopsDeployed++;
			if (_enemyTroopsDeployed >= UnderSiegeEnemyTroops)
			{
				Award("UNDER SIEGE", true);
			}
		}
		else if (troopSprite.team == Team.BlueTeam && The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam
			&& troopSprite.card.cost > 0)
		{
			cardsUsedThisTurn++;
		}
	}

	/// <summary>Counts a tactic the player used; troops are counted when they finish deploying.</summary>
	public void CardSuccessfullyUsedEventHandler(Card card)
	{
		if (card.role == CardRole.Tactic && The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
		{
			cardsUsedThisTurn++;
		}
	}

	void Award(string medal, bool earned)
	{
		if (earned && !medalsAwardedThisBattle.Contains(medal))
		{
			medalsAwardedThisBattle.Add(medal);
		}
	}

	static string MedalsKey(EnemyCommander commander)
	{
		return "player1_medals_" + commander;
	}
}
