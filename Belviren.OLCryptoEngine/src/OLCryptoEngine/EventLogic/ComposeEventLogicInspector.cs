/*
 * Wires an Outlook mail item's inspector window to the crypto layer through event wrappers
 * registered on this logic. An open wrapper reacts to the item opening: it rebuilds the send logic
 * and registers close handlers, plus a delete handler for read mails. For forwarded or send-again
 * compose mails, it rebuilds content from the parent layer. Both kinds of mail then get a timer
 * wrapper on the inspector, which records the active inspector and creates the extra pane,
 * retrying while the pane comes back null. Closing clears the active inspector and re-arms the
 * open wrapper unless the compose mail was already sent.
 */
using Microsoft.Office.Interop.Outlook;
using Belviren.GpgQueue;
using Belviren.OLKernel;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OutlookCommon;
using Belviren.Tools;
using Belviren.Tools.Logging;
using static Belviren.OLCryptoEngine.Environment;
using Belviren.OLCryptoEngine.ItemProcessor;
using System.Windows.Forms;

namespace Belviren.OLCryptoEngine.EventLogic
{
    public class ComposeEventLogicInspector : ComposeEventLogicBase
    {
        public ComposeEventLogicInspector(OlAbstractLayer parent, ItemEvents_10_Event olItem, object extraItem) : base(parent, olItem, extraItem)
        {
        }

		protected void RegisterMailOpen(ItemEvents_10_Event olItem)
		{	

            // At most one MailOpen wrapper exists, so re-registration after a close does nothing
            // while one is still registered.
            if (!HaveWrapper<MailOpen>())
            {
                MailOpen mailOpen = EventFactory.GetItemEvent<MailOpen>(olItem, OnMailOpen);
                RegisterWrapper(mailOpen);
                // On first initialization HaveModalInspector_ is still false, so this manual fire
                // only happens on later re-registrations after the property was set true.
                if (HaveModalInspector)
                {
                    mailOpen.FireManuell(3000);
                }
            }

		}


        public bool HaveModalInspector
        {
            get
            {
                return HaveModalInspector_;
            }
            set
            {
                // Only a real change fires the registered open wrapper, passing 1000 for true and
                // 0 for false. Setting it right after initialization finds the wrapper registered
                // there.
                if (this.HaveModalInspector_ != value)
                {
                    this.HaveModalInspector_ = value;
                    ItemEventWrapper wrapper = GetWrapper<MailOpen>();
                    if (wrapper != null)
                    {
                        ((wrapper as MailOpen)).FireManuell(value ? 1000 : 0);
                    }
                }
            }
        }

		protected override void InitializeEventLogic(ItemEvents_10_Event olItem, object extraItem)
        {

			// When the add-in is disabled neither the open wrapper nor the base logic is set up.
			if (FeaturesCryptoEngine.AddInIsDisabled) return;

			RegisterMailOpen(olItem);
			// The base receives null instead of extraItem.
			base.InitializeEventLogic(olItem, null);
		}

		protected void ReRegisterOpen(ItemEvents_10_Event olItem)
		{
			// Re-arming open lets the next display of the same item run OnMailOpen again, except
			// once the compose mail has been sent.
			if (!CheckComposeMailSent()) RegisterMailOpen(olItem);

		}

		protected void StartWatchDogInspectorVisible()
        {
			// The inspector reference is released in finally after the timer wrapper has been
			// registered.
			var tmpItem = new GupComAutoRelease(this.Layer.Inspector);
			try
			{
				RegisterWrapper(EventFactory.GetTimerEvent_(tmpItem.Item as Inspector , inspectorVisble, 30));
			}
			finally
			{
				tmpItem.Dispose();
			}
        }

		private void OnMailOpen(ItemEvents10EventWrapper eventWrapper, ref bool cancel)
		{

            ((Layer as OlAbstractLayer)).RemoveLogic(nameof(SendEventLogic));
            ((Layer as MailItemLayer)).InitEventLogic<SendEventLogic>();
            if (FeaturesCryptoEngine.AddInIsDisabled) return;

            if (Layer.IsComposeMail)
            {
                SendAgainHandler.HandleCaseSendAgainButton(Layer as MailItemLayer);
                RegisterWrapper(EventFactory.GetItemEvent<MailClose>((eventWrapper.ComItem as ItemEvents_10_Event), OnComposeMailClose));

                var l = Layer as MailItemLayer;
                // Example: a forward whose parent layer is set rebuilds from the decrypted parent
                // with (true, true); a plain reply or a forward without a parent skips this.
                if (l != null && (l.IsForward || l.IsSendAgain) && l.ReplyForwardParenLayer != null)
                {
                    l.GetItemProcessor<CryptoProcessorMail>().ConstructFromDecrypted(l.ReplyForwardParenLayer, true, true);
                }
            }
            else
            {
                RegisterWrapper(EventFactory.GetItemEvent<MailClose>((eventWrapper.ComItem as ItemEvents_10_Event), OnInspectorMailClose));
                RegisterWrapper(EventFactory.GetItemEvent<MailDelete>((eventWrapper.ComItem as ItemEvents_10_Event), OnMailDelete));
            }
			// Runs for compose and read mails alike; inspectorVisble does the pane work once the
			// timer fires.
			StartWatchDogInspectorVisible();
		}

        void OnInspectorMailClose(ItemEvents10EventWrapper wrapper, ref bool cancel)
		{
			// If the item processor altered the read mail, it is closed with discard so those
			// changes are not saved.
			if (this.Layer.IsChangedByItemProcessor)
			{
				(wrapper.Item as MailItem).Close(OlInspectorClose.olDiscard);
			}
			OnMailClose(wrapper, ref cancel);

		}

		void OnComposeMailClose(ItemEvents10EventWrapper wrapper, ref bool cancel)
		{
			OnMailClose(wrapper, ref cancel);
		}

		void OnMailClose(ItemEvents10EventWrapper wrapper, ref bool cancel)
		{
            (Layer as MailItemLayer).ActiveWindowInspector = null;
			ReRegisterOpen(wrapper.ComItem as MailItem);
		}

		void OnMailDelete(ItemEvents10EventWrapper eventWrapper, object inbox, ref bool cancel)
		{
			// Changes are discarded only when CheckLayer holds.
			if (CheckLayer) Layer.DiscardChanges(false); 
		}

		private void inspectorVisble(ItemEventWrapper wrapper)
		{
            (Layer as MailItemLayer).ActiveWindowInspector = wrapper.ComItem;

            // Read mails get a pane only when the processor reports NeedMake.
            if (Layer.IsComposeMail || Layer.GetItemProcessor<CryptoProcessorMail>().NeedMake )
			{
				if (Layer.IsComposeMail)
				{
					_extraPane = GUIProxy.CreateExtraPaneSendOptionsInspector(wrapper.Item as Inspector , Layer);
				}
				else
				{
					_extraPane = GUIProxy.CreateExtraPaneReadingInspector(wrapper.Item as Inspector , Layer);
				}
				
				// A null pane restarts the timer and returns early, leaving the window handle and
				// print preview untouched until a later attempt succeeds.
				if (_extraPane == null)
				{
					StartWatchDogInspectorVisible();
					return;
				}
				_sendWndHandle = new ParentWin32Window(wrapper.ComItem as Inspector).Handle;
			    Layer.ShowPrintPreview(false);
			}
			
		}

        bool HaveModalInspector_;
	}
}
