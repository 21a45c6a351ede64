/*
 * Runs the dialog for creating or editing one sending rule. The constructor fills the three option
 * combo boxes, loads every keyring key into a checkable list and adds one condition row. When a
 * rule is passed in, it then copies that rule's name, conditions and options into the controls.
 * Each edit raises an event that recomputes validity through RuleIsValid, which also drives the
 * save button, the missing-key label and the name panel color. Edits made after the first paint
 * mark the dialog dirty. SaveSettings checks the name, its uniqueness and the conditions, then
 * sets DialogResult to OK, which closes the modal dialog; RuleEdit_FormClosing asks about unsaved
 * edits, and callers read the outcome through GetRule.
 */
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.Tools.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SendOptions = Belviren.OLCryptoEngine.SendOptionsProcessing.SendOptions;

namespace Belviren.GPG4O.Main.RuleEditor
{
    /// <summary>
    /// Runderstellungsfenster
    /// </summary>
    public class RuleEdit : Form
    {
        /// <summary>
        /// True when an existing rule was passed in; SaveSettings then skips the duplicate-name
        /// check as long as the name is unchanged.
        /// </summary>
        private bool _editingExistingRule = false;
        /// <summary>
        /// Set on the first paint. Until then RuleIsValid returns false and the change handlers
        /// mark nothing dirty, so the constructor's own setup never counts as an edit.
        /// </summary>
        private bool _formPainted = false;
        /// <summary>
        /// Holds the result of the last save button click; the cancel button clears it.
        /// RuleEdit_FormClosing prompts only while this is false and otherwise retries the save
        /// silently.
        /// </summary>
        private bool _somethingChanged = false;
        /// <summary>
        /// False while the constructor runs and set at its end. From then on, ListView2_ItemChecked
        /// unchecks expired keys instead of only warning about them.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Dirty flag, set by edits made after the first paint and read by RuleEdit_FormClosing.
        /// </summary>
        private bool _hasUnsavedChanges = false;
        /// <summary>
        /// Limits the expired-key notice shown during construction to a single message box.
        /// </summary>
        private bool _warnOutdatedKey = false;
        /// <summary>
        /// False while the last encryption option is selected; RuleIsValid then doesn't require a
        /// checked key.
        /// </summary>
        private bool _keyRequired = true;
        private Keyring _keyring;
        private Rulelist _Rules;
        /// <summary>
        /// Regelname vor Änderung (im Falle von einer Änderung einer Regel notwendig)
        /// </summary>
        private string _preChangeName;
        /// <summary>
        /// Background of the name panel while the name is blank; RuleIsValid switches it to light
        /// green once a name is entered.
        /// </summary>
        internal static readonly Color InvalidInputColor = Color.FromArgb(255, 255, 100, 100);

        private IContainer components;
        private ColumnHeader spMail;
        private ListView listView2;
        private ColumnHeader spSchlüssel;
        private Button buttonSpeichern;
        private Button buttonPlus;
        private FlowLayoutPanel flowLayoutPanel1;
        private TextBox textBox1;
        private Button button2;
        private ImageComboBox comboBox4;
        private ImageComboBox comboBox2;
        private ImageComboBox comboBox3;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label labelKeyMissing;
        private Label label4;
        private ImageList imageList1;
        private Panel kopfDesMuses;
        private ToolTip toolTip1;
        private Label label5;
        private GroupBox groupBox1;
        private Label label6;
        private GroupBox groupBox2;
        private Label label7;
        private GroupBox groupBox3;
        private Label label8;
        private GroupBox groupBox4;

        /// <summary>
        /// The only Constructor. Needing the fitting Keyring to set the possible keys and the type of Rule (if it is an edit)
        /// </summary>
        /// <param name="ruleKeyring">the keyring to search the keys from</param>
        /// <param name="editingRule">if editing the already chosen rule</param>
        public RuleEdit(Keyring ruleKeyring, Rulelist rules, Rule editingRule = null)
        {
            InitializeComponent();

            _editingExistingRule = editingRule != null;
            _Rules = rules;
            // The keyring must be assigned before SetKeyList below reads it, and the combo items
            // added by SetReiter must exist before SetRuleSettings can select them by tag.
            _keyring = ruleKeyring;

            //Setze Images
            SetReiter();
            //Fülle Keys
            SetKeyList(editingRule);
            //setze Standard-PC-Einstellungen
            SetRuleSettings(SendOptions.Encrypt.NoNchange, SendOptions.Sign.NoNchange, SendOptions.PgpStyle.NoNchange);
            //Setze Listengrößen
            ResizeColumnHeader(listView2);
            //Füge Bedingung hinzu
            flowLayoutPanel1.Controls.Add(new ConditionControl());
            // One condition row always exists. When editing, SetBedingungen fills this row with
            // condition 0 and appends new rows for the remaining conditions.
            GenerateConditionControlEvents(flowLayoutPanel1.Controls.Count - 1);
            //Setze Fehler Color
            kopfDesMuses.BackColor = InvalidInputColor;
            #region Editing
            //Wenn ein Rule zur bearbeitung an das Fenster übergeben wurde soll es Daten übernehmen.
            if (_editingExistingRule)
            {
                SetRegelName(editingRule.Name);
                // Kept so SaveSettings can tell a rename, which needs the duplicate-name check,
                // from an unchanged name.
                _preChangeName = editingRule.Name;
                for (int i = 0; i < editingRule.Conditions.Count; i++)
                {
                    SetBedingungen(i, editingRule.Conditions[i]);
                }

                // Replaces the NoNchange defaults. The combo change handlers fire here but mark
                // nothing dirty, because the form hasn't painted yet.
                SetRuleSettings(editingRule.Encrypt, editingRule.Sign, editingRule.PGPStyle);
                Text = AppResources.Get_EDITTITEL();
            }
            #endregion
            //set Focus to Name
            textBox1.Select();
            textBox1.Focus();

            this.PerformAutoScale();
            this.PerformLayout();
            // From here on, checking an expired key in the list is reverted; see
            // ListView2_ItemChecked.
            _initialized = true;
        }

