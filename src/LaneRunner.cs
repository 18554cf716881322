using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Runs a sprite down a lane (guerrilla strike, strafing run, medic dispatch).</summary>
public class LaneRunner : MonoBehaviour
{
	public PackedSprite runnerSprite;
	/// <summary>Frames a second of the runner's animation.</summary>
	public float framerate = 15f;
	/// <summary>Seconds the current run takes: its frame count at the runner's frame rate.</summary>
	public float AdjustedAnimLength;
	public bool isAnimating;

	/// <summary>
	/// Shows the runner moving from startPos to endPos over frameCount animation frames (15 for a
	/// one-second run); isAnimating stays true until it arrives.
	/// </summary>
	public void StartRun(Vector3 startPos, Vector3 endPos, int frameCount)
	{
		AdjustedAnimLength = frameCount / framerate;
		isAnimating = true;
		StopAllCoroutines();
		StartCoroutine(Run(startPos, endPos));
	}

	IEnumerator Run(Vector3 startPos, Vector3 endPos)
	{
		runnerSprite.gameObject.SetActive(true);
		runnerSprite.PlayAnim("run");
		float z = runnerSprite.transform.position.z;
		for (float t = 0; t < AdjustedAnimLength; t += Time.deltaTime)
		{
			float f = t / AdjustedAnimLength;
			runnerSprite.transform.position = new Vector3(startPos.x + (endPos.x - startPos.x) * f, startPos.y + (endPos.y - startPos.y) * f, z);
			yield return null;
		}
		runnerSprite.transform.position = new Vector3(endPos.x, endPos.y, z);
		runnerSprite.gameObject.SetActive(false);
		isAnimating = false;
	}
}
