/*
 * Details page with the actions for one key pair: change its passphrase, create a revocation
 * certificate, export the key. Each action is locked while its policy denies it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.Tools.Logging;

namespace Belviren.KeyManagement
{
    internal sealed class KeyActionsPage : KeyDetailsPage
    {
        /// <summary>
        /// The key the actions run on; ApplyKeys may replace it after construction.
        /// </summary>
        private PrimaryPublicKey m_Key;

        public KeyActionsPage(PrimaryPublicKey key)
        {
            m_Key = key;
            Title = nameof(KeyActionsPage);
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            // A button is created disabled when its flag is false. The two feature policies decide
            // passphrase change and revocation, and KeyMgmtLogic decides export.
            AddAction(layout, "btnChangePassphrase", !FeaturePolicies.DenyChangePassphrase, ChangePassphrase_Click);
            AddAction(layout, "btnCreateRevocation", !FeaturePolicies.DenyCreateRevocation, CreateRevocation_Click);
            AddAction(layout, "btnExport", KeyMgmtLogic.IsExportAllowed(), Export_Click);
            Controls.Add(layout);
            SetValid(true);
        }

        /// <summary>
        /// Each button sizes itself to its text, which is its name, and joins the top-down flow in
        /// call order.
        /// </summary>
        private static void AddAction(FlowLayoutPanel layout, string name, bool enabled, EventHandler handler)
        {
            var button = new Button { Name = name, Text = name, AutoSize = true, Enabled = enabled };
            button.Click += handler;
            layout.Controls.Add(button);
        }

        internal override void ApplyKeys(List<PrimaryPublicKey> keys)
        {
            // Only a selection of exactly one key replaces m_Key; a null list, an empty list or
            // several keys leave the current key in place.
            if (keys != null && keys.Count == 1)
            {
                m_Key = keys[0];
            }
        }

        private void ChangePassphrase_Click(object sender, EventArgs e)
        {
            using (new GupAutomaticLogger())
            {
                // As in the key manager: the passphrases are asked by the pinentry.
                GnuPG.CheckPinEntryThrowsIfNotAvailable();
                GnuPG.ChangePassphrase(m_Key.BestKeyId, string.Empty, string.Empty);
                // Reached only if ChangePassphrase returned without throwing, so a failed change
                // skips the reset callback.
                GnuPG.ResetPassPhraseCallBack.Invoke();
            }
        }

        private void CreateRevocation_Click(object sender, EventArgs e)
        {
            var revocationForm = new RevocationCertificateForm(m_Key);
            // The confirmation message appears only when the revocation dialog closes with OK; any
            // other result shows nothing.
            if (revocationForm.ShowDialog(FindForm()) == DialogResult.OK)
            {
                MessageBox.Show(this, UiResources.ResourceText105(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void Export_Click(object sender, EventArgs e)
        {
            // Exports only this page's current key, wrapped as a one-element list of ExtendedKey.
            KeyMgmtLogic.ShowExportKeysDialog(FindForm(), new List<ExtendedKey> { new ExtendedKey(m_Key) }, true, (Control)sender);
        }
    }
}