        #region Controlevents
        private void CBar_buttonPlus_Click(object sender, EventArgs e)
        {
            ConditionControl conditionControl = new ConditionControl();
            flowLayoutPanel1.Controls.Add(conditionControl);
            // Hooks the new row's inner controls so that its edits revalidate and mark the dialog
            // dirty; the index is that of the row just added.
            GenerateConditionControlEvents(flowLayoutPanel1.Controls.Count - 1);

            //Scrolle nach unten
            System.Windows.Forms.VScrollProperties vscroll = flowLayoutPanel1.VerticalScroll;
            // Scrolls down one page, clamped to the maximum. With Value 0, LargeChange 50 and
            // Maximum 30, the value becomes 30.
            vscroll.Value = vscroll.Value = Math.Min(vscroll.Maximum, vscroll.Value + vscroll.LargeChange);
            if (conditionControl.Visible && conditionControl.Enabled)
                conditionControl.Focus();
        }

        private void Button2_Click(object sender, EventArgs e)
        {
            // Makes RuleEdit_FormClosing treat the dialog as unsaved, so pending edits still
            // trigger the save prompt when it closes.
            _somethingChanged = false;
        }

        private void ButtonSpeichern_Click(object sender, EventArgs e)
        {
            // On success SaveSettings sets DialogResult to OK, which closes the modal dialog; the
            // stored result stops RuleEdit_FormClosing from prompting again.
            _somethingChanged = SaveSettings();
        }

        private void RuleEdit_Paint(object sender, PaintEventArgs e)
        {
            // Validation waits for this flag, so the save button stays disabled until the form has
            // been drawn once.
            _formPainted = true;
            buttonSpeichern.Enabled = RuleIsValid();
        }

        /// <summary>
        /// Holt die im Fenster eingestellte Regel in Form eines Rule-Element
        /// </summary>
        /// <returns>Rule-Element mit in dieser Form konfigurierter Regel</returns>
        public Rule GetRule()
        {
            // Builds a fresh Rule from the current control state on each call; nothing is written
            // back to the rule passed to the constructor.
            Rule tempRule = new Rule();
            //Setze Namen
            tempRule.Name = textBox1.Text;
            //Setze Umgang mit E-Mail
            tempRule.Encrypt = (SendOptions.Encrypt)comboBox3.SelectedItemTag;
            tempRule.Sign = (SendOptions.Sign)comboBox2.SelectedItemTag;
            tempRule.PGPStyle = (SendOptions.PgpStyle)comboBox4.SelectedItemTag;

            #region Füge Bedingungen hinzu
            // Conditions keep the panel order, and every panel child is cast to ConditionControl.
            for (int i = 0; i <= flowLayoutPanel1.Controls.Count - 1; i++)
            {
                ConditionControl conditionControl = (ConditionControl)flowLayoutPanel1.Controls[i];
                Condition condition = new Condition((Condition.ConditionField)conditionControl.SelectedType, (Condition.ConditionLike)conditionControl.SelectedLike, conditionControl.TextData);
                tempRule.Conditions.Add(condition);
            }
            #endregion Füge Bedingungen hinzu

            #region Füge Keys hinzu
            // UseDefaultKey becomes true only when a checked row's key column equals the fixed
            // StringTable entry; the first such match ends the search.
            tempRule.UseDefaultKey = false;
            //Hinzufügen
            foreach (ListViewItem eintrag in listView2.Items)
            {
                //Hinzufügen des Absender (DefaultKey-Flag)
                if (eintrag.SubItems[spSchlüssel.Index].Text == StringTable.Get(951928894) && eintrag.Checked)
                {
                    tempRule.UseDefaultKey = true;
                    break;
                }
            }
            //Durchsuche nach aktiven Regeln
            for (int i = 1; i < listView2.Items.Count; i++)
            {
                // The loop starts at row 1, so row 0 never becomes an explicit key. Each checked
                // row adds its mail column and key column text.
                if (listView2.Items[i].Checked)
                {
                    tempRule.AddKey(listView2.Items[i].SubItems[spMail.Index].Text, listView2.Items[i].SubItems[spSchlüssel.Index].Text);
                }
            }
            #endregion

            return tempRule;
        }

