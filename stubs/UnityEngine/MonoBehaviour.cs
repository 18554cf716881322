// Stand-in for the Unity engine: MonoBehaviour, coroutines and yield instructions.
// Scheduling lives in EngineLoop.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Base of the game's scripts. The engine calls Awake, OnEnable, Start, Update, LateUpdate, OnGUI,
	/// OnDisable and OnDestroy when the script defines them (any visibility); never Reset.
	/// </summary>
	public class MonoBehaviour : Behaviour {
		internal bool _isAwake;
		internal bool _isStarted;
		internal bool _isLive;
		internal int _coroutineCount;

		public Coroutine StartCoroutine(IEnumerator routine) {
			return EngineLoop.StartRoutine(this, routine, null);
		}

		/// <summary>Starts the IEnumerator method of that name (no arguments); StopCoroutine(name) stops it.</summary>
		public Coroutine StartCoroutine(string methodName) {
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				EngineLoop.EngineError("Coroutine '" + methodName + "' couldn't be started!");
				return Coroutine.Finished();
			}
			return EngineLoop.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName) {
			EngineLoop.StopRoutines(this, c => c._methodName == methodName);
		}

		public void StopAllCoroutines() {
			EngineLoop.StopRoutines(this, c => true);
		}
	}

	/// <summary>A running coroutine; yielding it waits until it finishes.</summary>
	public sealed class Coroutine {
		internal enum Wait { Frame, Seconds, EndOfFrame, Child }

		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal string _methodName;
		internal bool _done;
		internal Wait _wait;
		internal int _frame;
		internal int _stamp;
		internal double _until;
		internal Coroutine _waitFor;
		internal List<Coroutine> _waiters;

		internal Coroutine() { }

		internal static Coroutine Finished() { return new Coroutine { _done = true }; }
	}

	/// <summary>Waits for this many seconds of scaled game time.</summary>
	public sealed class WaitForSeconds {
		internal readonly float _seconds;

		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	/// <summary>Resumes at the end of the frame, after OnGUI.</summary>
	public sealed class WaitForEndOfFrame { }
}
