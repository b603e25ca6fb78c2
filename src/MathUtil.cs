namespace Melveren
{
	public static class MathUtil
	{
		// wraps value into [min, max)
		public static int WrapRange(int value, int min, int max)
		{
			int range = max - min;
			int v = (value - min) % range;
			if (v < 0)
				v += range;
			return min + v;
		}

		// wraps value into [min, max)
		public static float WrapRange(float value, float min, float max)
		{
			float range = max - min;
			float v = (value - min) % range;
			if (v < 0)
				v += range;
			return min + v;
		}

		// signed shortest turn from one angle to another, in degrees
		public static float DegreeDistance(float from, float to)
		{
			return WrapRange(to - from + 180.0f, 0.0f, 360.0f) - 180.0f;
		}
	}
}