        /// <summary>
        /// Checks if rule is save
        /// </summary>
        /// <returns>if rule is save</returns>
        private bool RuleIsValid()
        {
            // Returns false before the first paint without touching the indicator controls.
            if (!_formPainted)
            {
                return false;
            }

            //Name vorhanden
            bool nameSet = !String.IsNullOrWhiteSpace(textBox1.Text) && !String.IsNullOrEmpty(textBox1.Text);
            bool keySelected = false;
            bool expiredKeySelected = false;

            // When keys are required, any checked row whose mail text Rulemanager reports as
            // expired makes the rule invalid and ends the scan. Example: rows A (checked, valid)
            // and B (checked, expired) leave keySelected and expiredKeySelected both true, so the
            // result is false.
            if (_keyRequired)
            {
                foreach (ListViewItem eintrag in listView2.Items)
                {
                    if (eintrag.Checked)
                    {
                        if (Rulemanager.Instance.gpgKeys.IsExpired(eintrag.Text))
                        {
                            expiredKeySelected = true;
                            break;
                        }
                        keySelected = true;
                    }
                }
            }
            else
            {
                keySelected = true;
            }

            // Besides returning the result, these lines update the add-condition button, the
            // missing-key label and the name panel color, so every caller refreshes all three.
            buttonPlus.Enabled = CheckConditions(false);
            labelKeyMissing.Visible = !keySelected;
            kopfDesMuses.BackColor = nameSet ? Color.LightGreen : InvalidInputColor;

            // Valid means a non-blank name, a checked key (or no key required) and no checked
            // expired key.
            return nameSet & keySelected && !expiredKeySelected;
        }
        #endregion
        #region Setzfunktionen

        /// <summary>
        /// Setzt den Name einer Regel dar.
        /// </summary>
        /// <param name="Name">name zu setzen</param>
        public void SetRegelName(string Name)
        {
            textBox1.Text = Name;
        }

        /// <summary>
        /// Setze die Einstellungen der Regel.
        /// </summary>
        /// <param name="enc">Einstellung zu Encrypt</param>
        /// <param name="sign">Einstellung zu Sign</param>
        /// <param name="pgpStyle">Einstellung zu PGPStyle</param>
        public void SetRuleSettings(SendOptions.Encrypt enc, SendOptions.Sign sign, SendOptions.PgpStyle pgpStyle)
        {
            //Setze die gegebene Übergabe
            try
            {
                // SelectedItemTag selects the item whose tag matches the value; any exception is
                // logged and not rethrown.
                comboBox3.SelectedItemTag = enc;
                comboBox2.SelectedItemTag = sign;
                comboBox4.SelectedItemTag = pgpStyle;
            }
            catch (Exception e)
            {
                GupLogger.LogException(e, true, false);
            }
        }

        /// <summary>
        /// Setze die Einstellungen zum Versand von Emails
        /// </summary>
        /// <param name="Mail">Mail</param>
        /// <param name="KeyID">KeyID</param>
        public void SetKeys(string Mail, string KeyID)
        {
            try
            {
                // Appends a row with the mail as item text and the key ID as second column, the
                // same layout that SetKeyList uses.
                ListViewItem itm = new ListViewItem();
                itm.Text = Mail;
                itm.SubItems.Add(KeyID);
                listView2.Items.Add(itm);
            }
            catch (Exception e)
            {
                GupLogger.LogException(e, true, false);
            }
        }

