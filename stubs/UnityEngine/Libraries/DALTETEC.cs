/*
 * Stand-in for the DALTETEC utilities: quadratic easing, and the Core namespace that the profile
 * popup imports. Each easing takes the elapsed time, the start value, the change to reach and the
 * duration, and gives the value at that time: start at time 0, start plus change at the duration.
 */
namespace DALTETEC.Core
{
	internal static class Placeholder
	{
	}
}

namespace DALTETEC.Math
{
	public static class DALTETECEasing
	{
		public static float EaseInQuad(float time, float start, float change, float duration)
		{
			float t = time / duration;
			return change * t * t + start;
		}

		public static float EaseOutQuad(float time, float start, float change, float duration)
		{
			float t = time / duration;
			return -change * t * (t - 2f) + start;
		}
	}
}
