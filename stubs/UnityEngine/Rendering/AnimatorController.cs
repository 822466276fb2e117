// Part of the Unity engine stand-in: the animator controller asset (Unity's UnityEditor.Animations types, which the
// art is built with): a base layer's states with their motions (a clip or a 1D blend tree), transitions on bool
// conditions or at an exit time. The Animator follows its transitions and, with root motion, moves its object by
// its motion's average speeds.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor.Animations
{
	public enum AnimatorConditionMode { If = 1, IfNot = 2 }

	public class AnimatorCondition
	{
		public AnimatorConditionMode mode;
		public string parameter;
		public float threshold;
	}

	public class AnimatorStateTransition
	{
		public AnimatorState destinationState;
		public bool hasExitTime;
		public float exitTime = 1f;
		public List<AnimatorCondition> conditions = new List<AnimatorCondition>();

		public void AddCondition(AnimatorConditionMode mode, float threshold, string parameter)
		{
			conditions.Add(new AnimatorCondition { mode = mode, parameter = parameter, threshold = threshold });
		}
	}

	public class AnimatorState
	{
		public string name;
		public Motion motion;
		public List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();

		public AnimatorStateTransition AddTransition(AnimatorState destinationState)
		{
			var transition = new AnimatorStateTransition { destinationState = destinationState };
			transitions.Add(transition);
			return transition;
		}
	}

	public class AnimatorStateMachine
	{
		public List<AnimatorState> states = new List<AnimatorState>();

		public AnimatorState AddState(string name)
		{
			var state = new AnimatorState { name = name };
			states.Add(state);
			return state;
		}
	}

	public class AnimatorControllerLayer
	{
		public string name = "Base Layer";
		public AnimatorStateMachine stateMachine = new AnimatorStateMachine();
	}

	public class AnimatorController : RuntimeAnimatorController
	{
		public AnimatorControllerLayer[] layers = { new AnimatorControllerLayer() };
	}

	// A 1D blend tree: its children's motions weighted by where the parameter lies between their thresholds.
	public class BlendTree : Motion
	{
		public string blendParameter;
		public List<KeyValuePair<float, Motion>> children = new List<KeyValuePair<float, Motion>>();

		public void AddChild(Motion motion, float threshold) { children.Add(new KeyValuePair<float, Motion>(threshold, motion)); }

		internal override void Average(Animator animator, out Vector3 speed, out float angularSpeed)
		{
			speed = Vector3.zero;
			angularSpeed = 0f;
			if (children.Count == 0) return;
			float value = animator.GetFloat(blendParameter);
			int upper = children.FindIndex(c => c.Key >= value);
			if (upper <= 0) { children[upper < 0 ? children.Count - 1 : 0].Value.Average(animator, out speed, out angularSpeed); return; }
			Vector3 lowSpeed, highSpeed;
			float lowAngular, highAngular, t = Mathf.InverseLerp(children[upper - 1].Key, children[upper].Key, value);
			children[upper - 1].Value.Average(animator, out lowSpeed, out lowAngular);
			children[upper].Value.Average(animator, out highSpeed, out highAngular);
			speed = Vector3.Lerp(lowSpeed, highSpeed, t);
			angularSpeed = Mathf.Lerp(lowAngular, highAngular, t);
		}
	}
}
