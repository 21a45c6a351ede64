/*
 * Runs a setup wizard that moves through a fixed, ordered list of pages hosted in one panel:
 * language, GnuPG settings, mail account, key selection, key creation and finish. The pages are
 * indices 0 to 5. wizPageId holds the current index and configCurPage holds the visible page. Next
 * and Back change the index, and when they validate, PrepareNextPage and PreparePreviousPage skip
 * pages that do not apply: the account page when there is exactly one account, and the key-select
 * or key-create page depending on whether private keys exist. Key generation runs through a
 * delegate's BeginInvoke, and its completion is marshalled back to the UI thread, which then
 * advances. On the last page, Next writes the choices into Environment.Config, can send an
 * encrypted test mail, and closes the form with closeForce set so no confirmation appears.
 */
using System;
using System.Windows.Forms;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.OutlookCommon;
using Belviren.GPG;
using Belviren.KeyManagement;

namespace Belviren.GPG4O.Main.ConfigDialog {
    /// <summary>
    /// The skip logic depends on the order of the AddPage calls in ConfigWizard_OnInit, because it
    /// assumes the account, key-select, key-create and finish pages follow one another.
    /// </summary>
    public class ConfigWizard : Form {
        /// <summary>
        /// Index into configPages of the current page. It starts at 0, which matches the language
        /// page that ConfigWizard_OnInit shows first.
        /// </summary>
        private int wizPageId = 0;
        /// <summary>
        /// Written only through SetRestartByLanguageChange and read by callers through
        /// RestartByLanguageChange after the wizard has closed.
        /// </summary>
        private bool configRestartByLanguageChange = false;
        /// <summary>
        /// When true, ConfigWizard_OnFormClosing lets the form close without asking. Every
        /// programmatic Close in this class sets it first.
        /// </summary>
        private bool closeForce = false;
        /// <summary>
        /// True while the GnuPG page reports it through its state event or while a key is being
        /// generated. It selects which confirmation text is shown on close.
        /// </summary>
        private bool _dirtyState;
        /// <summary>
        /// Receives the generated key pair by ref from EndInvoke in
        /// SmtpKeyCreation_Completed_Invoked.
        /// </summary>
        private KeyPair _result;
        /// <summary>
        /// Stays null until ConfigWizard_OnInit shows the language page. While it is null,
        /// updateButtons leaves the button states unchanged.
        /// </summary>
        private ConfigPage configCurPage;
        private ConfigPageList configPages = new ConfigPageList();
        private LanguagePage configPageStartP = new LanguagePage();
        private GnuPgConfigPage configSettingsPageGPG = new GnuPgConfigPage(true);
        private AccountPage _configPageMailAccounts = new AccountPage();
        private ConfigPage_KeySelect configPageKeySelect = new ConfigPage_KeySelect();
        private PasswordConfigPage configPageKeyCreate = new PasswordConfigPage();
        private InfoConfigPage configPageFinish = new InfoConfigPage();
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Button buttonCancel;
        private Button buttonNext;
        private Button buttonBack;
        private Panel panelTop;
        private Label labelLTitle;
        private PictureBox pictureBox1;
        private Panel panel_cw;
        private Label lbPageDescription;
        private CheckBox showAtStart;

        /// <summary>
        /// Pages are attached later, from the Load handler. Accounts passed to SetMailAccounts
        /// before the form is shown are therefore already there when Load checks their count.
        /// </summary>
        public ConfigWizard() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The account page owns this dictionary. The wizard reads only its Count: zero stops the
        /// wizard on load, and one lets PrepareNextPage pick that account and skip the page.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, Belviren.OLCryptoEngine.AccountSettings> GetMailAccounts() {
            return _configPageMailAccounts.GetAccounts();
        }

        internal void SetMailAccounts(System.Collections.Generic.Dictionary<string, Belviren.OLCryptoEngine.AccountSettings> value) {
            _configPageMailAccounts.SetAccounts(value);
        }

        public string SelectedMailAccount {
            get {
                return _configPageMailAccounts.GetSelectedAddress();
            }
            set {
                _configPageMailAccounts.SetSelectedAddress(value);
            }
        }

        /// <summary>
        /// Its Count decides whether navigation shows the key-select page (keys exist) or the
        /// key-create page (none exist).
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Belviren.GPG.PrimaryKey> PrivateKeys {
            get {
                return configPageKeySelect.PrivateKeys;
            }
            set {
                configPageKeySelect.PrivateKeys = value;
            }
        }

