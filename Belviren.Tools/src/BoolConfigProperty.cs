/*
 * A bool setting, stored as a DWord (0 or 1); any non-zero number reads as true.
 */
using Microsoft.Win32;

namespace Belviren.Tools
{
    public class BoolConfigProperty : ConfigProperty<bool, int>
    {
        public BoolConfigProperty(string keyPath, string keyPathPolicy, string propertyName, bool defaultValue = false)
            : base(keyPath, keyPathPolicy, propertyName, defaultValue, RegistryValueKind.DWord) { }

        protected override bool ConvertFromStorage(int value)
        {
            return value != 0;
        }

        protected override int ConvertToStorage(bool value)
        {
            return value ? 1 : 0;
        }
    }
}
