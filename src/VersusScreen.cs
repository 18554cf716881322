using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The.One.vs: two doors that slide shut over the screen while a battle loads, showing who fights
/// whom, and slide open again.
/// </summary>
public class VersusScreen : MonoBehaviour
{
	public const float doorTime = 0.5f;

	public PackedSprite leftDoor;
	public PackedSprite rightDoor;
	public SpriteText versusLabel;

	public bool isClosed { get; private set; }

	public void Awake()
	{
		versusLabel.gameObject.SetActive(false);
		PlaceDoors(1f);
	}

	public IEnumerator CloseDoors()
	{
		Util.CenterOnScreen(gameObject);
		versusLabel.Text = "PLAYER 1 VS " + The.One.gameMgr.opposingCommanderVersusName;
		yield return StartCoroutine(SlideDoors(1f, 0f));
		versusLabel.gameObject.SetActive(true);
		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DoorSlam);
		isClosed = true;
	}

	public IEnumerator OpenDoors()
	{
		versusLabel.gameObject.SetActive(false);
		isClosed = false;
		yield return StartCoroutine(SlideDoors(0f, 1f));
	}

	/// <summary>
	/// Moves the doors from one opening to another over doorTime: 0 is shut, 1 is fully open
	/// (each door a screen half beyond its edge).
	/// </summary>
	private IEnumerator SlideDoors(float from, float to)
	{
		float elapsed = 0f;
		while (elapsed < doorTime)
		{
			PlaceDoors(from + (to - from) * elapsed / doorTime);
			elapsed += Time.deltaTime;
			yield return null;
		}
		PlaceDoors(to);
	}

	private void PlaceDoors(float opening)
	{
		float halfWidth = The.One.mainCamera.screenHalfWidthMagnified;
		leftDoor.width = halfWidth;
		rightDoor.width = halfWidth;
		leftDoor.height = The.One.mainCamera.screenHeightMagnified;
		rightDoor.height = The.One.mainCamera.screenHeightMagnified;
		leftDoor.transform.localPosition = new Vector3(-halfWidth / 2f - opening * halfWidth * 2f, 0f, leftDoor.transform.localPosition.z);
		rightDoor.transform.localPosition = new Vector3(halfWidth / 2f + opening * halfWidth * 2f, 0f, rightDoor.transform.localPosition.z);
	}
}
