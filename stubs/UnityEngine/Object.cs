// Stand-in for the Unity engine: Object, Component, Behaviour and GameObject.
// Lifetime, activation and messages are driven by EngineLoop.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	/// <summary>Base of everything the engine owns. As in Unity, a destroyed object compares equal to null.</summary>
	public class Object {
		private string _name = string.Empty;
		internal bool _destroyed;

		public virtual string name {
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>Copies a GameObject with its whole tree (see EngineLoop.Copy).</summary>
		public static Object Instantiate(Object original) { return EngineLoop.Copy(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)EngineLoop.Copy(original); }

		/// <summary>Destroys the object and its children at the end of the frame.</summary>
		public static void Destroy(GameObject obj) { EngineLoop.DestroyLater(obj); }

		public static bool operator ==(Object a, Object b) {
			bool aNull = a is null || a._destroyed, bNull = b is null || b._destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) {
			return other is Object o ? this == o : other == null && _destroyed;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
	}

	/// <summary>Something attached to a GameObject.</summary>
	public class Component : Object {
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }

		public override string name {
			get { return _gameObject == null ? base.name : _gameObject.name; }
			set { if (_gameObject == null) base.name = value; else _gameObject.name = value; }
		}

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
	}

	/// <summary>A component that can be switched on and off.</summary>
	public class Behaviour : Component {
		internal bool _enabled = true;

		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb) EngineLoop.Refresh(mb);
			}
		}	}

	/// <summary>A node of the scene: a Transform plus components.</summary>
	public class GameObject : Object {
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _doomed;
		internal bool _prefab;
		private readonly Transform _transform;

		public GameObject(string name) {
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			EngineLoop.Created(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return _transform; } }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy {
			get {
				for (Transform t = _transform; t != null; t = t._parent) {
					if (!t._gameObject._activeSelf) return false;
				}
				return true;
			}
		}

		/// <summary>Not destroyed and not part of a registered prefab.</summary>
		internal bool inScene {
			get {
				for (Transform t = _transform; t != null; t = t._parent) {
					if (t._gameObject._prefab) return false;
				}
				return !_destroyed;
			}
		}

		public void SetActive(bool value) {
			if (_activeSelf == value) return;
			_activeSelf = value;
			EngineLoop.RefreshTree(this);
		}

		public T GetComponent<T>() {
			foreach (Component c in _components) {
				if (c is T t) return t;
			}
			return default(T);
		}

		/// <summary>Depth first, this object included; only active objects (as in Unity).</summary>
		public T GetComponentInChildren<T>() {
			List<T> found = new List<T>();
			if (activeInHierarchy) Collect(this, found, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			List<T> found = new List<T>();
			if (activeInHierarchy) Collect(this, found, false);
			return found.ToArray();
		}

		private static bool Collect<T>(GameObject go, List<T> found, bool firstOnly) {
			foreach (Component c in go._components) {
				if (c is T t) {
					found.Add(t);
					if (firstOnly) return true;
				}
			}
			foreach (Transform child in go._transform._children) {
				if (child._gameObject._activeSelf && Collect(child._gameObject, found, firstOnly)) return true;
			}
			return false;
		}

		public T AddComponent<T>() where T : Component {
			T c = (T)Activator.CreateInstance(typeof(T), true);
			EngineLoop.Attach(this, c);
			if (c is MonoBehaviour mb) EngineLoop.Refresh(mb);
			return c;
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			EngineLoop.Broadcast(this, methodName, options);
		}
	}
}
