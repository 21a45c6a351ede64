/*
 * Edits multi-line text in a modal dialog and hands the accepted text back through InputText. OK
 * copies the text box into the result. Reset, after confirmation, loads the default text from
 * resources. Cancel leaves the value that was passed in, unless Reset was used.
 */
using System;
using System.Windows.Forms;

namespace Belviren.GPG4O.Main.Forms
{
    public class KeyServerView : Form
    {
        /// <summary>
        /// Changed only by the constructor, OK and Reset, so edits in the text box reach InputText
        /// only when OK is pressed.
        /// </summary>
        private string resultText;

        private System.ComponentModel.IContainer components;
        private Button okButton;
        private Button cancelButton;
        private TextBox inputTextBox;
        private Button resetButton;

        public KeyServerView(string caption, string inputText)
        {
            InitializeComponent();
            SetInputText(inputText);
            inputTextBox.Text = inputText;
            Text = caption;
        }
        private void SetInputText(string value) { resultText = value; }
        public string InputText
        {
            get { return resultText; }
        }
        private void OkButton_Click(object sender, EventArgs e) { SetInputText(inputTextBox.Text); }
        /// <summary>
        /// The confirmed reset updates InputText immediately as well as the text box. The dialog
        /// stays open for further edits.
        /// </summary>
        private void ResetButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, AppResources.aoe(), AppResources.alo(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                SetInputText(AppResources.agj());
                inputTextBox.Text = InputText;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        #region Windows Form-Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(KeyServerView));
            okButton = new Button();
            cancelButton = new Button();
            inputTextBox = new TextBox();
            resetButton = new Button();
            SuspendLayout();
            componentResourceManager.ApplyResources(okButton, StringTable.jp(951919841));
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = StringTable.jp(951919841);
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(OkButton_Click);
            componentResourceManager.ApplyResources(cancelButton, StringTable.jp(951919858));
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = StringTable.jp(951919858);
            cancelButton.UseVisualStyleBackColor = true;
            componentResourceManager.ApplyResources(inputTextBox, StringTable.jp(951919759));
            inputTextBox.Name = StringTable.jp(951919759);
            componentResourceManager.ApplyResources(resetButton, StringTable.jp(951919760));
            resetButton.Name = StringTable.jp(951919760);
            resetButton.UseVisualStyleBackColor = true;
            resetButton.Click += new EventHandler(ResetButton_Click);
            componentResourceManager.ApplyResources(this, StringTable.jp(951942252));
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(resetButton);
            Controls.Add(inputTextBox);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            MinimizeBox = false;
            Name = StringTable.jp(951919788);
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
