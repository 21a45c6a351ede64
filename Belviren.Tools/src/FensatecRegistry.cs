using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;

namespace Belviren.Tools
{
    public class FensatecRegistry
    {
        #region Interop
        // https://msdn.microsoft.com/en-us/library/windows/desktop/ms724884(v=vs.85).aspx
        public const int cKeyQueryValue = 1;
        public const int cKeySetValue = 2;
        public const int cKeyCreateSubKey = 4;
        public const int cKeyEnumerateSubKeys = 8;
        public const int cKeyNotify = 16;
        public const int cKeyCreateLink = 32;
        public const int cKeyWrite = 0x00020000 | cKeySetValue | cKeyCreateSubKey;
        public const int cKeyRead = 0x00020000 | cKeyQueryValue | cKeyEnumerateSubKeys | cKeyNotify;
        public const int cKeyAllAccess = 0xf003f;
        #region Import DLL-Functions
        [DllImport("advapi32.dll", SetLastError = false, CharSet = CharSet.Unicode, EntryPoint = "RegOpenKeyEx", ExactSpelling = false)]
        public static extern int RegOpenKeyEx(SafeRegistryHandle hKey, string lpSubKey, int ulOptions, int samDesired, out SafeRegistryHandle hkResult);

        /// <summary>
        /// Retrieves information about the specified registry key. 
        /// </summary>
        /// <param name="hKey">A handle to an open registry key. The key must have been opened with the KEY_READ access right. For more information, see Registry Key Security and Access Rights. </param>
        /// <param name="lpClass">
        /// A pointer to a buffer that receives the user-defined class of the key. This parameter can be NULL.
        /// </param>
        /// <param name="classLength">
        /// A pointer to a variable that specifies the length of the user-defined class buffer pointed to by the lpClass parameter, in bytes. When the function returns, this parameter is the length of the string copied to the buffer, in bytes, not including the terminating null character. If the buffer is too small to receive the user-defined class, this parameter receives the number of bytes required, and the function returns ERROR_INSUFFICIENT_BUFFER.
        /// 
        /// If lpClass is NULL, lpcClass can be NULL.
        /// </param>
        /// <param name="reservedMustBeZero">This parameter is reserved and must be NULL.</param>
        /// <param name="subKeys">A pointer to a variable that receives the number of subkeys that are contained by the specified key.</param>
        /// <param name="maxSubKeyLen">A pointer to a variable that receives the size of the key's subkey with the longest name, in Unicode characters, not including the terminating null character.</param>
        /// <param name="maxClassLen">A pointer to a variable that receives the size of the longest string that specifies a subkey class, in Unicode characters. The count returned does not include the terminating null character.</param>
        /// <param name="values">A pointer to a variable that receives the number of values that are associated with the key.</param>
        /// <param name="maxValueNameLen">A pointer to a variable that receives the size of the key's longest value name, in Unicode characters. The size does not include the terminating null character.</param>
        /// <param name="maxValueLen">A pointer to a variable that receives the size of the longest data component among the key's values, in bytes.</param>
        /// <param name="securityDescriptor">A pointer to a variable that receives the size of the key's security descriptor, in bytes.</param>
        /// <param name="lastWriteTime">A pointer to a FILETIME structure that receives the last write time.</param>
        /// <returns>Zero if everything is ok - if anything goes wrong, the function returns a non-zero value.</returns>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern Int32 RegQueryInfoKey(
            SafeRegistryHandle hKey,
            System.Text.StringBuilder lpClass,
            ref uint classLength,
            IntPtr reservedMustBeZero,
            out uint subKeys,
            out uint maxSubKeyLen,
            out uint maxClassLen,
            out uint values,
            out uint maxValueNameLen,
            out uint maxValueLen,
            out uint securityDescriptor,
            out Int64 lastWriteTime);

