using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.Tools.Extensions;

namespace Belviren.KeyManagement
{
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(IDesigner))]
    public partial class KeyDetailsPage_ExpireDate : KeyDetailsPage
    {
        // overrides Dispose(Boolean) and must call MyBase.Dispose(Boolean) to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        // Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(KeyDetailsPage_ExpireDate));
            valueColumn = new DataGridViewTextBoxColumn();
            titleColumn = new DataGridViewTextBoxColumn();
            bitStrengthColumn = new DataGridViewTextBoxColumn();
            keyIDColumn = new DataGridViewTextBoxColumn();
            TableLayoutPanel2 = new TableLayoutPanel();
            Label4 = new Label();
            Label3 = new Label();
            pnlExpiration = new Panel();
            lblKeyExpirationDate = new Label();
            rdbKeyNotExpires = new RadioButton();
            dtpKeyExpirationDatePicker = new DateTimePicker();
            rdbKeyOneYearValidity = new RadioButton();
            rdbSetExpirationDate = new RadioButton();
            tooltip = new ToolTip(components);
            TableLayoutPanel2.SuspendLayout();
            pnlExpiration.SuspendLayout();
            SuspendLayout();
            // 
            // valueColumn
            // 
            valueColumn.DataPropertyName = "FingerPrint";
            resources.ApplyResources(valueColumn, "valueColumn");
            valueColumn.Name = "valueColumn";
            valueColumn.ReadOnly = true;
            // 
            // titleColumn
            // 
            titleColumn.DataPropertyName = "Title";
            resources.ApplyResources(titleColumn, "titleColumn");
            titleColumn.Name = "titleColumn";
            titleColumn.ReadOnly = true;
            // 
            // bitStrengthColumn
            // 
            bitStrengthColumn.DataPropertyName = "Algo";
            resources.ApplyResources(bitStrengthColumn, "bitStrengthColumn");
            bitStrengthColumn.Name = "bitStrengthColumn";
            bitStrengthColumn.ReadOnly = true;
            // 
            // keyIDColumn
            // 
            keyIDColumn.DataPropertyName = "ID";
            resources.ApplyResources(keyIDColumn, "keyIDColumn");
            keyIDColumn.Name = "keyIDColumn";
            keyIDColumn.ReadOnly = true;
            // 
            // TableLayoutPanel2
            // 
            resources.ApplyResources(TableLayoutPanel2, "TableLayoutPanel2");
            TableLayoutPanel2.Controls.Add(Label4, 0, 0);
            TableLayoutPanel2.Controls.Add(Label3, 0, 2);
            TableLayoutPanel2.Controls.Add(pnlExpiration, 0, 5);
            TableLayoutPanel2.Name = "TableLayoutPanel2";
            tooltip.SetToolTip(TableLayoutPanel2, resources.GetString("TableLayoutPanel2.ToolTip"));
            // 
            // Label4
            // 
            resources.ApplyResources(Label4, "Label4");
            TableLayoutPanel2.SetColumnSpan(Label4, 2);
            Label4.Name = "Label4";
            tooltip.SetToolTip(Label4, resources.GetString("Label4.ToolTip"));
            // 
            // Label3
            // 
            resources.ApplyResources(Label3, "Label3");
            TableLayoutPanel2.SetColumnSpan(Label3, 2);
            Label3.Name = "Label3";
            tooltip.SetToolTip(Label3, resources.GetString("Label3.ToolTip"));
            // 
            // pnlExpiration
            // 
            resources.ApplyResources(pnlExpiration, "pnlExpiration");
            TableLayoutPanel2.SetColumnSpan(pnlExpiration, 2);
            pnlExpiration.Controls.Add(lblKeyExpirationDate);
            pnlExpiration.Controls.Add(rdbKeyNotExpires);
            pnlExpiration.Controls.Add(dtpKeyExpirationDatePicker);
            pnlExpiration.Controls.Add(rdbKeyOneYearValidity);
            pnlExpiration.Controls.Add(rdbSetExpirationDate);
            pnlExpiration.Name = "pnlExpiration";
            tooltip.SetToolTip(pnlExpiration, resources.GetString("pnlExpiration.ToolTip"));
            // 
            // lblKeyExpirationDate
            // 
            resources.ApplyResources(lblKeyExpirationDate, "lblKeyExpirationDate");
            lblKeyExpirationDate.Name = "lblKeyExpirationDate";
            tooltip.SetToolTip(lblKeyExpirationDate, resources.GetString("lblKeyExpirationDate.ToolTip"));
            // 
            // rdbKeyNotExpires
            // 
            resources.ApplyResources(rdbKeyNotExpires, "rdbKeyNotExpires");
            rdbKeyNotExpires.Checked = true;
            rdbKeyNotExpires.Name = "rdbKeyNotExpires";
            rdbKeyNotExpires.TabStop = true;
            tooltip.SetToolTip(rdbKeyNotExpires, resources.GetString("rdbKeyNotExpires.ToolTip"));
            rdbKeyNotExpires.UseVisualStyleBackColor = true;
            rdbKeyNotExpires.CheckedChanged += Changed;
            // 
            // dtpKeyExpirationDatePicker
            // 
            resources.ApplyResources(dtpKeyExpirationDatePicker, "dtpKeyExpirationDatePicker");
            dtpKeyExpirationDatePicker.MaxDate = new DateTime(2105, 12, 31, 0, 0, 0, 0);
            dtpKeyExpirationDatePicker.MinDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            dtpKeyExpirationDatePicker.Name = "dtpKeyExpirationDatePicker";
            tooltip.SetToolTip(dtpKeyExpirationDatePicker, resources.GetString("dtpKeyExpirationDatePicker.ToolTip"));
            // 
            // rdbKeyOneYearValidity
            // 
            resources.ApplyResources(rdbKeyOneYearValidity, "rdbKeyOneYearValidity");
            rdbKeyOneYearValidity.Name = "rdbKeyOneYearValidity";
            rdbKeyOneYearValidity.TabStop = true;
            tooltip.SetToolTip(rdbKeyOneYearValidity, resources.GetString("rdbKeyOneYearValidity.ToolTip"));
            rdbKeyOneYearValidity.UseVisualStyleBackColor = true;
            rdbKeyOneYearValidity.CheckedChanged += Changed;
            // 
            // rdbSetExpirationDate
            // 
            resources.ApplyResources(rdbSetExpirationDate, "rdbSetExpirationDate");
            rdbSetExpirationDate.Name = "rdbSetExpirationDate";
            rdbSetExpirationDate.TabStop = true;
            tooltip.SetToolTip(rdbSetExpirationDate, resources.GetString("rdbSetExpirationDate.ToolTip"));
            rdbSetExpirationDate.UseVisualStyleBackColor = true;
            rdbSetExpirationDate.CheckedChanged += Changed;
            // 
            // KeyDetailsPage_ExpireDate
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(TableLayoutPanel2);
            Name = "KeyDetailsPage_ExpireDate";
            Title = "Change Expiration Date or Time";
            tooltip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            TableLayoutPanel2.ResumeLayout(false);
            TableLayoutPanel2.PerformLayout();
            pnlExpiration.ResumeLayout(false);
            pnlExpiration.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private DataGridViewTextBoxColumn valueColumn;
        private DataGridViewTextBoxColumn titleColumn;
        private DataGridViewTextBoxColumn bitStrengthColumn;
        private DataGridViewTextBoxColumn keyIDColumn;
        private TableLayoutPanel TableLayoutPanel2;
        private Label Label4;
        private Label Label3;
        private ToolTip tooltip;
        private Panel pnlExpiration;
        private RadioButton rdbKeyNotExpires;
        private DateTimePicker dtpKeyExpirationDatePicker;
        private RadioButton rdbKeyOneYearValidity;
        private RadioButton rdbSetExpirationDate;
        private Label lblKeyExpirationDate;
    }
}
