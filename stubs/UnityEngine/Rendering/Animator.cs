// Part of the Unity engine stand-in: Animator and its controller types; states and parameters are kept, state time follows Time.time and Update.
// With an animator controller (under any overrides) it starts in its first state, follows the state's transitions and,
// with root motion applied, moves and turns its object by the state's motion as time passes.
// An animator without a controller is a blank prefab's, which has no animation art: its clips take no time, and the
// events that the art's clips send at their end (animation events, SendMessage to the object) go out in the frame's
// animation step.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEditor.Animations;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal int _fullPathHash;
		internal int _shortNameHash;
		internal float _normalizedTime;
		internal float _length;

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return _shortNameHash != 0 && (hash == _fullPathHash || hash == _shortNameHash);
		}

		public int fullPathHash { get { return _fullPathHash; } }
		public int shortNameHash { get { return _shortNameHash; } }
		public float normalizedTime { get { return _normalizedTime; } }
		public float length { get { return _length; } }
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class AnimationClipPair
	{
		public AnimationClip originalClip;
		public AnimationClip overrideClip;
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		private List<AnimationClipPair> _pairs = new List<AnimationClipPair>();

		public AnimatorOverrideController() { }
		public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public AnimationClipPair[] clips
		{
			get { return _pairs.ConvertAll(p => new AnimationClipPair { originalClip = p.originalClip, overrideClip = p.overrideClip }).ToArray(); }
			set { _pairs = new List<AnimationClipPair>(); if (value != null) foreach (var p in value) _pairs.Add(new AnimationClipPair { originalClip = p.originalClip, overrideClip = p.overrideClip }); }
		}

		public AnimationClip this[string name]
		{
			get { var p = Find(name); return p != null ? p.overrideClip : null; }
			set
			{
				var p = Find(name);
				if (p == null) { p = new AnimationClipPair { originalClip = new AnimationClip { name = name } }; _pairs.Add(p); }
				p.overrideClip = value;
			}
		}

		public AnimationClip this[AnimationClip clip]
		{
			get { return clip != null ? this[clip.name] : null; }
			set { if (clip != null) this[clip.name] = value; }
		}

		private AnimationClipPair Find(string name) { return _pairs.Find(p => p.originalClip != null && p.originalClip.name == name); }
	}

	public class Animator : Behaviour
	{
		private const string BaseLayer = "Base Layer";
		private static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
		private static readonly uint[] _crcTable = BuildCrcTable();

		private struct Parameter
		{
			public string Name;
			public AnimatorControllerParameterType Type;
			public object Value;
		}

		// The blank art's clip events, as the host's assets hold them: the bool parameter (or the state that Play
		// enters, with true), the value that plays the clip, the message its end sends.
		public static Tuple<string, bool, string>[] BlankClipEvents = new Tuple<string, bool, string>[0];

		private readonly List<Parameter> _parameters = new List<Parameter>();
		private string _state;
		private int _stateHash;
		private float _stateTime;
		private float _lastClock = float.NaN;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }

		// Unity hashes names with CRC32.
		public static int StringToHash(string name)
		{
			if (name == null) return 0;
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name)) crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			int hash = (int)(crc ^ 0xFFFFFFFFu);
			// Unity only hashes names, but this stub also remembers every hashed name, so Play by
			// hash can recover the state's name; a hash never produced here yields a null name.
			lock (_names) _names[hash] = name;
			return hash;
		}

		private static uint[] BuildCrcTable()
		{
			var table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[i] = c;
			}
			return table;
		}

		public AnimatorControllerParameter[] parameters
		{
			get { return _parameters.ConvertAll(p => new AnimatorControllerParameter { name = p.Name, type = p.Type }).ToArray(); }
		}

		public int parameterCount { get { return _parameters.Count; } }

		private void Set(string name, AnimatorControllerParameterType type, object value)
		{
			int i = _parameters.FindIndex(p => p.Name == name);
			var entry = new Parameter { Name = name, Type = i >= 0 ? _parameters[i].Type : type, Value = value };
			if (i >= 0) _parameters[i] = entry; else _parameters.Add(entry);
		}

		private T Get<T>(string name)
		{
			int i = _parameters.FindIndex(p => p.Name == name);
			return i >= 0 && _parameters[i].Value is T ? (T)_parameters[i].Value : default(T);
		}

		public void SetBool(string name, bool value)
		{
			bool changed = GetBool(name) != value;
			Set(name, AnimatorControllerParameterType.Bool, value);
			if (!changed || runtimeAnimatorController != null) return;
			foreach (var clip in BlankClipEvents)
				if (clip.Item1 == name && clip.Item2 == value) Engine.QueueAnimationEvent(this, clip.Item3);
		}
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
		public int GetInteger(string name) { return Get<int>(name); }
		public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, true); }
		public void ResetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, false); }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		/// <summary>
		/// The layer is ignored: this stub keeps one state for the whole animator, whereas Unity
		/// keeps one per layer.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) { Enter(stateName, 0, normalizedTime); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { Enter(NameOf(stateNameHash), stateNameHash, normalizedTime); }

		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
		{
			// The transition duration is ignored and the state switches at once, whereas Unity
			// blends over that duration.
			Play(stateName, layer, normalizedTimeOffset);
		}

		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
		{
			Play(stateHashName, layer, normalizedTimeOffset);
		}

		public void Update(float deltaTime)
		{
			Sync();
			Advance(deltaTime * speed);
		}

		public void Rebind()
		{
			_parameters.Clear();
			_state = null;
			_stateHash = 0;
			_stateTime = 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Sync();
			if (_stateHash == 0) return new AnimatorStateInfo { _length = 1f };
			string shortName = _state != null ? ShortName(_state) : null;
			// The length comes from an override clip under the state's name, or is one second, not
			// from the state's own motion as in Unity.
			float length = StateLength(shortName);
			return new AnimatorStateInfo
			{
				_shortNameHash = _stateHash,
				_fullPathHash = shortName != null ? StringToHash(BaseLayer + "." + shortName) : _stateHash,
				_length = length,
				_normalizedTime = _stateTime / length,
			};
		}

		// The stand-in switches states at once, so there is never a next state.
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

		private void Enter(string name, int hash, float normalizedTime)
		{
			Sync();
			if (name != null) hash = StringToHash(ShortName(name));
			bool same = hash == _stateHash;
			_state = name;
			_stateHash = hash;
			if (float.IsNegativeInfinity(normalizedTime)) { if (!same) _stateTime = 0f; }
			else _stateTime = normalizedTime * StateLength(name != null ? ShortName(name) : null);
			if (name == null || runtimeAnimatorController != null) return;
			foreach (var clip in BlankClipEvents)
				if (clip.Item1 == ShortName(name) && clip.Item2) Engine.QueueAnimationEvent(this, clip.Item3);
		}

		// Advances the state by the game time passed since the last look, as Unity's per-frame update would.
		private void Sync()
		{
			float now = Time.time;
			float passed = !float.IsNaN(_lastClock) && now > _lastClock && isActiveAndEnabled ? (now - _lastClock) * speed : 0f;
			_lastClock = now;
			if (passed > 0f) Advance(passed); else CurrentState();
		}

		// The state's time moves on (and its root motion moves the object), then its transitions are followed.
		private void Advance(float time)
		{
			var state = CurrentState();
			if (state != null && state.motion != null && applyRootMotion && time > 0f)
			{
				Vector3 velocity;
				float angularSpeed;
				state.motion.Average(this, out velocity, out angularSpeed);
				transform.position += transform.rotation * velocity * time;
				transform.rotation = transform.rotation * Quaternion.Euler(0f, angularSpeed * time, 0f);
			}
			_stateTime += time;
			for (int step = 0; state != null && step < 8; step++)
			{
				float normalized = _stateTime / StateLength(state.name);
				// Only If and IfNot on bool values are checked, and the threshold is ignored; a
				// trigger is stored as true and is not reset when a transition takes it, unlike
				// Unity, which consumes it.
				var next = state.transitions.Find(t => (!t.hasExitTime || normalized >= t.exitTime) && t.conditions.TrueForAll(c => GetBool(c.parameter) == (c.mode == AnimatorConditionMode.If)));
				if (next == null) break;
				Enter(next.destinationState.name, 0, 0f);
				state = next.destinationState;
			}
		}

		private AnimatorState CurrentState()
		{
			var controller = runtimeAnimatorController;
			while (controller is AnimatorOverrideController) controller = ((AnimatorOverrideController)controller).runtimeAnimatorController;
			var states = controller is AnimatorController ? ((AnimatorController)controller).layers[0].stateMachine.states : null;
			if (states == null || states.Count == 0) return null;
			if (_stateHash == 0) { _state = states[0].name; _stateHash = StringToHash(_state); _stateTime = 0f; }
			return states.Find(s => StringToHash(s.name) == _stateHash);
		}

		// A clip set on the override controller under the state's name gives the length; otherwise one second.
		private float StateLength(string shortName)
		{
			var overrides = runtimeAnimatorController as AnimatorOverrideController;
			var clip = overrides != null && shortName != null ? overrides[shortName] : null;
			return clip != null && clip.length > 0f ? clip.length : 1f;
		}

		private static string ShortName(string name)
		{
			int dot = name.LastIndexOf('.');
			return dot >= 0 ? name.Substring(dot + 1) : name;
		}

		private static string NameOf(int hash)
		{
			string name;
			lock (_names) return _names.TryGetValue(hash, out name) ? name : null;
		}
	}
}
