/*
 * Collects a name and an optional e-mail address and adds them as a new user ID to the key passed
 * in. The OK handler runs its checks in a fixed order and stops at the first failure with a
 * message box, leaving the dialog open. Only on success does it set DialogResult.OK and close.
 * Passphrase failures and other exceptions are reported in place, so the user can correct the
 * input and press OK again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.GPGWrapper;
using Belviren.Tools;
using Belviren.Tools.Logging;

namespace Belviren.KeyManagement
{
    /// <summary>
    /// This class adds an identity to a key
    /// </summary>
    public class AddIdentityDialog : Form
    {
        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>
        public AddIdentityDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key">Primary key</param>
        public AddIdentityDialog(PrimaryPublicKey key)
            : this()
        {
            // The OK handler reads this key's Fingerprint, so only a dialog built through this
            // constructor can add an identity.
            _key = key;
        }
        #endregion

        #region Event handler
        /// <summary>
        /// Click event handler for Cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnCancel_Click(object sender, EventArgs e)
        {
            // Setting the result before closing lets the caller read Cancel after the dialog is
            // gone.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Click event handler for OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnOK_Click(object sender, EventArgs e)
        {
            // This length check runs first, which also guarantees at least one character for the
            // digit check below; for example "Bob" (3 characters) is rejected here.
            if (_tbxName.Text.Length < 5)
            {
                MessageBox.Show(UiResources.TooShortMessage(),
                                UiResources.ErrorCaption(),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return;
            }

            if (_tbxName.Text.Contains("(") || _tbxName.Text.Contains(")"))
            {
                MessageBox.Show(UiResources.InvalidCharactersMessage(),
                                UiResources.ErrorCaption(),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return;
            }

            // Indexing Text[0] cannot fail here because names shorter than five characters were
            // already rejected; "1Alice" passes the two checks above and stops here.
            if (char.IsDigit(_tbxName.Text[0]))
            {
                MessageBox.Show(UiResources.DigitStartMessage(),
                                UiResources.ErrorCaption(),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return;
            }

            string email = _tbxEmail.Text;
            // An empty address is accepted only after the user answers Yes; any other answer
            // returns and keeps the dialog open.
            if (string.IsNullOrEmpty(email))
            {
                if (DialogResult.Yes != 
                    MessageBox.Show(this, 
                        UiResources.NoEmailConfirmMessage(), 
                        UiResources.WarningCaption(), 
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning))
                {
                    return;
                }
            }
            else if ( !GupString.IsValidEmail(email) && 
                    DialogResult.Yes != MessageBox.Show(this, 
                        UiResources.InvalidEmailConfirmMessage(), 
                        UiResources.WarningCaption(), 
                        MessageBoxButtons.YesNo, 
                        MessageBoxIcon.Warning))
            {
                // Because && short-circuits, this warning appears only for a non-empty address
                // that fails IsValidEmail; answering Yes falls through and the address is stored
                // as typed.
                return;
            }

            try
            {
                // Name and e-mail text are passed unchanged, so an empty e-mail confirmed above
                // reaches AddUserID as an empty string.
                GnuPG.AddUserID(_key.Fingerprint, _tbxName.Text, _tbxEmail.Text, null);
                MessageBox.Show(UiResources.IdentityAddedMessage(),
                                UiResources.SuccessCaption(),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (GnuPGPassphraseException)
            {
                // The dialog stays open with DialogResult unchanged, so the user can retry after a
                // passphrase failure.
                MessageBox.Show(this,
                                UiResources.PassphraseErrorMessage(),
                                UiResources.ErrorCaption(),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
            catch(Exception ex)
            {
                // Any other failure is logged before the generic message is shown, and the dialog
                // also stays open.
                GupLogger.LogException(ex, true, false);
                MessageBox.Show(UiResources.UnexpectedErrorMessage(),
                                UiResources.ErrorCaption(),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Methoden
        /// <summary>
        /// This method disposes the registered components
        /// </summary>
        /// <param name="disposing">If true do dispose</param>
        protected override void Dispose(bool disposing)
        {
            // The null check lets disposal go on when no component container was created;
            // base.Dispose then disposes the controls added to Controls.
            if (disposing && (_components != null))
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize the GUI
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources =
                new ComponentResourceManager(typeof (AddIdentityDialog));
            _cmdCancel = new Button();
            _cmdOK = new Button();
            _lblName = new Label();
            _tbxName = new TextBox();
            _tbxEmail = new TextBox();
            _lblEmail = new Label();
            SuspendLayout();
            // 
            // _cmdCancel
            // 
            resources.ApplyResources(_cmdCancel, "_cmdCancel");
            _cmdCancel.DialogResult = DialogResult.Cancel;
            _cmdCancel.Name = "_cmdCancel";
            _cmdCancel.UseVisualStyleBackColor = true;
            _cmdCancel.Click += new EventHandler(_btnCancel_Click);
            // 
            // _cmdOK
            // 
            resources.ApplyResources(_cmdOK, "_cmdOK");
            _cmdOK.Name = "_cmdOK";
            _cmdOK.UseVisualStyleBackColor = true;
            _cmdOK.Click += new EventHandler(_btnOK_Click);
            // 
            // _lblName
            // 
            resources.ApplyResources(_lblName, "_lblName");
            _lblName.Name = "_lblName";
            // 
            // _tbxName
            // 
            resources.ApplyResources(_tbxName, "_tbxName");
            _tbxName.Name = "_tbxName";
            // 
            // _tbxEmail
            // 
            resources.ApplyResources(_tbxEmail, "_tbxEmail");
            _tbxEmail.Name = "_tbxEmail";
            // 
            // _lblEmail
            // 
            resources.ApplyResources(_lblEmail, "_lblEmail");
            _lblEmail.Name = "_lblEmail";
            // 
            // AddIdentityDialog
            // 
            AcceptButton = _cmdOK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _cmdCancel;
            Controls.Add(_tbxEmail);
            Controls.Add(_lblEmail);
            Controls.Add(_tbxName);
            Controls.Add(_lblName);
            Controls.Add(_cmdOK);
            Controls.Add(_cmdCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddIdentityDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Attributes
        private PrimaryPublicKey _key;
        #endregion

        #region Attributes that could not be placed in other regions
        private IContainer _components;
        private Button _cmdCancel;
        private Button _cmdOK;
        private Label _lblName;
        private TextBox _tbxName;
        private TextBox _tbxEmail;
        private Label _lblEmail;
        #endregion
    }
}
