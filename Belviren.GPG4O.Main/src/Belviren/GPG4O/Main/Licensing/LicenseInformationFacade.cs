/*
 * What the ribbon, the licence dialog and the rule editor call about the licence: a hint at the
 * licence type before a licence-gated window opens, and the import of a licence file found in a
 * mail attachment. The import goes through LicenseManager, which refuses every licence file.
 */
using Belviren.Tools.Logging;

namespace Belviren.GPG4O.Main.Licensing
{
    internal static class LicenseInformationFacade
    {
        /// <summary>
        /// Notes in the log which licence the add-in runs under; the demo version shows no dialog.
        /// </summary>
        internal static void DoHintLicenseType(bool trialExpired = false)
        {
            if (LicenseManager.IsDemoVersion())
            {
                GupLogger.LogString("Running as demo version, no valid licence" + (trialExpired ? " (trial expired)" : string.Empty), GupLogger.EGupLogType.Info);
            }
        }

        internal static bool ImportLicenseFile(string path, bool silent)
        {
            return LicenseManager.ChangeActiveToKeyfile(path, silent);
        }
    }
}
