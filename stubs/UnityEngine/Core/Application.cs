// Part of the Unity engine stand-in: Application (platform, version, paths, log event, quit).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Arabic = 1,
		Bulgarian = 4,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		French = 14,
		German = 15,
		Greek = 16,
		Hungarian = 18,
		Italian = 21,
		Polish = 27,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Spanish = 34,
		Swedish = 35,
		Unknown = 42
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private static string _persistentDataPath;

		public static event LogCallback logMessageReceived;

		internal static void ClearLogHandlers() { logMessageReceived = null; }

		/// <summary>
		/// Settable here, unlike Unity, whose platform and systemLanguage are read-only.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string version { get; set; } = "1.0.0";
		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get
			{
				if (_persistentDataPath == null)
					_persistentDataPath = Path.Combine(Path.GetTempPath(), "Quatatia", "persistent");
				Directory.CreateDirectory(_persistentDataPath);
				return _persistentDataPath;
			}
			set { _persistentDataPath = value; }
		}

		/// <summary>
		/// Only logs the URL, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit() { Engine.QuitRequested = true; }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			var handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}
	}
}
