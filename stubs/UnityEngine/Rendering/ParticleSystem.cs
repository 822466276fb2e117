// Part of the Unity engine stand-in: ParticleSystem, which emits nothing but keeps its play state and settings.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		private bool _playing;
		private bool _paused;
		private float _duration = 5f;
		private MinMaxGradient _startColor = Color.white;
		private float _playbackSpeed = 1f;

		public struct MinMaxGradient
		{
			public Color color { get; set; }
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		// Like Unity's modules, a copy writes through to its particle system.
		public struct MainModule
		{
			private readonly ParticleSystem _system;
			internal MainModule(ParticleSystem system) { _system = system; }

			public float duration { get { return _system._duration; } set { _system._duration = value; } }
			public MinMaxGradient startColor { get { return _system._startColor; } set { _system._startColor = value; } }
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 startSize3D { get; set; }
			public Color32 startColor { get; set; }

			public Vector3 GetCurrentSize3D(ParticleSystem system) { return startSize3D; }
			public Color32 GetCurrentColor(ParticleSystem system) { return startColor; }
		}

		public MainModule main { get { return new MainModule(this); } }
		public float duration { get { return _duration; } }
		public bool enableEmission { get; set; } = true;
		public float playbackSpeed { get { return _playbackSpeed; } set { _playbackSpeed = value; } }
		public bool isPlaying { get { return _playing && !_paused; } }
		/// <summary>
		/// Always 0 here, unlike Unity, which reports the live particle count.
		/// </summary>
		public int particleCount { get { return 0; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { _playing = true; _paused = false; ForChildren(withChildren, p => p.Play(false)); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { _playing = false; _paused = false; ForChildren(withChildren, p => p.Stop(false)); }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { if (_playing) _paused = true; ForChildren(withChildren, p => p.Pause(false)); }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { }

		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			if (_playing) return true;
			bool alive = false;
			ForChildren(withChildren, p => alive |= p.IsAlive(false));
			return alive;
		}

		/// <summary>
		/// Only the play and pause flags change and no time passes, unlike Unity, which advances
		/// the system by t seconds.
		/// </summary>
		public void Simulate(float t, bool withChildren, bool restart)
		{
			if (restart) { _playing = true; }
			_paused = true;
			ForChildren(withChildren, p => p.Simulate(t, false, restart));
		}

		/// <summary>
		/// Copies nothing and returns 0, unlike Unity, which fills the array with live particles.
		/// </summary>
		public int GetParticles(Particle[] particles) { return 0; }

		private void ForChildren(bool withChildren, System.Action<ParticleSystem> action)
		{
			if (!withChildren || gameObject == null) return;
			foreach (var p in gameObject.GetComponentsInChildren<ParticleSystem>(true))
				if (!ReferenceEquals(p, this)) action(p);
		}
	}
}
