/*
 * Collects a name, address, passphrase and key options, validates them, and asks GnuPG to create
 * an OpenPGP key pair. It creates either one key in the background or many keys in a blocking loop
 * over a file. The constructor fills the curve list, reads the GnuPG version to decide which
 * panels apply, and seeds defaults, while event handlers keep dependent controls and the strength
 * display in step. For one key, GenerateButton_Click validates, ParseKeyGenerationInput builds a
 * KeyGenerationTemplate and starts GnuPG.GenerateKeyPair through a delegate's BeginInvoke, and
 * CreateKeyCallback hands completion to DoCreateKeysRealCallback on the UI thread, which exports
 * backups, reports and closes. m_GenerateKeyEnabled marks a running generation and blocks closing
 * by the user.
 */
using Belviren.GPG;
using Belviren.GPGWrapper;
using Belviren.Tools;
using Belviren.Tools.Logging;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using Environment = System.Environment;

namespace Belviren.KeyManagement {
   /// <summary>
   /// A dialog to generate a new OpenPGP Key
   /// </summary>
   public partial class NewKeyDialog : Form{
		/// <summary>
		/// True while the advanced section is shown. Only ToggleAdvancedOptions flips it, and every
		/// panel-visibility decision reads it.
		/// </summary>
		private bool m_ArrowSwitch;
		/// <summary>
		/// Pixel width of the coloured part of the strength bar. PasswordStrengthPanel_SetScoreText
		/// writes it and the Paint handler reads it.
		/// </summary>
		private int m_StrengthWidth;
		/// <summary>
		/// True while a generation is running. NewKeyDialog_FormClosing cancels user closing while
		/// it is set, and every path that ends a generation resets it.
		/// </summary>
		private bool m_GenerateKeyEnabled;
		/// <summary>
		/// Passed by ref to GnuPG, so after generation it carries BestKeyId for NewKey_KeyID and
		/// the exports. In batch mode it ends up holding the last line's template.
		/// </summary>
		private KeyGenerationTemplate m_NewKeyTemplate;
		/// <summary>
		/// Cached result of GnuPG.Is21Version, used for the crypto-type radio visibility and for
		/// hiding the passphrase panel.
		/// </summary>
		private bool m_Is_21Version;

		/// <summary>
		///  Initializes a new instance of the <see cref="NewKeyDialog"/> class.
		/// </summary>
		/// <param name="name">The name of the new key.</param>
		/// <param name="emailAddress">The e-mail address of the new key.</param>
		/// <param name="pass">The passphrase of the key.</param>
		/// <param name="passConfirm">The passphrase confirmation.</param>
		/// <param name="enlarged">Determines if the advanced options section is expanded by default.</param>
		public NewKeyDialog(string name = null, string emailAddress = null, string pass = null, string passConfirm = null, bool enlarged = false) {
			this.InitializeComponent();
			this.InitializeKeyCurves();
			// The chained assignment puts the personal documents folder into both path boxes and
			// into both folder browsers as their starting folder.
			this._BackupFolderPath.Text = this._RevocationBackupFolderPath.Text = this.RevocationBackupFolderBrowserDialog.SelectedPath =
							this.BackupFolderBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			System.Version currentVersion = GnuPG.GetVersion();
			this.SetVersionSpecificOptions(currentVersion);

			// Setting index 0 raises KeyAlgoComboBox_SelectedIndexChanged, which fills the
			// key-length list with the RSA sizes and selects one. Without that list, int.Parse on
			// the key-length text later would fail.
			this._KeyAlgoComboBox.SelectedIndex = 0;
			// This needs InitializeKeyCurves to have added at least one curve; with an empty list
			// this assignment throws.
			this._CurveComboBox.SelectedIndex = 0;

			// The expiry must be at least one day ahead, and the default is one year from now.
			this.m_ExpireDate.MinDate = DateTime.Now.AddDays(1);
			this.m_ExpireDate.Value = DateTime.Now.AddYears(1);

			if (!String.IsNullOrEmpty(name)) {
				this._NameBox.Text = name;
			}
			if (!String.IsNullOrEmpty(emailAddress)) {
				this._EmailBox.Text = emailAddress;
			}
			// Assigning a password box raises its TextChanged handler, so a preset passphrase
			// shows its score, criteria and match colour immediately.
			if (!String.IsNullOrEmpty(pass)) {
				this._PasswordBox.Text = pass;
			}
			if (!String.IsNullOrEmpty(passConfirm)) {
				this._PasswordAgainBox.Text = passConfirm;
			}
			// m_ArrowSwitch starts false, so a single toggle opens the advanced section.
			if (enlarged) {
				this.ToggleAdvancedOptions();
			}
		}

		/// <summary>
		/// Key-ID of the new key. Can be queried after closing the function if DialogResult == DialogResult.OK.
		/// Throws exception if this function is called when the dialog hasn't already been accepted (pressing new key).
		/// </summary>
		public string NewKey_KeyID {
			get {
				// Before a successful generation there is no template or no BestKeyId, so reading
				// the key ID then throws instead of returning null.
				if (this.m_NewKeyTemplate == null || this.m_NewKeyTemplate.BestKeyId == null) {
					throw new InvalidOperationException();
				}
				return this.m_NewKeyTemplate.BestKeyId;
			}
		}

