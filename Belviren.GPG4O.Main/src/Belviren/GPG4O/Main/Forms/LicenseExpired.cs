/*
 * Shows a fixed-size notice that a trial, subscription or usage licence has expired or is about
 * to, with a link to the shop or licence management. The static Show reads the licence state,
 * chooses the expiry type and shows the dialog modally. In one case it hands off to a different
 * hint instead. The constructor picks a caption and hint for the type, fills placeholders and
 * formats the hint, then picks the link text and URL.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Belviren.Tools;
using Belviren.GPG4O.Main.Config;
using Belviren.GPG4O.Main.Licensing;

namespace Belviren.GPG4O.Main.Forms
{
    public class LicenseExpired : Form
    {
        /// <summary>
        /// Members are grouped by kind. Both subscription values share one caption, and both usage
        /// values share another.
        /// </summary>
        public enum E_ExpireType
        {
            SubscriptionExpiring,
            SubscriptionExpired,

            MailOutsideTrial,
            TrialExpired,
            MailOutsideLicensePeriod,

            UsageExpiring,
            UsageExpired
        }

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private PictureBox trialPictureBox;
        private LinkLabel shopLinkLabel;
        private Label copyrightLabel;
        private Label productLabel;
        private Label hintLabel;
        private Button okButton;
        private PictureBox seasonPictureBox;
        private Label seasonLabel;

        internal LicenseExpired(E_ExpireType expireType = E_ExpireType.SubscriptionExpired, bool isTrial = false)
        {
            InitializeComponent();

            switch (expireType)
            {
                case E_ExpireType.SubscriptionExpired:
                    Text = AppResources.aew();
                    hintLabel.Text = AppResources.atl();
                    break;

                case E_ExpireType.SubscriptionExpiring:
                    Text = AppResources.aew();
                    hintLabel.Text = AppResources.atm();
                    break;

                case E_ExpireType.MailOutsideTrial:
                    Text = AppResources.aey();
                    hintLabel.Text = AppResources.atn();
                    break;

                case E_ExpireType.TrialExpired:
                    Text = AppResources.aex();
                    hintLabel.Text = AppResources.atj();
                    break;

                case E_ExpireType.MailOutsideLicensePeriod:
                    Text = AppResources.aev();
                    hintLabel.Text = AppResources.atk();
                    break;

                case E_ExpireType.UsageExpiring:
                    Text = AppResources.aez();
                    hintLabel.Text = AppResources.atp();
                    break;

                case E_ExpireType.UsageExpired:
                    Text = AppResources.aez();
                    hintLabel.Text = AppResources.ato();
                    break;
            }

            // Caption and hint may contain two placeholder tokens, which are replaced by resource
            // strings. The first of these also fills productLabel.
            Text = Text.Replace(StringTable.jp(951929133), AppResources.ard());
            Text = Text.Replace(StringTable.jp(951942139), AppResources.are());
            hintLabel.Text = hintLabel.Text.Replace(StringTable.jp(951929133), AppResources.ard());
            hintLabel.Text = hintLabel.Text.Replace(StringTable.jp(951942139), AppResources.are());
            // The hint is then used as a composite format string with one argument from the
            // licence manager, so any other braces in it would make string.Format throw.
            hintLabel.Text = string.Format(hintLabel.Text, LicenseManager.bml());

            productLabel.Text = AppResources.ard();
            copyrightLabel.Text = Copyright.Info;

            string url = UrlConstants.UrlProductShop(Config.Config.Instance.Language);

            // Trial cases keep the product shop URL with the trial link text. Otherwise the
            // licence is queried.
            if (expireType == E_ExpireType.TrialExpired || (isTrial && expireType == E_ExpireType.MailOutsideTrial))
            {
                shopLinkLabel.Text = AppResources.asu();
            }
            else
            {
                LicenseManager license = LicenseManager.bls(null, false, true);

                // If usage does not expire, the link points to licence management; otherwise it
                // keeps the shop URL. The link text is chosen from the same check.
                if (!license.bng(LicenseManager.E_LicenseFeature.UsageExpires))
                {
                    url = UrlConstants.UrlLicenseManagement(Environment.Config.Language);
                }

                if (license.bng(LicenseManager.E_LicenseFeature.UsageExpires))
                {
                    shopLinkLabel.Text = AppResources.asv();
                }
                else
                {
                    shopLinkLabel.Text = AppResources.ast();
                }
            }

            shopLinkLabel.Links.Clear();
            // The link covers the whole text and carries the URL as LinkData, which the
            // LinkClicked handler opens with Process.Start.
            shopLinkLabel.Links.Add(0, shopLinkLabel.Text.Length, url);

            DateTime seasonStart = new DateTime(2012, 12, 20, 0, 0, 0, 0);
            DateTime seasonEnd = new DateTime(2013, 1, 6, 0, 0, 0, 0);

            // The seasonal label and picture show only when today lies inside the fixed window,
            // boundaries included.
            if (!(DateTime.Today >= seasonStart) || !(DateTime.Today <= seasonEnd))
            {
                seasonLabel.Visible = false;
                seasonPictureBox.Visible = false;
            }
        }
        /// <summary>
        /// The trial check runs first: if the trial expired and wasTrialUsed is false, another hint
        /// is shown and this dialog is not. Otherwise a trial expiry wins over an old-version
        /// licence, which wins over the default SubscriptionExpired. isTrial is always passed as
        /// false here.
        /// </summary>
        public static void Show(IWin32Window parent)
        {
            bool wasTrialUsed;
            bool isTrialExpired = LicenseManager.bnb(out wasTrialUsed, null, false);

            bool isOldVersionLicense = LicenseManager.bls(null, false, true).bnc();

            if (isTrialExpired && !wasTrialUsed)
            {
                LicenseInformationFacade.DoHintLicenseType(true);
                return;
            }

            E_ExpireType eExpireType = E_ExpireType.SubscriptionExpired;

            if (isTrialExpired)
            {
                eExpireType = E_ExpireType.TrialExpired;
            }
            else if (isOldVersionLicense)
            {
                eExpireType = E_ExpireType.UsageExpired;
            }

            LicenseExpired licenseExpired = new LicenseExpired(eExpireType, false);
            licenseExpired.ShowDialog(parent);
        }

        /// <summary>
        /// Sealed, so the Text assignments in the constructor cannot reach a subclass override.
        /// </summary>
        public override sealed string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }
        /// <summary>
        /// Opens one of two configured addresses, depending on whether the configured language
        /// equals one specific value.
        /// </summary>
        private void TrialPictureBox_Click(object sender, EventArgs e)
        {
            if ((string)Config.Config.Instance.Language == StringTable.jp(951938326))
            {
                System.Diagnostics.Process.Start(Config.Config.uriToGpg4oDe.ToString());
                return;
            }
            System.Diagnostics.Process.Start(Config.Config.uriToGpg4oEn.ToString());
        }
        /// <summary>
        /// Replaces the hint wholesale, so placeholder replacement and formatting from the
        /// constructor are not applied to this text.
        /// </summary>
        public void SetHintText(string hint)
        {
            hintLabel.Text = hint;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form-Designer generated code

        /// <summary>
        /// With ControlBox off and no CancelButton set, the OK button is the only way to close the
        /// dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(LicenseExpired));
            tableLayoutPanel = new TableLayoutPanel();
            trialPictureBox = new PictureBox();
            shopLinkLabel = new LinkLabel();
            copyrightLabel = new Label();
            productLabel = new Label();
            hintLabel = new Label();
            okButton = new Button();
            seasonPictureBox = new PictureBox();
            seasonLabel = new Label();
            tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(trialPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(seasonPictureBox)).BeginInit();
            SuspendLayout();
            componentResourceManager.ApplyResources(tableLayoutPanel, StringTable.jp(951942173));
            tableLayoutPanel.Controls.Add(trialPictureBox, 0, 5);
            tableLayoutPanel.Controls.Add(shopLinkLabel, 0, 3);
            tableLayoutPanel.Controls.Add(copyrightLabel, 0, 1);
            tableLayoutPanel.Controls.Add(productLabel, 0, 0);
            tableLayoutPanel.Controls.Add(hintLabel, 0, 2);
            tableLayoutPanel.Controls.Add(okButton, 2, 5);
            tableLayoutPanel.Controls.Add(seasonPictureBox, 2, 4);
            tableLayoutPanel.Controls.Add(seasonLabel, 0, 4);
            tableLayoutPanel.Name = StringTable.jp(951942173);
            tableLayoutPanel.SetColumnSpan(trialPictureBox, 2);
            trialPictureBox.Cursor = Cursors.Hand;
            componentResourceManager.ApplyResources(trialPictureBox, StringTable.jp(951934518));
            trialPictureBox.Image = AppResources.aee();
            trialPictureBox.Name = StringTable.jp(951934518);
            trialPictureBox.TabStop = false;
            trialPictureBox.Click += new EventHandler(TrialPictureBox_Click);
            componentResourceManager.ApplyResources(shopLinkLabel, StringTable.jp(951919800));
            tableLayoutPanel.SetColumnSpan(shopLinkLabel, 3);
            shopLinkLabel.Name = StringTable.jp(951919800);
            shopLinkLabel.TabStop = true;
            shopLinkLabel.UseMnemonic = false;
            shopLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler((object sender, LinkLabelLinkClickedEventArgs e) => {
                System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
                return;
            });
            componentResourceManager.ApplyResources(copyrightLabel, StringTable.jp(951919688));
            tableLayoutPanel.SetColumnSpan(copyrightLabel, 3);
            copyrightLabel.Name = StringTable.jp(951919688);
            copyrightLabel.UseMnemonic = false;
            componentResourceManager.ApplyResources(productLabel, StringTable.jp(951919719));
            tableLayoutPanel.SetColumnSpan(productLabel, 3);
            productLabel.Name = StringTable.jp(951919719);
            productLabel.UseMnemonic = false;
            componentResourceManager.ApplyResources(hintLabel, StringTable.jp(951919732));
            tableLayoutPanel.SetColumnSpan(hintLabel, 3);
            hintLabel.Name = StringTable.jp(951919732);
            hintLabel.UseMnemonic = false;
            componentResourceManager.ApplyResources(okButton, StringTable.jp(951942339));
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = StringTable.jp(951942339);
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(OkButton_Click);
            componentResourceManager.ApplyResources(seasonPictureBox, StringTable.jp(951919736));
            seasonPictureBox.Name = StringTable.jp(951919736);
            seasonPictureBox.TabStop = false;
            componentResourceManager.ApplyResources(seasonLabel, StringTable.jp(951919634));
            tableLayoutPanel.SetColumnSpan(seasonLabel, 2);
            seasonLabel.Name = StringTable.jp(951919634);
            componentResourceManager.ApplyResources(this, StringTable.jp(951942252));
            AutoScaleMode = AutoScaleMode.Font;
            ControlBox = false;
            Controls.Add(tableLayoutPanel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = StringTable.jp(951919660);
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(trialPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(seasonPictureBox)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
