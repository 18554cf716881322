/*
 * Tracks one team's commander hit points and plays the damage and healing sequences. Damage and
 * Heal are coroutines that change hp one point at a time. They update the label, medal and score
 * counters and wait on effect animations unless turbo mode is on. Callers can poll isAnimating,
 * isTakingDamage and isHealing. Hit points are saved and restored under a key chosen by team.
 */
using System;
using System.Collections;

using UnityEngine;

public class Commander : MonoBehaviour {

	private bool _isAnimating;
	private int _maxHp;
	private int _currentHp;

	#region Unity Array Fields

	public PackedSprite avatarHealSprite;
	public SpriteText hpText;
	public Team team;
	public CommanderAvatar avatar;


	#endregion Unity Array Fields

	#region Short Accessor Properties

	public bool isAnimating {
		get {
			return _isAnimating;
		}
	}

	public bool isTakingDamage { get; set; }
	public int damageLeftToTake { get; set; }
	public bool isHealing { get; set; }
	public int maxHp {
		get {
			return _maxHp;
		}
		set {
			_maxHp = value;
		}
	}

	public int currentHp {
		get {
			return _currentHp;
		}
		set {
			_currentHp = value;
		}
	}

	#endregion Short Accessor Properties

	#region Unity Methods

	public void Awake() {
		damageLeftToTake = 0;
	}

	#endregion Unity Methods

	#region Methods

	public void Reset() {
		// Stops coroutines started on this component and zeroes hp; damageLeftToTake is left as it
		// is.
		StopAllCoroutines();
		_currentHp = 0;
		UpdateHpText();
		avatarHealSprite.gameObject.SetActive(false);
	}

	public void SaveState(ES2Writer writer) {
		// Only BlueTeam and YellowTeam have keys; any other team writes and reads nothing.
		if (team == Team.BlueTeam) {
			writer.Write<int>(_currentHp, "cmdr-chpb");
		}
		if (team == Team.YellowTeam) {
			writer.Write<int>(_currentHp, "cmdr-chpy");
		}
	}

	public void RestoreState(ES2Reader reader) {
		if (team == Team.BlueTeam) {
			_currentHp = reader.Read<int>("cmdr-chpb");
		}
		if (team == Team.YellowTeam) {
			_currentHp = reader.Read<int>("cmdr-chpy");
		}
		UpdateHpText();
	}

	public void AddHp(int hpToAdd) {
		_currentHp += hpToAdd;
		UpdateHpText();
	}

	/// <summary>
	/// Only queues the points. They come off hp the next time Damage runs, because its loop drains
	/// this total together with its own amount.
	/// </summary>
	public void QueueUpDamage(int hpToSubtract) {
		damageLeftToTake += hpToSubtract;
	}


	public IEnumerator Damage(int hpToSubtract, string source = "") {
		damageLeftToTake += hpToSubtract;
		if (team == Team.BlueTeam) {
			The.One.medalMgr.isBorderGuard = false;
		}
		isTakingDamage = true;
		// Each pass removes exactly one hp. Damage(3) with 2 already queued runs five passes, and
		// each pass scores enemy-base points when this is the yellow commander.
		while (damageLeftToTake > 0) {

			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && team == Team.YellowTeam) {
				++The.One.medalMgr.damageDoneThisTurn;
			}
			if (team == Team.YellowTeam) {
				The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["ENEMY_BASE_1_DAMAGE"]);
			}
			// Refreshed before the decrement, so the new value appears on the next pass or at the
			// end.
			this.UpdateHpText();
			if (The.One.persistenceMgr.isTurboMode) {
				yield return StartCoroutine(avatar.Hurt());
			} else {
				_isAnimating = true;
				GameObject bombEffectGO = The.One.bombEffectPool.Pop();
				bombEffectGO.transform.parent = avatar.transform;
				bombEffectGO.transform.localPosition = Vector3.zero;
				bombEffectGO.transform.Translate(Vector3.back);
				bombEffectGO.GetComponent<PackedSprite>().PlayAnim(team + " big");
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);
				yield return StartCoroutine(avatar.Hurt());
				while (bombEffectGO.GetComponent<PackedSprite>().IsAnimating()) {
					yield return null;
				}
				The.One.bombEffectPool.Add(bombEffectGO);
			}
			 _currentHp--;
			// Checks both commanders, not only this one. Blue at or below zero starts game over
			// and stops. Yellow at exactly zero on YellowTeam's turn ends the game only for the
			// listed sources. Yellow below zero calls Overkill and keeps draining.
			if (The.One.battleMgr.CommanderBlue.currentHp <= 0) {
				The.One.gameMgr.StartCoroutine(The.One.gameMgr.GameOverMan());
				break;
			} else if (The.One.battleMgr.CommanderYellow.currentHp == 0 && The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam) {
				if (source != null && (source == "QUANTUM OVERLOAD" || source == "UNSTABLE PHASER!" || source == "MUTATE INTRUDER!" || source == "SPACE GARBAGE" || source == "SELF DESTRUCT")) {
					The.One.gameMgr.StartCoroutine(The.One.gameMgr.GameOverMan());
					break;
				}
			} else if (The.One.battleMgr.CommanderYellow.currentHp < 0) {
				The.One.gameMgr.Overkill();
			}
			 damageLeftToTake--;
		}
		 UpdateHpText();
		isTakingDamage = false;
		_isAnimating = false;
	}

	/// <summary>
	/// Adds one hp per step so the label counts up, playing the heal animation per point unless
	/// turbo mode is on. The whole amount is credited to the blue medal total at the end.
	/// </summary>
	public IEnumerator Heal(int hpToAdd) {
		avatarHealSprite.gameObject.SetActive(true);
		isHealing = true;
		for (int i = 0; i < hpToAdd; ++i) {
			_currentHp++;
			UpdateHpText();
			if (!The.One.persistenceMgr.isTurboMode) {
				_isAnimating = true;
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Heal);
				avatarHealSprite.PlayAnim(0);
				while (avatarHealSprite.IsAnimating()) {
					yield return null;
				}
			}
		}
		avatarHealSprite.gameObject.SetActive(false);
		isHealing = false;
		_isAnimating = false;
		if (team == Team.BlueTeam) {
			The.One.medalMgr.pointsHealedBlueTotal += hpToAdd;
		}
	}

	public void StartIncrementingHp() {
		StartCoroutine("IncrementHp");
	}

	/// <summary>
	/// Adds one hp every 0.04 s up to maxHp, so 0 to 20 takes about 0.8 s.
	/// </summary>
	IEnumerator IncrementHp() {
		while (_currentHp < _maxHp) {
			yield return new WaitForSeconds(0.04f);
			AddHp(1);
		}
		yield return null;
	}

	public void UpdateHpText() {
		hpText.Text = _currentHp.ToString();
	}

	#endregion Methods

}
