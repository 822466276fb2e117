/*
 * Turns a path, a target position and rotation, and a queue of playback items into per-frame
 * movement requests for an actor. Update first advances the animation queue and then picks a
 * matching strategy. With a path, it steers toward a point AheadDistance along the path until the
 * remaining distance falls within StopDistance plus the position tolerance; it then snaps the
 * avatar to the target, drops the path and reports Success. MoveSpeed, MoveAngle, the
 * Is...Requested queries and IsMatchRequired are what an IMecaWrapper reads to choose animator
 * states. Path distances are measured on the floor plane, ignoring height.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GalsaNia.Animations;
using System.Linq;

namespace GalsaNia.Assets.Scripts.Actors
{
	public class MecaDriver : IMecaDriver, IAnimationPlayer
	{
		#region Constants

		/// <summary>
		/// Distances are in world units; TURN_AROUND_THRESHOLD is in degrees and is compared with
		/// the absolute MoveAngle in IsTurnAroundRequested.
		/// </summary>
		private const
			float DEFAULT_AHEAD_DISTANCE = 1f,
				  TURN_AROUND_THRESHOLD = 110f,
				  DEFAULT_STOP_DISTANCE = 0.4f,
				  TELEPORT_THRESHOLD = 0.25f;

		#endregion Constants	
		#region Members

		private float
			_stopDistance,
			_aheadDistance;
		/// <summary>
		/// Set through SetStopDistance; when true, reaching the stop distance ends the path only if
		/// the avatar's motion state is not Idle.
		/// </summary>
		private bool
		    _forceMotion;
		
		/// <summary>
		/// Recomputed at the start of every Update; it gates both IsMatchRequired and
		/// IsStandTurnRequested.
		/// </summary>
		private MatchingStrategy
			_currentStrategy;
		
		private Vector3?
			_targetPosition;
		/// <summary>
		/// Compared with the floor-plane DeltaPositionMagnitude; the rotation tolerance is compared
		/// with the absolute DeltaRotationAngle in degrees.
		/// </summary>
		private float
			_targetPositionTolerance;
		
		private Quaternion?
			_targetRotation;
		private float
			_targetRotationTolerance;

		private readonly IActorController
			_avatar;
		private Action<MotionActionResult>
			_callback;

		/// <summary>
		/// Items wait here until UpdateCurrentAnimation promotes them to CurrentAnimation one at a
		/// time, in order.
		/// </summary>
		private readonly Queue<AutoAnimationPlaybackItem>
			_queue = new Queue<AutoAnimationPlaybackItem>();

		private readonly IMecaWrapper
			_mecaWrapper;

		#endregion Members	
		#region Public	
		#region Public.Constructors
		
		public MecaDriver (IActorController avatar)
		{
			_stopDistance = DEFAULT_STOP_DISTANCE;
			_aheadDistance = DEFAULT_AHEAD_DISTANCE;

			MoveAngle = 0f;
			MoveSpeed = 0f;
			CurrentClipFadeTime = 0f;

			_avatar = avatar;
		}

		/// <summary>
		/// Same defaults as the single-argument overload, plus the wrapper that Controller,
		/// AbortCurrentAnimation and SyncronizeNormalizedTime forward to.
		/// </summary>
		public MecaDriver (IActorController avatar, IMecaWrapper mecaWrapper)
		{
			_stopDistance = DEFAULT_STOP_DISTANCE;
			_aheadDistance = DEFAULT_AHEAD_DISTANCE;

			MoveAngle = 0f;
			MoveSpeed = 0f;
			CurrentClipFadeTime = 0f;
			Path = null;

			_avatar = avatar;
			_mecaWrapper = mecaWrapper;
		}

		#endregion Public.Constructors	
		#region Public.Properties
		
		public float StopDistance 
		{
			get { return _stopDistance; }
			set { _stopDistance = value; }
		}
		public float AheadDistance
		{
			get { return _aheadDistance; }
			set { _aheadDistance = value; }
		}

		public Vector3? TargetPosition
		{
			get { return _targetPosition; }
		}	

		public Quaternion? TargetRotation
		{
			get { return _targetRotation; }
		}

		public RuntimeAnimatorController Controller
		{
			get { return _mecaWrapper.Controller; }
			set { _mecaWrapper.Controller = value; }
		}

		public Path Path { get; private set; }

		public float CurrentClipFadeTime { get; set; }
		#endregion Public.Properties
		#region Public.IMecaDriver
		
		public bool IsRequested { get { return true; } }
		
		public AutoAnimationPlaybackItem CurrentAnimation { get;  private set; }

		/// <summary>
		/// True only when nothing is queued, the current item is not Playing, and the avatar is
		/// Idle or in PlayAnimation.
		/// </summary>
		public bool InputRequired { get { return _queue.Count == 0 && (CurrentAnimation == null || CurrentAnimation.State != AutoAnimationPlaybackState.Playing) && (_avatar.GetMotionState() == MotionState.Idle || _avatar.GetMotionState() == MotionState.PlayAnimation); } }
		
		public float DeltaPositionMagnitude 
		{
			get { return DeltaPosition.magnitude; }
		}
		/// <summary>
		/// Horizontal offset from the avatar to the target with height dropped; zero when there is
		/// no target position.
		/// </summary>
		public Vector3 DeltaPosition 
		{
			get 
			{
				if (_targetPosition != null)
				{
					Vector3 delta = (_targetPosition.Value - _avatar.GetPosition());
					delta.y = 0f;
					return delta;
				}
				return Vector3.zero;
			}
		}

		/// <summary>
		/// Yaw of DeltaRotation wrapped to -180..180, e.g. 270 becomes -90, so the sign gives the
		/// turn direction.
		/// </summary>
		public float DeltaRotationAngle 
		{
			get { return Mathf.DeltaAngle(0f, DeltaRotation.eulerAngles.y); }
		}
		/// <summary>
		/// World-space rotation that takes the avatar's current rotation to the target; identity
		/// when there is no target rotation.
		/// </summary>
		public Quaternion DeltaRotation 
		{
			get 
			{
				if (_targetRotation != null)
				{
					return _targetRotation.Value * Quaternion.Inverse(_avatar.GetRotation());
				}
				return Quaternion.identity;
			}
		}

		public float MoveSpeed 
		{ 
			get; 
			private set;
		}
		public float MoveAngle 
		{ 
			get; 
			private set;
		}

		public void Enqueue(AutoAnimationPlaybackItem anim) 
		{
			_queue.Enqueue(anim);
		}

		/// <summary>
		/// CurrentAnimation stays assigned after being aborted; only UpdateCurrentAnimation
		/// replaces it, and only once it is Finished.
		/// </summary>
		public void ClearPendingAnimations()
		{
			if (CurrentAnimation != null && CurrentAnimation.State != AutoAnimationPlaybackState.Stoped)
			{
				CurrentAnimation.Abort();
			}

			foreach (var anim in _queue)
			{
				anim.Abort();
			}

			_queue.Clear();
		}


		#endregion Public.IMecaDriver
		#region Public.Methods

		/// <summary>
		/// While a path is active, the new target is also passed to Path.JoinBack.
		/// </summary>
		internal void SetTargetPosition(Vector3 pos, float tolerance)
		{
			_targetPosition = pos;
			_targetPositionTolerance = tolerance;

			if (Path != null)
				Path.JoinBack(pos);
		}

		/// <summary>
		/// With both targets gone, UpdateMatchingStrategy chooses None on the next Update, which
		/// turns target matching off.
		/// </summary>
		public void ClearTarget()
		{
			_targetPosition = null;
			_targetRotation = null;

			_targetRotationTolerance = 0f;
			_targetPositionTolerance = 0f;
		}

		public void SetTargetRotation(Quaternion targetRotation, float tolerance)
		{
			_targetRotation = targetRotation;
			_targetRotationTolerance = tolerance;
		}

		/// <summary>
		/// Leaves StopDistance alone: it sets the position tolerance that GetBestStopDistance adds
		/// to StopDistance and that IsMatchRequired uses, plus the _forceMotion flag.
		/// </summary>
		public void SetStopDistance(float posTolerance, bool forceMotion = false)
		{
			_targetPositionTolerance = posTolerance;
			_forceMotion = forceMotion;
		}
		
		/// <summary>
		/// A path already running is cancelled through Abort, whose Canceled callback fires before
		/// the new path and callback take its place.
		/// </summary>
		public void Start(Path path, Action<MotionActionResult> callback)
		{
			if (Path == null || (Path != null && Abort()))
			{
				Path = path;
				_callback = callback;
			}
			else
			{
				if (callback != null)
				{
					callback(MotionActionResult.Failed);
				}
			}
		}
		
		public bool Abort()
		{
			if (_callback != null)
			{
				_callback(MotionActionResult.Canceled);
			}
			Path = null;
			return true;
		}
		
		/// <summary>
		/// The field is cleared before invoking, so a callback that starts a new path keeps its new
		/// callback instead of having it wiped afterwards.
		/// </summary>
		private void InvokeCallback(MotionActionResult result)
		{
			if (_callback != null)
			{
				var tempCallback = _callback;
				_callback = null;
				tempCallback(result);
			}
		}

		/// <summary>
		/// Quintic 6t^5 - 15t^4 + 10t^3 with t clamped to 0..1; t 0.25 gives about 0.104 and t 0.5
		/// gives 0.5. max must differ from min.
		/// </summary>
		private float SmoothStep(float min, float max, float value)
		{
			float t = Mathf.Clamp01((value - min) / (max - min));
			return t * t * t * (t * (t * 6f - 15f) + 10f);
		}
		private float LinearStep(float min, float max, float value)
		{
			return Mathf.Clamp01((value - min) / (max - min));
		}


		/// <summary>
		/// Finished items are dropped before the next is dequeued, so at most one item is current
		/// and an item in any other state holds the queue.
		/// </summary>
		public void UpdateCurrentAnimation()
		{
			if (CurrentAnimation != null && CurrentAnimation.State == AutoAnimationPlaybackState.Finished)
			{
				CurrentAnimation = null;
			}
			if (_queue.Count > 0 && CurrentAnimation == null)
			{
				CurrentAnimation = _queue.Dequeue();
			}
		}

		/// <summary>
		/// Without a target position or rotation the strategy stays None; otherwise Path wins over
		/// CurrentAnimation, and StandTurn applies only when neither exists.
		/// </summary>
		private void UpdateMatchingStrategy()
		{
			_currentStrategy = MatchingStrategy.None;
			if (Path != null)
			{
				if (_targetPosition != null || _targetRotation != null)
				{
					_currentStrategy = MatchingStrategy.WalkPath;
				}
			}
			else if (CurrentAnimation != null)
			{
				if (_targetPosition != null || _targetRotation != null)
				{
					_currentStrategy = MatchingStrategy.Animation;
				}
			}
			else
			{
				if (_targetPosition != null || _targetRotation != null)
				{
					_currentStrategy = MatchingStrategy.StandTurn;
				}
			}
		}

		/// <summary>
		/// The two updates must run first because IsStandTurnRequested and the matching checks
		/// below depend on the strategy, which depends on CurrentAnimation.
		/// </summary>
		public void Update()
		{
			UpdateCurrentAnimation();
			UpdateMatchingStrategy();

			if (Path != null)
			{
				bool forceStop = false;
				
				// Without _forceMotion the walk always ends at the stop distance; with it, an Idle
				// avatar keeps getting walk requests.
				if (_forceMotion)
				{
					forceStop = _avatar.GetMotionState() != MotionState.Idle;
				}
				else
				{
					forceStop = true;
				}

				// Example: StopDistance 0.4 plus tolerance 0.1 gives 0.5, so walking continues
				// while more than 0.5 units of path remain.
				float stopDistance = GetBestStopDistance();
				float goalDistance = GetDistanceToGoal();

				if ((goalDistance > stopDistance || !forceStop))
				{
					MoveAngle = GetPositionAngleDegree(GetAheadPosition());
					MoveSpeed = _avatar.DefaultMovementSpeed;
				}
				else
				{
					MoveSpeed = 0f;
					MoveAngle = 0f;
					// Snaps onto the explicit target, or the last node when none was set, before
					// dropping the path and reporting Success.
					_avatar.ForcePosition(_targetPosition ?? Path.Nodes.Last().TargetPosition);
					Path = null;
					InvokeCallback(MotionActionResult.Success);
				}
			}
			else
			{
				if (IsStandTurnRequested())
				{
					MoveAngle = DeltaRotationAngle;
					MoveSpeed = 0f;
				}
				else
				{
					MoveAngle = 0f;
					MoveSpeed = 0f;
				}
			}
		}

		public bool IsStandTurnRequested()
		{
			// Only under the StandTurn strategy, meaning no path and no current item, and only
			// while the yaw error exceeds the rotation tolerance.
			return _currentStrategy == MatchingStrategy.StandTurn && Math.Abs(DeltaRotationAngle) > _targetRotationTolerance;
		}

		public bool IsStopRequested()
		{
			return MoveSpeed == 0f;
		}

		public bool IsWalkRequested()
		{
			return Path != null && MoveSpeed > 0f;
		}

		public bool IsTurnAroundRequested()
		{
			return Math.Abs(MoveAngle) > TURN_AROUND_THRESHOLD;
		}

		public bool IsMatchRequired()
		{
			Vector3? pos;
			Quaternion? rot;
			return IsMatchRequired(out pos, out rot);
		}

		/// <summary>
		/// Nothing is reported under None or while a path is still walked at speed. Example:
		/// rotation tolerance 5 and remaining yaw -12 yield rot, while pos stays null if already
		/// within tolerance.
		/// </summary>
		public bool IsMatchRequired(out Vector3? pos, out Quaternion? rot)
		{
			pos = null;
			rot = null;

			bool matchAllowed = true;

			if (_currentStrategy == MatchingStrategy.None)
			{
				matchAllowed = false;
			}
			if (_currentStrategy == MatchingStrategy.WalkPath && !IsStopRequested())
			{
				matchAllowed = false;
			}
			
			if (matchAllowed)
			{
				if (Math.Abs(DeltaRotationAngle) > _targetRotationTolerance)
				{
					rot = _targetRotation;
				}
				if (DeltaPositionMagnitude > _targetPositionTolerance)
				{
					pos = _targetPosition;
				}
			} 

			return pos != null || rot != null;
		}

		
		/// <summary>
		/// Gap from the avatar to its snapped point plus the path from there through every
		/// remaining node. Example: nodes (0,0,0), (4,0,0), (4,0,3) and avatar (1,0,1) snap to
		/// (1,0,0), next 1, giving 1 + 3 + 3 = 7.
		/// </summary>
		public float GetDistanceToGoal()
		{
			if (Path == null)
			{
				return 0f;
			}

			var pos = _avatar.GetPosition();
			Vector3 nodePos;
			nodePos = new Vector3();
			int next = -1;
			if (SnapToPath(pos, ref nodePos, ref next))
			{
				float total = FloorPlaneDistance(nodePos, pos);
				for (int i = next; i < Path.Nodes.Count; i++)
				{
					var node = Path.Nodes[i].TargetPosition;
					total += FloorPlaneDistance(node, nodePos);
					nodePos = node;
				}
				return total;
			}
			return 0f;
		}
		public Vector3 GetAheadPosition()
		{
			return GetPathPosition(_aheadDistance);
		}
		/// <summary>
		/// Walks node by node from the snapped point, consuming aheadDistance and interpolating
		/// where it runs out; a shorter path yields its last node. In the example above, 1 unit
		/// ahead of (1,0,0) gives (2,0,0).
		/// </summary>
		public Vector3 GetPathPosition(float aheadDistance)
		{
			var current = _avatar.GetPosition();
			if (Path == null)
			{
				return current;
			}

			int next = 0;
			SnapToPath(current, ref current, ref next);

			while (aheadDistance > 0 && next < Path.Nodes.Count)
			{
				var node = Path.Nodes[next++].TargetPosition;
				float distance = FloorPlaneDistance(node, current);
				if (distance < aheadDistance)
				{
					current = node;
					aheadDistance -= distance;
				}
				else
				{
					// The ratio comes from floor-plane distance but is applied to the full 3D
					// offset, so height is interpolated in the same proportion.
					current += (node - current) * (aheadDistance / distance);
					aheadDistance = 0f;
					break;
				}
			}

			return current;
		}

		public bool IsPathWithinSkipTolerance(Path path, float posTolerance)
		{
			return path.Length < StopDistance + posTolerance;
		}

		#endregion Public.Methods
		#endregion Public	
		#region Private	
		#region Private.Methods

		private float GetBestStopDistance()
		{
			return StopDistance + _targetPositionTolerance;
		}

		private IPathNode GetPathNode()
		{
			if (Path == null)
			{
				return null;
			}

			int nextIndex = 0;
			Vector3 currentPos = _avatar.GetPosition();
			SnapToPath(currentPos, ref currentPos, ref nextIndex);

			if (nextIndex < Path.Nodes.Count)
			{
				return Path.Nodes[nextIndex];
			}

			return null;
		}
		private float GetDistanceToPath()
		{
			Vector3 position = _avatar.GetPosition();
			Vector3 snapped = GetPathPosition(0f);
			return FloorPlaneDistance(position, snapped);
		}

		/// <summary>
		/// Signed yaw in degrees from the avatar's forward to the point; with forward along +z, a
		/// point along +x gives +90 and one straight behind gives 180.
		/// </summary>
		private float GetPositionAngleDegree(Vector3 position)
		{
			Vector3 dir = (position - _avatar.GetPosition()).normalized;
			Vector3 forwardDir = _avatar.GetForwardDir();
			dir.y = 0f;
			forwardDir.y = 0f;

			var a = Math.Atan2(forwardDir.z, forwardDir.x);
			var b = Math.Atan2(dir.z, dir.x);

			return Mathf.DeltaAngle(0, (float)(a - b) * Mathf.Rad2Deg);
		}

		private float FloorPlaneDistance(Vector3 a, Vector3 b)
		{
			a = a - b;
			a.y = 0f;
			return a.magnitude;
		}

		/// <summary>
		/// Closest point on the polyline by floor-plane distance, testing the first node, the last
		/// node and the clamped projection onto every segment. nextIndex is the end node of the
		/// winning segment, or Nodes.Count when the last node wins. For a null or empty path it
		/// returns false and leaves both refs untouched.
		/// </summary>
		private bool SnapToPath(Vector3 pos, ref Vector3 result, ref int nextIndex)
		{
			if (Path == null)
			{
				return false;
			}

			int lastIndex = Path.Nodes.Count;
			if (lastIndex == 0)
			{
				return false;
			}
			else if (lastIndex == 1)
			{
				result = Path.Nodes[0].TargetPosition;
				nextIndex = 0;
				return true;
			}

			result = Path.Nodes[0].TargetPosition;
			float distance = FloorPlaneDistance(result, pos);
			nextIndex = 1;
			var last = Path.Nodes.Last().TargetPosition;
			var lastDist = FloorPlaneDistance(last, pos);
			if (lastDist < distance)
			{
				result = last;
				nextIndex = lastIndex;
				distance = lastDist;
			}

			int currentIndex = 0;
			for (int next = 1; next < lastIndex; next++)
			{
				var current = Path.Nodes[currentIndex].TargetPosition;
				var target = Path.Nodes[next].TargetPosition;
				Vector3 directSegment = target - current;
				Vector3 lastPosSegment = pos - current;
				// Clamping to the segment's length maps points before its start or past its end
				// onto its endpoints.
				var project = Mathf.Clamp(Vector3.Dot(lastPosSegment, directSegment.normalized), 0f, directSegment.magnitude);

				Vector3 newResult = current + (directSegment.normalized * project);
				float newDistance = FloorPlaneDistance(newResult, pos);
				if (newDistance < distance)
				{
					result = newResult;
					nextIndex = next;
					distance = newDistance;
				}
				currentIndex++;
			}

			return true;
		}

		#endregion Private.Methods
		#region Private.IAnimationPlayer

		/// <summary>
		/// Jumps the active state to its end, fading over fadeTime seconds, then aborts the item
		/// only if it is still Playing.
		/// </summary>
		public void AbortCurrentAnimation(float fadeTime = 0f)
		{
			_mecaWrapper.SetCurrentActiveStateNormalizedTime(1f, fadeTime);
			
			if (CurrentAnimation != null && CurrentAnimation.State == AutoAnimationPlaybackState.Playing)
			{
				CurrentAnimation.Abort();
			}
		}

		public void SyncronizeNormalizedTime(float nt)
		{
			_mecaWrapper.SetCurrentActiveStateNormalizedTime(nt, 0f);
		}
		#endregion Private.IAnimationPlayer
		#endregion Private

		#region Nested.Types		
		private enum MatchingStrategy{None, WalkPath, StandTurn, Animation}

		#endregion Nested.Types
	}
}
