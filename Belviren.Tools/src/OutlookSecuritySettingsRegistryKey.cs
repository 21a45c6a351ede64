/*
 * Opens the current user's registry key holding the security settings of the default Outlook
 * profile; GetPath builds the path before the base constructor runs.
 */
using System;
using Microsoft.Win32;

namespace Belviren.Tools
{
    public class OutlookSecuritySettingsRegistryKey : RegistryKeyWrapperCurrentUser
    {
        private static readonly IOutlookInformation _outlookInformation = OutlookInformation.Instance;

        public OutlookSecuritySettingsRegistryKey()
             : base(GetPath() )
        {}

        private static string GetPath()
        {
            // Building the Outlook sub key path needs OutlookVersion, so this throws when Outlook
            // is not running; a missing DefaultProfile value also throws.
            string outlookProfile = new RegistryKeyWrapperCurrentUser(_outlookInformation.PathToOutlookRegSubKey).GetValue("DefaultProfile") as String;
            if (outlookProfile == null)
            {
                throw new OutlookSettingsException("OutlookSecurityRegistryKeyException: [DefaultProfile] is not defined.");
            }
            return _outlookInformation.PathToOutlookRegSubKey + "\\Profiles\\" + outlookProfile + "\\9375CFF0413111d3B88A00104B2A6676";
        }
    }
}
