/*
 * Manages a mail item opened in its own Outlook inspector window. Until the item is opened, only
 * the Open event is hooked. On Open, a compose mail gets send handling, and a forward with a known
 * parent is rebuilt from the decrypted parent. A read mail instead gets its save settings adjusted
 * and close and delete hooks. In both cases a timer watchdog waits for the inspector and then
 * attaches a send-options or reading pane, retrying while no pane can be created. After a read
 * mail closes, Open is hooked again, so reopening the same item repeats the cycle.
 */
using Belviren.OLCryptoEngine;
using Belviren.OLCryptoEngine.Environment;
using Belviren.OLCryptoEngine.ItemProcessor;

using Belviren.OLKernel;
using Belviren.OLKernel.Debugging;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.OutlookEventLogic;

using Belviren.OLKernel.ObjectLayer;
using Belviren.OutlookCommon;

using Belviren.Tools;
using Belviren.Tools.Caches;
using Belviren.Tools.Logging;

using Microsoft.Office.Interop.Outlook;


namespace Belviren.OLKernel.OutlookEventLogic
{
    public class ComposeEventLogicInspector : ComposeEventLogicBase
    {
        public ComposeEventLogicInspector(OlAbstractLayer parent, ItemEvents_10_Event olItem, object extraItem) : base(parent, olItem, extraItem) { }

        protected override void InitializeEventLogic(ItemEvents_10_Event olItem, object extraItem)
        {
            if (FeaturesCryptoEngine.AddInIsDisabled) return;
            // Only Open is hooked here; close, delete and the watchdog are registered once the
            // item is actually opened.
            this.RegisterWrapper(EventFactory.GetItemEvent<MailOpen>(olItem, new ItemEvents10CancelHandler(this.MailOpen_Open)));
        }

        protected void ReRegisterOpen(ItemEvents_10_Event olItem)
        {
            // Compose mails are never re-registered; for others, Open is hooked again only when
            // the item was not sent and no Open wrapper already exists, which prevents a duplicate
            // handler.
            if (!base.Layer.IsComposeMail)
            {
                //when a mail is sent and is not a member of compose order, anymore 
                if ((!CheckItemSent()) && (!this.HaveWrapper<MailOpen>())) { this.RegisterWrapper(EventFactory.GetItemEvent<MailOpen>(olItem, new ItemEvents10CancelHandler(this.MailOpen_Open))); }
            }
        }

        protected void StartWatchDogInspectorVisible()
        {
            // The inspector is taken through GupComAutoRelease in a using block, and the timer is
            // registered with that inspector while the block is open.
            using (GupComAutoRelease _in = new GupComAutoRelease(((IMailItemLayer)base.Layer).Inspector))
            {
                this.RegisterWrapper(EventFactory.GetTimerEvent_(_in.Item as Inspector, new WrapperEventHandler<ItemEventWrapper>(this.wd_Inspector_OnShow), 30, false));
            }
        }

        private void MailOpen_Open(ItemEvents10EventWrapper wrapper, ref bool cancel)
        {
            (base.Layer as OlAbstractLayer).RemoveLogic("ReRegisterOpenHelperLogic");
            // The helper logic is removed above before this check, so it goes away even when the
            // add-in is disabled.
            if (FeaturesCryptoEngine.AddInIsDisabled) return;
            if (base.Layer.IsComposeMail)
            {
                RemoveHiddenSendHandler();
                InitSendBase(wrapper.ComItem);
                this.RegisterWrapper(EventFactory.GetItemEvent<MailClose>(wrapper.ComItem as ItemEvents_10_Event, new ItemEvents10CancelHandler(this.Mail_Close1)));
				// Only a forward with a known parent layer is rebuilt from the parent's decrypted
				// content; replies and new mails skip this step.
				if(base.Layer is MailItemLayer layer && layer.IsForward && layer.ReplyForwardParenLayer != null)
				{
				    (layer.GetItemProcessor<CryptoProcessorMail>(true) as CryptoProcessorMail).ConstructFromDecrypted(layer.ReplyForwardParenLayer, true, true);
				}
            }
            else
            {
                // For read mails, save settings are adjusted before the close and delete hooks are
                // registered.
                base.Layer.GetItemProcessor<CryptoProcessorMail>(true).AdjustSaveSettings();
                this.RegisterWrapper(EventFactory.GetItemEvent<MailClose>(wrapper.ComItem as ItemEvents_10_Event, new ItemEvents10CancelHandler(this.Mail_Close)));
                this.RegisterWrapper(EventFactory.GetItemEvent<MailDelete>(wrapper.ComItem as ItemEvents_10_Event, new ItemEvents10CancelHandlerWithItem(this.Mail_Delete)));                
            }
            StartWatchDogInspectorVisible();
        }

        private void Mail_Close(ItemEvents10EventWrapper wrapper, ref bool cancel)
        {
            // If the item processor changed the item, closing with olDiscard drops those changes
            // instead of saving them; then the active inspector is cleared and Open is
            // re-registered for a later reopen.
            if (base.Layer.IsChangedByItemProcessor) { (wrapper.Item as MailItem).Close(OlInspectorClose.olDiscard); }
            (base.Layer as MailItemLayer).ActiveWindowInspector = null;
            this.ReRegisterOpen(wrapper.ComItem as MailItem);
        }

        private void Mail_Close1(ItemEvents10EventWrapper wrapper, ref bool cancel)
        {
        }

        private void Mail_Delete(ItemEvents10EventWrapper wrapper, object item, ref bool Cancel)
        {
            // Deleting a read mail discards any pending changes held by the layer.
            Layer.DiscardChanges();
        }

        private void wd_Inspector_OnShow(ItemEventWrapper wrapper)
        {
            var mailItemLayer = base.Layer as MailItemLayer;
            mailItemLayer.ActiveWindowInspector = wrapper.ComItem;
            // A pane is attached to compose mails and to read mails whose processor reports
            // MsgFilePresent; other read mails only get the active inspector recorded above.
            if (base.Layer.IsComposeMail || (base.Layer.GetItemProcessor<CryptoProcessorMail>(true).MsgFilePresent))
            {
                if (base.Layer.IsComposeMail) { _extraPane = GUIProxy.CreateExtraPaneSendOptionsInspector(wrapper.Item as Inspector, base.Layer); }
                else { _extraPane = GUIProxy.CreateExtraPaneReadingInspector(wrapper.Item as Inspector, base.Layer); }
                // A null pane restarts the watchdog for a later attempt; the window handle and
                // print preview are set only once a pane exists.
                if (_extraPane == null) { StartWatchDogInspectorVisible(); return; }
                _sendWndHandle = new ParentWin32Window(wrapper.ComItem as Inspector).Handle;
                base.Layer.ShowPrintPreview(false);
            }
          
        }

    }
}
