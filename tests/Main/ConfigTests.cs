/*
 * Checks that per-account send options and the language setting survive a round trip through
 * Config, each test under a fresh configuration name. ResetConfig with a GUID-based name gives
 * Config.Instance its own registry path, and each finally block deletes that tree and calls
 * ResetConfig(null), so no test sees another's values. The account test also installs an
 * OlApplication holding one account as OlTools.Application and clears it again afterwards.
 */
using System;
using Belviren.GPG4O.Main.Config;
using Belviren.OLCryptoEngine;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel;
using Microsoft.Win32;
using OutlookStandIn;
using Tests.Gpg;
using Xunit;

namespace Tests.Main
{
    [Collection("GnuPG configuration")]
    public class ConfigTests
    {
        [Fact]
        public void AccountSendOptionsAreSavedAndReadBack()
        {
            OlApplication application = new OlApplication();
            application.Session.AddAccount("Alice", "alice@example.org");
            OlTools.Application = application;
            using (TempGpgHome home = new TempGpgHome())
            {
                // the GnuPG library keeps the test's configuration (it is initialised once)
                TestGpgConfig.Use(home);
                Config.ResetConfig("Test" + Guid.NewGuid().ToString("N"));
                Config config = Config.Instance;
                try
                {
                    // as the first-run wizard stores the chosen account
                    AccountSettingsMapper account = config.GetAccountSettings("alice@example.org");
                    account.IsGnuPGActive = true;
                    account.EncryptByDefault = true;
                    account.SignByDefault = false;
                    // Raised only after all three flags are set and before the send options are
                    // read, so the read below sees the complete change.
                    config.NotifyOnAccountSettingsChanged(true);

                    // The address differs in case from the one the settings were stored under, so
                    // the lookup must match regardless of case.
                    SendOptions options = config.GetAccountSendOptions("Alice@Example.org");

                    Assert.Equal(SendOptions.Encrypt.Yes, options.EncryptOpt.Val);
                    Assert.Equal(SendOptions.Sign.No, options.SignOpt.Val);
                    // GnuPG is ready, but without a licence the active account may not encrypt
                    Assert.Equal(SendOptions.AccountState.DisabledByLicense, options.AccountStateOpt.Val);
                }
                finally
                {
                    // With throwOnMissingSubKey set to false, the delete does not throw when
                    // nothing was written, so the reset below still runs.
                    Registry.CurrentUser.DeleteSubKeyTree(config.RegPathToCurrentConfig, false);
                    Config.ResetConfig(null);
                    OlTools.Application = null;
                }
            }
        }

        [Fact]
        public void LanguageTakesSupportedEntriesOnly()
        {
            Config.ResetConfig("Test" + Guid.NewGuid().ToString("N"));
            Config config = Config.Instance;
            try
            {
                // as the wizard's Finish stores the chosen language
                config.Language.Value = "de-de";
                // The stored value comes back with its region upper-cased ("de-de" gives "de-DE"),
                // while an unsupported culture is refused with NotSupportedException instead of
                // being stored.
                Assert.Equal("de-DE", config.Language.Value);
                Assert.Throws<NotSupportedException>(() => config.Language.Value = "fr-FR");
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(config.RegPathToCurrentConfig, false);
                Config.ResetConfig(null);
            }
        }
    }
}
