/*
 * Runs the event logic of a mail being composed and keeps the send options processor in step with
 * it. Watchers on To, Subject and SendUsingAccount, plus a timer that ticks every 1000 ms, forward
 * recipient, subject, sender and S/MIME state to that processor. Recipient changes are debounced
 * through a per-wrapper delay timer stored in the wrapper's data. OnSendProcessStarted drops the
 * watchers and stops the timer for the duration of a send. OnSendProcessFailed restores both, so
 * the two calls are meant to be paired. Handle exposes _sendWndHandle so the logic can serve as
 * the owner window of dialogs.
 */
namespace Belviren.OLCryptoEngine.EventLogic;

using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.OutlookCommon;
using Belviren.OLKernel;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel.EventWrapper;

using static Belviren.OLCryptoEngine.Environment;

using Belviren.OLCryptoEngine.SendOptionsProcessing;

using Microsoft.Office.Interop.Outlook;

using System;
using Timer = System.Windows.Forms.Timer;

public partial class ComposeEventLogicBase
  : Belviren.OLKernel.EventLogic.EventLogicBase<IMailItemLayer>,
    System.Windows.Forms.IWin32Window,
    IComposeEventLogicBase
{
    protected ComposeEventLogicBase(
      OlAbstractLayer parent,
      ItemEvents_10_Event olItem,
      object extraItem)
      : base(parent, olItem, extraItem)
    {
        // The handle starts as zero, so Handle reports no window until the field is assigned.
        _sendWndHandle = System.IntPtr.Zero;
    }

    public override void Dispose()
    {
        // Property watchers and their delay timers are released before the pane is hidden and the
        // base class tears down its registered wrappers.
        FreePropertyChangedWrapper();

        GUIProxy.HideExtraPane(_extraPane);
        _extraPane = null;

        base.Dispose();
    }

    protected override void InitializeEventLogic(
      ItemEvents_10_Event olItem,
      object extraItem)
    {
        // The timer is created and registered only once, so repeated initialisation reuses it and
        // only restarts it.
        if (_refreshSMimeTimer == null)
        {
            _refreshSMimeTimer = EventFactory.GetTimerEvent_(olItem, OnRefreshSMimeTimerEvent, 1000, true);
            RegisterWrapper(_refreshSMimeTimer);
        }

        _refreshSMimeTimer.Start();

        // This call first frees any existing watchers, so calling initialisation twice does not
        // register duplicate property wrappers.
        InitPropertyChangedWrapper();
    }

    public nint Handle => _sendWndHandle;

    /// <summary>
    /// Pushes the current S/MIME encrypt and sign states to the send options processor. The flag is
    /// true for periodic timer refreshes and false for the final push at send start.
    /// </summary>
    void DoAfterMailboxChange(bool isRefreshMail)
    {
        var mailItem = this.Layer as MailItemLayer;
        // The logic applies only to a MailItemLayer that is a compose mail; read mails and other
        // layers are ignored.
        if (mailItem == null || !mailItem.IsComposeMail)
        {
            return;
        }

        //Options
        SendOptionsProcessor optionsProcessor = this.Layer.GetItemProcessor<SendOptionsProcessor>(true);
        optionsProcessor.SendOptionsSMimeChanged(mailItem.SMimeEncryptState,
                                         mailItem.SMimeSignState,
                                         isRefreshMail);
    }
    void OnRefreshSMimeTimerEvent(ItemEventWrapper wrapper)
    {
        DoAfterMailboxChange(true);
    }

    /// <summary>
    /// Registers one ItemPropertyChanged wrapper that watches a single property on the underlying
    /// item.
    /// </summary>
    void RegisterEventitem(ItemEvents10HandlerWithItem fnProperty, string propertyName, int delayTime)
    {
        // If the layer is not an OlAbstractLayer, the failure is logged and nothing is registered.
        if (!(this.Layer is OlAbstractLayer meLayer))
        {
            GupLogger.LogString("RegisterEventitem, incorrect Layer !", GupLogger.EGupLogType.Error);
            return;
        }

        var refItem = EventFactory.GetItemEvent<ItemPropertyChanged>(
            meLayer.Item as ItemEvents_10_Event, fnProperty);
        refItem.WatchProperties.Add(propertyName);

        // A delay of zero or less leaves the wrapper's default delay untouched. For example, "To"
        // and "Subject" pass 0, while "SendUsingAccount" sets 20.
        if (delayTime > 0)
        {
            refItem.DelayTime = delayTime;
        }

        RegisterWrapper(refItem);
    }

    /// <summary>
    /// Stops and disposes the debounce timer on the wrapper that GetWrapper returns. It then
    /// removes every ItemPropertyChanged wrapper, looping until RemoveWrapper reports that none is
    /// left.
    /// </summary>
    public void FreePropertyChangedWrapper()
    {
        var itemWrapper = GetWrapper<ItemPropertyChanged>();
        if (itemWrapper is ItemPropertyChanged propertyChangedWrapper)
        {
            StopDelayTimer(propertyChangedWrapper, true);
            while (RemoveWrapper<ItemPropertyChanged>())
            {
                // No operation
            }
        }
    }

    protected void InitPropertyChangedWrapper()
    {
        this.FreePropertyChangedWrapper();

        // E-Mail: recipients of "To:" field changed → trigger check
        RegisterEventitem(ItemPropertyChangedTo, "To", 0);
        // E-Mail: subject changed → trigger check
        RegisterEventitem(ItemPropertyChangedSubject, "Subject", 0);
        // E-Mail: sender changed → trigger check
        RegisterEventitem(ItemPropertyChangedSendOnName, "SendUsingAccount", 20);
    }

    /// <summary>
    /// Lazily creates one WinForms timer per wrapper, keeps it in the wrapper's data under
    /// DelayTimer, and starts it. Returns whether a timer is now available.
    /// </summary>
    bool StartDelayTimer(ItemEvents10EventWrapper wrapper)
    {
        // A user may change the recipients multiple times in quick succession;
        // however, we only react after a certain time frame is finished.

        var timer = wrapper.GetData<Timer>(EventHelpers.DelayTimer, null);
        if (timer == null)
        {
            wrapper.AddData(EventHelpers.DelayTimer, new Timer());
            timer = wrapper.GetData<Timer>(EventHelpers.DelayTimer, null);
            // With a 30 ms interval, a burst of recipient edits that arrive less than 30 ms apart
            // produces one check. Each edit stops and restarts the countdown through
            // ItemPropertyChangedTo.
            timer.Interval = 30;
            timer.Tick += OnDelayedCheck;
        }

        timer?.Start();

        return timer != null;
    }

    /// <summary>
    /// With removeData false, the timer is only paused and kept for reuse. With true, it is also
    /// dropped from the wrapper data and disposed.
    /// </summary>
    void StopDelayTimer(ItemEvents10EventWrapper wrapper, bool removeData)
    {
        var timer = wrapper.GetData<Timer>(EventHelpers.DelayTimer, null);
        if (timer != null)
        {
            timer.Stop();
            if (removeData)
            {
                wrapper.RemoveData(EventHelpers.DelayTimer);
                timer.Dispose();
            }
        }
    }

    void OnDelayedCheck(object sender, EventArgs e)
    {
        // Stopping the timer here makes each debounced burst trigger exactly one check instead of
        // a repeating tick.
        if (sender is Timer timer)
        {
            timer.Stop();
        }

        // The recipient list is refreshed before the processor reads it. Each resolved recipient's
        // name and address is then logged.
        if (this.Layer is not null)
        {
            // oops have to refresh manually
            this.Layer.Recipients.RefreshRecipients();
            // refresh also the Options pane
            SendOptionsProcessor optionsProcessor = this.Layer.GetItemProcessor<SendOptionsProcessor>(true);
            optionsProcessor.OnRecipientsChanged(this.Layer.Recipients);
            // log the email-addresses or names
            foreach (var rec in this.Layer.Recipients)
            {
                LogEvent.LogString(this.Layer, "Com-Notify", rec.Name, rec.Address);
            }
        }
    }

    protected void ItemPropertyChangedTo(ItemEvents10EventWrapper wrapper, object property)
    {
        LogEvent.LogString(this.Layer, "Com-Notify", property as string, string.Empty);

        // Stop followed by Start restarts the 30 ms countdown, which is the debounce.
        StopDelayTimer(wrapper, false);
        StartDelayTimer(wrapper);
    }

    protected void ItemPropertyChangedSubject(ItemEvents10EventWrapper wrapper, object property)
    {
        LogEvent.LogString(this.Layer, "Com-Notify", property as string, string.Empty);

        SendOptionsProcessor optionsProcessor = this.Layer.GetItemProcessor<SendOptionsProcessor>(true);
        optionsProcessor.OnSubjectChange(this.Layer.Subject);
    }

    protected void ItemPropertyChangedSendOnName(ItemEvents10EventWrapper wrapper, object property)
    {
        LogEvent.LogString(this.Layer, "Com-Notify", property as string, string.Empty);

        SendOptionsProcessor optionsProcessor = this.Layer.GetItemProcessor<SendOptionsProcessor>(true);

        // If the item has no explicit sender address (null or empty), the SMTP address of the
        // active account is used as the From address.
        var fromAddr = string.IsNullOrEmpty(this.Layer.SenderMailAddress) ?
                                        Layer.SmtpAddressActiveAccount :
                                        this.Layer.SenderMailAddress;

        optionsProcessor.OnSendFromChanged(fromAddr);
    }

    /// <summary>
    /// Needs InitializeEventLogic to have run first, because the refresh timer is created there.
    /// The watchers are removed so that property changes made during sending do not re-trigger
    /// checks.
    /// </summary>
    public void OnSendProcessStarted()
    {
        FreePropertyChangedWrapper();
        _refreshSMimeTimer.Stop();

        DoAfterMailboxChange(false);
    }

    /// <summary>
    /// Undoes OnSendProcessStarted: the watchers are registered again and the refresh timer
    /// restarts.
    /// </summary>
    public void OnSendProcessFailed()
    {
        InitPropertyChangedWrapper();
        _refreshSMimeTimer.Start();
    }

    /// <summary>
    /// Returns true when the compose mail has been sent or can no longer be reached. A non-compose
    /// item, including IsComposeMail being null, returns false.
    /// </summary>
    protected bool CheckComposeMailSent()
    {
        bool anyIssue;
        try
        {
            if (this.Layer.IsComposeMail != true)
            {
                return false;
            }

            anyIssue = this.Layer.Sent;
        }
        catch (System.Exception ex)
        {
            // An exception counts as an issue if it signals that the mail was deleted or moved.
            // Failing that, it counts as an issue if the layer reports its item as no longer
            // valid.
            anyIssue = OlTools.IsDeletedOrMovedMailException(ex);
            if (anyIssue != true)
            {
                anyIssue = !(this.Layer as OlAbstractLayer).ValidItem;
            }
        }

        return anyIssue;
    }
}
