using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>The.One.speechMgr: the opposing commander's lines, in a bubble by the yellow portrait
/// during battle and in the debrief after it. Lines come from the speech data by commander and
/// key.</summary>
public class SpeechManager : MonoBehaviour
{
	public enum State { Silent, Talking }

	public State state;
	public GameObject speechBubbleGO;
	public SpriteText speechText;

	/// <summary>Seconds a line stays up, plus a little per letter.</summary>
	const float _lineTime = 1.5f;
	const float _letterTime = 0.04f;
	/// <summary>Seconds between two taunts while the player thinks.</summary>
	const float _tauntMinWait = 12f;
	const float _tauntMaxWait = 20f;

	/// <summary>Counts the lines begun, so that a line cut off by a newer one does not hide it.</summary>
	int _lineCount;

	public void HideAllSpeech()
	{
		StopAllCoroutines();
		_lineCount++;
		Util.MoveOffScreen(speechBubbleGO);
		speechText.Text = string.Empty;
		state = State.Silent;
	}

	/// <summary>
	/// The opposing commander says the line for key (for turn, or any turn when turn is -1) and the
	/// portrait talks until it is done. With wait the line waits for a line still being said;
	/// without, it cuts that line off. A key with no line says nothing.
	/// </summary>
	public IEnumerator SpeakLoop(string key, bool wait, int turn)
	{
		string line = LineFor(key, turn);
		if (string.IsNullOrEmpty(line))
		{
			yield break;
		}
		if (wait)
		{
			while (state == State.Talking)
			{
				yield return null;
			}
		}

		int lineNumber = ++_lineCount;
		CommanderAvatar avatar = The.One.battleMgr.CommanderYellow.avatar;
		state = State.Talking;
		speechText.Text = line;
		Vector3 portrait = avatar.transform.position;
		speechBubbleGO.transform.position = new Vector3(portrait.x - 150f, portrait.y, speechBubbleGO.transform.position.z);
		avatar.Talking();

		float until = Time.time + LineTime(line);
		while (Time.time < until && lineNumber == _lineCount)
		{
			yield return null;
		}

		if (lineNumber == _lineCount)
		{
			Util.MoveOffScreen(speechBubbleGO);
			speechText.Text = string.Empty;
			state = State.Silent;
			if (avatar.currentAvatarType == CommanderAvatar.AvatarType.Talking)
			{
				avatar.Idle();
			}
		}
	}

	/// <summary>
	/// The debrief's portrait says the line for key; the line stays in the debrief.
	/// </summary>
	public IEnumerator DebriefSpeakAndWait(string key)
	{
		string line = LineFor(key, -1);
		int lineNumber = ++_lineCount;
		state = State.Talking;
		The.One.debrief.avatarSpeechText.Text = line ?? string.Empty;
		yield return new WaitForSeconds(LineTime(line));
		if (lineNumber == _lineCount)
		{
			state = State.Silent;
		}
	}

	/// <summary>
	/// While the player's turn lasts (started and stopped by name by the turn manager), the
	/// commander now and then taunts, unless turbo mode or pacifist commanders keep it quiet.
	/// </summary>
	public IEnumerator RandomTauntLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(_tauntMinWait, _tauntMaxWait));
			if (!The.One.persistenceMgr.isTurboMode && !The.One.persistenceMgr.pacifistCommanders)
			{
				yield return StartCoroutine(SpeakLoop("TAUNT", true, -1));
			}
		}
	}

	/// <summary>
	/// One of the opposing commander's lines for key: the turn's line in turn (cycling through
	/// the lines), or any of them for turn -1; null when the commander has none.
	/// </summary>
	static string LineFor(string key, int turn)
	{
		List<string> lines = The.One.csvMgr.GetSpeech(key, The.One.gameMgr.opposingCommanderSpriteName);
		if (lines.Count == 0)
		{
			return null;
		}
		return lines[turn >= 0 ? turn % lines.Count : Random.Range(0, lines.Count)];
	}

	static float LineTime(string line)
	{
		return _lineTime + (line == null ? 0 : line.Length) * _letterTime;
	}
}
