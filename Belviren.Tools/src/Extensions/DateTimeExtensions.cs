/*
 * DateTime helpers that work on raw tick counts.
 */
using System;

namespace Belviren.Tools.Extensions
{
	public static class DateTimeExtensions
	{
		public static DateTime Max(this DateTime dt, DateTime val1)
		{
			// The comparison is on ticks alone, and the result always has
			// DateTimeKind.Unspecified.
			return new DateTime(Math.Max(dt.Ticks, val1.Ticks));
		}

		public static DateTime Truncate(this DateTime dateTime, TimeSpan timeSpan)
		{
			// Rounds down to a whole multiple of timeSpan counted from DateTime.MinValue, so
			// 10:17:45 truncated by 15 minutes gives 10:15:00. A zero span returns the input
			// unchanged.
			return timeSpan == TimeSpan.Zero ? dateTime : dateTime.AddTicks(-(dateTime.Ticks % timeSpan.Ticks));
		}
	}
}