        /// <summary>
        /// Setzte die Möglichen Schlüssel für die Regel und aktiviert bzw. deaktiviert diese.
        /// </summary>
        /// <param name="KeyString">Aktiven Keystring.</param>
        /// <returns>false, wenn ein Schlüssel übergeben wurde, der nicht im Keyring liegt. Sonst true.</returns>
        public bool CheckKeys(string KeyString)
        {
            bool ret = true;
            try
            {
                // Entries are expected to end with ';', because the loop stops before the last
                // segment. Example: "a@x; b@y;" splits into "a@x", " b@y" and "", and only the
                // first two are looked up, with leading spaces trimmed.
                string[] Keys = KeyString.Split(';');

                for (int i = 0; i < Keys.Length - 1; i++)
                {
                    if (String.IsNullOrEmpty(Keys[i]))
                    {
                        continue;
                    }

                    // FindItemWithText with one argument does a prefix search that includes
                    // subitems, so the text can match either the mail or the key ID column; the
                    // first matching row gets checked.
                    ListViewItem result = listView2.FindItemWithText(Keys[i].TrimStart(' '));
                    if (result != null)
                        listView2.Items[result.Index].Checked = true;
                    else
                        ret = false;
                }
            }
            catch (Exception e)
            {
                GupLogger.LogException(e, true, false);
                // Any failure, such as a null KeyString, counts as a missing key.
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Check needed keys of a Rule
        /// </summary>
        /// <param name="RuleObj">to check</param>
        public void CheckKeys(Rule RuleObj)
        {
            // The sender row is found by comparing its key column with the same fixed StringTable
            // entry that GetRule uses.
            if (RuleObj.UseDefaultKey)
            {
                //Suche Absenderschlüssel
                foreach (ListViewItem itm in listView2.Items)
                {
                    if (itm.SubItems[spSchlüssel.Index].Text == StringTable.Get(951928894))
                    {
                        itm.Checked = true;
                        break;
                    }
                }
            }
            // A single warning covers any number of explicit keys that are missing from the list.
            if (!CheckKeys(RuleObj.GetKeyListAsString(false)))
            {
                MessageBox.Show(this, AppResources.Get_MESSAGE_EMAIL_NOT_FOUND_KEYRING(), AppResources.Get_RULE_ERROR_TITLE(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Setzt eine Bedingung
        /// </summary>
        /// <param name="index">Die Nummer der Bedingung, in der aufsteigenden Liste</param>
        /// <param name="Type">Feld der Bedingung</param>
        /// <param name="Like">Gleich, enthält, hat Wert oder Beginnt mit</param>
        /// <param name="AdditionalText">Suchbegriff</param>
        public void SetBedingungen(int index, int Type, int Like, string AdditionalText)
        {
            // Index 0 reuses the row the constructor created, while every other index appends a
            // row. Callers must therefore pass 0, 1, 2 in order; otherwise the lookup below goes
            // out of range or writes into the wrong row.
            if (index > 0)
            {
                flowLayoutPanel1.Controls.Add(new ConditionControl());
                // This works because, when indices arrive in order, the row just added sits at
                // this index.
                GenerateConditionControlEvents(index);
            }
            ConditionControl controlNeu = (ConditionControl)flowLayoutPanel1.Controls[index];
            controlNeu.SelectedType = Type;
            controlNeu.SelectedLike = Like;
            controlNeu.TextData = AdditionalText;
        }

        /// <summary>
        /// Sets the condition saved
        /// </summary>
        /// <param name="index">cond number</param>
        /// <param name="condition">the condition</param>
        public void SetBedingungen(int index, Condition condition)
        {
            // Field and Like are passed as the integer values that ConditionControl takes; GetRule
            // casts them back to the Condition enums.
            SetBedingungen(index, (int)condition.Field, (int)condition.Like, condition.Value);
        }
        #endregion
        #region Internal functions
        /// <summary>
        /// Fills the dialogs key list with all keys of the keyring.
        /// Select if keys are in the rule and mark them off
        /// </summary>
        /// <param name="selectedRule">Rule to set the used</param>
        private void SetKeyList(Rule selectedRule)
        {
            List<string> usedKeys = null;
            if (selectedRule != null)
            {
                // A copy, so removing matched IDs below leaves the rule untouched; any IDs still
                // left after the loop were not found in the keyring.
                usedKeys = new List<string>(selectedRule.LongKeyIDs);
            }
            //Initialisiere alle Keys
            for (int i = 0; i < _keyring.GetSize(); i++)
            {
                ListViewItem itm = new ListViewItem();
                //Wenn es der Person selbst gehört
                if (_keyring.GetLongKeyID(i) == Keyring.currentUserLongKeyID)
                {
                    // The current user's own key shows a fixed label instead of its user ID. It is
                    // checked for a new rule, or when the rule uses the default key.
                    itm.Text = AppResources.Get_SCHLUESSEL_ABSENDERSCHLUESSEL();
                    itm.Checked = selectedRule == null || selectedRule.UseDefaultKey;
                }
                else
                {
                    itm.Text = _keyring.GetUserID(i);
                    // For a new rule usedKeys is null, so the comparison is false and every other
                    // row starts unchecked.
                    itm.Checked = usedKeys?.Contains(_keyring.GetLongKeyID(i)) == true;
                    usedKeys?.Remove(_keyring.GetLongKeyID(i));
                }
                itm.SubItems.Add(_keyring.GetLongKeyID(i));
                // Expired keys are still listed and can be checked, only shown in gray;
                // RuleIsValid rejects them.
                if (_keyring.IsExpired(i)) //Keys, die abgelaufen sind, sind grau
                {
                    itm.BackColor = Color.LightGray;
                }
                listView2.Items.Add(itm);
            }
            // usedKeys is null for a new rule, so the comparison is false and no warning appears.
            if (usedKeys?.Count > 0)
            { //if there are keys remaining (that are not in the keyring)
              //warn user
                MessageBox.Show(this, AppResources.Get_MESSAGE_EMAIL_NOT_FOUND_KEYRING(), AppResources.Get_RULE_ERROR_TITLE(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Initialize the dialogs DisplayBoxes for regulating the mailoptions
        /// </summary>
        private void SetReiter()
        {
            // Each item carries its SendOptions value as tag, and the number before it is its
            // image index in imageList1, with -1 meaning no image. The comboBox3 order matters
            // because ComboBox3_SelectedIndexChanged tests indices: 0 no change, 1 never, 2
            // always, 3 when possible.
            comboBox3.ImageList = imageList1;
            comboBox2.ImageList = imageList1;
            comboBox4.ImageList = imageList1;
            comboBox3.Items.Add(new ImageComboItem(AppResources.Get_NO_CHANGE(), this.Font, Color.Black, -1, SendOptions.Encrypt.NoNchange));
            comboBox3.Items.Add(new ImageComboItem(AppResources.Get_RULE_NEVER(), this.Font, Color.Black, 0, SendOptions.Encrypt.Never));
            comboBox3.Items.Add(new ImageComboItem(AppResources.Get_RULE_ALWAYS(), this.Font, Color.Black, 1, SendOptions.Encrypt.Always));
            comboBox3.Items.Add(new ImageComboItem(AppResources.Get_RULE_POSSIBLE(), this.Font, Color.Black, 2, SendOptions.Encrypt.WhenPossible));
            // The sign box has no always entry, so it holds only three items.
            comboBox2.Items.Add(new ImageComboItem(AppResources.Get_NO_CHANGE(), this.Font, Color.Black, -1, SendOptions.Sign.NoNchange));
            comboBox2.Items.Add(new ImageComboItem(AppResources.Get_RULE_NEVER(), this.Font, Color.Black, 0, SendOptions.Sign.Never));
            comboBox2.Items.Add(new ImageComboItem(AppResources.Get_RULE_POSSIBLE(), this.Font, Color.Black, 2, SendOptions.Sign.WhenPossible));
            comboBox4.Items.Add(new ImageComboItem(AppResources.Get_NO_CHANGE(), this.Font, Color.Black, -1, SendOptions.PgpStyle.NoNchange));
            comboBox4.Items.Add(new ImageComboItem(AppResources.Get_PGP_STYLE_INLINE(), this.Font, Color.Black, 1, SendOptions.PgpStyle.PGPInline));
            comboBox4.Items.Add(new ImageComboItem(AppResources.Get_PGP_STYLE_MIME_MODERNPCKS(), this.Font, Color.Black, 0, SendOptions.PgpStyle.PGPModernPCKS));
            comboBox4.Items.Add(new ImageComboItem(AppResources.Get_PGP_STYLE_MIME_ENCRYPTED(), this.Font, Color.Black, 0, SendOptions.PgpStyle.PGPInlineMIMEMultipartEncrypted));
            comboBox4.Items.Add(new ImageComboItem(AppResources.Get_PGP_STYLE_INLINE_FORCE(), this.Font, Color.Black, 3, SendOptions.PgpStyle.PGPInlineForced));
            comboBox4.Items.Add(new ImageComboItem(AppResources.Get_PGP_STYLE_MIME_MULTI(), this.Font, Color.Black, 0, SendOptions.PgpStyle.PGPInlineMIMEMultipart));
        }

        /// <summary>
        /// Alle Spalten der gegebenen Listview auf ihre Maximalgröße setzen
        /// </summary>
        /// <param name="listview">die Listview </param>
        private void ResizeColumnHeader(ListView listview)
        {
            foreach (ColumnHeader column in listview.Columns)
            {
                // A width of -2 makes the ListView size the column to its header text, with the
                // last column filling the remaining width.
                column.Width = -2;
            }
        }

        /// <summary>
        /// Prüft, ob alle Konditionen einen Wert enthalten
        /// </summary>
        /// <param name="showError">Zeigt eine Fehlermeldung an, wenn eine Kondition keinen Wert hat.</param>
        /// <returns>Bool. True, wenn alle Konditionen ok sind.</returns>

        private bool CheckConditions(bool showError)
        {
            for (int i = 0; i < flowLayoutPanel1.Controls.Count; i++)
            {
                ConditionControl kont = (ConditionControl)flowLayoutPanel1.Controls[i];
                // Update repaints any invalidated area of the row synchronously before its text is
                // read.
                kont.Update();
                // The first blank row fails the check. With showError, the message names that
                // row's field through RuleOverview.FieldStrings, indexed by SelectedType.
                if (String.IsNullOrWhiteSpace(kont.TextData) || kont.TextData.Length < 1)
                {
                    if (showError)
                        MessageBox.Show(this, string.Format(AppResources.Get_RULE_EXPLAIN_CONDITION_NEED_VALUE(), RuleOverview.FieldStrings[kont.SelectedType]), AppResources.Get_RULE_ERROR_TITLE(), MessageBoxButtons.OK, MessageBoxIcon.Stop);

                    return false;
                }
                // True is returned only on reaching the last row, so an empty panel falls through
                // to false. Example: three filled rows return true at i = 2; if row 1 is blank,
                // false is returned at i = 1.
                if (i == flowLayoutPanel1.Controls.Count - 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Prüft die Regel und setzt bei Erfolg das DialogResult auf OK.
        /// </summary>
        private bool SaveSettings()
        {
            bool ret = false;

            // Reset first so the modal dialog stays open on any failure; only the OK assignment
            // below closes it.
            DialogResult = DialogResult.None;

            if (!RuleIsValid())
            {
                MessageBox.Show(this, AppResources.Get_RULE_EMPTY_USED_AS_DEFAULT(), AppResources.Get_RULE_ERROR_TITLE(), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }

            //Check if there isnt a Rule with that name
            if (_preChangeName != textBox1.Text || !_editingExistingRule)
            {
                // Checked only for a new rule or a renamed one, so saving an edited rule under its
                // own name doesn't collide with itself.
                if (!Rulemanager.Instance.RuleInsertPossible(textBox1.Text))
                {
                    MessageBox.Show(this, AppResources.Get_MESSAGE_RULE_WITH_SAME_NAME_EXISTS(), AppResources.Get_RULE_ERROR_TITLE(), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return ret;
                }
            }
            
            // Conditions are checked last and, unlike in RuleIsValid, an error message is shown
            // for the first blank one.
            if (CheckConditions(true))
            {
                DialogResult = DialogResult.OK;
                ret = true;
            }
            return ret;
        }
        #endregion
        #region Needful Events

        private void ListView2_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // The expired test uses the row's mail text through Rulemanager. During construction
            // only one notice appears and the check stays. Afterwards the check is undone and the
            // handler returns early, which raises this event again for the unchecked state.
            if (e.Item.Checked && Rulemanager.Instance.gpgKeys.IsExpired(e.Item.Text))
            {
                if (!_warnOutdatedKey && !_initialized)
                {
                    MessageBox.Show(this, AppResources.Get_PGP_EXPIRED_MESSAGE(), AppResources.Get_RULE_ERROR_TITLE(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    _warnOutdatedKey = true;
                }
                if (_initialized)
                {
                    MessageBox.Show(this, AppResources.Get_EXPIRED_KEY_SEND_ERROR_MSG(), AppResources.Get_RULE_ERROR_TITLE(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    e.Item.Checked = false;
                    return;
                }
            }

            // Checking or unchecking any row counts as an edit once the form has painted.
            if (_formPainted)
            {
                _hasUnsavedChanges = true;
            }
            
            buttonSpeichern.Enabled = RuleIsValid();
        }

        private void TextBox1_TextChanged(object sender, EventArgs e)
        {
            buttonSpeichern.Enabled = RuleIsValid();
            // Typing marks the dialog dirty only after the first paint, so the SetRegelName call
            // in the constructor doesn't.
            if (_formPainted)
            {
                _hasUnsavedChanges = true;
            }
        }

        private void FlPanel_Paint(object sender, PaintEventArgs e)
        {
            // Delete buttons appear only when more than one row exists, so the last remaining
            // condition offers no delete button.
            for (int i = 0; i < flowLayoutPanel1.Controls.Count; i++)
            {
                ((ConditionControl)flowLayoutPanel1.Controls[i]).DeleteButtonVisibility = flowLayoutPanel1.Controls.Count > 1;
            }
        }

        private void ComboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Indices follow SetReiter's order. The key list is enabled, and keys are required, for
            // all items but the last.
            _keyRequired = !(comboBox3.SelectedIndex == comboBox3.Items.Count - 1);
            listView2.Enabled = _keyRequired;
            buttonSpeichern.Enabled = RuleIsValid();
            if (_formPainted)
            {
                _hasUnsavedChanges = true;
            }
        }

        private void ComboBox2_selectedIndexChanged(object sender, EventArgs e)
        {
            if (_formPainted)
            {
                _hasUnsavedChanges = true;
            }
        }

        private void ComboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_formPainted)
            {
                _hasUnsavedChanges = true;
            }
        }

        /// <summary>
        /// Relies on ConditionControl's child order: children 0 and 1 must be ComboBoxes and child
        /// 2 must raise TextChanged. Any other layout makes the casts throw.
        /// </summary>
        private void GenerateConditionControlEvents(int index)
        {
            ((ComboBox)flowLayoutPanel1.Controls[index].Controls[0]).SelectedIndexChanged += ConditionControl_SelectedIndexChanged;
            ((ComboBox)flowLayoutPanel1.Controls[index].Controls[1]).SelectedIndexChanged += ConditionControl_Type;
            flowLayoutPanel1.Controls[index].Controls[2].TextChanged += Kond_TextChanged;
        }

        private void Kond_TextChanged(object sender, EventArgs e)
        {
            // Rechecks without messages, so the add button stays disabled while any condition is
            // blank.
            buttonPlus.Enabled = CheckConditions(false);
            if (_formPainted)
            {
                _hasUnsavedChanges = true;
            }
        }

        private void ConditionControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_formPainted)
            {
                _hasUnsavedChanges = true;
            }
        }

        private void ConditionControl_Type(object sender, EventArgs e)
        {
            if (_formPainted)
            {
                _hasUnsavedChanges = true;
            }
        }

        private void RuleEdit_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unsaved edits bring up a Yes/No/Cancel prompt with Cancel as default. Yes saves and
            // keeps the form open if saving fails; No closes with DialogResult.No; Cancel keeps
            // the form open.
            if (_hasUnsavedChanges && !_somethingChanged)
            {
                DialogResult result = MessageBox.Show(this, AppResources.Get_RULE_EXIT_NOT_WITH_CHANGES(), AppResources.Get_RULE_ERROR_TITLE(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
                switch (result)
                {
                    case DialogResult.Yes:
                        e.Cancel = !SaveSettings();
                        // After a failed save this flag becomes true. A later close attempt then
                        // skips the prompt and retries SaveSettings directly, and the form stays
                        // open while that keeps failing.
                        _somethingChanged = e.Cancel;
                        break;
                    case DialogResult.No:
                        e.Cancel = false;
                        DialogResult = result;
                        break;
                    case DialogResult.Cancel:
                        e.Cancel = true;
                        break;
                    default:
                        break;
                }
                return;
            }
            // Reached after a save button click or after a failed save from the prompt. The rule
            // is validated again and closing is cancelled if that fails; on success DialogResult
            // becomes OK.
            if (_hasUnsavedChanges)
            {
                e.Cancel = !SaveSettings();
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer container, which holds the image list and tooltip, before the base
        /// form cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls from the form's resources and wires every event handler
        /// the dialog uses. Control names and resource keys are taken from StringTable entries.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RuleEdit));
            spMail = new ColumnHeader();
            listView2 = new ListView();
            spSchlüssel = new ColumnHeader();
            buttonSpeichern = new Button();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            buttonPlus = new Button();
            flowLayoutPanel1 = new FlowLayoutPanel();
            textBox1 = new TextBox();
            button2 = new Button();
            labelKeyMissing = new Label();
            label4 = new Label();
            imageList1 = new ImageList(components);
            kopfDesMuses = new Panel();
            toolTip1 = new ToolTip(components);
            label5 = new Label();
            groupBox1 = new GroupBox();
            label6 = new Label();
            groupBox2 = new GroupBox();
            label7 = new Label();
            groupBox3 = new GroupBox();
            label8 = new Label();
            groupBox4 = new GroupBox();
            comboBox4 = new ImageComboBox();
            comboBox2 = new ImageComboBox();
            comboBox3 = new ImageComboBox();
            kopfDesMuses.SuspendLayout();
            SuspendLayout();
            // 
            // spMail
            // 
            resources.ApplyResources(spMail, StringTable.Get(951942791));
            // 
            // listView2
            // 
            resources.ApplyResources(listView2, StringTable.Get(951972523));
            listView2.Activation = ItemActivation.OneClick;
            listView2.CheckBoxes = true;
            listView2.Columns.AddRange(new ColumnHeader[] { spMail, spSchlüssel });
            listView2.FullRowSelect = true;
            listView2.HideSelection = false;
            listView2.Name = StringTable.Get(951972523);
            toolTip1.SetToolTip(listView2, resources.GetString(StringTable.Get(951972539)));
            listView2.UseCompatibleStateImageBehavior = false;
            listView2.View = View.Details;
            listView2.ItemChecked += ListView2_ItemChecked;
            // 
            // spSchlüssel
            // 
            resources.ApplyResources(spSchlüssel, StringTable.Get(951972435));
            // 
            // buttonSpeichern
            // 
            resources.ApplyResources(buttonSpeichern, StringTable.Get(951972455));
            buttonSpeichern.Name = StringTable.Get(951972455);
            toolTip1.SetToolTip(buttonSpeichern, resources.GetString(StringTable.Get(951972458)));
            buttonSpeichern.UseVisualStyleBackColor = true;
            buttonSpeichern.Click += ButtonSpeichern_Click;
            // 
            // label1
            // 
            resources.ApplyResources(label1, StringTable.Get(951972357));
            label1.Name = StringTable.Get(951972357);
            toolTip1.SetToolTip(label1, resources.GetString(StringTable.Get(951972369)));
            // 
            // label2
            // 
            resources.ApplyResources(label2, StringTable.Get(951972405));
            label2.Name = StringTable.Get(951972405);
            toolTip1.SetToolTip(label2, resources.GetString(StringTable.Get(951972801)));
            // 
            // label3
            // 
            resources.ApplyResources(label3, StringTable.Get(951972837));
            label3.Name = StringTable.Get(951972837);
            toolTip1.SetToolTip(label3, resources.GetString(StringTable.Get(951972862)));
            // 
            // buttonPlus
            // 
            resources.ApplyResources(buttonPlus, StringTable.Get(951972767));
            buttonPlus.Image = AppResources.Get_PLUS_ICON();
            buttonPlus.Name = StringTable.Get(951972767);
            toolTip1.SetToolTip(buttonPlus, resources.GetString(StringTable.Get(951972776)));
            buttonPlus.UseVisualStyleBackColor = true;
            buttonPlus.Click += CBar_buttonPlus_Click;
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(flowLayoutPanel1, StringTable.Get(951972681));
            flowLayoutPanel1.BackColor = SystemColors.Control;
            flowLayoutPanel1.BorderStyle = BorderStyle.FixedSingle;
            flowLayoutPanel1.ForeColor = SystemColors.ControlLight;
            flowLayoutPanel1.Name = StringTable.Get(951972681);
            toolTip1.SetToolTip(flowLayoutPanel1, resources.GetString(StringTable.Get(951972718)));
            flowLayoutPanel1.Paint += FlPanel_Paint;
            // 
            // textBox1
            // 
            resources.ApplyResources(textBox1, StringTable.Get(951972619));
            textBox1.Name = StringTable.Get(951972619);
            toolTip1.SetToolTip(textBox1, resources.GetString(StringTable.Get(951972632)));
            textBox1.TextChanged += TextBox1_TextChanged;
            // 
            // button2
            // 
            resources.ApplyResources(button2, StringTable.Get(951972669));
            button2.DialogResult = DialogResult.Cancel;
            button2.Name = StringTable.Get(951972669);
            toolTip1.SetToolTip(button2, resources.GetString(StringTable.Get(951975116)));
            button2.UseVisualStyleBackColor = true;
            button2.Click += Button2_Click;
            // 
            // labelKeyMissing
            // 
            resources.ApplyResources(labelKeyMissing, StringTable.Get(951975139));
            labelKeyMissing.ForeColor = Color.Red;
            labelKeyMissing.Name = StringTable.Get(951975139);
            toolTip1.SetToolTip(labelKeyMissing, resources.GetString(StringTable.Get(951975163)));
            // 
            // label4
            // 
            resources.ApplyResources(label4, StringTable.Get(951975067));
            label4.Name = StringTable.Get(951975067);
            toolTip1.SetToolTip(label4, resources.GetString(StringTable.Get(951975084)));
            // 
            // imageList1
            // 
            imageList1.ImageStream = (ImageListStreamer)resources.GetObject(StringTable.Get(951972130));
            imageList1.TransparentColor = Color.Transparent;
            imageList1.Images.SetKeyName(0, StringTable.Get(951972549));
            imageList1.Images.SetKeyName(1, StringTable.Get(951974981));
            imageList1.Images.SetKeyName(2, StringTable.Get(951972599));
            imageList1.Images.SetKeyName(3, StringTable.Get(951975007));
            // 
            // kopfDesMuses
            // 
            resources.ApplyResources(kopfDesMuses, StringTable.Get(951975018));
            kopfDesMuses.BackColor = Color.FromArgb(255, 128, 128);
            kopfDesMuses.Controls.Add(textBox1);
            kopfDesMuses.Name = StringTable.Get(951975018);
            toolTip1.SetToolTip(kopfDesMuses, resources.GetString(StringTable.Get(951974913)));
            // 
            // toolTip1
            // 
            toolTip1.AutoPopDelay = 5000;
            toolTip1.InitialDelay = 500;
            toolTip1.ReshowDelay = 100;
            // 
            // label5
            // 
            resources.ApplyResources(label5, StringTable.Get(951931554));
            label5.Name = StringTable.Get(951931554);
            toolTip1.SetToolTip(label5, resources.GetString(StringTable.Get(951974944)));
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, StringTable.Get(951934588));
            groupBox1.Name = StringTable.Get(951934588);
            groupBox1.TabStop = false;
            toolTip1.SetToolTip(groupBox1, resources.GetString(StringTable.Get(951974971)));
            // 
            // label6
            // 
            resources.ApplyResources(label6, StringTable.Get(951926979));
            label6.Name = StringTable.Get(951926979);
            toolTip1.SetToolTip(label6, resources.GetString(StringTable.Get(951975379)));
            // 
            // groupBox2
            // 
            resources.ApplyResources(groupBox2, StringTable.Get(951975406));
            groupBox2.Name = StringTable.Get(951975406);
            groupBox2.TabStop = false;
            toolTip1.SetToolTip(groupBox2, resources.GetString(StringTable.Get(951975422)));
            // 
            // label7
            // 
            resources.ApplyResources(label7, StringTable.Get(951926901));
            label7.Name = StringTable.Get(951926901);
            toolTip1.SetToolTip(label7, resources.GetString(StringTable.Get(951975318)));
            // 
            // groupBox3
            // 
            resources.ApplyResources(groupBox3, StringTable.Get(951975329));
            groupBox3.Name = StringTable.Get(951975329);
            groupBox3.TabStop = false;
            toolTip1.SetToolTip(groupBox3, resources.GetString(StringTable.Get(951975345)));
            // 
            // label8
            // 
            resources.ApplyResources(label8, StringTable.Get(951931534));
            label8.Name = StringTable.Get(951931534);
            toolTip1.SetToolTip(label8, resources.GetString(StringTable.Get(951975241)));
            // 
            // groupBox4
            // 
            resources.ApplyResources(groupBox4, StringTable.Get(951975268));
            groupBox4.Name = StringTable.Get(951975268);
            groupBox4.TabStop = false;
            toolTip1.SetToolTip(groupBox4, resources.GetString(StringTable.Get(951975284)));
            // 
            // comboBox4
            // 
            resources.ApplyResources(comboBox4, StringTable.Get(951975180));
            comboBox4.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox4.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox4.FormattingEnabled = true;
            comboBox4.ImageList = null;
            comboBox4.Name = StringTable.Get(951975180);
            comboBox4.SelectedItemTag = null;
            toolTip1.SetToolTip(comboBox4, resources.GetString(StringTable.Get(951975203)));
            comboBox4.SelectedIndexChanged += ComboBox4_SelectedIndexChanged;
            // 
            // comboBox2
            // 
            resources.ApplyResources(comboBox2, StringTable.Get(951975618));
            comboBox2.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox2.FormattingEnabled = true;
            comboBox2.ImageList = null;
            comboBox2.Name = StringTable.Get(951975618);
            comboBox2.SelectedItemTag = null;
            toolTip1.SetToolTip(comboBox2, resources.GetString(StringTable.Get(951975645)));
            comboBox2.SelectedIndexChanged += ComboBox2_selectedIndexChanged;
            // 
            // comboBox3
            // 
            resources.ApplyResources(comboBox3, StringTable.Get(951975664));
            comboBox3.BackColor = SystemColors.Window;
            comboBox3.DrawMode = DrawMode.OwnerDrawFixed;
            comboBox3.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox3.FormattingEnabled = true;
            comboBox3.ImageList = null;
            comboBox3.Name = StringTable.Get(951975664);
            comboBox3.SelectedItemTag = null;
            toolTip1.SetToolTip(comboBox3, resources.GetString(StringTable.Get(951975560)));
            comboBox3.SelectedIndexChanged += ComboBox3_SelectedIndexChanged;
            // 
            // RuleEdit
            // 
            AcceptButton = buttonSpeichern;
            resources.ApplyResources(this, StringTable.Get(951942252));
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = button2;
            Controls.Add(label8);
            Controls.Add(groupBox4);
            Controls.Add(label7);
            Controls.Add(label1);
            Controls.Add(groupBox3);
            Controls.Add(label6);
            Controls.Add(label2);
            Controls.Add(groupBox2);
            Controls.Add(label3);
            Controls.Add(comboBox4);
            Controls.Add(flowLayoutPanel1);
            Controls.Add(comboBox2);
            Controls.Add(buttonPlus);
            Controls.Add(comboBox3);
            Controls.Add(label5);
            Controls.Add(groupBox1);
            Controls.Add(label4);
            Controls.Add(labelKeyMissing);
            Controls.Add(listView2);
            Controls.Add(buttonSpeichern);
            Controls.Add(button2);
            Controls.Add(kopfDesMuses);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = StringTable.Get(951975592);
            toolTip1.SetToolTip(this, resources.GetString(StringTable.Get(951975609)));
            FormClosing += RuleEdit_FormClosing;
            Paint += RuleEdit_Paint;
            kopfDesMuses.ResumeLayout(false);
            kopfDesMuses.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
