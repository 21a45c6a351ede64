using System;
using System.Collections.Generic;
using System.Linq;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel.UtilityExtensions;
using Microsoft.Office.Interop.Outlook;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.EventLogic;
using Belviren.Tools;
using Belviren.Tools.Extensions;
using Belviren.Tools.Logging;
// ReSharper disable StyleCop.SA0040

namespace Belviren.OLKernel.OutlookEventLogic
{
    using Belviren.OLKernel.Environment;
    using static Belviren.GPG.GnuPG;
    using Belviren.OLKernel.MessageInfo;
    using Belviren.Tools.NotifyEventManager;
    using System.Windows.Forms;
    using Belviren.OutlookCommon;
    using Resources = Belviren.OLCryptoEngine.Properties.Resources;
    using Environment = Belviren.OLCryptoEngine.Environment;
    using Belviren.OLCryptoEngine;
    using ExplorerPanelController = Belviren.OLCryptoEngine.ExplorerPanelController;
    using Belviren.OLCryptoEngine.ItemProcessor;
    using Belviren.OLCryptoEngine.SendOptionsProcessing;

    /// <summary>
    /// The Ol event Handler Implementation for crypto engine mail items
    /// </summary>
    public class MainEventLogic : EventLogicBase<IMailItemLayer>, INotify
    {
        /// <summary>
        /// The unique ids of the items whose key attachments were already imported.
        /// </summary>
        private static List<string> ImportedKeys;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainEventLogic"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="mailItem">The com item.</param>
        /// <param name="extraItem">The extra item.</param>
        public MainEventLogic(OlAbstractLayer parent, MailItem mailItem, object extraItem)
            : base(parent, mailItem, extraItem)
        {
        }
        static MainEventLogic()
        {
            ImportedKeys = new List<string>();
        }
        /// <summary>
        /// Deletes last read trigger for changes
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        private void OnDeleteLastReadItem(ItemEventWrapper mailEventWrapper)
        {
            var loadItemWrapperId = LoadUnloadEventLogic.LastItemLoad;
            if (!string.IsNullOrEmpty(loadItemWrapperId) && mailEventWrapper.WrapperId == loadItemWrapperId)
            {
                LoadUnloadEventLogic.LastItemLoad = string.Empty;
            }
        }

        /// <summary>
        /// Initializes the event logic.
        /// </summary>
        /// <param name="mailItem">The com event item.</param>
        /// <param name="extraItem">The extra item.</param>
        protected override void InitializeEventLogic(ItemEvents_10_Event mailItem, object extraItem)
        {
            this.RegisterWrapper(
                EventFactory.GetItemEvent<MailWrite>(mailItem, this.OnMailWriting));
            if (global::Belviren.OLCryptoEngine.Environment.FeaturesCryptoEngine.AddInIsDisabled)
            {
                return;
            }

            this.RegisterWrapper(
                EventFactory.GetItemEvent<MailRead>(mailItem, this.OnMailRead));
        }

        /// <summary>
        /// Save the temporary attachment files.
        /// </summary>
        /// <param name="attachments">The attachments for save.</param>
        /// <param name="tempFiles">The temporary file list object.</param>
        private void SaveTempAttachmentFiles(
            IEnumerable<IAttachmentLayer> attachments,
            List<TempFileHelper> tempFiles)
        {
            if (attachments != null)
            {
                foreach (var attach in attachments)
                {
                    var helper = new TempFileHelper();
                    tempFiles.Add(helper);
                    attach.SaveAsFile(helper.Filename);
                }
            }
        }
        /// <summary>
        /// Examines the attachments.
        /// </summary>
        /// <param name="attachmentsSenderObj">The com item holding the attachments.</param>
        /// <param name="immediateRelease">release this object after attachment handling</param>
        private void ExamineAttachments(object attachmentsSenderObj, bool immediateRelease)
        {
            var trigger = this;
            this.RegisterWrapper(
                EventFactory.GetTimerEvent_(
                attachmentsSenderObj,
                (a) =>
                {
                    if (!Environment.FeaturesCryptoEngine.CanDetectKeyInAttachments)
                    {
                        return;
                    }
                    if (ImportedKeys.Contains(trigger.Layer.UniqueId))
                    {
                        return;
                    }
                    // materialize and save it
                    var tempFiles = new List<TempFileHelper>();
                    try
                    {
                        // see if there is a Key attachment
                        if (Environment.FeaturesCryptoEngine.CanImportPublicKey)
                        {
                            var attachments = trigger.Layer.Attachments.Attachments.Where(l => l.GetItemProcessor<CryptoProcessorAttachment>(true).IsPublicKey);
                            SaveTempAttachmentFiles(attachments, tempFiles);
                        }

                        // see if there is a Key attachment
                        if (Environment.FeaturesCryptoEngine.CanImportKeyPair)
                        {
                            var attachments =
                                trigger.Layer.Attachments.Attachments.Where(
                                    l => l.GetItemProcessor<CryptoProcessorAttachment>(true).IsPrivateKey);
                            SaveTempAttachmentFiles(attachments, tempFiles);
                        }

                        if (tempFiles.Any())
                        {
                            Environment.GUIProxy.KmgmtDoKeyImport(tempFiles.Select(l => l.Filename).ToList());
                        }

                        // remember to not import this item next time
                        ImportedKeys.AddIfNotExists(trigger.Layer.UniqueId, 100);
                    }
                    finally
                    {
                        // remove them if we were the ones who materialized it
                        tempFiles.All(l => { l.Dispose(); return true; });
                        if (immediateRelease)
                        {
                            trigger.Dispose();
                        }
                    }
                }, 100));
        }

