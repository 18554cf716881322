/*
 * Drives a commander portrait sprite through its animation states and records the current one.
 * Each state plays an animation named from the commander's sprite name plus a suffix; Hate uses a
 * PLAYER prefix instead. Hurt is a coroutine that waits out the hurt animation, then switches to
 * Talking or Idle depending on the speech manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CommanderAvatar : MonoBehaviour {


	#region Enumerations

	public enum AvatarType {
		Portrait,
		Idle,
		Talking,
		Hurt,
		Defeated
	}


	#endregion Enumerations

	private CommanderAvatar.AvatarType _currentAvatarType;

	#region Unity Array Fields

	public PackedSprite sprite;
	public EnemyCommander commander;


	#endregion Unity Array Fields

	#region Short Accessor Properties

	public CommanderAvatar.AvatarType currentAvatarType {
		get {
			return _currentAvatarType;
		}
	}

	#endregion Short Accessor Properties

	#region Methods

	public void Portrait() {
		PlayAnim("portrait");
		_currentAvatarType = CommanderAvatar.AvatarType.Portrait;
	}

	public void Idle() {
		PlayAnim("idle");
		_currentAvatarType = CommanderAvatar.AvatarType.Idle;
	}
	/// <summary>
	/// Ignored while Hurt plays. CplKrak has no talk animation and falls back to Idle.
	/// </summary>
	public void Talking() {
		if (_currentAvatarType != CommanderAvatar.AvatarType.Hurt) {
			if (commander == EnemyCommander.CplKrak) {
				Idle();
			} else {
				PlayAnim("talk");
				_currentAvatarType = CommanderAvatar.AvatarType.Talking;
			}
		}
	}

	public IEnumerator Hurt() {
		// In turbo mode no hurt animation plays and the avatar goes straight to Talking or Idle.
		// Hate always goes to Idle.
		if (!The.One.persistenceMgr.isTurboMode) {
			PlayAnim("hurt");
			_currentAvatarType = CommanderAvatar.AvatarType.Hurt;
			// Ends early if another call changes the state, e.g. to Defeated, while hurt plays, and
			// then leaves that state as it is.
			while (_currentAvatarType == CommanderAvatar.AvatarType.Hurt && sprite.IsAnimating()) {
				yield return null;
			}
			if (_currentAvatarType != CommanderAvatar.AvatarType.Hurt) {
				yield break;
			}
				_currentAvatarType = CommanderAvatar.AvatarType.Idle;
		}
		if (The.One.speechMgr.state == SpeechManager.State.Talking && commander != EnemyCommander.Hate) {
			Talking();
		} else {
			Idle();
		}
	}

	public void Defeated() {
		// SgtSlam shows its portrait instead of a defeated animation, so its state reads Portrait.
		if (commander == EnemyCommander.SgtSlam) {
			PlayAnim("portrait");
			_currentAvatarType = CommanderAvatar.AvatarType.Portrait;
		} else {
			PlayAnim("defeated");
			_currentAvatarType = CommanderAvatar.AvatarType.Defeated;
		}
	}

	private void PlayAnim(string suffix) {
		if (commander == EnemyCommander.Hate) {
			sprite.PlayAnim("PLAYER " + suffix);
		} else {
			sprite.PlayAnim(GameMgr.SpriteNameForCommander(commander) + " " + suffix);
		}
	}


	#endregion Methods

}
