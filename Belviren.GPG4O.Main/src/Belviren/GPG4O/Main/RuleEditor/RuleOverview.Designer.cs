using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.GPG4O.Main.Licensing;
using Belviren.OutlookCommon;
using Belviren.Tools.Logging;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belviren.GPG4O.Main.RuleEditor
{
	// Provides the rule overview, displaying active rules and letting the user add, change or remove rules.
	public class RuleOverview : Form
	{
		public static string[] FieldStrings = new string[]{ AppResources.afo(), AppResources.afm(), AppResources.afn() };
		public static string[] OperatorStrings = new string[]{ AppResources.aff(), AppResources.afg(), AppResources.afi(), AppResources.afj() };
		// State relevant for the complete dialog
		private MatchingRules matchingRules = new MatchingRules();
		private string containerText = AppResources.agp();
		private string senderText = AppResources.agq();
		private string recipientText = AppResources.agr();
		private bool isLoading;
		private bool conflictWarningShown;

		public RuleOverview(bool isFreeLicense = false)
		{
			// Remember, if the license is expired, and clear rules.
			isLoading = isFreeLicense;
			if (isLoading)
			{
				Rulemanager.Instance.Rules.Clear();
			}

			// Get localized strings for sender, recipient and to-send text, to allow for show when empty.
			containerText = AppResources.agp();
			senderText = AppResources.agq();
			recipientText = AppResources.agr();

			InitializeComponent();
			controlsSetEmpty(true);
			updateButtonsMenues();
		}

		// Shows the rule overview, restricted according to the license and the administrator policy.
		public static new void Show()
		{
			using (new GupAutomaticLogger(StringTable.jp(951975509)))
			{
				try
				{
					LicenseInformationFacade.DoHintLicenseType(false);
					bool rulesAllowed = LicenseManager.bls(null, false, true).bng(LicenseManager.E_LicenseFeature.SendingrulesAllowed);
					if (!rulesAllowed)
					{
						MessageBox.Show(new ParentWin32Window(), AppResources.aoh(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					using (RuleOverview overview = new RuleOverview(!rulesAllowed))
					{
						overview.DenyRuleCreation = (bool)PolicyConfig.GetDenyRuleCreation();
						overview.DenyRuleModification = (bool)PolicyConfig.GetDenyRuleModification();
						overview.DenyRuleDeletion = (bool)PolicyConfig.GetDenyRuleDeletion();
						Rulemanager.Instance.RefreshKeysFromKeyRing();
						overview.ShowDialog(new ParentWin32Window());
					}
				}
				catch (Exception ex)
				{
					GupLogger.LogException(ex, true, false);
				}
			}
		}

		#region Rule modification settings

		// Determines if user can add additional rules.
		public bool DenyRuleCreation
		{
			get { return this.denyRuleCreation; }
			set
			{
				this.denyRuleCreation = value;
				this.updateButtonsMenues();
			}
		}
		private bool denyRuleCreation;

		// Determines if user can edit existing rules.
		public bool DenyRuleModification
		{
			get { return this.denyRuleModification; }
			set
			{
				this.denyRuleModification = value;
				this.updateButtonsMenues();
			}
		}
		private bool denyRuleModification;

		// Determines if user can delete existing rules.
		public bool DenyRuleDeletion
		{
			get { return this.denyRuleDelete; }
			set
			{
				this.denyRuleDelete = value;
				this.updateButtonsMenues();
			}
		}
		private bool denyRuleDelete;

		// This will allow to add additional rules, in case this
		// right is granted.
		private void OnButtonAddClick(object sender, EventArgs e)
		{
			this.addRule();
		}

		// This will allow to edit an existing rule, in
		// case this is granted for this admin.
		private void OnButtonEditClick(object sender, EventArgs e)
		{
			this.editRule();
		}

		// This will sort the rules in ascending order.
		private void OnButtonAllClick(object sender, EventArgs e)
		{
			this.sortRules(false);
		}

		// This will trigger closing of this dialw.
		private void OnButtonCloseClick(object sender, EventArgs e)
		{
			this.Close();
		}

		#endregion Buttons

		#region Local service functions

		// Sets all input fields either to their example text or to empty text and hides the warning.
		private void controlsSetEmpty(bool force)
		{
			if (force)
			{
				updateExampleText(textBoxSender, containerText, true);
				updateExampleText(textBoxContainer, senderText, true);
				updateExampleText(textBoxTo, recipientText, true);
			}
			else
			{
				textBoxSender.Text = string.Empty;
				textBoxSender.ForeColor = Color.Black;
				textBoxContainer.Text = string.Empty;
				textBoxContainer.ForeColor = Color.Black;
				textBoxTo.Text = string.Empty;
				textBoxTo.ForeColor = Color.Black;
			}
			labelWarning.Visible = false;
			conflictWarningShown = false;
		}

		// Sort the rules based on the given parameter.
		private void sortRules(bool sortDescending)
		{
			try
			{
				this.dataGrid.ResortRules(sortDescending);
			}
			catch (Exception exception)
			{
				GupLogger.LogException(exception, true, false);
			}
			this.updateResetSortingOrderSortRulesButtonsVisibility();
		}

		// Determine all active rules, in case all fields which contain example text is filled
		// with not example text.
		private void determineActiveRules()
		{
			try
			{
				if (!isControlsEmpty())
				{
					string[] strings = new string[]{ isExampleText(textBoxTo, recipientText) ? "" : textBoxTo.Text.ToLower(), isExampleText(textBoxSender, containerText) ? "" : textBoxSender.Text.ToLower().Replace(StringTable.jp(951942038), ""), isExampleText(textBoxContainer, senderText) ? "" : textBoxContainer.Text.ToLower() };
					string[] recipients = strings[1].Split(new char[]{';'});
					bool showErrorText = false;
					matchingRules = Rulemanager.Instance.GetMatchingRules(recipients, strings[2], strings[0]);
					matchingRules.MarkConflicts();
					for (int i = 0; i < matchingRules.Count && !showErrorText; showErrorText = matchingRules[i].HasConflict, i++)
					{
					}
					labelWarning.Visible = showErrorText;
				}
				else
				{
					conflictWarningShown = false;
					labelWarning.Visible = false;
				}
			}
			catch (Exception error)
			{
				GupLogger.LogException(error, true, false);
			}
			this.updateButtonsMenues();
		}

		// This will update the status of all decision buttons.
		private void updateButtonsMenues()
		{
			hideSortingButtons();
			updateListColors();
			dataGrid.updateBehaviourToolTips();
			bool rowSelected = dataGrid.getSelectedIndex() > -1;
			buttonEdit.Enabled = mnuEdit.Enabled = !DenyRuleModification && rowSelected;
			buttonAdd.Enabled = mnuAdd.Enabled = !DenyRuleCreation;
			buttonDelete.Enabled = mnuDelete.Enabled = !DenyRuleDeletion && rowSelected;
		}

		// This will hide all funcitonality to sort rules.
		private void hideSortingButtons()
		{
			buttonReverseSort.Visible = false;
			buttonAll.Visible = false;
		}

		// What will result in triggering a color update for list items.
		private void updateListColors()
		{
			if (isControlsEmpty())
			{
				this.dataGrid.resetAllBackAndForeColor();
				return;
			}
			foreach (Rule rule in Rulemanager.Instance.Rules)
			{
				Color col;
				int index = this.matchingRules.IndexOf(rule);
				bool active;
				if (index >= 0)
				{
					if (this.matchingRules[index].HasConflict)
					{
						active = true;
						col = Color.Red;
					}
					else
					{
						active = true;
						col = Color.Black;
					}
				}
				else
				{
					active = false;
					col = Color.Gray;
				}
				try
				{
					dataGrid.SetRowForeColor(rule.ListIndex, col, active);
				}
				catch (Exception ex)
				{
					GupLogger.LogException(ex, true, false);
				}
			}
		}

		// Launches edit rule dialog.
		private void editRule()
		{
			try
			{
				if (this.denyRuleModification)
				{
					return;
				}
				Rule selectedRule = this.dataGrid.getSelectedRule();
				if (selectedRule == null)
				{
					return;
				}
				using (RuleEdit e = new RuleEdit(Rulemanager.Instance.gpgKeys, Rulemanager.Instance.Rules, selectedRule))
				{
					Rule oldRule = Rulemanager.Instance.Rules.Find(selectedRule.Name);
					int index = this.dataGrid.getSelectedIndex();
					if (e.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}
					Rule ruleEditResult = e.GetRule();
					ruleEditResult.ListIndex = oldRule.ListIndex;
					Rulemanager.Instance.Rules[oldRule.ListIndex].UpdateRule(ruleEditResult);
					this.dataGrid.SetSelection(index);
					this.dataGrid.RefreshList();
					determineActiveRules();
				}
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex, true, false);
			}
		}

		// Launches edit rule dialog with empty rule.
		private void addRule()
		{
			try
			{
				if (this.denyRuleCreation)
				{
					return;
				}
				using (RuleEdit e = new RuleEdit(Rulemanager.Instance.gpgKeys, Rulemanager.Instance.Rules, null))
				{
					if (e.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}
					Rule rule = e.GetRule();
					int index = this.dataGrid.AddRule(rule);
					rule.ListIndex = index;
					this.dataGrid.setRuleAtBegin(index, rule);
					this.dataGrid.SetSelection(0);
					determineActiveRules();
				}
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex, true, false);
			}
		}

		// Launches confirmation to delete selected rule.
		private void deleteRule()
		{
			if (this.denyRuleDelete)
			{
				return;
			}
			string msg = string.Format(AppResources.apo(), this.dataGrid.getSelectedRule().Name);
			if (MessageBox.Show(this, msg, AppResources.are(), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				return;
			}
			this.dataGrid.RemoveRule();
			this.dataGrid.RefreshList();
			determineActiveRules();
		}

		// Saves rules.
		private void OnformClosing(object sender, FormClosingEventArgs e)
		{
			if (isLoading)
			{
				Rulemanager.Instance.Rules.Clear();
				return;
			}
			Rulemanager.Instance.SaveRules(null);
		}

		// Clear the selection and schedule an update of the active rules.
		private void OnSenderTextChanged(object sender, System.EventArgs e)
		{
			dataGrid.ClearSelections();
			rSortingSortStatusUpdate(textBoxSender, containerText);
		}

		// Clear the selection and schedule an update of the active rules.
		private void OnContainerTextChanged(object sender, EventArgs e)
		{
			dataGrid.ClearSelections();
			rSortingSortStatusUpdate(textBoxContainer, senderText);
		}

		// Clear the selection and schedule an update of the active rules.
		private void OnRecipientTextChanged(object sender, EventArgs e)
		{
			dataGrid.ClearSelections();
			rSortingSortStatusUpdate(textBoxTo, recipientText);
		}

		// Check wether all example texts are set / the fields are empty
		private bool isControlsEmpty()
		{
			bool sendMask = isExampleText(textBoxSender, containerText);
			bool senderMask = isExampleText(textBoxContainer, senderText);
			bool recipientMask = isExampleText(textBoxTo, recipientText);
			bool result = sendMask && senderMask && recipientMask;
			return result;
		}

		// Check if a control contains its example text or is empty.
		private bool isExampleText(TextBox control, string text)
		{
			bool controlIsEmpty = true;
			if (control.Text != text)
			{
				controlIsEmpty = string.IsNullOrEmpty(control.Text);
			}
			return controlIsEmpty;
		}

		// Checks the fields one after another and schedules an update for the
		// first field which no longer contains its example text.
		private bool updateResetSortingOrderSortRulesButtonsVisibility()
		{
			bool showRestSortingOrderButton = rSortingSortStatusUpdate(textBoxSender, containerText);
			if (showRestSortingOrderButton)
			{
				return true;
			}
			showRestSortingOrderButton = rSortingSortStatusUpdate(textBoxContainer, senderText);
			if (!showRestSortingOrderButton)
			{
				showRestSortingOrderButton = rSortingSortStatusUpdate(textBoxTo, recipientText);
			}
			return showRestSortingOrderButton;
		}

		// Restart the update timer for a modified field, or reset the display
		// in case all fields are empty.
		private bool rSortingSortStatusUpdate(TextBox control, string exampleText)
		{
			bool showSortingButtons = false;
			if (control.Text == exampleText)
			{
				return false;
			}

			timerRuleDisplay.Stop();
			if (isControlsEmpty())
			{
				conflictWarningShown = false;
				labelWarning.Visible = false;
				updateButtonsMenues();
			}
			else
			{
				timerRuleDisplay.Start();
				showSortingButtons = true;
			}
			return showSortingButtons;
		}

		// Called shortly after text was modified, determines the active rules.
		private void OnTimerTick(object a, EventArgs e)
		{
			timerRuleDisplay.Stop();
			determineActiveRules();
		}

		// Update the buttons when the selection changes.
		private void OnRowSelectionChange(object a, RowSelectionChangeArgs e)
		{
			updateButtonsMenues();
		}

		// Clear the selection when the dialog is shown.
		private void OnShown(object a, EventArgs e)
		{
			dataGrid.ClearSelections();
		}

		// If a key processed to the dialog matches one of the shortkeys listed in the
		// administration functions panes, the corresponding action is executed
		// to let the interface to the user be more responsive.
		private void OnDataGridKeyDown(object a, KeyEventArgs e)
		{
			if (buttonEdit.Enabled && e.KeyCode == Keys.Return)
			{
				editRule();
				e.Handled = true;
			}
			if (buttonAdd.Enabled && e.KeyCode == Keys.Insert)
			{
				addRule();
				e.Handled = true;
			}
			if (buttonDelete.Enabled && e.KeyCode == Keys.Delete)
			{
				deleteRule();
				e.Handled = true;
			}
			if (buttonAll.Enabled)
			{
				if (e.KeyCode == Keys.Oemplus || e.KeyCode == Keys.Add)
				{
					sortRules(false);
					e.Handled = true;
				}
			}
			if (buttonReverseSort.Enabled)
			{
				if (e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Subtract)
				{
					sortRules(true);
					e.Handled = true;
				}
			}
		}

		// If a user selects a control which still contains the example text, the example
		// text will be removed.
		private void onSenderFieldEnter(object a, EventArgs e)
		{
			if (isExampleText(textBoxSender, containerText))
			{
				textBoxSender.Text = string.Empty;
			}
			textBoxSender.ForeColor = Color.Black;
		}

		// If a user selects a control which still contains the example text, the example
		// text will be removed.
		private void OnContainerFieldEnter(object a, EventArgs e)
		{
			if (isExampleText(textBoxContainer, senderText))
			{
				textBoxContainer.Text = string.Empty;
			}
			textBoxContainer.ForeColor = Color.Black;
		}

		// If a user selects a control which still contains the example text, the example
		// text will be removed.
		private void OnRecipientFieldEnter(object a, EventArgs e)
		{
			if (isExampleText(textBoxTo, recipientText))
			{
				textBoxTo.Text = string.Empty;
			}
			textBoxTo.ForeColor = Color.Black;
		}

		// Fro recipient field the exwample text will be shown when no other text is available.
		private void OnSenderFieldExit(object sender, EventArgs e)
		{
			updateExampleText(textBoxSender, containerText, false);
		}

		// Set exmaple text if needed
		private static void updateExampleText(TextBox control, string text, bool force)
		{
			if (string.IsNullOrEmpty(control.Text) || force)
			{
				control.Text = text;
				control.ForeColor = Color.DarkGray;
			}
		}

		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion Events

		#region Windows Form Designer generated code

		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RuleOverview));
			imageList = new System.Windows.Forms.ImageList(components);
			textBoxTo = new System.Windows.Forms.TextBox();
			labelTo = new System.Windows.Forms.Label();
			buttonAdd = new System.Windows.Forms.Button();
			buttonDelete = new System.Windows.Forms.Button();
			buttonEdit = new System.Windows.Forms.Button();
			buttonReverseSort = new System.Windows.Forms.Button();
			buttonAll = new System.Windows.Forms.Button();
			contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
			mnuAdd = new System.Windows.Forms.ToolStripMenuItem();
			mnuEdit = new System.Windows.Forms.ToolStripMenuItem();
			mnuDelete = new System.Windows.Forms.ToolStripMenuItem();
			toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			mnuDeactivateIconOrder = new System.Windows.Forms.ToolStripMenuItem();
			mnuActivateIconOrder = new System.Windows.Forms.ToolStripMenuItem();
			buttonClose = new System.Windows.Forms.Button();
			groupBoxAvailable = new System.Windows.Forms.GroupBox();
			labelLists = new System.Windows.Forms.Label();
			labelSender = new System.Windows.Forms.Label();
			textBoxSender = new System.Windows.Forms.TextBox();
			labelContainer = new System.Windows.Forms.Label();
			textBoxContainer = new System.Windows.Forms.TextBox();
			panelPreSpacer = new System.Windows.Forms.Panel();
			labelWarning = new System.Windows.Forms.Label();
			groupBoxTask = new System.Windows.Forms.GroupBox();
			labelAdministration = new System.Windows.Forms.Label();
			timerRuleDisplay = new System.Windows.Forms.Timer(components);
			labelRuleManagement = new System.Windows.Forms.Label();
			dataGrid = new RuleDataGrid();
			contextMenuStrip.SuspendLayout();
			groupBoxAvailable.SuspendLayout();
			SuspendLayout();
			// 
			// imageList
			// 
			imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			imageList.TransparentColor = System.Drawing.Color.Transparent;
			imageList.Images.SetKeyName(0, "VerifyError2.bmp");
			imageList.Images.SetKeyName(1, "AffectCurrentCycle2.bmp");
			imageList.Images.SetKeyName(2, "DontChangeSigState2.bmp");
			// 
			// textBoxToString
			// 
			resources.ApplyResources(textBoxTo, "textBoxToString");
			textBoxTo.ForeColor = System.Drawing.SystemColors.WindowText;
			textBoxTo.Name = "textBoxToString";
			textBoxTo.TextChanged += new System.EventHandler(this.OnRecipientTextChanged);
			textBoxTo.Enter += new EventHandler(OnRecipientFieldEnter);
			textBoxTo.Leave += new System.EventHandler((a, e) => { updateExampleText(textBoxTo, recipientText, false); });
			// 
			// labelTo
			// 
			resources.ApplyResources(labelTo, "labelTo");
			labelTo.Name = "labelTo";
			// 
			// buttonAdd
			// 
			resources.ApplyResources(buttonAdd, "buttonAdd");
			buttonAdd.Name = "buttonAdd";
			buttonAdd.UseVisualStyleBackColor = true;
			buttonAdd.Click += new System.EventHandler(this.OnButtonAddClick);
			// 
			// buttonDelete
			// 
			resources.ApplyResources(buttonDelete, "buttonDelete");
			buttonDelete.Name = "buttonDelete";
			buttonDelete.UseVisualStyleBackColor = true;
			buttonDelete.Click += new System.EventHandler((a, e) => { deleteRule(); });
			// 
			// buttonEdit
			// 
			resources.ApplyResources(buttonEdit, "buttonEdit");
			buttonEdit.Name = "buttonEdit";
			buttonEdit.UseVisualStyleBackColor = true;
			buttonEdit.Click += new System.EventHandler(this.OnButtonEditClick);
			// 
			// buttonReverseSort
			// 
			resources.ApplyResources(buttonReverseSort, "buttonReverseSort");
			buttonReverseSort.Name = "buttonReverseSort";
			buttonReverseSort.UseVisualStyleBackColor = true;
			buttonReverseSort.Click += new System.EventHandler((a, e) => {  sortRules(true); });
			// 
			// buttonAll
			// 
			resources.ApplyResources(buttonAll, "buttonAll");
			buttonAll.Name = "buttonAll";
			buttonAll.UseVisualStyleBackColor = true;
			buttonAll.Click += new System.EventHandler(this.OnButtonAllClick);
			// 
			// verifyKeysContextMenuStrip
			// 
			resources.ApplyResources(contextMenuStrip, "verifyKeysContextMenuStrip");
			contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            mnuAdd,
            mnuEdit,
            mnuDelete,
            toolStripSeparator1,
            mnuDeactivateIconOrder,
            mnuActivateIconOrder});
			contextMenuStrip.Name = "verifyKeysContextMenuStrip";
			// 
			// mnuAdd
			// 
			resources.ApplyResources(mnuAdd, "mnuAdd");
			mnuAdd.Name = "mnuAdd";
			mnuAdd.Click += new System.EventHandler((a, e) => { addRule(); });
			// 
			// mnuEdit
			// 
			resources.ApplyResources(mnuEdit, "mnuEdit");
			mnuEdit.Name = "mnuEdit";
			mnuEdit.Click += new System.EventHandler((a,  e) => { editRule();  });
			// 
			// mnuDelete
			// 
			resources.ApplyResources(mnuDelete, "mnuDelete");
			mnuDelete.Name = "mnuDelete";
			mnuDelete.Click += new System.EventHandler((a, e) => { deleteRule(); });
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
			toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// mnuDeactivateIconOrder
			// 
			resources.ApplyResources(mnuDeactivateIconOrder, "mnuDeactivateIconOrder");
			mnuDeactivateIconOrder.Name = "mnuDeactivateIconOrder";
			mnuDeactivateIconOrder.Click += new System.EventHandler((a, e) => {  sortRules(true); });
			// 
			// mnuActivateIconOrder
			// 
			resources.ApplyResources(mnuActivateIconOrder, "mnuActivateIconOrder");
			mnuActivateIconOrder.Name = "mnuActivateIconOrder";
			mnuActivateIconOrder.Click += new System.EventHandler((a, e) => {  sortRules(false); });
			// 
			// buttonClose
			// 
			resources.ApplyResources(buttonClose, "buttonClose");
			buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonClose.Name = "buttonClose";
			buttonClose.UseVisualStyleBackColor = true;
			buttonClose.Click += new System.EventHandler(this.OnButtonCloseClick);
			// 
			// groupBoxAvailable
			// 
			resources.ApplyResources(groupBoxAvailable, "groupBoxAvailable");
			groupBoxAvailable.Controls.Add(labelLists);
			groupBoxAvailable.Controls.Add(labelSender);
			groupBoxAvailable.Controls.Add(textBoxSender);
			groupBoxAvailable.Controls.Add(labelContainer);
			groupBoxAvailable.Controls.Add(labelTo);
			groupBoxAvailable.Controls.Add(textBoxContainer);
			groupBoxAvailable.Controls.Add(textBoxTo);
			groupBoxAvailable.Name = "groupBoxAvailable";
			groupBoxAvailable.TabStop = false;
			// 
			// labelLists
			// 
			resources.ApplyResources(labelLists, "labelLists");
			labelLists.Name = "labelLists";
			// 
			// labelSender
			// 
			resources.ApplyResources(labelSender, "labelSender");
			labelSender.Name = "labelSender";
			// 
			// textBoxSender
			// 
			resources.ApplyResources(textBoxSender, "textBoxSender");
			textBoxSender.ForeColor = System.Drawing.SystemColors.WindowText;
			textBoxSender.Name = "textBoxSender";
			textBoxSender.TextChanged += new System.EventHandler(this.OnSenderTextChanged);
			textBoxSender.Enter += new EventHandler(this.onSenderFieldEnter);
			textBoxSender.Leave += new System.EventHandler(this.OnSenderFieldExit);
			// 
			// labelContainer
			// 
			resources.ApplyResources(labelContainer, "labelContainer");
			labelContainer.Name = "labelContainer";
			// 
			// textBoxContainerWithAttachment
			// 
			resources.ApplyResources(textBoxContainer, "textBoxContainerWithAttachment");
			textBoxContainer.ForeColor = System.Drawing.SystemColors.WindowText;
			textBoxContainer.Name = "textBoxContainerWithAttachment";
			textBoxContainer.TextChanged += new System.EventHandler(this.OnContainerTextChanged);
			textBoxContainer.Enter += new EventHandler(this.OnContainerFieldEnter);
			textBoxContainer.Leave += new System.EventHandler((a, e) => { updateExampleText(textBoxContainer, senderText, false); });
			// 
			// panelPreSpacer
			// 
			resources.ApplyResources(panelPreSpacer, "panelPreSpacer");
			panelPreSpacer.Name = "panelPreSpacer";
			// 
			// labelWarning
			// 
			resources.ApplyResources(labelWarning, "labelWarning");
			labelWarning.ForeColor = System.Drawing.Color.Red;
			labelWarning.Name = "labelWarning";
			// 
			// groupBoxTask
			// 
			resources.ApplyResources(groupBoxTask, "groupBoxTask");
			groupBoxTask.Name = "groupBoxTask";
			groupBoxTask.TabStop = false;
			// 
			// labelAdministration
			// 
			resources.ApplyResources(labelAdministration, "labelAdministration");
			labelAdministration.Name = "labelAdministration";
			// 
			// timerRuleDisplayTimer
			// 
			timerRuleDisplay.Interval = 500;
			timerRuleDisplay.Tick += new System.EventHandler(this.OnTimerTick);
			// 
			// labelRuleManagemenet
			// 
			resources.ApplyResources(labelRuleManagement, "labelRuleManagemenet");
			labelRuleManagement.Name = "labelRuleManagemenet";
			// 
			// dataGrid
			// 
			resources.ApplyResources(dataGrid, "dataGrid");
			dataGrid.ContextMenuStrip = contextMenuStrip;
			dataGrid.Name = "dataGrid";
			dataGrid.SelectionChange += new RuleDataGrid.SelectionChangeEventHandler(this.OnRowSelectionChange);
			dataGrid.MyDataBindingComplete += new RuleDataGrid.DataBindingCompleteEventHandler((a, e) => { updateButtonsMenues(); });
			dataGrid.CellDoubleClick += new RuleDataGrid.CellDoubleClickEventHandler((a, e) => { editRule(); });
			dataGrid.DataGridKeyDown += new RuleDataGrid.KeyDownEventHandler(OnDataGridKeyDown);
			// 
			// RuleOverview
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = buttonClose;
			Controls.Add(labelRuleManagement);
			Controls.Add(dataGrid);
			Controls.Add(groupBoxTask);
			Controls.Add(labelAdministration);
			Controls.Add(panelPreSpacer);
			Controls.Add(groupBoxAvailable);
			Controls.Add(buttonAdd);
			Controls.Add(buttonDelete);
			Controls.Add(buttonClose);
			Controls.Add(buttonEdit);
			Controls.Add(buttonReverseSort);
			Controls.Add(labelWarning);
			Controls.Add(buttonAll);
			MinimizeBox = false;
			Name = "RuleOverview";
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnformClosing);
			Load += new EventHandler((a, e) => { CenterToParent(); });
			Shown += new EventHandler(this.OnShown);
			contextMenuStrip.ResumeLayout(false);
			groupBoxAvailable.ResumeLayout(false);
			groupBoxAvailable.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		#region Class members

		// Container of the form's components.
		System.ComponentModel.IContainer components;

		// The imagelist holding the icons presented in the rule list.
		private System.Windows.Forms.ImageList imageList;

		// Text fields for relevant sorting and filtering fields.
		TextBox textBoxTo;
		Label labelTo;

		// Commands.
		Button buttonAdd;
		Button buttonDelete;
		Button buttonEdit;

		// Reverse sorting order of rules.
		Button buttonReverseSort;
		Button buttonAll;
		ContextMenuStrip contextMenuStrip;
		ToolStripMenuItem mnuAdd;
		ToolStripMenuItem mnuEdit;
		ToolStripMenuItem mnuDelete;
		ToolStripSeparator toolStripSeparator1;
		ToolStripMenuItem mnuDeactivateIconOrder;
		ToolStripMenuItem mnuActivateIconOrder;
		Button buttonClose;
		System.Windows.Forms.GroupBox groupBoxAvailable;

		// Instructions to User.
		Label labelContainer;
		TextBox textBoxContainer;
		Panel panelPreSpacer;
		Label labelSender;
		TextBox textBoxSender;
		Label labelWarning;
		System.Windows.Forms.GroupBox groupBoxTask;
		Label labelAdministration;

		// Timer which updates the controls shortly after text is modified.
		System.Windows.Forms.Timer timerRuleDisplay;

		// Grid representing all available rules.
		RuleDataGrid dataGrid;
		Label labelRuleManagement;
		Label labelLists;

		#endregion Class members
	}
}
