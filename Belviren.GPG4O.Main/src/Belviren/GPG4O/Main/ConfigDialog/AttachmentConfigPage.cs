/*
 * Shows and saves two attachment settings: whether attachment file names are hidden and whether
 * attachments are saved as zip. The constructor loads each control from Environment.Config and
 * disables any whose setting is read-only. SaveSettings writes the controls back, skipping
 * read-only settings, and is the only place values are stored.
 */
using GupGui;

using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Belviren.GPG4O.Main.ConfigDialog
{
    /// <summary>
    /// Fills the attachment controls from Environment.Config and later copies them back. The
    /// constructor must call InitializeComponent before it reads the config, since that call
    /// creates every control the values go into. The file-name choice is a radio pair and the zip
    /// option a check box whose enabled state also depends on PolicyConfig. A third check box stays
    /// hidden, disabled and unchecked.
    /// </summary>
    internal sealed class AttachmentConfigPage : ConfigPage
    {
        private IContainer components = null;
        private TableLayoutPanel tlpMain;
        private HeadingBarOld hbFileName;
        private RadioButton rbShowFileName;
        private RadioButton rbHideFileName;
        private HeadingBarOld hbAttachments;
        private Label lblShowFileNameDescription;
        private Label lblHideFileNameDescription;
        private CheckBox chkSaveAttachmentsAsZip;
        private CheckBox chkSaveAttachmentsAs7zip;

        internal AttachmentConfigPage()
        {
            InitializeComponent();
            Title = AppResources.axr();



            // Both radio buttons share one enabled state, taken from the setting's read-only flag.
            rbHideFileName.Enabled = rbShowFileName.Enabled = !Environment.Config.HideAttachmentFileName.IsReadOnly;

            // The setting is tested directly as a bool, so exactly one radio button starts
            // checked: the hide button when it is true.
            if (Environment.Config.HideAttachmentFileName)
            {
                rbHideFileName.Checked = true;
            }
            else
            {
                rbShowFileName.Checked = true;
            }

            // Editable only when the setting is writable and the policies do not deny both key
            // imports.
            chkSaveAttachmentsAsZip.Enabled = !Environment.Config.SaveAttachmentsAsZip().IsReadOnly && 
                (!PolicyConfig.GetDenyPublicKeyImport().Value || !PolicyConfig.GetDenyKeyPairImport().Value);

            // The stored value is shown even when the box is disabled, so a locked setting stays
            // visible.
            chkSaveAttachmentsAsZip.Checked = Environment.Config.SaveAttachmentsAsZip().Value;


            // With the box disabled and invisible, the user cannot change it, so its Checked stays
            // false when SaveSettings reads it.
            chkSaveAttachmentsAs7zip.Enabled = false;
            chkSaveAttachmentsAs7zip.Checked = false;    
            chkSaveAttachmentsAs7zip.Visible = false;

            // No control here can make the page invalid, so it is marked validated and valid at
            // once.
            isValidated = true;


            SetValid(true);
        }

        /// <summary>
        /// The third write stores the hidden check box, which the constructor leaves unchecked.
        /// </summary>
        internal void SaveSettings()
        {
            if (!Environment.Config.HideAttachmentFileName.IsReadOnly)
            {
                // Storing only the hide button's state is enough, as the two radio buttons in one
                // panel are mutually exclusive.
                Environment.Config.HideAttachmentFileName.Value = rbHideFileName.Checked;
            }

            if (!Environment.Config.SaveAttachmentsAsZip().IsReadOnly)
            {
                Environment.Config.SaveAttachmentsAsZip().Value = chkSaveAttachmentsAsZip.Checked;
            }

            if (!Environment.Config.SaveAttachmentsAs7zip().IsReadOnly)
            {
                Environment.Config.SaveAttachmentsAs7zip().Value = chkSaveAttachmentsAs7zip.Checked;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned here, so the null check keeps Dispose from throwing.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Rows 0 to 4 hold the file-name heading, buttons and descriptions, and rows 7 to 9 the
        /// attachment heading and check boxes. Each spans three columns.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AttachmentConfigPage));
            tlpMain = new TableLayoutPanel();
            chkSaveAttachmentsAsZip = new CheckBox();
            hbFileName = new HeadingBarOld();
            rbShowFileName = new RadioButton();
            rbHideFileName = new RadioButton();
            hbAttachments = new HeadingBarOld();
            lblShowFileNameDescription = new Label();
            lblHideFileNameDescription = new Label();
            chkSaveAttachmentsAs7zip = new CheckBox();
            tlpMain.SuspendLayout();
            SuspendLayout();
            // 
            // tlpMain
            // 
            resources.ApplyResources(tlpMain, StringTable.jp(951942173));
            tlpMain.Controls.Add(chkSaveAttachmentsAsZip, 0, 8);
            tlpMain.Controls.Add(hbFileName, 0, 0);
            tlpMain.Controls.Add(rbShowFileName, 0, 1);
            tlpMain.Controls.Add(rbHideFileName, 0, 3);
            tlpMain.Controls.Add(hbAttachments, 0, 7);
            tlpMain.Controls.Add(lblShowFileNameDescription, 0, 2);
            tlpMain.Controls.Add(lblHideFileNameDescription, 0, 4);
            tlpMain.Controls.Add(chkSaveAttachmentsAs7zip, 0, 9);
            tlpMain.Name = StringTable.jp(951942173);
            // 
            // chkSaveAttachmentsAsZip
            // 
            resources.ApplyResources(chkSaveAttachmentsAsZip, StringTable.jp(951926950));
            tlpMain.SetColumnSpan(chkSaveAttachmentsAsZip, 3);
            chkSaveAttachmentsAsZip.Name = StringTable.jp(951926950);
            chkSaveAttachmentsAsZip.UseVisualStyleBackColor = true;
            // 
            // hbFileName
            // 
            resources.ApplyResources(hbFileName, StringTable.jp(951943039));
            tlpMain.SetColumnSpan(hbFileName, 3);
            hbFileName.IsEnlargeAble = false;
            hbFileName.IsEnlarged = false;
            hbFileName.LineColor = System.Drawing.Color.DarkGray;
            hbFileName.Name = StringTable.jp(951943039);
            hbFileName.TabStop = false;
            // 
            // rbShowFileName
            // 
            resources.ApplyResources(rbShowFileName, StringTable.jp(951926975));
            tlpMain.SetColumnSpan(rbShowFileName, 3);
            rbShowFileName.Name = StringTable.jp(951926975);
            rbShowFileName.UseVisualStyleBackColor = true;
            // 
            // rbHideFileName
            // 
            resources.ApplyResources(rbHideFileName, StringTable.jp(951926866));
            tlpMain.SetColumnSpan(rbHideFileName, 3);
            rbHideFileName.Name = StringTable.jp(951926866);
            rbHideFileName.UseVisualStyleBackColor = true;
            // 
            // hbAttachments
            // 
            resources.ApplyResources(hbAttachments, StringTable.jp(951942946));
            tlpMain.SetColumnSpan(hbAttachments, 3);
            hbAttachments.IsEnlargeAble = false;
            hbAttachments.IsEnlarged = false;
            hbAttachments.LineColor = System.Drawing.Color.DarkGray;
            hbAttachments.Name = StringTable.jp(951942946);
            hbAttachments.TabStop = false;
            // 
            // lblShowFileNameDescription
            // 
            resources.ApplyResources(lblShowFileNameDescription, StringTable.jp(951926979));
            tlpMain.SetColumnSpan(lblShowFileNameDescription, 3);
            lblShowFileNameDescription.Name = StringTable.jp(951926979);
            // 
            // lblHideFileNameDescription
            // 
            resources.ApplyResources(lblHideFileNameDescription, StringTable.jp(951926901));
            tlpMain.SetColumnSpan(lblHideFileNameDescription, 3);
            lblHideFileNameDescription.Name = StringTable.jp(951926901);
            // 
            // chkSaveAttachmentsAs7zip
            // 
            resources.ApplyResources(chkSaveAttachmentsAs7zip, StringTable.jp(951926904));
            tlpMain.SetColumnSpan(chkSaveAttachmentsAs7zip, 3);
            chkSaveAttachmentsAs7zip.Name = StringTable.jp(951926904);
            chkSaveAttachmentsAs7zip.UseVisualStyleBackColor = true;
            // 
            // AttachmentConfigPage
            // 
            resources.ApplyResources(this, StringTable.jp(951942252));
            AutoScaleMode = AutoScaleMode.Inherit;
            BackColor = System.Drawing.SystemColors.Control;

            Controls.Add(tlpMain);
            Name = StringTable.jp(951926813);
            Tag = StringTable.jp(951927234);
            Title = StringTable.jp(951927234);
            tlpMain.ResumeLayout(false);
            tlpMain.PerformLayout();
            ResumeLayout(false);

        }
    }
}