		#region Events

		private void ShowAdvancedButton_Click(object sender, EventArgs e) {
			this.ToggleAdvancedOptions();
		}

		private void CryptoType_CheckedChanged(object sender, EventArgs e) {
			this.UpdateKeyTypeContainers();
		}

		/// <summary>
		/// Unchecked means no expiry, and the templates then receive a null ExpireDate.
		/// </summary>
		private void ExpireDateCheckBox_CheckedChanged(object sender, EventArgs e) {
			this.m_ExpireDate.Enabled = this.m_ExpireDateCheckBox.Checked;
		}

		private void RevocationBackupCheckBox_CheckedChanged(object sender, EventArgs e) {
			// The path box and browse button follow the checkbox, so a folder is chosen only when
			// the backup is wanted.
			this._RevocationBackupPathButton.Enabled = this._RevocationBackupFolderPath.Enabled = this._RevocationBackupCheckBox.Checked;
		}

		private void BackupCheckBox_CheckedChanged(object sender, EventArgs e) {
			this._BackupPathButton.Enabled = this._BackupFolderPath.Enabled = this._BackupCheckBox.Checked;
		}

		private void KeyAlgoComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			this.SuspendLayout();
			// The old length is remembered as text so it can be reselected in the new list. For
			// example, 3072 chosen under RSA stays 3072 after switching to DSA, while 2048 is not
			// in the DSA list, so index 0 (3072) is selected.
			string oldKeyLengthSelection = this._KeyLengthComboBox.Text;

			this._KeyLengthComboBox.Items.Clear();
			switch (this._KeyAlgoComboBox.SelectedIndex) {

				case 0: // RSA & RSA
					this._KeyLengthComboBox.Items.AddRange(new object[] { "2048", "3072", "4096" });
					break;

				case 1: // DSA & ElGamal
					this._KeyLengthComboBox.Items.AddRange(new object[] { "3072", "4096", "7680" });
					break;
			}
			int indexOfOldSelection = this._KeyLengthComboBox.Items.IndexOf(oldKeyLengthSelection);
			this._KeyLengthComboBox.SelectedIndex = (indexOfOldSelection > -1) ? indexOfOldSelection : 0;

			this.ResumeLayout();
		}

		private void RevocationBackupPathButton_Click(object sender, EventArgs e) {
			if (this.RevocationBackupFolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				this._RevocationBackupFolderPath.Text = this.RevocationBackupFolderBrowserDialog.SelectedPath;
			}
		}

		private void BackupPathButton_Click(object sender, EventArgs e) {
			if (this.BackupFolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				this._BackupFolderPath.Text = this.BackupFolderBrowserDialog.SelectedPath;
			}
		}

		private void PasswordTextBox_TextChanged(object sender, EventArgs e) {
			int score, lengthScore, symbolsScore, variationScore, bonusScore;

			// The evaluator returns a total score plus four sub-scores through out parameters. The
			// total sets the bar width and the sub-scores drive pictures 0 to 3.
			score = PasswordStrengthEvaluator.ValidatePwStrength(this._PasswordBox.Text, out lengthScore, out symbolsScore, out variationScore, out bonusScore);

			this.SuspendLayout();
			this.PasswordStrengthPanel_SetScoreText(score);
			// Editing the first box can change whether the two entries match, so the match colour
			// is recomputed here as well.
			this.PasswordAgainTextBox_TextChanged(null, null);
			this.PasswordCriteriaPictureBox_SwitchImage(this._PasswordCriteria0PictureBox, lengthScore);
			this.PasswordCriteriaPictureBox_SwitchImage(this._PasswordCriteria1PictureBox, symbolsScore);
			this.PasswordCriteriaPictureBox_SwitchImage(this._PasswordCriteria2PictureBox, variationScore);
			this.PasswordCriteriaPictureBox_SwitchImage(this._PasswordCriteria3PictureBox, bonusScore);
			// Picture 4 receives the raw character count rather than a score; its threshold is 8
			// in PasswordCriteriaPictureBox_SwitchImage.
			this.PasswordCriteriaPictureBox_SwitchImage(this._PasswordCriteria4PictureBox, this._PasswordBox.Text.Length);
			this.ResumeLayout();
		}

		private void PasswordAgainTextBox_TextChanged(object sender, EventArgs e) {
			this.PasswordMatchingPanelColoring();
		}

