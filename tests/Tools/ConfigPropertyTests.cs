/*
 * Round-trips typed config properties through HKCU under a GUID-named root holding Configuration
 * and Policies subkeys. xUnit makes a new instance per test, so each test gets its own root, and
 * Dispose deletes that root with all its values.
 */
using System;
using System.Collections.Generic;
using Belviren.KeyManagement;
using Belviren.Tools;
using Microsoft.Win32;
using Xunit;

namespace Tests.Tools
{
    public class ConfigPropertyTests : IDisposable
    {
        /// <summary>
        /// A GUID per instance keeps tests apart from each other and from earlier runs.
        /// </summary>
        private readonly string _root = @"Software\SecurityTests\" + Guid.NewGuid().ToString("N");

        private string ConfPath => _root + @"\Configuration";
        private string PolicyPath => _root + @"\Policies";

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_root, false);
        }

        [Fact]
        public void SavedSettingIsReadBackByNewInstance()
        {
            // Values are written through one instance and read through new ones, so whatever is
            // read back must come from the registry.
            new BoolConfigProperty(ConfPath, PolicyPath, "Flag", false).Value = true;
            new StringConfigProperty(ConfPath, PolicyPath, "Language").Value = "de";

            var flag = new BoolConfigProperty(ConfPath, PolicyPath, "Flag", false);
            // The default "en" does not apply because "de" was stored.
            var language = new StringConfigProperty(ConfPath, PolicyPath, "Language", "en");
            Assert.True(flag.HasValue());
            Assert.True(flag.Value);
            Assert.Equal("de", (string)language);
            // A name never written reports no value even though a default of false was given.
            Assert.False(new BoolConfigProperty(ConfPath, PolicyPath, "Other", false).HasValue());
        }

        [Fact]
        public void PolicyValueWinsAndMakesSettingReadOnly()
        {
            new IntConfigProperty(ConfPath, PolicyPath, "Timeout", 15000).Value = 100;
            using (RegistryKey policy = Registry.CurrentUser.CreateSubKey(PolicyPath))
            {
                // A DWORD value under Policies overrides the stored 100 and makes the property
                // read-only.
                policy.SetValue("Timeout", 200, RegistryValueKind.DWord);
            }

            var timeout = new IntConfigProperty(ConfPath, PolicyPath, "Timeout", 15000);
            Assert.True(timeout.IsReadOnly);
            Assert.Equal(200, timeout.Value);
        }

        [Fact]
        public void KeyManagerColumnStateIsReadBack()
        {
            // as the key manager stores its grid columns and column menu items on close
            new ColumnSettingsConfigProperty(ConfPath, PolicyPath, "Columns").Value = new List<ColumnSetting>
            {
                new ColumnSetting("Key", 2, 120, true),
                new ColumnSetting("ShowExpired", true)
            };

            // Both entries come back: the one with position and width keeps its width of 120, and
            // the menu item keeps its checked state.
            List<ColumnSetting> columns = new ColumnSettingsConfigProperty(ConfPath, PolicyPath, "Columns").Value;
            Assert.Equal(2, columns.Count);
            Assert.Equal(120, columns[0].GetWidth());
            Assert.True(columns[1].GetIsChecked());
        }
    }
}
