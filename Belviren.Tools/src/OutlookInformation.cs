/*
 * Reports details of the running Outlook: its version, taken from the file version of the first
 * process named Outlook and cached after the first successful read; the bitness of the current
 * process; and the per-version Outlook registry path built from that version.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace Belviren.Tools
{
    public class OutlookInformation : IOutlookInformation
    {
        #region Private variables

        private Version outlookVersion;

        #endregion Private variables

        #region Public Properties

        public Version OutlookVersion
        {
            get
            {
                if (outlookVersion != null)
                {
                    return outlookVersion;
                }
                System.Diagnostics.Process proc = Process.GetProcessesByName("Outlook")
                    .FirstOrDefault();

                // Throws when no Outlook process is found or its main module is unavailable;
                // nothing is cached then, so the next access tries again.
                if (proc?.MainModule == null)
                {
                    throw new OutlookSettingsException("When Outlook is running should always be able to determine its version from its MainModule (somehow).");
                }

                String outVersion = proc.MainModule.FileVersionInfo.FileVersion;
                this.outlookVersion = new Version(outVersion);
                return outlookVersion;
            }
        }

        public string Bitness => System.Environment.Is64BitProcess ? "OS64" : "OS32";

        /// <summary>
        /// Only the major number is used: a file version of 16.0.x gives
        /// Software\Microsoft\Office\16.0\Outlook.
        /// </summary>
        public string PathToOutlookRegSubKey => "Software\\Microsoft\\Office\\" + OutlookVersion.Major + @".0\Outlook";

        #endregion Public Properties

        #region Singleton

        public static OutlookInformation Instance = new OutlookInformation();
        #endregion Singleton
    }
}
