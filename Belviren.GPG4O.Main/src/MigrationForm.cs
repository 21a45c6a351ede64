/*
 * Runs a migration import from a given file and shows one icon per step, each starting with the
 * untouched image. The constructor subscribes a handler to each of the assistant's seven step
 * events. Every handler turns HasSucceeded into a StepState and passes it to AdaptView with that
 * step's icon. The import starts only once the form is first shown, and it runs on the UI thread.
 * Closing is unlocked when the import returns, and the caller then reads the outcome through
 * GetImportSucceeded.
 */
using System;
using System.Windows.Forms;
using Belviren.GPG4O.Main.Logic;
using Environment = Belviren.GPG4O.Main.Environment;

internal sealed partial class MigrationForm : Form
{
    private MigrationAssistant _migrationAssistant;
    private String _fileToImportFrom;
    /// <summary>
    /// Stays false until OnForm_Shown stores the result of ImportConfiguration, and
    /// SetImportSucceeded can overwrite it.
    /// </summary>
    private Boolean _success = false;

    private System.ComponentModel.IContainer components;
    private TableLayoutPanel tableLayoutPanelSteps;
    private PictureBox pic_Preparation;
    private Label lbl_Preparation;
    private PictureBox pic_ArchiveUnpack;
    private PictureBox pic_ExecutableCheck;
    private Label lbl_ExecutableCheck;
    private Label lbl_ArchiveUnpack;
    private PictureBox pic_SettingsMigration;
    private Label lbl_SettingsMigration;
    private PictureBox pic_Verification;
    private Label lbl_Verification;
    private PictureBox pic_KeyringImport;
    private Label lbl_KeyringImport;
    private PictureBox pic_KeysRegistration;
    private Label lbl_KeysRegistration;
    private Button button1;
    private TableLayoutPanel tableLayoutPanelMain;

    internal MigrationForm(String fileToImportFrom)
    {
        InitializeComponent();
        this._migrationAssistant = new MigrationAssistant();
        this._fileToImportFrom = fileToImportFrom;

        // Handlers must be registered here, before the Shown event starts the import; otherwise
        // the step events raised during the import would update no icon.
        this._migrationAssistant.AddPreparationHandler(
                   new System.EventHandler(
                       this.MAPrepared));
        this._migrationAssistant.AddExecutableCheckedHandler(
                   new System.EventHandler(
                       this.MAExecutableChecked));
        this._migrationAssistant.AddArchiveUnpackedHandler(
                   new System.EventHandler(
                       this.MAArchiveUnpacked));
        this._migrationAssistant.AddSettingsMigratedHandler(
                   new System.EventHandler(
                       this.MASettingsMigrated));
        this._migrationAssistant.AddVerificationHandler(
                   new System.EventHandler(
                       this.MAVerified));
        this._migrationAssistant.AddKeyringImportedHandler(
                   new System.EventHandler(
                       this.MAKeyringImported));
        this._migrationAssistant.AddKeysRegisteredHandler(
                   new System.EventHandler((m, e) =>
                   {
                       // Convert.ToInt32 maps false to 0 and true to 1, so the icon depends on
                       // which StepState members carry those values. A value that matches no
                       // branch in AdaptView leaves the icon unchanged.
                       this.AdaptView(this.pic_KeysRegistration, (StepState)(Convert.ToInt32(this._migrationAssistant.HasSucceeded())));
                   }));
    }

    internal Boolean GetImportSucceeded()
    {
        return this._success;
    }

    internal void SetImportSucceeded(Boolean success)
    {
        this._success = success;
    }
    // Adapt GUI                           
    private void MAPrepared(object sender, EventArgs e)
    {
        this.AdaptView(this.pic_Preparation, (StepState)(Convert.ToInt32(this._migrationAssistant.HasSucceeded())));
    }

    private void MAExecutableChecked(object sender, EventArgs e)
    {
        this.AdaptView(this.pic_ExecutableCheck, (StepState)(Convert.ToInt32(this._migrationAssistant.HasSucceeded())));
    }

    private void MAArchiveUnpacked(object sender, EventArgs e)
    {
        this.AdaptView(this.pic_ArchiveUnpack, (StepState)(Convert.ToInt32(this._migrationAssistant.HasSucceeded())));
    }

    private void MASettingsMigrated(object sender, EventArgs e)
    {
        this.AdaptView(this.pic_SettingsMigration, (StepState)(Convert.ToInt32(this._migrationAssistant.HasSucceeded())));
    }

    private void MAVerified(object sender, EventArgs e)
    {
        this.AdaptView(this.pic_Verification, (StepState)(Convert.ToInt32(this._migrationAssistant.HasSucceeded())));
    }

    private void MAKeyringImported(object sender, EventArgs e)
    {
        this.AdaptView(this.pic_KeyringImport, (StepState)(Convert.ToInt32(this._migrationAssistant.HasSucceeded())));
    }

