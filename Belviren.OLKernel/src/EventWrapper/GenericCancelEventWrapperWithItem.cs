/*
 * Base for wrappers of cancellable events that also carry an item, passing both the item and the
 * Cancel flag to a stored handler and returning its decision.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public abstract class GenericCancelEventWrapperWithItem<ItemClass> : ItemEventWrapper
    {
        private WrapperCancelEventHandlerWithItem<ItemEventWrapper> evHandler;

        protected GenericCancelEventWrapperWithItem(ItemClass item, WrapperCancelEventHandlerWithItem<ItemEventWrapper> evHandler, EventFactory.ERemoveEvent eRemoveWrapper)
            : base(item, eRemoveWrapper)
        {
            this.evHandler = evHandler;
        }

        /// <summary>
        /// Skipped when already cancelled or without a handler; the ref flag is copied for the
        /// lambda and written back, and the item also goes to ExecEventPostHelper along with
        /// whether the event went ahead.
        /// </summary>
        protected void miEventHandler(object item, ref bool Cancel)
        {
            if (!Cancel && evHandler != null)
            {
                var localCancel = Cancel;
                ExecEventHelper("Bool&Item", () => this.evHandler(this, item, ref localCancel));
                Cancel = localCancel;

                LogEventWrapper.LogString(this, "Bool&Item", string.Format("Cancel: {0}", Cancel.ToString().PadRight(5)));

                ExecEventPostHelper(!Cancel, item);
            }
        }
    }
}
