// Stand-in for the EZ GUI scroll list and its item container.
// Nesting: list object / "mover" (a child the list makes; scrolling moves it) / item container /
// the item's own objects, so an object parented to a container has transform.parent.parent.parent
// == the list. Items sit in a row with a fixed step: itemSize plus itemSpacing.
using System;
using UnityEngine;

/// <summary>One entry of a scroll list; AddChild registers the controls it holds.</summary>
public class UIListItemContainer : EZControl
{
	private GameObject[] _children = new GameObject[0];

	public void AddChild(GameObject go)
	{
		if (Find(_children, go) < 0)
		{
			_children = Insert(_children, go, _children.Length);
		}
	}

	public void RemoveChild(GameObject go)
	{
		_children = Array.FindAll(_children, child => !ReferenceEquals(child, go));
	}

	// By reference: the engine's == counts every destroyed object as null.
	internal static int Find<T>(T[] array, T item) => Array.FindIndex(array, x => ReferenceEquals(x, item));

	// A new array each time: clones made by Instantiate may share the old one.
	internal static T[] Insert<T>(T[] array, T item, int position)
	{
		T[] grown = new T[array.Length + 1];
		Array.Copy(array, 0, grown, 0, position);
		grown[position] = item;
		Array.Copy(array, position, grown, position + 1, array.Length - position);
		return grown;
	}
}

public class UIScrollList : MonoBehaviour
{
	/// <summary>Gap between items.</summary>
	public float itemSpacing;
	/// <summary>Item width.</summary>
	public float itemSize;
	/// <summary>The visible part, centred on the list; the first item starts at its left edge.</summary>
	public Vector2 viewableArea;

	private UIListItemContainer[] _items = new UIListItemContainer[0];
	/// <summary>0 shows the start of the list, 1 its end.</summary>
	private float _scroll;

	public int Count => _items.Length;

	public void AddItem(GameObject itemGO)
	{
		UIListItemContainer item = itemGO.GetComponent<UIListItemContainer>();
		if (item == null)
		{
			item = itemGO.AddComponent<UIListItemContainer>();
		}
		InsertItem(item, _items.Length);
	}

	public void InsertItem(UIListItemContainer container, int position)
	{
		_items = UIListItemContainer.Insert(_items, container, Math.Clamp(position, 0, _items.Length));
		container.transform.parent = Mover();
		Layout();
	}

	public void RemoveItem(UIListItemContainer container, bool destroy)
	{
		if (UIListItemContainer.Find(_items, container) < 0)
		{
			return;
		}
		_items = Array.FindAll(_items, other => !ReferenceEquals(other, container));
		if (destroy)
		{
			Destroy(container.gameObject);
		}
		Layout();
	}

	public void ClearList(bool destroy)
	{
		if (destroy)
		{
			foreach (UIListItemContainer item in _items)
			{
				if (item != null)
				{
					Destroy(item.gameObject);
				}
			}
		}
		_items = new UIListItemContainer[0];
		_scroll = 0f;
		Layout();
	}

	public UIListItemContainer GetItem(int index) => index >= 0 && index < _items.Length ? _items[index] : null;

	public void ScrollListTo(float pos)
	{
		_scroll = Math.Clamp(pos, 0f, 1f);
		Layout();
	}

	/// <summary>Brings the item to the start of the view, as far as the list can scroll; at once.</summary>
	public void ScrollToItem(UIListItemContainer item, float scrollTime)
	{
		int index = UIListItemContainer.Find(_items, item);
		if (index >= 0)
		{
			float range = ScrollRange();
			_scroll = range > 0f ? Math.Clamp(index * Step() / range, 0f, 1f) : 0f;
			Layout();
		}
	}

	private float Step() => itemSize + itemSpacing;

	private float ScrollRange() => Math.Max(0f, _items.Length * Step() - itemSpacing - viewableArea.x);

	private void Layout()
	{
		float start = -viewableArea.x / 2f + itemSize / 2f;
		for (int i = 0; i < _items.Length; i++)
		{
			Transform t = _items[i].transform;
			t.localPosition = new Vector3(start + i * Step(), 0f, t.localPosition.z);
		}
		Mover().localPosition = new Vector3(-_scroll * ScrollRange(), 0f, 0f);
	}

	private Transform Mover()
	{
		Transform mover = transform.Find("mover");
		if (mover == null)
		{
			mover = new GameObject("mover").transform;
			mover.parent = transform;
			mover.localPosition = Vector3.zero;
			mover.localScale = new Vector3(1f, 1f, 1f);
		}
		return mover;
	}
}
