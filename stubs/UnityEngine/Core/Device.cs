// Part of the Unity engine stand-in: the device (Screen, SystemInfo) and Input, which reports no touches and only the keys
// the host presses (Engine.PressKey).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class Screen
	{
		private static int _width = 1024;
		private static int _height = 768;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }
		/// <summary>
		/// Fixed at 96 here; Unity reports the device's own dpi.
		/// </summary>
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = _width, height = _height, refreshRate = 60 }; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			_width = width;
			_height = height;
			fullScreen = fullscreen;
		}
	}

	public static class SystemInfo
	{
		private static string _deviceUniqueIdentifier;

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (_deviceUniqueIdentifier == null)
				{
					var hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.UserName));
					_deviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return _deviceUniqueIdentifier;
			}
		}

		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return new Vector3(0f, 0f, 0f); } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { return default(Touch); }
		public static float GetAxis(string axisName) { return 0f; }
		private static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();

		/// <summary>
		/// True only in the one frame after a press, the same as GetKeyDown; in Unity GetKey stays
		/// true for every frame the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return _down.Contains(key); }
		/// <summary>
		/// A key given by name always gives false here; Unity looks the name up and throws
		/// ArgumentException for an unknown one.
		/// </summary>
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
		public static bool GetKeyUp(string name) { return false; }

		// A key pressed by the host is down for the next frame and up in the one after.
		internal static void Press(KeyCode key) { _pressed.Add(key); }

		internal static void BeginFrame()
		{
			_up.Clear();
			_up.UnionWith(_down);
			_down.Clear();
			_down.UnionWith(_pressed);
			_pressed.Clear();
		}

		internal static void Reset()
		{
			_pressed.Clear();
			_down.Clear();
			_up.Clear();
		}
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}
}
