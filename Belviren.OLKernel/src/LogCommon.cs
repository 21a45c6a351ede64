/*
 * Builds one padded log line from the event name and its time (a negative time counts as 0 and is
 * padded to four digits, so 7 becomes 0007), data padded to 36 characters and optional info.
 */
using System;

namespace Belviren.OLKernel
{
	public static class LogCommon
	{
		public const string cEvents = "Events";

		public static string FormatLog(string ev, string data, string info = "", long time = -1L)
		{
			// ev and data must not be null. An ev that starts with either tested prefix gets an
			// empty first column.
			bool flag = ev.StartsWith(u.fk(713866371)) || ev.StartsWith(u.fk(713866115));
			if (time < 0L)
			{
				time = 0L;
			}
			ev = string.Format(u.fk(713866127), ev, time.ToString().PadLeft(4, '0'));
			bool hasInfo = !string.IsNullOrEmpty(info);
			return string.Format(u.fk(713866142), new object[]
			{
				flag ? string.Empty : u.fk(713866165),
				ev.PadRight(16),
				data.PadRight(36),
				hasInfo ? (u.fk(713866173) + info) : string.Empty
			});
		}
	}
}
