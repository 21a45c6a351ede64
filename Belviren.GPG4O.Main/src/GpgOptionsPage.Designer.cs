sealed partial class GpgOptionsPage
{
    /// <summary> 
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Vom Komponenten-Designer generierter Code

    /// <summary> 
    /// Erforderliche Methode für die Designerunterstützung. 
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GpgOptionsPage));
        this.tableInnerLayout = new System.Windows.Forms.TableLayoutPanel();
        this.guiHeadingBarKeys = new GupGui.HeadingBarOld();
        this.checkBoxAlwaysTrustEmailKeys = new System.Windows.Forms.CheckBox();
        this.guiHeadingBarKeyserver = new GupGui.HeadingBarOld();
        this.checkBoxShowSoonExpiringKeys = new System.Windows.Forms.CheckBox();
        this.guiHeadingBarOpenPGP = new GupGui.HeadingBarOld();
        this.checkBoxHideGPGheaders = new System.Windows.Forms.CheckBox();
        this.guiHeadingEnhancedSecurity = new GupGui.HeadingBarOld();
        this.checkBoxEnsureExchSignature = new System.Windows.Forms.CheckBox();
        this.guiHeadingLogging = new GupGui.HeadingBarOld();
        this.labelLoglevel = new System.Windows.Forms.Label();
        this.textBoxBasicKeyServer = new System.Windows.Forms.TextBox();
        this.guiHeadingBarJustACertMode = new GupGui.HeadingBarOld();
        this.comboBoxLoglevel = new System.Windows.Forms.ComboBox();
        this.GpgDatagrid = new System.Windows.Forms.DataGridView();
        this.GpgColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.GpgDatagridCombo = new System.Windows.Forms.DataGridViewComboBoxColumn();
        this.GpgDatagridInput = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.GpgCheckboxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
        this.tableInnerLayout.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.GpgDatagrid)).BeginInit();
        this.SuspendLayout();
        // 
        // tableInnerLayout
        // 
        resources.ApplyResources(this.tableInnerLayout, "tableInnerLayout");
        this.tableInnerLayout.Controls.Add(this.guiHeadingBarKeys, 0, 0);
        this.tableInnerLayout.Controls.Add(this.checkBoxAlwaysTrustEmailKeys, 0, 1);
        this.tableInnerLayout.Controls.Add(this.guiHeadingBarKeyserver, 0, 3);
        this.tableInnerLayout.Controls.Add(this.checkBoxShowSoonExpiringKeys, 0, 4);
        this.tableInnerLayout.Controls.Add(this.guiHeadingBarOpenPGP, 0, 5);
        this.tableInnerLayout.Controls.Add(this.checkBoxHideGPGheaders, 0, 6);
        this.tableInnerLayout.Controls.Add(this.guiHeadingEnhancedSecurity, 0, 7);
        this.tableInnerLayout.Controls.Add(this.checkBoxEnsureExchSignature, 0, 8);
        this.tableInnerLayout.Controls.Add(this.guiHeadingLogging, 0, 9);
        this.tableInnerLayout.Controls.Add(this.labelLoglevel, 0, 10);
        this.tableInnerLayout.Controls.Add(this.textBoxBasicKeyServer, 0, 13);
        this.tableInnerLayout.Controls.Add(this.guiHeadingBarJustACertMode, 0, 12);
        this.tableInnerLayout.Controls.Add(this.comboBoxLoglevel, 0, 11);
        this.tableInnerLayout.Controls.Add(this.GpgDatagrid, 0, 15);
        this.tableInnerLayout.Name = "tableInnerLayout";
        // 
        // guiHeadingBarKeys
        // 
        resources.ApplyResources(this.guiHeadingBarKeys, "guiHeadingBarKeys");
        this.guiHeadingBarKeys.IsEnlargeAble = false;
        this.guiHeadingBarKeys.IsEnlarged = false;
        this.guiHeadingBarKeys.LineColor = System.Drawing.Color.DarkGray;
        this.guiHeadingBarKeys.Name = "guiHeadingBarKeys";
        this.guiHeadingBarKeys.TabStop = false;
        // 
        // checkBoxAlwaysTrustEmailKeys
        // 
        resources.ApplyResources(this.checkBoxAlwaysTrustEmailKeys, "checkBoxAlwaysTrustEmailKeys");
        this.checkBoxAlwaysTrustEmailKeys.Name = "checkBoxAlwaysTrustEmailKeys";
        this.checkBoxAlwaysTrustEmailKeys.UseVisualStyleBackColor = true;
        // 
        // guiHeadingBarKeyserver
        // 
        resources.ApplyResources(this.guiHeadingBarKeyserver, "guiHeadingBarKeyserver");
        this.guiHeadingBarKeyserver.IsEnlargeAble = false;
        this.guiHeadingBarKeyserver.IsEnlarged = false;
        this.guiHeadingBarKeyserver.LineColor = System.Drawing.Color.DarkGray;
        this.guiHeadingBarKeyserver.Name = "guiHeadingBarKeyserver";
        this.guiHeadingBarKeyserver.TabStop = false;
        // 
        // checkBoxShowSoonExpiringKeys
        // 
        resources.ApplyResources(this.checkBoxShowSoonExpiringKeys, "checkBoxShowSoonExpiringKeys");
        this.checkBoxShowSoonExpiringKeys.Name = "checkBoxShowSoonExpiringKeys";
        this.checkBoxShowSoonExpiringKeys.UseVisualStyleBackColor = true;
        // 
        // guiHeadingBarOpenPGP
        // 
        resources.ApplyResources(this.guiHeadingBarOpenPGP, "guiHeadingBarOpenPGP");
        this.guiHeadingBarOpenPGP.IsEnlargeAble = false;
        this.guiHeadingBarOpenPGP.IsEnlarged = false;
        this.guiHeadingBarOpenPGP.LineColor = System.Drawing.Color.DarkGray;
        this.guiHeadingBarOpenPGP.Name = "guiHeadingBarOpenPGP";
        this.guiHeadingBarOpenPGP.TabStop = false;
        // 
        // checkBoxHideGPGheaders
        // 
        resources.ApplyResources(this.checkBoxHideGPGheaders, "checkBoxHideGPGheaders");
        this.checkBoxHideGPGheaders.Name = "checkBoxHideGPGheaders";
        this.checkBoxHideGPGheaders.UseVisualStyleBackColor = true;
        // 
        // guiHeadingEnhancedSecurity
        // 
        resources.ApplyResources(this.guiHeadingEnhancedSecurity, "guiHeadingEnhancedSecurity");
        this.guiHeadingEnhancedSecurity.IsEnlargeAble = false;
        this.guiHeadingEnhancedSecurity.IsEnlarged = false;
        this.guiHeadingEnhancedSecurity.LineColor = System.Drawing.Color.DarkGray;
        this.guiHeadingEnhancedSecurity.Name = "guiHeadingEnhancedSecurity";
        this.guiHeadingEnhancedSecurity.TabStop = false;
        // 
        // checkBoxEnsureExchSignature
        // 
        resources.ApplyResources(this.checkBoxEnsureExchSignature, "checkBoxEnsureExchSignature");
        this.checkBoxEnsureExchSignature.Name = "checkBoxEnsureExchSignature";
        this.checkBoxEnsureExchSignature.UseVisualStyleBackColor = true;
        // 
        // guiHeadingLogging
        // 
        resources.ApplyResources(this.guiHeadingLogging, "guiHeadingLogging");
        this.guiHeadingLogging.IsEnlargeAble = false;
        this.guiHeadingLogging.IsEnlarged = false;
        this.guiHeadingLogging.LineColor = System.Drawing.Color.DarkGray;
        this.guiHeadingLogging.Name = "guiHeadingLogging";
        this.guiHeadingLogging.TabStop = false;
        // 
        // labelLoglevel
        // 
        resources.ApplyResources(this.labelLoglevel, "labelLoglevel");
        this.labelLoglevel.Name = "labelLoglevel";
        // 
        // textBoxBasicKeyServer
        // 
        this.textBoxBasicKeyServer.AcceptsReturn = true;
        resources.ApplyResources(this.textBoxBasicKeyServer, "textBoxBasicKeyServer");
        this.textBoxBasicKeyServer.Name = "textBoxBasicKeyServer";
        // 
        // guiHeadingBarJustACertMode
        // 
        resources.ApplyResources(this.guiHeadingBarJustACertMode, "guiHeadingBarJustACertMode");
        this.guiHeadingBarJustACertMode.IsEnlargeAble = false;
        this.guiHeadingBarJustACertMode.IsEnlarged = false;
        this.guiHeadingBarJustACertMode.LineColor = System.Drawing.Color.DarkGray;
        this.guiHeadingBarJustACertMode.Name = "guiHeadingBarJustACertMode";
        this.guiHeadingBarJustACertMode.TabStop = false;
        // 
        // comboBoxLoglevel
        // 
        resources.ApplyResources(this.comboBoxLoglevel, "comboBoxLoglevel");
        this.comboBoxLoglevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxLoglevel.FormattingEnabled = true;
        this.comboBoxLoglevel.Items.AddRange(new object[] {
        resources.GetString("comboBoxLoglevel.Items"),
        resources.GetString("comboBoxLoglevel.Items1"),
        resources.GetString("comboBoxLoglevel.Items2"),
        resources.GetString("comboBoxLoglevel.Items3")});
        this.comboBoxLoglevel.Name = "comboBoxLoglevel";
        // 
        // GpgDatagrid
        // 
        this.GpgDatagrid.AllowUserToAddRows = false;
        this.GpgDatagrid.AllowUserToDeleteRows = false;
        this.GpgDatagrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.GpgDatagrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.GpgColumn,
        this.GpgDatagridCombo,
        this.GpgDatagridInput,
        this.GpgCheckboxColumn});
        resources.ApplyResources(this.GpgDatagrid, "GpgDatagrid");
        this.GpgDatagrid.Name = "GpgDatagrid";
        this.GpgDatagrid.RowHeadersVisible = false;
        this.GpgDatagrid.RowTemplate.Height = 24;
        this.GpgDatagrid.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.DataGridEditingControlShowing);
        // 
        // GpgColumn
        // 
        this.GpgColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
        resources.ApplyResources(this.GpgColumn, "GpgColumn");
        this.GpgColumn.Name = "GpgColumn";
        // 
        // GpgDatagridCombo
        // 
        this.GpgDatagridCombo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        resources.ApplyResources(this.GpgDatagridCombo, "GpgDatagridCombo");
        this.GpgDatagridCombo.Name = "GpgDatagridCombo";
        // 
        // GpgDatagridInput
        // 
        resources.ApplyResources(this.GpgDatagridInput, "GpgDatagridInput");
        this.GpgDatagridInput.Name = "GpgDatagridInput";
        // 
        // GpgCheckboxColumn
        // 
        resources.ApplyResources(this.GpgCheckboxColumn, "GpgCheckboxColumn");
        this.GpgCheckboxColumn.Name = "GpgCheckboxColumn";
        // 
        // GpgOptionsPage
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tableInnerLayout);
        this.Name = "ExtraSettings";
        this.tableInnerLayout.ResumeLayout(false);
        this.tableInnerLayout.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.GpgDatagrid)).EndInit();
        this.ResumeLayout(false);

    }
    #endregion

    private System.Windows.Forms.TableLayoutPanel tableInnerLayout;
    private System.Windows.Forms.CheckBox checkBoxAlwaysTrustEmailKeys;
    private GupGui.HeadingBarOld guiHeadingBarKeys;
    private GupGui.HeadingBarOld guiHeadingBarKeyserver;
    private System.Windows.Forms.CheckBox checkBoxShowSoonExpiringKeys;
    private GupGui.HeadingBarOld guiHeadingBarOpenPGP;
    private System.Windows.Forms.CheckBox checkBoxHideGPGheaders;
    private GupGui.HeadingBarOld guiHeadingEnhancedSecurity;
    private System.Windows.Forms.CheckBox checkBoxEnsureExchSignature;
    private GupGui.HeadingBarOld guiHeadingLogging;
    private System.Windows.Forms.Label labelLoglevel;
    private System.Windows.Forms.TextBox textBoxBasicKeyServer;
    private GupGui.HeadingBarOld guiHeadingBarJustACertMode;
    private System.Windows.Forms.ComboBox comboBoxLoglevel;
    private System.Windows.Forms.DataGridView GpgDatagrid;
    private System.Windows.Forms.DataGridViewTextBoxColumn GpgColumn;
    private System.Windows.Forms.DataGridViewComboBoxColumn GpgDatagridCombo;
    private System.Windows.Forms.DataGridViewTextBoxColumn GpgDatagridInput;
    private System.Windows.Forms.DataGridViewCheckBoxColumn GpgCheckboxColumn;
}
