/*
 * Stores a DateTime registry setting as its tick count in a QWord value and rebuilds it from those
 * ticks on read. The rebuilt value always has DateTimeKind.Unspecified, so a UTC or local kind
 * does not survive the round trip.
 */
using Microsoft.Win32;
using System;

namespace Belviren.Tools
{
	public class DateTimeConfigProperty : ConfigProperty<DateTime, Int64>
	{
		public DateTimeConfigProperty(string keyPath, string keyPathPolicy, string propertyName, DateTime defaultValue)
			: base(keyPath, keyPathPolicy, propertyName, defaultValue, RegistryValueKind.QWord) { }

		protected override DateTime ConvertFromStorage(Int64 value)
		{
			return new DateTime(value);
		}

		protected override Int64 ConvertToStorage(DateTime value)
		{
			return value.Ticks;
		}
	}
}
