/*
 * Reads a registry string either as stored or with environment variables expanded. Both getters
 * set the shared _readRegistryValueOptions field before reading base.Value, so that field must be
 * set first, and each getter sets it for its own read.
 */
using Microsoft.Win32;
using System;

namespace Belviren.Tools
{
	/// <summary>
	/// Expandable string configuration registry property.
	/// </summary>
	public class ExpandableStringConfigProperty : StringConfigProperty
	{
		public ExpandableStringConfigProperty(string keyPath, string keyPathPolicy, string propertyName, string defaultValue = null, RegistryValueKind valueKind = RegistryValueKind.ExpandString)
			: base(keyPath, keyPathPolicy, propertyName, defaultValue, valueKind) { }

		public virtual string UnexpandedValue
		{
			get
			{
				// Asks the base read to leave %NAME% references untouched, so a stored
				// "%TEMP%\app" is returned literally.
				_readRegistryValueOptions = RegistryValueOptions.DoNotExpandEnvironmentNames;
				return base.Value;
			}
		}

		public override string Value
		{
			get
			{
				// With no options the registry read expands ExpandString values itself. The extra
				// ExpandEnvironmentVariables call also covers values stored as plain strings. Any
				// exception from that call leaves the text as it was read.
				_readRegistryValueOptions = RegistryValueOptions.None;
				if (base.Value == null) return null;
				var expandedValue = base.Value;
				try
				{
					expandedValue = System.Environment.ExpandEnvironmentVariables(expandedValue);
				}
				catch
				{ }
				return expandedValue;
			}
		}
	}
}
