/*
 * Maps Environment.OSVersion to a short Windows release name, and builds a descriptive string from
 * the Windows NT CurrentVersion registry values. GetOSName branches on platform, then on major and
 * minor version numbers; any combination it does not list leaves the result as "Unknown".
 * GetOSInformationFromRegistry reads four values and joins the non-empty ones into one line.
 */
using System;

namespace Belviren.Tools
{
    /// <summary>
    /// Retrieves information about the current running OS, including the "real" OS name (which Environment.OSVersion doesn't)
    /// </summary>
    /// <remarks>http://www.codeproject.com/KB/install/GetOSInfo.aspx</remarks>
    public static class OSInfo
    {
        #region Static

        /// <summary>
        /// Returns the "real" OS name (XP, Vista etc.) as a string
        /// </summary>
        /// <returns>OS name as string</returns>
        public static string GetOSName()
        {
            OperatingSystem osVersion = System.Environment.OSVersion;
            string result = "Unknown";

            // Only Win32Windows and Win32NT are mapped; any other platform, such as Unix, returns
            // "Unknown".
            switch (osVersion.Platform)
            {
                case PlatformID.Win32Windows:
                {
                    // The 9x family is told apart by minor version alone: 0, 10 and 90; any other
                    // minor keeps "Unknown".
                    switch (osVersion.Version.Minor)
                    {
                        case 0:
                        {
                            result = "95";
                            break;
                        }
                        case 10:
                        {
                            // Minor 10 is split further: revision 2222 or service pack "A" gives
                            // "98SE", anything else gives "98".
                            if (((osVersion.Version.Revision == 2222)) || (osVersion.ServicePack == "A"))
                            {
                                result = "98SE";
                            }
                            else
                            {
                                result = "98";
                            }
                            break;
                        }
                        case 90:
                        {
                            result = "Me";
                            break;
                        }
                    }
                    break;
                }
                case PlatformID.Win32NT:
                {
                    // NT releases are chosen by major version, with 5 and 6 refined by minor; for
                    // example 5.1 gives "XP" and 6.1 gives "7 or Windows Server 2008 R2".
                    switch (osVersion.Version.Major)
                    {
                        case 3:
                        {
                            result = "NT 3.51";
                            break;
                        }
                        case 4:
                        {
                            result = "NT 4.0";
                            break;
                        }
                        case 5:
                        {
                            switch (osVersion.Version.Minor)
                            {
                                case 0:
                                {
                                    result = "2000";
                                    break;
                                }
                                case 1:
                                {
                                    result = "XP";
                                    break;
                                }
                                case 2:
                                {
                                    result = "2003";
                                    break;
                                }
                            }
                            break;
                        }
                        case 6:
                        {
                            // A minor above 3 under major 6 reaches the closing break with the
                            // result still "Unknown".
                            if (osVersion.Version.Minor == 0)
                            {
                                result = "Vista";
                                break;
                            }
                            else if (osVersion.Version.Minor == 1)
                            {
                                result = "7 or Windows Server 2008 R2";
                                break;
                            }
                            else if (osVersion.Version.Minor == 2)
                            {
                                result = "8 or Windows sserver 2012";
                                break;
                            }
                            else if (osVersion.Version.Minor == 3)
                            {
                                result = "8.1";
                                break;
                            }
                            break;
                        }
                        case 10:
                        {
                            // Under major 10 only minor 0 is named, and the build number is not
                            // consulted, so every release reporting 10.0 maps to "10".
                            if (osVersion.Version.Minor == 0)
                            {
                                result = "10";
                            }
                            break;
                        }
                    }
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns OS information
        /// </summary>
        /// <returns>OS info</returns>
        /// <devdoc>At registry address HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion</devdoc>
        public static string GetOSInformationFromRegistry()
        {
            // All four values come from the same CurrentVersion key; the as-string cast turns any
            // value that is not a string into null.
            var productName = GupRegistry.GetLocalMachineKeyVal(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName") as string;
            var csdVersion = GupRegistry.GetLocalMachineKeyVal(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion") as string;
            var buildNumber = GupRegistry.GetLocalMachineKeyVal(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber") as string;
            var buildLevel = GupRegistry.GetLocalMachineKeyVal(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "BuildLevel") as string;

            // The result gets a "Microsoft " prefix unless the product name already starts with
            // it, then the service pack, build and level are appended only when each is non-empty;
            // for example ProductName "Windows 10 Pro" with build "19045" and no CSDVersion or
            // BuildLevel gives "Microsoft Windows 10 Pro (Build 19045)".
            if (productName != string.Empty)
            {
                return
                    $"{(productName.StartsWith("Microsoft") ? string.Empty : "Microsoft ")}{productName}{(!string.IsNullOrEmpty(csdVersion) ? " " + csdVersion : string.Empty)}{(!string.IsNullOrEmpty(buildNumber) ? " (Build " + buildNumber + ")" : string.Empty)}{(!string.IsNullOrEmpty(buildLevel) ? " : Level " + buildLevel : string.Empty)}";
            }
            // An empty product name yields an empty string rather than a partial description.
            return string.Empty;
        }

        #endregion Static
    }
}
