/*
 * A text setting, stored as a String value unless another kind is given.
 */
using Microsoft.Win32;

namespace Belviren.Tools
{
    public class StringConfigProperty : ConfigProperty<string, string>
    {
        public StringConfigProperty(string keyPath, string keyPathPolicy, string propertyName, string defaultValue = null, RegistryValueKind valueKind = RegistryValueKind.String)
            : base(keyPath, keyPathPolicy, propertyName, defaultValue, valueKind) { }

        protected override string ConvertFromStorage(string value)
        {
            return value;
        }

        protected override string ConvertToStorage(string value)
        {
            return value;
        }
    }
}
