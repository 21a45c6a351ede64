/*
 * Fills an about dialog from version data, feature state, policy flags and the license manager,
 * then lets the user swap in a new key file or open the product page. The constructor sets the
 * static labels and then calls UpdateMe, which is the only place that fills the license group box.
 * Loading a key file calls UpdateMe again, so the license labels are always redrawn from the
 * license manager rather than patched. A Ctrl+Shift+R shortcut, hooked to the form and its direct
 * child controls, swaps this dialog for a resource check dialog.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Belviren.GPG4O.Main.Config;
using Belviren.GPG4O.Main.Logic;
using Belviren.Tools.Logging;



namespace Belviren.GPG4O.Main.Forms
{
    public partial class InfoForm: Form
    {
        public InfoForm()
        {
            InitializeComponent();

            m_lbVersionCopyright.Text = string.Format(m_lbVersionCopyright.Text, Belviren.Tools.Copyright.Info);
            // Both version labels are cleared first, so they stay empty when no version is
            // returned.
            m_lbProductVersion.Text = string.Empty;
            m_lbReleaseNumber.Text = string.Empty;
            
            // Init toolip
            m_tipImageGpg4o.SetToolTip(m_ubBelvirenImageClickable, Belviren.Tools.UrlConstants.UrlProductMainPage(Environment.Config.Language));

            // Do version
            Version v = Environment.Gpg4oVersion();
            if (v != null)
            {
                m_lbProductVersion.Text = "v" + v.ToString();

                string build = string.Empty;
                if (Environment.GetAssemblyBuildTagAttribute(ref build))
                {
                    // Tags of two or more characters are recased, so "BETA" becomes "Beta"; a
                    // one-character tag is kept unchanged.
                    if (!string.IsNullOrEmpty(build) && build.Length >= 2)
                    {
                        build = build.Substring(0, 1).ToUpper() + build.Substring(1).ToLower();
                    }
                }
                // The label gets whatever build holds, even when the call returned false; that is
                // the empty start value unless the call changed it.
                m_lbReleaseNumber.Text = build;
            }

            UpdateMe();

            bool addInIsDisabled = FeatureManager.Instance.AddInIsDisabled;

            // The label also shows when HasPrefixedInfoFormMethod returns false; in that case it
            // keeps its designer text, because the text is replaced only when the add-in is
            // disabled.
            m_lbAddInIsDisabled.Visible = (addInIsDisabled || !MainTools.HasPrefixedInfoFormMethod());
            if (addInIsDisabled)
            {
                m_lbAddInIsDisabled.Text = AppResources.AddInIsDisabled + System.Environment.NewLine + AppResources.AddInIsDisabled_PleaseRestartOutlook;
            }
            // A new license can be loaded only while the add-in is enabled and neither policy flag
            // is set.
            m_bNewLicense.Enabled = (!addInIsDisabled && !(bool)PolicyConfig.GetTertiaryPolicyFlagOne() && !(bool)PolicyConfig.GetTertiaryPolicyFlagTwo());
            // Eventhandler for shortcuts
            foreach (Control c in Controls)
            {
                // Only direct children of the form are hooked here, so the shortcut also fires
                // when one of them has focus.
                c.PreviewKeyDown += new PreviewKeyDownEventHandler(OnGridView_PreviewKeyDown);
            }
        }

        /// <summary>
        /// The arrow is hidden first, so it shows only when a branch below places it and sets it
        /// visible.
        /// </summary>
        private void UpdateMe()
        {
            m_fArrowLicenseInvalid.Visible = false;

            // LizenzCheck
            LicenseManager licenseStatus = LicenseManager.IdWithPath(null, false, true);
            bool gpgVersionError = LicenseManager.GpgVersion_TooOld();

            // An outdated GPG version still takes the detail branch, so the license data is shown
            // but drawn in red.
            if ((LicenseManager.IsBlocked() == false) && (licenseStatus.LicenseIsValid() || gpgVersionError))
            {
                // Text OpenPGP=Identität (Schlüsseldatei)
                m_lbLicenseExpiredOrInvalid.Text = licenseStatus.LicenseAsString();
                if(!string.IsNullOrEmpty(licenseStatus.NameEmail()))
                {
                    m_lbLicenseExpiredOrInvalid.Text += string.Format(AppResources.LicenseAsString_TraceInformationKeyFile, licenseStatus.NameEmail());
                }

                if (gpgVersionError || LicenseManager.Expired())
                {
                    // The minimum-version hint is added only when the red colour comes from the
                    // GPG version and not from expiry.
                    if (LicenseManager.Expired() == false)
                    {
                        m_lbLicenseExpiredOrInvalid.Text += AppResources.InfoFormSeperator + AppResources.LicenseAsString_MinVersion + ".";
                    }

                    m_lbLicenseExpiredOrInvalid.ForeColor = Color.Red;
                }
                else
                {
                    m_lbLicenseExpiredOrInvalid.ForeColor = SystemColors.ControlText;
                }

                // Text ID
                m_lbLicenseID.Text = licenseStatus.UniqueID();

                // Text invalid
                if (licenseStatus.ExpireDate().Date < DateTime.Now.Date)
                {
                    m_lbLicenseInvalidTo.Text = string.Format(AppResources.LicenseExpiredDateIsOld, licenseStatus.ExpireDate().ToShortDateString());

                    // The arrow is placed to the right of the label, using the label's width after
                    // its new text is set. For example, X 10, width 120 and a 32-pixel image give
                    // 10 + 120 + 8 = 138; Y does not change.
                    m_fArrowLicenseInvalid.Location = new Point(m_lbLicenseInvalidTo.Width + m_lbLicenseInvalidTo.Location.X + (m_fArrowLicenseInvalid.Image.Width / 4), m_fArrowLicenseInvalid.Location.Y);
                    m_fArrowLicenseInvalid.Visible = true;
                }
                else
                {
                    // An expiry of DateTime.MaxValue is shown as the lower-case infinity text
                    // instead of a date.
                    m_lbLicenseInvalidTo.Text = licenseStatus.ExpireDate() == DateTime.MaxValue ? AppResources.Infinity.ToLowerInvariant() : (AppResources.LicenseInvalidTo.ToLower() + AppResources.InfoFormSeperator + licenseStatus.ExpireDate().ToShortDateString());
                }
                
                // Text GPG
                m_lbGpgVersion.Text = AppResources.GpgVersion;

                if(licenseStatus.NameEmail() == AppResources.LicenseNotFoundNoInformation)
                {
                    m_lbGpgVersion.Text = AppResources.NoPrivateKeyOnGpgFound;
                }

                m_lbLicenseLocation.Text = LicenseManager.PathWithoutFilename();
                if (licenseStatus.LicensePaths().Count > 1)
                {
                    // Only the extra paths are counted: three license paths give "2" followed by
                    // the pending-keys text.
                    m_lbLicenseLocation.Text = m_lbLicenseLocation.Text + AppResources.InfoFormSeperator + (licenseStatus.LicensePaths().Count - 1).ToString() + AppResources.LicensePendingKeysMore;
                }

                // Number of pending keys
                if (licenseStatus.NumberOfAllKeys() > 0)
                {
                    m_lbLicensePendingKeysNumber.Text = licenseStatus.NumberOfAllKeys().ToString();
                }
                else
                {
                    // A key count of zero or less shows the text resource instead of a number.
                    m_lbLicensePendingKeysNumber.Text = AppResources.NoPendingKeysOnBox;
                }
            }
            else
            {
                // A missing GPG executable takes precedence over the license-path message.
                if (System.IO.File.Exists(Environment.Config.OpenPGP_PathToExecutable) == false)
                {
                    m_lbLicenseExpiredOrInvalid.Text = AppResources.NoGpgFileExist;
                }
                else
                {
                    m_lbLicenseExpiredOrInvalid.Text = (LicenseManager.PathExist()) ? AppResources.LicenseInvalid : AppResources.LicensePathNotFound;
                }

                if (LicenseManager.PathIsExpired(DateTime.Now))
                {
                    DateTime from;
                    DateTime to;
                    // The date comes from the license itself when it is expired; otherwise
                    // ExpireDate writes it into to, and from is not used.
                    if (licenseStatus.IsExpired())
                    {
                        to = licenseStatus.ExpireDate();
                    }
                    else
                    {
                        LicenseManager.ExpireDate(out from, out to, true);     // Reset to license-date
                    }

                    m_lbLicenseInvalidTo.Text = AppResources.LicenseInvalidTo.ToLower() + AppResources.InfoFormSeperator + to.ToShortDateString();
                }
                else
                {
                    m_lbLicenseInvalidTo.Text = AppResources.LicenseExpiredDateIsValid;
                }

                m_lbLicenseID.Text = "Key invalid or not valid";
                m_lbLicenseLocation.Text = "Key invalid or not valid";
                m_lbLicensePendingKeysNumber.Text = "Key invalid or not valid";

                // In this branch the arrow is always shown, next to the date or validity text.
                m_fArrowLicenseInvalid.Location = new Point(m_lbLicenseInvalidTo.Width + m_lbLicenseInvalidTo.Location.X + (m_fArrowLicenseInvalid.Image.Width / 4), m_fArrowLicenseInvalid.Location.Y);
                m_fArrowLicenseInvalid.Visible = true;
            }
        }

        void OnBtnOk_Click(object sender, EventArgs e)
        {
            // OK returns Yes, while the close button returns OK through its designer DialogResult,
            // so callers can tell the two apart.
            DialogResult = DialogResult.Yes;
            Close();
        }

        void OnGridView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // The shortcut needs Ctrl and Shift together with R; the resource check dialog is
            // shown modally, and this form closes once that dialog returns.
            if (e.Control && e.Shift)
            {
                if (e.KeyCode == Keys.R)
                {
                    using (CheckStringResource cr = new CheckStringResource())
                    {
                        cr.ShowDialog(this);
                    }
                    Close();
                }
            }
        }

        void OnUbPictureBoxMe_Click(object sender, EventArgs e)
        {
            // The same localized URL is used for the logo tooltip set in the constructor.
            Process.Start(Belviren.Tools.UrlConstants.UrlProductMainPage(Environment.Config.Language));
        }

        private void OnBNewLicense_Click(object sender, EventArgs e)
        {
            // The policy check from the constructor is repeated, so this handler does nothing
            // whenever either flag is set.
            if ((bool)PolicyConfig.GetTertiaryPolicyFlagOne() || (bool)PolicyConfig.GetTertiaryPolicyFlagTwo())
            {
                return;
            }

            // The file dialog and the key change run inside the GupAutomaticLogger using block,
            // which is disposed on exit, even when an exception is thrown.
            using (new GupAutomaticLogger())
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = AppResources.KeyFile;

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Keyfile
                    if (LicenseManager.ChangeActiveToKeyfile(ofd.FileName, false) == true)
                    {
                        // The labels are refreshed only when the key change reports success; after
                        // a cancel or a failure they stay unchanged.
                        UpdateMe();
                    }
                }
            }
        }

        private void OnFArrowLicenseInvalid_Click(object sender, EventArgs e)
        {
            // The form is passed as owner to the license-expired helper.
            Tools.ShowLicenseExpiredIfNeeded(this);
        }
    }
}
