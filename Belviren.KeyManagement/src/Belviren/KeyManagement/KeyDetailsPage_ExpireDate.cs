/*
 * Lets the user change one primary key's expiry date. The constructor stores the key, keeps the
 * label's designer text and runs Apply, which resets the controls to the key's current state,
 * proposes a new date and locks the controls when the key is revoked or policy forbids extension.
 * Radio changes go through Changed, which enables the picker and sets the edited flag.
 * CommitChanges writes the chosen date through GnuPG, reloads the key by fingerprint, notifies key
 * management listeners and runs Apply again so the page shows the stored result.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.Tools.Extensions;

namespace Belviren.KeyManagement
{
    public partial class KeyDetailsPage_ExpireDate : KeyDetailsPage
    {
        #region Private Fields

        /// <summary>
        /// Replaced by the reloaded key after a successful commit.
        /// </summary>
        private PrimaryPublicKey mKey;
        /// <summary>
        /// Apply restores this text before appending the date, so repeated Apply calls don't stack
        /// dates onto the label.
        /// </summary>
        private string lblKeyExpirationDateText;

        #endregion

        #region Constructor

        public KeyDetailsPage_ExpireDate(PrimaryPublicKey key) : base()
        {
            InitializeComponent();
            mKey = key;
            lblKeyExpirationDateText = lblKeyExpirationDate.Text;
            Apply();
        }

        #endregion

        #region Private Methods

        private bool EdittingAllowed()
        {
            return mKey.Trust != KeyTrustLevel.Revoked
                && !(bool)FeaturePolicies.DenyExtendKeyPair;
        }

        private void Apply()
        {
            if (mKey == null)
            {
                return;
            }

            Title = UiResources.ResourceText12();
            lblKeyExpirationDate.Text = lblKeyExpirationDateText;

            // This raises Changed, which disables the picker and clears the edited flag, so the
            // page starts on keeping the current date.
            rdbKeyNotExpires.Checked = true;
            SetValid(true);

            string message = string.Empty;
            // The policy hint takes precedence over the revoked hint; an empty message clears the
            // tooltip.
            if ((bool)FeaturePolicies.DenyExtendKeyPair)
            {
                message = UiResources.ResourceText109();
            }
            else if (mKey.Trust == KeyTrustLevel.Revoked)
            {
                message = UiResources.ResourceText115();
            }
            tooltip.SetToolTip(pnlExpiration, message);

            // If the key has a finite expiry still in the future, the proposal is one year past
            // it; otherwise it is one year from now. For example, a key due in 3 months gets a
            // proposal 15 months out.
            var expAfterOneYear = DateTime.Now.AddYears(1);
            if (mKey.ExpireDate != DateTime.MaxValue &&
                mKey.ExpiresIn > TimeSpan.Zero)
            {
                expAfterOneYear = mKey.ExpireDate.AddYears(1);
            }

            if (mKey.ExpireDate == DateTime.MaxValue)
            {
                lblKeyExpirationDate.Text += UiResources.ResourceText129();
            }
            else
            {
                lblKeyExpirationDate.Text += mKey.ExpireDate.ToShortDateString();
            }


            // Setting MinDate to tomorrow rules out today and past dates. It is set before Value
            // because the picker throws for values outside MinDate..MaxDate.
            dtpKeyExpirationDatePicker.MinDate = DateTime.Now.Date.AddDays(1);
            dtpKeyExpirationDatePicker.Value = expAfterOneYear.Clamp(dtpKeyExpirationDatePicker.MinDate,
                                                                     dtpKeyExpirationDatePicker.MaxDate);

            // Apply's own radio change marked the page through Changed, so the edited flag is
            // cleared afterwards.
            SetEdited(false);
            // Locking runs last so it overrides the picker state Changed set; rdbKeyNotExpires
            // stays enabled and checked.
            if (!EdittingAllowed())
            {
                ConfigureCtrlsForNoEdittingMode();
            }
        }

        #endregion

        #region Event Handlers

        internal override void CommitChanges()
        {
            try
            {
                DateTime newExpDate = dtpKeyExpirationDatePicker.Value;

                // This option means no expiry, which is stored as DateTime.MaxValue.
                if (rdbSetExpirationDate.Checked)
                {
                    newExpDate = DateTime.MaxValue;
                }

                // Nothing is written when rdbKeyNotExpires is checked or the date is unchanged.
                if (mKey.ExpireDate != newExpDate && !rdbKeyNotExpires.Checked)
                {
                    using (var cursor = new GupLengthyActionCursor())
                    {
                        GnuPG.SetExpireDate(mKey, newExpDate);
                        // The key is reloaded by fingerprint so that mKey and the listeners get
                        // the expiry as GnuPG stored it.
                        var updatedKey = GnuPGKeyList.Instance().PublicKeys(mKey.Fingerprint, GnuPGKeyCacheObject.EKeyUsage.All, false).First();
                        if (updatedKey != null)
                        {
                            mKey = (PrimaryPublicKey)updatedKey;
                            KeyMngmt.Instance.RaiseAfterKeyChange(KeyMngmt.EKeyAction.ChangeExpiryDate, updatedKey);
                        }
                    }
                }

                // Apply resets the radios and the label from the key.
                Apply();
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex, rethrowException: false, tryZip: false);
                MessageBox.Show(this, UiResources.ResourceText54(), UiResources.WarningCaption(),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Runs once the try/catch completes, whether or not the commit wrote anything.
            GnuPG.ResetPassPhraseCallBack.Invoke();
        }

        private void ConfigureCtrlsForNoEdittingMode()
        {
            rdbSetExpirationDate.Enabled = false;
            rdbKeyOneYearValidity.Enabled = false;
            dtpKeyExpirationDatePicker.Enabled = false;
            SetEdited(false);
        }

        private void Changed(object sender, EventArgs e)
        {
            // Only rdbKeyOneYearValidity uses the picker's value when committing.
            dtpKeyExpirationDatePicker.Enabled = rdbKeyOneYearValidity.Checked;
            // Any choice other than keeping the current date counts as an edit.
            SetEdited(!rdbKeyNotExpires.Checked);
        }

        #endregion
    }

}
