/*
 * Listens for an explorer-level inline-response-close notification on behalf of one mail item. The
 * constructor finds the explorer for the item, connects a private sink helper to it and, if that
 * connection succeeds, subscribes the base handler to the helper's InlineResponseClose event.
 * AddEvent and RemoveEvent act only while the helper exists. Dispose runs the base cleanup first
 * and then releases the helper.
 */
using Belviren.Tools;
using Belviren.Tools.Logging;
using System;

namespace Belviren.OLKernel.EventWrapper
{
    public class MailInlineresponseClose : ItemEvents10EventWrapperDefaultWithItem, IUseExplorerEvents
    {
        /// <summary>
        /// Per-instance sink connected to one explorer. It is null when no valid explorer was
        /// found, when the connection failed or when construction threw.
        /// </summary>
        private OlExplorerEvents_10_SinkHelper sinkHelper;

        public MailInlineresponseClose(global::Microsoft.Office.Interop.Outlook.MailItem mi, ItemEvents10HandlerWithItem evHandler)
            : base(mi,
              evHandler,
              EventFactory.ERemoveEvent.eRemove)
        {
            try
            {
                // The explorer reference taken here is released when the using block ends, after
                // ConnectTo has run.
                using (var explorer = new GupComAutoRelease(OlTools.GetActiveExplorer(mi)))
                {
                    if (explorer.ValidComObj)
                    {
                        this.sinkHelper = new OlExplorerEvents_10_SinkHelper();
                        if (!this.sinkHelper.ConnectTo(explorer.Item))
                        {
                            this.sinkHelper.Dispose();
                            this.sinkHelper = null;
                        }
                        // The base constructor ran before sinkHelper was set, when AddEvent could
                        // only return false. The handler is therefore added here once the helper
                        // is connected, and only if it was not already added.
                        if(!this.EventAdded)
                        {
                            if (this.sinkHelper != null)
                            {
                                this.EventAdded = this.AddEvent();
                            }
                        }
                    }
                }
            }
            catch (Exception ev)
            {
                this.sinkHelper = null;
                GupLogger.LogException(ev);
            }
        }

        public global::Microsoft.Office.Interop.Outlook.Explorer Explorer
        {
            get
            {
                return this._explorer;
            }
        }

        public override void Dispose()
        {
            if (!IsDisposed)
            {
                // The helper is still set while base.Dispose runs, so a RemoveEvent reached from
                // there can still unhook the handler.
                base.Dispose();
                if (this.sinkHelper != null)
                {
                    this.sinkHelper.Dispose();
                    this.sinkHelper = null;
                }
            }
        }

        protected override bool AddEvent()
        {
            if (this.sinkHelper != null)
            {
                this.sinkHelper.InlineResponseClose += miEventHandlerWithArgs;
                return true;
            }
            return false;
        }

        protected override bool RemoveEvent()
        {
            if (this.sinkHelper != null)
            {
                this.sinkHelper.InlineResponseClose -= miEventHandlerWithArgs;
                return true;
            }
            return false;
        }
   }
}
