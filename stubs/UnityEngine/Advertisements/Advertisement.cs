// Part of the Unity engine stand-in: Unity Ads; no ad is ever ready and showing one fails at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported { get { return false; } }
		public static bool isInitialized { get { return false; } }

		public static void Initialize(string gameId) { }
		public static void Initialize(string gameId, bool testMode) { }

		public static bool IsReady() { return false; }
		public static bool IsReady(string placementId) { return false; }

		public static void Show() { Show(null, null); }
		public static void Show(string placementId) { Show(placementId, null); }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Failed);
		}
	}
}
