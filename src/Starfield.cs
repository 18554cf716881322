using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The.One.starfield: the space backdrop behind every screen. Each opponent gets its own view of
/// it; the deck editor flies through it.
/// </summary>
public class Starfield : MonoBehaviour
{
	/// <summary>
	/// Units a second the stars drift while flying through space.
	/// </summary>
	public float flyingSpeed = 100f;

	public bool isFlying { get; private set; }

	public void SetPosition(Vector2 position)
	{
		transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
	}

	public void StartFlyingThroughSpace()
	{
		isFlying = true;
	}

	public void StopFlyingThroughSpace()
	{
		isFlying = false;
	}

	public void Update()
	{
		if (isFlying)
		{
			transform.Translate(new Vector3(-flyingSpeed * Time.deltaTime, 0f, 0f));
		}
	}
}
