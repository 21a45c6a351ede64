/*
 * Handles the Outlook events of one mail item: reading it, decrypting it, and guarding what
 * happens when the user replies, forwards, moves, copies or closes it. When the item loads, a GUI
 * timer polls until the item can be read, then OnMailRead decides whether PGP processing is
 * needed. If it is not needed, attachments are checked for keys and the parent is notified at
 * once. If it is needed, the item is decrypted either inline or as an async task, and reply and
 * forward are blocked while the task runs. When the processor reports the mail constructed through
 * Notify, the blockers are swapped for the normal reply, forward, close, session-end, move, copy
 * and property-change handlers. A static ID list shared by every instance stops repeated key
 * imports for the same item.
 */
namespace Belviren.OLKernel.OutlookEventLogic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    using Microsoft.CSharp.RuntimeBinder;

    using Belviren.Error;
    using Belviren.GPG.Properties;
    using Belviren.OLCryptoEngine;
    using Belviren.OLCryptoEngine.EventLogic;
    using Belviren.OLCryptoEngine.Extensions;
    using Belviren.OLCryptoEngine.ItemProcessor;
    using Belviren.OLCryptoEngine.SendOptionsProcessing;
    using Belviren.OLKernel.EventLogic;
    using Belviren.OLKernel.EventWrapper;
    using Belviren.OLKernel.ObjectLayer;
    using Belviren.OutlookCommon;
    using Belviren.Tools;
    using Belviren.Tools.Extensions;
    using Belviren.Tools.Logging;
    using Belviren.Tools.NotifyEventManager;

    using Environment = Belviren.OLCryptoEngine.Environment;
    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// Event logic bound to one IMailItemLayer; it also implements INotify so its
    /// CryptoProcessorMail can call back once mail construction finishes.
    /// </summary>
    public class MainEventLogic : EventLogicBase<IMailItemLayer>, INotify
    {
        /// <summary>
        /// Unique IDs of items whose attachment key check has completed; because it is static,
        /// every instance consults it, so a second trigger for the same item returns early.
        /// </summary>
        private static List<string> recentlyProcessedIds = new List<string>();

        /// <summary>
        /// Timer behind the current DetectItemChange poll; null when no poll is running, and
        /// replaced on each DetectItemChange call.
        /// </summary>
        private GuiTimer timerDetectItemChange;

        /// <summary>
        /// Tick count of the first DetectItemChange call, kept so each poll can log the elapsed
        /// milliseconds; zero means not yet set.
        /// </summary>
        private int startedTicks;

        public MainEventLogic(OlAbstractLayer parent, Outlook.MailItem mailItem, object extraItem)
            : base(parent, mailItem, extraItem)
        {
            // The parent layer is registered as the listener, so FireOnMailProcessed reports
            // completion to the owning layer.
            this.NotifyEventMailProcessed = new NotifyEventManager();
            this.NotifyEventMailProcessed.RegisterNotifier(parent as INotify);
        }

        public NotifyEventManager NotifyEventMailProcessed { get; private set; }

        /// <summary>
        /// Fires the on mail processed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        public void FireOnMailProcessed(object sender)
        {
            // The sender is null when OnMailRead ends without a decryption task, and the layer
            // when the async task completes.
            this.NotifyEventMailProcessed.NotifyAll(sender);
        }

        /// <summary>
        /// The notifier is disposed only on the first call; base.Dispose runs on every call.
        /// </summary>
        public override void Dispose()
        {
            if (!this.IsDisposed)
            {
                this.NotifyEventMailProcessed.Dispose();
            }

            base.Dispose();
        }

        /// <summary>
        /// Clears the static LastItemLoad marker when it names this wrapper, so OnItemPropertyRead
        /// stops resolving that item on later writes.
        /// </summary>
        private void CheckLastItemLoad(ItemEventWrapper wrapper)
        {
            if (wrapper != null)
            {
                string lastItemWrapper = LoadUnloadEventLogic.LastItemLoad;
                if (!string.IsNullOrEmpty(lastItemWrapper) && wrapper.WrapperId == lastItemWrapper)
                {
                    LoadUnloadEventLogic.LastItemLoad = string.Empty;
                }
            }
        }

        protected override void InitializeEventLogic(Outlook.ItemEvents_10_Event mailItem, object extraItem)
        {
            // The write handler is registered before the disabled-add-in check, so write
            // protection still cancels writes when the add-in is disabled.
            this.RegisterWrapper(EventFactory.GetItemEvent<MailWrite>(mailItem, this.OnItemPropertyRead));

            if (Environment.FeaturesCryptoEngine.AddInIsDisabled)
            {
                return;
            }

            this.RegisterWrapper(EventFactory.GetItemEvent<MailRead>(mailItem, this.OnItemRead));
            // Starts the slow 1000 interval poll, which waits until IsLayerAlive succeeds before
            // running OnMailRead.
            this.DetectItemChange("Initialize", false);
        }

        /// <summary>
        /// Saves each attachment to a fresh temp file. Each helper is added to tempFilesCol before
        /// SaveAsFile, so the caller's finally block also disposes the helper of a save that
        /// throws.
        /// </summary>
        private void DetectKeyInAttachments(
            IEnumerable<IAttachmentLayer> attachments, List<TempFileHelper> tempFilesCol)
        {
            if (attachments != null)
            {
                foreach (IAttachmentLayer currentAttachment in attachments)
                {
                    TempFileHelper tempFile = new TempFileHelper(null);
                    tempFilesCol.Add(tempFile);
                    currentAttachment.SaveAsFile(tempFile.Filename);
                }
            }
        }

        /// <summary>
        /// Schedules the attachment key check on a timer event. When deactivateLayer is true, this
        /// event logic disposes itself once the check is finished, whether or not it succeeded.
        /// </summary>
        private void TriggerSelectionChangeManuell(object mailItem, bool deactivateLayer)
        {
            this.RegisterWrapper(EventFactory.GetTimerEvent_(mailItem, wrapper =>
                {
                    if (!Environment.FeaturesCryptoEngine.CanDetectKeyInAttachments)
                    {
                        return;
                    }

                    // Items already in the shared list are skipped, so a key import is offered at
                    // most once per unique ID while the ID stays listed.
                    if (recentlyProcessedIds.Contains(this.Layer.UniqueId))
                    {
                        return;
                    }
                    List<TempFileHelper> tempFilesCol = new List<TempFileHelper>();
                    try
                    {
                        if (Environment.FeaturesCryptoEngine.CanImportPublicKey)
                        {
                            var inProcAssocKeys = this.Layer.Attachments.Attachments.Where(
                                it => it.GetItemProcessor<CryptoProcessorAttachment>(true).IsRegistrySupportAssocKeyMail);
                            this.DetectKeyInAttachments(inProcAssocKeys, tempFilesCol);
                        }

                        if (Environment.FeaturesCryptoEngine.CanImportKeyPair)
                        {
                            var inProcAssocKeys = this.Layer.Attachments.Attachments.Where(
                                it => it.GetItemProcessor<CryptoProcessorAttachment>(true).IsRegistrySupportAssocKeyMail);
                            this.DetectKeyInAttachments(inProcAssocKeys, tempFilesCol);
                        }

                        // The import dialog is opened only when at least one attachment was saved.
                        if (tempFilesCol.AnyItems())
                        {
                            Environment.GUIProxy.KmgmtDoKeyImport(tempFilesCol.Select(by => by.Filename).ToList());
                        }

                        // Reached only when nothing above threw, so a failed pass leaves the ID
                        // unlisted and a later trigger tries again.
                        recentlyProcessedIds.AddIfNotExists(this.Layer.UniqueId, 100);
                    }
                    finally
                    {
                        // All is used only to visit every helper; the lambda returns true so the
                        // loop never stops early and each temp file helper is disposed.
                        tempFilesCol.All(by => { by.Dispose(); return true; });

                        if (deactivateLayer)
                        {
                            this.Dispose();
                        }
                    }
                }, 100));
        }

        /// <summary>
        /// The field is nulled after Stop so the next DetectItemChange starts from a clean state
        /// and the old timer is no longer referenced.
        /// </summary>
        private void StopDetectItemChangeTimer()
        {
            if (this.timerDetectItemChange != null)
            {
                this.timerDetectItemChange.Stop();
                this.timerDetectItemChange = null;
            }
        }

        #region Custom Event Logic ...

        /// <summary>
        /// Replaces any running poll with a new GuiTimer. With enableTimer true (from OnItemRead),
        /// the interval is 10 and the tick runs OnMailRead without probing the item. With false
        /// (from initialization), the interval is 1000 and the tick first calls IsLayerAlive. If
        /// that probe fails but the object is still valid, the method calls itself again, which
        /// stops this timer and starts a fresh one. Polling therefore continues until the item is
        /// readable or the layer is disposed.
        /// </summary>
        private void DetectItemChange(string desc, bool enableTimer)
        {
            if (this.startedTicks == 0)
            {
                this.startedTicks = System.Environment.TickCount;
            }

            this.StopDetectItemChangeTimer();

            if (!this.IsDisposed)
            {
                // For example, "Initialize" passes false and gets 1000, while Function.OpenItem
                // passes true and gets 10.
                int interval = enableTimer ? 10 : 1000;
                this.timerDetectItemChange = new GuiTimer(false, interval);
                this.timerDetectItemChange.Tick += (sender, args) =>
                    {
                        if (enableTimer || this.IsLayerAlive())
                        {
                            try
                            {
                                var mailItem = this.GetWrapper<MailRead>();
                                if (mailItem != null)
                                {
                                    // Logs the elapsed milliseconds since startedTicks, so the log
                                    // shows how long the item took to become readable.
                                    LogEvent.LogString(mailItem, Function.Description, desc, string.Empty, 
                                        System.Environment.TickCount - this.startedTicks, FensatecLogger.EFensatecLogType.Normal);
                                    // If the MailRead wrapper is not an ItemEvents10EventWrapper,
                                    // null is passed, and OnMailDataModification logs "no event
                                    // wrapper found" and ends processing.
                                    this.OnMailRead(mailItem as ItemEvents10EventWrapper);
                                }
                            }
                            catch (Exception error)
                            {
                                // Exceptions are logged instead of rethrown, so a failing
                                // OnMailRead does not escape the timer callback.
                                this.LayerLog.LogException(error);
                            }
                        }
                        else
                        {
                            if (this.IsObjectValid())
                            {
                                // Re-arms the slow poll with the same description; if
                                // IsObjectValid is false, no new timer is created and polling
                                // ends.
                                this.DetectItemChange(desc, false);
                            }
                        }
                    };
                this.timerDetectItemChange.Start();
            }
        }

        private bool IsObjectValid()
        {
            // Checks both this logic and the underlying OlAbstractLayer, because either can be
            // disposed independently.
            return !this.IsDisposed && this.Layer != null && !(this.Layer as OlAbstractLayer).IsDisposed;
        }

        /// <summary>
        /// Probes the COM item by reading Saved; any exception there is treated as "not yet usable"
        /// and yields false.
        /// </summary>
        private bool IsLayerAlive()
        {
            bool result = false;
            if (this.IsObjectValid())
            {
                try
                {
                    bool unused = this.Layer.Saved;
                    result = true;
                }
                catch { }
            }

            return result;
        }

        private void OnItemRead(ItemEvents10EventWrapper item)
        {
            // The open-item event switches to the fast 10 interval poll, which skips the liveness
            // probe.
            this.DetectItemChange(Function.OpenItem, true);
        }

        /// <summary>
        /// Returns true when OnMailRead must stop. The layer check comes first because every later
        /// check dereferences the layer. Reply and forward items are stopped here because
        /// MarkAsReplyForward clears CanProcessMail and sets IsReply or IsForward on them.
        /// </summary>
        private bool OnMailDataModification(ItemEvents10EventWrapper item)
        {
            if (this.Layer == null || (this.Layer as OlAbstractLayer).IsDisposed)
            {
                FensatecLogger.LogString("layer disposed", FensatecLogger.EFensatecLogType.Warning, false, false, null);
                return true;
            }

            if (item == null)
            {
                this.LayerLog.LogError("no event wrapper found");
                return true;
            }

            if (this.Layer != null &&
                !((IProcessMailProvider)this.Layer).CanProcessMail)
            {
                this.LayerLog.LogNormal("already processed");
                return true;
            }

            if (this.Layer.IsForward || this.Layer.IsReply)
            {
                this.LayerLog.LogDetail("forward or reply");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs once the item is readable. It clears the last-load marker, may reset the message
        /// class, and then either finishes at once or starts decryption. Decryption runs as an
        /// async task when asynchronous decryption is configured and inline otherwise.
        /// </summary>
        private void OnMailRead(ItemEvents10EventWrapper item)
        {
            // Runs before any early return, so the last-load marker is cleared even for items that
            // are not processed.
            this.CheckLastItemLoad(item);

            if (this.OnMailDataModification(item))
            {
                // Completion is still reported with a null sender, so the parent is notified even
                // when nothing is decrypted.
                this.FireOnMailProcessed(null);
                return;
            }

            if (this.Layer.ActiveWindow is Outlook.Explorer)
            {
                ExplorerPanelController.TriggerSelectionChangeManuell(this.Layer.ActiveWindow, true);
            }

            // Items whose message class starts with the reply or forward prefixes, or ends with
            // "SMIME", are reset to the normal class and saved. The protected-signed class is the
            // one exception and keeps its value.
            if (this.Layer.MessageClass.StartsWith("IPM.Note.Belviren-Reply") ||
                this.Layer.MessageClass.StartsWith("IPM.Note.Belviren-Forward") ||
                this.Layer.MessageClass.EndsWith("SMIME"))
            {
                if (this.Layer.MessageClass != ExplorerPanelController.ProtectedSignedMessageClass)
                {
                    this.Layer.MessageClass = ExplorerPanelController.NormalMessageClass;
                    this.Layer.Save(true);
                }
            }

            var processor = this.Layer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail;
            bool doPGPProcessing = processor.DoPGPProcessing;

            this.LayerLog.LogNormal($"PGP Processing: {doPGPProcessing}");

            if (Environment.FeaturesCryptoEngine.LogAttachmentInfoAlways)
            {
                (this.Layer.Attachments as AttachmentsLayer).LogAttachments(this.Layer);
            }

            // Without PGP processing, the key check runs with deactivateLayer true, so this logic
            // disposes itself after checking attachments.
            if (!doPGPProcessing)
            {
                this.TriggerSelectionChangeManuell(item.ComItem, true);
                this.FireOnMailProcessed(null);
            }
            else
            {
                // Notify runs once the processor reports the mail constructed; that is where the
                // blockers below are swapped for the normal handlers.
                processor.NotifyEventMailConstructed.RegisterNotifier(this);

                if (Environment.ConfigGnuPG.UseAsyncronDecryption)
                {
                    // These three handlers make reply, reply-all and forward show a message and
                    // cancel while decryption runs. RemoveContextHandlers takes them out again.
                    this.RegisterWrapper(EventFactory.GetItemEvent<MailReply>(
                        item.ComItem as Outlook.ItemEvents_10_Event,
                        this.OnReplyForwardWhileDecrypting));

                    this.RegisterWrapper(EventFactory.GetItemEvent<MailReplyAll>(
                        item.ComItem as Outlook.ItemEvents_10_Event,
                        this.OnReplyForwardWhileDecrypting));

                    this.RegisterWrapper(EventFactory.GetItemEvent<MailForward>(
                        item.ComItem as Outlook.ItemEvents_10_Event,
                        this.OnReplyForwardWhileDecrypting));

                    // In read-as-plain-text mode, a received PGP/MIME encrypted mail shows
                    // placeholder text in plain format until decryption replaces it.
                    if (Environment.FeaturesCryptoEngine.IsReadAsPlainTextModeActive &&
                        !this.Layer.IsComposeMail &&
                        processor.MailInfo != null &&
                        processor.MailInfo.IsPGPMimeEncrypted)
                    {
                        this.Layer.BodyFormat = Outlook.OlBodyFormat.olFormatPlain;
                        this.Layer.Body = "Decrypting ...";
                    }

                    // The first delegate decrypts and tries to auto-import the signer key. It
                    // reports success only if decryption succeeded and no import was started; for
                    // example, Decrypt true with an import started gives false. The second
                    // delegate prepares mail construction and runs the key check without
                    // disposing. The last delegate removes the blockers on failure, disposes on
                    // cancel, and always fires the processed event with the layer.
                    this.RegisterWrapper(
                   EventFactory.GetAsyncTaskEvent(
                       item.ComItem,
                       Function.Decrypt,
                       w =>
                       {
                           this.LayerLog.LogDetail("Processing.");
                           bool result = processor.Decrypt(true, false);

                           // Despite its name, unused receives the auto-import result from
                           // FixupProcessingFailed, which then turns the task result false.
                           bool unused = false;
                           this.FixupProcessingFailed(processor, ref unused);
                           return result && !unused;
                       },
                       w =>
                       {
                           processor.InitializeMailConstruction(false);
                           this.TriggerSelectionChangeManuell(w.ComItem, false);
                       },
                       null,
                       null,
                       w =>
                                   {
                                       AyncTaskEventWrapper wrapper = w as AyncTaskEventWrapper;
                                       if (wrapper != null)
                                       {
                                           if (!wrapper.Success)
                                           {
                                               this.RemoveContextHandlers();
                                           }

                                           if (wrapper.Canceled)
                                           {
                                               this.Dispose();
                                           }

                                           this.FireOnMailProcessed(this.Layer != null ? this.Layer : null);
                                       }
                                   }));

                }
                else
                {
                    // Inline path: on success, the handlers arrive later through Notify; on
                    // failure, this logic disposes itself.
                    if (processor.Decrypt(false, false))
                    {
                        return;
                    }
                    else
                    {
                        this.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Removes every MailReply, MailReplyAll and MailForward wrapper, which is whatever handler
        /// of those types is registered at the time.
        /// </summary>
        private void RemoveContextHandlers()
        {
            this.RemoveWrapper<MailReply>();
            this.RemoveWrapper<MailReplyAll>();
            this.RemoveWrapper<MailForward>();
        }

        /// <summary>
        /// Installs handlers once the mail is constructed, except for compose mail. The explorer
        /// and the modal inspector each get their own close and session-end wrappers. Every
        /// registration is guarded by a HaveWrapper check, so repeated Notify calls do not register
        /// duplicates.
        /// </summary>
        private void OnNewInspector(object item)
        {
            if (this.IsDisposed || this.Layer == null || this.Layer.IsComposeMail)
            {
                return;
            }

            if (OlTools.HaveActiceExplorer)
            {
                if (!this.HaveWrapper<BeforeItemMove>())
                {
                    this.RegisterWrapper(
                        EventFactory.GetItemEvent<BeforeItemMove>(
                        item as Outlook.ItemEvents_10_Event,
                        this.OnBeforeItemMove_Explorer));
                }

                if (!this.HaveWrapper<BeforeItemCopy>())
                {
                    this.RegisterWrapper(EventFactory.GetItemEvent<BeforeItemCopy>(
                        item as Outlook.ItemEvents_10_Event,
                        this.OnBeforeItemCopy));
                }

                if (!this.HaveWrapper<WndMessageBeforeItemCloseExplorer>())
                {
                    this.RegisterWrapper(EventFactory.GetOlEvent<WndMessageBeforeItemCloseExplorer>(
                        (item as Outlook.ItemEvents_10_Event),
                        this.OnWndMessageBeforeItemClose));
                }

                if (!this.HaveWrapper<WndMessageBeforeSessionEndExplorer>())
                {
                    this.RegisterWrapper(EventFactory.GetOlEvent<WndMessageBeforeSessionEndExplorer>(
                        (item as Outlook.ItemEvents_10_Event),
                        this.OnWndMessageBeforeSessionEnd));
                }
            }
            else if (Environment.FeaturesCryptoEngine.HaveModalInspectorStartet)
            {
                if (!this.HaveWrapper<WndMessageBeforeItemCloseInspector>())
                {
                    this.RegisterWrapper(EventFactory.GetOlEvent<WndMessageBeforeItemCloseInspector>(
                        (item as Outlook.ItemEvents_10_Event),
                        this.OnWndMessageBeforeItemClose));
                }

                if (!this.HaveWrapper<WndMessageQuerySessionEndInspector>())
                {
                    this.RegisterWrapper(EventFactory.GetOlEvent<WndMessageQuerySessionEndInspector>(
                        (item as Outlook.ItemEvents_10_Event),
                        this.OnWndMessageQuerySessionEnd));
                }
            }

            this.RegisterReplyForwardHandlersForMail(item);

            // A named wrapper, so the check finds this subject and message-class watcher
            // specifically.
            if (!this.HaveNamedWrapper<ItemPropertyChanged>(Function.PropertyChange))
            {
                // detect crypto subject changes
                var wrapper = EventFactory.GetItemEvent<ItemPropertyChanged>(
                   item as Outlook.ItemEvents_10_Event,
                   this.OnProtectedItemPropertyChange);
                wrapper.AdditionalName = Function.PropertyChange;
                wrapper.WatchProperties.Add("Subject");
                wrapper.WatchProperties.Add("MessageClass");

                this.RegisterWrapper(wrapper);
            }
        }

        /// <summary>
        /// Each reply or forward handler is added only if none of its type exists; Notify removes
        /// the decryption blockers first, so these checks then see none and install the normal
        /// handlers.
        /// </summary>
        private void RegisterReplyForwardHandlersForMail(object item)
        {
            if (!this.HaveWrapper<MailForward>())
            {
                this.RegisterWrapper(EventFactory.GetItemEvent<MailForward>(
                    item as Outlook.ItemEvents_10_Event,
                    this.OnMailForward));
            }

            if (!this.HaveWrapper<MailReply>())
            {
                this.RegisterWrapper(EventFactory.GetItemEvent<MailReply>(
                    item as Outlook.ItemEvents_10_Event,
                    this.OnMailReply));
            }

            if (!this.HaveWrapper<MailReplyAll>())
            {
                this.RegisterWrapper(EventFactory.GetItemEvent<MailReplyAll>(
                    item as Outlook.ItemEvents_10_Event,
                    this.OnMailReplyAll));
            }
        }

        /// <summary>
        /// Sets result to whether a signer key auto-import was started. If one was, a 10 interval
        /// timer removes the item from the selection through OnDelayedImportTimer. The timer is
        /// created inside OlTools.ExecSynchronized because this method is also called from the
        /// async decryption delegate.
        /// </summary>
        private void FixupProcessingFailed(CryptoProcessorMail processor, ref bool result)
        {
            result = processor.AutoImportSignerKeyIfNeeded();

            if (result)
            {
                GuiTimer timer = OlTools.ExecSynchronized(() =>
                {
                    return new GuiTimer(false, 10);
                });

                timer.Tick += this.OnDelayedImportTimer;

                timer.Start();
            }
        }

        /// <summary>
        /// Runs on item writes. If the item processor changed this item and the last-loaded item's
        /// layer is empty, send options are applied to the parent. Writes are cancelled while the
        /// layer is write-protected.
        /// </summary>
        private void OnItemPropertyRead(ItemEvents10EventWrapper wrapper, ref bool cancel)
        {
            if (this.Layer.IsChangedByItemProcessor &&
                LoadUnloadEventLogic.HasLastItem)
            {
                var lastItem = EventFactory.FindEvent(LoadUnloadEventLogic.LastItemLoad);
                if (lastItem != null)
                {
                    IMailItemLayer mailItem = OlAbstractLayer.Find<IMailItemLayer>(lastItem.ComItem);
                    if (mailItem != null && mailItem.IsEmpty)
                    {
                        this.Layer.GetItemProcessor<CryptoProcessorMail>(true).PerformSendOptionsOnParent();
                    }
                }
            }

            if ((this.Layer as OlAbstractLayer).IsWriteProtected)
            {
                cancel = true;
            }
        }

        /// <summary>
        /// Cancels a property change while the layer is write-protected.
        /// </summary>
        private void OnItemPropertyChanged(ItemEvents10EventWrapper wrapper, object propertyName, ref bool cancel)
        {
            if ((this.Layer as OlAbstractLayer).IsWriteProtected)
            {
                cancel = true;
            }
        }

        /// <summary>
        /// Only MailItemLayer instances are marked; for them CanProcessMail is cleared so
        /// OnMailDataModification stops. Forwards also get PrepareForward. Returns false, with
        /// nothing changed, for any other layer.
        /// </summary>
        private bool MarkAsReplyForward(object item, bool isForward)
        {
            IMailItemLayer mailItem = OlAbstractLayer.Find<IMailItemLayer>(item);
            if (mailItem is MailItemLayer)
            {
                ((IProcessMailProvider)mailItem).CanProcessMail = false;
                if (isForward)
                {
                    mailItem.IsForward = true;
                    mailItem.GetItemProcessor<CryptoProcessorMail>(true).PrepareForward();
                }
                else
                {
                    mailItem.IsReply = true;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// If another handler already cancelled the action, it only logs; otherwise it tells the
        /// user decryption is in progress and cancels the reply or forward.
        /// </summary>
        private void OnReplyForwardWhileDecrypting(ItemEvents10EventWrapper wrapper, object item, ref bool cancel)
        {
            if (cancel)
            {
                Belviren.OLKernel.Environment.LogLayer.LogString(
                    "reply/forward already cancelled", FensatecLogger.EFensatecLogType.Normal, false, false, null);
                return;
            }

            Environment.GUIProxy.ShowMessageBox(
                new ParentWin32Window(),
                Resources.ProductNameShort,
                Resources.Msgbox_DecryptionInProgress,
                MessageBoxButtons.OK,
                MessageBoxIcon.Asterisk);
            cancel = true;
        }

        /// <summary>
        /// Logs the changed property. If the processor had changed the item and discarding its
        /// changes clears that flag, the item is removed from the selection after a 50 timer delay.
        /// The entry ID and visibility are read first so the delayed callback does not touch the
        /// layer.
        /// </summary>
        private void OnProtectedItemPropertyChange(ItemEvents10EventWrapper wrapper, object propertyName)
        {
            object propValue = OlTools.GetProp<object>(wrapper.ComItem, propertyName as string);
            LogEvent.LogString(this.Layer, "ItemPropertyChange", propertyName as string, 
                propValue != null ? propValue.ToString() : null, -1, FensatecLogger.EFensatecLogType.Normal);

            if (this.Layer.IsChangedByItemProcessor)
            {
                this.Layer.DiscardChanges(true);

                if (!this.Layer.IsChangedByItemProcessor)
                {
                    string entryId = this.Layer.EntryID;
                    bool wasShown = this.Layer.InspectorVisible;

                    EventFactory.GetTimerEvent_(wrapper.ComItem, (w) =>
                        {
                            Environment.RemoveFromSelection(entryId, true, wasShown);
                        },
                        50);
                }
            }
        }

        /// <summary>
        /// Runs only when the parent has not already been changed by the processor. In that case it
        /// resets a reply message class, saves if dirty, and decrypts the parent. It then copies
        /// the decrypted subject into the new item and links the parent. The new item is always
        /// marked as a forward and receives the parent's send options.
        /// </summary>
        private void OnMailForward(ItemEvents10EventWrapper wrapper, object item, ref bool cancel)
        {
            var tiempThis = (MailItemLayer)OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(item);
            if (!this.Layer.IsChangedByItemProcessor)
            {
                if (this.Layer.MessageClass.StartsWith("IPM.Note.Belviren-Reply"))
                {
                    this.Layer.MessageClass = ExplorerPanelController.NormalMessageClass;
                }

                if (!this.Layer.Saved)
                {
                    this.Layer.Save(true);
                }

                // Captured before Decrypt, so the test sees the subject as received, while the
                // replacement below uses the subject after Decrypt.
                bool isProtected = RegexConstants.ProtectedHeaderPattern.IsMatch(this.Layer.Subject);

                if (((CryptoProcessorMail)this.Layer.GetItemProcessor<CryptoProcessorMail>(true)).Decrypt(false, false))
                {
                    if (this.Layer.IsChangedByItemProcessor)
                    {
                        if (isProtected)
                        {
                            tiempThis.Subject = RegexConstants.ProtectedHeaderPatternForwardReplyMail.Replace(
                                tiempThis.Subject, this.Layer.Subject);
                        }
                        tiempThis.ReplyForwardParenLayer = this.Layer;
                    }
                }
            }

            this.MarkAsReplyForward(item, true);
            SendOptionsHeritage.AdoptSendOptionsFromParent(this.Layer, tiempThis);
        }

        /// <summary>
        /// The parent is linked first. The parent is decrypted again only when
        /// FixupSignatureMessageClass actually reset its message class.
        /// </summary>
        private void OnMailReply(ItemEvents10EventWrapper wrapper, object item, ref bool cancel)
        {
            var tiempThis = OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(item) as MailItemLayer;
            tiempThis.ReplyForwardParenLayer = this.Layer;
            if (this.FixupSignatureMessageClass())
            {
                (this.Layer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail).Decrypt(false, false);
            }

            this.MarkAsReplyForward(item, false);
            SendOptionsHeritage.AdoptSendOptionsFromParent(this.Layer, tiempThis);
        }

        /// <summary>
        /// Same steps as OnMailReply, for reply-all.
        /// </summary>
        private void OnMailReplyAll(ItemEvents10EventWrapper wrapper, object item, ref bool cancel)
        {
            var tiempThis = OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(item) as MailItemLayer;
            tiempThis.ReplyForwardParenLayer = this.Layer;
            if (this.FixupSignatureMessageClass())
            {
                (this.Layer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail).Decrypt(false, false);
            }

            this.MarkAsReplyForward(item, false);
            SendOptionsHeritage.AdoptSendOptionsFromParent(this.Layer, tiempThis);
        }

        /// <summary>
        /// On window close, changes are discarded without the inspector-closing flag and the layer
        /// is disposed.
        /// </summary>
        private void OnWndMessageBeforeItemClose(ItemEventWrapper item, ref bool cancel)
        {
            if (this.CheckLayer)
            {
                this.Layer.DiscardChanges(false);
                (this.Layer as OlAbstractLayer).Dispose();
            }
        }

        /// <summary>
        /// Passes the modal-inspector flag to DiscardChanges and disposes the layer; failures are
        /// logged, not rethrown.
        /// </summary>
        private void OnWndMessageQuerySessionEnd(
            ItemEventWrapper item, ref bool cancel)
        {
            try
            {
                if (this.CheckLayer)
                {
                    this.Layer.LogNormal(string.Format("WndMessageQuerySessionEnd", new object[0]));

                    bool inspectorClosing = Environment.FeaturesCryptoEngine.HaveModalInspectorStartet;
                    this.Layer.DiscardChanges(inspectorClosing);
                    (this.Layer as OlAbstractLayer).Dispose();
                }
            }
            catch (Exception error)
            {
                this.Layer.LogException(error);
            }
        }

        /// <summary>
        /// Acts only when the message's WParam is nonzero; with zero it only logs the value.
        /// </summary>
        private void OnWndMessageBeforeSessionEnd(
            ItemEventWrapper item, ref bool cancel)
        {
            try
            {
                if (this.CheckLayer)
                {
                    System.Windows.Forms.Message msg = (item as WndMessageEventWrapper).Msg;
                    bool wparam = msg.WParam != System.IntPtr.Zero;
                    this.Layer.LogNormal(string.Format("WndMessageBeforeSessionEnd: WParam={0}", wparam.ToString()));

                    if (wparam)
                    {
                        bool inspectorClosing = Environment.FeaturesCryptoEngine.HaveModalInspectorStartet;
                        this.Layer.DiscardChanges(inspectorClosing);
                        (this.Layer as OlAbstractLayer).Dispose();
                    }
                }
            }
            catch (Exception error)
            {
                this.Layer.LogException(error);
            }
        }

        /// <summary>
        /// Discards the processor's changes before the item is moved.
        /// </summary>
        private void OnBeforeItemMove_Explorer(
            ItemEvents10EventWrapper item, object src, object target, ref bool cancel)
        {
            if (this.CheckLayer)
            {
                this.Layer.DiscardChanges(false);
            }
        }

        /// <summary>
        /// Entry ID and visibility are read before DiscardChanges; the selection is not touched on
        /// Outlook 2010.
        /// </summary>
        private void OnBeforeItemCopy(ItemEvents10EventWrapper item, ref bool cancel)
        {
            if (this.CheckLayer)
            {
                string entryId = this.Layer.EntryID;
                bool wasShown = this.Layer.InspectorVisible;

                this.Layer.DiscardChanges(false);

                if (!FensatecOutlookCommon.IsOL2010)
                {
                    Environment.RemoveFromSelection(entryId, true, wasShown);
                }
            }
        }
        #endregion

        #region INotify Implementation
        /// <summary>
        /// Same test Notify uses to ignore callbacks: true once this logic is disposed or has no
        /// layer.
        /// </summary>
        public bool NotifierDisposed
        {
            get
            {
                return this.IsDisposed || this.Layer == null;
            }
        }

        /// <summary>
        /// Called when the processor reports the mail constructed. The blockers are removed first
        /// so OnNewInspector installs the normal reply and forward handlers.
        /// Non-CryptoProcessorMail senders stop after that removal.
        /// </summary>
        public void Notify(object sender, EventArgs args)
        {
            if (this.IsDisposed || this.Layer == null)
            {
                return;
            }

            this.RemoveContextHandlers();

            CryptoProcessorMail processor = sender as CryptoProcessorMail;
            if (processor == null)
            {
                return;
            }

            if (processor.IsProcessed || processor.DoPGPProcessing)
            {
                // The COM item is wrapped in an auto-release object scoped by using, and
                // OnNewInspector runs only when that object reports a valid item.
                using (var autoComObj = new FensatecComAutoRelease((this.Layer as MailItemLayer).Item))
                {
                    if (autoComObj.ValidComObj)
                    {
                        this.OnNewInspector(autoComObj.Item);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same message-class test as OnMailRead. Mail that is not PGP/MIME signed-only is
        /// restored, set to the normal class and saved if dirty. A true result tells the reply
        /// handlers to decrypt again.
        /// </summary>
        private bool FixupSignatureMessageClass()
        {
            FensatecAutomaticLogger logger = new FensatecAutomaticLogger();
            try
            {
                bool result = false;
                if (this.Layer.MessageClass.StartsWith("IPM.Note.Belviren-Reply") ||
                    this.Layer.MessageClass.StartsWith("IPM.Note.Belviren-Forward") ||
                    this.Layer.MessageClass.EndsWith("SMIME"))
                {
                    CryptoProcessorMail processor = this.Layer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail;

                    if (!processor.MailInfo.IsPGPMimeSignedOnly)
                    {
                        processor.Restore();
                        (this.Layer).MessageClass = ExplorerPanelController.NormalMessageClass;
                        if (!this.Layer.Saved)
                        {
                            this.Layer.Save(true);
                        }

                        Belviren.OLKernel.Environment.LogLayer.LogString(
                            "Auto correct message class to ProtectedSigned.", FensatecLogger.EFensatecLogType.Detail, false, false, null);
                        result = true;
                    }
                }

                return result;
            }
            finally
            {
                // The automatic logger is disposed on every exit path, including exceptions.
                logger.Dispose();
            }
        }

        /// <summary>
        /// Tick handler of the import timer from FixupProcessingFailed; it is skipped once this
        /// logic is disposed.
        /// </summary>
        private void OnDelayedImportTimer(object sender, EventArgs args)
        {
            if (!this.IsDisposed)
            {
                Environment.RemoveFromSelection(this.Layer.EntryID, true, true);
            }
        }
        #endregion
    }
}
