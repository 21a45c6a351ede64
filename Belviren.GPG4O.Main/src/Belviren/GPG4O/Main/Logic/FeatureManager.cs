/*
 * Decides which add-in features are available right now by reading the license, the policy flags
 * and the add-in settings, and exposes those answers through one shared instance. Each property
 * reads its source again on every call, so nothing is cached apart from the instance itself.
 * ItemFocused is the one member that reaches into Outlook: it resolves the mail item behind
 * whatever window is active.
 */
using Belviren.GPG;
using static Belviren.GPG4O.Main.Environment;
using Belviren.GpgQueue;
using Belviren.OLCryptoEngine.FeaturesInterface;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Outlook = Microsoft.Office.Interop.Outlook;
using Belviren.OLKernel;
using Belviren.OLKernel.ObjectLayer;
using System;

namespace Belviren.GPG4O.Main.Logic
{
    public class FeatureManager : IFeaturesCryptoEngine
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static FeatureManager instance;

        public FeatureManager()
        {
        }

        /// <summary>
        /// Property for singleton instance.
        /// </summary>
		/// <summary>
		/// Accesses the current instance <br />
		/// setter: not available <br />
		/// </summary>
		public static FeatureManager Instance
        {
            get
            {
                // The instance is created on first access and then reused for every later call.
                if (instance == null)
                {
                    instance = new FeatureManager();
                }

                return instance;
            }
        }

        public IMailItemLayer ItemFocused
        {
            get { return OlTools.ExecSynchronized(() =>
            {
                // The active window is wrapped so its COM reference is released when the using
                // block ends, after the item has already been taken from it.
                using (var focusedOutlookObject = new GupComAutoRelease(OlTools.ActiveWindow(), false))
                {
                    if (focusedOutlookObject.Item is Outlook.Inspector)
                    {
                        return OlTools.GetItemForInspector((Outlook.Inspector)focusedOutlookObject.Item);
                    }
                    else if (focusedOutlookObject.Item is Outlook.Explorer)
                    {
                        return OlTools.GetCurrentItemForExplorer((Outlook.Explorer)focusedOutlookObject.Item);
                    }
                }

                // Any window that is neither an inspector nor an explorer yields null, as does a
                // window with no item.
                return null;
            });
            }
        }

        public bool CanUseGnuPG
        {
            get { return GnuPG.ReadyForUse; }
        }

        public bool CanEncryptSign
        {
            get { return IsValidLicenseForDate(DateTime.Now); }
        }

        public bool CanPreviewMail
        {
            get { return Belviren.GPG4O.Main.Config.Config.Instance.PreviewModeActive; }
        }
            
        public bool MustUseNagText(out string nagText)
        {
            // The out value is always assigned, so callers get an empty string rather than null
            // when no advertisement applies.
            nagText = string.Empty;

            if (LicenseManager.LogedInUserLicense(null, false, true).AreFeaturesActive(LicenseManager.E_LicenseFeature.InsertAdvertisementInMail))
                nagText = LicenseManager.GetPromotion();

            // True only when the license enables the advertisement feature and the promotion text
            // is non-empty; an enabled feature with an empty promotion still returns false.
            return !string.IsNullOrEmpty(nagText);
        }

        public bool CanImportPublicKey
        {
            // The policy flag is inverted: a set flag forbids the import, so this is true only
            // when GetDenyPublicKeyImport returns false.
            get { return !PolicyConfig.GetDenyPublicKeyImport(); }
        }

        public bool CanImportKeyPair
        {
            get { return !PolicyConfig.GetDenyKeyPairImport(); }
        }

        public bool CanDetectKeyInAttachments
        {
            get { return Environment.Config.FindPublicKeyInMailAttachments; }
        }

        public bool CanAutoImportPublicKey
        {
            get { return LicenseManager.IsFeatureActive(LicenseManager.E_LicenseFeature.AutoImportAllowed); }
        }

        public bool IsReadAsPlainTextModeActive
        {
            get { return Tools.IsAutoDetectPolicyEnabled(); }
        }

        public bool AddInIsDisabled
        {
            get
            {
                // The checks run in this order and the first one that fails logs its reason and
                // stops, so at most one reason is logged per call.
                if (!Belviren.GPG4O.Main.Environment.GlobalAddin.AddInInitialized)
                {
                    GupLogger.LogString("GPG4O Addin not initialized", GupLogger.EGupLogType.DEBUG);
                    return true;
                }

                if (LicenseManager.NeedActivation(false))
                {
                    GupLogger.LogString("License not activated", GupLogger.EGupLogType.DEBUG);
                    return true;
                }

                if (PolicyConfig.GetTertiaryPolicyFlagTwo())
                {
                    GupLogger.LogString("GPG4O Plugin is disabled by configuration", GupLogger.EGupLogType.DEBUG);
                    return true;
                }

                return false;
            }
        }

        public bool LogAttachmentInfoAlways
        {
            get { return Environment.Config.EmailProcessing_LogAttachmentInfoAlways; }
        }

        public bool HaveModalInspectorStartet
        {
            get { return Environment.GlobalAddin.ModalInspectorStarted; }
        }

        public bool IsValidLicenseForDate(DateTime dateToCheck)
        {
            LicenseManager licence = LicenseManager.LogedInUserLicense(null, false, true);

            // Trial licenses are judged only by the static date check and skip the validity and
            // expiry tests below.
            if (licence.GetLicenseType() == LicenseManager.LicenseType.LicenseTrial)
            {
                return LicenseManager.IsValidDateForUse(dateToCheck);
            }

            // A non-trial license must be valid, and its expiry counts only when UsageExpires is
            // enabled; for example, a valid license without that feature passes for any date.
            return licence.IsValidLicense() && (!licence.AreFeaturesActive(LicenseManager.E_LicenseFeature.UsageExpires) || licence.IsExpirationDateInTheFuture(dateToCheck));
        }
    }
}
