using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music themes and sound effects, at the volumes stored in the player's prefs.
/// </summary>
public class SoundMgr : MonoBehaviour
{
	public enum SoundName
	{
		ThemeMain, ThemeBattle, ThemeVictory, ThemeDefeat,
		Button, Fail, Bomb1, Heal, DebriefScore, LevelUp, ClubTeaser, CardLoot, CardTransfer,
		CardPlay, DoorSlam, Deploy, Buff1, Debuff1, Armor, Death, Shoot1, UnstablePhaser,
	}

	public const float fadeTime = 1f;

	public AudioSource buttonSource;
	public AudioSource fxSource;

	private Dictionary<SoundName, AudioSource> _themeSources = new Dictionary<SoundName, AudioSource>();
	private float _musicVolume = 1f;

	public void Awake()
	{
		foreach (SoundName theme in new SoundName[] { SoundName.ThemeMain, SoundName.ThemeBattle, SoundName.ThemeVictory, SoundName.ThemeDefeat })
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.clipName = theme.ToString();
			source.loop = true;
			_themeSources[theme] = source;
		}
		buttonSource.clipName = SoundName.Button.ToString();
		SetMusicVolume(PlayerPrefs.GetFloat("player1_music_volume", 1));
		SetSoundFXVolume(PlayerPrefs.GetFloat("player1_fx_volume", 1));
	}

	public void PlayOneShot(SoundName sound)
	{
		fxSource.PlayOneShot(sound.ToString());
	}

	/// <summary>
	/// Lowers the theme to silence over fadeTime, then stops it.
	/// </summary>
	public void FadeOutTheme(SoundName theme)
	{
		if (_themeSources[theme].isPlaying)
		{
			StartCoroutine(FadeOut(_themeSources[theme]));
		}
	}

	private IEnumerator FadeOut(AudioSource source)
	{
		while (source.volume > 0f && source.isPlaying)
		{
			source.volume = Math.Max(0f, source.volume - _musicVolume * Time.deltaTime / fadeTime);
			yield return null;
		}
		source.Stop();
	}

	/// <summary>
	/// Plays the theme again from its start, looping, at the music volume.
	/// </summary>
	public void RestartLoopedTheme(SoundName theme)
	{
		AudioSource source = _themeSources[theme];
		source.Stop();
		source.volume = _musicVolume;
		source.Play();
	}

	public void StopAll()
	{
		StopAllCoroutines();
		foreach (AudioSource source in _themeSources.Values)
		{
			source.Stop();
		}
		fxSource.Stop();
		buttonSource.Stop();
	}

	public void SetMusicVolume(float volume)
	{
		_musicVolume = volume;
		foreach (AudioSource source in _themeSources.Values)
		{
			source.volume = volume;
		}
	}

	public void SetSoundFXVolume(float volume)
	{
		fxSource.volume = volume;
		buttonSource.volume = volume;
	}

	/// <summary>
	/// A burst of shots as planes sweep the lanes.
	/// </summary>
	public IEnumerator StrafingRun()
	{
		for (int i = 0; i < 5; i++)
		{
			PlayOneShot(SoundName.Shoot1);
			yield return new WaitForSeconds(0.1f);
		}
	}
}
