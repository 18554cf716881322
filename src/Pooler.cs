/*
 * Keeps a pool of instances of one prefab under this object's transform, loaded from Resources
 * under "Prefabs/". Pop hands out the first child, or a new instance when the pool is empty. While
 * allowRegenerate is set, Update adds one new instance per frame until poolSize is reached.
 */
using UnityEngine;

public class Pooler : MonoBehaviour {
	public int poolSize;
	public string prefabPath = string.Empty;

	public bool allowRegenerate { get; set; }

	public void Awake()
	{
		allowRegenerate = false;
	}

	public void Update()
	{
		if (allowRegenerate)
		{
			// Adds one instance per frame, and clears the flag once the pool is full.
			if (!IsFull())
			{
				Add(Instantiate((GameObject)Resources.Load("Prefabs/" + prefabPath)) as GameObject);
			}
			else
			{
				allowRegenerate = false;
			}
		}
	}

	public bool IsEmpty()
	{
		return transform.childCount <= 0;
	}

	public bool IsFull()
	{
		return gameObject.transform.childCount >= poolSize;
	}
	
	public void Add(GameObject go)
	{
		if (go != null && go.transform != null)
		{
			// A pooled object is reparented under the pooler and kept at its local origin.
			go.transform.parent = gameObject.transform;
			go.transform.localPosition = Vector3.zero;
		}
	}

	public GameObject Pop()
	{
		if (IsEmpty())
		{
			// When the pool is empty a fresh instance is made, so Pop does not return null unless
			// the prefab fails to load.
			return Instantiate((GameObject)Resources.Load("Prefabs/" + prefabPath)) as GameObject;
		}

		return New();
	}

	public GameObject New()
	{
		// Takes the first child, so it must only be called when the pool has at least one child.
		GameObject go = transform.GetChild(0).gameObject;
		go.transform.parent = null;
		return go;
	}

	public void Clear()
	{
		while (transform.childCount > 0) {
			GameObject go = transform.GetChild(0).gameObject;
			// Detaching first lowers childCount at once. Destroy takes effect later, so without
			// the detach this loop would not end.
			go.transform.parent = null;
			Destroy(go);
		}
	}
}
