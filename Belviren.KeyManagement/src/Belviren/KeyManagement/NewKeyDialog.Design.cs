/*
 * Declares the controls of the new-key dialog and builds them. InitializeComponent creates every
 * control, applies localized text, size and position from the form's resources, and nests the
 * controls in panels inside a nine-row table. It wires control events to handlers in the other
 * part of the class. Layout is suspended on each container while it is being built, and each
 * container is resumed and laid out only at the end, so the tree is laid out once when it is
 * complete.
 */
namespace Belviren.KeyManagement {
   public partial class NewKeyDialog {
      /// <summary>
      ///  Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;
      /// <summary>
      /// Holds the name and e-mail text boxes with their labels. It sits in row 0 of
      /// m_MainTableLayoutPanel.
      /// </summary>
      private System.Windows.Forms.Panel m_Account;
      private System.Windows.Forms.TextBox _EmailBox;
      private System.Windows.Forms.Label _EmailAddress;
      private System.Windows.Forms.TextBox _NameBox;
      private System.Windows.Forms.Label _NameLabel;
      /// <summary>
      /// Holds the passphrase boxes, the strength bar and the criteria grid. The code-behind hides
      /// this panel when the installed GnuPG reports as 2.1.
      /// </summary>
      private System.Windows.Forms.Panel m_AccountPassword;
      private System.Windows.Forms.Label _PasswordAgainLabel;
      private System.Windows.Forms.TextBox _PasswordBox;
      private System.Windows.Forms.Label _PasswordLabel;
      /// <summary>
      /// A grid of five label and picture pairs. Pictures 0 to 3 show the evaluator's length,
      /// symbol, variation and bonus sub-scores, and picture 4 shows whether the raw passphrase
      /// length reaches 8.
      /// </summary>
      private System.Windows.Forms.TableLayoutPanel _PasswordCriteriaPanel;
      private System.Windows.Forms.PictureBox _PasswordCriteria3PictureBox;
      private System.Windows.Forms.Label _PasswordCriteria3Label;
      private System.Windows.Forms.PictureBox _PasswordCriteria2PictureBox;
      private System.Windows.Forms.Label _PasswordCriteria2Label;
      private System.Windows.Forms.PictureBox _PasswordCriteria1PictureBox;
      private System.Windows.Forms.Label _PasswordCriteria1Label;
      private System.Windows.Forms.Label _PasswordCriteria0Label;
      private System.Windows.Forms.PictureBox _PasswordCriteria0PictureBox;
      private System.Windows.Forms.Label _PasswordCriteria4Label;
      private System.Windows.Forms.PictureBox _PasswordCriteria4PictureBox;
      /// <summary>
      /// A heading bar that is shown and hidden together with m_ShowAdvanced when the advanced
      /// section is toggled.
      /// </summary>
      private GupGui.HeadingBarOld m_Options;
      /// <summary>
      /// The designer sets only MaxDate. The constructor sets MinDate to tomorrow, and
      /// m_ExpireDateCheckBox enables or disables the picker.
      /// </summary>
      private System.Windows.Forms.DateTimePicker m_ExpireDate;
      private System.Windows.Forms.CheckBox m_ExpireDateCheckBox;
      /// <summary>
      /// The advanced section, holding the expiry and the two backup options. It is visible only
      /// while m_ArrowSwitch is true.
      /// </summary>
      private System.Windows.Forms.Panel m_ShowAdvanced;
      private System.Windows.Forms.CheckBox _RevocationBackupCheckBox;
      private System.Windows.Forms.TextBox _RevocationBackupFolderPath;
      /// <summary>
      /// Rows from top: 0 account, 1 password, 2 options heading, 3 crypto type, 4 algorithm, 5
      /// curve, 6 advanced, 7 progress, 8 buttons.
      /// </summary>
      private System.Windows.Forms.TableLayoutPanel m_MainTableLayoutPanel;
      private System.Windows.Forms.Button m_GenerateButton;
      private System.Windows.Forms.Button m_CancelButton;
      /// <summary>
      /// Starts in Marquee style for single-key generation. GenerateLotOfKeys switches it to
      /// Continuous so it can count lines.
      /// </summary>
      private System.Windows.Forms.ProgressBar m_ProgressBar;
      private System.Windows.Forms.Button m_ShowAdvancedButton;
      private System.Windows.Forms.Button _RevocationBackupPathButton;
      private System.Windows.Forms.TextBox _BackupFolderPath;
      private System.Windows.Forms.Button _BackupPathButton;
      private System.Windows.Forms.CheckBox _BackupCheckBox;
      private System.Windows.Forms.Panel _AlgorithmPanel;
      private System.Windows.Forms.ComboBox _KeyLengthComboBox;
      private System.Windows.Forms.ComboBox _KeyAlgoComboBox;
      private System.Windows.Forms.Label _KeyAlgoLabel;
      private System.Windows.Forms.Label _KeyLengthLabel;
      private System.Windows.Forms.Panel _CurvePanel;
      private System.Windows.Forms.Label _CurveLabel;
      private System.Windows.Forms.FolderBrowserDialog RevocationBackupFolderBrowserDialog;
      private System.Windows.Forms.FolderBrowserDialog BackupFolderBrowserDialog;
      /// <summary>
      /// Holds the three key-type radio buttons. It is shown only when the advanced section is open
      /// and the installed GnuPG is 2.1.
      /// </summary>
      private System.Windows.Forms.Panel m_CryptoType;

