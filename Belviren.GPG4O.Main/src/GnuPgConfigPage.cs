/*
 * A settings page for choosing the GnuPG executable and home folder, showing the installed and
 * newest GnuPG versions, downloading and running a GnuPG installer, and setting agent options.
 * Editing the path text goes through ValidateGnuPGPath, which runs CheckGnuPGPath to locate the
 * version via GnuPGVersionHelper and refresh every dependent row through UpdateControls, then
 * ValidateHomeDir. A download is asynchronous: DownloadAndInstallGnuPG starts a GupFileDownloader
 * whose callback OnDownloadCompleted runs the installer and rechecks the path. Stored settings
 * change in ApplySettings, after an installer run, or as temporary values while checking. In
 * wizard mode some rows are hidden and btnWizardAction forwards to the registered action handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GupGui;
using Belviren.GPG;
using Belviren.GPG4O.Main.ConfigDialog;
using Belviren.GPG4O.Main.Logic;
using Belviren.Tools;
using Belviren.Tools.Logging;
using MainEnvironment = Belviren.GPG4O.Main.Environment;
using MainTools = Belviren.GPG4O.Main.MainTools;


/// <summary>
///   The config page that controls the GnuPG settings.
/// </summary>
internal sealed class GnuPgConfigPage : ConfigPage
{
    /// <summary>
    /// Subscribers added through AddStateChangedHandler; invoked by RaiseStateChanged only when
    /// SetDirty flips the flag.
    /// </summary>
    private StateChangedHandler stateChanged;
    /// <summary>
    /// Becomes true while SetControlsEnabled(false) locks the page for a download or install, and
    /// false when it unlocks.
    /// </summary>
    private bool isDirty;
    private ActionHandler actionHandler;
    /// <summary>
    /// Temp-folder path the installer is downloaded to; OnDownloadCompleted reads it again, so it
    /// must not change between starting a download and its completion.
    /// </summary>
    private string downloadTargetFile;
    /// <summary>
    /// Folder the user picked for the install; handed to InstallGnuPG once the download finishes.
    /// </summary>
    private string installDirectory;
    /// <summary>
    /// Recomputed by UpdateControls for latestVersion; UpdateDownloadControls puts it in the
    /// download button's Tag and tooltip.
    /// </summary>
    private string downloadUrl;
    private string changelogUrl;
    /// <summary>
    /// Newest version reported by GnuPGVersionHelper, or the fallback chosen in UpdateControls; it
    /// picks the installer file name and the install mode.
    /// </summary>
    private Version latestVersion;
    /// <summary>
    /// Set only in the constructor from the licence feature check; it widens the Locate search and
    /// changes the Valid status text.
    /// </summary>
    private bool updateAllowed;
    /// <summary>
    /// Version GnuPG reported when the page was built, then after each apply; ApplySettings
    /// compares it with selectedVersion to decide on an agent restart.
    /// </summary>
    private Version configuredVersion;
    private string lastValidPath;
    /// <summary>
    /// Version found at the typed path, or null when the path is not usable; ApplySettings writes
    /// the path only when it is set, and ValidateHomeDir checks the home folder only then.
    /// </summary>
    private Version selectedVersion;
    private readonly bool isWizardMode;
    /// <summary>
    /// Last usable version string set by CheckGnuPGPath; it keeps its previous value when the path
    /// becomes unusable.
    /// </summary>
    private string versionText;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.OpenFileDialog gui_FileOpenDialog;
    private System.Windows.Forms.Button btnChooseGnuPGPath;
    private System.Windows.Forms.TextBox gui_FolderBrowserGnuPGPath;
    private System.Windows.Forms.Label lbl_GnuPGPath;
    private GupGui.HeadingBarOld m_SeparatorBar_GnuPGPath;
    private GupGui.ExtendedTableLayoutPanel m_TableLayout;
    private System.Windows.Forms.Button btnDownloadUpdateGnuPG;
    private System.Windows.Forms.ProgressBar gui_ProgressBarLatestGnuPGVersion;
    private System.Windows.Forms.Label lblActualGnuPGVersionCaption;
    private System.Windows.Forms.Label lblActualGnuPGVersion;
    private System.Windows.Forms.RichTextBox gui_TxtBoxGnuPGPath;
    private GupGui.HeadingBarOld m_SeparatorBar_GnuPGUpdate;
    private System.Windows.Forms.Label lblGnuPGHomeDir;
    private System.Windows.Forms.TextBox gui_TxtBoxGnuPGHomeDir;
    private System.Windows.Forms.Button btnChooseGnuPGHome;
    private System.Windows.Forms.FolderBrowserDialog m_FolderBrowserDialog;
    private System.Windows.Forms.CheckBox gui_ShutdownGnuPGAgentWithgpg4o;
    private System.Windows.Forms.Label lblDownloadLink;
    private System.Windows.Forms.Label lblGnuPGPathState;
    private GupGui.HeadingBarOld m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o;
    private System.Windows.Forms.Label lblLatestGnuPGVersion;
    private System.Windows.Forms.Label lblLatestGnuPGVersionInfo;
    private System.Windows.Forms.TableLayoutPanel pnlLatestGnuPGVersionDownload;
    private System.Windows.Forms.PictureBox pbGnuPGPathState;
    private System.Windows.Forms.Label lblLatestGnuPGVersionDownloadInfo;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.LinkLabel lnkGnuPGChangelog;
    private System.Windows.Forms.TableLayoutPanel pnlGnuPGInfo;
    private System.Windows.Forms.TableLayoutPanel pnlLatestGnuPGVersion;
    private System.Windows.Forms.PictureBox pbLatestGnuPGVersionIcon;
    private System.Windows.Forms.CheckBox gui_CheckGnuPGUpdate;
    private System.Windows.Forms.TableLayoutPanel pnlLatestGnuPGVersionDownloading;
    private GupGui.HeadingBarOld m_SeparatorBar_AgentPassphraseCachingTime;
    private System.Windows.Forms.Button btnWizardAction;
    private System.Windows.Forms.Label gui_LblAgentPassphraseCachingTime;
    private System.Windows.Forms.ComboBox cbAgentPassphraseCachingTime;

    /// <summary>
    /// Controls must exist before anything else, and the caching combo needs its data source before
    /// SelectCachingTime. isValidated is set only at the end, just before the final
    /// ValidateGnuPGPath call, so that call runs the full check even if the text assignments above
    /// were cut short.
    /// </summary>
    internal GnuPgConfigPage(bool isWizardMode)
    {
        InitializeComponent();
        this.isWizardMode = isWizardMode;
        Title = AppResources.axg();
        Description = AppResources.axe();
        Dictionary<string, int> cachingTimes = GetCachingTimes();
        cbAgentPassphraseCachingTime.DataSource = new BindingSource(cachingTimes, null);
        downloadTargetFile = string.Empty;
        installDirectory = string.Empty;
        btnChooseGnuPGPath.Enabled = !MainEnvironment.Config.OpenPGP_PathToExecutable.IsReadOnly;
        gui_FolderBrowserGnuPGPath.Enabled = !MainEnvironment.Config.OpenPGP_PathToExecutable.IsReadOnly;
        // Assigning the text fires TextChanged, which reaches ValidateGnuPGPath.
        gui_FolderBrowserGnuPGPath.Text = lastValidPath = MainEnvironment.Config.OpenPGP_PathToExecutable.UnexpandedValue;
        // The update checkbox is enabled only when all three checks hold; its checked state still
        // mirrors the stored value when it is disabled.
        bool canCheckUpdate = LicenseManager.bni(LicenseManager.E_LicenseFeature.GnuPGUpdateAllowed);
        canCheckUpdate &= !MainEnvironment.Config.CheckGnuPGUpdate.IsReadOnly;
        canCheckUpdate &= LicenseManager.bls(null, false, true).bmf(MainTools.GetStartTime());
        gui_CheckGnuPGUpdate.Enabled = canCheckUpdate;
        gui_CheckGnuPGUpdate.Checked = MainEnvironment.Config.CheckGnuPGUpdate.Value;
        // Same feature check as the first condition above, but independent of whether the setting
        // is read-only.
        if (LicenseManager.bni(LicenseManager.E_LicenseFeature.GnuPGUpdateAllowed))
        {
            updateAllowed = true;
        }
        gui_TxtBoxGnuPGHomeDir.Enabled = !MainEnvironment.Config.GnuPGHomeDir.IsReadOnly;
        gui_TxtBoxGnuPGHomeDir.Text = MainEnvironment.Config.GnuPGHomeDir.UnexpandedValue;
        configuredVersion = GnuPG.GetVersion(null, null, true);
        // Starting both versions equal means ApplySettings restarts the agent for a path change
        // only when a different version is found.
        selectedVersion = configuredVersion;
        // Agent options are enabled only for GnuPG 2.x and only when the stored setting may be
        // changed.
        cbAgentPassphraseCachingTime.Enabled = GnuPG.Is2xVersion(configuredVersion) && !MainEnvironment.Config.AgentPassphraseCachingTime.IsReadOnly;
        SelectCachingTime();
        gui_ShutdownGnuPGAgentWithgpg4o.Enabled = GnuPG.Is2xVersion(configuredVersion) && !MainEnvironment.Config.ShutdownGnuPGAgentWithgpg4o.IsReadOnly;
        gui_ShutdownGnuPGAgentWithgpg4o.Checked = MainEnvironment.Config.ShutdownGnuPGAgentWithgpg4o.Value;
        lblGnuPGPathState.Visible = false;
        GupGui.Security.AddShieldToButton(btnDownloadUpdateGnuPG);
        isValidated = true;
        ValidateGnuPGPath();
    }

    public void AddStateChangedHandler(StateChangedHandler handler)
    {
        stateChanged += handler;
    }

    public void RemoveStateChangedHandler(StateChangedHandler handler)
    {
        stateChanged -= handler;
    }

    /// <summary>
    /// Passes the current dirty flag to every subscriber.
    /// </summary>
    protected void RaiseStateChanged()
    {
        if (stateChanged != null)
        {
            stateChanged(this, new KeyFileStateEventArgs(IsDirty()));
        }
    }

    public bool IsDirty()
    {
        return isDirty;
    }

    /// <summary>
    /// Notifies only on a real change, so repeated calls with the same value raise nothing.
    /// </summary>
    public void SetDirty(bool dirty)
    {
        if (isDirty != dirty)
        {
            isDirty = dirty;
            RaiseStateChanged();
        }
    }

    public void AddActionHandler(ActionHandler handler)
    {
        actionHandler += handler;
    }

    public void RemoveActionHandler(ActionHandler handler)
    {
        actionHandler -= handler;
    }

    internal string GetVersionText()
    {
        return versionText;
    }

    private void SetVersionText(string text)
    {
        versionText = text;
    }

    /// <summary>
    /// Showing hides the download button and changelog link and resets the bar; hiding only removes
    /// the label and bar, so UpdateDownloadControls must restore the button and link afterwards.
    /// </summary>
    private void ShowDownloadProgress(bool visible, string text, ProgressBarStyle style)
    {
        if (visible)
        {
            btnDownloadUpdateGnuPG.Visible = false;
            lnkGnuPGChangelog.Visible = false;
            lblLatestGnuPGVersionDownloadInfo.Text = text;
            gui_ProgressBarLatestGnuPGVersion.Value = 0;
            gui_ProgressBarLatestGnuPGVersion.Style = style;
        }
        lblLatestGnuPGVersionDownloadInfo.Visible = visible;
        gui_ProgressBarLatestGnuPGVersion.Visible = visible;
    }

    /// <summary>
    /// Returns at once when the folder dialog is cancelled. On success the page stays locked and
    /// OnDownloadCompleted unlocks it; if the download cannot be started, the catch block unlocks
    /// the page and hides the progress row.
    /// </summary>
    private void DownloadAndInstallGnuPG()
    {
        string installPath = Belviren.GPG4O.Main.Tools.SelectGnuPGInstallPath(this, latestVersion);
        if (string.IsNullOrEmpty(installPath))
        {
            return;
        }
        installDirectory = installPath;
        // 1.4 and 2.1 installers get a fixed file name; other versions get a name built from major
        // and minor.
        if (GnuPG.Is14Version(latestVersion) || GnuPG.Is21Version(latestVersion, false))
        {
            downloadTargetFile = Path.Combine(GupFileDirectory.GetGpg4oTempPath(false), StringTable.jp(951941662));
        }
        else
        {
            // ToString(2) keeps two parts, e.g. latestVersion 2.4.5 gives "2.4".
            string fileName = string.Format(StringTable.jp(951941672), latestVersion.ToString(2));
            downloadTargetFile = Path.Combine(GupFileDirectory.GetGpg4oTempPath(false), fileName);
        }
        ShowDownloadProgress(true, AppResources.ahs(), ProgressBarStyle.Blocks);
        SetControlsEnabled(false);
        try
        {
            // A false start result is turned into an exception so it shares the restore-and-log
            // path of the catch block.
            if (!new GupFileDownloader(downloadUrl, downloadTargetFile, OnDownloadCompleted, gui_ProgressBarLatestGnuPGVersion).StartFileDownLoad())
            {
                throw new Exception(StringTable.jp(951942094));
            }
        }
        catch (Exception ex)
        {
            SetControlsEnabled(true);
            ShowDownloadProgress(false, string.Empty, ProgressBarStyle.Blocks);
            GupLogger.LogException(ex, true, false);
        }
    }

    /// <summary>
    /// Runs when the download ends. A failed download shows an error box; a successful one switches
    /// the bar to marquee, because InstallGnuPG waits for the installer without reporting progress.
    /// The finally block always unlocks the page, hides the progress row and rechecks the path, so
    /// a newly installed executable shows up at once.
    /// </summary>
    private void OnDownloadCompleted(object sender, EventArgs e)
    {
        using (new GupAutomaticLogger())
        {
            GupFileDownloader downloader = sender as GupFileDownloader;
            if (downloader == null)
            {
                return;
            }
            try
            {
                if (!downloader.FileDownloadSuccess)
                {
                    // The caption is one resource with a placeholder token replaced by another
                    // resource.
                    string caption = AppResources.anu().Replace(StringTable.jp(951942139), AppResources.are());
                    MessageBox.Show(AppResources.ant(), caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    ShowDownloadProgress(true, AppResources.aht(), ProgressBarStyle.Marquee);
                    InstallGnuPG(latestVersion, downloadTargetFile, installDirectory);
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex, true, false);
            }
            finally
            {
                SetControlsEnabled(true);
                ShowDownloadProgress(false, string.Empty, ProgressBarStyle.Blocks);
                CheckGnuPGPath();
            }
        }
    }

    private void gui_FolderBrowserGnuPGPath_TextChanged(object sender, EventArgs e)
    {
        ValidateGnuPGPath();
    }

    /// <summary>
    /// Clears the newest-version fields, then Locate fills selectedVersion for the typed path.
    /// UpdateControls runs before the usability check, so the rows show what Locate found even when
    /// it is not usable.
    /// </summary>
    private bool CheckGnuPGPath()
    {
        latestVersion = null;
        downloadUrl = string.Empty;
        changelogUrl = string.Empty;
        string path = gui_FolderBrowserGnuPGPath.Text;
        GnuPGVersionHelper.LocateResult result = GnuPGVersionHelper.Instance().Locate(path, out selectedVersion, updateAllowed || isWizardMode);
        UpdateControls(result, selectedVersion);
        if (!GnuPGVersionHelper.IsUsable(result))
        {
            // Forgetting the version keeps ApplySettings from saving this path, and RefreshVersion
            // drops the cached GnuPG version.
            selectedVersion = null;
            GnuPG.RefreshVersion();
        }
        else
        {
            // In the wizard, or when no GnuPG was configured at start-up, the path becomes a
            // temporary configuration value before the page is saved.
            if (isWizardMode || configuredVersion == null)
            {
                MainEnvironment.Config.OpenPGP_PathToExecutable.TemporaryValue = path;
            }
            SetVersionText(selectedVersion.ToString());
        }
        return true;
    }

    /// <summary>
    /// The caching-time separator and wizard button rows appear only in wizard mode; the button is
    /// enabled only while the page is valid.
    /// </summary>
    private void UpdateWizardControls()
    {
        bool visible = isWizardMode;
        m_TableLayout.ShowRowCtrl(m_SeparatorBar_AgentPassphraseCachingTime, visible);
        m_TableLayout.ShowRowCtrl(btnWizardAction, visible);
        btnWizardAction.Enabled = isWizardMode && IsValid();
    }

    /// <summary>
    /// Outside the wizard the home-folder rows are always shown; inside it only when force is true,
    /// which ValidateHomeDir passes when the page is valid but the home folder is not.
    /// </summary>
    private void ShowHomeDirControls(bool force)
    {
        bool visible = !isWizardMode || force;
        m_TableLayout.ShowRowCtrl(m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o, visible);
        m_TableLayout.ShowRowCtrl(lblGnuPGHomeDir, visible);
        m_TableLayout.ShowRowCtrl(gui_TxtBoxGnuPGHomeDir, visible);
    }

    /// <summary>
    /// Fills the installed and newest version texts, picks the status text per Locate result, and
    /// sets the page's validation state from it.
    /// </summary>
    private void UpdateVersionInfo(GnuPGVersionHelper.LocateResult result, Version installedVersion, Version newestVersion)
    {
        m_TableLayout.ShowRowCtrl(gui_CheckGnuPGUpdate, !isWizardMode);
        lblActualGnuPGVersionCaption.Text = AppResources.axh();
        lblActualGnuPGVersion.Text = installedVersion != null ? installedVersion.ToString() + StringTable.jp(951942038) : string.Empty;
        // The newest-version row is hidden only for a Valid result.
        bool showLatest = result != GnuPGVersionHelper.LocateResult.Valid;
        m_TableLayout.ShowRowCtrl(lblLatestGnuPGVersionInfo, showLatest);
        if (showLatest)
        {
            lblLatestGnuPGVersion.Visible = newestVersion != null;
            lblLatestGnuPGVersion.Text = newestVersion != null ? newestVersion.ToString() + StringTable.jp(951942038) : string.Empty;
        }
        ValidationState state = ValidationState.None;
        switch (result)
        {
            case GnuPGVersionHelper.LocateResult.NotFound:
                lblGnuPGPathState.Text = AppResources.aia();
                state = ValidationState.Error;
                lblGnuPGPathState.BackColor = UiConstants.TextBoxHighlightError;
                gui_FolderBrowserGnuPGPath.BackColor = UiConstants.TextBoxHighlightError;
                pbGnuPGPathState.Image = AppResources.avg();
                break;
            case GnuPGVersionHelper.LocateResult.Unsupported:
                lblGnuPGPathState.Text = AppResources.ahz();
                state = ValidationState.Error;
                break;
            case GnuPGVersionHelper.LocateResult.Invalid:
                lblGnuPGPathState.Text = AppResources.ahq();
                state = ValidationState.Error;
                break;
            case GnuPGVersionHelper.LocateResult.Outdated:
                // Outdated has two texts: installed 2.2.1 with newest 2.4.0 gives aho; no known
                // newest, or a newest that is not greater, gives ahl.
                bool newerAvailable = newestVersion != null && newestVersion > installedVersion;
                lblGnuPGPathState.Text = newerAvailable ? AppResources.aho() : AppResources.ahl();
                state = ValidationState.Warning;
                break;
            case GnuPGVersionHelper.LocateResult.Deprecated:
                lblGnuPGPathState.Text = AppResources.ahp();
                state = ValidationState.Warning;
                break;
            case GnuPGVersionHelper.LocateResult.Valid:
                // A valid path in the wizard without the update feature gets no text, which hides
                // the label through the visibility line below.
                if (isWizardMode && !updateAllowed)
                {
                    lblGnuPGPathState.Text = string.Empty;
                }
                else
                {
                    lblGnuPGPathState.Text = updateAllowed ? AppResources.ahm() : AppResources.ahn();
                }
                state = ValidationState.Valid;
                break;
        }
        toolTip.SetToolTip(pbGnuPGPathState, lblGnuPGPathState.Text);
        // An empty status text hides the label; the tooltip always follows the text.
        lblGnuPGPathState.Visible = !string.IsNullOrEmpty(lblGnuPGPathState.Text);
        SetValidationState(state);
        lblGnuPGPathState.BackColor = updateAllowed ? GetHighlightColor() : SystemColors.Control;
        gui_FolderBrowserGnuPGPath.BackColor = GetHighlightColor();
        pbGnuPGPathState.Image = updateAllowed ? GetErrorImage() : null;
    }

    /// <summary>
    /// Agent rows are shown only outside the wizard and for a found 2.x version; each control is
    /// also disabled when its setting is read-only.
    /// </summary>
    private void UpdateAgentControls(Version version)
    {
        bool enabled = !isWizardMode && version != null && GnuPG.Is2xVersion(version);
        lblDownloadLink.Enabled = enabled;
        cbAgentPassphraseCachingTime.Enabled = enabled && !MainEnvironment.Config.AgentPassphraseCachingTime.IsReadOnly;
        gui_ShutdownGnuPGAgentWithgpg4o.Enabled = enabled && !MainEnvironment.Config.ShutdownGnuPGAgentWithgpg4o.IsReadOnly;
        m_TableLayout.ShowRowCtrl(lblDownloadLink, enabled);
        m_TableLayout.ShowRowCtrl(cbAgentPassphraseCachingTime, enabled);
        m_TableLayout.ShowRowCtrl(gui_ShutdownGnuPGAgentWithgpg4o, enabled);
    }

    /// <summary>
    /// Download button and changelog link appear only when the path may be edited, a URL is known,
    /// and no version was found or the result is not Valid. The URLs are kept in Tag for the click
    /// handlers.
    /// </summary>
    private void UpdateDownloadControls(GnuPGVersionHelper.LocateResult result, Version version, string url, string changelog)
    {
        bool showDownload = !MainEnvironment.Config.OpenPGP_PathToExecutable.IsReadOnly && !string.IsNullOrEmpty(url) && (version == null || result != GnuPGVersionHelper.LocateResult.Valid);
        btnDownloadUpdateGnuPG.Tag = url;
        btnDownloadUpdateGnuPG.Visible = showDownload;
        // Reset to enabled, then replaced by the licence check only when FeatureManager reports
        // GnuPG can be used.
        btnDownloadUpdateGnuPG.Enabled = true;
        if (FeatureManager.Instance.CanUseGnuPG)
        {
            btnDownloadUpdateGnuPG.Enabled = LicenseManager.bls(null, false, true).bmf(MainTools.GetStartTime());
        }
        toolTip.SetToolTip(btnDownloadUpdateGnuPG, url);
        ShowDownloadProgress(false, string.Empty, ProgressBarStyle.Blocks);
        bool showChangelog = !MainEnvironment.Config.OpenPGP_PathToExecutable.IsReadOnly && !string.IsNullOrEmpty(changelog) && (version == null || result != GnuPGVersionHelper.LocateResult.Valid);
        lnkGnuPGChangelog.Tag = changelog;
        lnkGnuPGChangelog.Visible = showChangelog;
        toolTip.SetToolTip(lnkGnuPGChangelog, changelog);
    }

    /// <summary>
    /// Computes the newest version and its URLs before the Update* calls that read them.
    /// </summary>
    private void UpdateControls(GnuPGVersionHelper.LocateResult result, Version version)
    {
        // A NotFound result blanks the version so no row shows a version that Locate reported for
        // a missing file.
        version = result == GnuPGVersionHelper.LocateResult.NotFound ? null : version;
        latestVersion = GnuPGVersionHelper.Instance().GetNewestVersion(selectedVersion, true);
        if (latestVersion == null)
        {
            // Fallback chain: the found version, else 1.4.0; e.g. nothing found and no newest
            // known gives 1.4.0, whose installer URL is then offered.
            latestVersion = selectedVersion ?? new Version(1, 4, 0);
        }
        downloadUrl = GnuPGVersionHelper.Instance().GetDownloadUrl(latestVersion);
        changelogUrl = GnuPGVersionHelper.Instance().GetChangelogUrl(latestVersion, MainEnvironment.Config.Language.Value);
        UpdateVersionInfo(result, version, latestVersion);
        UpdateDownloadControls(result, version, downloadUrl, changelogUrl);
        UpdateAgentControls(version);
        UpdateWizardControls();
    }

    /// <summary>
    /// Runs the downloaded installer and waits for it on the calling thread. 1.4 and 2.1 packages
    /// are started directly with the install folder appended to their arguments; other versions
    /// start a separate program with the package, a log file and the folder as formatted arguments.
    /// Each branch also fixes where the executable is expected afterwards.
    /// </summary>
    private void InstallGnuPG(Version version, string setupFile, string installDir)
    {
        using (new GupAutomaticLogger())
        {
            if (!File.Exists(setupFile))
            {
                return;
            }
            bool failed = false;
            Process process = new Process();
            string executable;
            string fileName;
            string arguments;
            if (GnuPG.Is14Version(version) || GnuPG.Is21Version(version, false))
            {
                executable = GnuPG.Is14Version(version) ? Path.Combine(installDir, StringTable.jp(951939883)) : Path.Combine(installDir, StringTable.jp(951942046));
                fileName = setupFile;
                arguments = StringTable.jp(951942060) + installDir;
                process.StartInfo.Verb = StringTable.jp(951942079);
            }
            else
            {
                executable = Path.Combine(installDir, StringTable.jp(951939866));
                // The log name combines major.minor with the current time in the given format.
                string logName = string.Format(StringTable.jp(951941955), version.ToString(2), DateTime.Now.ToString(StringTable.jp(951941989)));
                string logPath = Path.Combine(Path.GetTempPath(), StringTable.jp(951942011), logName);
                fileName = StringTable.jp(951941897);
                arguments = string.Format(StringTable.jp(951941927), setupFile, logPath, installDir);
            }
            GupLogger.LogString(StringTable.jp(951928009) + fileName + StringTable.jp(951942038) + arguments, GupLogger.EGupLogType.Info, false, false, null);
            process.EnableRaisingEvents = false;
            process.StartInfo.FileName = fileName;
            process.StartInfo.Arguments = arguments;
            try
            {
                process.Start();
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                failed = true;
                GupLogger.LogException(ex, true, false);
            }
            finally
            {
                process.Dispose();
                // The installer's exit code is not read; success means the start raised nothing
                // and the expected executable exists.
                if (File.Exists(executable) && !failed)
                {
                    // Setting the text fires validation, and the path is stored at once instead of
                    // waiting for ApplySettings.
                    gui_FolderBrowserGnuPGPath.Text = executable;
                    MainEnvironment.Config.OpenPGP_PathToExecutable.Value = executable;
                    GnuPG.StartGpgAgent(true, executable, string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Locks or unlocks the whole form around a download; the path controls stay disabled when the
    /// path setting is read-only. Errors from FindForm are ignored, and the page counts as dirty
    /// while locked.
    /// </summary>
    private void SetControlsEnabled(bool enabled)
    {
        bool canEdit = enabled && !MainEnvironment.Config.OpenPGP_PathToExecutable.IsReadOnly;
        btnChooseGnuPGPath.Enabled = canEdit;
        gui_FolderBrowserGnuPGPath.Enabled = canEdit;
        btnDownloadUpdateGnuPG.Enabled = canEdit;
        try
        {
            Form form = this.FindForm();
            if (form != null)
            {
                form.Enabled = enabled;
            }
        }
        catch
        {
        }
        SetDirty(!enabled);
    }

    /// <summary>
    /// Writes the page's choices to the configuration and restarts the agent once at the end when
    /// the version, home folder or caching time changed.
    /// </summary>
    internal void ApplySettings()
    {
        using (new GupAutomaticLogger())
        {
            bool restartAgent = false;
            if (selectedVersion != null)
            {
                if (!MainEnvironment.Config.OpenPGP_PathToExecutable.IsReadOnly)
                {
                    MainEnvironment.Config.OpenPGP_PathToExecutable.Value = gui_FolderBrowserGnuPGPath.Text;
                }
                // Version compares by value here, so a different version at a new path sets the
                // restart flag while the same version does not.
                if (configuredVersion != selectedVersion)
                {
                    restartAgent = true;
                }
                configuredVersion = selectedVersion;
                // Dropping the cached version and key list makes later calls use the newly chosen
                // executable.
                GnuPG.RefreshVersion();
                GnuPGKeyList.ResetSingleton();
                if (restartAgent)
                {
                    GupLogger.LogString(StringTable.jp(951928054), GupLogger.EGupLogType.Info, false, false, null);
                    try
                    {
                        GupLogger.LogString(GnuPG.GetVersionString(null, null, false), GupLogger.EGupLogType.Info, false, false, null);
                    }
                    catch
                    {
                        GupLogger.LogString(StringTable.jp(951927953), GupLogger.EGupLogType.Error, false, false, null);
                    }
                }
            }
            // The raw text is compared with the stored unexpanded value but stored trimmed, so "
            // C:\x" against stored "C:\x" still triggers a write and a restart.
            if (!MainEnvironment.Config.GnuPGHomeDir.IsReadOnly && MainEnvironment.Config.GnuPGHomeDir.UnexpandedValue != gui_TxtBoxGnuPGHomeDir.Text)
            {
                MainEnvironment.Config.GnuPGHomeDir.Value = gui_TxtBoxGnuPGHomeDir.Text.Trim();
                GnuPGKeyList.Instance().SetKeyListsAsDirty();
                restartAgent = true;
            }
            if (!MainEnvironment.Config.ShutdownGnuPGAgentWithgpg4o.IsReadOnly)
            {
                MainEnvironment.Config.ShutdownGnuPGAgentWithgpg4o.Value = gui_ShutdownGnuPGAgentWithgpg4o.Checked;
            }
            ApplyCachingTime(ref restartAgent);
            if (!MainEnvironment.Config.CheckGnuPGUpdate.IsReadOnly)
            {
                MainEnvironment.Config.CheckGnuPGUpdate.Value = gui_CheckGnuPGUpdate.Checked;
            }
            if (restartAgent)
            {
                GnuPG.StartGpgAgent(true, string.Empty, string.Empty);
            }
        }
    }

    /// <summary>
    /// The chosen file reaches the path box through the FileOk handler, whose text change starts
    /// validation.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
        gui_FileOpenDialog.Filter = AppResources.ahy();
        gui_FileOpenDialog.ShowDialog(this);
    }

    private void gui_FileOpenDialog_FileOk(object sender, CancelEventArgs e)
    {
        gui_FolderBrowserGnuPGPath.Text = gui_FileOpenDialog.FileName;
    }

    private void gui_TxtBoxGnuPGHomeDir_TextChanged(object sender, EventArgs e)
    {
        ValidateGnuPGPath();
    }

    /// <summary>
    /// While isValidated is false only the validation state is cleared; nothing is checked.
    /// </summary>
    private void ValidateGnuPGPath()
    {
        if (!isValidated)
        {
            SetValidationState(ValidationState.None);
            return;
        }
        if (CheckGnuPGPath())
        {
            lastValidPath = gui_FolderBrowserGnuPGPath.Text;
        }
        else
        {
            gui_FolderBrowserGnuPGPath.Text = lastValidPath;
        }
        ValidateHomeDir();
    }

    /// <summary>
    /// Checks the home folder only when a usable version is selected. An empty entry means GnuPG's
    /// default folder; otherwise environment variables are expanded. Each check runs with the
    /// candidate as a temporary configuration value limited to its using block. An invalid folder
    /// marks the page invalid and forces the home-folder rows visible.
    /// </summary>
    private void ValidateHomeDir()
    {
        bool isValidHomeDir = false;
        bool hasVersion = selectedVersion != null;
        string homeDir = gui_TxtBoxGnuPGHomeDir.Text.Trim();
        bool isEmpty = string.IsNullOrEmpty(homeDir);
        if (hasVersion)
        {
            if (isEmpty)
            {
                homeDir = GnuPG.GetGnuPGHomeDir();
            }
            else
            {
                homeDir = System.Environment.ExpandEnvironmentVariables(homeDir);
            }
            using (new TempValueAutoReleaser<string>(MainEnvironment.Config.GnuPGHomeDir, homeDir))
            {
                isValidHomeDir = GnuPG.CheckHomeDir(homeDir, selectedVersion);
            }
            // The wizard falls back to a default folder below the application data path and, when
            // that passes, keeps it as the temporary home folder.
            if (isWizardMode)
            {
                if (!isValidHomeDir)
                {
                    homeDir = GnuPG.GetDefaultHomeDirBelowAppData();
                    using (new TempValueAutoReleaser<string>(MainEnvironment.Config.GnuPGHomeDir, homeDir))
                    {
                        isValidHomeDir = GnuPG.CheckHomeDir(homeDir, selectedVersion);
                    }
                    if (isValidHomeDir)
                    {
                        gui_TxtBoxGnuPGHomeDir.Text = homeDir;
                    }
                }
                if (isValidHomeDir)
                {
                    MainEnvironment.Config.GnuPGHomeDir.TemporaryValue = homeDir;
                }
            }
        }
        gui_TxtBoxGnuPGHomeDir.Enabled = hasVersion;
        if (hasVersion)
        {
            if (!isValidHomeDir)
            {
                // An invalid entry is replaced by the resolved folder, e.g. the expanded form of a
                // variable-based path.
                gui_TxtBoxGnuPGHomeDir.Text = homeDir;
            }
            gui_TxtBoxGnuPGHomeDir.BackColor = isValidHomeDir ? UiConstants.TextBoxHighlightValid : UiConstants.TextBoxHighlightError;
        }
        else
        {
            gui_TxtBoxGnuPGHomeDir.BackColor = SystemColors.Control;
        }
        ShowHomeDirControls(IsValid() && !isValidHomeDir);
        if (IsValid() && !isValidHomeDir)
        {
            SetValid(isValidHomeDir);
        }
    }

    /// <summary>
    /// Cancelling keeps the current text; a chosen folder goes into the text box, which starts
    /// validation.
    /// </summary>
    private void btnChooseGnuPGHome_Click(object sender, EventArgs e)
    {
        if (m_FolderBrowserDialog.ShowDialog() == DialogResult.Cancel)
        {
            return;
        }
        gui_TxtBoxGnuPGHomeDir.Text = m_FolderBrowserDialog.SelectedPath;
    }

    /// <summary>
    /// Opens the URL that UpdateDownloadControls stored in the link's Tag.
    /// </summary>
    private void lnkGnuPGChangelog_Click(object sender, LinkLabelLinkClickedEventArgs e)
    {
        LinkLabel link = sender as LinkLabel;
        if (link != null)
        {
            string url = link.Tag as string;
            if (!string.IsNullOrEmpty(url))
            {
                Process.Start(url);
            }
        }
    }

    private void btnDownloadUpdate_Click(object sender, EventArgs e)
    {
        // When GnuPG.Is20Version(null) is true an error box is shown and no download starts.
        if (GnuPG.Is20Version(null))
        {
            MessageBox.Show(this, AppResources.ahj(), AppResources.are(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return;
        }
        DownloadAndInstallGnuPG();
    }

    /// <summary>
    /// Lets the wizard host act on the button through the handlers added with AddActionHandler.
    /// </summary>
    private void btnWizardAction_Click(object sender, EventArgs e)
    {
        if (actionHandler != null)
        {
            actionHandler(this, e);
        }
    }

    /// <summary>
    /// The empty entry (-1) and an unchanged value are never written; e.g. picking 3600 while 300
    /// is stored saves 3600 and asks for an agent restart.
    /// </summary>
    private void ApplyCachingTime(ref bool restartAgent)
    {
        if (MainEnvironment.Config.AgentPassphraseCachingTime.IsReadOnly)
        {
            return;
        }
        int seconds = ((KeyValuePair<string, int>)cbAgentPassphraseCachingTime.SelectedItem).Value;
        if (seconds == MainEnvironment.Config.AgentPassphraseCachingTime.Value || seconds < 0)
        {
            return;
        }
        MainEnvironment.Config.AgentPassphraseCachingTime.Value = seconds;
        restartAgent = true;
    }

    /// <summary>
    /// CreateControl makes the combo build its items from the binding before SelectedItem is set. A
    /// fresh dictionary still matches, since KeyValuePair compares by key and value; no matching
    /// seconds gives a default pair.
    /// </summary>
    private void SelectCachingTime()
    {
        int seconds = MainEnvironment.Config.AgentPassphraseCachingTime.Value;
        Dictionary<string, int> cachingTimes = GetCachingTimes();
        cbAgentPassphraseCachingTime.CreateControl();
        cbAgentPassphraseCachingTime.SelectedItem = cachingTimes.FirstOrDefault(entry => entry.Value == seconds);
    }

    /// <summary>
    /// Values are seconds: -1 for the empty entry, then 1, 300 (5 minutes), 3600 (1 hour), 14400 (4
    /// hours), 86400 (1 day) and 31536000 (365 days).
    /// </summary>
    private static Dictionary<string, int> GetCachingTimes()
    {
        return new Dictionary<string, int>
        {
            { string.Empty, -1 },
            { AppResources.aeo(), 1 },
            { AppResources.aen(), 300 },
            { AppResources.aek(), 3600 },
            { AppResources.aem(), 14400 },
            { AppResources.ael(), 86400 },
            { AppResources.aep(), 31536000 }
        };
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
    /// Builds the controls and places them in m_TableLayout rows, which ShowRowCtrl later shows or
    /// hides; captions and sizes come from the page's resources.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GnuPgConfigPage));
        this.gui_FileOpenDialog = new System.Windows.Forms.OpenFileDialog();
        this.m_FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
        this.toolTip = new System.Windows.Forms.ToolTip(this.components);
        this.m_TableLayout = new GupGui.ExtendedTableLayoutPanel();
        this.gui_LblAgentPassphraseCachingTime = new System.Windows.Forms.Label();
        this.m_SeparatorBar_AgentPassphraseCachingTime = new GupGui.HeadingBarOld();
        this.pnlGnuPGInfo = new System.Windows.Forms.TableLayoutPanel();
        this.lblActualGnuPGVersion = new System.Windows.Forms.Label();
        this.pbGnuPGPathState = new System.Windows.Forms.PictureBox();
        this.lblGnuPGPathState = new System.Windows.Forms.Label();
        this.m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o = new GupGui.HeadingBarOld();
        this.gui_TxtBoxGnuPGPath = new System.Windows.Forms.RichTextBox();
        this.lblDownloadLink = new System.Windows.Forms.Label();
        this.m_SeparatorBar_GnuPGPath = new GupGui.HeadingBarOld();
        this.lbl_GnuPGPath = new System.Windows.Forms.Label();
        this.btnChooseGnuPGPath = new System.Windows.Forms.Button();
        this.m_SeparatorBar_GnuPGUpdate = new GupGui.HeadingBarOld();
        this.lblGnuPGHomeDir = new System.Windows.Forms.Label();
        this.gui_TxtBoxGnuPGHomeDir = new System.Windows.Forms.TextBox();
        this.btnChooseGnuPGHome = new System.Windows.Forms.Button();
        this.gui_ShutdownGnuPGAgentWithgpg4o = new System.Windows.Forms.CheckBox();
        this.gui_FolderBrowserGnuPGPath = new System.Windows.Forms.TextBox();
        this.pnlLatestGnuPGVersion = new System.Windows.Forms.TableLayoutPanel();
        this.lblLatestGnuPGVersionInfo = new System.Windows.Forms.Label();
        this.lblLatestGnuPGVersion = new System.Windows.Forms.Label();
        this.pbLatestGnuPGVersionIcon = new System.Windows.Forms.PictureBox();
        this.gui_CheckGnuPGUpdate = new System.Windows.Forms.CheckBox();
        this.pnlLatestGnuPGVersionDownload = new System.Windows.Forms.TableLayoutPanel();
        this.btnDownloadUpdateGnuPG = new System.Windows.Forms.Button();
        this.lnkGnuPGChangelog = new System.Windows.Forms.LinkLabel();
        this.pnlLatestGnuPGVersionDownloading = new System.Windows.Forms.TableLayoutPanel();
        this.lblLatestGnuPGVersionDownloadInfo = new System.Windows.Forms.Label();
        this.gui_ProgressBarLatestGnuPGVersion = new System.Windows.Forms.ProgressBar();
        this.lblActualGnuPGVersionCaption = new System.Windows.Forms.Label();
        this.btnWizardAction = new System.Windows.Forms.Button();
        this.cbAgentPassphraseCachingTime = new System.Windows.Forms.ComboBox();
        this.m_TableLayout.SuspendLayout();
        this.pnlGnuPGInfo.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pbGnuPGPathState)).BeginInit();
        this.pnlLatestGnuPGVersion.SuspendLayout();
        this.pnlLatestGnuPGVersionDownload.SuspendLayout();
        this.pnlLatestGnuPGVersionDownloading.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pbLatestGnuPGVersionIcon)).BeginInit();
        this.SuspendLayout();
        // 
        // gui_FileOpenDialog
        // 
        this.gui_FileOpenDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.gui_FileOpenDialog_FileOk);
        // 
        // m_FolderBrowserDialog
        // 
        resources.ApplyResources(this.m_FolderBrowserDialog, "m_FolderBrowserDialog");
        // 
        // m_TableLayout
        // 
        resources.ApplyResources(this.m_TableLayout, "m_TableLayout");
        this.m_TableLayout.Controls.Add(this.gui_LblAgentPassphraseCachingTime, 0, 17);
        this.m_TableLayout.Controls.Add(this.m_SeparatorBar_AgentPassphraseCachingTime, 0, 16);
        this.m_TableLayout.Controls.Add(this.pnlGnuPGInfo, 1, 4);
        this.m_TableLayout.Controls.Add(this.m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o, 0, 6);
        this.m_TableLayout.Controls.Add(this.gui_TxtBoxGnuPGPath, 0, 15);
        this.m_TableLayout.Controls.Add(this.lblDownloadLink, 0, 10);
        this.m_TableLayout.Controls.Add(this.m_SeparatorBar_GnuPGPath, 0, 0);
        this.m_TableLayout.Controls.Add(this.lbl_GnuPGPath, 0, 1);
        this.m_TableLayout.Controls.Add(this.btnChooseGnuPGPath, 2, 2);
        this.m_TableLayout.Controls.Add(this.m_SeparatorBar_GnuPGUpdate, 0, 14);
        this.m_TableLayout.Controls.Add(this.lblGnuPGHomeDir, 0, 7);
        this.m_TableLayout.Controls.Add(this.gui_TxtBoxGnuPGHomeDir, 0, 8);
        this.m_TableLayout.Controls.Add(this.btnChooseGnuPGHome, 2, 8);
        this.m_TableLayout.Controls.Add(this.gui_ShutdownGnuPGAgentWithgpg4o, 0, 13);
        this.m_TableLayout.Controls.Add(this.gui_FolderBrowserGnuPGPath, 0, 2);
        this.m_TableLayout.Controls.Add(this.pnlLatestGnuPGVersion, 1, 5);
        this.m_TableLayout.Controls.Add(this.lblActualGnuPGVersionCaption, 0, 4);
        this.m_TableLayout.Controls.Add(this.lblLatestGnuPGVersionInfo, 0, 5);
        this.m_TableLayout.Controls.Add(this.gui_CheckGnuPGUpdate, 0, 3);
        this.m_TableLayout.Controls.Add(this.btnWizardAction, 2, 17);
        this.m_TableLayout.Controls.Add(this.cbAgentPassphraseCachingTime, 1, 11);
        this.m_TableLayout.Name = "m_TableLayout";
        // 
        // gui_LblAgentPassphraseCachingTime
        // 
        resources.ApplyResources(this.gui_LblAgentPassphraseCachingTime, "gui_LblAgentPassphraseCachingTime");
        this.m_TableLayout.SetColumnSpan(this.gui_LblAgentPassphraseCachingTime, 2);
        this.gui_LblAgentPassphraseCachingTime.Name = "gui_LblAgentPassphraseCachingTime";
        // 
        // m_SeparatorBar_AgentPassphraseCachingTime
        // 
        resources.ApplyResources(this.m_SeparatorBar_AgentPassphraseCachingTime, "m_SeparatorBar_AgentPassphraseCachingTime");
        this.m_TableLayout.SetColumnSpan(this.m_SeparatorBar_AgentPassphraseCachingTime, 3);
        this.m_SeparatorBar_AgentPassphraseCachingTime.IsEnlargeAble = false;
        this.m_SeparatorBar_AgentPassphraseCachingTime.IsEnlarged = false;
        this.m_SeparatorBar_AgentPassphraseCachingTime.LineColor = System.Drawing.Color.DarkGray;
        this.m_SeparatorBar_AgentPassphraseCachingTime.Name = "m_SeparatorBar_AgentPassphraseCachingTime";
        this.m_SeparatorBar_AgentPassphraseCachingTime.TabStop = false;
        // 
        // pnlGnuPGInfo
        // 
        resources.ApplyResources(this.pnlGnuPGInfo, "pnlGnuPGInfo");
        this.m_TableLayout.SetColumnSpan(this.pnlGnuPGInfo, 2);
        this.pnlGnuPGInfo.Controls.Add(this.lblActualGnuPGVersion, 0, 0);
        this.pnlGnuPGInfo.Controls.Add(this.pbGnuPGPathState, 1, 0);
        this.pnlGnuPGInfo.Controls.Add(this.lblGnuPGPathState, 2, 0);
        this.pnlGnuPGInfo.Name = "pnlGnuPGInfo";
        // 
        // lblActualGnuPGVersion
        // 
        resources.ApplyResources(this.lblActualGnuPGVersion, "lblActualGnuPGVersion");
        this.lblActualGnuPGVersion.Name = "lblActualGnuPGVersion";
        // 
        // pbGnuPGPathState
        // 
        resources.ApplyResources(this.pbGnuPGPathState, "pbGnuPGPathState");
        this.pbGnuPGPathState.Name = "pbGnuPGPathState";
        this.pbGnuPGPathState.TabStop = false;
        // 
        // lblGnuPGPathState
        // 
        resources.ApplyResources(this.lblGnuPGPathState, "lblGnuPGPathState");
        this.lblGnuPGPathState.Name = "lblGnuPGPathState";
        // 
        // m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o
        // 
        resources.ApplyResources(this.m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o, "m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o");
        this.m_TableLayout.SetColumnSpan(this.m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o, 3);
        this.m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o.IsEnlargeAble = false;
        this.m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o.IsEnlarged = false;
        this.m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o.LineColor = System.Drawing.Color.DarkGray;
        this.m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o.Name = "m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o";
        this.m_SeparatorBar_ShutdownGnuPGAgentWithgpg4o.TabStop = false;
        // 
        // gui_TxtBoxGnuPGPath
        // 
        this.m_TableLayout.SetColumnSpan(this.gui_TxtBoxGnuPGPath, 3);
        resources.ApplyResources(this.gui_TxtBoxGnuPGPath, "gui_TxtBoxGnuPGPath");
        this.gui_TxtBoxGnuPGPath.Name = "gui_TxtBoxGnuPGPath";
        this.gui_TxtBoxGnuPGPath.ReadOnly = true;
        this.gui_TxtBoxGnuPGPath.TabStop = false;
        this.gui_TxtBoxGnuPGPath.LinkClicked += new  System.Windows.Forms.LinkClickedEventHandler((object _, LinkClickedEventArgs __) =>
        {
            string url = __.LinkText;
            if (!String.IsNullOrEmpty(url))
            {
                System.Diagnostics.Process.Start(url);
            }
        });

        // 
        // lblDownloadLink
        // 
        this.m_TableLayout.SetColumnSpan(this.lblDownloadLink, 3);
        resources.ApplyResources(this.lblDownloadLink, "lblDownloadLink");
        this.lblDownloadLink.Name = "lblDownloadLink";
        // 
        // m_SeparatorBar_GnuPGPath
        // 
        this.m_TableLayout.SetColumnSpan(this.m_SeparatorBar_GnuPGPath, 3);
        resources.ApplyResources(this.m_SeparatorBar_GnuPGPath, "m_SeparatorBar_GnuPGPath");
        this.m_SeparatorBar_GnuPGPath.IsEnlargeAble = false;
        this.m_SeparatorBar_GnuPGPath.IsEnlarged = false;
        this.m_SeparatorBar_GnuPGPath.LineColor = System.Drawing.Color.DarkGray;
        this.m_SeparatorBar_GnuPGPath.Name = "m_SeparatorBar_GnuPGPath";
        this.m_SeparatorBar_GnuPGPath.TabStop = false;
        // 
        // lbl_GnuPGPath
        // 
        resources.ApplyResources(this.lbl_GnuPGPath, "lbl_GnuPGPath");
        this.m_TableLayout.SetColumnSpan(this.lbl_GnuPGPath, 3);
        this.lbl_GnuPGPath.Name = "lbl_GnuPGPath";
        // 
        // btnChooseGnuPGPath
        // 
        resources.ApplyResources(this.btnChooseGnuPGPath, "btnChooseGnuPGPath");
        this.btnChooseGnuPGPath.Name = "btnChooseGnuPGPath";
        this.btnChooseGnuPGPath.UseVisualStyleBackColor = true;
        this.btnChooseGnuPGPath.Click += new System.EventHandler(this.button1_Click);
        // 
        // m_SeparatorBar_GnuPGUpdate
        // 
        this.m_TableLayout.SetColumnSpan(this.m_SeparatorBar_GnuPGUpdate, 3);
        resources.ApplyResources(this.m_SeparatorBar_GnuPGUpdate, "m_SeparatorBar_GnuPGUpdate");
        this.m_SeparatorBar_GnuPGUpdate.IsEnlargeAble = false;
        this.m_SeparatorBar_GnuPGUpdate.IsEnlarged = false;
        this.m_SeparatorBar_GnuPGUpdate.LineColor = System.Drawing.Color.DarkGray;
        this.m_SeparatorBar_GnuPGUpdate.Name = "m_SeparatorBar_GnuPGUpdate";
        this.m_SeparatorBar_GnuPGUpdate.TabStop = false;
        // 
        // lblGnuPGHomeDir
        // 
        resources.ApplyResources(this.lblGnuPGHomeDir, "lblGnuPGHomeDir");
        this.m_TableLayout.SetColumnSpan(this.lblGnuPGHomeDir, 3);
        this.lblGnuPGHomeDir.Name = "lblGnuPGHomeDir";
        // 
        // gui_TxtBoxGnuPGHomeDir
        // 
        this.m_TableLayout.SetColumnSpan(this.gui_TxtBoxGnuPGHomeDir, 2);
        resources.ApplyResources(this.gui_TxtBoxGnuPGHomeDir, "gui_TxtBoxGnuPGHomeDir");
        this.gui_TxtBoxGnuPGHomeDir.Name = "gui_TxtBoxGnuPGHomeDir";
        this.gui_TxtBoxGnuPGHomeDir.TextChanged += new System.EventHandler(this.gui_TxtBoxGnuPGHomeDir_TextChanged);
        //
        // btnChooseGnuPGHome
        // 
        resources.ApplyResources(this.btnChooseGnuPGHome, "btnChooseGnuPGHome");
        this.btnChooseGnuPGHome.Name = "btnChooseGnuPGHome";
        this.btnChooseGnuPGHome.UseVisualStyleBackColor = true;
        this.btnChooseGnuPGHome.Click += new System.EventHandler(this.btnChooseGnuPGHome_Click);
        // 
        // gui_ShutdownGnuPGAgentWithgpg4o
        // 
        resources.ApplyResources(this.gui_ShutdownGnuPGAgentWithgpg4o, "gui_ShutdownGnuPGAgentWithgpg4o");
        this.m_TableLayout.SetColumnSpan(this.gui_ShutdownGnuPGAgentWithgpg4o, 2);
        this.gui_ShutdownGnuPGAgentWithgpg4o.Name = "gui_ShutdownGnuPGAgentWithgpg4o";
        this.gui_ShutdownGnuPGAgentWithgpg4o.UseVisualStyleBackColor = true;
        // 
        // gui_FolderBrowserGnuPGPath
        // 
        this.m_TableLayout.SetColumnSpan(this.gui_FolderBrowserGnuPGPath, 2);
        resources.ApplyResources(this.gui_FolderBrowserGnuPGPath, "gui_FolderBrowserGnuPGPath");
        this.gui_FolderBrowserGnuPGPath.Name = "gui_FolderBrowserGnuPGPath";
        this.gui_FolderBrowserGnuPGPath.TextChanged += new System.EventHandler(this.gui_FolderBrowserGnuPGPath_TextChanged);
        // 
        // pnlLatestGnuPGVersion
        // 
        resources.ApplyResources(this.pnlLatestGnuPGVersion, "pnlLatestGnuPGVersion");
        this.m_TableLayout.SetColumnSpan(this.pnlLatestGnuPGVersion, 2);
        this.pnlLatestGnuPGVersion.Controls.Add(this.lblLatestGnuPGVersion, 0, 0);
        this.pnlLatestGnuPGVersion.Controls.Add(this.pnlLatestGnuPGVersionDownload, 2, 0);
        this.pnlLatestGnuPGVersion.Controls.Add(this.pbLatestGnuPGVersionIcon, 1, 0);
        this.pnlLatestGnuPGVersion.Name = "pnlLatestGnuPGVersion";
        // 
        // pbLatestGnuPGVersionIcon
        // 
        resources.ApplyResources(this.pbLatestGnuPGVersionIcon, "pbLatestGnuPGVersionIcon");
        this.pbLatestGnuPGVersionIcon.Name = "pbLatestGnuPGVersionIcon";
        this.pbLatestGnuPGVersionIcon.TabStop = false;
        // 
        // lblLatestGnuPGVersionInfo
        // 
        resources.ApplyResources(this.lblLatestGnuPGVersionInfo, "lblLatestGnuPGVersionInfo");
        this.lblLatestGnuPGVersionInfo.Name = "lblLatestGnuPGVersionInfo";
        // 
        // lblLatestGnuPGVersion
        // 
        resources.ApplyResources(this.lblLatestGnuPGVersion, "lblLatestGnuPGVersion");
        this.lblLatestGnuPGVersion.Name = "lblLatestGnuPGVersion";
        // 
        // pnlLatestGnuPGVersionDownload
        // 
        resources.ApplyResources(this.pnlLatestGnuPGVersionDownload, "pnlLatestGnuPGVersionDownload");
        this.pnlLatestGnuPGVersionDownload.Controls.Add(this.btnDownloadUpdateGnuPG, 0, 0);
        this.pnlLatestGnuPGVersionDownload.Controls.Add(this.lnkGnuPGChangelog, 0, 1);
        this.pnlLatestGnuPGVersionDownload.Controls.Add(this.pnlLatestGnuPGVersionDownloading, 0, 2);
        this.pnlLatestGnuPGVersionDownload.Name = "pnlLatestGnuPGVersionDownload";
        // 
        // btnDownloadUpdateGnuPG
        // 
        resources.ApplyResources(this.btnDownloadUpdateGnuPG, "btnDownloadUpdateGnuPG");
        this.btnDownloadUpdateGnuPG.Name = "btnDownloadUpdateGnuPG";
        this.btnDownloadUpdateGnuPG.UseVisualStyleBackColor = true;
        this.btnDownloadUpdateGnuPG.Click += new System.EventHandler(this.btnDownloadUpdate_Click);
        // 
        // lnkGnuPGChangelog
        // 
        resources.ApplyResources(this.lnkGnuPGChangelog, "lnkGnuPGChangelog");
        this.lnkGnuPGChangelog.Name = "lnkGnuPGChangelog";
        this.lnkGnuPGChangelog.TabStop = true;
        this.lnkGnuPGChangelog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkGnuPGChangelog_Click);
        // 
        // pnlLatestGnuPGVersionDownloading
        // 
        resources.ApplyResources(this.pnlLatestGnuPGVersionDownloading, "pnlLatestGnuPGVersionDownloading");
        this.pnlLatestGnuPGVersionDownloading.Controls.Add(this.lblLatestGnuPGVersionDownloadInfo, 0, 0);
        this.pnlLatestGnuPGVersionDownloading.Controls.Add(this.gui_ProgressBarLatestGnuPGVersion, 1, 0);
        this.pnlLatestGnuPGVersionDownloading.Name = "pnlLatestGnuPGVersionDownloading";
        // 
        // lblLatestGnuPGVersionDownloadInfo
        // 
        resources.ApplyResources(this.lblLatestGnuPGVersionDownloadInfo, "lblLatestGnuPGVersionDownloadInfo");
        this.lblLatestGnuPGVersionDownloadInfo.Name = "lblLatestGnuPGVersionDownloadInfo";
        // 
        // gui_ProgressBarLatestGnuPGVersion
        // 
        resources.ApplyResources(this.gui_ProgressBarLatestGnuPGVersion, "gui_ProgressBarLatestGnuPGVersion");
        this.gui_ProgressBarLatestGnuPGVersion.Name = "gui_ProgressBarLatestGnuPGVersion";
        // 
        // lblActualGnuPGVersionCaption
        // 
        resources.ApplyResources(this.lblActualGnuPGVersionCaption, StringTable.jp(951928359));
        this.lblActualGnuPGVersionCaption.Name = StringTable.jp(951928359);
        // 
        // gui_CheckGnuPGUpdate
        // 
        resources.ApplyResources(this.gui_CheckGnuPGUpdate, StringTable.jp(951928791));
        this.m_TableLayout.SetColumnSpan(this.gui_CheckGnuPGUpdate, 3);
        this.gui_CheckGnuPGUpdate.Name = StringTable.jp(951928791);
        this.gui_CheckGnuPGUpdate.UseVisualStyleBackColor = true;
        // 
        // btnWizardAction
        // 
        resources.ApplyResources(this.btnWizardAction, StringTable.jp(951928811));
        this.btnWizardAction.Name = StringTable.jp(951928811);
        this.btnWizardAction.UseVisualStyleBackColor = true;
        this.btnWizardAction.Click += new System.EventHandler(this.btnWizardAction_Click);
        // 
        // cbAgentPassphraseCachingTime
        // 
        this.cbAgentPassphraseCachingTime.DisplayMember = "Key";
        this.cbAgentPassphraseCachingTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbAgentPassphraseCachingTime.FormattingEnabled = true;
        resources.ApplyResources(this.cbAgentPassphraseCachingTime, "cbAgentPassphraseCachingTime");
        this.cbAgentPassphraseCachingTime.Name = "cbAgentPassphraseCachingTime";
        this.cbAgentPassphraseCachingTime.ValueMember = "Value";
        // 
        // ConfigPageGeneral
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        resources.ApplyResources(this, "$this");
        this.BackColor = System.Drawing.SystemColors.Control;
        this.Controls.Add(this.m_TableLayout);
        this.Name = "ConfigPageGeneral";
        this.Tag = "ConfigPage_General";
        this.Title = "ConfigPage_General";
        this.m_TableLayout.ResumeLayout(false);
        this.m_TableLayout.PerformLayout();
        this.pnlGnuPGInfo.ResumeLayout(false);
        this.pnlGnuPGInfo.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pbGnuPGPathState)).EndInit();
        this.pnlLatestGnuPGVersion.ResumeLayout(false);
        this.pnlLatestGnuPGVersion.PerformLayout();
        this.pnlLatestGnuPGVersionDownload.ResumeLayout(false);
        this.pnlLatestGnuPGVersionDownload.PerformLayout();
        this.pnlLatestGnuPGVersionDownloading.ResumeLayout(false);
        this.pnlLatestGnuPGVersionDownloading.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pbLatestGnuPGVersionIcon)).EndInit();
        this.ResumeLayout(false);

    }

    /// <summary>
    /// Signature of the wizard button handlers.
    /// </summary>
    public delegate void ActionHandler(object sender, EventArgs e);

    /// <summary>
    /// Signature of the dirty-state handlers; the event args carry the current dirty flag.
    /// </summary>
    public delegate void StateChangedHandler(object sender, KeyFileStateEventArgs e);
}
