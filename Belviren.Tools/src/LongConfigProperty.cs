/*
 * Registry-backed long setting stored as a QWORD and read and written without conversion; ToString
 * uses the invariant culture, so its text does not depend on the current culture.
 */
using Microsoft.Win32;
using System.Globalization;
using System.Windows;


namespace Belviren.Tools
{
    public class LongConfigProperty : ConfigProperty<long, long>
    {

        /// <summary>
        /// The default is an int, widened to long.
        /// </summary>
        public LongConfigProperty( string keyPath, string keyPathPolicy, string propertyName, int defaultValue = 0 ) : base( keyPath, keyPathPolicy, propertyName, defaultValue, RegistryValueKind.QWord )
        { }

        protected override long ConvertFromStorage( long value )
        {
            return value;
        }
        protected override long ConvertToStorage( long value )
        {
            return value;
        }
        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
