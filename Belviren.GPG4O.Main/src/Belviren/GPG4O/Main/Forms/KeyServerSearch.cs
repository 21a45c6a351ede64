/*
 * Lets the user search a chosen key server for public keys, tick results and import them, and edit
 * the server list. A search or import click disables the buttons, shows the wait cursor, records
 * the action in the timer's Tag and starts the timer. The tick runs SearchKeys or ImportKeys on
 * the UI thread. Results go into a checkable list whose item Tags carry the key ids that
 * ImportKeys later joins and sends to the server. A search text passed to the constructor starts a
 * search as soon as the form loads. In that case a successful import closes the dialog without a
 * confirmation box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Collections.Generic;
using System.Text.RegularExpressions;
using Belviren.GPG;
using Belviren.Tools;

namespace Belviren.GPG4O.Main.Forms
{
    public class KeyServerSearch : Form
    {
        /// <summary>
        /// Stored in actionTimer.Tag to tell ActionTimer_Tick which operation the last click
        /// requested.
        /// </summary>
        private enum KeyServerAction { Search = 1, Import }
        /// <summary>
        /// Set in KeyServerSearch_Load when the dialog opened with a preset search text, and never
        /// reset. While set, ImportKeys shows only failure messages.
        /// </summary>
        private bool isAutoSearch;

        private System.ComponentModel.IContainer components;
        private Button searchButton;
        private TextBox searchTextBox;
        private Button importButton;
        private ToolTip toolTip;
        private DataGrid dataGrid;
        private ListView resultListView;
        private ComboBox keyServerComboBox;
        private Label keyServerLabel;
        /// <summary>
        /// Defers the search and import work. The click handlers first disable the buttons and set
        /// the wait cursor, and the message loop can process those changes before the blocking
        /// server call runs.
        /// </summary>
        private Timer actionTimer;
        private Button editKeyServersButton;
        private Button closeButton;
        private Label infoLabel;

        public KeyServerSearch(string searchString = "")
        {
            InitializeComponent();
            isAutoSearch = false;
            searchTextBox.Text = searchString;
            LoadKeyServers();
            UpdateButtons(true);
        }

        /// <summary>
        /// Refills the combo box from the key server collection. When no preferred server is
        /// configured, it selects the first entry, if there is one. Otherwise it sets the text to
        /// the preferred server. A change of selection fires
        /// KeyServerComboBox_SelectedIndexChanged, which clears the results.
        /// </summary>
        private void LoadKeyServers()
        {
            keyServerComboBox.Items.Clear();
            List<string> keyServerUris = new List<string>(KeyServerCollection.Instance.KeyServerUrisForDownloadManually);
            keyServerComboBox.Items.AddRange(keyServerUris.ToArray());
            if (string.IsNullOrEmpty(Environment.Config.PreferedKeyServer) && keyServerComboBox.Items.Count > 0)
            {
                keyServerComboBox.Text = keyServerComboBox.Items[0].ToString();
            }
            else
            {
                keyServerComboBox.Text = Environment.Config.PreferedKeyServer;
            }
        }
        /// <summary>
        /// Search follows the argument directly. Import is enabled only if the argument is true,
        /// the list has items and at least one item is checked. For example, true with three
        /// unchecked results leaves Import disabled, and checking one item enables it through
        /// ResultListView_ItemChecked.
        /// </summary>
        private void UpdateButtons(bool enabled)
        {
            searchButton.Enabled = enabled;
            enabled = enabled && resultListView.Items.Count > 0;

            if (enabled)
            {
                enabled = false;

                foreach (object listItem in resultListView.Items)
                {
                    if (((ListViewItem)listItem).Checked)
                    {
                        enabled = true;
                        break;
                    }
                }
            }

            importButton.Enabled = enabled;
        }
        private void SearchButton_Click(object sender, EventArgs e)
        {
            UpdateButtons(false);
            UseWaitCursor = true;
            actionTimer.Tag = KeyServerAction.Search;
            actionTimer.Start();
        }
        private void ImportButton_Click(object sender, EventArgs e)
        {
            UpdateButtons(false);
            this.UseWaitCursor = true;
            actionTimer.Tag = KeyServerAction.Import; 
            actionTimer.Start();
        }

        /// <summary>
        /// Runs from the timer tick. Every early return re-enables the buttons and clears the wait
        /// cursor, because the click handler left them disabled.
        /// </summary>
        private void SearchKeys()
        {
            string keyServer = keyServerComboBox.Text;
            // The chosen server is saved as the preferred one even when the search is rejected for
            // empty text below.
            if (Environment.Config.PreferedKeyServer != keyServer)
            {
                Environment.Config.PreferedKeyServer.Value = keyServer;
            }

            if (string.IsNullOrEmpty(searchTextBox.Text))
            {
                MessageBox.Show(this, AppResources.anc(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                UpdateButtons(true);
                UseWaitCursor = false;
                return;
            }

            string searchText = searchTextBox.Text;
            // Under GnuPG 2.x, text that matches the pattern gets a fixed prefix before it is sent
            // to the server.
            if (GnuPG.Is2xVersion() && new Regex(StringTable.jp(951933936)).Match(searchText).Success)
            {
                searchText = StringTable.jp(951933842) + searchText;
            }

            List<PrimaryKey> keys = GnuPG.ListPublicKeysFormServer(searchText, keyServer);
            UpdateButtons(true);
            UseWaitCursor = false;

            // With no keys returned, the previous results stay in the list, because it is cleared
            // only after this check.
            if (keys.Count == 0)
            {
                MessageBox.Show(this, AppResources.ane(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            resultListView.Items.Clear();
            resultListView.Columns.Clear();

            for (int i = 0; i < keys.Count; i++)
            {
                PrimaryPublicKey key = keys[i] as PrimaryPublicKey;
                // Entries that are not public primary keys, or that lack a short id or primary
                // user id, are skipped and never get a row.
                if (key == null || string.IsNullOrEmpty(key.ShortKeyID) || key.UserID == null) { continue; }

                string itemText = key.ShortKeyID + StringTable.jp(951933849) + key.UserID.Value;
                string userIds = null;

                // The tooltip text collects the primary user id followed by each additional user
                // id.
                GupString.AddLine(ref userIds, key.UserID.Value);
                for (int j = 0; j < key.AdditionalUserIDs.Count; j++)
                {
                    GupString.AddLine(ref userIds, key.AdditionalUserIDs[j].Value);                    
                }

                ListViewItem item = new ListViewItem(itemText);
                // ImportKeys reads this Tag back as the id to import for a checked row.
                item.Tag = key.BestKeyId;
                string expireText;
                if (key.ExpireDate == DateTime.MaxValue)
                {
                    expireText = AppResources.auo().ToLowerInvariant() + StringTable.jp(951941160) + key.ExpireDate.ToShortDateString() + StringTable.jp(951936368);
                }
                else
                {
                    expireText = key.ExpireDate.ToShortDateString();
                }

                item.SubItems.Add(expireText);

                string warning = string.Empty;
                // Revoked or already expired keys stay selectable but are tinted and get a warning
                // line in front of the user ids in their tooltip.
                if (key.Trust == KeyTrustLevel.Revoked || key.ExpireDate < DateTime.Now)
                {
                    item.BackColor = Color.LightSalmon;
                    warning = AppResources.ata() + StringTable.jp(951936394);
                }

                item.ToolTipText = warning + userIds;
                resultListView.Items.Add(item);
            }

            // Reached when every returned key was skipped above. The list has been cleared and has
            // no columns.
            if (resultListView.Items.Count == 0)
            {
                MessageBox.Show(this, AppResources.ane(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Columns are added after the items. Width -1 sizes the first column to its longest
            // item, and -2 sizes the last column to the header and fills the remaining space.
            resultListView.Columns.Add(AppResources.atx(), -1, HorizontalAlignment.Left);
            resultListView.Columns.Add(AppResources.ass(), -2, HorizontalAlignment.Left);
        }

        /// <summary>
        /// Builds keyIds by appending each checked row's Tag followed by a separator. Two checked
        /// rows give "id1" + sep + "id2" + sep.
        /// </summary>
        private void ImportKeys()
        {
            string keyServer = keyServerComboBox.Text;

            string keyIds = string.Empty;
            for (int i = 0; i < resultListView.Items.Count; i++)
            {
                ListViewItem item = resultListView.Items[i];
                if (item.Checked) { keyIds += (item.Tag as string) + StringTable.jp(951942038); }
            }

            bool success = false;
            if (string.IsNullOrEmpty(keyIds))
            {
                UpdateButtons(true);
                UseWaitCursor = false;
                MessageBox.Show(this, AppResources.anx(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                string message;
                success = GnuPG.ImportPublicKeysFromServer(keyIds, out message, keyServer);
                UpdateButtons(true);
                UseWaitCursor = false;
                // A successful import after an automatic search closes silently. A failure is
                // always reported with the error icon.
                if (!isAutoSearch || !success)
                {
                    MessageBox.Show(this, message, AppResources.are(), MessageBoxButtons.OK, success ? MessageBoxIcon.Asterisk : MessageBoxIcon.Hand);
                }
            }

            // DialogResult None keeps the dialog open after a failure so the user can retry.
            // Success returns OK to the caller and closes.
            DialogResult = success ? DialogResult.OK : DialogResult.None;
            if (success) { Close(); }
        }
        /// <summary>
        /// Runs once on load. A preset search text triggers the search through the button, so it
        /// goes through the same disable-and-timer path as a manual click.
        /// </summary>
        private void KeyServerSearch_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(searchTextBox.Text))
            {
                isAutoSearch = true;
                searchButton.PerformClick();
            }
        }
        private void ActionTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the one-shot timer does not fire again while the action blocks or
            // shows a message box.
            actionTimer.Stop();
            if ((KeyServerAction)actionTimer.Tag == KeyServerAction.Search)
            {
                SearchKeys();
                return;
            }
            if ((KeyServerAction)actionTimer.Tag == KeyServerAction.Import)
            {
                ImportKeys();
            }
        }
        private void EditKeyServersButton_Click(object sender, EventArgs e)
        {
            // The editor receives the servers one per line. Saving happens only on OK and only
            // when the text changed, with blank lines dropped. The combo box is reloaded on every
            // OK.
            string keyServerText = string.Join(StringTable.jp(951936394), KeyServerCollection.Instance.KeyServerUrisForDownloadManually);
            KeyServerView keyServerView = new KeyServerView(AppResources.atb(), keyServerText);
            if (keyServerView.ShowDialog(this) == DialogResult.OK)
            {
                if (keyServerText != keyServerView.InputText)
                {
                    List<string> list = GupString.GetLines(keyServerView.InputText, StringSplitOptions.RemoveEmptyEntries);
                    KeyServerCollection.Instance.SaveKeyServers(list);
                }
                LoadKeyServers();
            }
        }
        /// <summary>
        /// Results belong to the previous server, so they are discarded. The search is repeated
        /// against the new server when there is search text.
        /// </summary>
        private void KeyServerComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            resultListView.Items.Clear();
            resultListView.Columns.Clear();

            if (!string.IsNullOrEmpty(searchTextBox.Text)) { searchButton.PerformClick(); }
        }
        private void ResultListView_ItemChecked(object sender, ItemCheckedEventArgs e) { UpdateButtons(true); }
        /// <summary>
        /// The Enter key starts a search while the text box has focus and imports while the result
        /// list has focus. Control_Leave clears the accept button again.
        /// </summary>
        private void Control_Enter(object sender, EventArgs e)
        {
            if (sender == searchTextBox)
            {
                SetAcceptButton(searchButton);                
                return;
            }
            if (sender == resultListView)
            {
                SetAcceptButton(importButton);
            }
        }
        private void Control_Leave(object sender, EventArgs e) { SetAcceptButton(null); }
        private void SetAcceptButton(Button button) { AcceptButton = button; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        #region Windows Form-Designer generierter Code

        /// <summary>
        /// Layout and texts come from the form's resources. This method also wires the click,
        /// check, focus and load handlers the rest of the class depends on.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(KeyServerSearch));
            searchButton = new Button();
            searchTextBox = new TextBox();
            importButton = new Button();
            toolTip = new ToolTip(components);
            dataGrid = new DataGrid();
            resultListView = new ListView();
            keyServerComboBox = new ComboBox();
            keyServerLabel = new Label();
            editKeyServersButton = new Button();
            closeButton = new Button();
            infoLabel = new Label();
            actionTimer = new Timer(components);
            ((System.ComponentModel.ISupportInitialize)(dataGrid)).BeginInit();
            SuspendLayout();
            componentResourceManager.ApplyResources(searchButton, StringTable.jp(951933856));
            searchButton.Name = StringTable.jp(951933856);
            searchButton.UseVisualStyleBackColor = true;
            searchButton.Click += new EventHandler(SearchButton_Click);
            componentResourceManager.ApplyResources(searchTextBox, StringTable.jp(951933874));
            searchTextBox.Name = StringTable.jp(951933874);
            searchTextBox.Enter += new EventHandler(Control_Enter);
            searchTextBox.Leave += new EventHandler(Control_Leave);
            componentResourceManager.ApplyResources(importButton, StringTable.jp(951933763));
            importButton.Name = StringTable.jp(951933763);
            importButton.UseVisualStyleBackColor = true;
            importButton.Click += new EventHandler(ImportButton_Click);
            componentResourceManager.ApplyResources(dataGrid, StringTable.jp(951933781));
            dataGrid.DataMember = string.Empty;
            dataGrid.HeaderForeColor = SystemColors.ControlText;
            dataGrid.Name = StringTable.jp(951933781);
            dataGrid.ReadOnly = true;
            componentResourceManager.ApplyResources(resultListView, StringTable.jp(951933797));
            resultListView.CheckBoxes = true;
            resultListView.MultiSelect = false;
            resultListView.Name = StringTable.jp(951933797);
            resultListView.ShowItemToolTips = true;
            resultListView.UseCompatibleStateImageBehavior = false;
            resultListView.View = View.Details;
            resultListView.ItemChecked += new ItemCheckedEventHandler(ResultListView_ItemChecked);
            resultListView.Enter += new EventHandler(Control_Enter);
            resultListView.Leave += new EventHandler(Control_Leave);
            componentResourceManager.ApplyResources(keyServerComboBox, StringTable.jp(951933810));
            keyServerComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            keyServerComboBox.FormattingEnabled = true;
            keyServerComboBox.Name = StringTable.jp(951933810);
            keyServerComboBox.SelectedIndexChanged += new EventHandler(KeyServerComboBox_SelectedIndexChanged);
            componentResourceManager.ApplyResources(keyServerLabel, StringTable.jp(951933711));
            keyServerLabel.Name = StringTable.jp(951933711);
            componentResourceManager.ApplyResources(editKeyServersButton, StringTable.jp(951933726));
            editKeyServersButton.DialogResult = DialogResult.None;
            editKeyServersButton.Name = StringTable.jp(951933726);
            editKeyServersButton.UseVisualStyleBackColor = true;
            editKeyServersButton.Click += new EventHandler(EditKeyServersButton_Click);
            componentResourceManager.ApplyResources(closeButton, StringTable.jp(951933736));
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Name = StringTable.jp(951933736);
            closeButton.UseVisualStyleBackColor = true;
            componentResourceManager.ApplyResources(infoLabel, StringTable.jp(951933754));
            infoLabel.Name = StringTable.jp(951933754);
            actionTimer.Tick += new EventHandler(ActionTimer_Tick);
            componentResourceManager.ApplyResources(this, StringTable.jp(951942252));
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = closeButton;
            Controls.Add(infoLabel);
            Controls.Add(closeButton);
            Controls.Add(editKeyServersButton);
            Controls.Add(keyServerLabel);
            Controls.Add(keyServerComboBox);
            Controls.Add(resultListView);
            Controls.Add(dataGrid);
            Controls.Add(importButton);
            Controls.Add(searchTextBox);
            Controls.Add(searchButton);
            MinimizeBox = false;
            Name = StringTable.jp(951919831);
            Load += new EventHandler(KeyServerSearch_Load);
            ((System.ComponentModel.ISupportInitialize)(dataGrid)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
