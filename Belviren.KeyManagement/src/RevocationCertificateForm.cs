/*
 * A modal dialog creates a revocation certificate for one key. The user picks a reason and enters
 * text. On OK, GnuPG writes the certificate to a temporary file, which is then moved to the path
 * chosen in a save dialog. DialogResult tells the caller the outcome: OK when saved, Abort when
 * the save dialog was dismissed, and Cancel when the dialog was cancelled. After a failed
 * creation, m_bCancel and OnFormClosing keep the dialog open so the user can try again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.GPGWrapper;
using Belviren.Tools.Logging;
using GupGui;

internal sealed class RevocationCertificateForm : Form
{
    
    /// <summary>
    /// The index of the chosen reason. It is copied from the combo box on OK and passed on to
    /// GnuPG.
    /// </summary>
    internal int selectedReason = 0;
    internal string comment = string.Empty;

    /// <summary>
    /// Set on OK and cleared on Cancel. Together with a Cancel result, it makes OnFormClosing
    /// refuse to close.
    /// </summary>
    private bool m_bCancel = false;

    // just for the Key
    internal PrimaryKey primaryKey;

    // Designer components
    private IContainer components = null;
    private TableLayoutPanel m_tlpMain;
    private ComboBox m_cbReasonForRevocation;
    private Label m_lblReason;
    private Button m_btCancel;
    private Button m_btOK;
    private KeyDetailsDisplay m_cHeaderKeys;
    private HeadingBarOld m_hbHeading;
    private Label m_lblPassword;
    private TextBox m_tbPassword;



    internal RevocationCertificateForm(PrimaryKey key)
    {
        InitializeComponent();

        // Assing a ListBox to an Item for HeadingBar
        List<PrimaryPublicKey> selectedKeys = new List<PrimaryPublicKey>();
        PrimaryPublicKey tempKey = key as PrimaryPublicKey;
        if (tempKey != null)
        {
            selectedKeys.Add(tempKey);
            m_cHeaderKeys.Keys = selectedKeys;
        }

        // Cancel is the starting result, so closing from the title bar before OK counts as
        // cancelled.
        this.DialogResult = DialogResult.Cancel;
        this.primaryKey = key;
    }




    private void OnClickOK(object sender, EventArgs e)
    {
        
        this.comment = m_tbPassword.Text;
        this.selectedReason = m_cbReasonForRevocation.SelectedIndex;
        m_bCancel = true;

        // The OK button has already set the form's result to OK before this handler runs.
        // Resetting it to Cancel with m_bCancel set means a failure below leaves the close
        // refused, and the dialog stays open.
        this.DialogResult = DialogResult.Cancel;

        try
        {
            // GnuPG writes the certificate to a temporary file and returns its path. Each branch
            // below either moves or deletes that file.
            string tempFile = GnuPG.CreateRevocationCertificate(primaryKey, comment, selectedReason);

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.FileName = GupGpgCommon.FilenameForKeyExport(primaryKey, GupGpgCommon.EFilenameTypeForExport.RevocationCertificate);



            saveFileDialog1.Filter = UiResources.ResourceText104();
            saveFileDialog1.Title = UiResources.ResourceText106();
            saveFileDialog1.AddExtension = true;
            // The extension is taken from the suggested file name, so AddExtension appends that
            // same extension to a typed name.
            saveFileDialog1.DefaultExt = System.IO.Path.GetExtension(saveFileDialog1.FileName);


            if (saveFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                // File.Move throws when the target exists, so a file the user chose to overwrite
                // is deleted first. Deleting a missing file does nothing.
                try
                {
                    File.Delete(saveFileDialog1.FileName);
                    File.Move(tempFile, saveFileDialog1.FileName);
                }
                catch
                {
                    File.Delete(tempFile);
                    throw;
                }

                this.DialogResult = DialogResult.OK;
            }
            else
            {
                File.Delete(tempFile);
                // Abort, unlike Cancel, lets OnFormClosing allow the close.
                this.DialogResult = DialogResult.Abort;
            }



            Close();

        }
        catch (GnuPGException gnuPGException)
        {
            GupLogger.LogException(gnuPGException);

            // A wrong passphrase is recognised by its message text and gets its own message box.
            // Any other GnuPG failure is shown in full.
            if (gnuPGException.Message.Contains(Belviren.GPG.Properties.Resources.Decrypt_WrongPassphrase) == true)
                MessageBox.Show(this, UiResources.PassphraseErrorMessage(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                GuiHelper.ShowException(gnuPGException);
        }
        catch (Exception exception)
        {
            GupLogger.LogException(exception);
            GuiHelper.ShowException(exception);
        }


    }



    private void OnClickCancel(object sender, EventArgs e)
    {
        this.m_bCancel = false;
        this.DialogResult = DialogResult.Cancel;
        Close();
    }

    private void OnSelectReason(object sender, EventArgs e)
    {
        // OK and the text box are enabled only while a reason is selected, so selectedReason is
        // never -1 on OK.
        bool isEnabled = (m_cbReasonForRevocation.SelectedIndex >= 0);
        m_tbPassword.Enabled = m_btOK.Enabled = isEnabled;
    }



    #region prevent closing

    private void OnFormClosing(object sender, FormClosingEventArgs e)
    {
        // Only a Cancel close after OK was pressed is refused. Results OK and Abort, and the
        // Cancel button (which clears m_bCancel), all close normally.
        e.Cancel = (m_bCancel && this.DialogResult == DialogResult.Cancel);
    }

    #endregion

    private void OnFormLoad(object sender, EventArgs e)
    {
        HeadingBarOld tempHeadingControl = new HeadingBarOld();
        tempHeadingControl.Text = UiResources.ResourceText101();
        m_cHeaderKeys.SetContent(tempHeadingControl);
    }


    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }


    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(RevocationCertificateForm));
        m_tlpMain = new TableLayoutPanel();
        m_lblReason = new Label();
        m_lblPassword = new Label();
        m_cHeaderKeys = new KeyDetailsDisplay();
        m_btCancel = new Button();
        m_btOK = new Button();
        m_cbReasonForRevocation = new ComboBox();
        m_tbPassword = new TextBox();
        m_hbHeading = new HeadingBarOld();
        m_tlpMain.SuspendLayout();
        this.SuspendLayout();
        // 
        // m_tlpMain
        // 
        resources.ApplyResources(m_tlpMain, StringResolver.GetString(249565895));
        m_tlpMain.Controls.Add(m_lblReason, 0, 1);
        m_tlpMain.Controls.Add(m_lblPassword, 0, 2);
        m_tlpMain.Controls.Add(m_cHeaderKeys, 0, 3);
        m_tlpMain.Controls.Add(m_btCancel, 4, 4);
        m_tlpMain.Controls.Add(m_btOK, 3, 4);
        m_tlpMain.Controls.Add(m_cbReasonForRevocation, 1, 1);
        m_tlpMain.Controls.Add(m_tbPassword, 1, 2);
        m_tlpMain.Controls.Add(m_hbHeading, 0, 0);
        m_tlpMain.Name = StringResolver.GetString(249565895);
        // 
        // m_lblReason
        // 
        resources.ApplyResources(m_lblReason, StringResolver.GetString(249565942));
        m_lblReason.Name = StringResolver.GetString(249565942);
        // 
        // m_lblPassword
        // 
        resources.ApplyResources(m_lblPassword, StringResolver.GetString(249565726));
        m_lblPassword.Name = StringResolver.GetString(249565726);
        // 
        // m_cHeaderKeys
        // 
        resources.ApplyResources(m_cHeaderKeys, StringResolver.GetString(249565701));
        m_tlpMain.SetColumnSpan(m_cHeaderKeys, 5);
        m_cHeaderKeys.SetContent(null);
        m_cHeaderKeys.Name = StringResolver.GetString(249565701);
        m_cHeaderKeys.Title = StringResolver.GetString(249586897);
        m_cHeaderKeys.SetStatusText(StringResolver.GetString(249565738));
        // 
        // m_btCancel
        // 
        resources.ApplyResources(m_btCancel, StringResolver.GetString(249579633));
        m_btCancel.DialogResult = DialogResult.Cancel;
        m_btCancel.Name = StringResolver.GetString(249579633);
        m_btCancel.UseVisualStyleBackColor = true;
        m_btCancel.Click += new EventHandler(OnClickCancel);
        // 
        // m_btOK
        // 
        resources.ApplyResources(m_btOK, StringResolver.GetString(249579617));
        m_btOK.DialogResult = DialogResult.OK;
        m_btOK.Name = StringResolver.GetString(249579617);
        m_btOK.UseVisualStyleBackColor = true;
        m_btOK.Click += new EventHandler(OnClickOK);
        // 
        // m_cbReasonForRevocation
        // 
        m_tlpMain.SetColumnSpan(m_cbReasonForRevocation, 4);
        resources.ApplyResources(m_cbReasonForRevocation, StringResolver.GetString(249565778));
        m_cbReasonForRevocation.DropDownStyle = ComboBoxStyle.DropDownList;
        m_cbReasonForRevocation.FormattingEnabled = true;
        m_cbReasonForRevocation.Items.AddRange(new object[] {
            resources.GetString(StringResolver.GetString(249565762)),
            resources.GetString(StringResolver.GetString(249565800)),
            resources.GetString(StringResolver.GetString(249565591)),
            resources.GetString(StringResolver.GetString(249565630))});
        m_cbReasonForRevocation.Name = StringResolver.GetString(249565778);
        m_cbReasonForRevocation.SelectedIndexChanged += new EventHandler(OnSelectReason);
        // 
        // m_tbPassword
        // 
        m_tlpMain.SetColumnSpan(m_tbPassword, 4);
        resources.ApplyResources(m_tbPassword, StringResolver.GetString(249565605));
        m_tbPassword.Name = StringResolver.GetString(249565605);
        // 
        // m_hbHeading
        // 
        resources.ApplyResources(m_hbHeading, StringResolver.GetString(249565652));
        m_tlpMain.SetColumnSpan(m_hbHeading, 5);
        m_hbHeading.IsEnlargeAble = false;
        m_hbHeading.IsEnlarged = false;
        m_hbHeading.LineColor = Color.DarkGray;
        m_hbHeading.Name = StringResolver.GetString(249565652);
        m_hbHeading.TabStop = false;
        // 
        // RevocationCertificateForm
        // 
        AcceptButton = m_btOK;
        resources.ApplyResources(this, StringResolver.GetString(249579286));
        this.AutoScaleMode = AutoScaleMode.Font;
        CancelButton = m_btCancel;
        this.Controls.Add(m_tlpMain);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        this.Name = StringResolver.GetString(249565632);
        FormClosing += new FormClosingEventHandler(OnFormClosing);
        Load += new EventHandler(OnFormLoad);
        m_tlpMain.ResumeLayout(false);
        m_tlpMain.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    
}
