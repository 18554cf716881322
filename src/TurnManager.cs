/*
 * Runs a two-team turn cycle as coroutines. Deployment waits for speech to end, runs fortify heals
 * and notifies the battle subsystems. Advancement updates medal flags, applies damage from cards
 * held in hand, deals cards and starts troop advancement. Pushing resolves pushes, and the end of
 * combat either ends the game or starts deployment for the other team. The current team, phase and
 * per-team turn counts are shared by these steps and can be saved and restored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurnManager : MonoBehaviour {
	
	private Phase _phase;

	private Team _currentTeam;

	public Phase phase {
		get {
			return _phase;
		}
		set {
			_phase = value;
		}
	}

	/// <summary>
	/// Keyed by (int)Team; Reset seeds Blue and Yellow with 0, and each advancement phase adds one
	/// for the team taking its turn.
	/// </summary>
	public Dictionary<int, int> currentTurnCounts = new Dictionary<int, int>();

	public bool yellowDamageDialogThisTurn { get; set; }

	public bool blueDamageDialogThisTurn { get; set; }

	/// <summary>
	/// A per-team list that is replaced with an empty one at that team's advancement; Reset and the
	/// save methods leave it untouched.
	/// </summary>
	public Dictionary<Team, List<string>> turnStartTactics { get; set; }

	public void Awake () {
		turnStartTactics = new Dictionary<Team, List<string>>() {
			{ Team.BlueTeam, new List<string>() },
			{ Team.YellowTeam, new List<string>() }
		};
		// Runs after the tactics dictionary exists, so every field is initialised before any phase
		// starts.
		this.Reset();
	}
	
	public Team currentTeam {
		get {
			return _currentTeam;
		}
		set {
			_currentTeam = value;
		}
	}
	
	public void Reset () {
		this._currentTeam = Team.None;
		this.phase = Phase.None;
		this.currentTurnCounts[(int)Team.BlueTeam] = 0;
		this.currentTurnCounts[(int)Team.YellowTeam] = 0;
		this.yellowDamageDialogThisTurn = false;
		this.blueDamageDialogThisTurn = false;
	}


	#region ES2 Serialization

	public void SaveState(ES2Writer writer)
	{
		// Only team, phase and turn counts are stored; the damage-dialog flags and tactic lists
		// are not.
		writer.Write((int)_currentTeam, "tm-crtm");
		writer.Write((int)phase, "tm-phse");
		writer.Write<int,int>(currentTurnCounts, "tm-tcts");
	}
	
	public void RestoreState(ES2Reader reader)
	{
		_currentTeam = (Team)reader.Read<int>("tm-crtm");
		phase = (Phase)reader.Read<int>("tm-phse");
		// Replaces the whole dictionary with the stored one rather than merging into it.
		currentTurnCounts = reader.ReadDictionary<int,int>("tm-tcts");
	}

	#endregion ES2 Serialization


	public IEnumerator BeginDeploymentPhase (Team team) {
		phase = Phase.Deployment;
		_currentTeam = team;
		
		// Polls once per frame until the speech manager stops talking.
		while (The.One.speechMgr.state == SpeechManager.State.Talking)
			yield return null;

		// Fortify heals finish before cards are enabled or any turn-start handler runs.
		yield return StartCoroutine(FortifyBase());
	
		if (_currentTeam == Team.BlueTeam) {
			The.One.battleMgr.cardHand.EnableAllCards();
			The.One.speechMgr.StartCoroutine("RandomTauntLoop");
		}
		
		The.One.battleMgr.battlefield.TurnStartedEventHandler();
		The.One.battleMgr.calcLogic.TurnStartedEventHandler();
		The.One.battleMgr.scoreMgr.TurnStartedEventHandler();
		The.One.battleMgr.bonusMgr.TurnStartedEventHandler();
		The.One.battleMgr.dashboard.TurnStartedEventHandler();
		The.One.battleMgr.AI.TurnStartedEventHandler();

		// Walks the list from the end and skips null entries.
		for (int i = The.One.gameMgr.allTroopSprites.Count - 1; i >= 0; i--) {
			if (The.One.gameMgr.allTroopSprites[i] != null)
				The.One.gameMgr.allTroopSprites[i].TurnStartedEventHandler();
		}
	}
	
	public IEnumerator BeginAdvancementPhase () {
		The.One.speechMgr.StopCoroutine("RandomTauntLoop");

		if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
			// isPerfectionist is captured before ClearTapped and written back after it, so that
			// call cannot change the flag.
			bool foundPerfection = The.One.medalMgr.isPerfectionist;
			The.One.battleMgr.calcLogic.ClearTapped();
			The.One.medalMgr.isPerfectionist = foundPerfection;
			
			// The flag survives only if six or more cards were used, e.g. 5 clears it; the counter
			// is then reset for the next turn.
			if (The.One.medalMgr.cardsUsedThisTurn < 6) {
				The.One.medalMgr.isEpicStarNerd = false;
			}
			The.One.medalMgr.cardsUsedThisTurn = 0;
			
			if (The.One.battleMgr.calcLogic.numeralsUsedThisTurn < 18) {
				The.One.medalMgr.isTrueCalculord = false;
			}
		}


		phase = Phase.Advancement;
		
		The.One.battleMgr.dashboard.DisableAll();
		The.One.battleMgr.dashboard.optionButton.controlIsEnabled = true;
		
		if (_currentTeam == Team.BlueTeam) {
			// Each copy in hand is processed in turn, e.g. two copies deal 5 then 5, for 10 damage
			// to Blue's commander.
			foreach (CombatCard combatCard in The.One.battleMgr.cardHand.InstancesOfCard("MUTATE INTRUDER!")) {
				combatCard.SkullStartBlinking();
				yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(5));
				combatCard.SkullStopBlinking();
			}
			foreach (CombatCard combatCard in The.One.battleMgr.cardHand.InstancesOfCard("SPACE GARBAGE")) {
				combatCard.SkullStartBlinking();
				yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(1));
				yield return new WaitForSeconds(0.5f);
				combatCard.SkullStopBlinking();
			}
			
			The.One.battleMgr.calculordRatingMgr.ResetTurn();
			The.One.battleMgr.calcLogic.ResetAllNumerals();


			// The on-rails tutorial skips dealing.
			if (!The.One.gameMgr.isOnRailsTutorial) {
				yield return StartCoroutine(The.One.battleMgr.cardHand.Deal());
			}

		}else {
			foreach (CombatCardYellow combatCard in The.One.battleMgr.cardHandYellow.InstancesOfCard("MUTATE INTRUDER!")) {
                combatCard.cardBackSprite.PlayAnim("skull blink");
				yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(5, "MUTATE INTRUDER!"));
                combatCard.cardBackSprite.PlayAnim("skull");
			}
			foreach (CombatCardYellow combatCard in The.One.battleMgr.cardHandYellow.InstancesOfCard("SPACE GARBAGE")) {
                combatCard.cardBackSprite.PlayAnim("skull blink");
				yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(1, "SPACE GARBAGE"));
				yield return new WaitForSeconds(0.5f);
                combatCard.cardBackSprite.PlayAnim("skull");
			}
			
			if (!The.One.gameMgr.isOnRailsTutorial) {
				yield return StartCoroutine(The.One.battleMgr.cardHandYellow.Deal());
			}
		}

		// _currentTeam must be Blue or Yellow here; with Team.None the increment has no key to
		// read and throws.
		turnStartTactics[_currentTeam] = new List<string>();
		this.currentTurnCounts[(int)_currentTeam]++;

		// Started without yielding, so this coroutine ends while troops are still advancing.
		StartCoroutine(The.One.battleMgr.battlefield.AdvanceTroops());
	}

	public void BeginPushingPhase () {
		phase = Phase.Pushing;
		StartCoroutine(The.One.battleMgr.battlefield.ResolvePushings());
	}

	public void EndCombatPhase () {
		// Only Blue can earn this flag, at 40 or more damage in a turn; the damage counter is
		// reset for either team.
		if (_currentTeam == Team.BlueTeam && The.One.medalMgr.damageDoneThisTurn >= 40) {
			The.One.medalMgr.isShockAndAwe = true;
		}
		The.One.medalMgr.damageDoneThisTurn = 0;

		phase = Phase.None;
		
		if (!The.One.gameMgr.isOnRailsTutorial) {
			// Either commander at 0 HP or below ends the game; otherwise the other team begins
			// deployment. The tutorial does neither.
			if (The.One.battleMgr.CommanderBlue.currentHp <= 0 || The.One.battleMgr.CommanderYellow.currentHp <= 0) {
				The.One.gameMgr.StartCoroutine(The.One.gameMgr.GameOverMan());
			}else {
				StartCoroutine( BeginDeploymentPhase( Util.GetOtherTeam(_currentTeam) ) );
			}
		}
	}
	
	public enum Phase {
		None,

		Deployment,
		
		Advancement,

		Pushing,
		
		Combat,

		Length // a magic value to equal length of the phases (always keep this as the last value in the enum list)
	}

	public IEnumerator FortifyBase () {
		for (int i = The.One.gameMgr.allTroopSprites.Count - 1; i >= 0; i--) {
			TroopSprite ts = The.One.gameMgr.allTroopSprites[i];
			// Only non-stunned troops of the current team with FORTIFY heal their commander, one
			// after another, by that ability's value.
			if (ts != null && ts.troop != null && ts.team == _currentTeam && !ts.isStunned && ts.card.HasAbility("FORTIFY")) {
				ts.ShoutAbility("FORTIFY");
				
				if (_currentTeam == Team.BlueTeam) {
					yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Heal(ts.card.abilityValues["FORTIFY"]));
				}else if (_currentTeam == Team.YellowTeam) {
					yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Heal(ts.card.abilityValues["FORTIFY"]));
				}
				
				ts.StopShouting();
			}
		}
	}
}