		private void PasswordStrengthPanel_Paint(object sender, PaintEventArgs e) {
			this.SuspendLayout();
			// Fills the whole rectangle with a red-to-dark-green gradient, then paints the
			// background colour from m_StrengthWidth rightward, leaving only the left part
			// coloured. For example, a width of 70 keeps the gradient visible over x 0 to 69.
			using (LinearGradientBrush gradientBrush = new LinearGradientBrush(this._PasswordScorePanel.ClientRectangle, Color.Black, Color.Black, 0f, false)) {
				ColorBlend colorBlend = new ColorBlend();
				colorBlend.Positions = new float[] { 0f, 0.25f, 0.5f, 0.75f, 1f };
				colorBlend.Colors = new Color[] { Color.Red, Color.Orange, Color.YellowGreen, Color.Green, Color.DarkGreen };
				gradientBrush.InterpolationColors = colorBlend;
				e.Graphics.FillRectangle(gradientBrush, this.ClientRectangle);
			}
			Rectangle uncoveredArea = this.ClientRectangle;
			uncoveredArea.Location = new Point(this.m_StrengthWidth, uncoveredArea.Y);
			using (SolidBrush backgroundBrush = new SolidBrush(this.BackColor)) {
				e.Graphics.FillRectangle(backgroundBrush, uncoveredArea);
			}
			this.ResumeLayout();
		}

		private void AdvancedHelpingPictureBox_Click(object sender, EventArgs e) {
			MessageBox.Show(
				this,
				UiResources.ResourceText64(),
				UiResources.WarningCaption(),
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);
		}

