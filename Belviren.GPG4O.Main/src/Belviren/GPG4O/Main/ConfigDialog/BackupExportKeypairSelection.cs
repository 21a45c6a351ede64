/*
 * Modal dialog that lists the given primary keys in a grid, one checkbox per row. When OK is
 * pressed, the ticked rows are gathered into SelectedKeys, which the caller reads after the dialog
 * closes. Only the OK handler fills the list, so a cancelled dialog leaves it empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Belviren.GPG;

namespace Belviren.GPG4O.Main.ConfigDialog;

public class BackupExportKeypairSelection : Form
{
    private List<PrimaryKey> selectedKeys;

    private IContainer components;

    private Button okButton;

    private Button cancelButton;

    private Label descriptionLabel;

    private DataGridView keyGrid;

    private BindingSource keyBindingSource;

    private DataGridViewCheckBoxColumn selectColumn;

    private DataGridViewTextBoxColumn keyNameColumn;

    private DataGridViewTextBoxColumn keyDetailColumn;

    public List<PrimaryKey> SelectedKeys
    {
        get
        {
            return selectedKeys;
        }
        private set
        {
            selectedKeys = value;
        }
    }

    public BackupExportKeypairSelection(List<PrimaryKey> keys)
    {
        // Created before the grid is built, so SelectedKeys is never null, even when the dialog is
        // cancelled.
        SelectedKeys = new List<PrimaryKey>();
        InitializeComponent();
        foreach (PrimaryKey key in keys)
        {
            keyBindingSource.Add(key);
        }
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
        // Rebuilt from the grid on every OK click rather than appended to.
        SelectedKeys.Clear();
        foreach (DataGridViewRow row in keyGrid.Rows)
        {
            object value = row.Cells[selectColumn.Index].Value;
            // Checkbox cells in this unbound column start as null until ticked, so null counts as
            // not selected.
            if (value != null && (bool)value)
            {
                SelectedKeys.Add(row.DataBoundItem as PrimaryKey);
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Both buttons carry a DialogResult, so either one closes the modal dialog. Columns are not
    /// generated, so the grid shows only the editable checkbox and two read-only bound text
    /// columns.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(BackupExportKeypairSelection));
        okButton = new Button();
        cancelButton = new Button();
        descriptionLabel = new Label();
        keyGrid = new DataGridView();
        selectColumn = new DataGridViewCheckBoxColumn();
        keyNameColumn = new DataGridViewTextBoxColumn();
        keyDetailColumn = new DataGridViewTextBoxColumn();
        keyBindingSource = new BindingSource(components);
        ((ISupportInitialize)keyGrid).BeginInit();
        ((ISupportInitialize)keyBindingSource).BeginInit();
        SuspendLayout();
        resources.ApplyResources(okButton, StringTable.Get(951942339));
        okButton.DialogResult = DialogResult.OK;
        okButton.Name = StringTable.Get(951942339);
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += new EventHandler(OkButton_Click);
        resources.ApplyResources(cancelButton, StringTable.Get(951942359));
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Name = StringTable.Get(951942359);
        cancelButton.UseVisualStyleBackColor = true;
        cancelButton.Click += delegate(object a, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        };
        resources.ApplyResources(descriptionLabel, StringTable.Get(951942375));
        descriptionLabel.Name = StringTable.Get(951942375);
        keyGrid.AllowUserToAddRows = false;
        keyGrid.AllowUserToDeleteRows = false;
        keyGrid.AllowUserToResizeRows = false;
        resources.ApplyResources(keyGrid, StringTable.Get(951942396));
        keyGrid.AutoGenerateColumns = false;
        keyGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        keyGrid.ColumnHeadersVisible = false;
        keyGrid.Columns.AddRange(new DataGridViewColumn[3]
        {
            selectColumn,
            keyNameColumn,
            keyDetailColumn
        });
        keyGrid.DataSource = keyBindingSource;
        keyGrid.Name = StringTable.Get(951942396);
        keyGrid.RowHeadersVisible = false;
        keyGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        selectColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
        selectColumn.Frozen = true;
        resources.ApplyResources(selectColumn, StringTable.Get(951942280));
        selectColumn.Name = StringTable.Get(951942280);
        keyNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
        keyNameColumn.DataPropertyName = StringTable.Get(951942310);
        resources.ApplyResources(keyNameColumn, StringTable.Get(951942325));
        keyNameColumn.Name = StringTable.Get(951942325);
        keyNameColumn.ReadOnly = true;
        keyDetailColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
        keyDetailColumn.DataPropertyName = StringTable.Get(951942209);
        resources.ApplyResources(keyDetailColumn, StringTable.Get(951942236));
        keyDetailColumn.Name = StringTable.Get(951942236);
        keyDetailColumn.ReadOnly = true;
        keyBindingSource.DataSource = typeof(PrimaryKey);
        AcceptButton = okButton;
        resources.ApplyResources(this, StringTable.Get(951942252));
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        Controls.Add(keyGrid);
        Controls.Add(cancelButton);
        Controls.Add(okButton);
        Controls.Add(descriptionLabel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringTable.Get(951942256);
        ShowInTaskbar = false;
        ((ISupportInitialize)keyGrid).EndInit();
        ((ISupportInitialize)keyBindingSource).EndInit();
        ResumeLayout(false);
    }
}
