// Stand-in for the Unity engine: the player loop. Scene loading, frames, messages, coroutines,
// Instantiate, Destroy, input and GUI, plus the helpers the program and the tests drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Drives the stand-in engine. A scene is built between BeginScene and EndScene; Step runs one
	/// frame: input, Start, Update, coroutines, LateUpdate, OnGUI, end of frame (WaitForEndOfFrame,
	/// deferred Destroy), then time advances 1/60 s x Time.timeScale.
	/// </summary>
	public static class EngineLoop {
		internal const float frameSeconds = 1f / 60f;

		/// <summary>Texts drawn by GUILayout in the last frame's OnGUI pass, in order.</summary>
		public static List<string> lastGUI = new List<string>();

		/// <summary>Exceptions caught in messages and coroutines, and engine errors (e.g. a coroutine started on an inactive object).</summary>
		public static int errorCount;

		internal static int _frame;
		internal static double _time;
		internal static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

		private static readonly List<GameObject> _objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		private static readonly List<Camera> _cameras = new List<Camera>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<GameObject> _doomed = new List<GameObject>();
		private static readonly HashSet<KeyCode> _keysQueued = new HashSet<KeyCode>();
		private static readonly List<string> _clicksQueued = new List<string>();
		private static readonly List<string> _clicks = new List<string>();
		private static string _typedQueued;
		private static string _typed;
		private static List<string> _gui = new List<string>();
		private static bool _loading;
		private static int _stamp;
		private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		// ---- driver ----

		/// <summary>Starts building a scene: Awake is held back until EndScene.</summary>
		public static void BeginScene() { _loading = true; }

		/// <summary>Ends the build: Awake (then OnEnable) on every component of every active object, in creation order.</summary>
		public static void EndScene() {
			_loading = false;
			foreach (GameObject go in _objects.ToArray()) {
				foreach (Component c in go._components.ToArray()) {
					if (c is MonoBehaviour mb) Refresh(mb);
				}
			}
		}

		/// <summary>Runs one frame.</summary>
		public static void Step() {
			Time._deltaTime = frameSeconds * Time.timeScale;
			_keysDown.Clear();
			_keysDown.UnionWith(_keysQueued);
			_keysQueued.Clear();

			foreach (MonoBehaviour mb in _behaviours.ToArray()) {
				if (mb._isLive && !mb._isStarted) {
					mb._isStarted = true;
					if (Send(mb, "Start") is IEnumerator routine) StartRoutine(mb, routine, null);
				}
			}
			SendAll("Update");
			ResumeCoroutines(false);
			SendAll("LateUpdate");

			_gui = new List<string>();
			_clicks.Clear();
			_clicks.AddRange(_clicksQueued);
			_clicksQueued.Clear();
			_typed = _typedQueued;
			_typedQueued = null;
			SendAll("OnGUI");
			lastGUI = _gui;
			_clicks.Clear();
			_typed = null;

			ResumeCoroutines(true);
			DestroyDoomed();
			_frame++;
			_time += (double)frameSeconds * Time.timeScale;
		}

		/// <summary>Runs round(seconds x 60) frames, whatever Time.timeScale is.</summary>
		public static void Run(float seconds) {
			int frames = (int)Math.Round(seconds * 60.0);
			for (int i = 0; i < frames; i++) Step();
		}

		/// <summary>The key is down (Input.GetKeyDown) during the next frame only.</summary>
		public static void KeyDown(KeyCode key) { _keysQueued.Add(key); }

		/// <summary>GUILayout.Button(label) returns true once during the next OnGUI pass.</summary>
		public static void ClickGUI(string label) { _clicksQueued.Add(label); }

		/// <summary>The next OnGUI pass's first GUILayout.TextField returns this text.</summary>
		public static void TypeGUI(string text) { _typedQueued = text; }

		/// <summary>
		/// Destroys everything at once (no messages), forgets registered prefabs and resets time,
		/// input, GUI, errorCount, Screen and Application.quitRequested; PlayerPrefs are read again
		/// from the current Application.persistentDataPath.
		/// </summary>
		public static void Clear() {
			foreach (Coroutine c in _coroutines) c._done = true;
			foreach (GameObject go in _objects) {
				go._destroyed = true;
				foreach (Component c in go._components) c._destroyed = true;
			}
			_objects.Clear();
			_behaviours.Clear();
			_cameras.Clear();
			_coroutines.Clear();
			_doomed.Clear();
			Resources.Forget();
			_loading = false;
			_frame = 0;
			_time = 0;
			_stamp = 0;
			Time.timeScale = 1f;
			Time._deltaTime = frameSeconds;
			_keysQueued.Clear();
			_keysDown.Clear();
			_clicksQueued.Clear();
			_clicks.Clear();
			_typedQueued = null;
			_typed = null;
			lastGUI = new List<string>();
			errorCount = 0;
			Screen.width = Screen.defaultWidth;
			Screen.height = Screen.defaultHeight;
			Application.quitRequested = false;
			PlayerPrefs.Reload();
		}

		/// <summary>Scene roots (no parent, not registered prefabs) in creation order.</summary>
		public static IEnumerable<GameObject> roots {
			get { return _objects.Where(go => go.transform._parent == null && go.inScene).ToList(); }
		}

		/// <summary>
		/// The object at a '/'-separated path of names from a root. Among siblings of one name the
		/// first is "name", the second "name#2" and so on (all siblings counted, active or not).
		/// </summary>
		public static GameObject FindPath(string path) {
			IEnumerable<Transform> siblings = roots.Select(go => go.transform);
			Transform found = null;
			foreach (string part in path.Split('/')) {
				found = Pick(siblings, part);
				if (found == null) return null;
				siblings = found._children;
			}
			return found == null ? null : found.gameObject;
		}

		/// <summary>The path FindPath accepts for go.</summary>
		public static string PathOf(GameObject go) {
			List<string> parts = new List<string>();
			for (Transform t = go.transform; t != null; t = t._parent) {
				IEnumerable<Transform> siblings = t._parent != null ? t._parent._children : roots.Select(r => r.transform);
				int n = 1;
				foreach (Transform s in siblings) {
					if (ReferenceEquals(s, t)) break;
					if (s.name == t.name) n++;
				}
				parts.Insert(0, n == 1 ? t.name : t.name + "#" + n);
			}
			return string.Join("/", parts);
		}

		/// <summary>
		/// Active, and its world position lies in the view of the first enabled camera: camera position
		/// ± (orthographicSize x width / height, orthographicSize), widened by 1%. True without a camera.
		/// </summary>
		public static bool IsOnScreen(GameObject go) {
			if (go == null || !go.activeInHierarchy || !go.inScene) return false;
			Camera cam = FirstCamera();
			if (cam == null) return true;
			Vector3 c = cam.transform.position, p = go.transform.position;
			float halfHeight = cam.orthographicSize * 1.01f;
			float halfWidth = halfHeight * Screen.width / Screen.height;
			return Math.Abs(p.x - c.x) <= halfWidth && Math.Abs(p.y - c.y) <= halfHeight;
		}

		private static Transform Pick(IEnumerable<Transform> siblings, string part) {
			int hash = part.LastIndexOf('#');
			if (hash > 0 && int.TryParse(part.Substring(hash + 1), out int n) && n >= 2) {
				string baseName = part.Substring(0, hash);
				Transform t = siblings.Where(s => s.name == baseName).Skip(n - 1).FirstOrDefault();
				if (t != null) return t;
			}
			return siblings.FirstOrDefault(s => s.name == part);
		}

		private static Camera FirstCamera() {
			foreach (Camera cam in _cameras) {
				if (!cam._destroyed && cam._enabled && cam._gameObject.activeInHierarchy && cam._gameObject.inScene) return cam;
			}
			return null;
		}

		// ---- objects and messages ----

		internal static void Created(GameObject go) { _objects.Add(go); }

		internal static void Attach(GameObject go, Component c) {
			c._gameObject = go;
			go._components.Add(c);
			if (c is MonoBehaviour mb) _behaviours.Add(mb);
			if (c is Camera cam) _cameras.Add(cam);
		}

		/// <summary>Brings a behaviour's Awake / OnEnable / OnDisable and coroutines up to date with its state.</summary>
		internal static void Refresh(MonoBehaviour mb) {
			bool active = !mb._destroyed && mb._gameObject.activeInHierarchy && mb._gameObject.inScene;
			if (active && !_loading && !mb._isAwake) {
				mb._isAwake = true;
				Send(mb, "Awake");
				active = !mb._destroyed && mb._gameObject.activeInHierarchy && mb._gameObject.inScene;
			}
			bool live = active && mb._isAwake && mb._enabled;
			if (live != mb._isLive) {
				mb._isLive = live;
				Send(mb, live ? "OnEnable" : "OnDisable");
			}
			if (!active && mb._coroutineCount > 0) StopRoutines(mb, c => true);
		}

		internal static void RefreshTree(GameObject go) {
			foreach (Component c in go._components.ToArray()) {
				if (c is MonoBehaviour mb) Refresh(mb);
			}
			foreach (Transform child in go.transform._children.ToArray()) RefreshTree(child._gameObject);
		}

		/// <summary>A parameterless instance method of that name, any visibility, declared below MonoBehaviour.</summary>
		internal static MethodInfo FindMethod(Type type, string name) {
			if (_methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			}
			_methods[(type, name)] = m;
			return m;
		}

		/// <summary>Calls the message if the behaviour defines it; an exception is reported, not thrown.</summary>
		private static object Send(MonoBehaviour mb, string name) {
			MethodInfo m = FindMethod(mb.GetType(), name);
			return m == null ? null : Call(mb, m);
		}

		private static object Call(MonoBehaviour mb, MethodInfo m) {
			try {
				return m.Invoke(mb, null);
			}
			catch (TargetInvocationException e) {
				ReportException(e.InnerException ?? e);
			}
			return null;
		}

		private static void SendAll(string name) {
			foreach (MonoBehaviour mb in _behaviours.ToArray()) {
				if (mb._isLive && mb._isStarted) Send(mb, name);
			}
		}

		internal static void Broadcast(GameObject go, string name, SendMessageOptions options) {
			bool received = false;
			if (go.activeInHierarchy) BroadcastTree(go, name, ref received);
			if (!received && options == SendMessageOptions.RequireReceiver) EngineError("BroadcastMessage " + name + " has no receiver!");
		}

		private static void BroadcastTree(GameObject go, string name, ref bool received) {
			foreach (Component c in go._components.ToArray()) {
				MethodInfo m = c is MonoBehaviour mb ? FindMethod(mb.GetType(), name) : null;
				if (m != null) {
					received = true;
					Call((MonoBehaviour)c, m);
				}
			}
			foreach (Transform child in go.transform._children.ToArray()) {
				if (child._gameObject._activeSelf) BroadcastTree(child._gameObject, name, ref received);
			}
		}

		internal static void ReportException(Exception e) {
			errorCount++;
			Debug.LogError(e.ToString());
		}

		internal static void EngineError(string message) {
			errorCount++;
			Debug.LogError(message);
		}

		// ---- coroutines ----

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string methodName) {
			if (routine == null) {
				EngineError("StartCoroutine: routine is null");
				return Coroutine.Finished();
			}
			if (mb._destroyed || !mb._gameObject.activeInHierarchy || !mb._gameObject.inScene) {
				EngineError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return Coroutine.Finished();
			}
			Coroutine c = new Coroutine { _owner = mb, _routine = routine, _methodName = methodName };
			_coroutines.Add(c);
			mb._coroutineCount++;
			Advance(c);
			return c;
		}

		/// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
		private static void Advance(Coroutine c) {
			while (!c._done) {
				object y;
				try {
					if (!c._routine.MoveNext()) {
						End(c, true);
						return;
					}
					y = c._routine.Current;
				}
				catch (Exception e) {
					ReportException(e);
					End(c, true);
					return;
				}
				if (c._done) return;
				c._frame = _frame;
				c._stamp = ++_stamp;
				c._waitFor = null;
				c._until = _time;
				if (y is Coroutine child) {
					if (child._done) continue;
					c._wait = Coroutine.Wait.Child;
					c._waitFor = child;
					(child._waiters ?? (child._waiters = new List<Coroutine>())).Add(c);
				}
				else if (y is WaitForSeconds w) {
					c._wait = Coroutine.Wait.Seconds;
					c._until = _time + w._seconds;
				}
				else if (y is WaitForEndOfFrame) {
					c._wait = Coroutine.Wait.EndOfFrame;
				}
				else {
					c._wait = Coroutine.Wait.Frame;
				}
				return;
			}
		}

		/// <summary>
		/// Ends a coroutine. Coroutines waiting on it resume at once if it finished, or next frame if
		/// it was stopped.
		/// </summary>
		private static void End(Coroutine c, bool finished) {
			if (c._done) return;
			c._done = true;
			c._owner._coroutineCount--;
			if (c._waiters == null) return;
			foreach (Coroutine w in c._waiters.ToArray()) {
				if (w._done || !ReferenceEquals(w._waitFor, c)) continue;
				w._waitFor = null;
				if (finished) {
					Advance(w);
				}
				else {
					w._wait = Coroutine.Wait.Frame;
					w._frame = _frame;
					w._until = _time;
				}
			}
			c._waiters = null;
		}

		internal static void StopRoutines(MonoBehaviour mb, Func<Coroutine, bool> match) {
			if (mb._coroutineCount == 0) return;
			foreach (Coroutine c in _coroutines.ToArray()) {
				if (!c._done && ReferenceEquals(c._owner, mb) && match(c)) End(c, false);
			}
		}

		private static void ResumeCoroutines(bool endOfFrame) {
			_coroutines.RemoveAll(c => c._done);
			int limit = _stamp;
			// As the engine does: due coroutines resume in the order they became due (a yield's
			// frame, a wait's end), then in the order they yielded, not the order they started.
			foreach (Coroutine c in _coroutines.OrderBy(c => c._until).ThenBy(c => c._stamp).ToArray()) {
				if (c._done || c._stamp > limit) continue;
				bool due = endOfFrame
					? c._wait == Coroutine.Wait.EndOfFrame
					: c._frame < _frame && (c._wait == Coroutine.Wait.Frame || c._wait == Coroutine.Wait.Seconds && _time + 1e-6 >= c._until);
				if (due) Advance(c);
			}
		}

		// ---- GUI ----

		internal static void DrawGUI(string text) { _gui.Add(text); }

		internal static bool TakeClick(string label) { return _clicks.Remove(label); }

		internal static string TakeTyped() {
			string t = _typed;
			_typed = null;
			return t;
		}

		// ---- Destroy ----

		internal static void DestroyLater(GameObject go) {
			if (go is null || go._destroyed || go._doomed) return;
			go._doomed = true;
			_doomed.Add(go);
		}

		private static void DestroyDoomed() {
			if (_doomed.Count == 0) return;
			while (_doomed.Count > 0) {
				GameObject[] batch = _doomed.ToArray();
				_doomed.Clear();
				foreach (GameObject go in batch) DestroyNow(go);
			}
			_objects.RemoveAll(go => go._destroyed);
			_behaviours.RemoveAll(mb => mb._destroyed);
			_cameras.RemoveAll(cam => cam._destroyed);
		}

		private static void DestroyNow(GameObject go) {
			if (go._destroyed) return;
			DestroyTree(go);
			Transform t = go.transform;
			if (t._parent != null) t._parent._children.Remove(t);
		}

		private static void DestroyTree(GameObject go) {
			foreach (Transform child in go.transform._children.ToArray()) DestroyTree(child._gameObject);
			foreach (Component c in go._components.ToArray()) DestroyComponent(c);
			go._destroyed = true;
		}

		private static void DestroyComponent(Component c) {
			c._destroyed = true;
			if (c is MonoBehaviour mb) {
				Refresh(mb);
				if (mb._isAwake) Send(mb, "OnDestroy");
			}
		}

		// ---- Instantiate ----

		/// <summary>
		/// Deep-copies the GameObject tree of original into a new root named "name(Clone)" at the
		/// original's world position: new components of the same types with every instance field copied;
		/// references to objects and components inside the tree (also inside arrays, List and Dictionary
		/// fields) point to the copies. Active copies get Awake at once.
		/// </summary>
		internal static Object Copy(Object original) {
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> components = new List<Component>();
			GameObject copy = CopyTree(source, map, components);
			copy.name = source.name + "(Clone)";
			copy.transform._localPosition = source.transform.position;
			foreach (Component c in components) CopyFields(c, (Component)map[c], map);
			RefreshTree(copy);
			return copy;
		}

		private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<Component> components) {
			GameObject copy = new GameObject(source.name);
			copy._activeSelf = source._activeSelf;
			copy.transform._localPosition = source.transform._localPosition;
			copy.transform._localScale = source.transform._localScale;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source._components) {
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				Attach(copy, n);
				map[c] = n;
				components.Add(c);
			}
			foreach (Transform child in source.transform._children) {
				Transform t = CopyTree(child._gameObject, map, components).transform;
				t._parent = copy.transform;
				copy.transform._children.Add(t);
			}
			return copy;
		}

		private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map) {
			if (source is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
			foreach (FieldInfo f in FieldsOf(source.GetType())) f.SetValue(copy, Remap(f.GetValue(source), map));
		}

		/// <summary>Instance fields declared below the engine's own base classes.</summary>
		private static FieldInfo[] FieldsOf(Type type) {
			if (_fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType) {
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			}
			return _fields[type] = list.ToArray();
		}

		private static object Remap(object value, Dictionary<Object, Object> map) {
			switch (value) {
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case Array array:
					if (array.Rank != 1 || array.GetType().GetElementType().IsValueType) return array.Clone();
					Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map), i);
					return newArray;
			}
			Type type = value.GetType();
			if (!type.IsGenericType) return value;
			Type definition = type.GetGenericTypeDefinition();
			if (definition == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(Remap(item, map));
				return list;
			}
			if (definition == typeof(Dictionary<,>)) {
				IDictionary dict = (IDictionary)Activator.CreateInstance(type, type.GetProperty("Comparer").GetValue(value));
				foreach (DictionaryEntry e in (IDictionary)value) dict[Remap(e.Key, map)] = Remap(e.Value, map);
				return dict;
			}
			return value;
		}
	}
}
