namespace Belviren.OLKernel.EventWrapper
{
using System;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// An Async Task Event wrapper enqueus its handler as a non-blocking task, so the event won't block outlook.
/// </summary>
public class AyncTaskEventWrapper : TimerEventWrapper
{
    private Task _task;
    private bool _success = false;
    private bool _canceled = false;

    private WrapperEventHandler<ItemEventWrapper> _evSuccessHandler;
    private WrapperEventHandler<ItemEventWrapper> _evCanceledHandler;
    private WrapperEventHandlerWithItem<ItemEventWrapper> _evErrorHandler;
    private WrapperEventHandler<ItemEventWrapper> _evFinallyHandler;

    private CancellationTokenSource cts = new CancellationTokenSource();

    /// <summary>
    /// Starts the task handler on a worker thread; when it ends, the success, cancel or error handler and
    /// then the finally handler run through the timer on the UI thread.
    /// </summary>
    public AyncTaskEventWrapper(object item, string asyncWrapperName,
                                WrapperEventHandlerBool<ItemEventWrapper> evTaskHandler,
                                WrapperEventHandler<ItemEventWrapper> evSuccessHandler,
                                WrapperEventHandler<ItemEventWrapper> evCancelHandler,
                                WrapperEventHandlerWithItem<ItemEventWrapper> evErrorHandler,
                                WrapperEventHandler<ItemEventWrapper> evTaskFinallyHandler)
        : base(item, TaskResultHandler, 0, false)
    {
        this.AdditionalName = asyncWrapperName;
        this._evSuccessHandler = evSuccessHandler;
        this._evCanceledHandler = evCancelHandler;
        this._evErrorHandler = evErrorHandler;
        this._evFinallyHandler = evTaskFinallyHandler;
        this._task = Task.Factory.StartNew(() => this.TaskWorker(evTaskHandler));
    }

    /// <summary>
    /// Returns whether the task is completed successfull
    /// </summary>
    public bool Success
    {
        get
        {
            return this._success && !this._canceled;
        }
    }

    /// <summary>
    /// Returns whether the task is canceled
    /// </summary>
    public bool Canceled
    {
        get
        {
            return this._canceled;
        }
    }

    /// <summary>
    /// Returns whether the task is completed errorful
    /// </summary>
    public bool Error
    {
        get
        {
            return !this._success && !this._canceled;
        }
    }

    public void Cancel()
    {
        this.cts.Cancel();
    }

    /// <summary>
    /// Wrapper handler when used as TaskResultHandler
    /// </summary>
    /// <param name="ewrapper">The event wrapper form where this handler is triggered</param>
    protected static void TaskResultHandler(ItemEventWrapper wrapper)
    {
        if (wrapper is AyncTaskEventWrapper aewrapper)
        {
            if (aewrapper.Canceled)
            {
                aewrapper.ExecFinallyHandler("AfterTaskCancel", aewrapper._evCanceledHandler);
            }
            else if (aewrapper.Success)
            {
                aewrapper.ExecFinallyHandler("AfterTaskSuccess", aewrapper._evSuccessHandler);
            }
            else
            {
                aewrapper.ExecFinallyHandler("AfterTaskError", aewrapper._evErrorHandler, null);
            }
        }
    }

    protected void ExecFinallyHandler(string eventDecription, WrapperEventHandler<ItemEventWrapper> execHandler)
    {
        this.ExecEventHelper(eventDecription,
            () =>
                {
                    execHandler?.Invoke(this);
                    this._evFinallyHandler?.Invoke(this);
                    return;
                });
    }

    protected void ExecFinallyHandler(string eventDecription, WrapperEventHandlerWithItem<ItemEventWrapper> execHandler, object item)
    {
        this.ExecEventHelper(eventDecription,
            () =>
                {
                    execHandler?.Invoke(this, item);
                    this._evFinallyHandler?.Invoke(this);
                    return;
                });
    }

    protected void TaskWorker(WrapperEventHandlerBool<ItemEventWrapper> evTaskHandler)
    {
        var tcs = new TaskCompletionSource<decimal>();

        // Register with the CancellationToken that cancels
        // the TaskCompletionSource when cancelation is requested.
        this.cts.Token.Register(() => tcs.TrySetCanceled());

        // Create and start a task to call the EventHandler with worktime TimeSpan
        Task taskWork =
            Task.Factory.StartNew(
                () =>
                {
                    this._success = false;
                    if (evTaskHandler != null)
                        this._success = this.ExecEventHelper(
                            "executing async worker task",
                            () =>
                            {
                                return evTaskHandler(this);
                            });
                });

        // Wait for either the event handler task, or a canceled task. The latter provides us the opportunity
        // to abort waiting for the event handler.
        int whichIndex = Task.WaitAny(new Task[] { tcs.Task, taskWork });

        this._canceled = whichIndex == 0;

        // trigger TaskResultHandler with very short time
        this.EventTimer.Interval = 1;
        this.EventTimer.Start();
    }

    public override void Dispose()
    {
        if (this.DisposeAllowed)
        {
            base.Dispose();
        }
    }
}
}
