/*
 * Reads and writes named values under one subkey of HKEY_CURRENT_USER. The key is opened and
 * disposed on every call. Any failure becomes an OutlookSettingsException whose message is
 * "Fehler: " plus the original stack trace.
 */
using Microsoft.Win32;

namespace Belviren.Tools
{
    public class RegistryKeyWrapperCurrentUser : IRegistryKeyWrapper
    {
        private readonly string _pathToSubKey;

        public RegistryKeyWrapperCurrentUser(string pathToSubKey)
        {
            _pathToSubKey = pathToSubKey;
        }
        public object GetValue(string name)
        {
            try
            {
                using (var regKey = GetRegistryFolderKeyForCurrentUser(false))
                {
                    // OpenSubKey returns null for a missing subkey, so this line then throws and
                    // the caller gets an OutlookSettingsException.
                    return regKey.GetValue(name);
                }
            }
            catch (System.Exception e)
            {
                throw new Belviren.Tools.OutlookSettingsException("Fehler: " + e.StackTrace);
            }
        }

        public void SetValue(string name, object value)
        {
            try
            {
                // The key is opened writable for this one call and released when the using block
                // ends.
                using (var regKey = GetRegistryFolderKeyForCurrentUser(true))
                {
                    regKey.SetValue(name, value);
                }
            }
            catch (System.Exception e)
            {
                throw new Belviren.Tools.OutlookSettingsException("Fehler: " + e.StackTrace);
            }
        }

        private RegistryKey GetRegistryFolderKeyForCurrentUser(bool writable)
        {
            try
            {
                return Registry.CurrentUser.OpenSubKey(_pathToSubKey, writable);
            }
            catch (System.Exception e)
            {
                throw new Belviren.Tools.OutlookSettingsException("Fehler: " + writable.ToString() + " :" + e.StackTrace);
            }
        }
    }
}
