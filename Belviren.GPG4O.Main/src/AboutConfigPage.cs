/*
 * Settings page that shows the licence status, a key-store backup checkbox and buttons for updates
 * and release notes. The constructor builds the controls, then initGUI fills them from config and
 * from the licence. The page is marked valid at once because it holds nothing that needs checking.
 * initGUI picks one of several licence texts, depending on whether the end date has passed. It
 * shows a clickable warning icon only when the licence has expired. SaveMode writes the checkbox
 * back to config unless the setting is read-only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;

using Belviren.Tools;

using GupGui;
using Belviren.GPG4O.Main;
using Belviren.GPG4O.Main.ConfigDialog;
using Belviren.GPG4O.Main.Update;
using Environment = Belviren.GPG4O.Main.Environment;
using Config = Belviren.GPG4O.Main.Config;

internal sealed class AboutConfigPage : ConfigPage
{
	#region Construction

	internal AboutConfigPage()
		: base()
	{
		// This call is required by the Windows.Forms Designer.
		InitializeComponent();

		// Runs after InitializeComponent because the generated code sets a fixed "About" title,
		// which this overwrites.
		this.Title = AppResources.axw();

		initGUI();

		isValidated = true;
		SetValid(true);
	}

	#endregion

	internal void SaveMode()
	{
		if (!Environment.Config.UpdateCheckMode().IsReadOnly)
			Environment.Config.UpdateCheckMode().Value =
				cbHomedirBackup.Checked ? ProgressDialog.ConfigSetting.Automatic : ProgressDialog.ConfigSetting.Off;
	}

	private void initGUI()
	{
		// The checkbox is ticked only for Automatic, and the update button stays disabled while the
		// setting is Off.
		cbHomedirBackup.Enabled = !Environment.Config.UpdateCheckMode().IsReadOnly;
		cbHomedirBackup.Checked = (ProgressDialog.ConfigSetting)Environment.Config.UpdateCheckMode() == ProgressDialog.ConfigSetting.Automatic;
		button3.Enabled =
			(ProgressDialog.ConfigSetting)Environment.Config.UpdateCheckMode() != ProgressDialog.ConfigSetting.Off;

		LicenseManager license = LicenseManager.bls(null, false, true);
		string textToShow = null;

		// Compares dates only, so a licence that ends today still counts as running and takes the
		// else branch.
		if (license.blh().Date < DateTime.Now.Date)
		{
			// Expired texts are tried in order: ava with the end date when bnc holds, then ate
			// when bnb is false, then the free-usage text with %DAYS% filled in, or aul if bnd
			// returns false.
			if (license.bnc(DateTime.Now))
				textToShow = string.Format(AppResources.ava(), license.blh().ToShortDateString());
			else if (!LicenseManager.bnb())
				textToShow = string.Format(AppResources.ate(), license.blh().ToShortDateString());
			else
			{
				int freeUsageDaysLeft;
				if (LicenseManager.bnd(DateTime.Now, out freeUsageDaysLeft))
					textToShow = AppResources.awa().Replace("%DAYS%", freeUsageDaysLeft.ToString());
				else
					textToShow = AppResources.aul();
			}

			// Puts the icon past label1's right edge, with a gap of a quarter of the image width.
			// For example, a label at X=10 that is 200 wide and a 32-pixel image give X=218.
			pictureBox1.Location = new Point(
				label1.Width + label1.Location.X + pictureBox1.Image.Width / 4,
				pictureBox1.Location.Y);
			pictureBox1.Visible = true;
		}
		else
		{
			// DateTime.MaxValue means no end date, so the text is shown without a date.
			if (license.blh() == DateTime.MaxValue)
				textToShow = AppResources.auo();
			else
				textToShow = AppResources.aup() + " " + license.blh().ToShortDateString();
		}
		label1.Text = textToShow;

		label18.Text = AppResources.atd();

		if (license.bmc() == AppResources.ajs())
			label18.Text = AppResources.atc();
	}

	#region Eventhandler
	private void button3_Click(object sender, EventArgs e)
	{
		Updater.Instance.InitUpdater(true);
		Updater.Instance.StartUpdate();
	}

	private void button1_Click(object sender, EventArgs e)
	{
		Process.Start(UrlConstants.UrlProductReleaseNotes(Config.Config.Instance.Language));
	}

	private void pictureBox1_Click(object sender, EventArgs e)
	{
		Tools.ShowLicenseExpiredIfNeeded(this);
	}

	#region Destruction

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#endregion

	#region Generated Code
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutConfigPage));
		this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
		this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
		this.headingBar1 = new GupGui.HeadingBarOld();
		this.cbHomedirBackup = new System.Windows.Forms.CheckBox();
		this.linkLabel3 = new System.Windows.Forms.LinkLabel();
		this.button3 = new System.Windows.Forms.Button();
		this.label18 = new System.Windows.Forms.Label();
		this.label1 = new System.Windows.Forms.Label();
		this.button1 = new System.Windows.Forms.Button();
		this.pictureBox1 = new System.Windows.Forms.PictureBox();
		this.tableLayoutPanel1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
		this.SuspendLayout();
		// 
		// tableLayoutPanel1
		// 
		resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
		this.tableLayoutPanel1.Controls.Add(this.headingBar1, 0, 0);
		this.tableLayoutPanel1.Controls.Add(this.cbHomedirBackup, 0, 1);
		this.tableLayoutPanel1.Controls.Add(this.linkLabel3, 1, 4);
		this.tableLayoutPanel1.Controls.Add(this.button3, 1, 1);
		this.tableLayoutPanel1.Controls.Add(this.label18, 0, 3);
		this.tableLayoutPanel1.Controls.Add(this.label1, 1, 3);
		this.tableLayoutPanel1.Controls.Add(this.button1, 0, 4);
		this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 2, 3);
		this.tableLayoutPanel1.Name = "tableLayoutPanel1";
		this.tableLayoutPanel1.SetColumnSpan(this.headingBar1, 3);
		// 
		// headingBar1
		// 
		resources.ApplyResources(this.headingBar1, "headingBar1");
		this.headingBar1.IsEnlargeAble = false;
		this.headingBar1.IsEnlarged = false;
		this.headingBar1.LineColor = System.Drawing.Color.DarkGray;
		this.headingBar1.Name = "headingBar1";
		this.headingBar1.TabStop = false;
		// 
		// cbHomedirBackup
		// 
		resources.ApplyResources(this.cbHomedirBackup, "cbHomedirBackup");
		this.cbHomedirBackup.Name = "cbHomedirBackup";
		this.cbHomedirBackup.UseVisualStyleBackColor = true;
		// 
		// linkLabel3
		// 
		resources.ApplyResources(this.linkLabel3, "linkLabel3");
		this.linkLabel3.Name = "linkLabel3";
		this.linkLabel3.TabStop = true;
		this.linkLabel3.LinkClicked += (sender, e) => Process.Start(UrlConstants.UrlProductShop(Environment.Config.Language));
		// 
		// button3
		// 
		resources.ApplyResources(this.button3, "button3");
		this.tableLayoutPanel1.SetColumnSpan(this.button3, 2);
		this.button3.Name = "button3";
		this.button3.UseVisualStyleBackColor = true;
		this.button3.Click += new System.EventHandler(this.button3_Click);
		// 
		// label18
		// 
		resources.ApplyResources(this.label18, "label18");
		this.label18.Name = "label18";
		// 
		// label1
		// 
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// 
		// button1
		// 
		resources.ApplyResources(this.button1, "button1");
		this.button1.Name = "button1";
		this.button1.UseVisualStyleBackColor = true;
		this.button1.Click += new System.EventHandler(this.button1_Click);
		// 
		// pictureBox1
		// 
		resources.ApplyResources(this.pictureBox1, "pictureBox1");
		this.pictureBox1.Image = AppResources.arh();
		this.pictureBox1.Name = "pictureBox1";
		this.pictureBox1.TabStop = false;
		this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
		// 
		// ConfigPageLicense
		// 
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
		resources.ApplyResources(this, "$this");
		this.BackColor = System.Drawing.SystemColors.Control;
		this.Controls.Add(this.tableLayoutPanel1);
		this.Name = "ConfigPageLicense";
		this.Tag = "About";
		this.Title = "About";
		this.tableLayoutPanel1.ResumeLayout(false);
		this.tableLayoutPanel1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	#endregion

	#endregion


	#region Variables

	private IContainer components;
	private OpenFileDialog openFileDialog1;
	private PictureBox pictureBox1;
	private Label label1;
	private Label label18;
	private CheckBox cbHomedirBackup;
	private Button button3;
	private Button button1;
	private LinkLabel linkLabel3;
	private HeadingBarOld headingBar1;
	private TableLayoutPanel tableLayoutPanel1;

	#endregion

}