      /// <summary>
      ///  Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing) {
         if (disposing && this.components != null) {
            this.components.Dispose();
         }
         // The base Form disposal also disposes the controls added to the form, so only the
         // components container needs explicit handling here.
         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

      /// <summary>
      ///  Required method for Designer support - do not modify
      ///  the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent() {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewKeyDialog));
         this.m_Account = new System.Windows.Forms.Panel();
         this._EmailBox = new System.Windows.Forms.TextBox();
         this._EmailAddress = new System.Windows.Forms.Label();
         this._NameBox = new System.Windows.Forms.TextBox();
         this._NameLabel = new System.Windows.Forms.Label();
         this.m_AccountPassword = new System.Windows.Forms.Panel();
         this._PasswordScorePanel = new System.Windows.Forms.Panel();
         this._PasswordScoreLabel = new System.Windows.Forms.Label();
         this._MatchingPasswordsPanel = new System.Windows.Forms.Panel();
         this._PasswordAgainBox = new System.Windows.Forms.TextBox();
         this._PasswordCriteriaPanel = new System.Windows.Forms.TableLayoutPanel();
         this._PasswordCriteria3PictureBox = new System.Windows.Forms.PictureBox();
         this._PasswordCriteria3Label = new System.Windows.Forms.Label();
         this._PasswordCriteria2PictureBox = new System.Windows.Forms.PictureBox();
         this._PasswordCriteria2Label = new System.Windows.Forms.Label();
         this._PasswordCriteria1PictureBox = new System.Windows.Forms.PictureBox();
         this._PasswordCriteria1Label = new System.Windows.Forms.Label();
         this._PasswordCriteria0Label = new System.Windows.Forms.Label();
         this._PasswordCriteria0PictureBox = new System.Windows.Forms.PictureBox();
         this._PasswordCriteria4Label = new System.Windows.Forms.Label();
         this._PasswordCriteria4PictureBox = new System.Windows.Forms.PictureBox();
         this._PasswordAgainLabel = new System.Windows.Forms.Label();
         this._PasswordBox = new System.Windows.Forms.TextBox();
         this._PasswordLabel = new System.Windows.Forms.Label();
         this.m_ExpireDate = new System.Windows.Forms.DateTimePicker();
         this.m_ExpireDateCheckBox = new System.Windows.Forms.CheckBox();
         this.m_ShowAdvanced = new System.Windows.Forms.Panel();
         this._BackupIconPictureBox = new System.Windows.Forms.PictureBox();
         this._BackupPathButton = new System.Windows.Forms.Button();
         this._BackupFolderPath = new System.Windows.Forms.TextBox();
         this._RevocationBackupPathButton = new System.Windows.Forms.Button();
         this._RevocationBackupFolderPath = new System.Windows.Forms.TextBox();
         this._RevocationBackupCheckBox = new System.Windows.Forms.CheckBox();
         this._BackupCheckBox = new System.Windows.Forms.CheckBox();
         this.m_MainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this._AlgorithmPanel = new System.Windows.Forms.Panel();
         this._KeyLengthComboBox = new System.Windows.Forms.ComboBox();
         this._KeyAlgoComboBox = new System.Windows.Forms.ComboBox();
         this._KeyAlgoLabel = new System.Windows.Forms.Label();
         this._KeyLengthLabel = new System.Windows.Forms.Label();
         this.m_CryptoType = new System.Windows.Forms.Panel();
         this._CryptoRSAdsaRadioButton = new System.Windows.Forms.RadioButton();
         this._CryproCurveRadioButton = new System.Windows.Forms.RadioButton();
         this._CryptoRSAOnlyRadioButton = new System.Windows.Forms.RadioButton();
         this.m_Options = new GupGui.HeadingBarOld();
         this._BottomPanel = new System.Windows.Forms.Panel();
         this.m_ShowAdvancedButton = new System.Windows.Forms.Button();
         this.m_CancelButton = new System.Windows.Forms.Button();
         this.m_GenerateButton = new System.Windows.Forms.Button();
         this._CurvePanel = new System.Windows.Forms.Panel();
         this._CurveComboBox = new System.Windows.Forms.ComboBox();
         this._CurveLabel = new System.Windows.Forms.Label();
         this.m_ProgressBar = new System.Windows.Forms.ProgressBar();
         this.RevocationBackupFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
         this.BackupFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
         this.m_Account.SuspendLayout();
         this.m_AccountPassword.SuspendLayout();
         this._MatchingPasswordsPanel.SuspendLayout();
         this._PasswordCriteriaPanel.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this._PasswordCriteria3PictureBox)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this._PasswordCriteria2PictureBox)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this._PasswordCriteria1PictureBox)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this._PasswordCriteria0PictureBox)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this._PasswordCriteria4PictureBox)).BeginInit();
         this.m_ShowAdvanced.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this._BackupIconPictureBox)).BeginInit();
         this.m_MainTableLayoutPanel.SuspendLayout();
         this._AlgorithmPanel.SuspendLayout();
         this.m_CryptoType.SuspendLayout();
         this._BottomPanel.SuspendLayout();
         this._CurvePanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // m_Account
         // 
         resources.ApplyResources(this.m_Account, "m_Account");
         this.m_Account.Controls.Add(this._EmailBox);
         this.m_Account.Controls.Add(this._EmailAddress);
         this.m_Account.Controls.Add(this._NameBox);
         this.m_Account.Controls.Add(this._NameLabel);
         this.m_Account.Name = "m_Account";
         // 
         // _EmailBox
         // 
         resources.ApplyResources(this._EmailBox, "_EmailBox");
         this._EmailBox.Name = "_EmailBox";
         // 
         // _EmailAddress
         // 
         resources.ApplyResources(this._EmailAddress, "_EmailAddress");
         this._EmailAddress.Name = "_EmailAddress";
         // 
         // _NameBox
         // 
         resources.ApplyResources(this._NameBox, "_NameBox");
         this._NameBox.Name = "_NameBox";
         // 
         // _NameLabel
         // 
         resources.ApplyResources(this._NameLabel, "_NameLabel");
         this._NameLabel.Name = "_NameLabel";
         // 
         // m_AccountPassword
         // 
         resources.ApplyResources(this.m_AccountPassword, "m_AccountPassword");
         this.m_AccountPassword.Controls.Add(this._PasswordScorePanel);
         this.m_AccountPassword.Controls.Add(this._PasswordScoreLabel);
         this.m_AccountPassword.Controls.Add(this._MatchingPasswordsPanel);
         this.m_AccountPassword.Controls.Add(this._PasswordCriteriaPanel);
         this.m_AccountPassword.Controls.Add(this._PasswordAgainLabel);
         this.m_AccountPassword.Controls.Add(this._PasswordBox);
         this.m_AccountPassword.Controls.Add(this._PasswordLabel);
         this.m_AccountPassword.Name = "m_AccountPassword";
         // 
         // _PasswordScorePanel
         // 
         resources.ApplyResources(this._PasswordScorePanel, "_PasswordScorePanel");
         this._PasswordScorePanel.BackColor = System.Drawing.SystemColors.Control;
         this._PasswordScorePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this._PasswordScorePanel.Name = "_PasswordScorePanel";
         this._PasswordScorePanel.Paint += new System.Windows.Forms.PaintEventHandler(this.PasswordStrengthPanel_Paint);
         // 
         // _PasswordScoreLabel
         // 
         resources.ApplyResources(this._PasswordScoreLabel, "_PasswordScoreLabel");
         this._PasswordScoreLabel.Name = "_PasswordScoreLabel";
         // 
         // _MatchingPasswordsPanel
         // 
         resources.ApplyResources(this._MatchingPasswordsPanel, "_MatchingPasswordsPanel");
         this._MatchingPasswordsPanel.Controls.Add(this._PasswordAgainBox);
         this._MatchingPasswordsPanel.Name = "_MatchingPasswordsPanel";
         this._MatchingPasswordsPanel.TabStop = true;
         // 
         // _PasswordAgainBox
         // 
         resources.ApplyResources(this._PasswordAgainBox, "_PasswordAgainBox");
         this._PasswordAgainBox.Name = "_PasswordAgainBox";
         this._PasswordAgainBox.UseSystemPasswordChar = true;
         this._PasswordAgainBox.TextChanged += new System.EventHandler(this.PasswordAgainTextBox_TextChanged);
         // 
         // _PasswordCriteriaPanel
         // 
         resources.ApplyResources(this._PasswordCriteriaPanel, "_PasswordCriteriaPanel");
         this._PasswordCriteriaPanel.Controls.Add(this._PasswordCriteria3PictureBox, 1, 1);
         this._PasswordCriteriaPanel.Controls.Add(this._PasswordCriteria3Label, 0, 1);
         this._PasswordCriteriaPanel.Controls.Add(this._PasswordCriteria2PictureBox, 3, 0);
         this._PasswordCriteriaPanel.Controls.Add(this._PasswordCriteria2Label, 2, 0);
         this._PasswordCriteriaPanel.Controls.Add(this._PasswordCriteria1PictureBox, 1, 0);
         this._PasswordCriteriaPanel.Controls.Add(this._PasswordCriteria1Label, 0, 0);
         this._PasswordCriteriaPanel.Controls.Add(this._PasswordCriteria0Label, 2, 1);
         this._PasswordCriteriaPanel.Controls.Add(this._PasswordCriteria0PictureBox, 3, 1);
         this._PasswordCriteriaPanel.Controls.Add(this._PasswordCriteria4Label, 4, 0);
         this._PasswordCriteriaPanel.Controls.Add(this._PasswordCriteria4PictureBox, 5, 0);
         this._PasswordCriteriaPanel.Name = "_PasswordCriteriaPanel";
         // 
         // _PasswordCriteria3PictureBox
         // 
         resources.ApplyResources(this._PasswordCriteria3PictureBox, "_PasswordCriteria3PictureBox");
         this._PasswordCriteria3PictureBox.Name = "_PasswordCriteria3PictureBox";
         this._PasswordCriteria3PictureBox.TabStop = false;
         // 
         // _PasswordCriteria3Label
         // 
         resources.ApplyResources(this._PasswordCriteria3Label, "_PasswordCriteria3Label");
         this._PasswordCriteria3Label.Name = "_PasswordCriteria3Label";
         // 
         // _PasswordCriteria2PictureBox
         // 
         resources.ApplyResources(this._PasswordCriteria2PictureBox, "_PasswordCriteria2PictureBox");
         this._PasswordCriteria2PictureBox.Name = "_PasswordCriteria2PictureBox";
         this._PasswordCriteria2PictureBox.TabStop = false;
         // 
         // _PasswordCriteria2Label
         // 
         resources.ApplyResources(this._PasswordCriteria2Label, "_PasswordCriteria2Label");
         this._PasswordCriteria2Label.Name = "_PasswordCriteria2Label";
         // 
         // _PasswordCriteria1PictureBox
         // 
         resources.ApplyResources(this._PasswordCriteria1PictureBox, "_PasswordCriteria1PictureBox");
         this._PasswordCriteria1PictureBox.Name = "_PasswordCriteria1PictureBox";
         this._PasswordCriteria1PictureBox.TabStop = false;
         // 
         // _PasswordCriteria1Label
         // 
         resources.ApplyResources(this._PasswordCriteria1Label, "_PasswordCriteria1Label");
         this._PasswordCriteria1Label.Name = "_PasswordCriteria1Label";
         // 
         // _PasswordCriteria0Label
         // 
         resources.ApplyResources(this._PasswordCriteria0Label, "_PasswordCriteria0Label");
         this._PasswordCriteria0Label.Name = "_PasswordCriteria0Label";
         // 
         // _PasswordCriteria0PictureBox
         // 
         resources.ApplyResources(this._PasswordCriteria0PictureBox, "_PasswordCriteria0PictureBox");
         this._PasswordCriteria0PictureBox.Name = "_PasswordCriteria0PictureBox";
         this._PasswordCriteria0PictureBox.TabStop = false;
         // 
         // _PasswordCriteria4Label
         // 
         resources.ApplyResources(this._PasswordCriteria4Label, "_PasswordCriteria4Label");
         this._PasswordCriteria4Label.Name = "_PasswordCriteria4Label";
         // 
         // _PasswordCriteria4PictureBox
         // 
         resources.ApplyResources(this._PasswordCriteria4PictureBox, "_PasswordCriteria4PictureBox");
         this._PasswordCriteria4PictureBox.Name = "_PasswordCriteria4PictureBox";
         this._PasswordCriteria4PictureBox.TabStop = false;
         // 
         // _PasswordAgainLabel
         // 
         resources.ApplyResources(this._PasswordAgainLabel, "_PasswordAgainLabel");
         this._PasswordAgainLabel.Name = "_PasswordAgainLabel";
         // 
         // _PasswordBox
         // 
         resources.ApplyResources(this._PasswordBox, "_PasswordBox");
         this._PasswordBox.Name = "_PasswordBox";
         this._PasswordBox.UseSystemPasswordChar = true;
         this._PasswordBox.TextChanged += new System.EventHandler(this.PasswordTextBox_TextChanged);
         // 
         // _PasswordLabel
         // 
         resources.ApplyResources(this._PasswordLabel, "_PasswordLabel");
         this._PasswordLabel.Name = "_PasswordLabel";
         // 
         // m_ExpireDate
         // 
         resources.ApplyResources(this.m_ExpireDate, "m_ExpireDate");
         this.m_ExpireDate.MaxDate = new System.DateTime(2105, 12, 31, 0, 0, 0, 0);
         this.m_ExpireDate.Name = "m_ExpireDate";
         // 
         // m_ExpireDateCheckBox
         // 
         resources.ApplyResources(this.m_ExpireDateCheckBox, "m_ExpireDateCheckBox");
         this.m_ExpireDateCheckBox.Name = "m_ExpireDateCheckBox";
         this.m_ExpireDateCheckBox.UseVisualStyleBackColor = true;
         this.m_ExpireDateCheckBox.CheckedChanged += new System.EventHandler(this.ExpireDateCheckBox_CheckedChanged);
         // 
         // m_ShowAdvanced
         // 
         resources.ApplyResources(this.m_ShowAdvanced, "m_ShowAdvanced");
         this.m_ShowAdvanced.Controls.Add(this._BackupIconPictureBox);
         this.m_ShowAdvanced.Controls.Add(this.m_ExpireDate);
         this.m_ShowAdvanced.Controls.Add(this._BackupPathButton);
         this.m_ShowAdvanced.Controls.Add(this.m_ExpireDateCheckBox);
         this.m_ShowAdvanced.Controls.Add(this._BackupFolderPath);
         this.m_ShowAdvanced.Controls.Add(this._RevocationBackupPathButton);
         this.m_ShowAdvanced.Controls.Add(this._RevocationBackupFolderPath);
         this.m_ShowAdvanced.Controls.Add(this._RevocationBackupCheckBox);
         this.m_ShowAdvanced.Controls.Add(this._BackupCheckBox);
         this.m_ShowAdvanced.Name = "m_ShowAdvanced";
         // 
         // _BackupIconPictureBox
         // 
         resources.ApplyResources(this._BackupIconPictureBox, "_BackupIconPictureBox");
         this._BackupIconPictureBox.Image = UiResources.ResourceImage42();
         this._BackupIconPictureBox.Name = "_BackupIconPictureBox";
         this._BackupIconPictureBox.TabStop = false;
         this._BackupIconPictureBox.Click += new System.EventHandler(this.AdvancedHelpingPictureBox_Click);
         // 
         // _BackupPathButton
         // 
         resources.ApplyResources(this._BackupPathButton, "_BackupPathButton");
         this._BackupPathButton.Name = "_BackupPathButton";
         this._BackupPathButton.UseVisualStyleBackColor = true;
         this._BackupPathButton.Click += new System.EventHandler(this.BackupPathButton_Click);
         // 
         // _BackupFolderPath
         // 
         resources.ApplyResources(this._BackupFolderPath, "_BackupFolderPath");
         this._BackupFolderPath.Name = "_BackupFolderPath";
         // 
         // _RevocationBackupPathButton
         // 
         resources.ApplyResources(this._RevocationBackupPathButton, "_RevocationBackupPathButton");
         this._RevocationBackupPathButton.Name = "_RevocationBackupPathButton";
         this._RevocationBackupPathButton.UseVisualStyleBackColor = true;
         this._RevocationBackupPathButton.Click += new System.EventHandler(this.RevocationBackupPathButton_Click);
         // 
         // _RevocationBackupFolderPath
         // 
         resources.ApplyResources(this._RevocationBackupFolderPath, "_RevocationBackupFolderPath");
         this._RevocationBackupFolderPath.Name = "_RevocationBackupFolderPath";
         // 
         // _RevocationBackupCheckBox
         // 
         resources.ApplyResources(this._RevocationBackupCheckBox, "_RevocationBackupCheckBox");
         this._RevocationBackupCheckBox.Name = "_RevocationBackupCheckBox";
         this._RevocationBackupCheckBox.UseVisualStyleBackColor = true;
         this._RevocationBackupCheckBox.CheckedChanged += new System.EventHandler(this.RevocationBackupCheckBox_CheckedChanged);
         // 
         // _BackupCheckBox
         // 
         resources.ApplyResources(this._BackupCheckBox, "_BackupCheckBox");
         this._BackupCheckBox.Name = "_BackupCheckBox";
         this._BackupCheckBox.UseVisualStyleBackColor = true;
         this._BackupCheckBox.CheckedChanged += new System.EventHandler(this.BackupCheckBox_CheckedChanged);
         // 
         // m_MainTableLayoutPanel
         // 
         resources.ApplyResources(this.m_MainTableLayoutPanel, "m_MainTableLayoutPanel");
         this.m_MainTableLayoutPanel.Controls.Add(this._AlgorithmPanel, 0, 4);
         this.m_MainTableLayoutPanel.Controls.Add(this.m_CryptoType, 0, 3);
         this.m_MainTableLayoutPanel.Controls.Add(this.m_ShowAdvanced, 0, 6);
         this.m_MainTableLayoutPanel.Controls.Add(this.m_Account, 0, 0);
         this.m_MainTableLayoutPanel.Controls.Add(this.m_AccountPassword, 0, 1);
         this.m_MainTableLayoutPanel.Controls.Add(this.m_Options, 0, 2);
         this.m_MainTableLayoutPanel.Controls.Add(this._BottomPanel, 0, 8);
         this.m_MainTableLayoutPanel.Controls.Add(this._CurvePanel, 0, 5);
         this.m_MainTableLayoutPanel.Controls.Add(this.m_ProgressBar, 0, 7);
         this.m_MainTableLayoutPanel.Name = "m_MainTableLayoutPanel";
         // 
         // _AlgorithmPanel
         // 
         resources.ApplyResources(this._AlgorithmPanel, "_AlgorithmPanel");
         this._AlgorithmPanel.Controls.Add(this._KeyLengthComboBox);
         this._AlgorithmPanel.Controls.Add(this._KeyAlgoComboBox);
         this._AlgorithmPanel.Controls.Add(this._KeyAlgoLabel);
         this._AlgorithmPanel.Controls.Add(this._KeyLengthLabel);
         this._AlgorithmPanel.Name = "_AlgorithmPanel";
         // 
         // _KeyLengthComboBox
         // 
         resources.ApplyResources(this._KeyLengthComboBox, "_KeyLengthComboBox");
         this._KeyLengthComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this._KeyLengthComboBox.FormattingEnabled = true;
         this._KeyLengthComboBox.Items.AddRange(new object[] {
            resources.GetString("_KeyLengthComboBox.Items"),
            resources.GetString("_KeyLengthComboBox.Items1"),
            resources.GetString("_KeyLengthComboBox.Items2")});
         this._KeyLengthComboBox.Name = "_KeyLengthComboBox";
         // 
         // _KeyAlgoComboBox
         // 
         resources.ApplyResources(this._KeyAlgoComboBox, "_KeyAlgoComboBox");
         this._KeyAlgoComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this._KeyAlgoComboBox.FormattingEnabled = true;
         this._KeyAlgoComboBox.Items.AddRange(new object[] {
            resources.GetString("_KeyAlgoComboBox.Items"),
            resources.GetString("_KeyAlgoComboBox.Items1")});
         this._KeyAlgoComboBox.Name = "_KeyAlgoComboBox";
         this._KeyAlgoComboBox.SelectedIndexChanged += new System.EventHandler(this.KeyAlgoComboBox_SelectedIndexChanged);
         // 
         // _KeyAlgoLabel
         // 
         resources.ApplyResources(this._KeyAlgoLabel, "_KeyAlgoLabel");
         this._KeyAlgoLabel.Name = "_KeyAlgoLabel";
         // 
         // _KeyLengthLabel
         // 
         resources.ApplyResources(this._KeyLengthLabel, "_KeyLengthLabel");
         this._KeyLengthLabel.Name = "_KeyLengthLabel";
         // 
         // m_CryptoType
         // 
         resources.ApplyResources(this.m_CryptoType, "m_CryptoType");
         this.m_CryptoType.Controls.Add(this._CryptoRSAdsaRadioButton);
         this.m_CryptoType.Controls.Add(this._CryproCurveRadioButton);
         this.m_CryptoType.Controls.Add(this._CryptoRSAOnlyRadioButton);
         this.m_CryptoType.Name = "m_CryptoType";
         // 
         // _CryptoRSAdsaRadioButton
         // 
         resources.ApplyResources(this._CryptoRSAdsaRadioButton, "_CryptoRSAdsaRadioButton");
         this._CryptoRSAdsaRadioButton.Name = "_CryptoRSAdsaRadioButton";
         this._CryptoRSAdsaRadioButton.TabStop = true;
         this._CryptoRSAdsaRadioButton.UseVisualStyleBackColor = true;
         this._CryptoRSAdsaRadioButton.CheckedChanged += new System.EventHandler(this.CryptoType_CheckedChanged);
         // 
         // _CryproCurveRadioButton
         // 
         resources.ApplyResources(this._CryproCurveRadioButton, "_CryproCurveRadioButton");
         this._CryproCurveRadioButton.Name = "_CryproCurveRadioButton";
         this._CryproCurveRadioButton.TabStop = true;
         this._CryproCurveRadioButton.UseVisualStyleBackColor = true;
         this._CryproCurveRadioButton.CheckedChanged += new System.EventHandler(this.CryptoType_CheckedChanged);
         // 
         // _CryptoRSAOnlyRadioButton
         // 
         resources.ApplyResources(this._CryptoRSAOnlyRadioButton, "_CryptoRSAOnlyRadioButton");
         this._CryptoRSAOnlyRadioButton.Checked = true;
         this._CryptoRSAOnlyRadioButton.Name = "_CryptoRSAOnlyRadioButton";
         this._CryptoRSAOnlyRadioButton.TabStop = true;
         this._CryptoRSAOnlyRadioButton.UseVisualStyleBackColor = true;
         this._CryptoRSAOnlyRadioButton.CheckedChanged += new System.EventHandler(this.CryptoType_CheckedChanged);
         // 
         // m_Options
         // 
         resources.ApplyResources(this.m_Options, "m_Options");
         this.m_Options.IsEnlargeAble = false;
         this.m_Options.IsEnlarged = false;
         this.m_Options.LineColor = System.Drawing.Color.DarkGray;
         this.m_Options.Name = "m_Options";
         this.m_Options.TabStop = false;
         // 
         // _BottomPanel
         // 
         resources.ApplyResources(this._BottomPanel, "_BottomPanel");
         this._BottomPanel.Controls.Add(this.m_ShowAdvancedButton);
         this._BottomPanel.Controls.Add(this.m_CancelButton);
         this._BottomPanel.Controls.Add(this.m_GenerateButton);
         this._BottomPanel.Name = "_BottomPanel";
         // 
         // m_ShowAdvancedButton
         // 
         resources.ApplyResources(this.m_ShowAdvancedButton, "m_ShowAdvancedButton");
         this.m_ShowAdvancedButton.FlatAppearance.BorderSize = 0;
         this.m_ShowAdvancedButton.Image = UiResources.ResourceImage20();
         this.m_ShowAdvancedButton.Name = "m_ShowAdvancedButton";
         this.m_ShowAdvancedButton.UseVisualStyleBackColor = true;
         this.m_ShowAdvancedButton.Click += new System.EventHandler(this.ShowAdvancedButton_Click);
         // 
         // m_CancelButton
         // 
         resources.ApplyResources(this.m_CancelButton, "m_CancelButton");
         this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.m_CancelButton.Name = "m_CancelButton";
         this.m_CancelButton.UseVisualStyleBackColor = true;
         // 
         // m_GenerateButton
         // 
         resources.ApplyResources(this.m_GenerateButton, "m_GenerateButton");
         this.m_GenerateButton.Name = "m_GenerateButton";
         this.m_GenerateButton.UseVisualStyleBackColor = true;
         this.m_GenerateButton.Click += new System.EventHandler(this.GenerateButton_Click);
         // 
         // _CurvePanel
         // 
         resources.ApplyResources(this._CurvePanel, "_CurvePanel");
         this._CurvePanel.Controls.Add(this._CurveComboBox);
         this._CurvePanel.Controls.Add(this._CurveLabel);
         this._CurvePanel.Name = "_CurvePanel";
         // 
         // _CurveComboBox
         // 
         resources.ApplyResources(this._CurveComboBox, "_CurveComboBox");
         this._CurveComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this._CurveComboBox.FormattingEnabled = true;
         this._CurveComboBox.Name = "_CurveComboBox";
         // 
         // _CurveLabel
         // 
         resources.ApplyResources(this._CurveLabel, "_CurveLabel");
         this._CurveLabel.Name = "_CurveLabel";
         // 
         // m_ProgressBar
         // 
         resources.ApplyResources(this.m_ProgressBar, "m_ProgressBar");
         this.m_ProgressBar.Name = "m_ProgressBar";
         this.m_ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
         // 
         // RevocationBackupFolderBrowserDialog
         // 
         resources.ApplyResources(this.RevocationBackupFolderBrowserDialog, "RevocationBackupFolderBrowserDialog");
         // 
         // BackupFolderBrowserDialog
         // 
         resources.ApplyResources(this.BackupFolderBrowserDialog, "BackupFolderBrowserDialog");
         // 
         // NewKeyDialog
         // 
         this.AcceptButton = this.m_GenerateButton;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.m_CancelButton;
         this.Controls.Add(this.m_MainTableLayoutPanel);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "NewKeyDialog";
         this.ShowInTaskbar = false;
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewKeyDialog_FormClosing);
         this.m_Account.ResumeLayout(false);
         this.m_Account.PerformLayout();
         this.m_AccountPassword.ResumeLayout(false);
         this.m_AccountPassword.PerformLayout();
         this._MatchingPasswordsPanel.ResumeLayout(false);
         this._MatchingPasswordsPanel.PerformLayout();
         this._PasswordCriteriaPanel.ResumeLayout(false);
         this._PasswordCriteriaPanel.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this._PasswordCriteria3PictureBox)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this._PasswordCriteria2PictureBox)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this._PasswordCriteria1PictureBox)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this._PasswordCriteria0PictureBox)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this._PasswordCriteria4PictureBox)).EndInit();
         this.m_ShowAdvanced.ResumeLayout(false);
         this.m_ShowAdvanced.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this._BackupIconPictureBox)).EndInit();
         this.m_MainTableLayoutPanel.ResumeLayout(false);
         this.m_MainTableLayoutPanel.PerformLayout();
         this._AlgorithmPanel.ResumeLayout(false);
         this._AlgorithmPanel.PerformLayout();
         this.m_CryptoType.ResumeLayout(false);
         this.m_CryptoType.PerformLayout();
         this._BottomPanel.ResumeLayout(false);
         this._BottomPanel.PerformLayout();
         this._CurvePanel.ResumeLayout(false);
         this._CurvePanel.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      #endregion

      /// <summary>
      /// Painted by PasswordStrengthPanel_Paint, which colours only the width stored in
      /// m_StrengthWidth.
      /// </summary>
      private System.Windows.Forms.Panel _PasswordScorePanel;
      private System.Windows.Forms.Label _PasswordScoreLabel;
      /// <summary>
      /// Wraps the confirmation box. PasswordMatchingPanelColoring sets this panel's background to
      /// show whether the two passphrases match.
      /// </summary>
      private System.Windows.Forms.Panel _MatchingPasswordsPanel;
      private System.Windows.Forms.TextBox _PasswordAgainBox;
      private System.Windows.Forms.PictureBox _BackupIconPictureBox;
      private System.Windows.Forms.Panel _BottomPanel;
      /// <summary>
      /// All three key-type radio buttons share CryptoType_CheckedChanged, and the RSA-only button
      /// starts checked.
      /// </summary>
      private System.Windows.Forms.RadioButton _CryptoRSAdsaRadioButton;
      private System.Windows.Forms.RadioButton _CryproCurveRadioButton;
      private System.Windows.Forms.RadioButton _CryptoRSAOnlyRadioButton;
      private System.Windows.Forms.ComboBox _CurveComboBox;
   }
}
