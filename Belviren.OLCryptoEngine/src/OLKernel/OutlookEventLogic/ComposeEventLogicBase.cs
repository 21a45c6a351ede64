/*
 * Runs the send path of a mail being composed in Outlook: the user's Send is intercepted, the
 * current send options are applied, and the mail is sent again. ItemSend cancels the first send,
 * refreshes recipients and schedules ItemSendTimer 50 ms later. That handler runs DoSendOptions to
 * attach keys, encrypt, sign and verify, then SendItemAfterOptionsProccessing. Failures go to
 * HandleSendOptionsExceptions, which may correct the options through a dialog and retry after 30
 * ms; otherwise InitSendBase re-arms the send handler, S/MIME refresh timer and property watchers.
 * Those watchers keep the SendOptionsProcessor informed of recipient, subject, sender and S/MIME
 * changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Belviren.GPG;
using Belviren.OLKernel;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLCryptoEngine.Environment;
using Belviren.OLCryptoEngine.Properties;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.OutlookCommon;
using Belviren.OLKernel.EventLogic;
using Exception = System.Exception;

namespace Belviren.OLKernel.OutlookEventLogic
{
    public partial class ComposeEventLogicBase : EventLogicBase<IMailItemLayer>, IWin32Window
    {
        protected ComposeEventLogicBase(OlAbstractLayer parent, ItemEvents_10_Event olItem, object extraItem)
            : base(parent, olItem, extraItem)
        {
            // Zero means no send window is known; Handle then returns zero and the mail is sent
            // through Layer.Send unless this is an inline response.
            _sendWndHandle = IntPtr.Zero;
        }


        public override void Dispose()
        {
            // Recipient timers are stopped and property watchers removed first; the extra pane is
            // hidden and dropped before the base class releases the rest.
            FreePropertyChangedWrapper();
            GUIProxy.HideExtraPane(_extraPane);
            _extraPane = null;
            base.Dispose();
        }

        protected void RemoveHiddenSendHandler()
        {
            ItemEventWrapper primItemEventWrapper = GetAnyWrapper();
            if (primItemEventWrapper != null)
            {
                // Only events of this wrapper tagged MailSendHidden are removed; the ordinary
                // MailSend handler stays registered.
                EventFactory.RemoveAllEvents(a => a.WrapperId == primItemEventWrapper.WrapperId && a.AdditionalName == "MailSendHidden");
            }
        }

        protected void AddHiddenSendWrapper(OlAbstractLayer layer)
        {
            using (GupComAutoRelease gupInspItem = new GupComAutoRelease(layer.Item, false))
            {
                MailSend wrapper = EventFactory.GetItemEvent<MailSend>(gupInspItem.Item as ItemEvents_10_Event, ItemSendHidden);
                // This tag is what RemoveHiddenSendHandler matches on.
                wrapper.AdditionalName = "MailSendHidden";
                RegisterWrapper(wrapper);
            }    
        }

        public static void AddHiddenSendWrapper(IMailItemLayer layer)
        {
            OlAbstractLayer olAbstractLayer = layer as OlAbstractLayer;
            // Only a layer that has inspector compose logic gets the hidden handler; other layers
            // are left untouched.
            ComposeEventLogicInspector composeEventLogicInspector = olAbstractLayer.GetLogic<ComposeEventLogicInspector>();
            if (composeEventLogicInspector != null)
            {
                composeEventLogicInspector.AddHiddenSendWrapper(olAbstractLayer);
            }
        }

        protected override void InitializeEventLogic(ItemEvents_10_Event olItem, object extraItem)
        {
            // this invoker should not be use because this logic instance initializing wrapper yerself
            throw new Exception("Don't use this here");
        }

        /// <summary>
        /// Lets this logic serve as the owner window for the GUIProxy dialogs it opens; the value
        /// is the stored send window handle, possibly zero.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return _sendWndHandle;
            }
        }

        protected void StartProcessingMailForSending(object mailItem, int inMilliSeconds)
        {
            // Registers a timer wrapper so ItemSendTimer runs on the same COM item after the
            // delay, outside the Send event that triggered it.
            RegisterWrapper(EventFactory.GetTimerEvent_(mailItem, ItemSendTimer, inMilliSeconds, false));
        }

        protected void ItemSend(ItemEvents10EventWrapper wrapper, ref bool cancel)
        {
            // A send already cancelled by another handler is left alone and only recorded through
            // trySend.
            if (!cancel)
            {
                // Watchers and the S/MIME refresh timer are stopped so no option change arrives
                // while the mail is processed.
                FreePropertyChangedWrapper();
                _refreshSMimeTimer.Stop();
                this.Layer.Recipients.RefreshRecipients();
                // Recipients are refreshed and pushed to the processor first, so the options
                // ItemSendTimer reads reflect the final recipient list.
                this.Layer.GetItemProcessor<SendOptionsProcessor>(true).OnSendDataChanged(Layer);
                
                StartProcessingMailForSending(wrapper.ComItem, 50);
                // The original send is always cancelled here; the mail is sent again only after
                // ItemSendTimer has processed it.
                cancel = true;
            }
            // After an interception cancel is true, so trySend stays false until
            // SendItemAfterOptionsProccessing sets it.
            trySend = !cancel;
        }

        protected void ItemSendHidden(ItemEvents10EventWrapper wrapper, ref bool cancel)
        {
            using (new GupAutomaticLogger())
            {
                if (!cancel)
                {
                    // When no processor is returned, the send passes through unprocessed.
                    SendOptionsProcessor sendOptionsProcessor = this.Layer.GetItemProcessor<SendOptionsProcessor>(false);
                    if (sendOptionsProcessor != null)
                    {
                        try
                        {
                            SendOptions sendOptions = sendOptionsProcessor.GetActualSendOptions();
                            // Silent mode suppresses DoSendOptions' own message boxes, though
                            // GUIProxy problem dialogs can still appear; a false result or any
                            // exception cancels the send.
                            cancel = !DoSendOptions(sendOptions, true);
                        }
                        catch (Exception ex)
                        {
                            cancel = true;
                            GupLogger.LogException(ex);
                        }
                    }
                }
                trySend = !cancel;
            }
        }
        #region regoins

        /// <summary>
        /// Applies the send options and returns whether sending may go on. Null options fail. A
        /// disabled account, or options needing no PGP action, only strips own public key
        /// attachments and succeeds. Otherwise it throws for an already processed mail, RTF bodies
        /// and a missing style. It then validates, attaches the own key when wanted, encrypts or
        /// signs, marks the mail processed and verifies it.
        /// </summary>
        private bool DoSendOptions(SendOptions sendOptions, bool silent)
        {
            using (new GupAutomaticLogger())
            {
                #region check sendOptions
                if (sendOptions == null)
                {
                    GupLogger.LogString("does sendOptions is null", GupLogger.EGupLogType.eConfigError);

                    if (!silent)
                    {
                        MessageBox.Show(new ParentWin32Window()
                            , GUIStrings.ErrorUnkownFatalMessage
                            , GUIStrings.ErrorUnkownFatalMessageCaption
                            , MessageBoxButtons.OK
                            , MessageBoxIcon.Error);
                    }

                    return false;
                }
                
                Library.Log.LogNormal(sendOptions.ToStringTableLog());

                // A disabled account sends the mail untouched except for removing previously
                // attached own keys.
                if (!sendOptions.IsAccountEnabled)
                {
                    // Make sure the certificates are removed
                    RemoveOwnPublicKeys();
                    return true;
                }
                #endregion

                // Conflicted options also enter this branch, so CheckValidSendOption reports the
                // conflict instead of the mail going out plain.
                if (sendOptions.DoPGPAction || sendOptions.AnyConflicted)
                {
                    CryptoProcessorMail coProcMail = this.Layer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail;
                    
                    #region exception prevention
                    // you can't encrypt processed mail
                    if (coProcMail.IsPGPProcessed)
                        throw new CryptoProcessorException(ECryptoProcessorError.MailAlreadyProcessed, GUIStrings.ConfigError, null);
                                        
                    // A style of Ask throws only when a user can be asked, letting
                    // HandleSendOptionsExceptions request a style and retry; in silent mode the
                    // options go on to validation.
                    if (!silent && sendOptions.DoEncryptSignAction && sendOptions.PGPStyleOpt.Val == SendOptions.PGPStyle.Ask)
                        throw new CryptoProcessorException(ECryptoProcessorError.MissingPGPStyle, GUIStrings.ConfigError, null);

                    // RTF is not supported
                    if(this.Layer.BodyFormat == OlBodyFormat.olFormatRichText)
                        throw new CryptoProcessorException(ECryptoProcessorError.RTFNotSupported, GUIStrings.ConfigError, null);

                    ESendOptionsProblem sendOptionsProblem;
                    // A false result stops the send without an exception, so ItemSendTimer falls
                    // through to InitSendBase and the user can send again.
                    if (!CheckValidSendOption(out sendOptionsProblem, sendOptions, silent))
                    {
                        GupLogger.LogString(String.Format("sendOptionsProblem {0}", sendOptionsProblem.ToString()), GupLogger.EGupLogType.eConfigError);
                        return false;
                    }

                    bool ret;

                    // Runs before encryption; when SendPublicKey is off it only removes old own
                    // keys and returns true.
                    if (!(ret = AppendOwnPublicKey(sendOptions)))
                    {
                        GupLogger.LogString(String.Format("sendOptionsProblem {0}", sendOptionsProblem.ToString()), GupLogger.EGupLogType.eConfigError);
                        return false;
                    }

                    #endregion

                    // When only the public key is to be sent, ret keeps the true result of the
                    // attachment step and no encryption runs.
                    if ((sendOptions.IsEncrypt || sendOptions.IsSign))
                    {
                        string natText;

                        // The text returned by MustUseNagText is inserted at both body start and
                        // end, each separated by a newline, before encryption.
                        if (FeaturesCryptoEngine.MustUseNagText(out natText))
                        {
                            ((dynamic)this.Layer.GetItemProcessor<BodyInsertProcessor>(true))
                                .AddCustomBodyText(natText + "\n",
                                                   BodyInsertProcessor.ETextInsertType.EInsertStart);
                            ((dynamic)this.Layer.GetItemProcessor<BodyInsertProcessor>(true))
                                .AddCustomBodyText("\n" + natText,
                                                   BodyInsertProcessor.ETextInsertType.EInsertEnd);
                        }

                        ret = coProcMail.Encrypt(sendOptions, false);
                    }

                    if (!ret)
                    {
                        GupLogger.LogString("Mail encryptet ist false", GupLogger.EGupLogType.eWarning);
                        if (!silent)
                        MessageBox.Show(new ParentWin32Window()
                            , Resources.ProcessEmail_ErrorProcessingFailed
                            , Resources.ProductNameShort
                            , MessageBoxButtons.OK
                            , MessageBoxIcon.Error);

                        return false;
                    }
                    // Set before verification, so a mail that then fails verification already
                    // counts as processed, and a later attempt meets the MailAlreadyProcessed
                    // exception.
                    coProcMail.IsPGPProcessed = true;

                    if (!(this.Layer.GetItemProcessor<CryptoVerifyProcessor>(true) as CryptoVerifyProcessor).VerifyMail(sendOptions))
                    {
                        GupLogger.LogString("verify is false", GupLogger.EGupLogType.eWarning);
                        if (!silent)
                        MessageBox.Show(new ParentWin32Window()
                            , Resources.ProcessEmail_ErrorVerificationFailed
                            , Resources.ProductNameShort
                            , MessageBoxButtons.OK
                            , MessageBoxIcon.Error);
                        return false;
                    }

                    return ret;
                }
                else
                {
                    // Make sure the certificates are removed
                    RemoveOwnPublicKeys();
                    return true;
                }
            }            
        }

        /// <summary>
        /// Picks the first problem in a fixed order: S/MIME conflict, unknown style, other
        /// conflicts, signing with attachments-only, then attachment, key-status and signer-key
        /// checks. A problem is shown through GUIProxy and its result is returned, so the dialog
        /// decides whether sending continues. Missing or ambiguous keys throw instead.
        /// </summary>
        private bool CheckValidSendOption(out ESendOptionsProblem sendOptionsProblem, SendOptions sendOptions, bool silent)
        {
            using (new GupAutomaticLogger())
            {
                sendOptionsProblem = ESendOptionsProblem.NoProblem;

                #region check mail send options
                if (sendOptions.HasOlSMimeConflict)
                    sendOptionsProblem = ESendOptionsProblem.InvalidCryptoOperation_SMIMEConflicted;
                else if (sendOptions.DoEncryptSignAction && sendOptions.PGPStyleOpt.Val < SendOptions.PGPStyle.ClassicalPGP)
                    sendOptionsProblem = ESendOptionsProblem.InvalidSendFormat_FormatUnknown;
                else if (sendOptions.AnyConflicted)
                    sendOptionsProblem = ESendOptionsProblem.InvalidSendFormat_Conflict;
                else if (sendOptions.IsSign && sendOptions.PGPStyleOpt.Val == SendOptions.PGPStyle.PgpAttachmentsOnly)
                    sendOptionsProblem = ESendOptionsProblem.InvalidCryptoOperation_SignAllEncrypAttachmentsOnly;
                else
                {
                    // Attachments-only without a public key needs at least one attachment that is
                    // not inline.
                    if (sendOptions.EncryptAttachmentsOnly && !sendOptions.SendPublicKey)
                    {
                        if (!Layer.Attachments.Any((a) => a.IsInlineAttachment == false))
                        {
                            sendOptionsProblem = ESendOptionsProblem.InvalidSendFormat_NoAttachmentsForAttachmentsOnly;
                            // Returns at once, so the key checks below are skipped in this case.
                            return GUIProxy.ShowSendOptionsProblemDialog(this, sendOptionsProblem);
                        }
                    }
                    if (sendOptions.IsEncrypt && !sendOptions.IsValidKeyStatus)
                    {
                        // These two statuses throw so HandleSendOptionsExceptions can offer the
                        // missing-keys dialog; other invalid statuses only raise the
                        // InvalidKeyStatus problem.
                        if (sendOptions.KeyStatusOpt.Val == SendOptions.KeyStatus.KeysMissing ||
                            sendOptions.KeyStatusOpt.Val == SendOptions.KeyStatus.KeysAmbiguous)
                            throw new CryptoProcessorException(ECryptoProcessorError.MissingKeys, GUIStrings.ConfigError, null);

                        sendOptionsProblem = ESendOptionsProblem.InvalidKeyStatus;
                    }
                    else if (sendOptions.IsSign && sendOptions.SendFromPrimaryKey == null)
                        sendOptionsProblem = ESendOptionsProblem.InvalidCryptoOperation_MissingSignerkey;
                    else if (sendOptions.SendPublicKey && sendOptions.SendFromPrimaryKey == null)
                        sendOptionsProblem = ESendOptionsProblem.InvalidCryptoOperation_MissingOwnPublickey;
                }

                #endregion

                if (sendOptionsProblem != ESendOptionsProblem.NoProblem)
                    return GUIProxy.ShowSendOptionsProblemDialog(this, sendOptionsProblem);

                return true;
            }
        }

        // Removes the attached own public keys from this mail item
        protected void RemoveOwnPublicKeys()
        {
            using (new GupAutomaticLogger())
            {
                // Every attachment whose crypto processor reports CertificateType true is removed,
                // whichever send added it.
                this.Layer.Attachments.RemoveAttachments(a => (bool)((dynamic)a.GetItemProcessor<CryptoProcessorAttachment>(true)).CertificateType);
            }
        }

        /// <summary>
        /// Replaces any earlier own-key attachment with a fresh export of the sender's primary key.
        /// Returns true when no key is wanted. Returns false when the key is missing, the export
        /// fails, the attachment is not added, or any exception occurs; exceptions are only logged.
        /// </summary>
        protected bool AppendOwnPublicKey(SendOptions sendOptions)
        {
            using (new GupAutomaticLogger())
            {

                string publicKeyFilename = null;
                try
                {
                    // Old keys go first, so switching SendPublicKey off between attempts leaves no
                    // key on the mail.
                    RemoveOwnPublicKeys();

                    if (!sendOptions.SendPublicKey)
                        return true;

                    if (sendOptions.SendFromPrimaryKey == null)
                    {
                        GupLogger.LogString("You doesnt have a key for appending public key to mail", GupLogger.EGupLogType.eConfigError);
                        return false;
                    }

                    // Export key to temp directory
                    publicKeyFilename = GnuPG.ExportPublicKey(sendOptions.SendFromPrimaryKey.BestKeyId);
                    // Both an empty file name and a missing file count as a failed export.
                    if (string.IsNullOrEmpty(publicKeyFilename) || !System.IO.File.Exists(publicKeyFilename))
                    {
                        GupLogger.LogString(String.Format("Error in export of own public key {0}", sendOptions.SendFromPrimaryKey), GupLogger.EGupLogType.eConfigError);
                        return false;
                    }

                    var coInspectorMail = this.Layer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail;
                    return coInspectorMail.AddAttachment(EAttachmentTyp.eOwnPublicKey, publicKeyFilename) != null;
                }
                catch (Exception ex)
                {
                    GupLogger.LogException(ex);
                }
                finally
                {
                    // The temporary export file is deleted on every path once it exists.
                    if (!string.IsNullOrEmpty(publicKeyFilename) && File.Exists(publicKeyFilename))
                    {
                        File.Delete(publicKeyFilename);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Saves the mail, restores a PGP parent of a reply or forward, then sends. trySend is set
        /// and the MailSend wrapper removed first, so ItemSend does not cancel this second send.
        /// </summary>
        private bool SendItemAfterOptionsProccessing(SendOptions sendOptions)
        {
            using (new GupAutomaticLogger())
            {
                bool retval = true;

                Layer.Save(true);

                ComposeEventLogicBase.FixReplyForwardMail(Layer as MailItemLayer);
                trySend = true;
                RemoveWrapper<MailSend>();

                // With a known send window or an inline response, the Send button is clicked
                // through Win32; otherwise the item's own Send is called.
                if (this is ComposeEventLogicInlineResponse || _sendWndHandle != IntPtr.Zero)
                {
                    Belviren.OLCryptoEngine.Tools.ClickOlButton(_sendWndHandle, 4256, Constants.SendButtonClickThroughButtons);
                }
                else
                {
                    Layer.Send();
                }
                // Always true; a sending failure surfaces as an exception, which ItemSendTimer
                // catches.
                return retval;
            }
        }

        private void UpdateActiveSendOptions(bool retrieveFomMail)
        {
            MailItemLayer item = this.Layer as MailItemLayer;
            // Passes the current S/MIME encrypt state and cached sign state; retrieveFomMail is
            // false on the send path and true from the refresh timer.
            if (item != null)
                Layer.GetItemProcessor<SendOptionsProcessor>(true).SendOptionsSMimeChanged(item.SMimeEncryptState, item.SMimeSignStateCache, retrieveFomMail);
        }

        private void RefreshSMimeButtonTimer(ItemEventWrapper wrapper)
        {
            UpdateActiveSendOptions(true);
        }

        /// <summary>
        /// On success the mail has been sent and the method returns. On an exception the handler
        /// can repair, it reschedules itself after 30 ms. In every other case InitSendBase
        /// re-registers the handlers and watchers that ItemSend stopped.
        /// </summary>
        private void ItemSendTimer(ItemEventWrapper wrapper)
        {
            using (new GupAutomaticLogger())
            {
                SendOptionsProcessor sendOptionsProcessor = null;
                try
                {
                    sendOptionsProcessor = this.Layer.GetItemProcessor<SendOptionsProcessor>(true);
                                        
                    // S/MIME state is synchronized first so the options read next include the
                    // user's latest S/MIME choice.
                    UpdateActiveSendOptions(false);

                    SendOptions sendOptions = sendOptionsProcessor.GetActualSendOptions();

                    if (DoSendOptions(sendOptions, false))
                    {
                        if (SendItemAfterOptionsProccessing(sendOptions))
                        {
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    GupLogger.LogException(ex);
                    if (HandleSendOptionsExceptions(ex, sendOptionsProcessor))
                    {
                        StartProcessingMailForSending(wrapper.ComItem, 30);
                        return;
                    }
                }

                InitSendBase(wrapper.ComItem);
            }
        }

        private bool HandleSendOptionsExceptions(Exception ex, SendOptionsProcessor sendOptionsProcessor)
        {
            // Only CryptoProcessorException cases can be repaired; each repaired case returns
            // true, which makes ItemSendTimer retry.
            if (ex is CryptoProcessorException)
            {
                CryptoProcessorException cpException = ex as CryptoProcessorException;
                switch (cpException.CryptoProcessorError)
                {
                    case ECryptoProcessorError.UntrustedKeys:

                        // hook in new send options stuff
                        SendOptions.TrustKeys trustKeys;
                        if (GUIProxy.HandleErrorUntrustedKeys(this, cpException, out trustKeys))
                        {
                            // The trust choice is written persistently with the OverWrite
                            // provider, so the retry sees it.
                            sendOptionsProcessor.OverwriteSendOptionsPersistent(
                                new SendOptions()
                                {
                                    TrustKeysOpt = new SendOptions.Option<SendOptions.TrustKeys>(trustKeys, SendOptions.SendOptionsProvider.OverWrite)
                                });
                            
                            return true;
                        }
                        break;
                    case ECryptoProcessorError.InvalidKeys:
                        GUIProxy.HandleErrorInvalidKeys(this, cpException);
                        break;

                    case ECryptoProcessorError.MissingPGPStyle:
                        SendOptions.PGPStyle pgpStyle;
                        if (GUIProxy.HandleErrorMissingPGPStyle(this, cpException, out pgpStyle))
                        { 
                            sendOptionsProcessor.OverwriteSendOptionsUI(
                                new SendOptions()
                                { 
                                    PGPStyleOpt = new SendOptions.Option<SendOptions.PGPStyle>(pgpStyle, SendOptions.SendOptionsProvider.UserIRSetting)
                                });
                        
                            return true; 
                        }
                        break;

                    case ECryptoProcessorError.MissingKeys:
                        bool addRecipient;

                        if (GUIProxy.HandleErrorMissingKeys(this, cpException, sendOptionsProcessor.RecipientResolver, out addRecipient))
                        {
                            // When addRecipient is true, encryption is switched off for the retry;
                            // either way the processor is invalidated before retrying.
                            if (addRecipient)
                                sendOptionsProcessor.OverwriteSendOptionsUI(
                                    new SendOptions()
                                    {
                                        EncryptOpt = new SendOptions.Option<SendOptions.Encrypt>(SendOptions.Encrypt.No, SendOptions.SendOptionsProvider.UserIRSetting)
                                    });
                            sendOptionsProcessor.Invalidate();

                            return true;
                        }
                        break;

                    case ECryptoProcessorError.MailAlreadyProcessed:
                        DialogResult dr = GUIProxy.HandleErrorMailAlreadyProcessed(this, cpException);
                        // Yes clears the processed flag so the mail is processed again; No
                        // switches encryption and signing off for the retry; any other answer
                        // aborts.
                        if (dr == DialogResult.Yes)
                        {
                            ((dynamic)this.Layer.GetItemProcessor<CryptoProcessorMail>(true)).IsPGPProcessed = false;
                            return true;
                        }
                        if (dr == DialogResult.No)
                        {
                            sendOptionsProcessor.OverwriteSendOptionsUI(
                                new SendOptions()
                                {
                                    EncryptOpt = new SendOptions.Option<SendOptions.Encrypt>(SendOptions.Encrypt.No, SendOptions.SendOptionsProvider.UserIRSetting),
                                    SignOpt = new SendOptions.Option<SendOptions.Sign>(SendOptions.Sign.No, SendOptions.SendOptionsProvider.UserIRSetting)
                                });
                            sendOptionsProcessor.Invalidate();
                            return true;
                        }
                        break;

                    // Other error kinds, like non-crypto exceptions, show a generic dialog and
                    // never retry.
                    default:
                        GUIProxy.HandleErrorUnknownException(this, ex);
                        break;
                }
                return false;
            }
            else
                GUIProxy.HandleErrorUnknownException(this, ex);

            return false;
        }
        #endregion

        /// <summary>
        /// Registers one wrapper per watched property; additionalTime above zero overrides its
        /// DelayTime, e.g. 20 for SentOnBehalfOfName.
        /// </summary>
        private void ItemPropertyChanged(object item, ItemEvents10HandlerWithItem eventHandler, string prim, int additionalTime)
        {
            ItemPropertyChanged itemProperty = EventFactory.GetItemEvent<ItemPropertyChanged>(item as ItemEvents_10_Event, eventHandler);
            itemProperty.WatchProperties.Add(prim);
            if (additionalTime > 0)
                itemProperty.DelayTime = additionalTime;
            RegisterWrapper(itemProperty);
        }

        public void FreePropertyChangedWrapper()
        {
            ItemPropertyChanged itemPropertyChanged = GetWrapper<ItemPropertyChanged>() as ItemPropertyChanged;
            if (itemPropertyChanged != null)
            {
                // Its recipient timer is stopped and disposed, then the loop removes
                // ItemPropertyChanged wrappers until none remain.
                StopPropertyChangedWrapperTimer(itemPropertyChanged, true);
                while (RemoveWrapper<ItemPropertyChanged>()) ;
            }
        }

        protected void InitPropertyChangedWrapper(object item)
        {
            // Freed first so repeated initialization does not stack duplicate watchers.
            FreePropertyChangedWrapper();
            ItemPropertyChanged(item, ItemPropertyChangedTo, "To", 0);
            ItemPropertyChanged(item, ItemPropertyChangedSubject, "Subject", 0);
            ItemPropertyChanged(item, ItemPropertyChangedSendOnName, "SentOnBehalfOfName", 20);
        }

        protected void InitSendBase(object item)
        {
            this.Layer.InitUniqueId(false);
            var attachmentCount = this.Layer.Attachments.Count();

            trySend = false;
            // The send handler is added only when absent; SendItemAfterOptionsProccessing removes
            // it, so a later re-init registers it again.
            if (!HaveWrapper<MailSend>())
                RegisterWrapper(EventFactory.GetItemEvent<MailSend>(item as ItemEvents_10_Event, ItemSend));

            // The S/MIME refresh timer is created once and afterwards only restarted, since
            // ItemSend merely stops it.
            if (_refreshSMimeTimer == null)
            {
                _refreshSMimeTimer = EventFactory.GetTimerEvent_(item as ItemEvents_10_Event, RefreshSMimeButtonTimer, 1000, true);
                RegisterWrapper(_refreshSMimeTimer);
            }

            _refreshSMimeTimer.Start();
            
            InitPropertyChangedWrapper(item);
        }


        private bool StartPropertyChangedWrapperTimer(ItemEvents10EventWrapper wrapper)
        {
            // The timer is stored on the wrapper under RefreshRecipientsTimer, so each watched
            // property wrapper owns its own timer.
            Timer timer = (wrapper as ItemEventWrapper).GetData<Timer>("RefreshRecipientsTimer", null);

            if (timer == null)
            {
                (wrapper as ItemEventWrapper).AddData<Timer>("RefreshRecipientsTimer", new Timer());
                timer = (wrapper as ItemEventWrapper).GetData<Timer>("RefreshRecipientsTimer", null);
                // Each To change stops and restarts this 30 ms timer, so the recipient refresh
                // runs once changes pause.
                timer.Interval = 30;
                timer.Tick += TimerEvent;
            }
            if (timer != null)
                timer.Start();

            return timer != null;
        }

        private void StopPropertyChangedWrapperTimer(ItemEvents10EventWrapper wrapper, bool delTimer)
        {
            Timer timer = (wrapper as ItemEventWrapper).GetData<Timer>("RefreshRecipientsTimer", null);

            if (timer != null)
            {
                timer.Stop();
                if (delTimer)
                {
                    (wrapper as ItemEventWrapper).RemoveData("RefreshRecipientsTimer");
                    timer.Dispose();
                }
            }
        }

        private void TimerEvent(object sender, EventArgs e)
        {
            // The tick stops its own timer, so one burst of changes causes one refresh.
            if (sender is Timer)
                (sender as Timer).Stop();
            if (this.Layer != null)
            {
                this.Layer.Recipients.RefreshRecipients();

                this.Layer.GetItemProcessor<SendOptionsProcessor>(true).OnRecipientsChanged(this.Layer.Recipients);

                foreach (IRecipientLayer recip in this.Layer.Recipients)
                {
                    LogEvent.LogString(this.Layer, "Recip Resolved", recip.Name, recip.Address, -1, GupLogger.EGupLogType.eNormal);
                }
                
            }
        }

        protected void ItemPropertyChangedTo(ItemEvents10EventWrapper wrapper, object property)
        {
            LogEvent.LogString(this.Layer, "Property changed", property as string, "", -1, GupLogger.EGupLogType.eNormal);
            StopPropertyChangedWrapperTimer(wrapper, false);
            StartPropertyChangedWrapperTimer(wrapper);
            
        }
      
        protected void ItemPropertyChangedSubject(ItemEvents10EventWrapper wrapper, object property)
        {
            LogEvent.LogString(this.Layer, "Property changed", property as string, "", -1, GupLogger.EGupLogType.eNormal);
            this.Layer.GetItemProcessor<SendOptionsProcessor>(true).OnSubjectChange(this.Layer.Subject);
        }

        protected void ItemPropertyChangedSendOnName(ItemEvents10EventWrapper wrapper, object property)
        {
            LogEvent.LogString(this.Layer, "Property changed", property as string, "", -1, GupLogger.EGupLogType.eNormal);
            SendOptionsProcessor senProc = this.Layer.GetItemProcessor<SendOptionsProcessor>(true);
            // The on-behalf name wins; the sender's SMTP address is used when it is null or empty.
            String accountAddr = this.Layer.SentOnBehalfOfName ;

            if(String.IsNullOrEmpty(accountAddr))
                accountAddr = this.Layer.SmtpAdressSender ; 

            ConfigAccount.AssertAccountExists(accountAddr);
            senProc.OnSendFromChanged(accountAddr);
        }
        
        /// <summary>
        /// In case, the user replyed to a PGP protected mail, we restore this mail - short version.
        /// </summary>
        static void FixReplyForwardMail(MailItemLayer item)
        {
            using (new GupAutomaticLogger())
            {
                IMailItemLayer parentLayer = item.ReplyForwardParenLayer;

                if (parentLayer == null)
                    return;

                CryptoProcessorMail parentCpm = parentLayer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail;
                // Any parent except a PGP/MIME mail that is signed but not encrypted is restored,
                // and its last verb is set to Reply or Forward and saved.
                if (!(parentCpm.MailInfo.IsPGPMimeType && parentCpm.MailInfo.EncSigInfo.IsSigned && !parentCpm.MailInfo.EncSigInfo.IsEncrypted))
                {
                    (parentLayer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail).Restore();
                    OlTools.MapiLastVerbExecuted verbExecuted = OlTools.MapiLastVerbExecuted.None;

                    if (item.IsReply)
                    {
                        verbExecuted = OlTools.MapiLastVerbExecuted.Reply;
                    }
                    else if (item.IsForward)
                    {
                        verbExecuted = OlTools.MapiLastVerbExecuted.Forward;
                    }
                    if (verbExecuted != OlTools.MapiLastVerbExecuted.None)
                    {
                        parentLayer.SetMapiProperty("LastVerbExecuted", verbExecuted);
                        parentLayer.Save(true);
                    }
                }
            }
        }
       
        /// <summary>
        /// True only after a send attempt: the item's Sent flag, or true when reading it fails
        /// because the item was deleted or moved.
        /// </summary>
        protected bool CheckItemSent()
        {
            if (!trySend)
                return false;
            
            try
            {
                return Layer.Sent;
            }
            catch (Exception ex)
            {
                return OlTools.IsDeletedOrMovedMailException(ex);
            }
        }
    }
}
