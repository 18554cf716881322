// Stand-in for the Unity engine: Camera, Renderer, Material, CanvasGroup and AudioSource.
// Nothing is drawn or heard; the values are kept for the code that reads them.
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>Orthographic camera; the first enabled one decides what EngineLoop.IsOnScreen sees.</summary>
	public class Camera : Behaviour {
		public float orthographicSize { get; set; } = 5f;
	}

	public class Renderer : Component {
		private Material _material;

		/// <summary>The renderer's own material, made on first use.</summary>
		public Material material { get { return _material ?? (_material = new Material()); } }
	}

	public class Material : Object {
		public Color color { get; set; }
	}

	public class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	/// <summary>
	/// Plays nothing. Records every clip name it is asked to play in <see cref="played"/>. A looping
	/// clip plays until stopped; any other "plays" for one second (60 frames).
	/// </summary>
	public class AudioSource : Behaviour {
		private const int clipFrames = 60;

		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public string clipName { get; set; }
		public List<string> played = new List<string>();
		private bool _playing;
		private int _endFrame;

		public bool isPlaying { get { return _playing && (loop || EngineLoop._frame < _endFrame); } }

		public void Play() {
			played.Add(clipName);
			_playing = true;
			_endFrame = EngineLoop._frame + clipFrames;
		}

		public void Stop() { _playing = false; }

		public void PlayOneShot(string clipName) { played.Add(clipName); }
	}
}
