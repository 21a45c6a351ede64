/*
 * Static helpers for a WiX bootstrapper that read, test and delete registry keys, check, copy and
 * delete files and folders, set folder ACLs, convert between SecureString and string, convert
 * product codes between two text forms, check disk space and write log entries. Every registry
 * helper opens its hive through GetBaseKey, which gives the 32-bit view unless asked otherwise.
 * The cleanup methods build Uninstall and Installer key paths, pass them to DeleteRegkey and add
 * up its 0 or 1 results, while DeletePackageCache removes Package Cache folders through
 * DeleteDirectory. The registry helpers catch exceptions, log them and return false, 0 or an empty
 * string instead of throwing. Logging goes through WriteToLog or straight to
 * WixBootstrapper.Model.Engine.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;
using Wix.Win8SetupBootstrapper;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace HelperClasses
{
    /// <summary>
    /// Holds no fields and every member is static, so the helpers keep no state between calls; the
    /// registry and the file system are the only things they share.
    /// </summary>
    class Utility
    {
        /// <summary>
        /// Deletes a whole registry subtree under one of the hive names GetBaseKey accepts. Returns
        /// 1 when the key was deleted, and 0 when the hive name is unknown, the key is absent or an
        /// exception occurred. The cleanup methods below add these results into their removal
        /// counts.
        /// </summary>
        public static int DeleteRegkey(string regbase, string delsubKey)
        {
            int success = 0;
            try
            {
                RegistryKey basekey = GetBaseKey(regbase);

                if (basekey == null)
                {
                    return success;
                }

                // Opening with full control first separates a missing key (null, which returns 0
                // quietly) from one that exists. A key the process may not open this way, for
                // example under HKLM without elevation, throws here and goes to the catch block.
                RegistryKey subkey =
                    basekey.OpenSubKey(delsubKey, RegistryKeyPermissionCheck.ReadWriteSubTree,
                        RegistryRights.FullControl);
                if (subkey != null)
                {
                    // DeleteSubKeyTree removes the key with all its subkeys and values, so a deep
                    // Installer or Uninstall entry goes in one call.
                    basekey.DeleteSubKeyTree(delsubKey);

                    subkey.Close();
                    basekey.Close();

                    success ++;
                    WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Deleted regkey: " + regbase + "\\" + delsubKey);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged at verbose level; callers see them only as the 0
                // result.
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception raised while attempting to delete regkey: " + regbase + "\\" + delsubKey);
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception: " + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Reports whether the subkey can be opened for reading in the view GetBaseKey opens by
        /// default (32-bit). An unknown hive name, a missing key or any exception gives false, and
        /// the using blocks dispose both keys on every path.
        /// </summary>
        public static bool RegkeyExists(string regbase, string subkeyname)
        {
            bool regkeyexists = false;

            try
            {
                using (RegistryKey basekey = GetBaseKey(regbase))
                if (basekey != null)
                {
                    using (RegistryKey subkey =
                       basekey.OpenSubKey(subkeyname, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey))
                    if (subkey != null)
                    {
                        regkeyexists = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The single-argument WriteToLog overload logs at verbose level, the same as the
                // explicit Verbose calls elsewhere.
                WriteToLog("Exception raised in RegkeyExists while attempting to check regkey: " + regbase + "\\" + subkeyname);
                WriteToLog("Exception: " + ex.ToString());
            }

            return regkeyexists;
        }


        /// <summary>
        /// Returns true only when the key opens, valuename is non-empty, the value exists with
        /// non-empty text, and valuecontent is either empty or equal to that text ignoring case.
        /// Example: a stored "Yes" gives true with valuecontent "YES", false with "No", and true
        /// with null, because any non-empty value passes when no content is asked for.
        /// </summary>
        public static bool RegvalueExists(string regbase, string subkeyname, string valuename, string valuecontent)
        {
            bool regkeyexists = false;

            try
            {
                using (RegistryKey basekey = GetBaseKey(regbase))
                if (basekey != null)
                {
                    using (RegistryKey subkey =
                       basekey.OpenSubKey(subkeyname, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey))
                    if (subkey != null)
                    {
                        // An empty valuename counts as a failed check; it does not read the key's
                        // default value.
                        if (!string.IsNullOrEmpty(valuename))
                        {
                            string regvaluecontent = string.Empty;
                            if (subkey.GetValue(valuename) != null)
                            {
                                // The value goes through ToString, so a DWORD of 1 is compared as
                                // the text "1".
                                regvaluecontent = subkey.GetValue(valuename, string.Empty).ToString();
                            }

                            if (!string.IsNullOrEmpty(regvaluecontent))
                            {
                                if (string.IsNullOrEmpty(valuecontent) || regvaluecontent.ToUpper() == valuecontent.ToUpper())
                                {
                                    regkeyexists = true;
                                }
                                else
                                {
                                    // These early returns leave through the using blocks, which
                                    // still dispose both keys.
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception raised in RegvalueExists while attempting to check regkey: " + regbase + "\\" + subkeyname);
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception: " + ex.ToString());
            }

            return regkeyexists;
        }

        /// <summary>
        /// Scans the HKLM uninstall entries and returns the name of the first entry, in
        /// GetSubKeyNames order, that has any value whose text starts with searchstring, ignoring
        /// case. That name is a braced code such as {12345678-ABCD-EF01-2345-6789ABCDEF01}. No
        /// match, a missing key or an exception gives an empty string.
        /// </summary>
        public static string FindUninstallProductCode(string searchstring)
        {
            string productcode = string.Empty;

            try
            {
                // No force64Bit is passed, so on 64-bit Windows this reads the 32-bit view, where
                // SOFTWARE is redirected to WOW6432Node, and entries written only in the 64-bit
                // view are not seen.
                RegistryKey basekey = GetBaseKey("HKLM");
                if (basekey == null)
                {
                    return string.Empty;
                }

                // The using on basekey disposes the hive handle when the scan finishes and also
                // when it returns from inside the loop.
                using (basekey)
                using (RegistryKey uninstkeygroup = basekey.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey))

                if (uninstkeygroup != null)
                {
                    string[] listofentries = uninstkeygroup.GetSubKeyNames();
                    foreach (string entry in listofentries)
                    {
                        // Only subkeys shaped like a braced GUID, as IsProductCode defines it, are
                        // examined; entries with any other name shape are skipped.
                        if (!IsProductCode(entry))
                        {
                            continue;
                        }

                        using (RegistryKey uninstkey = basekey.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + entry, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey))
                        if (uninstkey != null)
                        {
                            string[] listofvalues = uninstkey.GetValueNames();
                            foreach (string valuename in listofvalues)
                            {
                                // An empty name stands for the key's default value, which is not
                                // searched.
                                if (string.IsNullOrEmpty(valuename))
                                {
                                    continue;
                                }

                                string regvaluecontent = string.Empty;
                                if (uninstkey.GetValue(valuename) != null)
                                {
                                    regvaluecontent = uninstkey.GetValue(valuename).ToString();
                                }

                                if (!string.IsNullOrEmpty(regvaluecontent))
                                {
                                    // This is a prefix match on every value of the entry, not on
                                    // one chosen value name. A searchstring of "My App" matches a
                                    // value "My App 2.0" whatever that value is called.
                                    if (regvaluecontent.ToUpper().StartsWith(searchstring.ToUpper()))
                                    {
                                        WriteToLog("FindUninstallProductCode: " + entry + " for valuecontent: " + regvaluecontent);
                                        // Returning from inside the nested using blocks disposes
                                        // uninstkey, uninstkeygroup and basekey.
                                        return entry;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLog("Exception in FindUninstallProductCode");
                WriteToLog("Exception: " + ex.Message);
            }

            return productcode;
        }

        /// <summary>
        /// Maps exactly "HKLM", "HKCR", "HKCU" and "HKU" (case-sensitive) to an opened hive and
        /// returns null for any other text, which callers treat as failure. The 32-bit view is used
        /// unless force64Bit is set on a 64-bit OS. The caller owns the returned key and must
        /// dispose it.
        /// </summary>
        public static RegistryKey GetBaseKey(string regbase, bool force64Bit = false)
        {
            RegistryKey basekey = null;
            RegistryView viewtype = RegistryView.Registry32;
            if (Environment.Is64BitOperatingSystem && force64Bit)
            {
                viewtype = RegistryView.Registry64;
            }

            if (regbase == "HKLM")
            {
                basekey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, viewtype);
            }
            else if (regbase == "HKCR")
            {
                basekey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, viewtype);
            }
            else if (regbase == "HKCU")
            {
                basekey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, viewtype);
            }
            else if (regbase == "HKU")
            {
                basekey = RegistryKey.OpenBaseKey(RegistryHive.Users, viewtype);
            }

            return basekey;
        }

        /// <summary>
        /// Reads one value as text. It returns an empty string when the hive name is unknown, the
        /// key or value is missing, the text is empty, or an exception occurs. A null valuename
        /// reads the key's unnamed default value, as RegistryKey.GetValue does for null.
        /// </summary>
        public static string GetRegvalueContent(string regbase, string subkeyname, string valuename = null)
        {
            string regvaluecontent = string.Empty;

            try
            {
                using (RegistryKey basekey = GetBaseKey(regbase))
                if (basekey != null)
                {
                    using (RegistryKey subkey =
                       basekey.OpenSubKey(subkeyname, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey))
                    if (subkey != null)
                    {
                        string foundregvaluecontent = string.Empty;

                        // The first GetValue only tests whether the value is present; the second,
                        // with an empty default, supplies the text.
                        if (subkey.GetValue(valuename) != null)
                        {
                            foundregvaluecontent = subkey.GetValue(valuename, string.Empty).ToString();
                        }

                        if (!string.IsNullOrEmpty(foundregvaluecontent))
                        {
                            regvaluecontent = foundregvaluecontent;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception raised in GetRegvalueContent while attempting to read regkey: " + regbase + "\\" + subkeyname + " value: " + valuename);
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception: " + ex.ToString());
            }

            return regvaluecontent;
        }

        /// <summary>
        /// Null or empty names give false instead of letting DirectoryInfo throw on an empty path.
        /// Exists is also false when the path names a file.
        /// </summary>
        public static bool MyDirExists(string foldernname)
        {
            if (string.IsNullOrEmpty(foldernname))
            {
                return false;
            }

            DirectoryInfo di = new DirectoryInfo(foldernname);
            return di.Exists;
        }

        /// <summary>
        /// Uses the same guard as MyDirExists. FileInfo.Exists reports false for a directory, or
        /// for a path the process cannot inspect, rather than throwing.
        /// </summary>
        public static bool MyFileExists(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            FileInfo fi = new FileInfo(filename);
            return fi.Exists;
        }

        /// <summary>
        /// Returns the full path of the containing folder: C:\Temp\a.txt gives C:\Temp. A drive
        /// root such as C:\ has no parent and gives an empty string. A relative input is first
        /// resolved against the current directory.
        /// </summary>
        public static string GetParentDir(string myfilename)
        {
            DirectoryInfo diname = new DirectoryInfo(myfilename);
            if (diname.Parent != null)
            {
                return diname.Parent.FullName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Makes the text end in a backslash. C:\Data becomes C:\Data\ with nothing else changed.
        /// If the input already ends in a backslash, every doubled backslash in it is collapsed
        /// once instead, so C:\Data\\ becomes C:\Data\. Null and empty inputs are returned as
        /// given, so callers can get null back.
        /// </summary>
        public static string TrailingBackslash(string inputstring)
        {
            if (string.IsNullOrEmpty(inputstring))
            {
                return inputstring;
            }

            if (inputstring[inputstring.Length - 1] != '\\')
            {
                return inputstring + "\\";
            }

            return inputstring.Replace(@"\\", @"\");
        }

        /// <summary>
        /// Strips every trailing backslash by recursing one character at a time. C:\Data\\ becomes
        /// C:\Data, C:\ becomes C:, and a lone backslash becomes an empty string. Null and empty
        /// inputs come back unchanged.
        /// </summary>
        public static string RemoveBackSlash(string inputstring)
        {
            if (string.IsNullOrEmpty(inputstring))
            {
                return inputstring;
            }

            if (inputstring.EndsWith(@"\"))
            {
                return RemoveBackSlash(inputstring.Remove(inputstring.Length - 1));
            }

            return inputstring;
        }
 
        /// <summary>
        /// Copies with overwrite enabled, so an existing target is replaced. A missing source
        /// returns silently, and copy errors such as a locked target or a missing target folder are
        /// logged at error level rather than thrown.
        /// </summary>
        public static void CopyFile(string sourceFileName, string targetFileName)
        {
            if (!MyFileExists(sourceFileName))
            {
                return;
            }

            try
            {
                File.Copy(sourceFileName, targetFileName, true);
            }
            catch (Exception e)
            {
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error, "CopyFile error, exception: " + e);
            }
        }

        /// <summary>
        /// Deletes a folder's files and then the folder itself; with recursive set, each subfolder
        /// is first handled the same way. Errors during deletion are logged rather than thrown.
        /// Without recursive, a folder that still has subfolders loses only its files, because the
        /// final Directory.Delete is non-recursive and fails on a non-empty folder.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive)
        {
            // Basic sanity check for bogus install paths
            if (string.IsNullOrEmpty(path) || path.Length < 5)
            {
                // Inputs shorter than five characters, such as C:\ or C:\a, are rejected here
                // before anything on disk is touched.
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error, "DeleteDirectory error, inputstring is invalid: " + path);
                return;
            }

            // Normalising to a trailing backslash lets path be compared directly with folder
            // strings such as WinDir and pf, which are built the same way.
            path = TrailingBackslash(path);

            string WinDir = TrailingBackslash(Environment.GetEnvironmentVariable("windir"));
            string pf = TrailingBackslash(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).ToUpper());

            string pfx86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            // The protected-folder check runs only when both ProgramFiles(x86) and ProgramData are
            // defined in the environment; if either is missing, the method goes straight on to
            // deletion.
            if (null != pfx86)
            {
                string pfx86up = TrailingBackslash(pfx86.ToUpper());

                string pd = Environment.GetEnvironmentVariable("ProgramData");
                if (null != pd)
                {
                    string pdthisinstal = TrailingBackslash(pd.ToUpper()) + "PACKAGE CACHE";
                
                    string userTempUpper = TrailingBackslash(Path.GetTempPath());

                    // Check for drive letter and trailing backslash
                    if ((path.ToUpper().Contains(":\\") && path.Length < 4) ||
                        path.ToUpper() == WinDir.ToUpper() ||
                        path.ToUpper() == pf.ToUpper() ||
                        path.ToUpper() == pfx86up.ToUpper() ||
                        path.ToUpper() == pdthisinstal.ToUpper() ||
                        path.ToUpper() == userTempUpper.ToUpper())
                    {
                        // A match with one of the protected folders is logged and the method
                        // returns without deleting anything. All comparisons are made in upper
                        // case, so letter case in the input makes no difference.
                        WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Fatal Error, was attempting to delete: '" + path + "'");
                        return;
                    }
                }
            }
            // A path that does not exist, or that names a file, ends the call quietly.
            if (!MyDirExists(path))
            {
                return;
            }

            try
            {
                // Read-only, hidden and system flags are cleared on this folder only. Each ^= also
                // updates the local attributes, so later SetAttributes calls keep the earlier bits
                // cleared. For example, Directory|ReadOnly|Hidden is written first as
                // Directory|Hidden and then as Directory.
                FileAttributes attributes = File.GetAttributes(path);
                // remove read only from the folder
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    File.SetAttributes(path, attributes ^= FileAttributes.ReadOnly);
                }
                // remove hidden from the folder
                if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    File.SetAttributes(path, attributes ^= FileAttributes.Hidden);
                }
                // remove system from the folder
                if ((attributes & FileAttributes.System) == FileAttributes.System)
                {
                    File.SetAttributes(path, attributes ^= FileAttributes.System);
                }

                // Subfolders go before this folder's files and the folder itself, because the
                // Directory.Delete below needs an empty folder. Each recursive call repeats the
                // length and protected-folder checks and logs its own deletion errors, so one
                // failing subfolder does not stop the others.
                if (recursive)
                {
                    string[] subdirs = Directory.GetDirectories(path);
                    foreach (string subdirx in subdirs)
                    {
                        WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "DeleteDirectory recurse into: '" + subdirx + "'");
                        DeleteDirectory(subdirx, true);
                    }
                }
            }
            catch (Exception r)
            {
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception while trying to DeleteDirectory SetAttributes in: '" + path + "'");
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception: " + r.ToString());
            }

            try
            {
                // Files are deleted one by one. The first file that cannot be deleted ends the
                // loop, the folder is left in place, and the exception is logged. This includes a
                // file marked read-only, since only the folder's own attributes were cleared
                // above.
                string[] files = Directory.GetFiles(path);
                foreach (string file in files)
                {
                    File.Delete(file);
                }

                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "DeleteDirectory: '" + path + "'");
                // This is a non-recursive delete: it fails if any file or subfolder is still
                // present.
                Directory.Delete(path);
            }
            catch (Exception rd)
            {
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception while trying to DeleteDirectory deleting files in: '" + path + "'");
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception: " + rd.ToString());
            }
        }

        /// <summary>
        /// Adds an allow rule on the folder that gives full control to the account named everyone,
        /// and returns true once the ACL is written. A missing folder, an account name that cannot
        /// be resolved, or insufficient rights is logged and gives false.
        /// </summary>
        public static bool GrantFolderFullAccess(string fullPath)
        {
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(fullPath); // fullPath is the directory to provide permissions for
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                // ContainerInherit and ObjectInherit let subfolders and files inherit the rule,
                // while NoPropagateInherit limits that inheritance to the folder's immediate
                // children.
                dSecurity.AddAccessRule(new FileSystemAccessRule("everyone", FileSystemRights.FullControl,
                                                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                    PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                dInfo.SetAccessControl(dSecurity);
                return true;
            }
            catch (Exception r)
            {
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception while trying to GrantFolderFullAccess to.: '" + fullPath + "'");
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception: " + r.ToString());
            }

            return false;
        }

        /// <summary>
        /// Copies each character into a new SecureString. Null, empty or whitespace-only input
        /// gives null rather than an empty SecureString, so callers must check for null. The result
        /// stays writable and belongs to the caller, who should dispose it.
        /// </summary>
        public static System.Security.SecureString StringToSecureString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            System.Security.SecureString secureString = new System.Security.SecureString();
            foreach (char c in value)
            {
                secureString.AppendChar(c);
            }

            return secureString;
        }

        /// <summary>
        /// Copies the protected text into unmanaged memory and builds a managed string from it. The
        /// finally block then zeroes and frees that memory, so the plain text remains only in the
        /// returned string.
        /// </summary>
        public static string SecureStringToString(System.Security.SecureString value)
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// Converts a braced product code to the 32-character packed form. The first three groups
        /// are reversed character by character, the last two groups have each character pair
        /// swapped, and dashes and braces are dropped. Example:
        /// {12345678-ABCD-EF01-2345-6789ABCDEF01} becomes 87654321DCBA10FE32547698BADCFE10. Input
        /// that fails IsProductCode gives an empty string; ConvertProductCodeToGuid reverses the
        /// conversion.
        /// </summary>
        public static string ConvertProductGuidToCode(string inguid)
        {
            string ConvertedProductCode = string.Empty;
            // IsProductCode guarantees a length of 38, so every index read below, up to 36, is in
            // range. The dash positions 9, 14, 19 and 24 are never read.
            if (!IsProductCode(inguid)) {
                return ConvertedProductCode;
            }

            ConvertedProductCode += inguid[8];
            ConvertedProductCode += inguid[7];
            ConvertedProductCode += inguid[6];
            ConvertedProductCode += inguid[5];
            ConvertedProductCode += inguid[4];
            ConvertedProductCode += inguid[3];
            ConvertedProductCode += inguid[2];
            ConvertedProductCode += inguid[1];
            // Indices 10 to 13 are the second group and 15 to 18 the third. From index 20 on,
            // characters are taken in swapped pairs.
            ConvertedProductCode += inguid[13];
            ConvertedProductCode += inguid[12];
            ConvertedProductCode += inguid[11];
            ConvertedProductCode += inguid[10];
            ConvertedProductCode += inguid[18];
            ConvertedProductCode += inguid[17];
            ConvertedProductCode += inguid[16];
            ConvertedProductCode += inguid[15];
            ConvertedProductCode += inguid[21];
            ConvertedProductCode += inguid[20];
            ConvertedProductCode += inguid[23];
            ConvertedProductCode += inguid[22];
            ConvertedProductCode += inguid[26];
            ConvertedProductCode += inguid[25];
            ConvertedProductCode += inguid[28];
            ConvertedProductCode += inguid[27];
            ConvertedProductCode += inguid[30];
            ConvertedProductCode += inguid[29];
            ConvertedProductCode += inguid[32];
            ConvertedProductCode += inguid[31];
            ConvertedProductCode += inguid[34];
            ConvertedProductCode += inguid[33];
            ConvertedProductCode += inguid[36];
            ConvertedProductCode += inguid[35];

            return ConvertedProductCode;
        }

        /// <summary>
        /// Rebuilds the braced, dashed GUID from a 32-character packed code by undoing
        /// ConvertProductGuidToCode: 87654321DCBA10FE32547698BADCFE10 gives
        /// {12345678-ABCD-EF01-2345-6789ABCDEF01}. Any other length gives an empty string, and
        /// letter case is kept as given.
        /// </summary>
        public static string ConvertProductCodeToGuid(string inguid)
        {
            string ConvertedProductGuid = string.Empty;

            if (inguid.Length != 32)
            {
                return ConvertedProductGuid;
            }

            ConvertedProductGuid += "{";
            ConvertedProductGuid += inguid[7];
            ConvertedProductGuid += inguid[6];
            ConvertedProductGuid += inguid[5];
            ConvertedProductGuid += inguid[4];
            ConvertedProductGuid += inguid[3];
            ConvertedProductGuid += inguid[2];
            ConvertedProductGuid += inguid[1];
            ConvertedProductGuid += inguid[0];
            ConvertedProductGuid += "-";
            ConvertedProductGuid += inguid[11];
            ConvertedProductGuid += inguid[10];
            ConvertedProductGuid += inguid[9];
            ConvertedProductGuid += inguid[8];
            ConvertedProductGuid += "-";
            ConvertedProductGuid += inguid[15];
            ConvertedProductGuid += inguid[14];
            ConvertedProductGuid += inguid[13];
            ConvertedProductGuid += inguid[12];
            ConvertedProductGuid += "-";
            // The fourth group and the twelve-character tail come from swapped pairs, not from a
            // full reversal.
            ConvertedProductGuid += inguid[17];
            ConvertedProductGuid += inguid[16];
            ConvertedProductGuid += inguid[19];
            ConvertedProductGuid += inguid[18];
            ConvertedProductGuid += "-";
            ConvertedProductGuid += inguid[21];
            ConvertedProductGuid += inguid[20];
            ConvertedProductGuid += inguid[23];
            ConvertedProductGuid += inguid[22];
            ConvertedProductGuid += inguid[25];
            ConvertedProductGuid += inguid[24];
            ConvertedProductGuid += inguid[27];
            ConvertedProductGuid += inguid[26];
            ConvertedProductGuid += inguid[29];
            ConvertedProductGuid += inguid[28];
            ConvertedProductGuid += inguid[31];
            ConvertedProductGuid += inguid[30];
            ConvertedProductGuid += "}";

            return ConvertedProductGuid;
        }

        /// <summary>
        /// Checks only the shape: 38 characters with a brace at each end. Dashes and hex digits are
        /// not checked, so any 36 characters between braces pass.
        /// </summary>
        public static bool IsProductCode(string productcode)
        {
            bool IsProductCode = false;
            if (!string.IsNullOrEmpty(productcode))
            {
                if (productcode.Length == 38)
                {
                    IsProductCode = (productcode[0] == '{' && productcode[37] == '}');
                }
            }

            return IsProductCode;
        }

        /// <summary>
        /// Reads the version resource of an executable. The product version is returned and the
        /// product name is written to productname. Both start empty, so a missing file or a read
        /// error returns an empty string and leaves productname empty.
        /// </summary>
        public static string GetExecutableProductInfo(string exefilepath, ref string productname)
        {
            string productversion = string.Empty;
            productname = string.Empty;
            try
            {
                if (MyFileExists(exefilepath))
                {
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(exefilepath);

                    productversion = versionInfo.ProductVersion;
                    productname = versionInfo.ProductName;
                }
            }
            catch (Exception ex)
            {
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception raised in GetExecutableProductInfo while attempting to open: " + exefilepath);
                WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Exception: " + ex.ToString());
            }

            return productversion;
        }

        /// <summary>
        /// Checks the current process token for the Administrators role. Under UAC, an
        /// administrator account running unelevated gets false.
        /// </summary>
        public static bool IsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Convenience overload that discards the measured free space and returns only the yes or
        /// no answer.
        /// </summary>
        public static bool CheckAvailableDiskSpace(string checkDrive, long requiredDiskSpace)
        {
            long AvailableDiskSpace = 0;
            return CheckAvailableDiskSpace(checkDrive, ref AvailableDiskSpace, requiredDiskSpace);
        }
        /// <summary>
        /// Finds the drive whose root name, such as C:\, is a case-insensitive prefix of
        /// checkDrive, and returns true only when the space available to the current user is
        /// strictly greater than requiredDiskSpace. Example: D:\Setup with 10 GB free and 10 GB
        /// required gives false. If no drive matches, availableDiskSpace stays 0 and the result is
        /// false.
        /// </summary>
        public static bool CheckAvailableDiskSpace(string checkDrive, ref long availableDiskSpace, long requiredDiskSpace)
        {
            availableDiskSpace = 0;
            bool sufficientdiskspace = false;
            
            try
            {
                // Get a list of all system drives
                DriveInfo[] drives = DriveInfo.GetDrives();

                // Loop through all the drives
                foreach (DriveInfo d in drives)
                {
                    if (checkDrive.ToUpper().StartsWith(d.Name.ToUpper()))
                    {
                        // AvailableFreeSpace is read only for the matching drive, so an empty or
                        // not-ready drive elsewhere in the list is never queried.
                        availableDiskSpace = d.AvailableFreeSpace;

                        sufficientdiskspace = (availableDiskSpace > requiredDiskSpace);
                    }
                }
            }
            catch (Exception ex)
            {
                // A null checkDrive, or a matching drive that is not ready, ends up here with the
                // result still false.
                WriteToLog("CheckAvailableDiskSpace Exception: " + ex);
            }

            WriteToLog("CheckAvailableDiskSpace for " + checkDrive + " result=" + sufficientdiskspace);

            return sufficientdiskspace;
        }

        /// <summary>
        /// Divides by 1024 until the value drops below 1024, moving one suffix along each time, and
        /// prints up to two decimals. Example: 1536 runs the loop once, giving dblByte 1.5 and "1.5
        /// KB"; 1048576 runs it twice and gives "1 MB"; 500 skips the loop and gives "500 B".
        /// </summary>
        public static string FormatBytes(long bytes)
        {
            string[] Suffix = { "B", "KB", "MB", "GB", "TB" };
            int i;
            double dblByte = bytes;
            for (i = 0; i < Suffix.Length && bytes >= 1024; i++, bytes /= 1024)
            {
                dblByte = bytes / 1024.0;
            }

            return String.Format("{0:0.##} {1}", dblByte, Suffix[i]);
        }

        /// <summary>
        /// Removes the entries keyed by baUninstallCode: its Uninstall key, its Package Cache
        /// folders and its dependent registration under the product. Returns the sum of the three
        /// counts. Nothing runs unless WixBootstrapper.UninstallGuid is set.
        /// </summary>
        public static int RemoveBaEntries(string productCode, string baUninstallCode)
        {
            WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                "RemoveThisBAEntries for ProductCode: " + productCode + " BAUninstallCode: " + baUninstallCode);

            // only do this on bootstrapper uninstall
            if (string.IsNullOrEmpty(WixBootstrapper.UninstallGuid))
            {
                return 0;
            }

            int totalcount = 0;

            totalcount += DeleteBaUninstallEntry(baUninstallCode);

            // The package cache is matched by baUninstallCode, not productCode, so only folders
            // whose path contains the uninstall code are removed.
            totalcount += DeletePackageCache(baUninstallCode);

            if (!string.IsNullOrEmpty(productCode))
            {
                // Skipped for an empty productCode, because the dependents key path is built under
                // it.
                totalcount += DeleteProductDependentsBa(productCode, baUninstallCode);
            }

            WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                "Removed items: " + totalcount);

            return totalcount;
        }

        /// <summary>
        /// Deletes the HKLM Uninstall key named by baUninstallCode, in the 32-bit view DeleteRegkey
        /// uses. Returns 1 if the key was removed and 0 otherwise, and returns 0 at once for an
        /// empty code.
        /// </summary>
        public static int DeleteBaUninstallEntry(string baUninstallCode)
        {
            int totalcount = 0;

            WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                "Before deleting BA uninstall entry: " + baUninstallCode);

            if (!string.IsNullOrEmpty(baUninstallCode))
            {
                string uninstkey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + baUninstallCode;
                WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                    "Deleting BA uninstall entry: HKLM\\" + uninstkey);

                totalcount += DeleteRegkey("HKLM", uninstkey);
            }

            return totalcount;
        }

        /// <summary>
        /// Removes the baUninstallCode entry from the product's Dependents key, once through
        /// HKLM\SOFTWARE\Classes and once through HKCR, and returns 0 to 2. HKCR is a merged view
        /// over HKLM\SOFTWARE\Classes and the per-user classes. After the first delete succeeds,
        /// the second finds the key only if another copy exists in that view.
        /// </summary>
        public static int DeleteProductDependentsBa(string productcode, string baUninstallCode)
        {
            int totalcount = 0;

            WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                "Before deleting dependents for ProductCode: " + productcode + " with BACode: " + baUninstallCode);

            if (!string.IsNullOrEmpty(productcode) && !string.IsNullOrEmpty(baUninstallCode))
            {
                string uninstkey = @"SOFTWARE\Classes\Installer\Dependencies\" + productcode + @"\Dependents\" + baUninstallCode;
                WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                    "Deleting BA uninstall entry: HKLM\\" + uninstkey);

                totalcount += DeleteRegkey("HKLM", uninstkey);

                uninstkey = @"Installer\Dependencies\" + productcode + @"\Dependents\" + baUninstallCode;
                WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                    "Deleting BA uninstall entry: HKCR\\" + uninstkey);

                totalcount += DeleteRegkey("HKCR", uninstkey);
            }

            return totalcount;
        }

        /// <summary>
        /// Removes the Installer Dependencies, Features and Products keys for a product under both
        /// HKCR and HKLM\SOFTWARE\Classes. It first uses the packed form from
        /// ConvertProductGuidToCode and then the braced code as given, so up to twelve deletions
        /// are counted. A code that is not braced makes the conversion fail, and the method returns
        /// 0 without trying either form.
        /// </summary>
        public static int DeleteDependencies(string productcode)
        {
            int totalcount = 0;

            WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                "DeleteDependencies ProductCode=" + productcode);

            if (!string.IsNullOrEmpty(productcode))
            {
                string convertcode = ConvertProductGuidToCode(productcode);
                if (string.IsNullOrEmpty(convertcode))
                {
                    WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                        "DeleteDependencies convertcode could not be created from: " + productcode);

                    return 0;
                }

                string deleteCode = convertcode;
                if (!string.IsNullOrEmpty(deleteCode))
                {
                    string regkeyname = @"Installer\Dependencies\" + deleteCode;
                    totalcount += DeleteRegkey("HKCR", regkeyname);

                    regkeyname = @"Installer\Features\" + deleteCode;
                    totalcount += DeleteRegkey("HKCR", regkeyname);

                    regkeyname = @"Installer\Products\" + deleteCode;
                    totalcount += DeleteRegkey("HKCR", regkeyname);

                    regkeyname = @"SOFTWARE\Classes\Installer\Dependencies\" + deleteCode;
                    totalcount += DeleteRegkey("HKLM", regkeyname);

                    regkeyname = @"SOFTWARE\Classes\Installer\Features\" + deleteCode;
                    totalcount += DeleteRegkey("HKLM", regkeyname);

                    regkeyname = @"SOFTWARE\Classes\Installer\Products\" + deleteCode;
                    totalcount += DeleteRegkey("HKLM", regkeyname);
                }

                // The same six paths are tried again with the braced code, for keys named by the
                // GUID as written rather than by the packed form.
                deleteCode = productcode;
                if (!string.IsNullOrEmpty(deleteCode))
                {
                    string regkeyname;
                    regkeyname = @"Installer\Dependencies\" + deleteCode;
                    totalcount += DeleteRegkey("HKCR", regkeyname);

                    regkeyname = @"Installer\Features\" + deleteCode;
                    totalcount += DeleteRegkey("HKCR", regkeyname);

                    regkeyname = @"Installer\Products\" + deleteCode;
                    totalcount += DeleteRegkey("HKCR", regkeyname);

                    regkeyname = @"SOFTWARE\Classes\Installer\Dependencies\" + deleteCode;
                    totalcount += DeleteRegkey("HKLM", regkeyname);

                    regkeyname = @"SOFTWARE\Classes\Installer\Features\" + deleteCode;
                    totalcount += DeleteRegkey("HKLM", regkeyname);

                    regkeyname = @"SOFTWARE\Classes\Installer\Products\" + deleteCode;
                    totalcount += DeleteRegkey("HKLM", regkeyname);
                }
            }

            return totalcount;
        }

        /// <summary>
        /// Deletes every folder directly under ProgramData\Package Cache whose full path contains
        /// productcode, ignoring case, and returns how many matching folders were found. The count
        /// rises even when a deletion fails, because DeleteDirectory logs its own errors instead of
        /// throwing.
        /// </summary>
        public static int DeletePackageCache(string productcode)
        {
            if (string.IsNullOrEmpty(productcode))
            {
                return 0;
            }

            string packageCacheDir = Environment.GetEnvironmentVariable("ProgramData");
            packageCacheDir = TrailingBackslash(packageCacheDir) + "Package Cache";

            if (!MyDirExists(packageCacheDir))
            {
                WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                    "PackageCache folder does not exist");

                return 0;
            }

            int totalcount = 0;
            // GetDirectories lists only direct children. It runs outside any try block, so an
            // error while listing the cache folder reaches the caller.
            string[] subdirs = Directory.GetDirectories(packageCacheDir);
            foreach (string subdirx in subdirs)
            {
                if (!subdirx.ToUpper().Contains(productcode.ToUpper()))
                {
                    continue;
                }

                WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                    "DeletePackageCache deleting Package Cache folder: " + subdirx);
                try
                {
                    // The recursive delete clears subfolders first; the matched folder itself is
                    // removed only if everything inside it could be deleted.
                    DeleteDirectory(subdirx, true);
                }
                catch (Exception ex)
                {
                    WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                        "Exception raised while attempting to delete folder: " + subdirx);
                    WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,
                        "Exception: " + ex.ToString());
                }
                totalcount ++;
            }

            return totalcount;
        }

        /// <summary>
        /// Logs at verbose level through the engine held by WixBootstrapper.Model and always
        /// returns 0, so the int result carries no information.
        /// </summary>
        public static int WriteToLog(string logentry)
        {
            WixBootstrapper.Model.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, logentry);
            return 0;
        }
        /// <summary>
        /// Same as above but with a level chosen by the caller. Most calls in this class pass
        /// Verbose; CopyFile and the DeleteDirectory input check pass Error.
        /// </summary>
        public static int WriteToLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel logLevel, string logentry)
        {
            WixBootstrapper.Model.Engine.Log(logLevel, logentry);
            return 0;
        }
    }
}
