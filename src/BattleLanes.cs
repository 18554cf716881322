using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The three lanes, A at the top to C at the bottom: each child object is a lane holding its 21
/// zones, blue base on the left. Sits over the bottom dashboard, left of the right one.
/// </summary>
public class BattleLanes : MonoBehaviour
{
	/// <summary>Only .transform is used (placed by the expanded card while deploying).</summary>
	public PackedSprite selectLaneSprite;
	public float zoneButtonWidth = 20f;
	public float zoneSpacing = 2f;
	/// <summary>Height of a zone button.</summary>
	public float zoneButtonHeight = 24f;
	/// <summary>Room kept above the lanes for the avatar frames.</summary>
	public float topMargin = 60f;

	Dictionary<LaneID, Dictionary<ZoneID, Zone>> _zoneDict;

	/// <summary>
	/// Every zone by lane and zone id (in ZoneID order), read from the lane objects the first time
	/// it is asked for; neighbours are linked along each lane.
	/// </summary>
	public Dictionary<LaneID, Dictionary<ZoneID, Zone>> zoneDict
	{
		get
		{
			if (_zoneDict == null)
			{
				_zoneDict = new Dictionary<LaneID, Dictionary<ZoneID, Zone>>();
				for (int lane = 1; lane <= 3; ++lane)
				{
					_zoneDict[(LaneID)lane] = new Dictionary<ZoneID, Zone>();
				}
				foreach (Transform laneTransform in transform)
				{
					foreach (Transform child in laneTransform)
					{
						Zone zone = child.GetComponent<Zone>();
						if (zone != null)
						{
							_zoneDict[zone.LaneID][zone.ZoneID] = zone;
						}
					}
				}
				foreach (Dictionary<ZoneID, Zone> zones in _zoneDict.Values)
				{
					for (int i = (int)ZoneID.BlueBase; i <= (int)ZoneID.YellowBase; ++i)
					{
						zones[(ZoneID)i].LeftNeighbor = i > (int)ZoneID.BlueBase ? zones[(ZoneID)(i - 1)] : null;
						zones[(ZoneID)i].RightNeighbor = i < (int)ZoneID.YellowBase ? zones[(ZoneID)(i + 1)] : null;
					}
				}
			}
			return _zoneDict;
		}
	}

	/// <summary>
	/// Spreads the lanes over the room between the bottom and right dashboards and the avatar
	/// frames, and lines the zones up one zone pitch apart, centred.
	/// </summary>
	public void InitLayout()
	{
		MainCamera cam = The.One.mainCamera;
		float rightWidth = Mathf.Round(cam.screenWidthMagnified * 0.127f);
		float bottomHeight = (cam.isSquished ? 65f : 79f) * 2f + 3f;
		float left = -cam.screenHalfWidthMagnified;
		float right = cam.screenHalfWidthMagnified - rightWidth;
		float bottom = -cam.screenHalfHeightMagnified + bottomHeight;
		float top = cam.screenHalfHeightMagnified - topMargin;
		float laneHeight = (top - bottom) / 3f;
		float pitch = zoneButtonWidth + zoneSpacing;
		float firstX = Mathf.Round((left + right) / 2f - pitch * 10f);

		transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
		for (int lane = 1; lane <= 3; ++lane)
		{
			Transform laneTransform = zoneDict[(LaneID)lane][ZoneID.BlueBase].transform.parent;
			float y = Mathf.Round(top - laneHeight * (lane - 0.5f));
			laneTransform.localPosition = new Vector3(0, y, laneTransform.localPosition.z);
			foreach (Zone zone in zoneDict[(LaneID)lane].Values)
			{
				zone.transform.localPosition = new Vector3(firstX + pitch * (int)zone.ZoneID, 0, zone.transform.localPosition.z);
				BTButton button = zone.GetComponent<BTButton>();
				button.width = zoneButtonWidth;
				button.height = zoneButtonHeight;
				button.UpdateCamera();
			}
		}
	}
}
