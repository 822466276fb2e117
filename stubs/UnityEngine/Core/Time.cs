// Part of the Unity engine stand-in: Time, advanced by Engine.Frame (scaled game time and a real clock).
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		private static readonly Stopwatch _clock = Stopwatch.StartNew();
		private static float _time, _deltaTime, _unscaledTime, _unscaledDeltaTime;
		private static int _frameCount;
		internal static double _realTimePassed;
		internal static float _fixedTime;
		internal static bool _inFixedStep;

		public static float time { get { return _inFixedStep ? _fixedTime : _time; } }
		public static float deltaTime { get { return _inFixedStep ? fixedDeltaTime : _deltaTime; } }
		public static float unscaledTime { get { return _unscaledTime; } }
		public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
		public static float fixedTime { get { return _fixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		// A long frame advances game time by a third of a second at most, as in Unity.
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static int frameCount { get { return _frameCount; } }
		public static float realtimeSinceStartup { get { return (float)(_clock.Elapsed.TotalSeconds + _realTimePassed); } }

		internal static void BeginFrame(float frameTime)
		{
			_frameCount++;
			_unscaledDeltaTime = frameTime;
			_unscaledTime += frameTime;
			_deltaTime = Math.Min(frameTime, maximumDeltaTime) * timeScale;
			_time += _deltaTime;
		}

		internal static void ResetClock()
		{
			_time = _deltaTime = _unscaledTime = _unscaledDeltaTime = _fixedTime = 0f;
			_frameCount = 0;
			_inFixedStep = false;
			timeScale = 1f;
		}
	}
}
