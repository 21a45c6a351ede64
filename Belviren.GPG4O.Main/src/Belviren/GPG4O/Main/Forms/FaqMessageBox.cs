/*
 * Shows a fixed-size dialog whose warning text and link target depend on the FAQ type passed to
 * the constructor; clicking the link opens its stored URL, and the button closes the dialog.
 */
using Belviren.GPG;
using Belviren.OLKernel;
using Belviren.Tools;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Belviren.GPG4O.Main.Forms
{
  public class FaqMessageBox : Form
  {
    public enum E_FaqType
    {
      ActiveSync
    }

    private System.ComponentModel.IContainer components;
    private Button button1;
    private TableLayoutPanel tableLayoutPanel1;
    private Label label1;
    private LinkLabel linkLabel1;

    public FaqMessageBox(E_FaqType faqType)
    {
      InitializeComponent();

      // Clearing first leaves only the link added below, which spans the whole label text.
      linkLabel1.Links.Clear();

      switch (faqType)
      {
        case E_FaqType.ActiveSync:
          label1.Text = AppResources.WarningMessageFAQActiveSync;
          // The FAQ URL for the configured language becomes the link's data, which the click
          // handler passes to Process.Start.
          linkLabel1.Links.Add(0, linkLabel1.Text.Length,
            Belviren.Tools.UrlConstants.UrlProductFaq((ConfigProperty<string, string>) Environment.Config.Language));
          break;

      }
    }

    private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // Display the appropriate link based on the value of the LinkData property of the Link object.
      Process.Start(e.Link.LinkData.ToString());     
    }

    /// <summary>
    /// Enter and Esc also trigger this, since the button is both AcceptButton and CancelButton.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
      Close();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FaqMessageBox));
      button1 = new Button();
      tableLayoutPanel1 = new TableLayoutPanel();
      label1 = new Label();
      linkLabel1 = new LinkLabel();
      tableLayoutPanel1.SuspendLayout();
      SuspendLayout();
      // 
      // button1
      // 
      resources.ApplyResources(button1, StringTable.jp(951942339));
      button1.DialogResult = DialogResult.Cancel;
      button1.Name = StringTable.jp(951942339);
      button1.UseVisualStyleBackColor = true;
      button1.Click += new EventHandler(button1_Click);
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(tableLayoutPanel1, StringTable.jp(951942173));
      tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
      tableLayoutPanel1.Controls.Add(button1, 0, 2);
      tableLayoutPanel1.Controls.Add(label1, 0, 0);
      tableLayoutPanel1.Controls.Add(linkLabel1, 0, 1);
      tableLayoutPanel1.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
      tableLayoutPanel1.Name = StringTable.jp(951942173);
      // 
      // label1
      // 
      resources.ApplyResources(label1, StringTable.jp(951934200));
      label1.Name = StringTable.jp(951934200);
      // 
      // linkLabel1
      // 
      resources.ApplyResources(linkLabel1, StringTable.jp(951934090));
      linkLabel1.Name = StringTable.jp(951934090);
      linkLabel1.TabStop = true;
      linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabel1_LinkClicked);
      // 
      // FaqMessageBox
      // 
      AcceptButton = button1;
      resources.ApplyResources(this, StringTable.jp(951942252));
      AutoScaleMode = AutoScaleMode.Font;
      BackColor = System.Drawing.SystemColors.Window;
      CancelButton = button1;
      Controls.Add(tableLayoutPanel1);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = StringTable.jp(951934108);
      ShowIcon = false;
      tableLayoutPanel1.ResumeLayout(false);
      tableLayoutPanel1.PerformLayout();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
