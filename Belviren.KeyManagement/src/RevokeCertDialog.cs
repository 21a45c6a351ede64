/*
 * Shows a revocation certificate next to a chosen public key and imports it on request. The
 * constructor looks the key up by fingerprint and locks the key display to it. The Open button's
 * handler reads a chosen file, rejects it unless it parses as a revocation certificate, and
 * replaces m_revokeCert with it. UpdateFormControls then fills the read-only fields and enables
 * the import checkbox only if the long key IDs match. The import button is usable only while that
 * checkbox is ticked, and its handler records the outcome for callers to read through IsImported
 * and GetImportMessage.
 */
#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Belviren.GPG;
using System.Collections.Generic;

#endregion

/// <summary>
/// Provides a dialog for importing and loading a revocation certificate.
/// </summary>
internal sealed class RevokeCertDialog : Form
{
    #region Variablen

    /// <summary>
    /// The loaded revocation certificate.
    /// </summary>
    private RevokeCert m_revokeCert;

    /// <summary>
    /// The primary key of the current loading revocation certificate.
    /// </summary>
    private PrimaryKey m_primaryKey;

    /// <summary>
    /// The orig key text.
    /// </summary>
    private string m_origKeyText;

    /// <summary>
    /// The orig import check box text.
    /// </summary>
    private string m_origImportText;

    /// <summary>
    /// The loaded image, which is used as default.
    /// </summary>
    private Image m_loadedImage;

    /// <summary>
    /// The import status message.
    /// </summary>
    private string m_importStatus;

    /// <summary>
    /// The value, which indicates, whether the import was successful or not.
    /// </summary>
    private bool m_importSuccess;

    #endregion

    #region Konstruktor

    /// <summary>
    /// Standard constructor. Initializes the object instance with given primary key and revocation certificate.
    /// </summary>
    /// <param name="primaryKey">The primary key of the keyring to import the revocation certificate for.</param>
    /// <param name="revokeCert">The revocation certificate to import.</param>
    internal RevokeCertDialog(PrimaryKey primaryKey, RevokeCert revokeCert)
    {
        InitializeComponent();
        // The designer texts and icon are saved before any change, so UpdateFormControls can
        // restore them after a mismatching certificate has overwritten them.
        this.m_origKeyText = this.m_lblKeyText.Text;
        this.m_origImportText = this.m_cbImport.Text;
        this.m_loadedImage = this.m_pbIcon.Image;
        this.m_primaryKey = primaryKey;
        this.m_kcFinger.GetStatusText();
        // The lookup must return exactly one key; otherwise the key display stays unlocked,
        // m_revokeCert stays null, and UpdateFormControls is skipped.
        List<PrimaryKey> searchResult = GnuPGKeyList.Instance().PublicKeys(this.m_primaryKey.Fingerprint, GnuPGKeyCacheObject.EKeyUsage.AllKeyTypes, false);
        if (searchResult != null && searchResult.Count == 1)
        {
            List < PrimaryPublicKey > ppk = new List<PrimaryPublicKey>();
            foreach (PrimaryKey pk in searchResult)
            {
                PrimaryPublicKey p = searchResult[0] as PrimaryPublicKey;
                if (p != null)
                {
                    ppk.Add(p);
                }
            }
            // The key display is limited to the listed keys, so the user sees only the key the
            // certificate is checked against.
            this.m_kcFinger.SetLockedKeys(ppk);
            this.m_revokeCert = revokeCert;
            // With a matching certificate this enables the checkbox; with a mismatching one it
            // shows the warning icon and text instead.
            this.UpdateFormControls();
        }
    }

    #endregion

    #region Accessoren und Mutatoren

    /// <summary>
    /// Gets the import status message.
    /// </summary>
    /// <returns>The import status message.</returns>
    public string GetImportMessage()
    {
        // Null until the import button has been pressed, because only m_btnOk_Click sets it.
        return this.m_importStatus;
    }

    /// <summary>
    /// Sets the import status message.
    /// </summary>
    /// <param name="importStatus">The message to set.</param>
    protected void SetImportMessage(string importStatus)
    {
        this.m_importStatus = importStatus;
    }

    /// <summary>
    /// Gets the value, which indicates, whether the import was successful or not.
    /// </summary>
    /// <returns>True, when revocation certificate was imported successfully; false otherwise.</returns>
    public bool IsImported()
    {
        // Stays false until GnuPG.ImportRevCert reports success in m_btnOk_Click.
        return this.m_importSuccess;
    }

