/*
 * Checks that without a licence the add-in stays a demo version. FeatureManager refuses
 * encryption, signing and the licensed features and asks for no nag text. Importing a licence file
 * is refused and leaves all of that unchanged.
 */
using System;
using System.IO;
using Belviren.GPG4O.Main.Licensing;
using Belviren.GPG4O.Main.Logic;
using Xunit;

namespace Tests.Main
{
    public class LicenceTests
    {
        [Fact]
        public void WithoutLicenceEncryptionAndLicensedFeaturesRefuse()
        {
            FeatureManager features = FeatureManager.Instance;

            Assert.False(features.CanEncryptSign);
            Assert.False(features.IsValidLicenseForDate(DateTime.Now.AddYears(-1)));
            Assert.False(features.CanAutoImportPublicKey);
            // When no nag text is due, the out value is an empty string, not null.
            Assert.False(features.MustUseNagText(out string nagText));
            Assert.Equal(string.Empty, nagText);
            Assert.True(LicenseManager.IsDemoVersion());
            Assert.False(LicenseManager.LogedInUserLicense(null, false, true).AreFeaturesActive(LicenseManager.E_LicenseFeature.SendingrulesAllowed));
            Assert.False(LicenseManager.IsFeatureEnabled(LicenseManager.E_LicenseFeature.AutoHomedirBackupAllowed));
        }

        [Fact]
        public void ImportingALicenceFileRefuses()
        {
            string file = Path.GetTempFileName();
            try
            {
                // The file has the shape of a clear-signed message with full-licence fields, yet
                // the import must fail and the feature state afterwards must match the first test.
                File.WriteAllText(file, "-----BEGIN PGP SIGNED MESSAGE-----\nHash: SHA256\n\nLicense: Full\nExpires: 2099-12-31\n-----BEGIN PGP SIGNATURE-----\n\niQEzBAEBCAAdFiEE\n-----END PGP SIGNATURE-----\n");

                // silent: the refusal's message box would wait for a click
                Assert.False(LicenseInformationFacade.ImportLicenseFile(file, true));
                Assert.False(FeatureManager.Instance.CanEncryptSign);
                Assert.True(LicenseManager.IsDemoVersion());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
