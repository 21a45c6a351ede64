/*
 * Base for wrappers of events that deliver an item, passing that item to a stored handler when the
 * event fires or when FireManuell triggers it after a delay; the item also reaches
 * ExecEventPostHelper.
 */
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
                // The item given to FireManuell is captured here and handed to the handler once
                // the non-recurring timer fires; intervall 0 or less schedules nothing.
                ManualFireTimer = EventFactory.GetTimerEvent_(ComItem, d => { this.miEventHandlerWithArgs(item, null); }, intervall, false);
            }
        }

        /// <summary>
        /// The EventArgs parameter is ignored; without a handler neither the handler nor
        /// ExecEventPostHelper runs.
        /// </summary>
        protected void miEventHandlerWithArgs(object item, EventArgs argsNotNeededRightNow)
        {
            if (evHandler != null)
            {
                ExecEventHelper("Item", () => this.evHandler(this, item));
                ExecEventPostHelper(true, item);
            }
        }

        protected void miEventHandler(object item)
        {
            // Single-argument entry point that passes null for the unused EventArgs.
            miEventHandlerWithArgs(item, null);
        }
    }
}
