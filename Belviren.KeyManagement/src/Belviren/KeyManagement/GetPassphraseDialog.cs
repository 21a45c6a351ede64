/*
 * Collects a passphrase and a cache lifetime in seconds, and hands both back through internal
 * fields once OK is clicked. The expire box accepts only non-negative integers when focus leaves
 * it, and it is enabled only while the remember box is ticked. On OK the number becomes a signed
 * value: the typed value when remembering, and always a negative value otherwise, so the sign
 * carries the remember choice. Cancel clears Passphrase and ends the dialog with Abort.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Belviren.KeyManagement
{
	/// <summary>
	/// Provides a box that gets a passphrase and if they want to keep that passphrase
	/// in gpg-agent.
	/// </summary>
	public class GetPassphraseDialog : Form
	{
		/// <summary>
		/// Holds the passphrase from this dialog box on OK.
		/// </summary>
		internal string Passphrase;
		/// <summary>
		/// The expiration time in seconds. This value is from the textBoxExpire on close.
		/// </summary>
		internal int ExpirationTime;
		/// <summary>
		/// Last expire text accepted on Leave; it is restored when the user types something
		/// invalid.
		/// </summary>
		private string mLastExpiration = "-5";

		private IContainer components;
		private Label label2;
		private TextBox textBoxPassphrase;
		private Button buttonPassOk;
		private Button buttonPassCancel;
		private CheckBox checkBoxRemember;
		private Label label3;
		private TextBox textBoxExpire;
		private Label label1;

		/// <summary>
		/// Gets the user's passphrase for their key.
		/// </summary>
		public GetPassphraseDialog()
		{
			InitializeComponent();
			mLastExpiration = textBoxExpire.Text;
		}

		/// <summary>
		/// The okay button was pressed so parse through the data in the boxes, assign the expiration, and return.
		/// </summary>
		/// <param name="sender">Don't care.</param>
		/// <param name="e">Don't care.</param>
		private void BPassOk_Click(object sender, EventArgs e)
		{
			Passphrase = textBoxPassphrase.Text;
			// Empty or unparsable text leaves ExpirationTime at 0, because TryParse writes 0 on
			// failure.
			Int32.TryParse(textBoxExpire.Text, out ExpirationTime);

			// Without remembering, "300" becomes -300, "-7" stays -7, and 0 or unparsable text
			// becomes -5, so the result is always negative. With remembering, the parsed value is
			// kept as is; for example, "300" stays 300.
			if (!checkBoxRemember.Checked) // dont remember
			{
				if (ExpirationTime == 0) // off flag
				{
					ExpirationTime = -5;
				}
				ExpirationTime = ExpirationTime < 0 ? ExpirationTime : -ExpirationTime;
			}
			// Setting DialogResult on a modal form closes it; the caller reads Passphrase and
			// ExpirationTime afterwards.
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Cancel the box and return to the caller.
		/// </summary>
		/// <param name="sender">Don't care.</param>
		/// <param name="e">Don't care.</param>
		private void BPassCancel_Click(object sender, EventArgs e)
		{
			Passphrase = null;
			// The button's designer DialogResult is Cancel, but this handler runs after that is
			// applied and replaces it with Abort.
			DialogResult = DialogResult.Abort;
		}


		/// <summary>
		/// Set or unset the expiration label.
		/// </summary>
		/// <param name="sender">Don't care.</param>
		/// <param name="e">Don't care.</param>
		private void CheckBoxRemember_CheckedChanged(object sender, EventArgs e)
		{
			// Unticking keeps the typed number; OK then makes it negative instead of discarding
			// it.
			textBoxExpire.Enabled = checkBoxRemember.Checked;
		}

		/// <summary>
		/// Only allow integer inputs into the dialog, and if it's bad show an error and revert to one of the good vals.
		/// </summary>
		/// <param name="sender">Don't care.</param>
		/// <param name="e">Don't care.</param>
		private void TextBoxExpire_Leave(object sender, EventArgs e)
		{
			Int32 testInt;
			// Accepts 0 and above. Input such as "abc" or "-1" puts back the previous accepted
			// text and shows an error after focus has already moved on.
			if (Int32.TryParse(textBoxExpire.Text, out testInt) && testInt >= 0)
			{
				mLastExpiration = textBoxExpire.Text;
				return;
			}

			// not correct, revert back.
			textBoxExpire.Text = mLastExpiration;
			MessageBox.Show(this, UiStrings.ExpirationTimeInvalidInteger, UiStrings.ExpirationTimeErrTitle,
			                MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Bring to front, focus, and focus textboxPassphrase when this form is shown.
		/// </summary>
		/// <param name="sender">Don't care.</param>
		/// <param name="e">Don't care.</param>
		private void GetPassphraseDialog_Shown(object sender, EventArgs e)
		{
			// The form is TopMost and has no taskbar entry; bringing it forward and focusing the
			// box puts the caret where the passphrase is typed.
			this.BringToFront();
			Activate();
			textBoxPassphrase.Focus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetPassphraseDialog));
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxPassphrase = new System.Windows.Forms.TextBox();
			this.buttonPassOk = new System.Windows.Forms.Button();
			this.buttonPassCancel = new System.Windows.Forms.Button();
			this.checkBoxRemember = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxExpire = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textBoxPassphrase
			// 
			resources.ApplyResources(this.textBoxPassphrase, "textBoxPassphrase");
			this.textBoxPassphrase.Name = "textBoxPassphrase";
			this.textBoxPassphrase.UseSystemPasswordChar = true;
			// 
			// buttonPassOk
			// 
			resources.ApplyResources(this.buttonPassOk, "buttonPassOk");
			this.buttonPassOk.Name = "buttonPassOk";
			this.buttonPassOk.UseVisualStyleBackColor = true;
			this.buttonPassOk.Click += new System.EventHandler(this.BPassOk_Click);
			// 
			// buttonPassCancel
			// 
			resources.ApplyResources(this.buttonPassCancel, "buttonPassCancel");
			this.buttonPassCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonPassCancel.Name = "buttonPassCancel";
			this.buttonPassCancel.UseVisualStyleBackColor = true;
			this.buttonPassCancel.Click += new System.EventHandler(this.BPassCancel_Click);
			// 
			// checkBoxRemember
			// 
			resources.ApplyResources(this.checkBoxRemember, "checkBoxRemember");
			this.checkBoxRemember.Checked = true;
			this.checkBoxRemember.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxRemember.Name = "checkBoxRemember";
			this.checkBoxRemember.UseVisualStyleBackColor = true;
			this.checkBoxRemember.CheckedChanged += new System.EventHandler(this.CheckBoxRemember_CheckedChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// textBoxExpire
			// 
			resources.ApplyResources(this.textBoxExpire, "textBoxExpire");
			this.textBoxExpire.Name = "textBoxExpire";
			this.textBoxExpire.Leave += new System.EventHandler(this.TextBoxExpire_Leave);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// GetPassphraseDialog
			// 
			this.AcceptButton = this.buttonPassOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonPassCancel;
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxExpire);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.checkBoxRemember);
			this.Controls.Add(this.buttonPassCancel);
			this.Controls.Add(this.buttonPassOk);
			this.Controls.Add(this.textBoxPassphrase);
			this.Controls.Add(this.label2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "GetPassphraseDialog";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Shown += new System.EventHandler(this.GetPassphraseDialog_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