        /// <summary>
        /// Closes a handle to the specified registry key.
        /// </summary>
        /// <param name="hKey"> 
        /// Handle to open key. This handle must have been opened by the RegCreateKeyEx, RegOpenKeyEx function, or RegConnectRegistry function.
        /// </param>
        /// <returns>Return value is ERROR_SUCCESS if successful. Otherwise, it is a nonzero error code defined in Winerror.h</returns>
        [DllImport("advapi32.dll")]
        public static extern int RegCloseKey(SafeRegistryHandle hKey);
        #endregion
        #region Handle for Classes
        /// <summary>
        /// Registry entries subordinate to this key define the types (or  classes) of documents and the properties associated with those  types. 
        /// </summary>
        public static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));

        /// <summary>
        /// Registry entries subordinate to this key define the preferences of  the current user. 
        /// </summary>
        public static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));

        /// <summary>
        /// Registry entries subordinate to this key define the physical state of the computer, including data about the bus type, system memory, and installed hardware and software. 
        /// </summary>
        public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));

        /// <summary>
        /// Registry entries subordinate to this key define the default user configuration for new users on the local computer and the user configuration for the current user. 
        /// </summary>
        public static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));

        /// <summary>
        /// Registry entries subordinate to this key allow you to access performance data. The data is not actually stored in the registry; the registry functions cause the system to collect the data from its source.
        /// </summary>
        public static readonly IntPtr HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
        
        public static readonly IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));

        /// <summary>
        /// This key is not used in Windows 2000. 
        /// </summary>
        public static readonly IntPtr HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));
        #endregion
        #endregion

        public static object GetKeyVal(RegistryKey key, string keyName, RegistryValueOptions options = RegistryValueOptions.None)
        {
            object ret = null;
            try { if (key != null) { ret = key.GetValue(keyName, null, options); } }
            catch (Exception e) { Logging.FensatecLogger.LogException(e, true); }
            return ret;
        }

        public static void SetKeyValue(RegistryKey key, string keyName, object value)
        {
            try { if (key != null) { key.SetValue(keyName, value); } }
            catch (Exception e) { Logging.FensatecLogger.LogException(e, true); }
        }

        public static void SetKeyValue(RegistryKey key, string keyName, object value, RegistryValueKind valueKind)
        {
            try { if (key != null) { key.SetValue(keyName, value, valueKind); } }
            catch (Exception e) { Logging.FensatecLogger.LogException(e, true); }
        }

        public static object GetCurUserKeyVal(string keyPath, string keyName, RegistryValueOptions options = RegistryValueOptions.None)
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(keyPath, false)) { return GetKeyVal(key, keyName, options); }
            }
            catch (Exception e) { Logging.FensatecLogger.LogException(e, true); }
            return null;
        }

        /// <summary>
        /// Check the existance of a given registry path or value pair depending if keyName is given or not.
        /// </summary>
        public static bool UserKeyExists(string keyPath, string keyName)
        {
            try
            {
                if (string.IsNullOrEmpty(keyName))
                {
                    using (var key = Registry.CurrentUser.OpenSubKey(keyPath, false)) { return key != null; }
                }
                return GetCurUserKeyVal(keyPath, keyName) != null;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Check the existance of a given registry path or value pair depending if keyName is given or not and also if the value is of given type.
        /// </summary>
        public static bool UserKeyExists<TStorage>(string keyPath, string keyName)
        {
            try
            {
                if (string.IsNullOrEmpty(keyName))
                {
                    using (var key = Registry.CurrentUser.OpenSubKey(keyPath, false)) { return key != null; }
                }
                return GetCurUserKeyVal(keyPath, keyName) is TStorage;
            }
            catch { }
            return false;
        }

        public static object GetLocalMachineKeyVal(string keyPath, string keyName)
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(keyPath, false)) { return GetKeyVal(key, keyName); }
            }
            catch (Exception e) { Logging.FensatecLogger.LogException(e, true); }
            return null;
        }

        /// <summary>
        /// Check the existance of a given registry path or value pair depending if keyName is given or not.
        /// </summary>
        public static bool LocalMachineKeyExists(string keyPath, string keyName)
        {
            try
            {
                if (string.IsNullOrEmpty(keyName))
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(keyPath, false)) { return key != null; }
                }
                return GetLocalMachineKeyVal(keyPath, keyName) != null;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Check the existance of a given registry path or value pair depending if keyName is given or not and also if the value is of given type.
        /// </summary>
        public static bool LocalMachineKeyExists<TStorage>(string keyPath, string keyName)
        {
            try
            {
                if (string.IsNullOrEmpty(keyName))
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(keyPath, false)) { return key != null; }
                }

                return GetLocalMachineKeyVal(keyPath, keyName) is TStorage;
            }
            catch { }
            return false;
        }

        public static void SetCurUserKey(string keyPath, string keyName, object value)
        {
            try
            {
                var curkey = Registry.CurrentUser.OpenSubKey(keyPath, true);
                if (curkey == null) { Registry.CurrentUser.CreateSubKey(keyPath)?.Dispose(); curkey = Registry.CurrentUser.OpenSubKey(keyPath, true); }
                SetKeyValue(curkey, keyName, value);
                curkey?.Close();
            }
            catch (Exception e) { Logging.FensatecLogger.LogException(e, true); }
        }

        public static void SetCurUserKey(string keyPath, string keyName, object value, RegistryValueKind valueKind)
        {
            try
            {
                var curkey = Registry.CurrentUser.OpenSubKey(keyPath, true);
                if (curkey == null) { Registry.CurrentUser.CreateSubKey(keyPath)?.Dispose(); curkey = Registry.CurrentUser.OpenSubKey(keyPath, true); }
                SetKeyValue(curkey, keyName, value, valueKind);
                curkey?.Close();
            }
            catch (Exception e) { Logging.FensatecLogger.LogException(e, true); }
        }

        public static void SetLocalMachineKey(string keyPath, string keyName, object value)
        {
            RegistryKey machine = null;
            try
            {
                machine = Registry.LocalMachine.OpenSubKey(keyPath, true);
                if (machine == null) { Registry.LocalMachine.CreateSubKey(keyPath)?.Dispose(); machine = Registry.LocalMachine.OpenSubKey(keyPath, true); }
                SetKeyValue(machine, keyName, value);
            }
            catch (Exception e) { Logging.FensatecLogger.LogException(e, true); }
            finally { if (machine != null) { machine.Close(); } }
        }

        public static void SetLocalMachineKey(string keyPath, string keyName, object value, RegistryValueKind valueKind)
        {
            try
            {
                var machine = Registry.LocalMachine.OpenSubKey(keyPath, true);
                if (machine == null) { Registry.LocalMachine.CreateSubKey(keyPath)?.Dispose(); machine = Registry.LocalMachine.OpenSubKey(keyPath, true); }
                SetKeyValue(machine, keyName, value, valueKind);
                machine?.Close();
            }
            catch (Exception e) { Logging.FensatecLogger.LogException(e, true); }
        }

        public static bool DeleteCurrentUserSubKey(string delsubKey)
        {
            RegistryKey current_user = null;
            RegistryKey deleted_subkey = null;
            bool bRet = false;
            try
            {
                current_user = Registry.CurrentUser;
                if (current_user is null) { return bRet; }
                deleted_subkey = current_user.OpenSubKey(delsubKey, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                if (deleted_subkey != null)
                {
                    current_user.DeleteSubKeyTree(delsubKey, true);
                    deleted_subkey.Close();
                    current_user.Close();
                    Logging.FensatecLogger.LogString("Deleted Registry Key from " + HKEY_CURRENT_USER.ToString() + "\\" + delsubKey, Logging.FensatecLogger.EFensatecLogType.LogFunc);
                    bRet = true;
                }
                else
                {
                    Logging.FensatecLogger.LogString("Failed to Delete Registry Key from " + HKEY_CURRENT_USER.ToString() + "\\" + delsubKey, Logging.FensatecLogger.EFensatecLogType.LogFunc);
                }
            }
            catch (Exception e)
            {
                Logging.FensatecLogger.LogString("Exception at Deleting Registry Key from " + HKEY_CURRENT_USER.ToString() + "\\" + delsubKey, Logging.FensatecLogger.EFensatecLogType.LogFunc);
                Logging.FensatecLogger.LogException(e, true);
            }
            return bRet;
        }

        public static bool CurrentUserSubKeyExists(string subkey)
        {
            RegistryKey current_user = null;
            bool bRet = false;
            try
            {
                current_user = Registry.CurrentUser;
                if (current_user is null) { return bRet; }
                using (var key = current_user.OpenSubKey(subkey, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.EnumerateSubKeys)) { bRet = key != null; }
            }
            catch (Exception e)
            {
                Logging.FensatecLogger.LogString("Exception at Checking Registry Existance " + HKEY_CURRENT_USER.ToString() + "\\" + subkey, Logging.FensatecLogger.EFensatecLogType.LogFunc);
                Logging.FensatecLogger.LogException(e, true);
            }
            return bRet;
        }

        public static void DeleteCurUserKeyVal(string keyPath, string keyName)
        {
            try
            {
                using (var curkey = Registry.CurrentUser.OpenSubKey(keyPath, true))
                {
                    if (curkey != null)
                    {
                        curkey.DeleteValue(keyName, true);
                    }
                }
            }
            catch (Exception e) { Logging.FensatecLogger.LogException(e, true); }
        }

        public static void CopyRegistryKey(RegistryKey source, RegistryKey destination, RegistryOptions options = RegistryOptions.None)
        {
            foreach (var subkeyName in source.GetSubKeyNames())
            {
                RegistryKey sourceSubKey = source.OpenSubKey(subkeyName);
                RegistryKey destinationSubkey = destination.CreateSubKey(subkeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, options);
                CopyRegistryKey(sourceSubKey, destinationSubkey, options);
                destinationSubkey.Dispose();
                sourceSubKey.Dispose();
            }
            foreach (var valueName in source.GetValueNames())
            {
                object objValue = source.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                RegistryValueKind valKind = source.GetValueKind(valueName);
                destination.SetValue(valueName, objValue, valKind);
            }
        }

        public static void CopyCurUserRegistryKey(string srcPath, string destPath, RegistryOptions options = RegistryOptions.None)
        {
            //make sure the key exists we use .Net API to make it all simpler
            SetCurUserKey(destPath, "Temp", string.Empty, RegistryValueKind.String);
            DeleteCurUserKeyVal(destPath, "Temp");
            using (var source = Registry.CurrentUser.OpenSubKey(srcPath))
            using (var destination = Registry.CurrentUser.OpenSubKey(destPath, true))
            {
                CopyRegistryKey(source, destination, options);
            }
        }

        public static DateTime GetRegKeyLastWriteTime(string regkeyname)
        {
            DateTime ret = DateTime.MinValue;
            var keys = regkeyname.Split('\\');
            var roothive = keys[0];
            var remainder = new string[keys.Length - 1];
            Array.Copy(keys, 1, remainder, 0, remainder.Length);
            var subkey = string.Join("\\", remainder);
            var safehive = GetSafeHandleForHive(roothive);
            var hRegKey = default(SafeRegistryHandle);
            try
            {
                if (RegOpenKeyEx(safehive, subkey, 0, cKeyRead, out hRegKey) == 0)
                {
                    uint capacity = 0;
                    long lastwrittime = 0;
                    uint subKeyCount = 0;
                    uint maxSubKeyLen = 0;
                    uint maxClassLen = 0;
                    uint valueCount = 0;
                    uint maxValueNameLen = 0;
                    uint maxValueValueLen = 0;
                    uint securityDescriptorSize = 0;

                    if (RegQueryInfoKey(
                        hRegKey,
                        null,
                        ref capacity,
                        IntPtr.Zero,
                        out subKeyCount,
                        out maxSubKeyLen,
                        out maxClassLen,
                        out valueCount,
                        out maxValueNameLen,
                        out maxValueValueLen,
                        out securityDescriptorSize,
                        out lastwrittime) == 0)
                    {
                        ret = DateTime.FromFileTimeUtc(lastwrittime);
                        ret = ret.ToLocalTime();
                    }
                }
            }
            finally
            {
                if (hRegKey != null && !hRegKey.IsClosed) { hRegKey.Close(); }
                if (safehive != null && !safehive.IsClosed) { safehive.Close(); }
            }
            return ret;
        }

        public static SafeRegistryHandle GetSafeHandleForHive(string sHive)
        {
            SafeRegistryHandle rootkey = null;
            switch (sHive)
            {
                case "HKEY_CLASSES_ROOT": case "HKCR":
                    rootkey = new SafeRegistryHandle(HKEY_CLASSES_ROOT, true);
                    break;
                case "HKEY_CURRENT_USER": case "HKCU":
                    rootkey = new SafeRegistryHandle(HKEY_CURRENT_USER, true);
                    break;
                case "HKEY_LOCAL_MACHINE": case "HKLM":
                    rootkey = new SafeRegistryHandle(HKEY_LOCAL_MACHINE, true);
                    break;
                case "HKEY_USERS": case "HKU":
                    rootkey = new SafeRegistryHandle(HKEY_USERS, true);
                    break;
                case "HKEY_CURRENT_CONFIG": case "HKCC":
                    rootkey = new SafeRegistryHandle(HKEY_CURRENT_CONFIG, true);
                    break;
                case "HKEY_PERFORMANCE_DATA":
                    rootkey = new SafeRegistryHandle(HKEY_PERFORMANCE_DATA, true);
                    break;
                case "HKEY_DYN_DATA":
                    rootkey = new SafeRegistryHandle(HKEY_DYN_DATA, true);
                    break;
            }
            return rootkey;
        }
    }
}
