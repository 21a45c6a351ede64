namespace Belviren.GPG4O.Main.ConfigDialog
{
    partial class GupConfig
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources;
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            resources = new System.ComponentModel.ComponentResourceManager(typeof(GupConfig));
            this.grdvPages = new System.Windows.Forms.DataGridView();
            this.tableLayoutMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tablePagesContainer = new System.Windows.Forms.Panel();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.imgColClassification = new System.Windows.Forms.DataGridViewImageColumn();
            this.colTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            System.Windows.Forms.BindingSource bindingSourcePages = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.grdvPages)).BeginInit();
            this.tableLayoutMain.SuspendLayout();
            this.tableLayoutButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(bindingSourcePages)).BeginInit();
            this.SuspendLayout();
            // 
            // grdvPages
            // 
            this.grdvPages.AllowUserToAddRows = false;
            this.grdvPages.AllowUserToDeleteRows = false;
            this.grdvPages.AllowUserToResizeRows = false;
            this.grdvPages.AutoGenerateColumns = false;
            this.grdvPages.BackgroundColor = System.Drawing.Color.White;
            this.grdvPages.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font(StringTable.jp(951932407), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdvPages.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grdvPages.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdvPages.ColumnHeadersVisible = false;
            this.grdvPages.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.imgColClassification,
            this.colTitle});
            this.grdvPages.DataSource = bindingSourcePages;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font(StringTable.jp(951932407), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grdvPages.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.grdvPages, StringTable.jp(951932300));
            this.grdvPages.MultiSelect = false;
            this.grdvPages.Name = StringTable.jp(951932300);
            this.grdvPages.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font(StringTable.jp(951932407), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdvPages.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.grdvPages.RowHeadersVisible = false;
            this.grdvPages.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grdvPages.StandardTab = true;
            this.grdvPages.SelectionChanged += new System.EventHandler(this.grdvPages_SelectionChanged);
            // 
            // tableLayoutMain
            // 
            resources.ApplyResources(this.tableLayoutMain, StringTable.jp(951930431));
            this.tableLayoutMain.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutMain.Controls.Add(this.tableLayoutButtons, 1, 1);
            this.tableLayoutMain.Controls.Add(this.grdvPages, 0, 0);
            this.tableLayoutMain.Controls.Add(this.tablePagesContainer, 1, 0);
            this.tableLayoutMain.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tableLayoutMain.Name = StringTable.jp(951930431);
            // 
            // tableLayoutButtons
            // 
            resources.ApplyResources(this.tableLayoutButtons, StringTable.jp(951942173));
            this.tableLayoutButtons.Controls.Add(this.btnCancel, 2, 0);
            this.tableLayoutButtons.Controls.Add(this.btnOK, 1, 0);
            this.tableLayoutButtons.Name = StringTable.jp(951942173);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, StringTable.jp(951942359));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.btnCancel.Name = StringTable.jp(951942359);
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, StringTable.jp(951932314));
            this.btnOK.Name = StringTable.jp(951932314);
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tablePagesContainer
            // 
            resources.ApplyResources(this.tablePagesContainer, StringTable.jp(951932332));
            this.tablePagesContainer.BackColor = System.Drawing.SystemColors.Control;
            this.tablePagesContainer.Name = StringTable.jp(951932332);
            // 
            // panelBottom
            // 
            resources.ApplyResources(this.panelBottom, StringTable.jp(951932346));
            this.panelBottom.Name = StringTable.jp(951932346);
            // 
            // bindingSourcePages
            // 
            bindingSourcePages.AllowNew = false;
            bindingSourcePages.DataSource = typeof(ListAdapter_ConfigDialogPage);
            // 
            // imgColClassification
            // 
            this.imgColClassification.DataPropertyName = StringTable.jp(951932233);
            resources.ApplyResources(this.imgColClassification, StringTable.jp(951932233));
            this.imgColClassification.Name = StringTable.jp(951932233);
            this.imgColClassification.ReadOnly = true;
            this.imgColClassification.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // colTitle
            // 
            this.colTitle.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colTitle.DataPropertyName = StringTable.jp(951932250);
            resources.ApplyResources(this.colTitle, StringTable.jp(951932250));
            this.colTitle.Name = StringTable.jp(951932250);
            this.colTitle.ReadOnly = true;
            this.colTitle.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // GupConfig
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, StringTable.jp(951942252));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.tableLayoutMain);
            this.Controls.Add(this.panelBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringTable.jp(951932270);
            this.Shown += new System.EventHandler(this.GupConfig_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.grdvPages)).EndInit();
            this.tableLayoutMain.ResumeLayout(false);
            this.tableLayoutButtons.ResumeLayout(false);
            this.tableLayoutButtons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(bindingSourcePages)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutMain;
        private System.Windows.Forms.Panel tablePagesContainer;
        private System.Windows.Forms.DataGridView grdvPages;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.TableLayoutPanel tableLayoutButtons;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.DataGridViewImageColumn imgColClassification;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTitle;
    }
}
