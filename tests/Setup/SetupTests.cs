/*
 * Checks the setup bootstrapper: its install and uninstall page sequences, the packed product code
 * conversion and the packages listed on the features page. A static constructor writes
 * Configuration.xml and BootstrapperApplicationData.xml beside WixBootstrapper's assembly before
 * any test runs. Launched builds a WixBootstrapper whose Command carries the chosen LaunchAction,
 * and the view models built from it read both files.
 */
using System;
using System.IO;
using System.Linq;
using HelperClasses;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Wix.Win8SetupBootstrapper;
using Wix.Win8SetupBootstrapper.Classes;
using Wix.Win8SetupBootstrapper.Enums;
using Wix.Win8SetupBootstrapper.ViewModels;
using Xunit;

namespace Tests.Setup
{
    public class SetupTests
    {
        /// <summary>
        /// Runs once, before the first test of this class, so both files exist for every test; each
        /// run overwrites them.
        /// </summary>
        static SetupTests()
        {
            // Burn puts both files beside the bootstrapper application's assembly
            var folder = Path.GetDirectoryName(typeof(WixBootstrapper).Assembly.Location);
            File.WriteAllText(Path.Combine(folder, "Configuration.xml"),
                @"<BootstrapperConfig xmlns=""http://config.example/BootstrapperConfiguration.xsd"">
  <Sequences>
    <InstallUiSequence><WelcomePage/><LicensePage/><FeaturesPage/><ProgressPage/><FinishPage/><FinishErrorPage/></InstallUiSequence>
    <UninstallUiSequence><UninstallPage/><ProgressPage/><UninstallFinishPage/><UninstallFinishErrorPage/></UninstallUiSequence>
  </Sequences>
</BootstrapperConfig>");
            File.WriteAllText(Path.Combine(folder, "BootstrapperApplicationData.xml"),
                @"<BootstrapperApplicationData xmlns=""http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData"">
  <WixBundleProperties DisplayName=""Setup"" />
  <WixPackageProperties Package=""NetFx48"" Vital=""yes"" DisplayName="".NET"" />
  <WixPackageProperties Package=""AddIn"" Vital=""yes"" DisplayName=""Add-in"" />
  <WixPackageFeatureInfo Package=""AddIn"" Feature=""Main"" />
</BootstrapperApplicationData>");
        }

        // the bootstrapper as Burn hands it over, launched for the action
        private static WixBootstrapper Launched(LaunchAction action)
        {
            // The bootstrapper is created directly rather than started by Burn, so its Command has
            // to be filled in by reflection below.
            var bootstrapper = new WixBootstrapper();
            // Held as object so that, if Command is a value type, the reflected SetValue changes
            // the same boxed instance that is then assigned.
            object command = new Command();
            typeof(Command).GetField("action", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(command, action);
            // Command is set on the BootstrapperApplication base, where the view models are
            // expected to read the launch action.
            typeof(BootstrapperApplication).GetProperty("Command").SetValue(bootstrapper, command);
            return bootstrapper;
        }

        [Fact]
        public void ConfigurationGivesInstallAndUninstallPageSequences()
        {
            var install = new PageUiController(new RootViewModel(Launched(LaunchAction.Install)));
            var uninstall = new PageUiController(new RootViewModel(Launched(LaunchAction.Uninstall)));

            // The expected orders repeat the InstallUiSequence and UninstallUiSequence elements
            // written in the static constructor, page for page.
            Assert.Equal(new[] { Pages.WelcomePage, Pages.LicensePage, Pages.FeaturesPage, Pages.ProgressPage, Pages.FinishPage, Pages.FinishErrorPage },
                install.PageSequence.ToArray());
            Assert.Equal(new[] { Pages.UninstallPage, Pages.ProgressPage, Pages.UninstallFinishPage, Pages.UninstallFinishErrorPage },
                uninstall.PageSequence.ToArray());
        }

        [Fact]
        public void ProductCodeTurnsIntoPackedGuidAndBack()
        {
            // Each of the first three groups is reversed character by character (12345678 to
            // 87654321, 9ABC to CBA9, DEF0 to 0FED); the remaining twelve bytes keep their order
            // with the two digits of each byte swapped (1234 to 2143, 56789ABCDEF0 to
            // 6587A9CBED0F).
            var packed = Utility.ConvertProductGuidToCode("{12345678-9ABC-DEF0-1234-56789ABCDEF0}");

            Assert.Equal("87654321CBA90FED21436587A9CBED0F", packed);
            Assert.Equal("{12345678-9ABC-DEF0-1234-56789ABCDEF0}", Utility.ConvertProductCodeToGuid(packed));
        }

        [Fact]
        public void FeaturesPageListsTheBundlesPackages()
        {
            var featuresPage = new FeaturesPageViewModel(new RootViewModel(Launched(LaunchAction.Install)));

            // The packages come out in the order of the WixPackageProperties elements, NetFx48
            // before AddIn.
            Assert.Equal(new[] { "NetFx48", "AddIn" }, featuresPage.PackagesList.Select(package => package.PackageId).ToArray());
        }
    }
}
