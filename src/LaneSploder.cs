using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Explosions over a whole lane (or over all lanes for LaneID.None) for lane-wide tactics.
/// </summary>
public class LaneSploder : MonoBehaviour
{
	public enum Style { Generic, Bomb }

	public Style style;
	public bool isAnimating;
	/// <summary>One explosion sprite per lane, indexed by lane number 1 to 3 (index 0 unused).</summary>
	public PackedSprite[] splodeSprites;

	/// <summary>
	/// Plays the explosion of the current style centred on the lane (every lane for LaneID.None);
	/// isAnimating stays true until it has played.
	/// </summary>
	public void StartSplode(LaneID laneID)
	{
		isAnimating = true;
		StartCoroutine(Splode(laneID));
	}

	IEnumerator Splode(LaneID laneID)
	{
		List<PackedSprite> sprites = new List<PackedSprite>();
		for (int lane = 1; lane <= 3; ++lane)
		{
			if (laneID == LaneID.None || laneID == (LaneID)lane)
			{
				PackedSprite sprite = splodeSprites[lane];
				Vector3 midway = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)lane][ZoneID.Midway].transform.position;
				sprite.gameObject.SetActive(true);
				sprite.transform.position = new Vector3(midway.x, midway.y, sprite.transform.position.z);
				sprite.PlayAnim(style == Style.Bomb ? "bomb" : "generic");
				sprites.Add(sprite);
			}
		}
		if (style == Style.Bomb)
		{
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);
		}
		foreach (PackedSprite sprite in sprites)
		{
			while (sprite.IsAnimating())
			{
				yield return null;
			}
			sprite.gameObject.SetActive(false);
		}
		isAnimating = false;
	}
}
