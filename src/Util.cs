using UnityEngine;

/// <summary>
/// Position helpers for showing and hiding objects (panels are hidden by moving them away rather
/// than deactivating them) and small team helpers. Called both as Util.X(go) and as go.X().
/// </summary>
public static class Util
{
	/// <summary>
	/// Distance that takes an object well outside any screen.
	/// </summary>
	public const float offDistance = 100000f;

	public static void CenterOnScreen(this GameObject go)
	{
		Vector3 center = The.One.mainCamera.transform.position;
		go.transform.position = new Vector3(center.x, center.y, go.transform.position.z);
	}

	public static void MoveOffScreen(this GameObject go)
	{
		Vector3 center = The.One.mainCamera.transform.position;
		go.transform.position = new Vector3(center.x + offDistance, center.y + offDistance, go.transform.position.z);
	}

	public static void CenterOnParent(this GameObject go)
	{
		go.transform.localPosition = new Vector3(0f, 0f, go.transform.localPosition.z);
	}

	public static void CenterOnParent(this Component c)
	{
		c.gameObject.CenterOnParent();
	}

	public static void MoveOffParent(this GameObject go)
	{
		go.transform.localPosition = new Vector3(offDistance, offDistance, go.transform.localPosition.z);
	}

	public static void MoveOffParent(this Component c)
	{
		c.gameObject.MoveOffParent();
	}

	public static Team GetOtherTeam(Team team)
	{
		if (team == Team.BlueTeam)
		{
			return Team.YellowTeam;
		}
		if (team == Team.YellowTeam)
		{
			return Team.BlueTeam;
		}
		return Team.None;
	}
}
