// Part of the Unity engine stand-in: Unity Analytics, which records nothing here.
namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }

	public static class Analytics
	{
		public static AnalyticsResult SetUserId(string userId)
		{
			return AnalyticsResult.AnalyticsDisabled;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
		{
			return AnalyticsResult.AnalyticsDisabled;
		}
	}
}
