// Part of the Unity engine stand-in: AudioSource, AudioClip, AudioListener and AudioType; nothing is heard; a clip plays for its length (unscaled
// time) and stops, unless it loops.
namespace UnityEngine
{
	public enum AudioType
	{
		OGGVORBIS = 14
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		private bool _playing;
		private float _end;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool isPlaying { get { return _playing && (loop || Time.unscaledTime < _end); } }

		public void Play()
		{
			_playing = clip != null;
			_end = Time.unscaledTime + (clip != null ? clip.length : 0f);
		}
		public void Stop() { _playing = false; }
		public void Pause() { _playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
