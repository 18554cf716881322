// Stand-in for the Unity engine: Transform (position and scale only; nothing in the game rotates).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>
	/// Place in the hierarchy. World position = parent's world position + localPosition scaled by the
	/// parents' lossy scale.
	/// </summary>
	public class Transform : Component, IEnumerable {
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition;
		internal Vector3 _localScale = new Vector3(1f, 1f, 1f);

		public Vector3 localPosition {
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Vector3 localScale {
			get { return _localScale; }
			set { _localScale = value; }
		}

		private Vector3 lossyScale {
			get {
				Vector3 s = _localScale;
				for (Transform p = _parent; p != null; p = p._parent) s = Vector3.Scale(s, p._localScale);
				return s;
			}
		}

		public Vector3 position {
			get { return _parent == null ? _localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, _localPosition); }
			set { _localPosition = _parent == null ? value : Divide(value - _parent.position, _parent.lossyScale); }
		}

		/// <summary>Setting the parent keeps the world position and scale, as Unity does.</summary>
		public Transform parent {
			get { return _parent; }
			set {
				if (ReferenceEquals(value, _parent)) return;
				Vector3 worldPosition = position, worldScale = lossyScale;
				if (_parent != null) _parent._children.Remove(this);
				_parent = value;
				if (value != null) value._children.Add(this);
				position = worldPosition;
				_localScale = value == null ? worldScale : Divide(worldScale, value.lossyScale);
				EngineLoop.RefreshTree(_gameObject);
			}
		}

		public int childCount { get { return _children.Count; } }

		public Transform GetChild(int index) { return _children[index]; }

		/// <summary>A child by name, or a '/'-separated path of child names.</summary>
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				t = t._children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void Translate(Vector3 translation) { position = position + translation; }

		/// <summary>Enumerates a snapshot of the children, so the loop may move them elsewhere.</summary>
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		private static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
