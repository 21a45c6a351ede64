/*
 * Shows the shared rule list held by Rulemanager.Instance in a read-only, single-select, full-row
 * grid, and keeps that list and the grid selection in step as rules are added, removed or moved.
 * Every edit goes straight to Rulemanager.Instance.Rules, then calls updateRuleIndex on it and
 * reselects a row. Grid row N therefore shows Rules[N], which is why many methods index the list
 * by row index. Cell formatting and tooltips turn the bound enum, bool and description values into
 * localized text from AppResources. Selection changes, double clicks, key presses and binding
 * completion are passed on to the owning dialog through the control's own events, which may have
 * no subscribers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.Tools.Logging;
using Keys = System.Windows.Forms.Keys;

namespace Belviren.GPG4O.Main.RuleEditor
{
    /// <summary>
    /// The numeric column indexes used below depend on the column order set in InitializeComponent.
    /// Column 0 shows the defect flag and column 1 the list position. Columns 2 to 4 show
    /// encryption, signing and message format, and column 5 shows the description.
    /// </summary>
    public class RuleDataGrid : UserControl
    {

        /// <summary>
        ///     Delegates to notify Dialog Form that row selection has been changed.
        /// </summary>       
        public delegate void SelectionChangeEventHandler(Object sender, RowSelectionChangeArgs e);

        /// <summary>
        ///     Delegates to notify Dialog Form that data binding has been completed.
        /// </summary>
        public delegate void DataBindingCompleteEventHandler(Object sender, EventArgs e);

        /// <summary>
        ///     Delegates to notify Dialog Form that cell has been double clicked.
        /// </summary>
        public delegate void CellDoubleClickEventHandler(Object sender, DataGridViewCellEventArgs e);

        /// <summary>
        ///     Delegates to notify Dialog Form that key has been pressed.
        /// </summary>
        public delegate void KeyDownEventHandler(Object sender, KeyEventArgs e);

        #region Class and Instance Variables

        /// <summary>
        ///     Event that is raised when selection in DataGrid changed.
        /// </summary>
        public event SelectionChangeEventHandler SelectionChange;
        
        /// <summary>
        ///     Event that is raised after binding of columns has been completed.
        /// </summary>
        public event DataBindingCompleteEventHandler MyDataBindingComplete;

        /// <summary>
        ///     Raised when Cell in DataGrid has been double clicked.
        /// </summary>
        public event CellDoubleClickEventHandler CellDoubleClick;

        /// <summary>
        ///     Raised when key has been pressed in DataGrid.
        /// </summary>
        public event KeyDownEventHandler DataGridKeyDown;

        #endregion

        public RuleDataGrid()
        {
            this.InitializeComponent();
            // Binds the grid directly to the shared rule list and replaces the BindingSource set
            // in InitializeComponent, so row indexes match list indexes.
            dataGridView.DataSource = Rulemanager.Instance.Rules;
            dataGridView.Refresh();
            // Mono's grid raises DataBindingComplete only when the list is reset, not when a rule is
            // added or removed, so the no-data label follows the list itself.
            Rulemanager.Instance.Rules.ListChanged += OnRulesListChanged;
            // Column 0 is shown only when at least one rule is defect.
            updateDefectRuleColumnVisibility();
        }

        private void OnRulesListChanged(object sender, ListChangedEventArgs e)
        {
            lblNoDataText.Visible = Rulemanager.Instance.Rules.Count <= 0;
        }

        /// <summary>
        ///     Gets row count of data grid.       
        /// </summary>
        public Int32 Count => dataGridView.RowCount;

        /// <summary>
        ///     Moves the selected rule one place up or down.
        /// </summary>
        /// <param name="upwards">true to move the rule up, false to move it down</param>
        public void ResortRules(Boolean upwards)
        {

            var currentPosition = getSelectedIndex();
            if (currentPosition < 0)
            {
                return;
            }
            Int32 newPosition;
            // Rows are numbered from the top, so moving up means a smaller index. For the row at
            // index 2, up gives 1 and down gives 3.
            if (upwards)
            {
                newPosition = currentPosition - 1;
            }
            else
            {
                newPosition = currentPosition + 1;
            }

            var ruletoMove = Rulemanager.Instance.Rules[currentPosition];
            // The move happens only when the neighbour exists, because the first row cannot go up
            // and the last row cannot go down. In those cases the method returns before touching
            // the selection.
            if (upwards && currentPosition > 0)
            {
                SetRulePosition(currentPosition, newPosition, ruletoMove);
            }
            else if (!upwards && currentPosition < Rulemanager.Instance.Rules.Count - 1)
            {
                SetRulePosition(currentPosition, newPosition, ruletoMove);
            }
            else
            {
                return;
            }

            // Selecting the new position keeps the moved rule highlighted, so a second move acts
            // on the same rule.
            this.SetSelection(newPosition);
        }

        /// <summary>
        ///     Changes position of a single rule. 
        /// </summary>
        /// <param name="currentPosition">Current position in the list</param>
        /// <param name="newPosition">New position in the list</param>
        /// <param name="ruletoBeCopied">The rule to move</param>
        public void SetRulePosition(int currentPosition, int newPosition, Rule ruletoBeCopied)
        {
            try
            {
                // Removing first shifts the later items down by one, so inserting at newPosition
                // puts the rule exactly at that final index. For A,B,C with A moved from 0 to 1,
                // the removal gives B,C and the insert gives B,A,C.
                Rulemanager.Instance.Rules.RemoveAt(currentPosition);
                ruletoBeCopied.ListIndex = newPosition;
                Rulemanager.Instance.Rules.Insert(newPosition, ruletoBeCopied);

                // updateRuleIndex runs after every change to the list's order or length in this
                // control, before any row is reselected.
                Rulemanager.Instance.Rules.updateRuleIndex();
            }
            catch (Exception ex)
            {
                // A failure is logged and not rethrown, so callers such as ResortRules still go on
                // to select newPosition.
                GupLogger.LogException(ex, true, false);
            }
        }

        /// <summary>
        ///     Removes the selected rule from the rule list and updates the indexes of the remaining rules.
        /// </summary>
        public void RemoveRule()
        {
            // Focus moves to the grid first, even when no row is selected and the method returns
            // early.
            this.dataGridView.Focus();

            var lastRemovedIndex = getSelectedIndex();
            if (lastRemovedIndex < 0)
            {
                return;
            }

            Rulemanager.Instance.Rules.RemoveAt(lastRemovedIndex);
            Rulemanager.Instance.Rules.updateRuleIndex();
            // If the removed row was the last one, the selection moves to the new last row.
            // Removing index 2 of three rules leaves two, so index 1 is selected. Removing the
            // only rule gives -1, which SetSelection ignores.
            if (lastRemovedIndex > Rulemanager.Instance.Rules.Count - 1)
            {
                lastRemovedIndex--;
            }

            SetSelection(lastRemovedIndex);
        }

        /// <summary>
        ///     Refreshes the list of rules after an external change (e.g. via dialog).
        /// </summary>
        public void RefreshList()
        {
            // Redraws the grid with the current rule values and checks the defect column again,
            // since an edited rule may have become defect or been repaired.
            dataGridView.Refresh();
            updateDefectRuleColumnVisibility();
        }

        /// <summary>
        ///     Adds a rule to the list of rules and resorts rules accordingly.       
        /// </summary>
        /// <param name="newRule">The new rule to add to the list</param>
        /// <returns>
        ///     index of the rule on succees
        /// </returns>
        public Int32 AddRule(Rule newRule)
        {
            // push to list of rules           
            newRule.ListIndex = Rulemanager.Instance.Rules.Count;
            // The rule gets the next free index before it is appended, so it lands at the end of
            // both the list and the grid.
            Rulemanager.Instance.Rules.Add(newRule);

            Rulemanager.Instance.Rules.updateRuleIndex();

            SetSelection(newRule.ListIndex - 1);
            // The returned value is the ListIndex the rule holds after updateRuleIndex has run.
            return newRule.ListIndex;
        }

        /// <summary>
        ///     Sets the rule data grid cursor to the row with specified index.   
        /// </summary>       
        public void SetSelection(Int32 selection)
        {
            // Negative values, as produced when nothing is selected or the list became empty, are
            // ignored. Callers must pass an index below Count.
            if (selection < 0)
            {
                return;
            }
            // Column 1 is used for the current cell because updateDefectRuleColumnVisibility may
            // hide column 0, and a DataGridView does not accept a hidden cell as its current cell.
            dataGridView.CurrentCell = dataGridView.Rows[selection].Cells[1];
            dataGridView.Rows[selection].Selected = true;
        }

        /// <summary>
        /// RowIndex must be an existing row index.
        /// </summary>
        public void SetRowBackColor(Int32 RowIndex, Color color)
        {
            dataGridView.Rows[RowIndex].DefaultCellStyle.BackColor = color;
        }

        /// <summary>
        /// Each style is applied only when RowIndex is below Count. The font is always set to
        /// either bold or regular, so a call with bold false undoes an earlier bold row.
        /// </summary>
        public void SetRowForeColor(Int32 RowIndex, Color color, bool bold = false)
        {
            if (RowIndex < Count && Count > 0)
                this.dataGridView.Rows[RowIndex].DefaultCellStyle.ForeColor = color;
            if (bold && RowIndex < Count && Count > 0)
                this.dataGridView.Rows[RowIndex].DefaultCellStyle.Font = new Font(this.dataGridView.Font, FontStyle.Bold);
            else if (RowIndex < Count && Count > 0)
                this.dataGridView.Rows[RowIndex].DefaultCellStyle.Font = new Font(this.dataGridView.Font, FontStyle.Regular);
        }

        /// <summary>
        /// Ignored when RowIndex is not below Count.
        /// </summary>
        public void SetRowSelectionBackColor(Int32 RowIndex, Color color)
        {
            if (RowIndex < Count && Count > 0)
                this.dataGridView.Rows[RowIndex].DefaultCellStyle.SelectionBackColor = color;
        }

        /// <summary>
        /// Ignored when RowIndex is not below Count.
        /// </summary>
        public void SetRowSelectionForeColor(Int32 RowIndex, Color color)
        {
            if (RowIndex < Count && Count > 0)
                this.dataGridView.Rows[RowIndex].DefaultCellStyle.SelectionForeColor = color;
        }

        /// <summary>
        /// Gives every row light gray text. colorAllForeBlack and resetAllBackAndForeColor set the
        /// text back to black.
        /// </summary>
        public void colorAllForeGray()
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                row.DefaultCellStyle.ForeColor = Color.FromArgb(255, 204, 204, 204);
            }
        }

        public void colorAllForeBlack()
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                row.DefaultCellStyle.ForeColor = Color.Black;
            }
        }

        public void colorAllBackWhite()
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                row.DefaultCellStyle.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Returns every row to the default look in one pass: blue selection with white text, a
        /// white background and black regular text. This undoes whatever the per-row setters above
        /// applied.
        /// </summary>
        public void resetAllBackAndForeColor()
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                row.DefaultCellStyle.SelectionBackColor = Color.FromArgb(255, 51, 153, 255);
                row.DefaultCellStyle.SelectionForeColor = Color.White;
                row.DefaultCellStyle.BackColor = Color.White;
                row.DefaultCellStyle.ForeColor = Color.Black;
                row.DefaultCellStyle.Font = new Font(this.dataGridView.Font, FontStyle.Regular);
            }
        }

        /// <summary>
        /// Returns null when no row is selected, otherwise the rule at the same index as the
        /// selected row.
        /// </summary>
        public Rule getSelectedRule()
        {
            Rule rule = null;

            int index = this.getSelectedIndex();

            if (index > -1)
                rule = Rulemanager.Instance.Rules[index];

            return rule;
        }

        /// <summary>
        /// Scans all rows and keeps the index of the last selected one. With MultiSelect off, at
        /// most one row is selected, and -1 means none.
        /// </summary>
        public Int32 getSelectedIndex()
        {
            var selectedRowindex = -1;

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if (!row.Selected)
                {
                    continue;
                }
                selectedRowindex = row.Index;
            }
            return selectedRowindex;
        }


        /// <summary>
        /// Moves the rule at currPos to the top. Because SetRulePosition removes it first, the
        /// rules that were above it each move down by one.
        /// </summary>
        public void setRuleAtBegin(int currPos, Rule rule)
        {
            SetRulePosition(currPos, 0, rule);
        }

        /// <summary>
        ///     Method to respond to row selection changed events,
        ///     if selection is not empty it will pass the respective rule
        ///     of the selected row on.
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Emtpy event arguments</param>        
        private void dataGrid_SelectionChanged(Object sender, EventArgs e)
        {
            // Nothing is computed when no handler is attached. Mono's grid also changes its selection
            // while it takes out a removed rule's row, before the row is gone; the rows then don't
            // match the list, and the caller selects a row again once they do.
            if (SelectionChange == null || dataGridView.RowCount != Rulemanager.Instance.Rules.Count)
            {
                return;
            }
            var selectedRuleIndex = -1;
            // The reported value is the selected rule's ListIndex, or -1 when the selection has
            // become empty, for example after ClearSelections.
            if (dataGridView.SelectedRows.Count > 0)
            {
                var selectedRule = getSelectedRule();
                selectedRuleIndex = selectedRule.ListIndex;
            }
            SelectionChange(this, new RowSelectionChangeArgs(selectedRuleIndex));
        }

      
        private void dataGrid_CellMouseDown(Object sender, DataGridViewCellMouseEventArgs e)
        {
            // handle context menu click
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            // no multi select in context menu mode
            dataGridView.ClearSelection();

            // Header clicks report row index -1 and are skipped, so a right click on a header only
            // clears the selection.
            if (e.RowIndex >= 0 && e.RowIndex < dataGridView.RowCount)
            {
                dataGridView.Rows[e.RowIndex].Selected = true;
            }


        }

        /// <summary>
        /// Sets the tooltips of the defect column and of the encryption, signing and format columns
        /// for every row, looking up each rule by its row index.
        /// </summary>
        public void updateBehaviourToolTips()
        {
            foreach (var row in dataGridView.Rows)
            {
                var rowTooltip = string.Empty;
                if (Rulemanager.Instance.Rules[((DataGridViewRow)row).Index].IsRuleDefect())
                {
                    rowTooltip = AppResources.defectRuleExplanation();
                }

                ((DataGridViewRow)row).Cells[0].ToolTipText = rowTooltip;

                // Only columns 2, 3 and 4 are visited. Each tooltip is the column's explanation
                // text, a line break, then the same display text CellFormatting shows, for example
                // the encryption explanation followed by the text for Mandatory.
                var tooltipFields = new int[] {2, 3, 4};

                foreach (var index in tooltipFields)
                {
                    var cellTooltip = string.Empty;
                    var cell = ((DataGridViewRow)row).Cells[index];

                    switch (index)
                    {
                        case 0:
                            {
                                if (Rulemanager.Instance.Rules[((DataGridViewRow)row).Index].IsRuleDefect())
                                {
                                    cellTooltip = AppResources.defectRuleExplanation();
                                }

                                break;
                            }
                        case 2:
                            {
                                cellTooltip = AppResources.encryptionExplanation() + System.Environment.NewLine + getEncryptionString(Rulemanager.Instance.Rules[((DataGridViewRow)row).Index].Encrypt);
                                break;
                            }
                        case 3:
                            {
                                cellTooltip = AppResources.signingExplanation() + System.Environment.NewLine + getSigningString(Rulemanager.Instance.Rules[((DataGridViewRow)row).Index].Sign);
                                break;
                            }
                        case 4:
                            {
                                cellTooltip = AppResources.pgpstyleExplanation() + System.Environment.NewLine + getPgpStyleString(Rulemanager.Instance.Rules[((DataGridViewRow)row).Index].PGPStyle);
                                break;
                            }
                    }

                    cell.ToolTipText = cellTooltip;
                }
            }
        }

        /// <summary>
        /// Deselects every row and then clears the current cell, which removes the remaining cell
        /// highlight. If a row was selected, the SelectionChanged handler then reports -1.
        /// </summary>
        public void ClearSelections()
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                row.Selected = false;
            }

            // clear selected cell
            dataGridView.CurrentCell = null;
        }

        #region Display strings

        /// <summary>
        /// Maps each encryption setting to its localized text. A value without a case keeps the
        /// name returned by ToString.
        /// </summary>
        private string getEncryptionString(SendOptions.Encrypt encrypt)
        {
            var encryptString = encrypt.ToString();
            switch (encrypt)
            {
                case SendOptions.Encrypt.Disabled:
                    {
                        encryptString = AppResources.doNotDisplayPGP();
                        break;
                    }
                case SendOptions.Encrypt.NoChoice:
                    {
                        encryptString = AppResources.displayPGPNoChoice();
                        break;
                    }
                case SendOptions.Encrypt.ReadOnly:
                    {
                        encryptString = AppResources.displayPGPReadOnly();
                        break;
                    }
                case SendOptions.Encrypt.Mandatory:
                    {
                        encryptString = AppResources.displayPGPMandatory();
                        break;
                    }
            }

            return encryptString;
        }

        /// <summary>
        /// Maps each message format setting to its localized text, falling back to the enum name
        /// for values without a case. Disabled shares its text with the encryption and signing
        /// columns.
        /// </summary>
        private string getPgpStyleString(SendOptions.PgpStyle pgpStyle)
        {
            var pgpstyleString = pgpStyle.ToString();
            switch (pgpStyle)
            {
                case SendOptions.PgpStyle.Disabled:
                    {
                        pgpstyleString = AppResources.doNotDisplayPGP();
                        break;
                    }
                case SendOptions.PgpStyle.Default:
                    {
                        pgpstyleString = AppResources.pgpStyleDefault();
                        break;
                    }
                case SendOptions.PgpStyle.Optional:
                    {
                        pgpstyleString = AppResources.pgpStyleOptional();
                        break;
                    }
                case SendOptions.PgpStyle.Inline:
                    {
                        pgpstyleString = AppResources.pgpStyleInline();
                        break;
                    }
                case SendOptions.PgpStyle.Attachment:
                    {
                        pgpstyleString = AppResources.pgpStyleAttachment();
                        break;
                    }
            }
            return pgpstyleString;
        }

        /// <summary>
        /// Maps each signing setting to its localized text, falling back to the enum name.
        /// Disabled, NoChoice and ReadOnly reuse the same texts as encryption.
        /// </summary>
        private string getSigningString(SendOptions.Sign sign)
        {
            var signString = sign.ToString();
            switch (sign)
            {
                case SendOptions.Sign.Disabled:
                    {
                        signString = AppResources.doNotDisplayPGP();
                        break;
                    }

                case SendOptions.Sign.NoChoice:
                    {
                        signString = AppResources.displayPGPNoChoice();
                        break;
                    }

                case SendOptions.Sign.ReadOnly:
                    {
                        signString = AppResources.displayPGPReadOnly();
                        break;
                    }
            }

            return signString;
        }
        #endregion

        /// <summary>
        /// Builds the column 1 tooltip of each row from the rule's conditions, putting each
        /// condition's field, comparison and value on their own lines.
        /// </summary>
        private void updateTooltipForRuleCondition()
        {
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                var rule = Rulemanager.Instance.Rules[row.Index];
                var condition = string.Empty;
                // A rule with one To condition using Contains and the value abc gives the
                // recipient field text, a line break, the contains text, a line break, abc and a
                // line break. A second condition follows directly after.
                foreach (var item in rule.Conditions)
                {
                    var field = item.Field;
                    switch (field)
                    {
                        case Condition.ConditionField.To:
                            {
                                condition += AppResources.getRecipientConditionField();
                                break;
                            }
                        case Condition.ConditionField.From:
                            {
                                condition += AppResources.getSenderConditionField();
                                break;
                            }
                        case Condition.ConditionField.Subject:
                            {
                                condition += AppResources.getSubjectConditionField();
                                break;
                            }
                        // Fields and comparisons without a case fall back to their enum name.
                        default:
                            {
                                condition += item.Field;
                                break;
                            }
                    }

                    condition += System.Environment.NewLine;
                    var like = item.Like;
                    switch (like)
                    {
                        case Condition.ConditionLike.Equals:
                            {
                                condition += AppResources.eq();
                                break;
                            }
                        case Condition.ConditionLike.Contains:
                            {
                                condition += AppResources.likeContains();
                                break;
                            }
                        case Condition.ConditionLike.StartsWith:
                            {
                                condition += AppResources.getLikeStartsWith();
                                break;
                            }
                        case Condition.ConditionLike.EndsWith:
                            {
                                condition += AppResources.getLikeEndsWith();
                                break;
                            }
                        default:
                            {
                                condition += item.Like;
                                break;
                            }
                    }

                    condition += System.Environment.NewLine;
                    condition += item.Value;
                    condition += System.Environment.NewLine;
                }

                row.Cells[1].ToolTipText = condition;
            }
        }

        private void DataGridDataBindingComplete(Object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Tooltips are rebuilt after each binding pass, since they are stored on the cells of
            // the rows that were just bound.
            updateBehaviourToolTips();
            updateTooltipForRuleCondition();
            // The no-data label is shown only while the grid has no rows.
            lblNoDataText.Visible = dataGridView.RowCount <= 0;

            if (MyDataBindingComplete == null)
            {
                return;
            }

            MyDataBindingComplete(this, new EventArgs());
        }     

        private Rule getRuleByGridIndex(int pos)
        {
            var id = dataGridView.Rows[pos].Cells[0].Value.ToString();
            var rule = Rulemanager.Instance.Rules.Find(id);
            return rule;
        }

        /// <summary>
        /// Column 0 ends up visible when any rule is defect and hidden otherwise. Once a defect
        /// rule is found, wrongRuleFound stays true and later healthy rules no longer hide the
        /// column. Healthy rules seen before it hide the column only until the defect rule shows it
        /// again. With no rules the loop does nothing and the column keeps its current state.
        /// </summary>
        private void updateDefectRuleColumnVisibility()
        {
            var wrongRuleFound = false;
            foreach (var rule in Rulemanager.Instance.Rules)
            {
                if (rule.IsRuleDefect())
                {
                    if (!wrongRuleFound)
                    {
                        dataGridView.Columns[0].Visible = true;
                        wrongRuleFound = true;
                    }
                    continue;
                }

                if (!wrongRuleFound)
                {
                    dataGridView.Columns[0].Visible = false;
                }

            }
        }

        /// <summary>
        ///     Method to respond to cell double click events
        ///     This action needs to be handled by the parent dialog form.
        /// </summary>   
        private void dataGridView_CellDoubleClick(Object sender, DataGridViewCellEventArgs e)
        {
            // The event arguments are passed on unchanged, so the owner receives the grid's own
            // row and column index.
            if (CellDoubleClick == null)
            {
                return;
            }
            CellDoubleClick(this, e);
        }
        
        private void dataGridView_Paint(object sender, PaintEventArgs e)
        {       
            // While the grid has no rows, the label is redrawn each time the grid paints.
            if (lblNoDataText.Visible)
                lblNoDataText.Refresh();
        }

        /// <summary>
        ///     Method to respond to formatting result cell events.
        ///     Formats the text based on the value in the corresponding cell.
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">Event Arguments specifying the cell that needs to be formatted</param>
        private void dataGridView_CellFormatting(Object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only the displayed text changes here. The bound Rule values stay as they are.
            switch (e.ColumnIndex)
            {
                case 0: // DefectRule
                    {
                        // Null and false both show the no image, and true shows the yes image.
                        if (e.Value != null && (bool)e.Value == true)
                        {
                            e.Value = oNehmenIsValidImageList.Images["Yes"];
                        }
                        else
                        {
                            e.Value = oNehmenIsValidImageList.Images["No"];
                        }

                        break;
                    }

                case 2: // Encrypt
                    {
                        // Null values are left as they are. Otherwise the enum is mapped by the
                        // same helper the tooltips use.
                        if (e.Value == null) break;
                        e.Value = getEncryptionString((SendOptions.Encrypt)e.Value);
                        break;
                    }
                case 3: // Sign
                    {
                        if (e.Value == null) break;
                        e.Value = getSigningString((SendOptions.Sign)e.Value);
                        break;
                    }
                case 4: // PGP Style
                    {
                        if (e.Value == null) break;
                        e.Value = getPgpStyleString((SendOptions.PgpStyle)e.Value);
                        break;
                    }

                case 5: // Description
                    {
                        if (e.Value != null)
                        {
                            var desc = e.Value.ToString();
                            // The Keyring placeholders in the description are replaced with
                            // localized text for the local user and for the missing key caption.
                            desc = desc.Replace(Keyring.currentUserPlaceHolder, AppResources.getLocalUser());
                            desc = desc.Replace(Keyring.missingKeyPlaceHolder, AppResources.getCaptionMissingKeyPlaceHolder());
                            e.Value = desc;
                        }

                        break;
                    }
            }
        }

        #region Component Designer

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// The grid that shows the rules. Its columns, binding and event handlers are set up in
        /// InitializeComponent.
        /// </summary>
        private DataGridView dataGridView;
        
        /// <summary>
        /// Column 0, bound to DefectRule.
        /// </summary>
        private DataGridViewImageColumn isValid;

        private ImageList oNehmenIsValidImageList;
        private BindingSource ruleBindingSource;
        /// <summary>
        /// Label shown over the grid while no rules exist.
        /// </summary>
        private Label lblNoDataText;
        /// <summary>
        /// val1 to val5 are columns 1 to 5, bound in that order to ListIndex, Encrypt, Sign,
        /// PGPStyle and Description.
        /// </summary>
        private DataGridViewTextBoxColumn val1;
        private DataGridViewTextBoxColumn val2;
        private DataGridViewTextBoxColumn val3;
        private DataGridViewTextBoxColumn val4;
        private DataGridViewTextBoxColumn val5;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the BindingSource and the ImageList, so disposing it releases them
            // together with the control.
            if (disposing && (components != null))
            {
                components.Dispose();
                // Mono's grid keeps following the shared rule list after it is disposed, unless unbound.
                dataGridView.DataSource = null;
                Rulemanager.Instance.Rules.ListChanged -= OnRulesListChanged;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RuleDataGrid));
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.isValid = new System.Windows.Forms.DataGridViewImageColumn();
            this.val1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.val2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.val3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.val4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.val5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ruleBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.oNehmenIsValidImageList = new System.Windows.Forms.ImageList(this.components);
            this.lblNoDataText = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ruleBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.AutoGenerateColumns = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ButtonFace;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.ButtonFace;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.isValid,
            this.val1,
            this.val2,
            this.val3,
            this.val4,
            this.val5});
            this.dataGridView.DataSource = this.ruleBindingSource;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.EnableHeadersVisualStyles = false;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.StandardTab = true;
            this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellDoubleClick);
            this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_CellFormatting);
            this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGrid_CellMouseDown);
            this.dataGridView.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.DataGridDataBindingComplete);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGrid_SelectionChanged);
            this.dataGridView.Paint += new System.Windows.Forms.PaintEventHandler(this.dataGridView_Paint);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler((object sender, System.Windows.Forms.KeyEventArgs e) => { DataGridKeyDown?.Invoke(this, e); });
            // 
            // isValid
            // 
            this.isValid.DataPropertyName = "DefectRule";
            resources.ApplyResources(this.isValid, "isValid");
            this.isValid.Name = "isValid";
            this.isValid.ReadOnly = true;
            this.isValid.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // val1
            // 
            this.val1.DataPropertyName = "ListIndex";
            resources.ApplyResources(this.val1, "val1");
            this.val1.Name = "val1";
            this.val1.ReadOnly = true;
            // 
            // val2
            // 
            this.val2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.val2.DataPropertyName = "Encrypt";
            resources.ApplyResources(this.val2, "val2");
            this.val2.Name = "val2";
            this.val2.ReadOnly = true;
            this.val2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.val2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // val3
            // 
            this.val3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.val3.DataPropertyName = "Sign";
            resources.ApplyResources(this.val3, "val3");
            this.val3.Name = "val3";
            this.val3.ReadOnly = true;
            this.val3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.val3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // val4
            // 
            this.val4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.val4.DataPropertyName = "PGPStyle";
            resources.ApplyResources(this.val4, "val4");
            this.val4.Name = "val4";
            this.val4.ReadOnly = true;
            this.val4.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.val4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // val5
            // 
            this.val5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.val5.DataPropertyName = "Description";
            resources.ApplyResources(this.val5, "val5");
            this.val5.Name = "val5";
            this.val5.ReadOnly = true;
            // 
            // ruleBindingSource
            // 
            this.ruleBindingSource.DataSource = typeof(Belviren.OLCryptoEngine.SendOptionsProcessing.Rulelist);
            // 
            // oNehmenIsValidImageList
            // 
            this.oNehmenIsValidImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("oNehmenIsValidImageList.ImageStream")));
            this.oNehmenIsValidImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.oNehmenIsValidImageList.Images.SetKeyName(0, "No");
            this.oNehmenIsValidImageList.Images.SetKeyName(1, "Yes");
            this.oNehmenIsValidImageList.Images.SetKeyName(2, "DisabledRule");
            // 
            // lblNoDataText
            // 
            resources.ApplyResources(this.lblNoDataText, "lblNoDataText");
            this.lblNoDataText.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.lblNoDataText.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblNoDataText.Name = "lblNoDataText";
            // 
            // RuleDataGrid
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblNoDataText);
            this.Controls.Add(this.dataGridView);
            this.Name = "RuleDataGrid";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ruleBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
