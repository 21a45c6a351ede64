/*
 * The update task behind the update window (ProgressDialog). A command is queued with Queue and
 * runs after its delay from the task's timer (RunQueued on the tick); the work runs on the worker
 * thread and reports states, which the window shows through the handlers registered with
 * SetRunningHandler, SetResetHandler, SetQuestionHandler, SetAutoConfirmHandler and
 * SetDoneHandler, the last state when the work ends. RaiseStateAgain passes the current state,
 * with the user's answer, to its handler again; an answer given to the done state makes the task
 * idle.
 * Updates are part of the licence: without a licence that covers updates the task ends at the
 * licence step and the update server is not asked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed class BackgroundTask : BackgroundWorker
{
    internal enum StatusIcon
    {
        Default,
        Download,
        DownloadSearch,
        Error,
        LicMgr,
        Okay
    }

    internal enum TaskQuery
    {
        Decrypt
    }

    internal enum TaskCommand
    {
        Decrypt,
        Resume
    }

    internal enum Step
    {
        Reset,
        Running,
        Question,
        AutoConfirm,
        Done
    }

    /// <summary>
    /// A state shown by the window: step, title, text and icon, and the user's answer.
    /// </summary>
    internal struct TaskState
    {
        internal Step step;
        private readonly string title;
        private readonly string text;
        private readonly StatusIcon icon;
        internal DialogResult answer;

        internal TaskState(Step step, string title, string text, StatusIcon icon)
        {
            this.step = step;
            this.title = title;
            this.text = text;
            this.icon = icon;
            answer = DialogResult.None;
        }

        internal string GetTitle() => title;

        internal string GetText() => text;

        internal StatusIcon GetIcon() => icon;

        internal void SetAnswer(DialogResult result) => answer = result;
    }

    internal delegate void StateHandler(object sender, ref TaskState state);

    private readonly StateHandler[] handlers = new StateHandler[5];

    private readonly Timer timer = new Timer();

    private TaskState current = new TaskState(Step.Reset, string.Empty, string.Empty, StatusIcon.Default);

    private TaskCommand? pending;

    /// <summary>
    /// While true the task runs hidden: the window is not shown.
    /// </summary>
    internal bool runHidden;

    internal BackgroundTask(EventHandler timerTick)
    {
        WorkerReportsProgress = true;
        timer.Tick += timerTick;
    }

    internal void SetRunningHandler(StateHandler handler) => handlers[(int)Step.Running] = handler;

    internal void SetResetHandler(StateHandler handler) => handlers[(int)Step.Reset] = handler;

    internal void SetQuestionHandler(StateHandler handler) => handlers[(int)Step.Question] = handler;

    internal void SetAutoConfirmHandler(StateHandler handler) => handlers[(int)Step.AutoConfirm] = handler;

    internal void SetDoneHandler(StateHandler handler) => handlers[(int)Step.Done] = handler;

    internal Timer GetTimer() => timer;

    /// <summary>
    /// Whether the task is idle, so the query's command can be queued.
    /// </summary>
    internal bool CanQueue(TaskQuery query) => !IsBusy && pending == null && current.step == Step.Reset;

    /// <summary>
    /// A question is open: closing the window asks it again later.
    /// </summary>
    internal bool IsQuestionOpen() => current.step == Step.Question;

    /// <summary>
    /// A question of a hidden run may be shown as a notification.
    /// </summary>
    internal bool IsRunHidden() => runHidden;

    /// <summary>
    /// Queues a command after the delay; restart begins at the first step, hidden runs without
    /// showing the window.
    /// </summary>
    internal void Queue(TaskCommand command, int delay, bool restart, bool hidden)
    {
        if (restart)
        {
            current = new TaskState(Step.Reset, string.Empty, string.Empty, StatusIcon.Default);
        }
        runHidden = hidden;
        pending = command;
        timer.Stop();
        timer.Interval = Math.Max(delay, 1);
        timer.Start();
    }

    /// <summary>
    /// Runs the queued command (timer tick).
    /// </summary>
    internal void RunQueued()
    {
        if (pending != null && !IsBusy)
        {
            TaskCommand command = pending.Value;
            pending = null;
            RunWorkerAsync(command);
        }
    }

    /// <summary>
    /// After a tick: a command that could not run yet waits for the next one.
    /// </summary>
    internal void RestartTimerIfPending()
    {
        if (pending != null)
        {
            timer.Start();
        }
    }

    /// <summary>
    /// Hands the current state to its handler again with the progress; an answer to the done
    /// state ends the run.
    /// </summary>
    internal void RaiseStateAgain(int progress)
    {
        Raise();
        if (current.step == Step.Done && current.answer != DialogResult.None)
        {
            current = new TaskState(Step.Reset, string.Empty, string.Empty, StatusIcon.Default);
        }
    }

    private void Raise()
    {
        handlers[(int)current.step]?.Invoke(this, ref current);
    }

    protected override void OnDoWork(DoWorkEventArgs e)
    {
        ReportProgress(0, new TaskState(Step.Running, AppResources.ProductName(), AppResources.UpdateSearching(), StatusIcon.DownloadSearch));
        if (!LicenseManager.bls(null, false, true).bmf(Belviren.GPG4O.Main.MainTools.GetStartTime()))
        {
            e.Result = new TaskState(Step.Done, AppResources.ProductName(), AppResources.UpdateNeedsLicense(), StatusIcon.LicMgr);
            return;
        }
        e.Result = new TaskState(Step.Done, AppResources.ProductName(), AppResources.UpdateServerUnavailable(), StatusIcon.Error);
    }

    protected override void OnProgressChanged(ProgressChangedEventArgs e)
    {
        if (e.UserState is TaskState state)
        {
            current = state;
            Raise();
        }
        base.OnProgressChanged(e);
    }

    protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            Belviren.Tools.Logging.GupLogger.LogException(e.Error);
            current = new TaskState(Step.Done, AppResources.ProductName(), e.Error.Message, StatusIcon.Error);
        }
        else if (e.Result is TaskState state)
        {
            current = state;
        }
        Raise();
        base.OnRunWorkerCompleted(e);
    }
}
