using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The.One.xpMgr: the player's level, worked out from the XP that persistenceMgr keeps.
/// </summary>
public class XPMgr : MonoBehaviour
{
	/// <summary>The level the stored XP has reached, as of the last RefreshLevelInfo.</summary>
	public XPLevel levelInfo;

	public void Awake()
	{
		RefreshLevelInfo();
	}

	public void RefreshLevelInfo()
	{
		levelInfo = The.One.csvMgr.GetLevelForXP(GetStoredXP());
	}

	/// <summary>
	/// The XP still missing to reach two levels above the current one (the top level when that is
	/// past it).
	/// </summary>
	public int NeededForLevelAfterNext()
	{
		int topLevel = The.One.csvMgr.GetLevelForXP(int.MaxValue).level;
		XPLevel levelAfterNext = The.One.csvMgr.GetLevel(Math.Min(levelInfo.level + 2, topLevel));
		return levelAfterNext.xp - GetStoredXP();
	}

	/// <summary>Adds to the XP record; SavePrefs stores it.</summary>
	public void AddXP(int xp)
	{
		The.One.persistenceMgr.xp += xp;
	}

	public int GetStoredXP()
	{
		return The.One.persistenceMgr.xp;
	}
}
