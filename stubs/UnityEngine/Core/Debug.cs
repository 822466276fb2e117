// Part of the Unity engine stand-in: Debug logging to the console and to Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		/// <summary>
		/// Always true here; Unity gives false in players built without the development build
		/// option.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(LogType.Log, Text(message), string.Empty); }
		/// <summary>
		/// The context object is ignored; Unity uses it to select that object in the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), string.Empty); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), new StackTrace(1, true).ToString()); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
		}

		public static void LogException(Exception exception, Object context) { LogException(exception); }

		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", new StackTrace(1, true).ToString()); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message), new StackTrace(1, true).ToString()); }

		/// <summary>
		/// Does nothing here; Unity pauses the Editor at this call.
		/// </summary>
		public static void Break() { }

		private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		private static void Write(LogType type, string message, string stackTrace)
		{
			if (type == LogType.Log)
				Console.WriteLine(message);
			else
				Console.WriteLine(type + ": " + message + (type == LogType.Exception ? Environment.NewLine + stackTrace : string.Empty));
			Application.RaiseLog(message, stackTrace, type);
		}
	}
}
