/*
 * Base for wrappers of plain events without arguments, running a stored handler when the event
 * fires or, on request, after a delay through a timer wrapper.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public abstract class GenericDefaultEventWrapper : ItemEventWrapper
    {
        private WrapperEventHandler<ItemEventWrapper> evHandler;

        protected GenericDefaultEventWrapper(object item, WrapperEventHandler<ItemEventWrapper> evHandler, EventFactory.ERemoveEvent eRemoveWrapper) 
            : base(item, eRemoveWrapper)
        {
            this.evHandler = evHandler;
        }
        /// <summary>
        /// After the base call, a positive intervall schedules a non-recurring TimerEventWrapper on
        /// ComItem that runs miEventHandler; intervall 0 or less schedules nothing here.
        /// </summary>
        public override void FireManuell(int intervall = 1, object item = null)
        {
            base.FireManuell(intervall, item);
            if (intervall > 0)
            {
                ManualFireTimer = EventFactory.GetTimerEvent_(ComItem, d => { this.miEventHandler(); }, intervall, false);
            }
        }

        protected void miEventHandler()
        {
            // Without a handler nothing runs, not even ExecEventPostHelper, which otherwise always
            // receives true.
            if (evHandler != null)
            {
                ExecEventHelper("Unit", InvokeMtdEventHelper);
                ExecEventPostHelper(true);
            }
        }

        private void InvokeMtdEventHelper()
        {
            evHandler(this);
        }
    }
}
