/*
 * Base for wrappers of cancellable events that hands the event's Cancel flag to a stored handler
 * and passes the handler's decision back to the caller.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public abstract class GenericCancelEventWrapper : ItemEventWrapper
    {
        private WrapperCancelEventHandler<ItemEventWrapper> evHandler;

        public GenericCancelEventWrapper(object item, WrapperCancelEventHandler<ItemEventWrapper> evHandler, EventFactory.ERemoveEvent eRemoveWrapper)
            : base(item, eRemoveWrapper)
        {
            this.evHandler = evHandler;
        }

        /// <summary>
        /// Does nothing when Cancel is already true or no handler is set; the local copy exists
        /// because a ref parameter cannot be captured in a lambda, and ExecEventPostHelper gets
        /// true only when the event stays uncancelled.
        /// </summary>
        protected void miEventHandler(ref bool Cancel)
        {
            if (!Cancel && evHandler != null)
            {
                var localCancel = Cancel;
                ExecEventHelper("Bool", () => this.evHandler(this, ref localCancel));
                Cancel = localCancel;

                LogEventWrapper.LogString(this, "Bool", string.Format("Cancel: {0}", Cancel.ToString().PadRight(5)));

                ExecEventPostHelper(!Cancel);
            }
        }
    }
}
