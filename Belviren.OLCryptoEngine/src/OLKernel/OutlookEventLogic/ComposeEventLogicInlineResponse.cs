/*
 * Connects an inline reply or forward shown in the Outlook explorer to compose and send handling
 * and to an explorer side panel. Initialization hooks the close event first. When the add-in is
 * enabled and the item is a compose mail, it then captures the send window handle, sets up sending
 * and starts a timer watchdog that keeps trying to show the panel. Closing hides the panel, checks
 * whether the item was sent and disposes the layer; disposing this logic also hides the panel
 * while the close wrapper is still registered.
 */
using Belviren.OLCryptoEngine;
using Belviren.OLCryptoEngine.Environment;
using Belviren.OLCryptoEngine.ItemProcessor;

using Belviren.OLKernel;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel.OutlookEventLogic;

using Belviren.OutlookCommon;

using Belviren.Tools;
using Belviren.Tools.Caches;
using Belviren.Tools.Logging;

using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.OutlookEventLogic
{
    public class ComposeEventLogicInlineResponse : ComposeEventLogicBase
    {






        public ComposeEventLogicInlineResponse(OlAbstractLayer parent, ItemEvents_10_Event olItem, object extraItem) : base(parent, olItem, extraItem) { }



        protected void StartWatchDogInlineresponseVisible(object explorer)
        {
            // The explorer is cast with as, so a non-Explorer argument reaches the timer as null;
            // wd_Inlineresponse_OnShow calls back into this method when showing fails.
            this.RegisterWrapper(EventFactory.GetTimerEvent_(explorer as Explorer, new WrapperEventHandler<ItemEventWrapper>(this.wd_Inlineresponse_OnShow), 20, false));
        }

        protected override void InitializeEventLogic(ItemEvents_10_Event olItem, object extraItem)
        {
            // This is registered before the disabled check, so closing still runs cleanup and
            // disposes the layer even when the add-in is off.
            this.RegisterWrapper(EventFactory.GetItemEvent<MailInlineresponseClose>(olItem, new ItemEvents10HandlerWithItem(this.MailInlineResponse_Close)));
            if (FeaturesCryptoEngine.AddInIsDisabled) return;
            if (base.Layer.IsComposeMail)
            {
                // The same extraItem is later passed to the watchdog as the explorer; when it is
                // null, _sendWndHandle is left unchanged.
                if (extraItem != null) { _sendWndHandle = new ParentWin32Window(extraItem).Handle; }
                RemoveHiddenSendHandler();
                this.InitSendBase(olItem);
                StartWatchDogInlineresponseVisible(extraItem);
            }
        }

        private void MailInlineResponse_Close(ItemEvents10EventWrapper wrapper, object obj)
        {
            ExplorerPanelController.HidePanel(ExplorerPanelController.EPanelTyp.EInlineResponse, wrapper);
            FreePropertyChangedWrapper();
            CheckItemSent();
            this.RemoveWrapper<MailInlineresponseClose>();
            // The close wrapper is removed before the layer is disposed, so a later Dispose of
            // this logic finds no wrapper and skips a second HidePanel.
            this._layer.Dispose();
        }

        public override void Dispose()
        {
            ItemEventWrapper itemEventWrapper = GetWrapper<MailInlineresponseClose>();
            if (itemEventWrapper != null) { ExplorerPanelController.HidePanel(ExplorerPanelController.EPanelTyp.EInlineResponse, itemEventWrapper); }
            base.Dispose();
        }


        private void wd_Inlineresponse_OnShow(ItemEventWrapper wrapper)
        {
            bool ret = ExplorerPanelController.ShowPanel(ExplorerPanelController.EPanelTyp.EInlineResponse, wrapper, base.Layer);
            // A false result leads to a new watchdog on the same explorer, so showing is retried
            // until ShowPanel succeeds.
            if (!ret) { StartWatchDogInlineresponseVisible(wrapper.Item as Explorer); }
        }
    }
}
