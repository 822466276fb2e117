// Part of the Unity engine stand-in: Random, Unity's global random source over System.Random.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random _random = new System.Random();

		// 24-bit steps over [0, 1], both ends included as in Unity.
		public static float value
		{
			get { lock (_random) return _random.Next(0, 0x1000001) / (float)0x1000000; }
		}

		public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (maxExclusive == minInclusive) return minInclusive;
			lock (_random)
			{
				if (maxExclusive > minInclusive) return _random.Next(minInclusive, maxExclusive);
				return _random.Next(maxExclusive + 1, minInclusive + 1);
			}
		}
	}
}
