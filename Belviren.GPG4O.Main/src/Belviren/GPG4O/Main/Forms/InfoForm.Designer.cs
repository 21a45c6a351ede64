namespace Belviren.GPG4O.Main.Forms
{
    partial class InfoForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoForm));
            this.m_lbProductVersion = new System.Windows.Forms.Label();
            this.m_lbVersionCopyright = new System.Windows.Forms.Label();
            this.m_bOk = new System.Windows.Forms.Button();
            this.m_ubBelvirenImageClickable = new System.Windows.Forms.PictureBox();
            this.m_bClose = new System.Windows.Forms.Button();
            this.m_lbLicenseID = new System.Windows.Forms.Label();
            this.m_lbCaption1 = new System.Windows.Forms.Label();
            this.m_lbCaption2 = new System.Windows.Forms.Label();
            this.m_lbLicenseLocation = new System.Windows.Forms.Label();
            this.m_lbLicensePendingKeysNumber = new System.Windows.Forms.Label();
            this.m_lbCaption3 = new System.Windows.Forms.Label();
            this.m_lbLicenseInvalidTo = new System.Windows.Forms.Label();
            this.m_lbGpgVersion = new System.Windows.Forms.Label();
            this.m_lbCaption4 = new System.Windows.Forms.Label();
            this.m_lbLicenseExpiredOrInvalid = new System.Windows.Forms.Label();
            this.m_tipImageGpg4o = new System.Windows.Forms.ToolTip(this.components);
            this.m_gbLicense = new System.Windows.Forms.GroupBox();
            this.m_fArrowLicenseInvalid = new System.Windows.Forms.PictureBox();
            this.m_bNewLicense = new System.Windows.Forms.Button();
            this.m_lbReleaseNumber = new System.Windows.Forms.Label();
            this.m_tlpHeader = new System.Windows.Forms.TableLayoutPanel();
            this.m_pbBanner = new System.Windows.Forms.PictureBox();
            this.m_tlpVersion = new System.Windows.Forms.TableLayoutPanel();
            this.m_lbAddInIsDisabled = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_ubBelvirenImageClickable)).BeginInit();
            this.m_gbLicense.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_fArrowLicenseInvalid)).BeginInit();
            this.m_tlpHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pbBanner)).BeginInit();
            this.m_tlpVersion.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_lbProductVersion
            // 
            resources.ApplyResources(this.m_lbProductVersion, "m_lbProductVersion");
            this.m_lbProductVersion.Name = "m_lbProductVersion";
            // 
            // m_lbVersionCopyright
            // 
            resources.ApplyResources(this.m_lbVersionCopyright, "m_lbVersionCopyright");
            this.m_lbVersionCopyright.Name = "m_lbVersionCopyright";
            this.m_lbVersionCopyright.UseMnemonic = false;
            // 
            // m_bOk
            // 
            resources.ApplyResources(this.m_bOk, "m_bOk");
            this.m_bOk.Name = "m_bOk";
            this.m_bOk.UseVisualStyleBackColor = true;
            this.m_bOk.Click += new System.EventHandler(this.OnBtnOk_Click);
            // 
            // m_ubBelvirenImageClickable
            // 
            resources.ApplyResources(this.m_ubBelvirenImageClickable, "m_ubBelvirenImageClickable");
            this.m_ubBelvirenImageClickable.Cursor = System.Windows.Forms.Cursors.Hand;
            this.m_ubBelvirenImageClickable.Image = AppResources.ProductLogo;
            this.m_ubBelvirenImageClickable.Name = "m_ubBelvirenImageClickable";
            this.m_ubBelvirenImageClickable.TabStop = false;
            this.m_ubBelvirenImageClickable.Click += new System.EventHandler(this.OnUbPictureBoxMe_Click);
            // 
            // m_bClose
            // 
            resources.ApplyResources(this.m_bClose, "m_bClose");
            this.m_bClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_bClose.Name = "m_bClose";
            this.m_bClose.UseVisualStyleBackColor = true;
            // 
            // m_lbLicenseID
            // 
            resources.ApplyResources(this.m_lbLicenseID, "m_lbLicenseID");
            this.m_lbLicenseID.Name = "m_lbLicenseID";
            this.m_lbLicenseID.UseMnemonic = false;
            // 
            // m_lbCaption1
            // 
            resources.ApplyResources(this.m_lbCaption1, "m_lbCaption1");
            this.m_lbCaption1.Name = "m_lbCaption1";
            // 
            // m_lbCaption2
            // 
            resources.ApplyResources(this.m_lbCaption2, "m_lbCaption2");
            this.m_lbCaption2.Name = "m_lbCaption2";
            // 
            // m_lbLicenseLocation
            // 
            resources.ApplyResources(this.m_lbLicenseLocation, "m_lbLicenseLocation");
            this.m_lbLicenseLocation.Name = "m_lbLicenseLocation";
            this.m_lbLicenseLocation.UseMnemonic = false;
            // 
            // m_lbLicensePendingKeysNumber
            // 
            resources.ApplyResources(this.m_lbLicensePendingKeysNumber, "m_lbLicensePendingKeysNumber");
            this.m_lbLicensePendingKeysNumber.Name = "m_lbLicensePendingKeysNumber";
            // 
            // m_lbCaption3
            // 
            resources.ApplyResources(this.m_lbCaption3, "m_lbCaption3");
            this.m_lbCaption3.Name = "m_lbCaption3";
            // 
            // m_lbLicenseInvalidTo
            // 
            resources.ApplyResources(this.m_lbLicenseInvalidTo, "m_lbLicenseInvalidTo");
            this.m_lbLicenseInvalidTo.Name = "m_lbLicenseInvalidTo";
            this.m_lbLicenseInvalidTo.UseMnemonic = false;
            // 
            // m_lbGpgVersion
            // 
            resources.ApplyResources(this.m_lbGpgVersion, "m_lbGpgVersion");
            this.m_lbGpgVersion.Name = "m_lbGpgVersion";
            // 
            // m_lbCaption4
            // 
            resources.ApplyResources(this.m_lbCaption4, "m_lbCaption4");
            this.m_lbCaption4.Name = "m_lbCaption4";
            // 
            // m_lbLicenseExpiredOrInvalid
            // 
            resources.ApplyResources(this.m_lbLicenseExpiredOrInvalid, "m_lbLicenseExpiredOrInvalid");
            this.m_lbLicenseExpiredOrInvalid.Name = "m_lbLicenseExpiredOrInvalid";
            this.m_lbLicenseExpiredOrInvalid.UseMnemonic = false;
            // 
            // m_gbLicense
            // 
            this.m_gbLicense.Controls.Add(this.m_fArrowLicenseInvalid);
            this.m_gbLicense.Controls.Add(this.m_lbLicenseExpiredOrInvalid);
            this.m_gbLicense.Controls.Add(this.m_bNewLicense);
            this.m_gbLicense.Controls.Add(this.m_lbLicensePendingKeysNumber);
            this.m_gbLicense.Controls.Add(this.m_lbLicenseInvalidTo);
            this.m_gbLicense.Controls.Add(this.m_lbLicenseID);
            this.m_gbLicense.Controls.Add(this.m_lbLicenseLocation);
            this.m_gbLicense.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.m_gbLicense, "m_gbLicense");
            this.m_gbLicense.Name = "m_gbLicense";
            this.m_gbLicense.TabStop = false;
            // 
            // m_fArrowLicenseInvalid
            // 
            this.m_fArrowLicenseInvalid.Image = AppResources.ArrowLicenseInvalid;
            resources.ApplyResources(this.m_fArrowLicenseInvalid, "m_fArrowLicenseInvalid");
            this.m_fArrowLicenseInvalid.Name = "m_fArrowLicenseInvalid";
            this.m_fArrowLicenseInvalid.TabStop = false;
            this.m_fArrowLicenseInvalid.Click += new System.EventHandler(this.OnFArrowLicenseInvalid_Click);
            // 
            // m_bNewLicense
            // 
            resources.ApplyResources(this.m_bNewLicense, "m_bNewLicense");
            this.m_bNewLicense.Name = "m_bNewLicense";
            this.m_bNewLicense.UseVisualStyleBackColor = true;
            this.m_bNewLicense.Click += new System.EventHandler(this.OnBNewLicense_Click);
            // 
            // m_lbReleaseNumber
            // 
            resources.ApplyResources(this.m_lbReleaseNumber, "m_lbReleaseNumber");
            this.m_lbReleaseNumber.Name = "m_lbReleaseNumber";
            // 
            // m_tlpHeader
            // 
            resources.ApplyResources(this.m_tlpHeader, "m_tlpHeader");
            this.m_tlpHeader.Controls.Add(this.m_pbBanner, 0, 0);
            this.m_tlpHeader.Controls.Add(this.m_ubBelvirenImageClickable, 0, 1);
            this.m_tlpHeader.Controls.Add(this.m_tlpVersion, 1, 1);
            this.m_tlpHeader.Name = "m_tlpHeader";
            this.m_tlpHeader.SetColumnSpan(this.m_pbBanner, 2);
            // 
            // m_pbBanner
            // 
            this.m_pbBanner.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.m_pbBanner, "m_pbBanner");
            this.m_pbBanner.Image = AppResources.InfoBanner;
            this.m_pbBanner.Name = "m_pbBanner";
            this.m_pbBanner.TabStop = false;
            this.m_pbBanner.Click += new System.EventHandler((object sender, System.EventArgs e) =>
            {
                if ((string)Environment.Config.Language == "LANGUAGE_CODE")
                {
                    System.Diagnostics.Process.Start(global::Belviren.GPG4O.Main.Config.Config.uriToGpg4oDe.ToString());
                }
                else
                {
                    System.Diagnostics.Process.Start(global::Belviren.GPG4O.Main.Config.Config.uriToGpg4oEn.ToString());
                }
            });
            // 
            // m_tlpVersion
            // 
            resources.ApplyResources(this.m_tlpVersion, "m_tlpVersion");
            this.m_tlpVersion.Controls.Add(this.m_lbAddInIsDisabled, 0, 3);
            this.m_tlpVersion.Controls.Add(this.m_lbProductVersion, 0, 1);
            this.m_tlpVersion.Controls.Add(this.m_lbReleaseNumber, 0, 2);
            this.m_tlpVersion.Name = "m_tlpVersion";
            // 
            // m_lbAddInIsDisabled
            // 
            resources.ApplyResources(this.m_lbAddInIsDisabled, "m_lbAddInIsDisabled");
            this.m_lbAddInIsDisabled.ForeColor = System.Drawing.Color.DarkRed;
            this.m_lbAddInIsDisabled.Name = "m_lbAddInIsDisabled";
            // 
            // InfoForm
            // 
            this.AcceptButton = this.m_bClose;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.m_bClose;
            this.Controls.Add(this.m_tlpHeader);
            this.Controls.Add(this.m_lbCaption4);
            this.Controls.Add(this.m_lbGpgVersion);
            this.Controls.Add(this.m_lbCaption3);
            this.Controls.Add(this.m_lbCaption2);
            this.Controls.Add(this.m_lbCaption1);
            this.Controls.Add(this.m_bClose);
            this.Controls.Add(this.m_bOk);
            this.Controls.Add(this.m_gbLicense);
            this.Controls.Add(this.m_lbVersionCopyright);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoForm";
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.OnGridView_PreviewKeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.m_ubBelvirenImageClickable)).EndInit();
            this.m_gbLicense.ResumeLayout(false);
            this.m_gbLicense.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_fArrowLicenseInvalid)).EndInit();
            this.m_tlpHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_pbBanner)).EndInit();
            this.m_tlpVersion.ResumeLayout(false);
            this.m_tlpVersion.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label m_lbProductVersion;
        private System.Windows.Forms.Label m_lbVersionCopyright;
        private System.Windows.Forms.Button m_bOk;
        private System.Windows.Forms.PictureBox m_ubBelvirenImageClickable;
        private System.Windows.Forms.Button m_bClose;
        private System.Windows.Forms.Label m_lbLicenseID;
        private System.Windows.Forms.Label m_lbCaption1;
        private System.Windows.Forms.Label m_lbCaption2;
        private System.Windows.Forms.Label m_lbLicenseLocation;
        private System.Windows.Forms.Label m_lbLicensePendingKeysNumber;
        private System.Windows.Forms.Label m_lbCaption3;
        private System.Windows.Forms.Label m_lbLicenseInvalidTo;
        private System.Windows.Forms.Label m_lbGpgVersion;
        private System.Windows.Forms.Label m_lbCaption4;
        private System.Windows.Forms.Label m_lbLicenseExpiredOrInvalid;
        private System.Windows.Forms.ToolTip m_tipImageGpg4o;
        private System.Windows.Forms.GroupBox m_gbLicense;
        private System.Windows.Forms.Button m_bNewLicense;
        private System.Windows.Forms.Label m_lbReleaseNumber;
        private System.Windows.Forms.TableLayoutPanel m_tlpHeader;
        private System.Windows.Forms.TableLayoutPanel m_tlpVersion;
        private System.Windows.Forms.Label m_lbAddInIsDisabled;
        private System.Windows.Forms.PictureBox m_fArrowLicenseInvalid;
        private System.Windows.Forms.PictureBox m_pbBanner;
    }
}
