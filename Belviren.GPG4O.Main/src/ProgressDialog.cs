/*
 * Drives a status window from the state callbacks of a BackgroundTask. The constructor hands the
 * worker five state handlers plus a progress handler and a completion handler. Each state handler
 * sets the progress bar, the message and icon, and which of the Yes, No and OK buttons are shown
 * or enabled. A click only records the answer in m_dialogResult: the next state handler passes it
 * on through state.SetAnswer and resets it to None, or OnButtonClick calls RaiseStateAgain(100)
 * itself when the worker is idle. Closing only hides the window, and a hidden question can become
 * a notification.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Belviren.GPG4O.Main.Forms;
using Belviren.OutlookCommon;
using Belviren.OutlookCommon.Notifications;
using Belviren.Tools.Logging;

/// <summary>
/// A window to display the AutoDecrypt status.
/// </summary>
internal sealed class ProgressDialog : Form
{
    #region Private Fields

    /// <summary>
    /// Whether the delayed start on first load was already scheduled.
    /// </summary>
    private static bool s_delayedStartDone;

    /// <summary>
    /// Worker object.
    /// </summary>
    private BackgroundTask m_worker;

    /// <summary>
    /// DialogResult.
    /// </summary>
    private DialogResult m_dialogResult;

    /// <summary>
    /// Currently active notification.
    /// </summary>
    private ExpiryNotification m_notification;

    private System.ComponentModel.IContainer components;

    private TextBox m_messageText;

    private Button m_yesButton;

    private Button m_noButton;

    private Button m_okButton;

    private ProgressBar m_progressBar;

    private Label m_titleLabel;

    private PictureBox m_statusImage;

    private TableLayoutPanel m_layout;

    #endregion Private Fields

    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressDialog"/> class.
    /// </summary>
    internal ProgressDialog()
    {
        // Must run first, because every line below uses the controls it creates.
        InitializeComponent();

        this.m_progressBar.Visible = true;
        // Replaces the fixed name in the resource title with the text from AppResources.are().
        this.Text = this.Text.Replace("GPG4Outlook", AppResources.are());

        m_notification = null;
        // The field is static but every new dialog resets it, so each instance allows one delayed
        // automatic start from ProgressDialog_Load.
        s_delayedStartDone = false;

        // OnTimerTick is the EventHandler given to the worker. When its sender is a Timer, it
        // stops that timer so a tick is handled once.
        m_worker = new BackgroundTask(new EventHandler(OnTimerTick));
        m_worker.ProgressChanged += (a, e) => SetProgress(e.ProgressPercentage);
        m_worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(OnWorkerCompleted);

        // Each state handler takes the TaskState by ref and reports the user's answer through
        // state.SetAnswer.
        m_worker.SetRunningHandler(OnStateRunning);
        m_worker.SetResetHandler(OnStateReset);
        m_worker.SetQuestionHandler(OnStateQuestion);
        m_worker.SetAutoConfirmHandler(OnStateAutoConfirm);
        m_worker.SetDoneHandler(OnStateDone);
    }

    #endregion Public Constructors

    #region Private Types

    /// <summary>
    /// Unchanged is -1, which has every bit set, so HasFlag reports both Visible and Enabled for
    /// it. SetButtons treats it specially only for the Yes argument, where it copies the No flags.
    /// </summary>
    [Flags]
    private enum ButtonFlags
    {
        Unchanged = -1,
        None = 0,
        Visible = 1,
        Enabled = 2,
        VisibleEnabled = Visible | Enabled
    }

    /// <summary>
    /// Compared with the integer from Config.UpdateCheckMode() in ProgressDialog_Load, and only Automatic
    /// schedules the delayed start.
    /// </summary>
    internal enum ConfigSetting
    {
        Off = 0,
        Manual = 1,
        Automatic = 2
    }

    private delegate void UpdateStatusHandler(string title, string text, BackgroundTask.StatusIcon icon, bool clear, bool replaceLast);

    private delegate void SetProgressHandler(int percent);

    #endregion Private Types

    #region Internal Methods

    /// <summary>
    /// Initiates a start of decryption of all marked mails.
    /// </summary>
    /// <param name="_msDelay">Delay before decryption should start.</param>
    internal void Start(int _msDelay)
    {
        using (GupAutomaticLogger glog = new GupAutomaticLogger())
        {
            GupLogger.LogString(StringTable.jp(951974725), GupLogger.EGupLogType.Info, false, false, null);
            // When CanQueue returns false, nothing is queued. runHidden is cleared first because
            // SetVisibility will not show the window while runHidden is true.
            if (m_worker.CanQueue(BackgroundTask.TaskQuery.Decrypt))
            {
                m_worker.Queue(BackgroundTask.TaskCommand.Decrypt, _msDelay, true, false);
            }
            else
            {
                m_worker.runHidden = false;
                SetVisibility(true);
            }
        }
    }

    #endregion Internal Methods

    #region Private Methods

    /// <summary>
    /// Returns early when the handle is not created or the form is disposed, since Invoke needs a
    /// live handle. Otherwise it re-runs on the UI thread and clears the wait cursor that
    /// SetVisibility set. Errors are only logged.
    /// </summary>
    private void ResetCursor()
    {
        if (!IsFormUsable())
        {
            return;
        }

        try
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(ResetCursor));
            }
            else
            {
                this.Cursor = Cursors.Default;
                m_messageText.Cursor = Cursors.Default;
            }
        }
        catch (Exception ex)
        {
            GupLogger.LogException(ex, true, false);
        }
    }

    /// <summary>
    /// True only when every bit of flag is set in flags. For example, Visible (1) fails the Enabled
    /// (2) test, while VisibleEnabled (3) passes both.
    /// </summary>
    private bool HasFlag(ButtonFlags flags, ButtonFlags flag)
    {
        return (flags & flag) == flag;
    }

    /// <summary>
    /// No and OK always follow their own flags, and Yes copies noFlags when given Unchanged. For
    /// example, SetButtons(VisibleEnabled, None, Unchanged) shows and enables Yes and No and hides
    /// OK.
    /// </summary>
    private void SetButtons(ButtonFlags noFlags, ButtonFlags okFlags, ButtonFlags yesFlags)
    {
        m_noButton.Visible = HasFlag(noFlags, ButtonFlags.Visible);
        m_noButton.Enabled = HasFlag(noFlags, ButtonFlags.Enabled);

        if (yesFlags == ButtonFlags.Unchanged)
        {
            yesFlags = noFlags;
        }

        m_yesButton.Visible = HasFlag(yesFlags, ButtonFlags.Visible);
        m_yesButton.Enabled = HasFlag(yesFlags, ButtonFlags.Enabled);
        m_okButton.Visible = HasFlag(okFlags, ButtonFlags.Visible);
        m_okButton.Enabled = HasFlag(okFlags, ButtonFlags.Enabled);
    }

    /// <summary>
    /// Leaves Marquee style first, because a marquee bar does not display Value. The clamp keeps
    /// Value within 0 to 100, since ProgressBar throws outside its range: 130 becomes 100 and -5
    /// becomes 0.
    /// </summary>
    private void SetProgress(int percent)
    {
        try
        {
            if (m_progressBar.InvokeRequired)
            {
                SetProgressHandler handler = new SetProgressHandler(SetProgress);
                this.Invoke(handler, new object[] { percent });
            }
            else
            {
                if (m_progressBar.Style != ProgressBarStyle.Blocks)
                {
                    m_progressBar.Style = ProgressBarStyle.Blocks;
                }

                if (percent < 0)
                {
                    percent = 0;
                }
                else if (percent > 100)
                {
                    percent = 100;
                }

                m_progressBar.Value = percent;
            }
        }
        catch (Exception ex)
        {
            GupLogger.LogException(ex, true, false);
        }
    }

    /// <summary>
    /// A request to show is overridden while m_worker.runHidden is true. ShowInTaskbar follows the
    /// final decision.
    /// </summary>
    private void SetVisibility(bool show)
    {
        show = show && !m_worker.runHidden;
        if (show)
        {
            base.Show();
            this.Focus();
            this.Cursor = Cursors.WaitCursor;
            m_messageText.Cursor = Cursors.WaitCursor;
        }
        else
        {
            this.Hide();
        }

        ShowInTaskbar = show;
    }

    /// <summary>
    /// Returns at once when the new text equals the whole current text, so the title and icon are
    /// then not updated either. Icon values the switch does not list keep the current image.
    /// </summary>
    private void UpdateStatus(string title, string text, BackgroundTask.StatusIcon icon, bool clear, bool replaceLast)
    {
        if (m_messageText.Text == text)
        {
            return;
        }

        if (m_messageText.InvokeRequired)
        {
            try
            {
                UpdateStatusHandler handler = new UpdateStatusHandler(UpdateStatus);
                this.Invoke(handler, new object[] { title, text, icon, clear, replaceLast });
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex, true, false);
            }
        }
        else
        {
            switch (icon)
            {
                case BackgroundTask.StatusIcon.Default:
                    m_statusImage.Image = AppResources.aiy();
                    break;
                case BackgroundTask.StatusIcon.Download:
                    m_statusImage.Image = AppResources.aiw();
                    break;
                case BackgroundTask.StatusIcon.Error:
                    m_statusImage.Image = AppResources.aix();
                    break;
                case BackgroundTask.StatusIcon.LicMgr:
                    m_statusImage.Image = AppResources.aiz();
                    break;
                case BackgroundTask.StatusIcon.Okay:
                    m_statusImage.Image = AppResources.aja();
                    break;
                case BackgroundTask.StatusIcon.DownloadSearch:
                    m_statusImage.Image = AppResources.ajb();
                    break;
            }

            // Any negative icon value hides the picture.
            m_statusImage.Visible = (int)icon > -1;

            // replaceLast overrides clear, so replacing a line never wipes the earlier ones.
            if (replaceLast)
            {
                clear = false;
            }

            if (clear)
            {
                m_messageText.Text = string.Empty;
            }

            // Only the part before the first '=' is shown, so the title "Decrypt=3" displays
            // "Decrypt".
            string[] titleParts = title.Split(new char[] { '=' }, 2);
            if (titleParts.Length >= 1)
            {
                m_titleLabel.Visible = true;
                m_titleLabel.Text = titleParts[0];
            }
            else
            {
                m_titleLabel.Visible = true;
            }

            // No separator is added here, so any line break must already be in text.
            if (!replaceLast)
            {
                m_messageText.Text += text;
                return;
            }

            // An empty box has no last line to replace, so the text is appended instead.
            if (m_messageText.Lines == null || m_messageText.Lines.Length == 0)
            {
                m_messageText.Text += text;
                return;
            }

            // Drops the last line and adds text in its place: the lines "a", "b" with text "c"
            // become "a", "c".
            List<string> lines = new List<string>(m_messageText.Lines);
            lines.RemoveAt(m_messageText.Lines.Length - 1);
            lines.Add(text);
            m_messageText.Lines = lines.ToArray();
        }
    }

    /// <summary>
    /// Yes and No start enabled and OK hidden. After a No click, the answer goes to the state and
    /// is cleared so it is not reused. Then OK is left visible but disabled, Yes and No are hidden,
    /// and the window hides.
    /// </summary>
    private void HandleRunning(object sender, ref BackgroundTask.TaskState state)
    {
        SetButtons(ButtonFlags.VisibleEnabled, ButtonFlags.None, ButtonFlags.Unchanged);
        UpdateStatus(state.GetTitle(), state.GetText(), state.GetIcon(), true, false);

        bool cancelled = m_dialogResult == DialogResult.No;
        if (cancelled)
        {
            state.SetAnswer(m_dialogResult);
            m_dialogResult = DialogResult.None;
            SetButtons(ButtonFlags.None, ButtonFlags.Visible, ButtonFlags.Unchanged);
        }

        SetVisibility(!cancelled);
    }

    /// <summary>
    /// Only OK is shown and enabled. Once OK was clicked, the answer is handed over and cleared, OK
    /// is disabled and the window hides.
    /// </summary>
    private void HandleAcknowledge(object sender, ref BackgroundTask.TaskState state)
    {
        SetButtons(ButtonFlags.None, ButtonFlags.VisibleEnabled, ButtonFlags.Unchanged);
        UpdateStatus(state.GetTitle(), state.GetText(), state.GetIcon(), true, false);

        bool acknowledged = m_dialogResult == DialogResult.OK;
        if (acknowledged)
        {
            state.SetAnswer(m_dialogResult);
            m_dialogResult = DialogResult.None;
            SetButtons(ButtonFlags.None, ButtonFlags.Visible, ButtonFlags.Unchanged);
        }

        SetVisibility(!acknowledged);
    }

    /// <summary>
    /// A Yes or No click is the answer. With no answer yet or with Yes the window stays shown, and
    /// with No it hides. After an answer, Yes and No stay visible but disabled.
    /// </summary>
    private void HandleQuestion(object sender, ref BackgroundTask.TaskState state)
    {
        UpdateStatus(state.GetTitle(), state.GetText(), state.GetIcon(), true, false);
        SetButtons(ButtonFlags.VisibleEnabled, ButtonFlags.None, ButtonFlags.Unchanged);

        bool answered = m_dialogResult == DialogResult.Yes || m_dialogResult == DialogResult.No;
        bool show = m_dialogResult == DialogResult.Yes || !answered;
        if (answered)
        {
            state.SetAnswer(m_dialogResult);
            m_dialogResult = DialogResult.None;
            SetButtons(ButtonFlags.Visible, ButtonFlags.None, ButtonFlags.Unchanged);
        }

        SetVisibility(show);
    }

    /// <summary>
    /// RestartTimerIfPending runs in finally, so it is called even when RunQueued throws. Such an
    /// exception is logged, not rethrown.
    /// </summary>
    private void OnTimerTick(object sender, EventArgs e)
    {
        try
        {
            Timer timer = sender as Timer;
            if (timer != null)
            {
                timer.Stop();
            }

            m_worker.RunQueued();
        }
        catch (Exception ex)
        {
            GupLogger.LogException(ex, true, false);
        }
        finally
        {
            m_worker.RestartTimerIfPending();
        }
    }

    /// <summary>
    /// OK, Yes and No carry the int Tags 1, 2 and 3 set in InitializeComponent, which are unboxed
    /// here. A sender that is not a Button counts as tag 0 and clears the answer.
    /// </summary>
    private void OnButtonClick(object sender, EventArgs e)
    {
        int tag = 0;
        Button button = sender as Button;
        if (button != null)
        {
            tag = (int)button.Tag;
        }

        switch (tag)
        {
            case 1:
                m_dialogResult = DialogResult.OK;
                break;

            case 2:
                m_dialogResult = DialogResult.Yes;
                GupLogger.LogString(StringTable.jp(951974737), GupLogger.EGupLogType.Info, false, false, null);

                // Unless bmh(true) holds, Yes is refused when the trial or usage has expired or
                // bml() is zero or less. The answer is then withdrawn, the expiry dialog is shown
                // modally, and the return leaves the question open.
                LicenseManager license = LicenseManager.bls(null, false, true);
                bool trialExpired;
                LicenseManager.bnb(out trialExpired, null, false);
                bool usageExpired = license.bnc();

                if (!LicenseManager.bmh(true))
                {
                    if (trialExpired | usageExpired || LicenseManager.bml() <= 0)
                    {
                        m_dialogResult = DialogResult.None;

                        LicenseExpired.E_ExpireType expireType = LicenseExpired.E_ExpireType.SubscriptionExpired;
                        // Trial takes precedence over usage, and subscription is the fallback:
                        // with both trial and usage expired, the dialog shows TrialExpired.
                        if (trialExpired)
                        {
                            expireType = LicenseExpired.E_ExpireType.TrialExpired;
                        }
                        else if (usageExpired)
                        {
                            expireType = LicenseExpired.E_ExpireType.UsageExpired;
                        }

                        LicenseExpired expiredDialog = new LicenseExpired(expireType, false);
                        expiredDialog.ShowDialog(new ParentWin32Window());
                        return;
                    }
                }
                break;

            case 3:
                m_dialogResult = DialogResult.No;
                GupLogger.LogString(StringTable.jp(951974782), GupLogger.EGupLogType.Info, false, false, null);
                break;

            default:
                m_dialogResult = DialogResult.None;
                break;
        }

        SetVisibility(tag == 2);

        // The buttons stay visible but disabled, so a second click cannot change the answer before
        // the next state handler sets them again. After OK only OK shows; after Yes or No, both
        // Yes and No show.
        ButtonFlags okFlags = m_dialogResult == DialogResult.OK ? ButtonFlags.Visible : ButtonFlags.None;
        ButtonFlags noFlags = m_dialogResult == DialogResult.OK ? ButtonFlags.None : ButtonFlags.Visible;
        SetButtons(noFlags, okFlags, ButtonFlags.Unchanged);

        // While the worker is busy, the answer waits in m_dialogResult for the next state handler.
        if (!m_worker.IsBusy && m_dialogResult != DialogResult.None)
        {
            m_worker.RaiseStateAgain(100);
        }
    }

    private bool IsFormUsable()
    {
        return this.IsHandleCreated && !this.IsDisposed;
    }

    /// <summary>
    /// Does nothing once the form is unusable, because Invoke would fail. Otherwise
    /// RaiseStateAgain(-1) runs on the UI thread and the wait cursor is removed.
    /// </summary>
    private void OnWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
        if (!IsFormUsable())
        {
            return;
        }

        try
        {
            this.Invoke(new MethodInvoker(() =>
            {
                if (sender is BackgroundTask)
                {
                    (sender as BackgroundTask).RaiseStateAgain(-1);
                }
            }));
        }
        catch (Exception ex)
        {
            GupLogger.LogException(ex, true, false);
        }

        ResetCursor();
    }

    /// <summary>
    /// Reset and Done both use the acknowledge layout and differ only in the bar value, 0 or 100.
    /// </summary>
    private void OnStateReset(object sender, ref BackgroundTask.TaskState state)
    {
        m_progressBar.Style = ProgressBarStyle.Blocks;
        m_progressBar.Value = 0;
        HandleAcknowledge(sender, ref state);
    }

    private void OnStateRunning(object sender, ref BackgroundTask.TaskState state)
    {
        m_progressBar.Style = ProgressBarStyle.Marquee;
        m_progressBar.Value = 100;
        HandleRunning(sender, ref state);
    }

    private void OnStateDone(object sender, ref BackgroundTask.TaskState state)
    {
        m_progressBar.Style = ProgressBarStyle.Blocks;
        m_progressBar.Value = 100;
        HandleAcknowledge(sender, ref state);
    }

    private void OnStateQuestion(object sender, ref BackgroundTask.TaskState state)
    {
        m_progressBar.Style = ProgressBarStyle.Blocks;
        m_progressBar.Value = 0;
        HandleQuestion(sender, ref state);

        // Only one notification exists at a time, because m_notification is cleared only in
        // OnNotificationPropertyChanged. A notification is raised only while the window is hidden
        // and IsRunHidden() is true.
        if (!this.Visible && m_notification == null && m_worker.IsRunHidden())
        {
            m_notification = new ExpiryNotification(state);
            m_notification.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnNotificationPropertyChanged);
            Belviren.GPG4O.Main.GUIProxy.Instance.NotficationController.Add(m_notification, NotificationAction.EActionType.Custom, null);
        }
    }

    /// <summary>
    /// Answers Yes without waiting for a click, discards any stored click, and keeps the window
    /// hidden.
    /// </summary>
    private void OnStateAutoConfirm(object sender, ref BackgroundTask.TaskState state)
    {
        UpdateStatus(state.GetTitle(), state.GetText(), state.GetIcon(), true, false);
        SetButtons(ButtonFlags.Visible, ButtonFlags.None, ButtonFlags.Unchanged);
        m_dialogResult = DialogResult.None;
        state.SetAnswer(DialogResult.Yes);
        m_progressBar.Style = ProgressBarStyle.Marquee;
        SetVisibility(false);
    }

    /// <summary>
    /// Starts hidden. With the Automatic setting, the first load queues Decrypt with 10000 in the
    /// argument where Start passes its millisecond delay.
    /// </summary>
    private void ProgressDialog_Load(object sender, EventArgs e)
    {
        SetVisibility(false);
        SetButtons(ButtonFlags.None, ButtonFlags.None, ButtonFlags.Unchanged);

        if ((ConfigSetting)Belviren.GPG4O.Main.Environment.Config.UpdateCheckMode() == ConfigSetting.Automatic && !s_delayedStartDone)
        {
            m_worker.Queue(BackgroundTask.TaskCommand.Decrypt, 10000, true, true);
            s_delayedStartDone = true;
        }
    }

    /// <summary>
    /// Handles only the two property names looked up in StringTable. The first clears runHidden and
    /// shows the window. The second records No while the window is hidden and calls
    /// RaiseStateAgain(100) when the worker is idle. Either one ends the subscription and clears
    /// m_notification so a new notification can be raised; other names keep listening.
    /// </summary>
    private void OnNotificationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        bool handled = false;

        if (e.PropertyName == StringTable.jp(951931270))
        {
            handled = true;
            m_worker.runHidden = false;
            SetVisibility(true);
        }
        else if (e.PropertyName == StringTable.jp(951931124))
        {
            handled = true;
            if (!this.Visible)
            {
                m_dialogResult = DialogResult.No;
                if (!m_worker.IsBusy)
                {
                    m_worker.RaiseStateAgain(100);
                }
            }
        }

        if (handled && m_notification != null)
        {
            m_notification.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnNotificationPropertyChanged);
            m_notification = null;
        }
    }

    #endregion Private Methods

    #region Protected Methods

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion Protected Methods

    #region Designer

    /// <summary>
    /// Closing is always cancelled and only hides the window. When IsQuestionOpen() is true,
    /// GetTimer() is stopped and Resume is queued with 10000. OK is both the Accept and the Cancel
    /// button, so Enter and Escape click it.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDialog));
        this.m_messageText = new TextBox();
        this.m_yesButton = new Button();
        this.m_noButton = new Button();
        this.m_okButton = new Button();
        this.m_progressBar = new ProgressBar();
        this.m_titleLabel = new Label();
        this.m_statusImage = new PictureBox();
        this.m_layout = new TableLayoutPanel();
        ((System.ComponentModel.ISupportInitialize)this.m_statusImage).BeginInit();
        this.m_layout.SuspendLayout();
        this.SuspendLayout();

        resources.ApplyResources(this.m_messageText, StringTable.jp(951974693));
        this.m_messageText.BackColor = Color.White;
        this.m_layout.SetColumnSpan(this.m_messageText, 5);
        this.m_messageText.Name = StringTable.jp(951974693);
        this.m_messageText.ReadOnly = true;
        this.m_messageText.TabStop = false;

        resources.ApplyResources(this.m_yesButton, StringTable.jp(951974697));
        this.m_yesButton.Name = StringTable.jp(951974697);
        this.m_yesButton.Tag = 2;
        this.m_yesButton.UseVisualStyleBackColor = true;
        this.m_yesButton.Click += new EventHandler(OnButtonClick);

        resources.ApplyResources(this.m_noButton, StringTable.jp(951974718));
        this.m_noButton.Name = StringTable.jp(951974718);
        this.m_noButton.Tag = 3;
        this.m_noButton.UseVisualStyleBackColor = true;
        this.m_noButton.Click += new EventHandler(OnButtonClick);

        resources.ApplyResources(this.m_okButton, StringTable.jp(951960772));
        this.m_okButton.DialogResult = DialogResult.Cancel;
        this.m_okButton.Name = StringTable.jp(951960772);
        this.m_okButton.Tag = 1;
        this.m_okButton.UseVisualStyleBackColor = true;
        this.m_okButton.Click += new EventHandler(OnButtonClick);

        resources.ApplyResources(this.m_progressBar, StringTable.jp(951960778));
        this.m_layout.SetColumnSpan(this.m_progressBar, 2);
        this.m_progressBar.MarqueeAnimationSpeed = 10;
        this.m_progressBar.Name = StringTable.jp(951960778);
        this.m_progressBar.Step = 30;

        this.m_layout.SetColumnSpan(this.m_titleLabel, 4);
        resources.ApplyResources(this.m_titleLabel, StringTable.jp(951960792));
        this.m_titleLabel.Name = StringTable.jp(951960792);

        resources.ApplyResources(this.m_statusImage, StringTable.jp(951960809));
        this.m_statusImage.Name = StringTable.jp(951960809);
        this.m_statusImage.TabStop = false;

        resources.ApplyResources(this.m_layout, StringTable.jp(951942173));
        this.m_layout.Controls.Add(this.m_statusImage, 0, 0);
        this.m_layout.Controls.Add(this.m_okButton, 4, 2);
        this.m_layout.Controls.Add(this.m_progressBar, 0, 2);
        this.m_layout.Controls.Add(this.m_noButton, 3, 2);
        this.m_layout.Controls.Add(this.m_titleLabel, 1, 0);
        this.m_layout.Controls.Add(this.m_yesButton, 2, 2);
        this.m_layout.Controls.Add(this.m_messageText, 0, 1);
        this.m_layout.Name = StringTable.jp(951942173);

        this.AcceptButton = this.m_okButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.m_okButton;
        this.Controls.Add(this.m_layout);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.jp(951960830);
        this.FormClosing += (sender, e) =>
        {
            if (m_worker.IsQuestionOpen())
            {
                m_worker.GetTimer().Stop();
                m_worker.Queue(BackgroundTask.TaskCommand.Resume, 10000, false, false);
            }

            e.Cancel = true;
            SetVisibility(false);
        };
        this.Load += new EventHandler(ProgressDialog_Load);
        ((System.ComponentModel.ISupportInitialize)this.m_statusImage).EndInit();
        this.m_layout.ResumeLayout(false);
        this.m_layout.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion Designer
}
