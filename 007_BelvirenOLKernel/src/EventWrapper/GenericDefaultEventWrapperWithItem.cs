using System;

namespace Belviren.OLKernel.EventWrapper
{
    public abstract class GenericDefaultEventWrapperWithItem : ItemEventWrapper
    {
        private WrapperEventHandlerWithItem<ItemEventWrapper> evHandler;

        protected GenericDefaultEventWrapperWithItem(object item, 
                                                     WrapperEventHandlerWithItem<ItemEventWrapper> evHandler, 
                                                     EventFactory.ERemoveEvent eRemoveWrapper) : base(item, eRemoveWrapper)
        {
            this.evHandler = evHandler;
        }

        public override void FireManuell(int intervall = 1, object item = null)
        {
            base.FireManuell(intervall, item);
            if (intervall > 0)
            {
                ManualFireTimer = EventFactory.GetTimerEvent_(ComItem, d => { this.miEventHandlerWithArgs(item, null); }, intervall, false);
            }
        }

        protected void miEventHandlerWithArgs(object item, EventArgs argsNotNeededRightNow)
        {
            object localitem = item;
            if (evHandler != null)
            {
                ExecEventHelper("Item", () => this.evHandler(this, localitem));
                ExecEventPostHelper(true, localitem);
            }
        }

        protected void miEventHandler(object item)
        {
            miEventHandlerWithArgs(item, null);
        }
    }
}
