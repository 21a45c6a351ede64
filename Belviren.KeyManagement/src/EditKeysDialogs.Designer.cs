using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.GPGWrapper;
using Belviren.KeyManagement;
using Belviren.Tools.Logging;

#region KeyExportPage
[System.ComponentModel.Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
internal sealed class KeyExportPage : KeyDetailsPage
{
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;
	private System.Windows.Forms.SaveFileDialog saveFileDialog;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
	private System.Windows.Forms.PictureBox pictureBox;
    private System.Windows.Forms.Button buttonBackupKey;
    private System.Windows.Forms.ComboBox comboBoxSubkeys;
    private System.Windows.Forms.Button buttonSelectSubkey;
    private System.Windows.Forms.Label label1;
    private List<PrimaryPublicKey> primaryPublicKeys = new List<PrimaryPublicKey>();
	internal KeyExportPage(PrimaryPublicKey primaryPublicKey)
	{
		this.InitializeComponent();
		this.primaryPublicKeys.Add(primaryPublicKey);
		this.SetValid(true);
		this.Title = UiResources.ResourceText15();
        this.initializeComboBoxSubkeys();
    }
    public KeyExportPage(List<PrimaryPublicKey> primaryPublicKeys)
	{
		this.InitializeComponent();
		this.primaryPublicKeys = primaryPublicKeys;
		this.SetValid(true);
		this.Title = UiResources.ResourceText15();
        this.initializeComboBoxSubkeys();
    }

    private void initializeComboBoxSubkeys()
    {
        buttonBackupKey.Visible = 
            comboBoxSubkeys.Visible =
            buttonSelectSubkey.Visible = 
            false;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
    private void buttonBackupKey_Click(object sender, System.EventArgs e)
    {
        this.SetExpiryValid(true);
	}

	#region Windows Form Designer generated code

	private void InitializeComponent()
	{
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KeyExportPage));
        this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
		this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
		this.pictureBox = new System.Windows.Forms.PictureBox();
		this.buttonBackupKey = new System.Windows.Forms.Button();
		this.comboBoxSubkeys = new System.Windows.Forms.ComboBox();
		this.buttonSelectSubkey = new System.Windows.Forms.Button();
		this.label1 = new System.Windows.Forms.Label();
		this.tableLayoutPanel1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
		this.SuspendLayout();
		// 
		// saveFileDialog
		// 
		this.saveFileDialog.DefaultExt = "asc";
		resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
		this.saveFileDialog.RestoreDirectory = true;
		// 
		// tableLayoutPanel1
		// 
		resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
		this.tableLayoutPanel1.Controls.Add(this.pictureBox, 1, 0);
		this.tableLayoutPanel1.Controls.Add(this.buttonBackupKey, 2, 1);
		this.tableLayoutPanel1.Controls.Add(this.comboBoxSubkeys, 1, 2);
		this.tableLayoutPanel1.Controls.Add(this.buttonSelectSubkey, 2, 2);
		this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
		this.tableLayoutPanel1.Name = "tableLayoutPanel1";
		// 
		// pictureBox
		// 
		this.tableLayoutPanel1.SetColumnSpan(this.pictureBox, 2);
		resources.ApplyResources(this.pictureBox, "pictureBox");
		this.pictureBox.Image = (System.Drawing.Image)UiResources.ResourceImage40();
		this.pictureBox.Name = "pictureBox";
		this.pictureBox.TabStop = false;
		// 
		// buttonBackupKey
		// 
		resources.ApplyResources(this.buttonBackupKey, "buttonBackupKey");
		this.buttonBackupKey.Name = "buttonBackupKey";
		this.buttonBackupKey.UseVisualStyleBackColor = true;
        this.buttonBackupKey.Click += new System.EventHandler(this.buttonBackupKey_Click);
        // 
        // comboBoxSubkeys
        // 
        resources.ApplyResources(this.comboBoxSubkeys, "comboBoxSubkeys");
        this.comboBoxSubkeys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxSubkeys.FormattingEnabled = true;
        this.comboBoxSubkeys.Name = "comboBoxSubkeys";
        // 
        // buttonSelectSubkey
        // 
        resources.ApplyResources(this.buttonSelectSubkey, "buttonSelectSubkey");
        this.buttonSelectSubkey.Name = "buttonSelectSubkey";
        this.buttonSelectSubkey.UseVisualStyleBackColor = true;
        this.buttonSelectSubkey.Click += new System.EventHandler((System.Object sender, System.EventArgs e) => {

            this.SetExpiryValid(true);

        });
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // KeyExportPage
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.tableLayoutPanel1);
		this.Name = "AddKeyDialog";
		this.Title = StringResolver.GetString(249584692);
		this.tableLayoutPanel1.ResumeLayout(false);
		this.tableLayoutPanel1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
		this.ResumeLayout(false);
	}
	#endregion
}
#endregion

