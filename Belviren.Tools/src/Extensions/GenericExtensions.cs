/*
 * Clamping helpers for any IComparable type.
 */
using System;

namespace Belviren.Tools.Extensions
{
	public static class GenericExtensions
	{
		public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
		{
			// Reversed bounds are swapped, so 15.Clamp(10, 0) behaves like 15.Clamp(0, 10) and
			// returns 10.
			if (min.CompareTo(max) > 0)
				return Clamp(val, max, min);

			if (val.CompareTo(min) < 0)
				return min;

			if (val.CompareTo(max) > 0)
				return max;

			return val;
		}
		public static T ClampMin<T>(this T val, T min) where T : IComparable<T>
		{
			if (val.CompareTo(min) < 0)
				return min;

			return val;
		}

		public static T ClampMax<T>(this T val, T max) where T : IComparable<T>
		{
			if (val.CompareTo(max) > 0)
				return max;

			return val;
		}
	}
}
