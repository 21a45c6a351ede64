using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using GupGui;
using Belviren.Tools;
using Belviren.GPG4O.Main.Config;
using Belviren.GPG4O.Main.ConfigDialog;

internal sealed partial class LanguagePage : ConfigPage
{
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Panel controlPanel;
	private System.Windows.Forms.Label lblLanguage;
	private System.Windows.Forms.ComboBox cbLanguages;
	private System.Windows.Forms.TableLayoutPanel tableLayoutControlPanel;
	private System.Windows.Forms.Label label1;
	private GupGui.ExtendedTableLayoutPanel tableLayoutPanel1;

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LanguagePage));
		this.controlPanel = new System.Windows.Forms.Panel();
		this.tableLayoutPanel1 = new GupGui.ExtendedTableLayoutPanel();
		this.cbLanguages = new System.Windows.Forms.ComboBox();
		this.lblLanguage = new System.Windows.Forms.Label();
		this.label1 = new System.Windows.Forms.Label();
		this.tableLayoutControlPanel = new System.Windows.Forms.TableLayoutPanel();
		this.controlPanel.SuspendLayout();
		this.tableLayoutPanel1.SuspendLayout();
		this.tableLayoutControlPanel.SuspendLayout();
		this.SuspendLayout();
		// controlPanel
		resources.ApplyResources(this.controlPanel, "controlPanel");
		this.controlPanel.BackColor = System.Drawing.SystemColors.Control;
		this.controlPanel.Controls.Add(this.tableLayoutPanel1);
		this.controlPanel.Name = "controlPanel";
		// tableLayoutPanel1
		resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
		this.tableLayoutPanel1.Controls.Add(this.cbLanguages, 1, 5);
		this.tableLayoutPanel1.Controls.Add(this.lblLanguage, 0, 0);
		this.tableLayoutPanel1.Controls.Add(this.label1, 0, 5);
		this.tableLayoutPanel1.Name = "tableLayoutPanel1";
		// cbLanguages
		resources.ApplyResources(this.cbLanguages, "cbLanguages");
		this.cbLanguages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cbLanguages.FormattingEnabled = true;
		this.cbLanguages.Name = "cbLanguages";
		this.cbLanguages.SelectedIndexChanged += new System.EventHandler(this.OnCbLanguagesSelectedIndexChanged);
		// lblLanguage
		resources.ApplyResources(this.lblLanguage, "lblLanguage");
		this.tableLayoutPanel1.SetColumnSpan(this.lblLanguage, 2);
		this.lblLanguage.Name = "lblLanguage";
		// label1
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// tableLayoutControlPanel
		this.tableLayoutControlPanel.BackColor = System.Drawing.SystemColors.Control;
		this.tableLayoutControlPanel.Controls.Add(this.controlPanel, 0, 1);
		resources.ApplyResources(this.tableLayoutControlPanel, "tableLayoutControlPanel");
		this.tableLayoutControlPanel.Name = "tableLayoutControlPanel";
		// LanguagePage
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
		this.BackColor = System.Drawing.SystemColors.Control;
		this.Controls.Add(this.tableLayoutControlPanel);
		this.Description = "Override some general application settings ";
		this.IsOptional = true;
		resources.ApplyResources(this, "$this");
		this.Name = "GeneralPage";
		this.Title = "General";
		this.controlPanel.ResumeLayout(false);
		this.controlPanel.PerformLayout();
		this.tableLayoutPanel1.ResumeLayout(false);
		this.tableLayoutPanel1.PerformLayout();
		this.tableLayoutControlPanel.ResumeLayout(false);
		this.ResumeLayout(false);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
}
