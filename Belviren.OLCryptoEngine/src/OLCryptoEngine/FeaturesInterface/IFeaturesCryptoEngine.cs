/*
 * Feature and licence switches the crypto engine consults: a licence check for a given date, an
 * optional nag text returned through an out parameter, and read-only flags that turn GnuPG use,
 * previews, encryption, key imports and similar behaviour on or off.
 */
namespace Belviren.OLCryptoEngine.FeaturesInterface
{
    using System;

    public interface IFeaturesCryptoEngine
    {
        bool IsValidLicenseForDate(DateTime date);
        bool MustUseNagText(out string nagText);

        #region IExtendedFeatures

        bool CanUseGnuPG { get; }
        bool CanPreviewMail { get; }
        bool CanEncryptSign { get; }
        bool CanImportPublicKey { get; }
        bool CanImportKeyPair { get; }
        bool CanDetectKeyInAttachments { get; }
        bool CanAutoImportPublicKey { get; }
        bool IsReadAsPlainTextModeActive { get; }
        bool AddInIsDisabled { get; }
        bool LogAttachmentInfoAlways { get; }
        bool HaveModalInspectorStartet { get; }
        #endregion
    }
}