    /// <summary>
    /// Setting Image only invalidates the box. Update paints it at once, which matters because the
    /// import blocks the UI thread and no paint message would be handled before it finishes.
    /// </summary>
    private void AdaptView(PictureBox box, StepState progress)
    {
        if (progress == StepState.Succeeded)
        {
            box.Image = AppResources.SUCCEEDED;
        }
        else if (progress == StepState.NotStarted)
        {
            box.Image = AppResources.UNTOUCHED;
        }
        else if (progress == StepState.Failed)
        {
            box.Image = AppResources.FAILED;
        }

        box.Update();
    }

    /// <summary>
    /// Forces pending paints of the form's direct children so the window is drawn before the
    /// blocking import takes the thread.
    /// </summary>
    private void RefreshControls()
    {
        foreach (Control c in this.Controls)
        {
            c.Update();
        }
    }

    // Import data after form was visible and ready
    private void OnForm_Shown(object sender, EventArgs e)
    {
        RefreshControls();

        // Runs synchronously, and step events fire during this call.
        this._success = this._migrationAssistant.ImportConfiguration(Environment.GetProductRootPath(), this._fileToImportFrom);

        // Enabling the button is also what makes OnClosing let the form close.
        this.button1.Enabled = true;
    }

    private void OnButtonClose_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void OnClosing(object sender, FormClosingEventArgs e)
    {
        // Any close request, whether from the title bar or the keyboard, is cancelled while the
        // button is disabled.
        if (!button1.Enabled)
        {
            e.Cancel = true;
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
    /// Builds the step grid with icons in column 0 and labels in column 1, rows 0 to 6 in step
    /// order. button1 is both AcceptButton and CancelButton and has DialogResult Cancel, so Enter,
    /// Esc and a click all close with Cancel whatever the import result.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MigrationForm));
        this.tableLayoutPanelSteps = new TableLayoutPanel();
        this.pic_SettingsMigration = new PictureBox();
        this.pic_ArchiveUnpack = new PictureBox();
        this.pic_ExecutableCheck = new PictureBox();
        this.pic_Preparation = new PictureBox();
        this.lbl_Preparation = new Label();
        this.lbl_ExecutableCheck = new Label();
        this.lbl_ArchiveUnpack = new Label();
        this.lbl_SettingsMigration = new Label();
        this.lbl_KeyringImport = new Label();
        this.lbl_KeysRegistration = new Label();
        this.lbl_Verification = new Label();
        this.pic_KeyringImport = new PictureBox();
        this.pic_KeysRegistration = new PictureBox();
        this.pic_Verification = new PictureBox();
        this.button1 = new Button();
        this.tableLayoutPanelMain = new TableLayoutPanel();
        this.tableLayoutPanelSteps.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pic_SettingsMigration)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_ArchiveUnpack)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_ExecutableCheck)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_Preparation)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_KeyringImport)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_KeysRegistration)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_Verification)).BeginInit();
        this.tableLayoutPanelMain.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanelSteps
        // 
        resources.ApplyResources(this.tableLayoutPanelSteps, StringTable.Get(951942173));
        this.tableLayoutPanelSteps.Controls.Add(this.pic_SettingsMigration, 0, 3);
        this.tableLayoutPanelSteps.Controls.Add(this.pic_ArchiveUnpack, 0, 2);
        this.tableLayoutPanelSteps.Controls.Add(this.pic_ExecutableCheck, 0, 1);
        this.tableLayoutPanelSteps.Controls.Add(this.pic_Preparation, 0, 0);
        this.tableLayoutPanelSteps.Controls.Add(this.lbl_Preparation, 1, 0);
        this.tableLayoutPanelSteps.Controls.Add(this.lbl_ExecutableCheck, 1, 1);
        this.tableLayoutPanelSteps.Controls.Add(this.lbl_ArchiveUnpack, 1, 2);
        this.tableLayoutPanelSteps.Controls.Add(this.lbl_SettingsMigration, 1, 3);
        this.tableLayoutPanelSteps.Controls.Add(this.lbl_KeysRegistration, 1, 4);
        this.tableLayoutPanelSteps.Controls.Add(this.lbl_KeyringImport, 1, 5);
        this.tableLayoutPanelSteps.Controls.Add(this.lbl_Verification, 1, 6);
        this.tableLayoutPanelSteps.Controls.Add(this.pic_KeysRegistration, 0, 4);
        this.tableLayoutPanelSteps.Controls.Add(this.pic_KeyringImport, 0, 5);
        this.tableLayoutPanelSteps.Controls.Add(this.pic_Verification, 0, 6);
        this.tableLayoutPanelSteps.Name = StringTable.Get(951942173);
        // 
        // pic_SettingsMigration
        // 
        resources.ApplyResources(this.pic_SettingsMigration, StringTable.Get(951942197));
        this.pic_SettingsMigration.Image = AppResources.UNTOUCHED;
        this.pic_SettingsMigration.Name = StringTable.Get(951942197);
        this.pic_SettingsMigration.TabStop = false;
        // 
        // pic_ArchiveUnpack
        // 
        resources.ApplyResources(this.pic_ArchiveUnpack, StringTable.Get(951942592));
        this.pic_ArchiveUnpack.Image = AppResources.UNTOUCHED;
        this.pic_ArchiveUnpack.Name = StringTable.Get(951942592);
        this.pic_ArchiveUnpack.TabStop = false;
        // 
        // pic_ExecutableCheck
        // 
        resources.ApplyResources(this.pic_ExecutableCheck, StringTable.Get(951942620));
        this.pic_ExecutableCheck.Image = AppResources.UNTOUCHED;
        this.pic_ExecutableCheck.Name = StringTable.Get(951942620);
        this.pic_ExecutableCheck.TabStop = false;
        // 
        // pic_Preparation
        // 
        resources.ApplyResources(this.pic_Preparation, StringTable.Get(951942634));
        this.pic_Preparation.Image = AppResources.UNTOUCHED;
        this.pic_Preparation.Name = StringTable.Get(951942634);
        this.pic_Preparation.TabStop = false;
        // 
        // lbl_Preparation
        // 
        resources.ApplyResources(this.lbl_Preparation, StringTable.Get(951942534));
        this.lbl_Preparation.Name = StringTable.Get(951942534);
        // 
        // lbl_ExecutableCheck
        // 
        resources.ApplyResources(this.lbl_ExecutableCheck, StringTable.Get(951942536));
        this.lbl_ExecutableCheck.Name = StringTable.Get(951942536);
        // 
        // lbl_ArchiveUnpack
        // 
        resources.ApplyResources(this.lbl_ArchiveUnpack, StringTable.Get(951942553));
        this.lbl_ArchiveUnpack.Name = StringTable.Get(951942553);
        // 
        // lbl_SettingsMigration
        // 
        resources.ApplyResources(this.lbl_SettingsMigration, StringTable.Get(951942568));
        this.lbl_SettingsMigration.Name = StringTable.Get(951942568);
        // 
        // lbl_KeyringImport
        // 
        resources.ApplyResources(this.lbl_KeyringImport, StringTable.Get(951942470));
        this.lbl_KeyringImport.Name = StringTable.Get(951942470);
        // 
        // lbl_KeysRegistration
        // 
        resources.ApplyResources(this.lbl_KeysRegistration, StringTable.Get(951942485));
        this.lbl_KeysRegistration.Name = StringTable.Get(951942485);
        // 
        // lbl_Verification
        // 
        resources.ApplyResources(this.lbl_Verification, StringTable.Get(951942501));
        this.lbl_Verification.Name = StringTable.Get(951942501);
        // 
        // pic_KeyringImport
        // 
        resources.ApplyResources(this.pic_KeyringImport, StringTable.Get(951942516));
        this.pic_KeyringImport.Image = AppResources.UNTOUCHED;
        this.pic_KeyringImport.Name = StringTable.Get(951942516);
        this.pic_KeyringImport.TabStop = false;
        // 
        // pic_KeysRegistration
        // 
        resources.ApplyResources(this.pic_KeysRegistration, StringTable.Get(951942400));
        this.pic_KeysRegistration.Image = AppResources.UNTOUCHED;
        this.pic_KeysRegistration.Name = StringTable.Get(951942400);
        this.pic_KeysRegistration.TabStop = false;
        // 
        // pic_Verification
        // 
        resources.ApplyResources(this.pic_Verification, StringTable.Get(951942429));
        this.pic_Verification.Image = AppResources.UNTOUCHED;
        this.pic_Verification.Name = StringTable.Get(951942429);
        this.pic_Verification.TabStop = false;
        // 
        // button1
        // 
        resources.ApplyResources(this.button1, StringTable.Get(951942441));
        this.button1.DialogResult = DialogResult.Cancel;
        this.button1.Name = StringTable.Get(951942441);
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.OnButtonClose_Click);
        // 
        // tableLayoutPanelMain
        // 
        resources.ApplyResources(this.tableLayoutPanelMain, StringTable.Get(951942461));
        this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelSteps, 0, 0);
        this.tableLayoutPanelMain.Controls.Add(this.button1, 0, 1);
        this.tableLayoutPanelMain.Name = StringTable.Get(951942461);
        // 
        // MigrationForm
        // 
        this.AcceptButton = this.button1;
        resources.ApplyResources(this, StringTable.Get(951942252));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.button1;
        this.Controls.Add(this.tableLayoutPanelMain);
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.Get(951942869);
        this.FormClosing += new FormClosingEventHandler(this.OnClosing);
        this.Shown += new System.EventHandler(this.OnForm_Shown);
        this.tableLayoutPanelSteps.ResumeLayout(false);
        this.tableLayoutPanelSteps.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pic_SettingsMigration)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_ArchiveUnpack)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_ExecutableCheck)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_Preparation)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_KeyringImport)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_KeysRegistration)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pic_Verification)).EndInit();
        this.tableLayoutPanelMain.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