#region KeySigningPage
[System.ComponentModel.Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
internal sealed class KeySigningPage : KeyDetailsPage
{
	private ESignLevel signLevel;
	private string signLevelLabelText;
	private bool initialized;
	private bool keyRevokedOrExpired;
	private bool signatureVerified;
	private bool signedLocally;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components;

	private List<PrimaryKey> secretKeys = new List<PrimaryKey>();
	private List<PrimaryPublicKey> keysToSign = new List<PrimaryPublicKey>();
	private List<PrimaryKey> existingSignatures = new List<PrimaryKey>();

	public KeySigningPage()
	{
		this.InitializeComponent();
		this.signLevelLabelText = this.labelSignRadioButtons.Text;
		this.UpdateControls();
	}

	internal KeySigningPage(PrimaryPublicKey primaryPublicKey) : this()
	{
		this.keysToSign.Add(primaryPublicKey);
		this.SetValid(true);
		this.SetSignatureVerified(false);
		this.SetSignedLocally(false);
		this.Title = UiResources.ResourceText18();
		this.secretKeys = GnuPGKeyList.Instance().SecretKeys(string.Empty, GnuPGKeyCacheObject.EKeyUsage.Certify, false);
		this.SetKeys(this.keysToSign);
		this.initialized = true;
		this.SetValid(this.CanSign());
	}

	private ESignLevel GetSignLevel()
	{
		return this.signLevel;
	}

	private void SetSignLevel(ESignLevel level)
	{
		this.signLevel = level;
	}

	private void SetSignatureVerified(bool value)
	{
		this.signatureVerified = value;
	}

	public bool IsSignatureVerified()
	{
		return this.signatureVerified;
	}

	private void SetSignedLocally(bool value)
	{
		this.signedLocally = value;
	}

	public bool IsSignedLocally()
	{
		return this.signedLocally;
	}

	public bool CanSign()
	{
		return FeaturePolicies.AllowSign
			&& !this.keyRevokedOrExpired
			&& this.keysToSign.Count > 0
			&& this.SelectedSigningKey() != null
			&& !this.IsAlreadySigned();
	}

	private PrimaryKey SelectedSigningKey()
	{
		return this.comboBoxSignKeyChoice.SelectedItem as PrimaryKey;
	}

	private void UpdateControls()
	{
		bool alreadySigned = this.IsAlreadySigned();
		if (alreadySigned)
		{
			this.labelSignRadioButtons.Text = this.signLevelLabelText;
		}
		else
		{
			this.labelSignRadioButtons.Text = UiResources.ResourceText107();
		}

		bool signable = !alreadySigned && this.SelectedSigningKey() != null;
		this.comboBoxSignKeyChoice.Enabled = FeaturePolicies.AllowSign;
		this.localOnlyCheckBox.Checked |= FeaturePolicies.AllowSignLocal && !FeaturePolicies.AllowSignPublic;
		this.localOnlyCheckBox.Enabled = FeaturePolicies.AllowSignLocal && FeaturePolicies.AllowSignPublic && signable;
		this.signLevelRadioButtonUntrusted.Enabled =
			this.signLevelRadioButtonTrusted.Enabled =
			this.signLevelRadioButtonLocal.Enabled =
			this.signLevelRadioButtons.Enabled =
			FeaturePolicies.AllowSign && signable;
	}

	private void OnSigningKeySelected(object sender, EventArgs e)
	{
		GnuPG.ResetPassPhraseCallBack.Invoke();
		this.UpdateControls();
		this.SetValid(this.CanSign());
	}

	private bool IsAlreadySigned()
	{
		if (this.comboBoxSignKeyChoice.Items.Count <= 0 || this.SelectedSigningKey() == null)
		{
			return false;
		}

		bool signed = false;
		foreach (PrimaryPublicKey signedKey in this.existingSignatures)
		{
			signed |= Signature.Contains(signedKey.UidSignatures, this.SelectedSigningKey());
			if (signed)
			{
				break;
			}
		}
		return signed;
	}

	internal override void CommitChanges()
	{
		if (this.IsAlreadySigned() || this.SelectedSigningKey() == null)
		{
			return;
		}
		if (this.localOnlyCheckBox.Checked && !FeaturePolicies.AllowSignLocal)
		{
			return;
		}
		if (!this.localOnlyCheckBox.Checked && !FeaturePolicies.AllowSignPublic)
		{
			return;
		}

		this.existingSignatures.Clear();
		bool wrongPassphrase = false;
		foreach (PrimaryPublicKey key in this.keysToSign)
		{
			try
			{
				GnuPG.SignPublicKey(key.BestKeyId, this.SelectedSigningKey().BestKeyId, this.localOnlyCheckBox.Checked, this.GetSignLevel());
				this.existingSignatures.AddRange(GnuPG.ListSignatures(new string[] { key.BestKeyId }));
			}
			catch (GnuPGException ex)
			{
				GupLogger.LogException(ex, true, false);
				wrongPassphrase = ex.Message.Contains(Belviren.GPG.Properties.Resources.Decrypt_WrongPassphrase) || ex is GnuPGPassphraseException;
				if (wrongPassphrase)
				{
					break;
				}
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex, true, false);
			}
		}

		this.SetSignatureVerified(this.IsAlreadySigned());
		this.SetSignedLocally(this.IsSignatureVerified() && this.localOnlyCheckBox.Checked);
		if (!this.IsSignatureVerified())
		{
			string message = wrongPassphrase ? UiResources.ResourceText40() : UiResources.ResourceText93();
			MessageBox.Show(this, message, UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	internal override void SetKeys(List<PrimaryPublicKey> keys)
	{
		this.keysToSign = keys;
		this.existingSignatures.Clear();
		foreach (PrimaryPublicKey key in this.keysToSign)
		{
			this.existingSignatures.AddRange(GnuPG.ListSignatures(new string[] { key.BestKeyId }));
			this.keyRevokedOrExpired |= key.Trust == KeyTrustLevel.Revoked;
			this.keyRevokedOrExpired |= key.Trust == KeyTrustLevel.Expired;
		}

		PrimaryPublicKey mainKey = this.keysToSign[0];
		this.textBoxMainKeyTitle.Text = mainKey.UserID.Value;
		this.textBoxMainKeyFingerprint.Text = StringResolver.GetString(249584376) + mainKey.SpacedFingerprint;
		this.winformPrimaryKeyBindingSource.DataSource = this.secretKeys;
		try
		{
			this.comboBoxSignKeyChoice.SelectedIndexChanged -= new System.EventHandler(this.OnSigningKeySelected);
			this.comboBoxSignKeyChoice.SelectedValue = Belviren.KeyManagement.Config.GetDefaultKey();
		}
		catch
		{
			this.comboBoxSignKeyChoice.SelectedIndexChanged += new System.EventHandler(this.OnSigningKeySelected);
			if (this.comboBoxSignKeyChoice.Items.Count > 0)
			{
				this.comboBoxSignKeyChoice.SelectedIndex = 0;
			}
		}
		finally
		{
			this.comboBoxSignKeyChoice.SelectedIndexChanged -= new System.EventHandler(this.OnSigningKeySelected);
			this.comboBoxSignKeyChoice.SelectedIndexChanged += new System.EventHandler(this.OnSigningKeySelected);
		}

		if (this.keyRevokedOrExpired)
		{
			this.labelSignRadioButtons.Text = UiResources.ResourceText39();
			this.labelSecretKeyCombo.Enabled =
				this.comboBoxSignKeyChoice.Enabled =
				this.localOnlyCheckBox.Enabled =
				this.signLevelRadioButtonUntrusted.Enabled =
				this.signLevelRadioButtons.Enabled =
				this.signLevelRadioButtonLocal.Enabled =
				this.signLevelRadioButtonTrusted.Enabled =
				false;
		}
	}

	private void OnChangeSignLevel0(object sender, EventArgs e)
	{
		this.SetSignLevel(ESignLevel.NoAnswer);
		this.SetEdited(this.initialized);
	}

	private void OnChangeSignLevel2(object sender, EventArgs e)
	{
		this.SetSignLevel(ESignLevel.NormalChecked);
		this.SetEdited(this.initialized);
	}

	private void OnChangeSignLevel3(object sender, EventArgs e)
	{
		this.SetSignLevel(ESignLevel.ExcesiveChecked);
		this.SetEdited(this.initialized);
	}

	private void OnChangeSignKey(object sender, EventArgs e)
	{
		this.UpdateControls();
		this.SetEdited(this.initialized);
	}

	#region Windows Form Designer generated code

	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KeySigningPage));
		System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
        this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
		this.labelHeader = new System.Windows.Forms.Label();
		this.textBoxMainKeyTitle = new System.Windows.Forms.Label();
		this.textBoxMainKeyFingerprint = new System.Windows.Forms.Label();
		this.labelSecretKeyCombo = new System.Windows.Forms.Label();
		this.comboBoxSignKeyChoice = new System.Windows.Forms.ComboBox();
		this.winformPrimaryKeyBindingSource = new System.Windows.Forms.BindingSource(this.components);
		this.labelSignRadioButtons = new System.Windows.Forms.Label();
		this.localOnlyCheckBox = new System.Windows.Forms.CheckBox();
		this.signLevelRadioButtons = new System.Windows.Forms.RadioButton();
		this.signLevelRadioButtonLocal = new System.Windows.Forms.RadioButton();
		this.signLevelRadioButtonUntrusted = new System.Windows.Forms.RadioButton();
		this.signLevelRadioButtonTrusted = new System.Windows.Forms.RadioButton();
		this.labelWarning = new System.Windows.Forms.Label();
		this.labelUIDSignatures = new System.Windows.Forms.Label();
		this.dataGridViewUIDSignatures = new System.Windows.Forms.DataGridView();
		this.columnSignature1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.columnSignature2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.columnSignature3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.columnSignature4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.columnSignature5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.columnSignature6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.columnSignature7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.columnSignature8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.columnSignature9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.columnSignature10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.columnSignature11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.columnSignature12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.signatureBindingSource = new System.Windows.Forms.BindingSource(this.components);
		this.tableLayoutPanel1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.winformPrimaryKeyBindingSource)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.dataGridViewUIDSignatures)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.signatureBindingSource)).BeginInit();
		this.SuspendLayout();
		// 
		// tableLayoutPanel1
		// 
		resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
		this.tableLayoutPanel1.Controls.Add(this.labelHeader, 0, 0);
		this.tableLayoutPanel1.Controls.Add(this.textBoxMainKeyTitle, 0, 1);
		this.tableLayoutPanel1.Controls.Add(this.textBoxMainKeyFingerprint, 0, 2);
		this.tableLayoutPanel1.Controls.Add(this.labelSecretKeyCombo, 0, 3);
		this.tableLayoutPanel1.Controls.Add(this.comboBoxSignKeyChoice, 0, 4);
		this.tableLayoutPanel1.Controls.Add(this.labelSignRadioButtons, 0, 5);
		this.tableLayoutPanel1.Controls.Add(this.localOnlyCheckBox, 0, 6);
		this.tableLayoutPanel1.Controls.Add(this.signLevelRadioButtons, 0, 7);
		this.tableLayoutPanel1.Controls.Add(this.signLevelRadioButtonLocal, 0, 8);
		this.tableLayoutPanel1.Controls.Add(this.signLevelRadioButtonUntrusted, 0, 9);
		this.tableLayoutPanel1.Controls.Add(this.signLevelRadioButtonTrusted, 0, 10);
		this.tableLayoutPanel1.Controls.Add(this.labelWarning, 0, 11);
		this.tableLayoutPanel1.Controls.Add(this.labelUIDSignatures, 0, 12);
		this.tableLayoutPanel1.Controls.Add(this.dataGridViewUIDSignatures, 0, 13);
		this.tableLayoutPanel1.Name = "tableLayoutPanel1";
		// 
		// labelHeader
		// 
		resources.ApplyResources(this.labelHeader, StringResolver.GetString(249584593));
		this.labelHeader.Name = StringResolver.GetString(249584593);
		// 
		// textBoxMainKeyTitle
		// 
		resources.ApplyResources(this.textBoxMainKeyTitle, "textBoxMainKeyTitle");
		this.textBoxMainKeyTitle.Name = "textBoxMainKeyTitle";
		this.textBoxMainKeyTitle.UseMnemonic = false;
		// 
		// textBoxMainKeyFingerprint
		// 
		resources.ApplyResources(this.textBoxMainKeyFingerprint, "textBoxMainKeyFingerprint");
		this.textBoxMainKeyFingerprint.Name = "textBoxMainKeyFingerprint";
		this.textBoxMainKeyFingerprint.UseMnemonic = false;
		// 
		// labelSecretKeyCombo
		// 
		resources.ApplyResources(this.labelSecretKeyCombo, "labelSecretKeyCombo");
		this.labelSecretKeyCombo.Name = "labelSecretKeyCombo";
		// 
		// comboBoxSignKeyChoice
		// 
		resources.ApplyResources(this.comboBoxSignKeyChoice, "comboBoxSignKeyChoice");
		this.comboBoxSignKeyChoice.DataSource = this.winformPrimaryKeyBindingSource;
		this.comboBoxSignKeyChoice.DisplayMember = "UserID";
		this.comboBoxSignKeyChoice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.comboBoxSignKeyChoice.FormattingEnabled = true;
		this.comboBoxSignKeyChoice.Name = "comboBoxSignKeyChoice";
		this.comboBoxSignKeyChoice.ValueMember = "KeyID";
		this.comboBoxSignKeyChoice.SelectedIndexChanged += new System.EventHandler(this.OnChangeSignKey);
		// 
		// winformPrimaryKeyBindingSource
		// 
		this.winformPrimaryKeyBindingSource.DataSource = typeof(Belviren.GPG.Key);
		// 
		// labelSignRadioButtons
		// 
		resources.ApplyResources(this.labelSignRadioButtons, "labelSignRadioButtons");
		this.labelSignRadioButtons.Name = "labelSignRadioButtons";
		// 
		// localOnlyCheckBox
		// 
		resources.ApplyResources(this.localOnlyCheckBox, "checkBoxExportSignature");
		this.localOnlyCheckBox.Name = "checkBoxExportSignature";
		this.localOnlyCheckBox.UseVisualStyleBackColor = true;
		// 
		// signLevelRadioButtons
		// 
		resources.ApplyResources(this.signLevelRadioButtons, "signLevelRadioButtons");
		this.signLevelRadioButtons.Checked = true;
		this.signLevelRadioButtons.Name = "signLevelRadioButtons";
		this.signLevelRadioButtons.TabStop = true;
		this.signLevelRadioButtons.UseVisualStyleBackColor = true;
		this.signLevelRadioButtons.CheckedChanged += new System.EventHandler(this.OnChangeSignLevel0);
		// 
		// signLevelRadioButtonLocal
		// 
		resources.ApplyResources(this.signLevelRadioButtonLocal, "signLevelRadioButtonLocal");
		this.signLevelRadioButtonLocal.Name = "signLevelRadioButtonLocal";
		this.signLevelRadioButtonLocal.UseVisualStyleBackColor = true;
		this.signLevelRadioButtonLocal.CheckedChanged += new System.EventHandler((object sender, EventArgs e) => {
			this.SetSignLevel(ESignLevel.NotChecked);
			this.SetEdited(this.initialized);
		});
		// 
		// signLevelRadioButtonUntrusted
		// 
		resources.ApplyResources(this.signLevelRadioButtonUntrusted, "signLevelRadioButtonUntrusted");
		this.signLevelRadioButtonUntrusted.Name = "signLevelRadioButtonUntrusted";
		this.signLevelRadioButtonUntrusted.UseVisualStyleBackColor = true;
		this.signLevelRadioButtonUntrusted.CheckedChanged += new System.EventHandler(this.OnChangeSignLevel2);
		// 
		// signLevelRadioButtonTrusted
		// 
		resources.ApplyResources(this.signLevelRadioButtonTrusted, "signLevelRadioButtonTrusted");
		this.signLevelRadioButtonTrusted.Name = "signLevelRadioButtonTrusted";
		this.signLevelRadioButtonTrusted.UseVisualStyleBackColor = true;
		this.signLevelRadioButtonTrusted.CheckedChanged += new System.EventHandler(this.OnChangeSignLevel3);
		// 
		// labelWarning
		// 
		resources.ApplyResources(this.labelWarning, "labelWarning");
		this.labelWarning.Name = "labelWarning";
		// 
		// labelUIDSignatures
		// 
		resources.ApplyResources(this.labelUIDSignatures, "labelUIDSignatures");
		this.labelUIDSignatures.Name = "labelUIDSignatures";
		// 
		// dataGridViewUIDSignatures
		// 
		this.dataGridViewUIDSignatures.AllowUserToAddRows = false;
		this.dataGridViewUIDSignatures.AllowUserToDeleteRows = false;
		this.dataGridViewUIDSignatures.AllowUserToResizeRows = false;
		this.dataGridViewUIDSignatures.AutoGenerateColumns = false;
		this.dataGridViewUIDSignatures.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
		this.dataGridViewUIDSignatures.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.dataGridViewUIDSignatures.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.columnSignature1,
        this.columnSignature2,
        this.columnSignature3,
        this.columnSignature4,
        this.columnSignature5,
        this.columnSignature6,
        this.columnSignature7,
        this.columnSignature8,
        this.columnSignature9,
        this.columnSignature10,
        this.columnSignature11,
        this.columnSignature12});
		this.dataGridViewUIDSignatures.DataSource = this.signatureBindingSource;
		dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
		dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
		dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
		dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
		dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
		dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
		this.dataGridViewUIDSignatures.DefaultCellStyle = dataGridViewCellStyle1;
		resources.ApplyResources(this.dataGridViewUIDSignatures, "dataGridViewUIDSignatures");
		this.dataGridViewUIDSignatures.Name = "dataGridViewUIDSignatures";
		this.dataGridViewUIDSignatures.RowHeadersVisible = false;
		this.dataGridViewUIDSignatures.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
		// 
		// columnSignature1
		// 
		this.columnSignature1.DataPropertyName = StringResolver.GetString(249583967);
		resources.ApplyResources(this.columnSignature1, StringResolver.GetString(249583940));
		this.columnSignature1.Name = StringResolver.GetString(249583940);
		this.columnSignature1.ReadOnly = true;
		// 
		// columnSignature2
		// 
		this.columnSignature2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
		this.columnSignature2.DataPropertyName = StringResolver.GetString(249583970);
		resources.ApplyResources(this.columnSignature2, StringResolver.GetString(249583756));
		this.columnSignature2.Name = StringResolver.GetString(249583756);
		this.columnSignature2.ReadOnly = true;
		// 
		// columnSignature3
		// 
		this.columnSignature3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
		this.columnSignature3.DataPropertyName = "KeyID";
		resources.ApplyResources(this.columnSignature3, StringResolver.GetString(249583783));
		this.columnSignature3.Name = StringResolver.GetString(249583783);
		this.columnSignature3.ReadOnly = true;
		// 
		// columnSignature4
		// 
		this.columnSignature4.DataPropertyName = StringResolver.GetString(249582022);
		resources.ApplyResources(this.columnSignature4, StringResolver.GetString(249583865));
		this.columnSignature4.Name = StringResolver.GetString(249583865);
		this.columnSignature4.ReadOnly = true;
		// 
		// columnSignature5
		// 
		this.columnSignature5.DataPropertyName = StringResolver.GetString(249583634);
		resources.ApplyResources(this.columnSignature5, StringResolver.GetString(249583619));
		this.columnSignature5.Name = StringResolver.GetString(249583619);
		this.columnSignature5.ReadOnly = true;
		// 
		// columnSignature6
		// 
		this.columnSignature6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
		this.columnSignature6.DataPropertyName = StringResolver.GetString(249583701);
		resources.ApplyResources(this.columnSignature6, StringResolver.GetString(249583681));
		this.columnSignature6.Name = StringResolver.GetString(249583681);
		this.columnSignature6.ReadOnly = true;
		// 
		// columnSignature7
		// 
		this.columnSignature7.DataPropertyName = StringResolver.GetString(249581956);
		resources.ApplyResources(this.columnSignature7, StringResolver.GetString(249587606));
		this.columnSignature7.Name = StringResolver.GetString(249587606);
		this.columnSignature7.ReadOnly = true;
		// 
		// columnSignature8
		// 
		this.columnSignature8.DataPropertyName = "UserID";
		resources.ApplyResources(this.columnSignature8, StringResolver.GetString(249587624));
		this.columnSignature8.Name = StringResolver.GetString(249587624);
		this.columnSignature8.ReadOnly = true;
		// 
		// columnSignature9
		// 
		this.columnSignature9.DataPropertyName = StringResolver.GetString(249587707);
		resources.ApplyResources(this.columnSignature9, StringResolver.GetString(249587685));
		this.columnSignature9.Name = StringResolver.GetString(249587685);
		this.columnSignature9.ReadOnly = true;
		// 
		// columnSignature10
		// 
		this.columnSignature10.DataPropertyName = StringResolver.GetString(249587512);
		resources.ApplyResources(this.columnSignature10, StringResolver.GetString(249587496));
		this.columnSignature10.Name = StringResolver.GetString(249587496);
		this.columnSignature10.ReadOnly = true;
		// 
		// columnSignature11
		// 
		this.columnSignature11.DataPropertyName = StringResolver.GetString(249587521);
		resources.ApplyResources(this.columnSignature11, StringResolver.GetString(249587569));
		this.columnSignature11.Name = StringResolver.GetString(249587569);
		this.columnSignature11.ReadOnly = true;
		// 
		// columnSignature12
		// 
		this.columnSignature12.DataPropertyName = StringResolver.GetString(249587338);
		resources.ApplyResources(this.columnSignature12, StringResolver.GetString(249587391));
		this.columnSignature12.Name = StringResolver.GetString(249587391);
		this.columnSignature12.ReadOnly = true;
		// 
		// signatureBindingSource
		// 
		this.signatureBindingSource.DataSource = typeof(Belviren.GPG.Signature);
		// 
		// KeySigningPage
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.tableLayoutPanel1);
		this.Name = "SignKeysDialog";
		this.Title = StringResolver.GetString(249578289);
		this.tableLayoutPanel1.ResumeLayout(false);
		this.tableLayoutPanel1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.winformPrimaryKeyBindingSource)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.dataGridViewUIDSignatures)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.signatureBindingSource)).EndInit();
		this.ResumeLayout(false);
	}
	#endregion

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
	private System.Windows.Forms.Label labelHeader;
	private System.Windows.Forms.Label textBoxMainKeyTitle;
	private System.Windows.Forms.Label textBoxMainKeyFingerprint;
	private System.Windows.Forms.Label labelSecretKeyCombo;
	private System.Windows.Forms.ComboBox comboBoxSignKeyChoice;
	private System.Windows.Forms.Label labelSignRadioButtons;
	internal System.Windows.Forms.CheckBox localOnlyCheckBox;
	private System.Windows.Forms.RadioButton signLevelRadioButtons;
	private System.Windows.Forms.RadioButton signLevelRadioButtonUntrusted;
	private System.Windows.Forms.RadioButton signLevelRadioButtonTrusted;
	private System.Windows.Forms.Label labelWarning;
	private System.Windows.Forms.Label labelUIDSignatures;
	private System.Windows.Forms.RadioButton signLevelRadioButtonLocal;
	private System.Windows.Forms.BindingSource winformPrimaryKeyBindingSource;
	private System.Windows.Forms.BindingSource signatureBindingSource;
	private System.Windows.Forms.DataGridView dataGridViewUIDSignatures;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature1;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature2;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature3;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature4;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature5;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature6;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature7;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature8;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature9;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature10;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature11;
	private System.Windows.Forms.DataGridViewTextBoxColumn columnSignature12;
}
#endregion
