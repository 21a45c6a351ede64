/*
 * An int setting, stored as a DWord.
 */
using Microsoft.Win32;

namespace Belviren.Tools
{
    /// <summary>
    /// Storage type and value type are both int, so both conversions pass the value through
    /// unchanged.
    /// </summary>
    public class IntConfigProperty : ConfigProperty<int, int>
    {
        /// <summary>
        /// Written as a registry DWord. The default is 0 unless one is given.
        /// </summary>
        public IntConfigProperty(string keyPath, string keyPathPolicy, string propertyName, int defaultValue = 0)
            : base(keyPath, keyPathPolicy, propertyName, defaultValue, RegistryValueKind.DWord) { }

        protected override int ConvertFromStorage(int value)
        {
            return value;
        }

        protected override int ConvertToStorage(int value)
        {
            return value;
        }
    }
}
