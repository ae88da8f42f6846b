// Stand-in for the Unity engine: the built-in components the scripts touch. They hold their
// values and nothing is drawn or heard: SpriteRenderer, Camera (a plain orthographic mapping),
// Canvas, CanvasGroup, Animator, ParticleSystem (alive
// for main.duration of game time after Play), AudioSource (playing for its clip's length) and the
// two audio filters.
using System;

namespace UnityEngine
{
	public class SpriteRenderer : Component
	{
		public bool enabled { get; set; } = true;
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	/// <summary>An orthographic camera at its transform's position.</summary>
	public class Camera : Behaviour
	{
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public float orthographicSize { get; set; } = 5f;

		/// <summary>Viewport (0..1) to world: linear over the camera's view, z is the distance in front of it.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float aspect = Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;
			var c = transform.position;
			return new Vector3(c.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
				c.y + (position.y - 0.5f) * 2f * orthographicSize,
				c.z + position.z);
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	/// <summary>Nothing is animated; the state last asked for is kept (for tests).</summary>
	public class Animator : Behaviour
	{
		public string PlayedState { get; private set; }
		public void Play(string stateName) { PlayedState = stateName; }
	}

	public class ParticleSystem : Component
	{
		private bool _playing;
		private float _startTime;
		private float _simulationSpeed = 1f;
		private Color _startColor = Color.white;
		private float _duration = 5f;

		/// <summary>Like Unity's: a handle whose setters change the system.</summary>
		public struct MainModule
		{
			private readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public float simulationSpeed { get { return ps._simulationSpeed; } set { ps._simulationSpeed = value; } }
			public MinMaxGradient startColor { get { return new MinMaxGradient(ps._startColor); } set { ps._startColor = value.color; } }
			public float duration { get { return ps._duration; } set { ps._duration = value; } }
		}

		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public MainModule main { get { return new MainModule(this); } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			_playing = true;
			_startTime = Time.time;
			if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Play(false);
		}
		public void Stop()
		{
			foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p._playing = false;
		}
		/// <summary>There are no particles to clear.</summary>
		public void Clear() { }
		/// <summary>Alive from Play for main.duration of game time (times simulationSpeed) until Stop.</summary>
		public bool IsAlive()
		{
			return _playing && gameObject.activeInHierarchy && (Time.time - _startTime) * _simulationSpeed < _duration;
		}
	}

	public class AudioSource : Behaviour
	{
		private bool _playing;
		private float _startTime;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		/// <summary>From Play for the clip's length (unscaled time) unless it loops, until Stop.</summary>
		public bool isPlaying
		{
			get
			{
				if (!_playing || clip == null) return false;
				if (loop) return true;
				float speed = Math.Abs(pitch) < 1e-4f ? 1f : Math.Abs(pitch);
				return (Time.unscaledTime - _startTime) * speed < clip.length;
			}
		}
		public void Play() { _playing = true; _startTime = Time.unscaledTime; }
		public void Stop() { _playing = false; }
	}

	public class AudioEchoFilter : Behaviour
	{
		public float decayRatio { get; set; } = 0.5f;
		public float delay { get; set; } = 500f;
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
	}
}