		private void GenerateButton_Click(object sender, EventArgs e) {
			using (GupAutomaticLogger logger = new GupAutomaticLogger()) {
				// Batch mode is entered when the trimmed, lower-cased name equals a fixed resolved
				// string. This is checked before any other field is validated.
				if (this._NameBox.Text.Trim().ToLower() == StringResolver.GetString(249593496)) {
					GupLogger.LogString(StringResolver.GetString(249593484), GupLogger.EGupLogType.MajorWarning, false);
					string inputFile = string.Empty;
					using (OpenFileDialog openFileDialog = new OpenFileDialog()) {
						openFileDialog.Filter = UiResources.ResourceText95();
						if (openFileDialog.ShowDialog() == DialogResult.OK) {
							inputFile = openFileDialog.FileName;
						}
					}
					// A cancelled file dialog leaves inputFile empty, so File.Exists is false and
					// the dialog stays open unchanged.
					if (!File.Exists(inputFile)) {
						return;
					}
					this.ModifyUiBeforeKeyGeneration(true);
					// One resolved string in the file is replaced by another before splitting on
					// '\n'. Empty lines are dropped, and each remaining line goes to
					// GenerateLotOfKeys.
					string[] namesAndAddresses = GupFileDirectory.GetContent(inputFile, null)
						.Replace(StringResolver.GetString(249586607), StringResolver.GetString(249586592))
						.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
					using (new GupLengthyActionCursor()) {
						int keysGenerated = this.GenerateLotOfKeys(namesAndAddresses);
						MessageBox.Show(this, string.Format(UiResources.ResourceText28(), keysGenerated), UiResources.WarningCaption());
					}
					// Batch mode always closes with OK, even when no key was generated.
					this.DialogResult = DialogResult.OK;
					this.Close();
					return;
				}

				bool startGeneration = false;
				// The passphrase fields are required only when GnuPG is not 2.1; for 2.1 the
				// password panel is hidden.
				bool passphraseRequired = !GnuPG.Is21Version(null, false);
				// Checks run in order: missing fields, then mismatched passphrases, then address
				// format. Only the first failing check is reported.
				if (String.IsNullOrEmpty(this._NameBox.Text) || String.IsNullOrEmpty(this._EmailBox.Text)
						|| passphraseRequired && (String.IsNullOrEmpty(this._PasswordBox.Text) || String.IsNullOrEmpty(this._PasswordAgainBox.Text))) {
					MessageBox.Show(this, UiResources.ResourceText69(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);

				} else if (passphraseRequired && this._PasswordBox.Text != this._PasswordAgainBox.Text) {
					MessageBox.Show(this, UiResources.ResourceText51(), UiResources.WarningCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Clearing both boxes raises their TextChanged handlers, which reset the match
					// colour to neutral and the bar to zero.
					this._PasswordBox.Text = this._PasswordAgainBox.Text = string.Empty;

				} else if (!GupString.IsValidEmail(this._EmailBox.Text.Trim())) {
					// A malformed address only triggers a warning; answering Yes still starts
					// generation.
					if (MessageBox.Show(this, UiResources.ResourceText46(), UiResources.WarningCaption(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
						startGeneration = true;
					}

				} else {
					startGeneration = true;
				}
				// The pin-entry check runs before the startGeneration test, so it executes even
				// when validation rejected the input.
				GnuPG.CheckPinEntryThrowsIfNotAvailable();
				if (!startGeneration) {
					return;
				}
				// Disables every input and shows the progress bar, then starts background
				// generation. The inputs stay disabled until DoCreateKeysRealCallback runs.
				this.ModifyUiBeforeKeyGeneration(true);
				this.ParseKeyGenerationInput();
			}
		}

		private void NewKeyDialog_FormClosing(object sender, FormClosingEventArgs e) {
			// Only user closing is cancelled. DoCreateKeysRealCallback clears the flag before it
			// calls Close, so its own close is not blocked.
			if (this.m_GenerateKeyEnabled && e.CloseReason == CloseReason.UserClosing) {
				e.Cancel = true;
			}
		}

		#endregion Events

		#region helper functions

		#region method group [constructor helpers]

		private void InitializeKeyCurves() {
			// If additional Curves are added you might need to update the logic for keytype eddsa
			foreach (string curveName in GnuPGWrapper.GnuPG_Keygen_KeyCurves.Keys) {
				this._CurveComboBox.Items.Add(curveName);
			}
		}

		private void SetVersionSpecificOptions(System.Version currentVersion) {
			this.m_Is_21Version = GnuPG.Is21Version(currentVersion);
			// At construction m_ArrowSwitch is still false, so the crypto-type radios stay hidden
			// until the advanced section is opened.
			this.m_CryptoType.Visible = this.m_Is_21Version && this.m_ArrowSwitch;
			this.m_AccountPassword.Visible = !this.m_Is_21Version;
			// Only RSA or DSA keys for version 2.0
			if (this.m_Is_21Version == false) {
				// Before 2.1 only the RSA-only type can be chosen, and because m_CryptoType never
				// becomes visible the other radios cannot be checked.
				this._CryptoRSAOnlyRadioButton.Checked = true;
			}
		}

		#endregion method group [constructor helpers]

		#region method group [resizing]

		/// <summary>
		///  Enlarge the form to show/hide form elements for advanced options.
		/// </summary>
		private void ToggleAdvancedOptions() {
			this.SuspendLayout();
			this.m_ArrowSwitch = !this.m_ArrowSwitch;
			// The options heading and the advanced panel share one visibility. The crypto-type
			// panel additionally needs version 2.1, and the algorithm and curve panels are then
			// recomputed from the same flag.
			this.m_ShowAdvanced.Visible = this.m_Options.Visible = this.m_ArrowSwitch;
			this.m_CryptoType.Visible = this.m_ArrowSwitch && this.m_Is_21Version;
			this.UpdateKeyTypeContainers();

			if (this.m_ArrowSwitch) {
				// The button image alternates between two resources to show whether the section is
				// open.
				this.m_ShowAdvancedButton.Image = UiResources.ResourceImage39();
			
			} else {
				this.m_ShowAdvancedButton.Image = UiResources.ResourceImage20();
			
			}
			this.ResumeLayout();
		}

		private void UpdateKeyTypeContainers() {
			this.SuspendLayout();
			// Curve-only shows the curve panel, RSA-only shows the algorithm panel, and the
			// combined type shows both. Every panel stays hidden while the advanced section is
			// collapsed.
			if (this._CryproCurveRadioButton.Checked) {
				this._CurvePanel.Visible = this.m_ArrowSwitch;
				this._AlgorithmPanel.Visible = false;

			} else if (this._CryptoRSAOnlyRadioButton.Checked) {
				this._CurvePanel.Visible = false;
				this._AlgorithmPanel.Visible = this.m_ArrowSwitch;

			} else if (this._CryptoRSAdsaRadioButton.Checked) {
				this._CurvePanel.Visible = this.m_ArrowSwitch;
				this._AlgorithmPanel.Visible = this.m_ArrowSwitch;
			
			} else {
				this._CurvePanel.Visible = false;
				this._AlgorithmPanel.Visible = false;
			}
			this.ResumeLayout();
		}
		#endregion method group [resizing]

		#region method group [password coloring]
		/// <summary>
		/// Helper function to fourth-element password validation. Colors password boxes if inputs are appropriate.
		/// </summary>
		private void PasswordMatchingPanelColoring() {
			this.SuspendLayout();
			// Both boxes empty gives the neutral colour, equal text gives green, and anything else
			// gives red, including one box filled and the other empty.
			if (String.IsNullOrEmpty(this._PasswordBox.Text) && String.IsNullOrEmpty(this._PasswordAgainBox.Text)) {
				this._MatchingPasswordsPanel.BackColor = System.Drawing.SystemColors.Control;

			} else if (_PasswordBox.Text.Equals(this._PasswordAgainBox.Text)) {
				this._MatchingPasswordsPanel.BackColor = System.Drawing.Color.Green;

			} else {
				this._MatchingPasswordsPanel.BackColor = System.Drawing.Color.Red;
			}
			this.ResumeLayout();
		}

		/// <summary>
		/// Update the width of the password strength bar
		/// </summary>
		/// <param name="score">The password strength score.</param>
		private void PasswordStrengthPanel_SetScoreText(int score) {
			// Integer arithmetic multiplies the score by ten to get pixels, capped at the panel
			// width. For example, a score of 7 gives 700 / 10 = 70 px, and a score of 40 gives 400
			// px, which is then limited to the panel's width. Invalidate then triggers a repaint.
			int normalizedScore = 100 * score / 10;
			if (normalizedScore <= this._PasswordScorePanel.Width) {
				this.m_StrengthWidth = normalizedScore;
			
			} else if (normalizedScore > this._PasswordScorePanel.Width) {
				this.m_StrengthWidth = this._PasswordScorePanel.Width;
			
			}
			this._PasswordScorePanel.Invalidate();
		}

		private void PasswordCriteriaPictureBox_SwitchImage(PictureBox pic, int score) {
			// The sub-scores pass at 1 or more; only picture 4, fed with the passphrase length,
			// needs at least 8.
			int minimumPasswordLength = 1;
			if (pic == _PasswordCriteria4PictureBox) {
				minimumPasswordLength = 8;
			}
			pic.Image = (score >= minimumPasswordLength) ? UiResources.ResourceImage33() : UiResources.ResourceImage34();
		}
		#endregion method group [password coloring]

		#region method group [key generation]

		private void ModifyUiBeforeKeyGeneration(bool operationRunning) {
			this.m_ProgressBar.Visible = operationRunning;
			// One flag drives every input: true locks them and shows the progress bar, false
			// unlocks them and hides it.
			this.m_GenerateButton.Enabled = this.m_CancelButton.Enabled = this.m_ShowAdvancedButton.Enabled = !operationRunning;
			this._NameBox.Enabled = this._EmailBox.Enabled = this._PasswordBox.Enabled = this._PasswordAgainBox.Enabled = !operationRunning;
			this._KeyAlgoComboBox.Enabled = this._KeyLengthComboBox.Enabled = this._CurveComboBox.Enabled = !operationRunning;
			this._BackupCheckBox.Enabled = this._RevocationBackupCheckBox.Enabled = !operationRunning;
			this._RevocationBackupFolderPath.Enabled = this._RevocationBackupPathButton.Enabled = this._BackupIconPictureBox.Enabled = !operationRunning;
			this._BackupFolderPath.Enabled = this._BackupPathButton.Enabled = !operationRunning;
			this.m_ExpireDateCheckBox.Enabled = this.m_ExpireDate.Enabled = !operationRunning;
			this._CryptoRSAOnlyRadioButton.Enabled = this._CryptoRSAdsaRadioButton.Enabled = this._CryproCurveRadioButton.Enabled = !operationRunning;
		}

		private int GenerateLotOfKeys(string[] namesAndAddresses) {
			int keysGenerated = 0;
			// Algorithm, curve and key length are read once and shared by every line. The method
			// returns the number of keys GnuPG actually produced.
			int keyAlgorithm = this._KeyAlgoComboBox.SelectedIndex;
			string curveName = this._CurveComboBox.Text;
			int bits = int.Parse(this._KeyLengthComboBox.Text);
			using (GupAutomaticLogger FailLogger = new GupAutomaticLogger()) {
				try {
					this.m_ProgressBar.Style = ProgressBarStyle.Continuous;
					this.m_ProgressBar.Minimum = 0;
					// With 5 lines, Maximum is 5 and Value steps 1 to 5 as each line starts,
					// including lines that are later skipped.
					this.m_ProgressBar.Maximum = namesAndAddresses.Length;

					this.m_GenerateKeyEnabled = true;
					for (int i = 0; i < namesAndAddresses.Length; i++) {
						this.m_ProgressBar.Value = i + 1;
						// A line is expected as name;address;passphrase. Fields after the third
						// are ignored, and lines with fewer than three are logged with their index
						// and skipped.
						string[] nameAndAddress = namesAndAddresses[i].Split(';');
						if (nameAndAddress.Length < 3) {
							GupLogger.LogString(StringResolver.GetString(249593527) + i.ToString(), GupLogger.EGupLogType.MajorWarning, false);
							continue;
						}
						string fullName = nameAndAddress[0].Trim();
						string emailAddress = nameAndAddress[1].Trim();
						string passPhrase = nameAndAddress[2].Trim();
						if (String.IsNullOrEmpty(fullName) || String.IsNullOrEmpty(emailAddress)) {
							GupLogger.LogString(StringResolver.GetString(249593545) + i.ToString(), GupLogger.EGupLogType.MajorWarning, false);
							continue;
						}
						if (!GupString.IsValidEmail(emailAddress)) {
							GupLogger.LogString(StringResolver.GetString(249593572) + i.ToString(), GupLogger.EGupLogType.MajorWarning, false);
							continue;
						}
						// An address that already has a secret key is skipped. The lookup pattern
						// wraps the address in two resolved strings.
						if (GnuPGKeyList.Instance().SecretKeys(StringResolver.GetString(249579416) + emailAddress + StringResolver.GetString(249579408)).Count > 0) {
							GupLogger.LogString(StringResolver.GetString(249593354) + i.ToString(), GupLogger.EGupLogType.MajorWarning, false);
							continue;
						}
						// A fresh template is built for each line and overwrites m_NewKeyTemplate.
						this.m_NewKeyTemplate = new KeyGenerationTemplate() {
							Name = fullName,
							MailAddress = emailAddress,
							Passphrase = passPhrase,
							Comment = string.Empty,
							ExpireDate = this.m_ExpireDateCheckBox.Checked ? new System.Nullable<DateTime>(this.m_ExpireDate.Value) : null
						};

						// The algorithm mapping matches ParseKeyGenerationInput, except that the
						// curve branch here always uses ECDSA for the primary key, with no EDDSA
						// choice.
						if (this._CryptoRSAOnlyRadioButton.Checked) {
							KeyGenerationTemplate.SubkeyTemplate subKeySignEncrypt = new KeyGenerationTemplate.SubkeyTemplate();
							this.m_NewKeyTemplate.Subkeys.Add(subKeySignEncrypt);
							this.m_NewKeyTemplate.Algorithm = (keyAlgorithm == 0) ? Algorithm.RSA : Algorithm.DSA;
							subKeySignEncrypt.Algorithm = (keyAlgorithm == 0) ? Algorithm.RSA : Algorithm.ELGE;
							this.m_NewKeyTemplate.KeyLength = bits;
							subKeySignEncrypt.KeyLength = bits;

						} else if (this._CryproCurveRadioButton.Checked) {
							KeyGenerationTemplate.SubkeyTemplate subKeyEncrypt = new KeyGenerationTemplate.SubkeyTemplate();
							this.m_NewKeyTemplate.Subkeys.Add(subKeyEncrypt);

							this.m_NewKeyTemplate.Algorithm = Algorithm.ECDSA;
							this.m_NewKeyTemplate.ECCAlgorithm = ECCAlgorithm.ECDSA;
							this.m_NewKeyTemplate.KeyCurve = curveName;

							subKeyEncrypt.Algorithm = Algorithm.ECDSA;
							subKeyEncrypt.ECCAlgorithm = ECCAlgorithm.ECDH;
							subKeyEncrypt.KeyCurve = curveName;

						} else if (this._CryptoRSAdsaRadioButton.Checked) {
							KeyGenerationTemplate.SubkeyTemplate subKeySign = new KeyGenerationTemplate.SubkeyTemplate();
							this.m_NewKeyTemplate.Subkeys.Add(subKeySign);
							KeyGenerationTemplate.SubkeyTemplate subKeyCurveEncrypt = new KeyGenerationTemplate.SubkeyTemplate();
							this.m_NewKeyTemplate.Subkeys.Add(subKeyCurveEncrypt);

							this.m_NewKeyTemplate.Algorithm = (keyAlgorithm == 0) ? Algorithm.RSA : Algorithm.DSA;
							subKeySign.Algorithm = (keyAlgorithm == 0) ? Algorithm.RSA : Algorithm.ELGE;
							subKeyCurveEncrypt.Algorithm = Algorithm.ECDSA;
							subKeyCurveEncrypt.ECCAlgorithm = ECCAlgorithm.ECDH;
							this.m_NewKeyTemplate.KeyLength = bits;
							subKeySign.KeyLength = bits;
							subKeyCurveEncrypt.KeyCurve = curveName;
						}
						try {
							// Generation runs synchronously on the UI thread, so Refresh is needed
							// to repaint the title and progress bar between keys. A failure is
							// logged and the loop moves on to the next line.
							GnuPG.GenerateKeyPair(ref this.m_NewKeyTemplate);
							keysGenerated++;
							this.Text = string.Format(UiResources.ResourceText27(), keysGenerated, namesAndAddresses.Length);
							base.Refresh();
						} catch (Exception exc) {
							GupLogger.LogException(exc, ExceptionIsNonCritical: true);
						}
					}

				} catch (Exception ex) {
					// The outer catch covers failures outside the per-key try. The finally always
					// clears the running flag.
					GupLogger.LogException(ex, ExceptionIsNonCritical: true);
				} finally {
					this.m_GenerateKeyEnabled = false;
				}
			}
			return keysGenerated;
		}

		private void ParseKeyGenerationInput() {
			string fullName = this._NameBox.Text;
			string emailAddress = this._EmailBox.Text;
			string passPhrase = this._PasswordBox.Text;
			int keyAlgo = this._KeyAlgoComboBox.SelectedIndex;
			string eccName = this._CurveComboBox.Text;
			// The key-length list holds only numeric entries filled by
			// KeyAlgoComboBox_SelectedIndexChanged, so this parse receives digits.
			int bits = int.Parse(this._KeyLengthComboBox.Text);
			this.m_NewKeyTemplate =
				new KeyGenerationTemplate() {
					Name = fullName,
					MailAddress = emailAddress,
					Passphrase = passPhrase,
					Comment = string.Empty,
					ExpireDate = this.m_ExpireDateCheckBox.Checked ? new System.Nullable<DateTime>(this.m_ExpireDate.Value) : null
				};

			if (this._CryptoRSAOnlyRadioButton.Checked) {
				KeyGenerationTemplate.SubkeyTemplate subKeySignEncrypt = new KeyGenerationTemplate.SubkeyTemplate();
				this.m_NewKeyTemplate.Subkeys.Add(subKeySignEncrypt);
				// Index 0 maps to an RSA primary key with an RSA subkey, and index 1 maps to a DSA
				// primary key with an ElGamal subkey; both use the same bit length.
				this.m_NewKeyTemplate.Algorithm = (keyAlgo == 0) ? Algorithm.RSA : Algorithm.DSA;
				subKeySignEncrypt.Algorithm = (keyAlgo == 0) ? Algorithm.RSA : Algorithm.ELGE;
				this.m_NewKeyTemplate.KeyLength = bits;
				subKeySignEncrypt.KeyLength = bits;
				
			} else if (this._CryproCurveRadioButton.Checked) {
				KeyGenerationTemplate.SubkeyTemplate subKeyEncrypt = new KeyGenerationTemplate.SubkeyTemplate();
				this.m_NewKeyTemplate.Subkeys.Add(subKeyEncrypt);

				this.m_NewKeyTemplate.Algorithm = Algorithm.ECDSA;
				// The primary curve key is EDDSA when the curve name equals one resolved string
				// and ECDSA otherwise. This is the key-type logic that InitializeKeyCurves'
				// comment refers to.
				if (eccName == StringResolver.GetString(249593435)) {
					this.m_NewKeyTemplate.ECCAlgorithm = ECCAlgorithm.EDDSA;
				} else {
					this.m_NewKeyTemplate.ECCAlgorithm = ECCAlgorithm.ECDSA;
				}
				this.m_NewKeyTemplate.KeyCurve = eccName;

				subKeyEncrypt.Algorithm = Algorithm.ECDSA;
				subKeyEncrypt.ECCAlgorithm = ECCAlgorithm.ECDH;
				subKeyEncrypt.KeyCurve = eccName;

			} else if (this._CryptoRSAdsaRadioButton.Checked) {
				KeyGenerationTemplate.SubkeyTemplate subKeySign = new KeyGenerationTemplate.SubkeyTemplate();
				this.m_NewKeyTemplate.Subkeys.Add(subKeySign);
				KeyGenerationTemplate.SubkeyTemplate subKeyCurveEncrypt = new KeyGenerationTemplate.SubkeyTemplate();
				this.m_NewKeyTemplate.Subkeys.Add(subKeyCurveEncrypt);

				this.m_NewKeyTemplate.Algorithm = (keyAlgo == 0) ? Algorithm.RSA : Algorithm.DSA;
				subKeySign.Algorithm = (keyAlgo == 0) ? Algorithm.RSA : Algorithm.ELGE;
				subKeyCurveEncrypt.Algorithm = Algorithm.ECDSA;
				subKeyCurveEncrypt.ECCAlgorithm = ECCAlgorithm.ECDH;
				this.m_NewKeyTemplate.KeyLength = bits;
				subKeySign.KeyLength = bits;
				subKeyCurveEncrypt.KeyCurve = eccName;
				// Only the combined type shows an information message, and it appears before
				// generation starts.
				MessageBox.Show(
										this,
										UiResources.ResourceText47(),
										UiResources.WarningCaption(),
										MessageBoxButtons.OK,
										MessageBoxIcon.Information);
			}
			try {
				// The flag is raised before the asynchronous start, so closing is blocked from the
				// first moment. If BeginInvoke throws, the flag is lowered again.
				this.m_GenerateKeyEnabled = true;
				GenerateKeyPairDelegate requestGeneratePair = new GenerateKeyPairDelegate(GnuPG.GenerateKeyPair);
				// GnuPG.GenerateKeyPair runs on a thread-pool thread. The delegate itself is
				// passed as the state so the callback can call EndInvoke on it.
				requestGeneratePair.BeginInvoke(ref this.m_NewKeyTemplate, new AsyncCallback(this.CreateKeyCallback), requestGeneratePair);

			} catch (Exception exc) {
				this.m_GenerateKeyEnabled = false;
				GupLogger.LogException(exc, ExceptionIsNonCritical: true);
			}
		}

		/// <summary>
		/// The ref parameter matches GnuPG.GenerateKeyPair, so EndInvoke can hand back the template
		/// as updated by GnuPG.
		/// </summary>
		private delegate bool GenerateKeyPairDelegate(ref KeyGenerationTemplate theTemplate);

		// CB Thread
		private void CreateKeyCallback(IAsyncResult ar) {
			try {
				// Runs on the worker thread and marshals to the UI thread, blocking until the
				// handler finishes. An exception thrown there surfaces from Invoke and is logged
				// here with the flag cleared.
				this.Invoke(new AsyncCallback(this.DoCreateKeysRealCallback), new object[] { ar });
			} catch (Exception exc) {
				this.m_GenerateKeyEnabled = false;
				GupLogger.LogException(exc, ExceptionIsNonCritical: true);
			}
		}

		private void DoCreateKeysRealCallback(IAsyncResult ar) {
			if (ar == null || !ar.IsCompleted) {
				return;
			}
			// The flag is cleared before Close is called below, so NewKeyDialog_FormClosing does
			// not cancel that close.
			this.m_GenerateKeyEnabled = false;
			bool keyGenerated = false;
			bool exportedRevocationCertifcate = false;
			bool exportedSecretKey = false;

			// EndInvoke writes the updated template back into m_NewKeyTemplate. Success requires
			// both a true result and a non-empty BestKeyId.
			if (((GenerateKeyPairDelegate)ar.AsyncState).EndInvoke(ref this.m_NewKeyTemplate, ar) && !String.IsNullOrEmpty(this.m_NewKeyTemplate.BestKeyId)) {
				this.m_ProgressBar.Visible = false;
				keyGenerated = true;

				// The backups run only after a successful generation: the revocation certificate
				// first, then the secret key, each only when its box is checked.
				if (this._RevocationBackupCheckBox.Checked) {
					exportedRevocationCertifcate = this.ExportRevocationCert();
				}
				if (this._BackupCheckBox.Checked) {
					exportedSecretKey = this.ExportSecretKey();
				}

				this.DialogResult = DialogResult.OK;

			} else {
				// On failure the inputs are unlocked again and the result becomes No.
				this.ModifyUiBeforeKeyGeneration(false);
				this.DialogResult = DialogResult.No;
			}
			// The summary reflects both what the user chose and what actually succeeded.
			string message = DynamicKeyBackupInformation(this._RevocationBackupCheckBox.Checked, this._BackupCheckBox.Checked,
																				keyGenerated, exportedRevocationCertifcate, exportedSecretKey);
			MessageBox.Show(
									this,
									message,
									UiResources.WarningCaption(),
									MessageBoxButtons.OK,
									MessageBoxIcon.Information);
			Close();
		}

		private static string DynamicKeyBackupInformation(bool revocationCertificateSelected, bool backupSelected, bool keyGenerated, bool exportedRevocationCertifcate, bool exportedSecretKey) {
			string message = string.Empty;
			// Each format slot receives an empty string on success, or the lower-cased
			// ResourceText130 plus a newline on failure. For example, with the key generated,
			// revocation chosen but failed, and no backup chosen, the parts are ResourceText76
			// with an empty slot, ResourceText77 with ResourceText130, then ResourceText73, then
			// ResourceText74.
			message = message + string.Format(UiResources.ResourceText76(), keyGenerated ? string.Empty : UiResources.ResourceText130().ToLower() + Environment.NewLine);
			if (revocationCertificateSelected) {
				message = message + Environment.NewLine + string.Format(UiResources.ResourceText77(), exportedRevocationCertifcate ? string.Empty : UiResources.ResourceText130().ToLower() + Environment.NewLine);
			}

			if (!backupSelected) {
				message += Environment.NewLine + UiResources.ResourceText73();
			
			} else {
				message = message + Environment.NewLine + string.Format(UiResources.ResourceText75(), exportedSecretKey ? string.Empty : UiResources.ResourceText130().ToLower() + Environment.NewLine);
			}
			if (keyGenerated) {
				message += Environment.NewLine + UiResources.ResourceText74();
			}
			return message;
		}

		private bool ExportSecretKey() {
			string privateBackupFile = string.Empty;
			try {
				// GnuPG writes the exported key to a file and returns its path. An exception or an
				// empty path makes the method return false.
				privateBackupFile = GnuPG.ExportSecretKey(this.m_NewKeyTemplate.BestKeyId);
			} catch (Exception exc) {
				GupLogger.LogException(exc, ExceptionIsNonCritical: true);
			}
			if (string.IsNullOrEmpty(privateBackupFile)) {
				return false;
			}
			try {
				// The file keeps its name and moves into the chosen folder, which is created
				// first.
				string target = Path.Combine(this._BackupFolderPath.Text, Path.GetFileName(privateBackupFile));
				GupFileDirectory.MakeDir(this._BackupFolderPath.Text);
				File.Move(privateBackupFile, target);
				return true;
			} catch (Exception exc) {
				GupLogger.LogException(exc, ExceptionIsNonCritical: true);
			} finally {
				try {
					// The source path is deleted whether or not the move worked. After a
					// successful move nothing remains at that path, and File.Delete does not throw
					// for a missing file.
					File.Delete(privateBackupFile);
				} catch (Exception exc) {
					GupLogger.LogException(exc, ExceptionIsNonCritical: true);
				}
			}
			return false;
		}

#pragma warning disable CA1031 // CA1031: These are non-critical exceptions since they only back up the created keys. Handled exceptions are logged
		private bool ExportRevocationCert() {
			// Like the secret-key export, an exception from this call is logged and leaves the
			// path empty, so the method returns false.
			string revocationCertFileFull = string.Empty;
			try {
				revocationCertFileFull = GnuPG.CreateRevocationCertificate(this.m_NewKeyTemplate.BestKeyId, StringResolver.GetString(249593462));
			} catch (Exception exc) {
				GupLogger.LogException(exc, ExceptionIsNonCritical: true);
			}
			if (string.IsNullOrEmpty(revocationCertFileFull)) {
				return false;
			}
			try {
				string destination = Path.Combine(this._RevocationBackupFolderPath.Text, Path.GetFileName(revocationCertFileFull));
				GupFileDirectory.MakeDir(this._RevocationBackupFolderPath.Text);
				// The certificate keeps its file name and moves into the chosen folder, created
				// first. The finally then deletes any copy left at the source path.
				File.Move(revocationCertFileFull, destination);
				return true;
			} catch (Exception e) {
				GupLogger.LogException(e, ExceptionIsNonCritical: true);
			} finally {
				try {
					File.Delete(revocationCertFileFull);
				} catch (Exception e) {
					GupLogger.LogException(e, ExceptionIsNonCritical: true);
				}
			}
			return false;
		}
#pragma warning restore CA1031

		#endregion method group [key generation]

		#endregion helper functions
	}
}
