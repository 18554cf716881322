using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The.One.store.</summary>
public class Store : MonoBehaviour
{
	public void Show()
	{
		throw new NotImplementedException("Store.Show: Debrief and store");
	}
}
