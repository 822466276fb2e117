// Part of the Unity engine stand-in: the legacy Animation component, Motion and AnimationClip (its root motion as average
// speeds); the legacy component moves nothing, the play state is kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	// A motion of an animator's state; with root motion its object moves by its average speeds (per second).
	public class Motion : Object
	{
		internal virtual void Average(Animator animator, out Vector3 speed, out float angularSpeed) { speed = Vector3.zero; angularSpeed = 0f; }
	}

	public sealed class AnimationClip : Motion
	{
		public float length { get; set; }
		public Vector3 averageSpeed { get; set; }
		public float averageAngularSpeed { get; set; }

		internal override void Average(Animator animator, out Vector3 speed, out float angularSpeed) { speed = averageSpeed; angularSpeed = averageAngularSpeed; }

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
