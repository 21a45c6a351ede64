/*
 * Modal dialog that lists split key file entries in a grid with a checkbox per row. On OK it
 * collects the ticked entries into SelectedKeys for the caller to read once the dialog has closed.
 * Cancel leaves the list empty because only the OK handler fills it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static Belviren.GPG.GnuPG;

namespace Belviren.GPG4O.Main.ConfigDialog;

public class BackupImportKeypairSelection : Form
{
    private List<SplittedKeyFileInfo> selectedKeys;

    private IContainer components;

    private Button okButton;

    private Button cancelButton;

    private Label descriptionLabel;

    private DataGridView keyGrid;

    private BindingSource keyBindingSource;

    private DataGridViewCheckBoxColumn selectColumn;

    private DataGridViewTextBoxColumn keyNameColumn;

    private DataGridViewTextBoxColumn keyDetailColumn;

    public List<SplittedKeyFileInfo> SelectedKeys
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

    public BackupImportKeypairSelection(List<SplittedKeyFileInfo> keys)
    {
        // Set before InitializeComponent, so callers never see a null list, even after Cancel.
        SelectedKeys = new List<SplittedKeyFileInfo>();
        InitializeComponent();
        foreach (SplittedKeyFileInfo key in keys)
        {
            keyBindingSource.Add(key);
        }
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
        // Cleared first, so each OK click rebuilds the list from the current ticks.
        SelectedKeys.Clear();
        foreach (DataGridViewRow row in keyGrid.Rows)
        {
            object value = row.Cells[selectColumn.Index].Value;
            // Cells of the unbound checkbox column hold null until the user ticks them, so null is
            // treated as unticked.
            if (value != null && (bool)value)
            {
                SelectedKeys.Add(row.DataBoundItem as SplittedKeyFileInfo);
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
    /// Both buttons set a DialogResult that closes the modal dialog. Because columns are not
    /// generated, only the checkbox and the two read-only bound text columns appear.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(BackupImportKeypairSelection));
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
        resources.ApplyResources(descriptionLabel, StringTable.Get(951942882));
        descriptionLabel.Name = StringTable.Get(951942882);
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
        keyDetailColumn.DataPropertyName = StringTable.Get(951942791);
        resources.ApplyResources(keyDetailColumn, StringTable.Get(951942236));
        keyDetailColumn.Name = StringTable.Get(951942236);
        keyDetailColumn.ReadOnly = true;
        keyBindingSource.DataSource = typeof(SplittedKeyFileInfo);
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
        Name = StringTable.Get(951942794);
        ShowInTaskbar = false;
        ((ISupportInitialize)keyGrid).EndInit();
        ((ISupportInitialize)keyBindingSource).EndInit();
        ResumeLayout(false);
    }
}
