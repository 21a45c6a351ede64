/*
 * Stores TimeSpan settings in the registry as 64-bit QWord values. It passes that value kind to
 * the base class and supplies the two conversions between a TimeSpan and its long tick count.
 */
namespace Belviren.Tools {
    using System;

    using Microsoft.Win32;

    /// <summary>
    ///     This class is used to store and retrieve <a href="http://msdn.microsoft.com/en-us/library/system.timespan.aspx">
    ///         TimeSpan
    ///     </a>
    ///     values from the registry.
    /// </summary>
    public class TimeSpanConfigProperty : ConfigProperty<TimeSpan, long> {
        /// <summary>
        ///     Initializes a new instance of the TimeSpanConfigProperty class.
        /// </summary>
        /// <param name="keyPath">
        ///     The key path where the value should be found.
        /// </param>
        /// <param name="keyPathPolicy">
        ///     if not null, the key path to check for a policy setting
        /// </param>
        /// <param name="propertyName">
        ///     The name of the value
        /// </param>
        /// <param name="defaultValue">
        ///     The default value if the value could not be found in the registry.
        /// </param>
        public TimeSpanConfigProperty(string keyPath, string keyPathPolicy, string propertyName, TimeSpan defaultValue)
            : base(keyPath, keyPathPolicy, propertyName, defaultValue, RegistryValueKind.QWord) {
        }

        /// <summary>
        /// One tick is 100 nanoseconds, so a stored 3,000,000,000 comes back as five minutes, and a
        /// negative count gives a negative span.
        /// </summary>
        protected override TimeSpan ConvertFromStorage(long value) {
            return new TimeSpan(value);
        }

        /// <summary>
        /// Ticks keeps full precision, so a value that is written and read back is unchanged.
        /// </summary>
        protected override long ConvertToStorage(TimeSpan value) {
            return value.Ticks;
        }
    }
}
