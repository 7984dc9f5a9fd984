// Engine stand-in: UnityEngine.Random, Unity's random numbers (backed by System.Random).
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_Random = new System.Random();

		// A float between min and max, both inclusive.
		public static float Range(float min, float max)
		{
			double t;
			lock (s_Random)
			{
				// [0, 1] inclusive of both ends.
				t = s_Random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1);
			}
			return (float)(min + (max - min) * t);
		}

		// An int from min (inclusive) to max (exclusive); min when they are equal; if max < min, from (max, min].
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			lock (s_Random)
			{
				if (min < max) return s_Random.Next(min, max);
				return max + 1 + s_Random.Next(0, min - max);
			}
		}
	}
}