    /// <summary>
    /// Sets the value, which indicates, whether the import was successful or not.
    /// </summary>
    /// <param name="importSuccess">True, when revocation certificate was imported successfully; false otherwise.</param>
    protected void SetImported(bool importSuccess)
    {
        this.m_importSuccess = importSuccess;
    }

    #endregion

    #region Events

    /// <summary>
    /// Will be called when user pressed on abort button.
    /// Closes the dialog.
    /// </summary>
    /// <param name="sender">The calling sender object of this event handler.</param>
    /// <param name="e">Arguments of this event.</param>
    private void m_btnCancel_Click(object sender, System.EventArgs e)
    {
        // The button's DialogResult is also set to Cancel in the designer, so it closes a modal
        // dialog even without this call.
        this.Close();
    }

    /// <summary>
    /// Will be called when import checkbox state changes.
    /// Activates or deactivates the import button.
    /// </summary>
    /// <param name="sender">The calling sender object of this event handler.</param>
    /// <param name="e">Arguments of this event.</param>
    private void m_cbImport_CheckStateChanged(object sender, EventArgs e)
    {
        // Import becomes possible only after two gates: UpdateFormControls enables the checkbox
        // only for a matching key, and the user must then tick it.
        this.m_btnImport.Enabled = this.m_cbImport.Checked;
    }

    /// <summary>
    /// Will be called when user wants to import the revocation certificate.
    /// Revocation certificate is imported and the dialog result set.
    /// </summary>
    /// <param name="sender">The calling sender object of this event handler.</param>
    /// <param name="e">Arguments of this event.</param>
    private void m_btnOk_Click(object sender, System.EventArgs e)
    {
        // Starting with Cancel makes a failed import end with Cancel. On a form shown with
        // ShowDialog, assigning a DialogResult other than None closes it, so callers read the
        // outcome through IsImported and GetImportMessage.
        this.DialogResult = DialogResult.Cancel;
        string importStatus;
        // The import works on the file path saved when the certificate was loaded, not on the
        // bytes already read. The status text comes back through the out parameter whether or not
        // the import succeeds.
        this.SetImported(GnuPG.ImportRevCert(this.m_revokeCert.PathToCert, out importStatus));
        this.SetImportMessage(importStatus);
        if (this.IsImported())
        {
            this.DialogResult = DialogResult.OK;
        }
    }

    #endregion

    #region Methoden

    /// <summary>
    /// Updates the displayed information of the revocation certificate.
    /// </summary>
    private void UpdateFormControls()
    {
        // Returns without change until both a key and a certificate are present, for example when
        // the constructor's lookup did not find exactly one key.
        if (this.m_primaryKey == null || this.m_revokeCert == null)
        {
            return;
        }
        // Check for same public key
        if (!this.m_primaryKey.LongKeyID.Equals(this.m_revokeCert.LongKeyID))
        {
            // On a mismatch, setting Checked to false raises CheckStateChanged, which also
            // disables the import button. Disabling the checkbox then stops the user from ticking
            // it again.
            this.m_pbIcon.Image = UiResources.ResourceImage36();
            this.m_lblKeyText.Text = UiResources.ResourceText103();
            this.m_cbImport.Enabled = this.m_cbImport.Checked = false;
        }
        else
        {
            // The checkbox is enabled but left unticked, because the Open handler clears it before
            // each load, so the user must confirm again for every file.
            this.m_pbIcon.Image = this.m_loadedImage;
            this.m_lblKeyText.Text = this.m_origKeyText;
            this.m_cbImport.Enabled = true;
        }
        this.m_lblPath.Text = this.m_revokeCert.PathToCert;
        // Only the date part is shown, formatted by the current culture.
        this.m_lblCreated.Text = this.m_revokeCert.CreateDate.ToShortDateString();
        this.m_lblKeyID.Text = this.m_revokeCert.ShortKeyID;
        this.m_lblIssuerKeyID.Text = this.m_revokeCert.IssuerShortKeyID;
        // The reason category is turned into localized text, while the free-text reason goes
        // unchanged into the rich text box below.
        this.m_lblType.Text = RevokeCert.GetLocalizedRevokeReason(this.m_revokeCert.ReasonCategory);
        this.m_txtReason.Text = this.m_revokeCert.Reason;
    }

