/*
 * Shows four queue values in labels and a checkbox that starts checked. The constructor sets the
 * page title and description from resources, with the fixed name replaced.
 */
using System.Windows.Forms;
using Belviren.GPG4O.Main.ConfigDialog;

internal sealed class InfoConfigPage : ConfigPage
{
    private System.ComponentModel.IContainer components;

    private TableLayoutPanel m_layout;

    private Label m_gpgQue;

    private CheckBox m_showQue;

    private Label m_taskCountVal;

    private Label m_taskCountLbl;

    private Label m_queRunDirVal;

    private Label m_queRunDir;

    private Label m_taskErrorCountVal;

    private Label m_taskErrorCountLbl;

    private Label m_queRunning;

    private Label m_queIsRunning;

    internal InfoConfigPage()
    {
        InitializeComponent();
        base.Description = AppResources.axs().Replace("GPG4Outlook", AppResources.are());
        base.Title = AppResources.axu().Replace("GPG4Outlook", AppResources.are());
    }

    /// <summary>
    /// The numbered accessors read and write labels: First is m_taskCountVal, Second
    /// m_queRunDirVal, Third m_taskErrorCountVal and Fourth m_queIsRunning.
    /// </summary>
    internal string GetThirdValue()
    {
        return this.m_taskErrorCountVal.Text;
    }

    internal void SetThirdValue(string a)
    {
        this.m_taskErrorCountVal.Text = a;
    }

    internal string GetSecondValue()
    {
        return this.m_queRunDirVal.Text;
    }

    internal void SetSecondValue(string a)
    {
        this.m_queRunDirVal.Text = a;
    }

    internal string GetFirstValue()
    {
        return this.m_taskCountVal.Text;
    }

    internal void SetFirstValue(string a)
    {
        this.m_taskCountVal.Text = a;
    }

    internal string GetFourthValue()
    {
        return this.m_queIsRunning.Text;
    }

    internal void SetFourthValue(string a)
    {
        this.m_queIsRunning.Text = a;
    }

    /// <summary>
    /// True until the user unchecks the box, because InitializeComponent checks it.
    /// </summary>
    internal bool IsEnableChecked()
    {
        return this.m_showQue.Checked;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Layout rows 4 and 5 stay empty, and the page is marked optional and named "GpgQueue".
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager a = new System.ComponentModel.ComponentResourceManager(typeof(InfoConfigPage));
        this.m_layout = new TableLayoutPanel();
        this.m_taskCountLbl = new Label();
        this.m_taskErrorCountLbl = new Label();
        this.m_showQue = new CheckBox();
        this.m_taskCountVal = new Label();
        this.m_gpgQue = new Label();
        this.m_queRunDirVal = new Label();
        this.m_taskErrorCountVal = new Label();
        this.m_queRunDir = new Label();
        this.m_queRunning = new Label();
        this.m_queIsRunning = new Label();
        this.m_layout.SuspendLayout();
        base.SuspendLayout();
        a.ApplyResources(this.m_layout, "m_layout");
        this.m_layout.Controls.Add(this.m_taskCountLbl, 0, 3);
        this.m_layout.Controls.Add(this.m_taskErrorCountLbl, 0, 2);
        this.m_layout.Controls.Add(this.m_showQue, 0, 7);
        this.m_layout.Controls.Add(this.m_taskCountVal, 1, 3);
        this.m_layout.Controls.Add(this.m_gpgQue, 0, 0);
        this.m_layout.Controls.Add(this.m_queRunDirVal, 1, 1);
        this.m_layout.Controls.Add(this.m_taskErrorCountVal, 1, 2);
        this.m_layout.Controls.Add(this.m_queRunDir, 0, 1);
        this.m_layout.Controls.Add(this.m_queRunning, 0, 6);
        this.m_layout.Controls.Add(this.m_queIsRunning, 1, 6);
        this.m_layout.Name = "m_layout";
        a.ApplyResources(this.m_taskCountLbl, "m_taskCountLbl");
        this.m_taskCountLbl.Name = "m_taskCountLbl";
        a.ApplyResources(this.m_taskErrorCountLbl, "m_taskErrorCountLbl");
        this.m_taskErrorCountLbl.Name = "m_taskErrorCountLbl";
        a.ApplyResources(this.m_showQue, "m_showQue");
        this.m_showQue.Checked = true;
        this.m_showQue.CheckState = CheckState.Checked;
        this.m_layout.SetColumnSpan(this.m_showQue, 2);
        this.m_showQue.Name = "m_showQue";
        this.m_showQue.UseVisualStyleBackColor = true;
        a.ApplyResources(this.m_taskCountVal, "m_taskCountVal");
        this.m_taskCountVal.Name = "m_taskCountVal";
        a.ApplyResources(this.m_gpgQue, "m_gpgQue");
        this.m_layout.SetColumnSpan(this.m_gpgQue, 2);
        this.m_gpgQue.Name = "m_gpgQue";
        a.ApplyResources(this.m_queRunDirVal, "m_queRunDirVal");
        this.m_queRunDirVal.Name = "m_queRunDirVal";
        a.ApplyResources(this.m_taskErrorCountVal, "m_taskErrorCountVal");
        this.m_taskErrorCountVal.Name = "m_taskErrorCountVal";
        a.ApplyResources(this.m_queRunDir, "m_queRunDir");
        this.m_queRunDir.Name = "m_queRunDir";
        a.ApplyResources(this.m_queRunning, "m_queRunning");
        this.m_queRunning.Name = "m_queRunning";
        a.ApplyResources(this.m_queIsRunning, "m_queIsRunning");
        this.m_queIsRunning.Name = "m_queIsRunning";
        a.ApplyResources(this, "$this");
        base.AutoScaleMode = AutoScaleMode.Inherit;
        base.Controls.Add(this.m_layout);
        base.IsOptional = true;
        base.Name = "GpgQueue";
        this.m_layout.ResumeLayout(false);
        this.m_layout.PerformLayout();
        base.ResumeLayout(false);
    }
}
