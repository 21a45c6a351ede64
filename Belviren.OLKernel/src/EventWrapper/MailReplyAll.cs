/*
 * Passes an item's event source and with-item cancel handler to
 * ItemEvents10EventWrapperCancelWithItem in eDontRemove mode; hooking is inherited.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class MailReplyAll : ItemEvents10EventWrapperCancelWithItem
    {
        public MailReplyAll(global::Microsoft.Office.Interop.Outlook.ItemEvents_10_Event item, ItemEvents10CancelHandlerWithItem evHandler) : base(item, evHandler, EventFactory.ERemoveEvent.eDontRemove)
        {
        }
    }
}
