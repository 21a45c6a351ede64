/*
 * Routes the explorer's InlineResponse event to a wrapper handler through one sink helper that
 * every instance of this class shares. The first AddEvent creates the helper and connects it to
 * that instance's explorer; later instances reuse it whatever explorer they wrap. RemoveEvent
 * unhooks only this instance's handler. Dispose on any instance disposes the shared helper and
 * clears it, so the next AddEvent builds a new one.
 */
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;
using System;

namespace Belviren.OLKernel.EventWrapper
{
    public class MailInlineResponseGlobal : GenericDefaultEventWrapperWithItem
    {
        private static OlExplorerEvents_10_SinkHelper sharedSinkHelper;
        public MailInlineResponseGlobal(global::Microsoft.Office.Interop.Outlook.Explorer item, WrapperEventHandlerWithItem<ItemEventWrapper> evHandler) : base(item, evHandler, EventFactory.ERemoveEvent.eDontRemove)
        {
        }

        public override void Dispose()
        {
            if (!IsDisposed)
            { 
                base.Dispose();
                if (sharedSinkHelper != null)
                {
                    sharedSinkHelper.Dispose();
                    sharedSinkHelper = null;
                }
            }
        }

        protected void InitGlobalSinkHelper(MailInlineResponseGlobal evWrapper)
        {
            if (sharedSinkHelper == null)
            {
                // ConnectTo runs only at creation and its result is not checked. Whether or not it
                // connects, the helper stays shared.
                MailInlineResponseGlobal.sharedSinkHelper = new OlExplorerEvents_10_SinkHelper();
                MailInlineResponseGlobal.sharedSinkHelper.ConnectTo(evWrapper.ComItem as global::Microsoft.Office.Interop.Outlook.Explorer);
            }
        }

        static protected OlExplorerEvents_10_SinkHelper ExplorerSinkHelper
        {
            get
            {
                if (sharedSinkHelper == null)
                {
                    // This is reached only when the helper was never created or was cleared by a
                    // Dispose. AddEvent avoids it by calling InitGlobalSinkHelper first.
                    throw new System.ArgumentNullException("ExplorerSinkHelper");
                }
                return sharedSinkHelper;
            }
        }

        protected override bool AddEvent()
        {
            InitGlobalSinkHelper(this);
            ExplorerSinkHelper.InlineResponse += new System.EventHandler(miEventHandlerWithArgs);
            return true;
        }

        protected override bool RemoveEvent()
        {
            if (sharedSinkHelper != null)
            {
                // A new delegate with the same target and method compares equal, so this removes
                // the one added in AddEvent.
                sharedSinkHelper.InlineResponse -= new System.EventHandler(miEventHandlerWithArgs);
            }
            return true;
        }
    }
}