        public string SelectedPrivateKey {
            get {
                return configPageKeySelect.GetSelectedKeyId();
            }
            set {
                configPageKeySelect.SetSelectedKeyId(value);
            }
        }

        public bool RestartByLanguageChange {
            get {
                return this.configRestartByLanguageChange;
            }
        }

        /// <summary>
        /// Sets the language-restart flag, not _dirtyState, which other code writes directly.
        /// </summary>
        private void SetRestartByLanguageChange(bool restart) {
            this.configRestartByLanguageChange = restart;
        }

        /// <summary>
        /// With no mail accounts, the handler shows a message and closes the form with closeForce
        /// set, so no confirmation prompt appears.
        /// </summary>
        private void ConfigWizard_OnLoad(object sender, EventArgs e) {
            if ((this.GetMailAccounts().Count == 0)) {
                // Replaces the "<AppName>" placeholder with the same resource string that every
                // message box in this class uses as its caption.
                string accountErrorString = AppResources.anv().Replace("<AppName>", AppResources.are());
                MessageBox.Show(this, accountErrorString, AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.closeForce = true;
                this.Close();
            }

            // The same setting is written back from the checkbox in showNextPage and in the Cancel
            // click handler.
            Boolean configStateAtStart = Environment.Config.ShowConfigWizardAtStart();
            this.showAtStart.Checked = configStateAtStart;
            ConfigWizard_OnInit();
        }

        private void ConfigWizard_OnShown(object sender, EventArgs e) {
            this.CenterToParent();
        }

        /// <summary>
        /// Do all control initialization stuff here
        /// </summary>
        private void ConfigWizard_OnInit() {
            // Add control handler to all config pages
            AddPage(configPageStartP);
            // A language change closes the wizard through configPageStartP_OnLanguageChanged and
            // sets the restart flag.
            this.configPageStartP.AddLanguageChangedHandler(new LanguagePage.LanguageChangedHandler2(configPageStartP_OnLanguageChanged));
            // The language page's state-changed event opens the key-file import, the same handler
            // that the GnuPG page's action uses.
            this.configPageStartP.AddStateChanged(new System.EventHandler(configPageKeySelect_OnImportButtonClicked));
            // No old page exists yet, and wizPageId is already 0, so the index and the visible
            // page agree.
            this.ShowPageAsCurrent(null, configPageStartP);

            this.AddPage(configSettingsPageGPG);
            // While the GnuPG page reports activity, Back and Cancel are locked and closing asks
            // the busy-state question.
            this.configSettingsPageGPG.AddStateChangedHandler(new GnuPgConfigPage.StateChangedHandler(this.configSettingsPageGPG_OnStateChanged));
            this.configSettingsPageGPG.AddActionHandler(new GnuPgConfigPage.ActionHandler(this.configPageKeySelect_OnImportButtonClicked));

            this.AddPage(this._configPageMailAccounts);
            this.AddPage(this.configPageKeySelect);
            // The create request from the key-select page clears the key-create fields and
            // advances without validation, so PrepareNextPage cannot skip the key-create page.
            this.configPageKeySelect.AddCreateKeyPair(new System.EventHandler(this.configWiz_OnRegClick));
            // The import handler is attached only when the policy allows importing. Otherwise the
            // event has no handler from this class.
            if (KeyMgmtLogic.IsImportAllowedPublicOrPrivate) {
                this.configPageKeySelect.AddImportKeyPair(new System.EventHandler(this.configWiz_OnKeySelectImpClick));
            }

            this.AddPage(configPageKeyCreate);
            // A denied policy disables the page but leaves it in configPages, so its index and the
            // skip logic are unchanged.
            if (FeaturePolicies.DenyCreateKeyPair) {
                this.configPageKeyCreate.Enabled = false;
            } else {
                // The policy is checked again when the action runs. The address is lowercased
                // before it goes to NewKeyDialog together with the typed name, passphrase and
                // confirmation.
                this.configPageKeyCreate.AddPrimaryAction(new PasswordConfigPage.PageActionHandler((object sender, EventArgs e) => {
                    if (FeaturePolicies.DenyCreateKeyPair) {
                        return;
                    }

                    string activeMailAddress = this.SelectedMailAccount;
                    if ((!string.IsNullOrEmpty(activeMailAddress))) {
                        activeMailAddress = activeMailAddress.ToLower();
                    }

                    NewKeyDialog dlg = new NewKeyDialog(this.configPageKeyCreate.GetPrimaryText(), activeMailAddress, this.configPageKeyCreate.GetPasswordText(), this.configPageKeyCreate.GetConfirmText(), true);
                    if ((dlg.ShowDialog(this) != DialogResult.OK)) {
                        return;
                    }

                    // The key list is reloaded first so that selecting the new key ID finds it
                    // among PrivateKeys.
                    this.configPageKeySelect.LoadPrivateKeys();
                    // Takes the first sign-and-encrypt key returned for the new key ID. An empty
                    // result would throw on the index.
                    PrimaryKey pk0 = Belviren.GPG.GnuPGKeyList.Instance().PublicKeys(dlg.NewKey_KeyID, Belviren.GPG.GnuPGKeyCacheObject.EKeyUsage.Sign | Belviren.GPG.GnuPGKeyCacheObject.EKeyUsage.Encryption, false)[0];
                    this.SelectedPrivateKey = pk0.LongKeyID;
                    // Advancing without validation moves from key creation straight to the finish
                    // page and skips the generation path in buttonNextEvent.
                    this.buttonNextEvent(false);
                }));

                if (KeyMgmtLogic.IsImportAllowedPublicOrPrivate) {
                    this.configPageKeyCreate.AddSecondaryAction(new PasswordConfigPage.PageActionHandler(this.configWiz_OnImpClick));
                }
            }

            this.AddPage(configPageFinish);
            // Runs after every page is added, because the Next button text compares wizPageId with
            // configPages.Count - 1.
            this.updateButtons(null);
        }

        private void configPageStartP_OnLanguageChanged(object sender, EventArgs e) {
            SetRestartByLanguageChange(true);
            this.closeForce = true;
            this.Close();
        }

        /// <summary>
        /// The user selects a key file to import. If the import succeeds, the wizard is closed.
        /// </summary>
        private void configPageKeySelect_OnImportButtonClicked(object sender, System.EventArgs e) {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = AppResources.aec();

            if ((dlg.ShowDialog(this) != DialogResult.OK)) {
                return;
            }

            // MigrationForm imports the chosen file. The wizard then asks it whether the import
            // succeeded.
            MigrationForm imp = new MigrationForm(dlg.FileName);
            imp.ShowDialog();

            if ((imp.GetImportSucceeded())) {
                MessageBox.Show(AppResources.apg(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                // showNextPage clears the same ShowConfigWizard setting when the wizard finishes.
                Environment.Config.ShowConfigWizard().Value = false;
                this.closeForce = true;
                // Account settings are reloaded after a successful import, before the wizard
                // closes.
                Environment.Config.ReloadAccountSettings();

                this.Close();
            } else {
                MessageBox.Show(AppResources.apf(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            // Runs after both success and failure, refreshing the key list and the account page's
            // list.
            this.configPageKeySelect.LoadPrivateKeys();
            this._configPageMailAccounts.RefreshAccountList();
        }

        private void configWiz_OnRegClick(object sender, EventArgs e) {
            this.configPageKeyCreate.ClearEntries();
            this.buttonNextEvent(false);
        }

        private void configWiz_OnKeySelectImpClick(object sender, EventArgs e) {
            this.configImport();
            this.configPageKeySelect.LoadPrivateKeys();
        }

        /// <summary>
        /// This is the key-create page's secondary action. After the import, stepping back with
        /// validation lands on key selection if keys now exist; otherwise the skips continue toward
        /// earlier pages.
        /// </summary>
        private void configWiz_OnImpClick(object sender, EventArgs e) {
            this.configImport();
            this.configPageKeySelect.LoadPrivateKeys();
            this.switchToPreviousPage(true);
        }

        /// <summary>
        /// Stops when the policy denies importing or the file dialog is cancelled. Nothing is
        /// imported in either case.
        /// </summary>
        private void configImport() {
            if ((bool)Belviren.KeyManagement.FeaturePolicies.DenyImportKeyPair) {
                return;
            }

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".asc";
            if ((dlg.ShowDialog(this) != DialogResult.OK)) {
                return;
            }

            byte[] b = System.IO.File.ReadAllBytes(dlg.FileName);
            PGPFile pgpf = new PGPFile(b, false);
            // Only files that PGPFile reports as secret keys go on. Any other file shows an error
            // and imports nothing.
            if (!pgpf.IsSecretKey) {
                System.Windows.Forms.MessageBox.Show(this, AppResources.ajf(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            string output;
            // The text that GnuPG returns is shown as the message itself. The icon reflects the
            // success flag.
            bool success = GnuPG.ImportPublicKey(b, out output);
            System.Windows.Forms.MessageBox.Show(this, output, AppResources.aeu(), MessageBoxButtons.OK, success ? MessageBoxIcon.Information : MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Adds the specified page to the collection of control-pages
        /// </summary>
        private void AddPage(ConfigPage page) {
            // Do viewing stuff
            page.Visible = false;
            page.AddValidityChanged(new ConfigPage.ValidityChangedHandler(this.page_OnValidityChanged));

            // Add specified control to collection
            this.configPages.Add(page);

            // Add/dock control
            this.panel_cw.Controls.Add(page);
            page.Dock = DockStyle.Fill;
        }

        private void page_OnValidityChanged(object sender, PageChangedArgs e) {
            this.updateButtons(sender);
        }

        /// <summary>
        /// While e.IsBusy() is true, Back and Cancel are disabled and _dirtyState is set. Next follows
        /// only the page's own IsValid.
        /// </summary>
        private void configSettingsPageGPG_OnStateChanged(object sender, KeyFileStateEventArgs e) {
            bool controlsEnabled = !e.IsBusy();
            this.buttonBack.Enabled = controlsEnabled;
            this.buttonNext.Enabled = this.configSettingsPageGPG.IsValid();
            this.buttonCancel.Enabled = controlsEnabled;
            this._dirtyState = e.IsBusy();
        }

        private void buttonNext_Click(object sender, EventArgs e) {
            this.buttonNextEvent(true);
        }

        private void buttonBack_Click(object sender, EventArgs e) {
            this.switchToPreviousPage(true);
        }

        /// <summary>
        /// Next is enabled when the page is optional or valid. Back is visible only when wizPageId
        /// is above 1, so it is hidden on the language and GnuPG pages. The show-at-start checkbox
        /// appears only on the language page.
        /// </summary>
        private void updateButtons(object sender) {
            if (this.configCurPage != null) {
                this.buttonNext.Enabled = this.configCurPage.IsOptional || this.configCurPage.IsValid();
                this.buttonBack.Visible = (this.wizPageId > 1);
                this.showAtStart.Visible = (configCurPage.GetType() == typeof(LanguagePage));
            }

            updateTextOfNextButton();
        }

        /// <summary>
        /// The checks run in sequence and the last match wins, so the last-page text overrides the
        /// others.
        /// </summary>
        private void updateTextOfNextButton() {
            buttonNext.Text = AppResources.ave();
            if (this.configCurPage == this.configPageKeyCreate) {
                buttonNext.Text = AppResources.avd();
            }

            if (this.configCurPage == this.configPageStartP) {
                buttonNext.Text = AppResources.avf();
            }

            if (this.wizPageId == this.configPages.Count - 1) {
                buttonNext.Text = AppResources.avc();
            }
        }

        /// <summary>
        /// Matches the signature of GnuPG.GenerateKeyPair so that generation can run through
        /// BeginInvoke and EndInvoke with the key pair passed by ref.
        /// </summary>
        private delegate bool KeyPairGenerator(ref KeyPair keyPair, string passphrase, string argument = "0", string additional = "");

        /// <summary>
        /// Lets Control.Invoke run the completion handler on the UI thread.
        /// </summary>
        private delegate void AsyncCompletionCallback(IAsyncResult result);

        /// <summary>
        /// Go back to the previous page
        /// </summary>
        private void switchToPreviousPage(bool doValidation) {
            ConfigPage oldPage = this.configCurPage;
            this.wizPageId -= 1;
            ConfigPage newPage = this.configPages[this.wizPageId];
            if ((doValidation)) {
                newPage = this.PreparePreviousPage(newPage);
            }

            this.ShowPageAsCurrent(oldPage, newPage);

            this.updateButtons(null);
        }

        private void buttonNextEvent(bool doValidationOfCurrentPage) {
            // Reloads keys first so that the PrivateKeys counts used by PrepareNextPage are
            // current.
            this.configPageKeySelect.LoadPrivateKeys();

            // Finish page
            if (wizPageId == this.configPages.Count - 1) {
                showNextPage();
                return;
            }

            // The object casts compare references. Generation starts only when Next is pressed on
            // the key-create page.
            if (doValidationOfCurrentPage && (object)this.configCurPage == (object)this.configPageKeyCreate) {
                // The passphrase check runs only for GnuPG 1.4. A failed check shows a message and
                // stays on the page.
                if (GnuPG.Is14Version(null) && !GnuPG.PassphraseIsValidGpg14(this.configPageKeyCreate.GetPasswordText())) {
                    MessageBox.Show(this, AppResources.amh(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                this.configPageKeyCreate.SetBusy(true);

                this._dirtyState = true;
                buttonNext.Enabled = buttonBack.Enabled = buttonCancel.Enabled = false;
                string mailAddressOfAccount = null;
                Microsoft.Office.Interop.Outlook.Account account = null;
                try {
                    account = GupAccountsHelper.FindAccountForSmtp(SelectedMailAccount);
                    mailAddressOfAccount = GupAccountsHelper.GetEmailFromAccount(account);
                } finally {
                    // Releases the Outlook COM reference even when reading the address throws.
                    // account may still be null at this point.
                    GupCom.ReleaseComObject(account, false);
                }

                KeyPair generationKeyPair = new KeyPair(mailAddressOfAccount, this.configPageKeyCreate.GetPrimaryText(), null, null);
                generationKeyPair.Algorithm = Algorithm.RSA;
                generationKeyPair.SubKeyAlgorithm = Algorithm.RSA;
                try {
                    KeyPairGenerator progressFunctionExecutor = GnuPG.GenerateKeyPair;
                    // The delegate is passed as AsyncState so the completion handler can call
                    // EndInvoke on the same instance. The callback runs off the UI thread, so it
                    // uses Invoke to reach the handler.
                    progressFunctionExecutor.BeginInvoke(ref generationKeyPair, this.configPageKeyCreate.GetPasswordText(), StringTable.jp(951928894), string.Empty, new System.AsyncCallback((IAsyncResult result) => {
                        if (this.IsDisposed || !this.IsHandleCreated) {
                            return;
                        }
                        try {
                            this.Invoke(new AsyncCompletionCallback(this.SmtpKeyCreation_Completed_Invoked), new object[] {
                                result
                            });
                        } catch (ObjectDisposedException) {
                        } catch (InvalidOperationException) {
                        }
                    }), progressFunctionExecutor);
                    // Leaves the page unchanged. The completion handler advances once generation
                    // ends.
                    return;
                } catch (Exception _ex) {
                    // If starting generation throws, the exception is logged and the code falls
                    // through to the normal advance below.
                    GupLogger.LogException(_ex, true, false);
                }
            }

            // Other page
            if ((wizPageId < this.configPages.Count - 1)) {
                ConfigPage oldPage = this.configCurPage;
                this.wizPageId += 1;
                ConfigPage newPage = this.configPages[this.wizPageId];
                if (doValidationOfCurrentPage) {
                    newPage = this.PrepareNextPage(newPage);
                }

                this.ShowPageAsCurrent(oldPage, newPage);
            }

            this.updateButtons(null);
        }

        /// <summary>
        /// EndInvoke writes the generated pair into _result. Success needs both a true return and a
        /// non-empty BestKeyId.
        /// </summary>
        private void SmtpKeyCreation_Completed_Invoked(IAsyncResult r) {
            if (!r.IsCompleted) {
                return;
            }

            bool result = (r.AsyncState as KeyPairGenerator).EndInvoke(ref _result, r);
            bool created = result && !string.IsNullOrEmpty(this._result.BestKeyId);
            if (created) {
                this.SelectedPrivateKey = this._result.LongKeyID;

                MessageBox.Show(this, AppResources.afp(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // Reloading the key list repopulates the selection, so the new key ID is set again
                // after the reload.
                this.configPageKeySelect.LoadPrivateKeys();
                this.SelectedPrivateKey = this._result.LongKeyID;
                this.configPageKeyCreate.SetBusy(false);
                this.configPageKeyCreate.ClearEntries();
            } else {
                MessageBox.Show(this, AppResources.afq(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.configPageKeyCreate.SetBusy(false);
            }

            // Reset Buttons:
            this._dirtyState = false;
            buttonNext.Enabled = buttonBack.Enabled = buttonCancel.Enabled = true;
            if (!created) {
                // A failed generation stays on the key-create page.
                this.updateButtons(null);
                return;
            }
            // Runs after success and advances from the key-create page without
            // validation.
            this.buttonNextEvent(false);
        }

        /// <summary>
        /// The checks run in this order and each one moves wizPageId together with the page.
        /// Example with one account and no keys, from GnuPG (1): 2 becomes 3 by auto-selecting the
        /// account, then 3 becomes 4 because there are no keys. The key-create check comes before
        /// the key-select check, so jumping onto key creation is not then skipped.
        /// </summary>
        private ConfigPage PrepareNextPage(ConfigPage newPage) {
            if ((object)newPage == (object)this._configPageMailAccounts && this.GetMailAccounts().Count == 1) {
                // Reads the only entry of the dictionary through its enumerator.
                System.Collections.Generic.Dictionary<string, Belviren.OLCryptoEngine.AccountSettings>.Enumerator enu = this.GetMailAccounts().GetEnumerator();
                enu.MoveNext();
                System.Collections.Generic.KeyValuePair<string, Belviren.OLCryptoEngine.AccountSettings> singleKey = enu.Current;
                this.SelectedMailAccount = singleKey.Key;
                newPage = this.configPages[this.wizPageId += 1];
            }

            if ((object)newPage == (object)configPageKeyCreate && this.PrivateKeys.Count > 0) {
                newPage = this.configPages[this.wizPageId += 1];
            }

            if ((object)newPage == (object)configPageKeySelect && this.PrivateKeys.Count == 0) {
                newPage = this.configPages[this.wizPageId += 1];
            }

            return newPage;
        }

        /// <summary>
        /// Sets the previous page
        /// </summary>
        private ConfigPage PreparePreviousPage(ConfigPage newPage) {
            if (object.ReferenceEquals(newPage, this.configPageKeyCreate) && this.PrivateKeys.Count > 0) {
                newPage = this.configPages[this.wizPageId -= 1];
            }

            if ((object)newPage == (object)this.configPageKeySelect && this.PrivateKeys.Count == 0) {
                newPage = this.configPages[this.wizPageId -= 1];
            }

            if ((object)newPage == (object)this._configPageMailAccounts && GetMailAccounts().Count == 1) {
                newPage = this.configPages[this.wizPageId -= 1];
            }

            return newPage;
        }

        /// <summary>
        /// Show the specified page
        /// </summary>
        private void ShowPageAsCurrent(ConfigPage oldPage, ConfigPage newPage) {
            if (object.ReferenceEquals(newPage, configPageFinish)) {
                // A null version text becomes an empty string.
                configPageFinish.SetSecondValue(string.IsNullOrEmpty(configSettingsPageGPG.GetVersionText()) ? string.Empty : configSettingsPageGPG.GetVersionText());
                configPageFinish.SetThirdValue(SelectedMailAccount);
                configPageFinish.SetFirstValue(SelectedPrivateKey);
                configPageFinish.SetFourthValue(configPageKeySelect.GetSelectedKeyDisplay());
            }

            // labelLTitle receives the page's Description, and lbPageDescription receives its
            // Title, except the GnuPG page, which uses a fixed resource text.
            labelLTitle.Text = newPage.Description.Replace("<AppName>", AppResources.are());
            this.lbPageDescription.Text = newPage.GetType() == typeof(GnuPgConfigPage) ? AppResources.aed() : newPage.Title.Replace("<AppName>", AppResources.are());
            newPage.Visible = true;
            this.configCurPage = newPage;
            if ((oldPage != null)) {
                oldPage.Visible = false;
            }
        }

        /// <summary>
        /// Saves the language, the show-at-start choice and the GnuPG settings. The selected key
        /// becomes the default for the selected account, with GnuPG active, before the account
        /// settings are saved.
        /// </summary>
        private void showNextPage() {
            Environment.Config.Language.Value = configPageStartP.GetSelectedLanguage();
            Environment.Config.ShowConfigWizard().Value = false;
            Environment.Config.ShowConfigWizardAtStart().Value = showAtStart.Checked;
            configSettingsPageGPG.ApplySettings();

            Belviren.OLCryptoEngine.AccountSettingsMapper accset = Environment.Config.GetAccountSettings(SelectedMailAccount);
            accset.DefaultKey = SelectedPrivateKey;
            accset.IsGnuPGActive = true;

            Environment.Config.NotifyOnAccountSettingsChanged(true);

            // Set before the optional test mail, so the result is OK whatever happens with the
            // mail.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            if (configPageFinish.IsEnableChecked()) {
                // Defaults to the avn text and switches to axt only when SendEncryptedTestMail
                // returns true.
                string testMailstatus = AppResources.avn();
                if (Tools.SendEncryptedTestMail(SelectedMailAccount, SelectedPrivateKey, Belviren.OLCryptoEngine.SendOptionsProcessing.SendOptions.PgpStyle.SaveContentFormat)) {
                    testMailstatus = AppResources.axt();
                }
                MessageBox.Show(this, testMailstatus, AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            this.closeForce = true;
            this.Close();
        }

        /// <summary>
        /// Programmatic closes skip the prompt. Otherwise the user is asked, and the question
        /// differs while _dirtyState is set. Answering No cancels the close.
        /// </summary>
        private void ConfigWizard_OnFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
            if ((closeForce)) {
                return;
            }

            string closeQuestion = AppResources.awu();
            if ((this._dirtyState)) {
                closeQuestion = AppResources.awv();
            }

            DialogResult res = MessageBox.Show(this, closeQuestion, AppResources.are(), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            e.Cancel = (res == DialogResult.No);
        }

        protected override void Dispose(bool disposing) {
            if ((disposing && this.components != null)) {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout values come from the form's resources. The Cancel click saves the show-at-start
        /// checkbox and calls Close, which still asks for confirmation because closeForce is false.
        /// Load, Shown and FormClosing are wired here.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigWizard));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.panelTop = new System.Windows.Forms.Panel();
            this.labelLTitle = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel_cw = new System.Windows.Forms.Panel();
            this.lbPageDescription = new System.Windows.Forms.Label();
            this.buttonBack = new System.Windows.Forms.Button();
            this.showAtStart = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 4, 4);
            this.tableLayoutPanel1.Controls.Add(this.buttonNext, 3, 4);
            this.tableLayoutPanel1.Controls.Add(this.panelTop, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel_cw, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lbPageDescription, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonBack, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.showAtStart, 3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler((object sender, System.EventArgs e) => {
                Environment.Config.ShowConfigWizardAtStart().Value = showAtStart.Checked;
                this.Close();
            });
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            resources.ApplyResources(this.panelTop, "panelTop");
            this.panelTop.Controls.Add(this.labelLTitle);
            this.panelTop.Name = "panelTop";
            resources.ApplyResources(this.labelLTitle, "labelLTitle");
            this.labelLTitle.Name = "labelLTitle";
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = ((System.Drawing.Image)(AppResources.ahu()));
            this.pictureBox1.Name = "pictureBox1";
            this.tableLayoutPanel1.SetRowSpan(this.pictureBox1, 3);
            this.pictureBox1.TabStop = false;
            resources.ApplyResources(this.panel_cw, "panel_cw");
            this.panel_cw.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel1.SetColumnSpan(this.panel_cw, 4);
            this.panel_cw.Name = "panel_cw";
            this.tableLayoutPanel1.SetRowSpan(this.panel_cw, 2);
            this.lbPageDescription.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.SetColumnSpan(this.lbPageDescription, 6);
            resources.ApplyResources(this.lbPageDescription, "lbPageDescription");
            this.lbPageDescription.Name = "lbPageDescription";
            resources.ApplyResources(this.buttonBack, "buttonBack");
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            resources.ApplyResources(this.showAtStart, "showAtStart");
            this.tableLayoutPanel1.SetColumnSpan(this.showAtStart, 2);
            this.showAtStart.Name = "showAtStart";
            this.showAtStart.UseVisualStyleBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigWizard";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConfigWizard_OnFormClosing);
            this.Load += new System.EventHandler(this.ConfigWizard_OnLoad);
            this.Shown += new System.EventHandler(this.ConfigWizard_OnShown);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panelTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
