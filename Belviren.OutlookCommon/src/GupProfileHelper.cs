/*
 * Reads the send-from addresses of an Outlook mail profile straight from the current user's
 * registry. GetSendFromEmails finds the profile key for the running Outlook version,
 * TestDataSerializationHack reads one binary value from each subkey of the profile, and
 * TestDataDecodeHack parses that value into lower-cased address keys, each mapped to an optional
 * second line. Entries from every subkey go into one dictionary, and an error anywhere along the
 * way leads to an empty dictionary.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Belviren.OutlookCommon
{
    public static class GupProfileHelper
    {
        /// <summary>
        /// Récupère la liste des alias utilisateur au moyen de Registry.
        /// 
        /// WARNING! L'algo de décodage des infos du registry est peu fiable donc à ne pas prendre pour acquis!
        /// </summary>
        /// <param name="profileName"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetSendFromEmails(string profileName = null)
        {
            try
            {
                // A null profileName means the session's current profile.
                if (profileName == null)
                {
                    Outlook.NameSpace nspace = GupOutlookCommon.Application.Session;
                    try
                    {
                        profileName = nspace.CurrentProfileName;
                    }
                    finally
                    {
                        nspace.ReleaseComObject();
                    }
                }

                // Takes the first two characters of Application.Version as the major version, so
                // "16.0.x" gives 16. Below 15 the profiles are read under the Windows Messaging
                // Subsystem key, otherwise under Office\16.0\Outlook\Profiles.
                int olVersion = int.Parse( GupOutlookCommon.Application.Version.Substring( 0, 2 ) );
                string profilesKeyPath;
                if (olVersion < 15)
                {
                    profilesKeyPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles";
                }
                else
                {
                    profilesKeyPath = string.Format( @"SOFTWARE\Microsoft\Office\{0}.0\Outlook\Profiles", olVersion );
                }

                using (RegistryKey pathRegKey = Registry.CurrentUser.OpenSubKey( profilesKeyPath ))
                {
                    if (pathRegKey == null)
                    {
                        // A missing key or an unknown profile throws here only to be logged by the
                        // catch below, which then returns an empty dictionary.
                        throw new Exception( "could not open path key" );
                    }
                    List<string> profileNames = new List<string>( pathRegKey.GetSubKeyNames() );
                    if (!profileNames.Contains( profileName ))
                    {
                        throw new ArgumentException( "could not find specified profile" );
                    }
                    using (RegistryKey profRegKey = pathRegKey.OpenSubKey( profileName ))
                    {
                        return TestDataSerializationHack( profRegKey );
                    }
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException( ex );
            }
            return new Dictionary<string, string>();
        }

        private static void TestDataDecodeHack(byte[] data, Dictionary<string, string> resDic)
        {
            if (data == null ||
                data.Length < 4)
            {
                return;
            }

            // Reads a little-endian 32-bit entry count from bytes 0 to 3, then one little-endian
            // 32-bit offset per entry starting at 4 + i * IntPtr.Size, so the stride is 4 in a
            // 32-bit process and 8 in a 64-bit one.
            int entryCount = data[0] + (data[1] << 8) + (data[2] << 16) + (data[3] << 24);
            int[] offs = new int[entryCount];
            for (int i = 0; i < entryCount; i++)
            {
                int curPos = 4 + i * IntPtr.Size;
                offs[i] = data[curPos] + (data[curPos + 1] << 8) + (data[curPos + 2] << 16) + (data[curPos + 3] << 24);
            }
            foreach (int off in offs)
            {
                // Copies from the offset up to a pair of zero bytes that ends at an odd index,
                // which is a UTF-16 null character. With bytes 'a',0,'b',0,0,0 the loop stops at
                // n=5, n++ gives 6, and n-2 = 4 bytes decode to "ab".
                byte[] text = new byte[data.Length - off];
                int n = 0;
                for (; n < text.Length; n++)
                {
                    text[n] = data[n + off];
                    if (n % 2 == 1 && text[n - 1] == 0 && text[n] == 0)
                        break;
                }
                n++;
                string txt = System.Text.Encoding.Unicode.GetString( text, 0, n - 2 );
                if (string.IsNullOrEmpty( txt ))
                {
                    continue;
                }

                string[] splits = txt.Split( new char[]
				{
					'\n',
					'\r'
                }, StringSplitOptions.RemoveEmptyEntries );

                // The second line becomes the value only when it differs from the first, ignoring
                // case and surrounding spaces; otherwise the value is empty. The key is the
                // trimmed, lower-cased first line, and a repeated key overwrites the earlier
                // value.
                string display = splits.Length > 1 && splits[0].Trim().ToLower() != splits[1].Trim().ToLower() ? splits[1] : string.Empty;

                if (splits.Length > 0)
                {
                    resDic[splits[0].Trim().ToLower()] = display;
                }


            }
        }

        private static Dictionary<string, string> TestDataSerializationHack(RegistryKey profRegKey)
        {
            Dictionary<string, string> res = new Dictionary<string, string>();

            RegistryKey serviceCLSIDKey;
            foreach (string serviceCLSIDName in profRegKey.GetSubKeyNames())
            {
                // Each subkey is read for the same binary value; subkeys where it is missing or
                // not binary are skipped, and each subkey is disposed after use.
                serviceCLSIDKey = profRegKey.OpenSubKey( serviceCLSIDName );
                try
                {
                    byte[] data = serviceCLSIDKey.GetValue( "01023d0b" ) as byte[];
                    if (data != null)
                    {
                        TestDataDecodeHack( data, res );
                    }
                }
                finally
                {
                    if (serviceCLSIDKey != null)
                    {
                        serviceCLSIDKey.Dispose();
                    }
                }
            }
            return res;
        }
    }
}
