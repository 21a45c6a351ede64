/*
 * Asks for the current passphrase and a new one typed twice, checks the new one, and asks GnuPG to
 * re-protect the key given to the constructor. The change button handler does all the work: it
 * validates in a fixed order, stores the accepted passphrase, calls GnuPG.ChangePassphrase and
 * closes with OK only when that call returns. Any validation error or GnuPG failure leaves the
 * dialog open for another try. Cancel closes with DialogResult.Cancel, and GetPassphrase then
 * returns whatever was last accepted, or null if nothing was.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.GPGWrapper;
using Belviren.Tools.Logging;
using GupGui;

namespace Belviren.KeyManagement
{
	/// <summary>
	/// This is a form that gets a new passphrase from the user twice (new pass, confirm) and then changes pass of the given key. 
	/// </summary>
	public class GetNewPassphrase : Form
	{
		/// <summary>
		/// Set only after validation passes, just before the GnuPG call, so it keeps the new value
		/// even if that call then throws.
		/// </summary>
		private string mPassphrase;
		/// <summary>
		/// Passed unchanged to GnuPG.ChangePassphrase; the form never checks or alters it.
		/// </summary>
		private readonly string mKeyId = null;

		private IContainer components = null;
		private TextBox textBoxNewPass;
		private TextBox textBoxConfirm;
		private Label label1;
		private Label label2;
		private Button buttonChangePass;
		private Button buttonCancel;
		private Label label3;
		private TextBox txtBoxOldPass;

		/// <summary>
		/// This form gets a new password for an existing key and then calls GnuPG.ChangePassphrase().
		/// </summary>
		/// <param name="keyID">The hexidecimal keyId of the key that needs the password changed.</param>
		public GetNewPassphrase(string keyID)
		{
			mKeyId = keyID;
			InitializeComponent();
		}

		/// <summary>
		/// Get the new passphrase for this entire form's life cycle.
		/// </summary>
		/// <returns>The new passphrase for this instance of this class.</returns>
		internal string GetPassphrase()
		{
			return mPassphrase;
		}

		private void SetPassphrase(string ppNew)
		{
			mPassphrase = ppNew;
		}

		/// <summary>
		/// Change the password via a passphrase dialog. This will attempt to change the password of the given key.
		/// </summary>
		/// <param name="sender">Don't care.</param>
		/// <param name="e">Don't care.</param>
		private void ButtonChangePass_Click(object sender, EventArgs e)
		{
			try
			{
				// Checks run in this order, and each failing one shows a single error and leaves
				// the form open. Two empty boxes count as a match here, so they are caught by the
				// empty check that follows; the GnuPG 1.4 rule is applied only when pin entry is
				// not in use.
				if (textBoxNewPass.Text != textBoxConfirm.Text)
				{
					// no match
					MessageBox.Show(this, UiStrings.ChangePassDialogNoMatch,
					                UiStrings.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else if (String.IsNullOrEmpty(textBoxNewPass.Text))
				{
					// cant pick a null password
					MessageBox.Show(this, UiStrings.ChangePass_NullPassError,
					                UiStrings.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else if (!GnuPG.UsePinEntry() && !GnuPG.PassphraseIsValidGpg14(textBoxNewPass.Text))
				{
					// not pin entry, and password is invalid in gnupg standards
					MessageBox.Show(this, UiStrings.ChangePassDialogInvalidGpg14,
					                UiStrings.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					SetPassphrase(textBoxNewPass.Text);
					// The old passphrase is taken as typed, empty included; whether it is right is
					// left to GnuPG.
					string oldPass = txtBoxOldPass.Text;

					// Only GnuPGException is caught below; an exception of any other type thrown
					// by this call leaves the handler.
					GnuPG.ChangePassphrase(mKeyId, oldPass, GetPassphrase());

					MessageBox.Show(this, UiStrings.ChangePassDialogSuccess, UiStrings.NewPassTitle,
					                MessageBoxButtons.OK, MessageBoxIcon.Information);
					// DialogResult is set before Close so the caller of ShowDialog sees OK.
					DialogResult = DialogResult.OK;
					Close();
				}
			}
			catch (GnuPGException ex)
			{
				// Matches GnuPG's message text to tell a wrong old passphrase apart from other
				// failures; every other GnuPGException is both shown and logged.
				if (ex.Message.Contains("incorrect passphrase"))
				{
					MessageBox.Show(this, UiStrings.ChangePassOldIncorrect,
					                UiStrings.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					GuiHelper.ShowException(ex);
					GupLogger.LogException(ex);
				}
			}
		}

		/// <summary>
		/// Cancel this form.
		/// </summary>
		/// <param name="sender">Don't care.</param>
		/// <param name="e">Don't care.</param>
		private void ButtonCancel_Click(object sender, EventArgs e)
		{
			// buttonCancel also carries DialogResult.Cancel and is the form's CancelButton, so
			// pressing Escape ends up here as well.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components can be null because InitializeComponent never assigns it.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetNewPassphrase));
			this.textBoxNewPass = new System.Windows.Forms.TextBox();
			this.textBoxConfirm = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonChangePass = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.txtBoxOldPass = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBoxNewPass
			// 
			resources.ApplyResources(this.textBoxNewPass, "textBoxNewPass");
			this.textBoxNewPass.Name = "textBoxNewPass";
			this.textBoxNewPass.UseSystemPasswordChar = true;
			// 
			// textBoxConfirm
			// 
			resources.ApplyResources(this.textBoxConfirm, "textBoxConfirm");
			this.textBoxConfirm.Name = "textBoxConfirm";
			this.textBoxConfirm.UseSystemPasswordChar = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// buttonChangePass
			// 
			resources.ApplyResources(this.buttonChangePass, "buttonChangePass");
			this.buttonChangePass.Name = "buttonChangePass";
			this.buttonChangePass.UseVisualStyleBackColor = true;
			this.buttonChangePass.Click += new System.EventHandler(this.ButtonChangePass_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// txtBoxOldPass
			// 
			resources.ApplyResources(this.txtBoxOldPass, "txtBoxOldPass");
			this.txtBoxOldPass.Name = "txtBoxOldPass";
			this.txtBoxOldPass.UseSystemPasswordChar = true;
			// 
			// GetNewPassphrase
			// 
			this.AcceptButton = this.buttonChangePass;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ControlBox = false;
			this.Controls.Add(this.txtBoxOldPass);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonChangePass);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxConfirm);
			this.Controls.Add(this.textBoxNewPass);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GetNewPassphrase";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