    /// <summary>
    /// Opens the file choose dialog for revocation certificate to import.
    /// </summary>
    /// <returns>The path to the chose certificate file or an empty string.</returns>
    private string OpenFileDialog()
    {
        OpenFileDialog ofd = new OpenFileDialog();
        ofd.Filter = UiResources.ResourceText104();
        ofd.Title = UiResources.ResourceText41();
        // An empty string means the user cancelled, and the Open handler treats it as no
        // selection.
        if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return string.Empty;
        }
        return ofd.FileName;
    }

    /// <summary>
    /// Will be called when form was loaded.
    /// Sets the heading of the key display.
    /// </summary>
    /// <param name="sender">The calling sender object of this event handler.</param>
    /// <param name="e">Arguments of this event.</param>
    private void ImportRevCertDialog_Load(object sender, System.EventArgs e)
    {
        // The heading is built at load time and handed to the key display, which the designer
        // initialised with null content.
        GupGui.HeadingBarOld hbTitle = new GupGui.HeadingBarOld();
        hbTitle.Text = UiResources.ResourceText101();
        this.m_kcFinger.SetContent(hbTitle);
    }

    #endregion

    /// <summary>
    /// Releases unused resources.
    /// </summary>
    /// <param name="disposing">True, when unused resources are to be released.</param>
    protected override void Dispose(bool disposing)
    {
        // Disposes the designer's component container along with the form when disposing is true.
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    #region Windows Form Designer Methods

    /// <summary>
    /// Initializes all UI components.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RevokeCertDialog));
        this.m_tlpmMain = new System.Windows.Forms.TableLayoutPanel();
        this.m_pbIcon = new System.Windows.Forms.PictureBox();
        this.m_lblInformation = new System.Windows.Forms.Label();
        this.m_btnCancel = new System.Windows.Forms.Button();
        this.m_kcFinger = new KeyDetailsDisplay();
        this.m_btnImport = new System.Windows.Forms.Button();
        this.m_lblPathDes = new System.Windows.Forms.Label();
        this.m_lblCreatedDes = new System.Windows.Forms.Label();
        this.m_lblKeyIDDes = new System.Windows.Forms.Label();
        this.m_lblKeyID = new System.Windows.Forms.TextBox();
        this.m_lblIssuerKeyID = new System.Windows.Forms.TextBox();
        this.m_lblCreated = new System.Windows.Forms.TextBox();
        this.m_hbTitle = new GupGui.HeadingBarOld();
        this.m_btnOpen = new System.Windows.Forms.Button();
        this.m_lblTypeDes = new System.Windows.Forms.Label();
        this.m_lblReasonDes = new System.Windows.Forms.Label();
        this.m_lblType = new System.Windows.Forms.TextBox();
        this.m_txtReason = new System.Windows.Forms.RichTextBox();
        this.m_lblKeyText = new System.Windows.Forms.Label();
        this.m_lblPath = new System.Windows.Forms.TextBox();
        this.m_cbImport = new System.Windows.Forms.CheckBox();
        this.m_tlpmMain.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_pbIcon)).BeginInit();
        this.SuspendLayout();
        // 
        // m_tlpmMain
        // 
        resources.ApplyResources(this.m_tlpmMain, "m_tlpmMain");
        this.m_tlpmMain.Controls.Add(this.m_pbIcon, 2, 8);
        this.m_tlpmMain.Controls.Add(this.m_lblInformation, 0, 0);
        this.m_tlpmMain.Controls.Add(this.m_btnCancel, 6, 10);
        this.m_tlpmMain.Controls.Add(this.m_kcFinger, 0, 1);
        this.m_tlpmMain.Controls.Add(this.m_btnImport, 4, 10);
        this.m_tlpmMain.Controls.Add(this.m_lblPathDes, 2, 3);
        this.m_tlpmMain.Controls.Add(this.m_lblCreatedDes, 2, 4);
        this.m_tlpmMain.Controls.Add(this.m_lblKeyIDDes, 2, 5);
        this.m_tlpmMain.Controls.Add(this.m_lblKeyID, 3, 3);
        this.m_tlpmMain.Controls.Add(this.m_lblIssuerKeyID, 3, 4);
        this.m_tlpmMain.Controls.Add(this.m_lblCreated, 3, 5);
        this.m_tlpmMain.Controls.Add(this.m_hbTitle, 2, 1);
        this.m_tlpmMain.Controls.Add(this.m_btnOpen, 5, 2);
        this.m_tlpmMain.Controls.Add(this.m_lblTypeDes, 2, 6);
        this.m_tlpmMain.Controls.Add(this.m_lblReasonDes, 2, 7);
        this.m_tlpmMain.Controls.Add(this.m_lblType, 3, 6);
        this.m_tlpmMain.Controls.Add(this.m_txtReason, 3, 7);
        this.m_tlpmMain.Controls.Add(this.m_lblKeyText, 3, 8);
        this.m_tlpmMain.Controls.Add(this.m_lblPath, 2, 2);
        this.m_tlpmMain.Controls.Add(this.m_cbImport, 4, 9);
        this.m_tlpmMain.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
        this.m_tlpmMain.Name = "m_tlpmMain";
        // 
        // m_pbIcon
        // 
        resources.ApplyResources(this.m_pbIcon, "m_pbIcon");
        this.m_pbIcon.Name = "m_pbIcon";
        this.m_pbIcon.TabStop = false;
        // 
        // m_lblInformation
        // 
        resources.ApplyResources(this.m_lblInformation, "m_lblInformation");
        this.m_tlpmMain.SetColumnSpan(this.m_lblInformation, 7);
        this.m_lblInformation.Name = "m_lblInformation";
        // 
        // m_btnCancel
        // 
        resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
        this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.m_btnCancel.Name = "m_btnCancel";
        this.m_btnCancel.UseVisualStyleBackColor = true;
        this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
        // 
        // m_kcFinger
        // 
        resources.ApplyResources(this.m_kcFinger, "m_kcFinger");
        this.m_kcFinger.SetContent(null);
        this.m_kcFinger.Name = "m_kcFinger";
        this.m_tlpmMain.SetRowSpan(this.m_kcFinger, 10);
        this.m_kcFinger.Title = "";
        this.m_kcFinger.SetStatusText("");
        // 
        // m_btnImport
        // 
        resources.ApplyResources(this.m_btnImport, "m_btnImport");
        this.m_tlpmMain.SetColumnSpan(this.m_btnImport, 2);
        this.m_btnImport.Name = "m_btnImport";
        this.m_btnImport.UseVisualStyleBackColor = true;
        this.m_btnImport.Click += new System.EventHandler(this.m_btnOk_Click);
        // 
        // m_lblPathDes
        // 
        resources.ApplyResources(this.m_lblPathDes, "m_lblPathDes");
        this.m_lblPathDes.Name = "m_lblPathDes";
        // 
        // m_lblCreatedDes
        // 
        resources.ApplyResources(this.m_lblCreatedDes, "m_lblCreatedDes");
        this.m_lblCreatedDes.Name = "m_lblCreatedDes";
        // 
        // m_lblKeyIDDes
        // 
        resources.ApplyResources(this.m_lblKeyIDDes, "m_lblKeyIDDes");
        this.m_lblKeyIDDes.Name = "m_lblKeyIDDes";
        // 
        // m_lblKeyID
        // 
        resources.ApplyResources(this.m_lblKeyID, "m_lblKeyID");
        this.m_tlpmMain.SetColumnSpan(this.m_lblKeyID, 4);
        this.m_lblKeyID.Name = "m_lblKeyID";
        this.m_lblKeyID.ReadOnly = true;
        // 
        // m_lblIssuerKeyID
        // 
        resources.ApplyResources(this.m_lblIssuerKeyID, "m_lblIssuerKeyID");
        this.m_tlpmMain.SetColumnSpan(this.m_lblIssuerKeyID, 4);
        this.m_lblIssuerKeyID.Name = "m_lblIssuerKeyID";
        this.m_lblIssuerKeyID.ReadOnly = true;
        // 
        // m_lblCreated
        // 
        resources.ApplyResources(this.m_lblCreated, "m_lblCreated");
        this.m_tlpmMain.SetColumnSpan(this.m_lblCreated, 4);
        this.m_lblCreated.Name = "m_lblCreated";
        this.m_lblCreated.ReadOnly = true;
        // 
        // m_hbTitle
        // 
        resources.ApplyResources(this.m_hbTitle, "m_hbTitle");
        this.m_tlpmMain.SetColumnSpan(this.m_hbTitle, 5);
        this.m_hbTitle.IsEnlargeAble = false;
        this.m_hbTitle.IsEnlarged = false;
        this.m_hbTitle.LineColor = System.Drawing.Color.DarkGray;
        this.m_hbTitle.Name = "m_hbTitle";
        this.m_hbTitle.TabStop = false;
        // 
        // m_btnOpen
        // 
        resources.ApplyResources(this.m_btnOpen, "m_btnOpen");
        this.m_tlpmMain.SetColumnSpan(this.m_btnOpen, 2);
        this.m_btnOpen.Name = "m_btnOpen";
        this.m_btnOpen.UseVisualStyleBackColor = true;
        this.m_btnOpen.Click += new System.EventHandler((object sender, System.EventArgs e) =>
        {
            string fileName = this.OpenFileDialog();
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return;
            }
            byte[] buf = File.ReadAllBytes(fileName);
            PGPFile gpgFile = new PGPFile(buf, false);
            if (!gpgFile.IsRevoCert)
            {
                MessageBox.Show(UiResources.ResourceText102(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            this.m_cbImport.Checked = false;
            this.m_revokeCert = new RevokeCert(GnuPG.ListPackets(buf, true, true), fileName);
            this.UpdateFormControls();
        });
        // 
        // m_lblTypeDes
        // 
        resources.ApplyResources(this.m_lblTypeDes, "m_lblTypeDes");
        this.m_lblTypeDes.Name = "m_lblTypeDes";
        // 
        // m_lblReasonDes
        // 
        resources.ApplyResources(this.m_lblReasonDes, "m_lblReasonDes");
        this.m_lblReasonDes.Name = "m_lblReasonDes";
        // 
        // m_lblType
        // 
        resources.ApplyResources(this.m_lblType, "m_lblType");
        this.m_tlpmMain.SetColumnSpan(this.m_lblType, 4);
        this.m_lblType.Name = "m_lblType";
        this.m_lblType.ReadOnly = true;
        // 
        // m_txtReason
        // 
        resources.ApplyResources(this.m_txtReason, "m_txtReason");
        this.m_tlpmMain.SetColumnSpan(this.m_txtReason, 4);
        this.m_txtReason.Name = "m_txtReason";
        this.m_txtReason.ReadOnly = true;
        // 
        // m_lblKeyText
        // 
        resources.ApplyResources(this.m_lblKeyText, "m_lblKeyText");
        this.m_tlpmMain.SetColumnSpan(this.m_lblKeyText, 4);
        this.m_lblKeyText.Name = "m_lblKeyText";
        // 
        // m_lblPath
        // 
        resources.ApplyResources(this.m_lblPath, "m_lblPath");
        this.m_tlpmMain.SetColumnSpan(this.m_lblPath, 3);
        this.m_lblPath.Name = "m_lblPath";
        this.m_lblPath.ReadOnly = true;
        // 
        // m_cbImport
        // 
        resources.ApplyResources(this.m_cbImport, "m_cbImport");
        this.m_tlpmMain.SetColumnSpan(this.m_cbImport, 3);
        this.m_cbImport.Name = "m_cbImport";
        this.m_cbImport.UseVisualStyleBackColor = true;
        this.m_cbImport.CheckStateChanged += new System.EventHandler(this.m_cbImport_CheckStateChanged);
        // 
        // RevokeCertDialog
        // 
        this.AcceptButton = this.m_btnImport;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.m_btnCancel;
        this.Controls.Add(this.m_tlpmMain);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ImportRevCertDialog";
        this.Load += new System.EventHandler(this.ImportRevCertDialog_Load);
        this.m_tlpmMain.ResumeLayout(false);
        this.m_tlpmMain.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_pbIcon)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    #region Daten
    private IContainer components = null;
    private TableLayoutPanel m_tlpmMain;
    private Label m_lblInformation;
    private CheckBox m_cbImport;
    private Button m_btnImport;
    private Button m_btnCancel;
    private PictureBox m_pbIcon;
    private Button m_btnOpen;
    /// <summary>
    /// The key display is locked in the constructor to the looked-up public key.
    /// </summary>
    private KeyDetailsDisplay m_kcFinger;
    /// <summary>
    /// This box and the other read-only text boxes are filled only by UpdateFormControls from the
    /// loaded certificate.
    /// </summary>
    private TextBox m_lblPath;
    private Label m_lblPathDes;
    private Label m_lblCreatedDes;
    private Label m_lblKeyIDDes;
    private TextBox m_lblKeyID;
    private TextBox m_lblIssuerKeyID;
    private TextBox m_lblCreated;
    private GupGui.HeadingBarOld m_hbTitle;
    private Label m_lblTypeDes;
    private Label m_lblReasonDes;
    private TextBox m_lblType;
    private RichTextBox m_txtReason;
    /// <summary>
    /// The label's designer text is saved in m_origKeyText and replaced by a warning when the key
    /// IDs differ.
    /// </summary>
    private Label m_lblKeyText;
    #endregion
}