        /// <summary>
        /// Called when Mail is Read.
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        private void OnMailRead(ItemEvents10EventWrapper mailEventWrapper)
        {
            this.OnDeleteLastReadItem(mailEventWrapper);
            var exMan = this.Layer.ActiveWindow as Explorer;
            if (exMan != null)
            {
                ExplorerPanelController.TriggerSelectionChangeManuell(this.Layer.ActiveWindow, true);
            }
            if (this.Layer.MessageClass.StartsWith(@"IPM.Note.Secure.Encrypt") ||
                 this.Layer.MessageClass.StartsWith(@"IPM.Note.MOSSP") ||
                this.Layer.MessageClass.EndsWith(@"Emailpost_SIGN_Encrypt"))
            {
                if (this.Layer.MessageClass != @"IPM.Note")
                {
                    this.Layer.MessageClass = "IPM.Note";
                    this.Layer.Save(true);
                }

            }

            var cryptoMailProcessors = this.Layer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail;
            if (!cryptoMailProcessors.DoPGPProcessing)
            {
                this.ExamineAttachments(mailEventWrapper.ComItem, true);
                return;
            }
            cryptoMailProcessors.NotifyEventMailConstructed.RegisterNotifier(this, false);
            if ((bool)Environment.ConfigGnuPG.UseAsyncronDecryption)
            {
                this.RegisterWrapper(
                    EventFactory.GetItemEvent<MailReply>(mailEventWrapper.ComItem as ItemEvents_10_Event, this.OnReplyForwardDuringDecryption));
                this.RegisterWrapper(
                    EventFactory.GetItemEvent<MailReplyAll>(mailEventWrapper.ComItem as ItemEvents_10_Event, this.OnReplyForwardDuringDecryption));
                this.RegisterWrapper(
                    EventFactory.GetItemEvent<MailForward>(mailEventWrapper.ComItem as ItemEvents_10_Event, this.OnReplyForwardDuringDecryption));
                var propChange = EventFactory.GetItemEvent<ItemPropertyChanged>(mailEventWrapper.ComItem as ItemEvents_10_Event, (eventwrapper, args) =>
                {
                    Belviren.Tools.Logging.LogEvent.LogString(this.Layer, "OnPropertyChanged", args as string, string.Empty);
                    CryptoProcessorMail itemProcessors = this.Layer.GetItemProcessor<CryptoProcessorMail>(true);
                    if (itemProcessors != null)
                    {
                        itemProcessors.Restore();
                    }
                });
                propChange.WatchProperties.Add("Modified"); // Body gets changed on read by this event
                propChange.WatchProperties.Add("Saved"); // Body gets changed on read by this event
                this.RegisterWrapper(propChange);
                if (cryptoMailProcessors.MailInfo.MailType == PgpMailType.PGP_InlineOrPartitionedMSG &&
                    Environment.FeaturesCryptoEngine.IsReadAsPlainTextModeActive)
                {
                    this.Layer.BodyFormat = OlBodyFormat.olFormatPlain;
                    this.Layer.Body = "Lade...";
                }
                // decrypt, retry once after importing a missing signer key
                this.RegisterWrapper(
                    EventFactory.GetAsyncTaskEvent(mailEventWrapper.ComItem, "PGPDecrypt", 
                                                   (trigger) =>
                                                       {
                                                           var decrypted = cryptoMailProcessors.Decrypt(true, false);
                                                           if (!decrypted && cryptoMailProcessors.SignatureKeyIsMissing() &&
                                                               cryptoMailProcessors.AutoImportSignerKeyIfNeeded() && !this.IsDisposed)
                                                           {
                                                               decrypted = cryptoMailProcessors.Decrypt(true, false);
                                                           }
                                                           return decrypted;
                                                       },
                                                   (wait) =>
                                                       {
                                                           cryptoMailProcessors.ConstructMail(false);
                                                           this.ExamineAttachments(wait.ComItem, false);
                                                       },
                                                   null,null,
                                                   (t) =>
                                                       {
                                                           var taskEventWrapper = t as AyncTaskEventWrapper;
                                                           if (taskEventWrapper != null)
                                                           {
                                                               if (!taskEventWrapper.Success)
                                                               {
                                                                   this.ResetForwardReplyAll();
                                                               }
                                                               if (taskEventWrapper.Canceled)
                                                               {
                                                                   this.Dispose();
                                                               }
                                                           }
                                                       }));
            }
            else
            {
                if (!cryptoMailProcessors.Decrypt(false, false))
                {
                    this.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes the reply, reply all and forward wrappers.
        /// </summary>
        private void ResetForwardReplyAll()
        {
            this.RemoveWrapper<MailReply>();
            this.RemoveWrapper<MailReplyAll>();
            this.RemoveWrapper<MailForward>();
        }

        /// <summary>
        /// Registers the item events of a mail shown in the explorer.
        /// </summary>
        /// <param name="comItem">The com item.</param>
        private void RegisterExplorerItemEvents(object comItem)
        {
            if (this.IsDisposed || this.Layer == null)
            {
                return;
            }
            if (!this.Layer.IsComposeMail)
            {
                if (!this.HaveWrapper<BeforeItemMove>())
                {
                    this.RegisterWrapper(
                        EventFactory.GetItemEvent<BeforeItemMove>(comItem as ItemEvents_10_Event, this.OnMailBeforeItemMove));
                }
                if (!this.HaveWrapper<BeforeItemCopy>())
                {
                    this.RegisterWrapper(
                        EventFactory.GetItemEvent<BeforeItemCopy>(comItem as ItemEvents_10_Event, this.OnMailBeforeCopy));
                }
                if (!this.HaveWrapper<MailForward>())
                {
                    this.RegisterWrapper(
                        EventFactory.GetItemEvent<MailForward>(comItem as ItemEvents_10_Event, this.OnMailFwdAsync));
                }
                if (!this.HaveWrapper<MailReply>())
                {
                    this.RegisterWrapper(
                        EventFactory.GetItemEvent<MailReply>(comItem as ItemEvents_10_Event, new ItemEvents10CancelHandlerWithItem(this.OnMailReply)));
                }
                if (!this.HaveWrapper<MailReplyAll>())
                {
                    this.RegisterWrapper(
                        EventFactory.GetItemEvent<MailReplyAll>(comItem as ItemEvents_10_Event, this.OnMailReplyAll));
                }
                if (!this.HaveWrapper<WndMessageBeforeItemCloseExplorer>())
                {
                    this.RegisterWrapper(
                        EventFactory.GetOlEvent<WndMessageBeforeItemCloseExplorer>((object)(comItem as ItemEvents_10_Event), this.OnMailWindowClose));
                }
            }
        }

        /// <summary>
        /// Called when Mail is being written or send.
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        /// <param name="cancelEditWrite">Cancel the click down.</param>
        private void OnMailWriting(ItemEvents10EventWrapper mailEventWrapper, ref bool cancelEditWrite)
        {

            if (this.Layer.IsChangedByItemProcessor && LoadUnloadEventLogic.HasLastItem)
            {
                var loadItemWrapperEvent = EventFactory.FindEvent(LoadUnloadEventLogic.LastItemLoad);
                if (loadItemWrapperEvent != null)
                {
                    var targetMail = OlAbstractLayer.Find<IMailItemLayer>(loadItemWrapperEvent.ComItem);
                    if (targetMail != null && targetMail.IsEmpty)
                    {
                        this.Layer.GetItemProcessor<CryptoProcessorMail>(true).CopyCryptoFlagsToReply();
                    }
                }
            }
            if (((OlAbstractLayer)this.Layer).IsWriteProtected)
            {
                cancelEditWrite = true;
            }
        }

        /// <summary>
        /// Called when [mail saved].
        /// </summary>
        /// <param name="mailEventWrapper">The com interop wrapper.</param>
        /// <param name="comObj">The com obj.</param>
        /// <param name="cancelEditWrite">Cancel the operation.</param>
        private void OnMailSaved(ItemEvents10EventWrapper mailEventWrapper, object comObj, ref bool cancelEditWrite)
        {
            if (((OlAbstractLayer)this.Layer).IsWriteProtected)
            {
                cancelEditWrite = true;
            }
        }

        /// <summary>
        /// Called when [mail send].
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        private void OnMailSend(ItemEvents10EventWrapper mailEventWrapper)
        {
        }

        /// <summary>
        /// Called when [mail reply].
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        private void OnMailReply(ItemEvents10EventWrapper mailEventWrapper)
        {
        }

        /// <summary>
        /// Cancels reply, reply all or forward while the mail is being decrypted.
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        /// <param name="objCopy">The created item.</param>
        /// <param name="cancelCall">Cancel the call.</param>
        private void OnReplyForwardDuringDecryption(ItemEvents10EventWrapper mailEventWrapper, object objCopy, ref bool cancelCall)
        {
            if (cancelCall)
            {
                global::Belviren.OLKernel.Environment.LogLayer.LogString("Reply or forward already canceled");
                return;
            }
            Environment.GUIProxy.ShowMessageBox(new ParentWin32Window(), Resources.ProductNameShort, Resources.Msgbox_DecryptionInProgress, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            cancelCall = true;
        }

        /// <summary>
        /// Called when a watched property of the mail changed.
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        /// <param name="propertyName">The name of the changed property.</param>
        private void OnMailPropertyChanged(ItemEvents10EventWrapper mailEventWrapper, object propertyName)
        {
            Belviren.Tools.Logging.LogEvent.LogString(this.Layer, "OnPropertyChanged", propertyName as string, string.Empty);
            CryptoProcessorMail itemProcessors = this.Layer.GetItemProcessor<CryptoProcessorMail>(true);
            if (itemProcessors != null)
            {
                itemProcessors.Restore();
            }
        }

        /// <summary>
        /// Called when fwd or rpc.
        /// </summary>
        /// <param name="objItem">The obj item.</param>
        /// <param name="isFwd">if set to <c>true</c> [is FWD] or its rpc.</param>
        /// <returns></returns>
        private bool OnMailReplyFwd(object objItem, bool isFwd)
        {
            var mailItem = OlAbstractLayer.Find<IMailItemLayer>(objItem);
            if (mailItem is MailItemLayer)
            {
                if (isFwd)
                {
                    mailItem.IsForward = true;
                    mailItem.GetItemProcessor<CryptoProcessorMail>(true).DiscardCryptoFlagsOnReplyForward();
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
        /// Copies the send options of the parent mail to the created reply or forward.
        /// </summary>
        /// <param name="sender">The parent mail.</param>
        /// <param name="itemCreated">The created item.</param>
        private void CopySendOptionsAfterFwdRpc(IMailItemLayer sender, object itemCreated)
        {
            var encrypt = false;
            var sign = false;
            if (sender.GetItemProcessor<CryptoProcessorMail>(true).MailInfo != null)
            {
                encrypt = sender.GetItemProcessor<CryptoProcessorMail>(true).MailInfo.EncryptionInfoResult == EncryptionInfo.EncryptionSuccessful;
                sign = sender.GetItemProcessor<CryptoProcessorMail>(true).MailInfo.SignatureInfoResult == SignInfo.AllSignaturesValid;
            }
            if (encrypt || sign)
            {
                var inline = sender.GetItemProcessor<CryptoProcessorMail>(true).MailInfo.IsPGPInlineOrPartioned;
                var pgpMime = sender.GetItemProcessor<CryptoProcessorMail>(true).MailInfo.IsPGPMimeType;
                var pgpMineOnly = sender.GetItemProcessor<CryptoProcessorMail>(true).MailInfo.IsAttachmentsOnlyType;

                var sendOptions = new Belviren.OLCryptoEngine.SendOptionsProcessing.SendOptions(
                    SendOptions.SendOptionsProvider.ParentMail,
                    SendOptions.AccountState.NoChange,
                    encrypt ? SendOptions.Encrypt.ForceEncrypt : SendOptions.Encrypt.PerContentsSetting,
                    sign ? SendOptions.Sign.ForceSign : SendOptions.Sign.PerContentsSetting,
                    inline ? SendOptions.PGPStyle.PGPInlineOrPartitionedMIME :
                    pgpMime ? SendOptions.PGPStyle.PGPMime :
                    pgpMineOnly ? SendOptions.PGPStyle.PGPMimeAttachmentsOnly : SendOptions.PGPStyle.PerContentsSetting);
                // encrypt only by default - if we know that the parent was encrypted or signed
                var itemCreatedMailLayer = OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(itemCreated);
                (itemCreatedMailLayer.GetItemProcessor<SendOptionsProcessor>(true) as SendOptionsProcessor).SendOptionsInitParentSettings(sendOptions);
            }
        }

        /// <summary>
        /// Called when [mail forward].
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        /// <param name="objCopy">The created item.</param>
        /// <param name="cancelFwd">Cancel the call.</param>
        private void OnMailFwdAsync(ItemEvents10EventWrapper mailEventWrapper, object objCopy, ref bool cancelFwd)
        {
            if (!this.Layer.IsChangedByItemProcessor &&
                (this.Layer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail).Decrypt(false, false) &&
                this.Layer.IsChangedByItemProcessor)
            {
                ((OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(objCopy) as MailItemLayer).ReplyForwardParenLayer) = this.Layer;
            }

            this.OnMailReplyFwd(objCopy, true);
            this.CopySendOptionsAfterFwdRpc(this.Layer, objCopy);
        }

        /// <summary>
        /// Called when [mail reply].
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        /// <param name="objCopy">The created item.</param>
        /// <param name="cancelCall">Cancel the call.</param>
        private void OnMailReply(ItemEvents10EventWrapper mailEventWrapper, object objCopy, ref bool cancelCall)
        {

            ((OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(objCopy) as MailItemLayer).ReplyForwardParenLayer) = this.Layer;
            this.OnMailReplyFwd(objCopy, false);
            this.CopySendOptionsAfterFwdRpc(this.Layer, objCopy);
        }


        /// <summary>
        /// Called when [mail reply all].
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        /// <param name="objCopy">The created item.</param>
        /// <param name="cancelCall">Cancel the call.</param>
        private void OnMailReplyAll(ItemEvents10EventWrapper mailEventWrapper, object objCopy, ref bool cancelCall)
        {

            ((OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(objCopy) as MailItemLayer).ReplyForwardParenLayer) = this.Layer;
            this.OnMailReplyFwd(objCopy, false);
            this.CopySendOptionsAfterFwdRpc(this.Layer, objCopy);
        }
      
        /// <summary>
        /// Called when [mail window close].
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        /// <param name="cancelCall">Cancel the call.</param>
        private void OnMailWindowClose(ItemEventWrapper mailEventWrapper, ref bool cancelCall)
        {
            // discard changes because explorer doesnt ask for saving changes
            this.Layer.DiscardChanges();
        }

        /// <summary>
        /// Called when [mail before item move].
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        /// <param name="targetfolderEx">The targetfolder.</param>
        /// <param name="sourceFolder">The source folder.</param>
        /// <param name="cancelCall">Cancel the call.</param>
        private void OnMailBeforeItemMove(ItemEvents10EventWrapper mailEventWrapper, object targetfolderEx, object sourceFolder, ref bool cancelCall)
        {
            this.Layer.DiscardChanges();
        }
        /// <summary>
        /// Called when [mail before copy].
        /// </summary>
        /// <param name="mailEventWrapper">The event wrapper object</param>
        /// <param name="cancelCall">Cancel the call.</param>
        private void OnMailBeforeCopy(ItemEvents10EventWrapper mailEventWrapper, ref bool cancelCall)
        {
            this.Layer.DiscardChanges();
        }

        /// <summary>
        /// Notification dispatcher implementation
        /// </summary>
        public bool NotifierDisposed
        {
            get
            {
                return this.IsDisposed || this.Layer == null;
            }
        }

        /// <summary>
        /// Handles the notifications send from the object layer
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">The argument list</param>
        public void Notify(object sender, EventArgs args)
        {
            if (this.IsDisposed || this.Layer == null)
            {
                return;
            }
            // remove wrappers for replys
            this.ResetForwardReplyAll();
            var cryptoMailItemProcessor = sender as CryptoProcessorMail;
            if (cryptoMailItemProcessor != null &&
                (cryptoMailItemProcessor.IsProcessed || (cryptoMailItemProcessor.DoNotChangeMail && cryptoMailItemProcessor.DoPGPProcessing)))
            {
                using (GupComAutoRelease reply = new GupComAutoRelease(((OlAbstractLayer)((IMailItemLayer)this.Layer)).Item, false))
                {
                    if (reply.ValidComObj)
                    {
                        this.ExamineAttachments(reply.Item, true);
                    }
                }
            }
        }
    }

    
}
