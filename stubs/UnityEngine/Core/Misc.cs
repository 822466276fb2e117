// Part of the Unity engine stand-in: Physics, Gizmos, QualitySettings and ScreenCapture, which do nothing here.
namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public static class QualitySettings
	{
		private static int _level;
		public static int GetQualityLevel() { return _level; }
		public static void SetQualityLevel(int index) { _level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { _level = index; }
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename) { }
	}
}
