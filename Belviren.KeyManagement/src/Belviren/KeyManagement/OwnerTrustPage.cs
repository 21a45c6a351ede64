/*
 * Details page that sets the owner trust of the shown keys: one choice per trust level, applied
 * to every key when the dialog saves. The choices are locked while the policy denies setting the
 * owner trust.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.Tools.Logging;

namespace Belviren.KeyManagement
{
    /// <summary>
    /// Builds a page with one radio button per trust level, each mapped to its ETrustLevel in
    /// m_Choices, and checking any of them marks the page edited. CommitChanges finds the checked
    /// button and calls GnuPG.TrustPublicKey with its level for every key in m_Keys, a list that
    /// ApplyKeys can replace after construction. While the policy denies setting owner trust, the
    /// panel is disabled and CommitChanges returns before writing anything, so the edited flag is
    /// not cleared.
    /// </summary>
    internal sealed class OwnerTrustPage : KeyDetailsPage
    {
        private readonly Dictionary<RadioButton, ETrustLevel> m_Choices = new Dictionary<RadioButton, ETrustLevel>();
        private List<PrimaryPublicKey> m_Keys;

        public OwnerTrustPage(List<PrimaryPublicKey> keys)
        {
            m_Keys = keys;
            Title = nameof(OwnerTrustPage);
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            AddChoice(layout, "rbUltimate", ETrustLevel.Ultimate, UiResources.ResourceImage4());
            AddChoice(layout, "rbFull", ETrustLevel.Full, UiResources.ResourceImage3());
            AddChoice(layout, "rbMarginal", ETrustLevel.Marginal, UiResources.ResourceImage7());
            AddChoice(layout, "rbNever", ETrustLevel.NoTrust, UiResources.ResourceImage6());
            AddChoice(layout, "rbUndefined", ETrustLevel.NoAnswer, UiResources.ResourceImage5());
            Controls.Add(layout);
            // Disabling the panel disables every choice inside it, so the user cannot change the
            // trust level while the policy applies.
            layout.Enabled = !FeaturePolicies.DenySetOwnerTrust;
            SetValid(true);
        }

        private void AddChoice(FlowLayoutPanel layout, string name, ETrustLevel level, Image image)
        {
            var choice = new RadioButton
            {
                Name = name,
                Text = name,
                Image = image,
                ImageAlign = ContentAlignment.MiddleLeft,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                AutoSize = true
            };
            // A click raises CheckedChanged on both the newly checked and the unchecked button, so
            // SetEdited(true) may run twice per click.
            choice.CheckedChanged += (s, e) => SetEdited(true);
            m_Choices.Add(choice, level);
            layout.Controls.Add(choice);
        }

        internal override void ApplyKeys(List<PrimaryPublicKey> keys)
        {
            // Only the key list is replaced; the checked choice stays as it was and is applied to
            // these keys at the next commit.
            m_Keys = keys;
        }

        /// <summary>
        /// Gives every key the chosen owner trust.
        /// </summary>
        internal override void CommitChanges()
        {
            if (FeaturePolicies.DenySetOwnerTrust)
            {
                return;
            }

            // Buttons in one panel allow at most one checked, so at most one level is applied;
            // with none checked nothing is written and only the edited flag is cleared.
            foreach (KeyValuePair<RadioButton, ETrustLevel> choice in m_Choices)
            {
                if (!choice.Key.Checked)
                {
                    continue;
                }

                using (new GupAutomaticLogger())
                {
                    foreach (PrimaryPublicKey key in m_Keys)
                    {
                        GnuPG.TrustPublicKey(key.Fingerprint, choice.Value);
                    }
                }
            }

            SetEdited(false);
        }
    }
}
