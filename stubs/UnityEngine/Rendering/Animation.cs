// Part of the Unity engine stand-in: the legacy Animation component and AnimationClip; nothing moves, the play state is kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }

		public void SampleAnimation(GameObject go, float time) { }
	}

	public sealed class Animation : Behaviour
	{
		private readonly List<KeyValuePair<string, AnimationClip>> _clips = new List<KeyValuePair<string, AnimationClip>>();
		private readonly List<string> _playing = new List<string>();

		public AnimationClip clip { get; set; }
		public bool isPlaying { get { return _playing.Count > 0; } }

		public void AddClip(AnimationClip clip, string newName)
		{
			_clips.RemoveAll(p => p.Key == newName);
			_clips.Add(new KeyValuePair<string, AnimationClip>(newName, clip));
		}
		public AnimationClip GetClip(string name) { return _clips.Find(p => p.Key == name).Value; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			if (animation == null || !Has(animation)) return false;
			_playing.Clear();
			_playing.Add(animation);
			return true;
		}

		public void PlayQueued(string animation) { PlayQueued(animation, QueueMode.CompleteOthers); }
		public void PlayQueued(string animation, QueueMode queue)
		{
			if (animation == null || !Has(animation)) return;
			if (queue == QueueMode.PlayNow) _playing.Clear();
			if (!_playing.Contains(animation)) _playing.Add(animation);
		}

		public bool IsPlaying(string name) { return _playing.Contains(name); }
		public void Stop() { _playing.Clear(); }
		public void Stop(string name) { _playing.Remove(name); }
		public void Rewind() { }
		public void Sample() { }

		private bool Has(string name) { return _clips.Exists(p => p.Key == name) || (clip != null && clip.name == name); }
	}
}
