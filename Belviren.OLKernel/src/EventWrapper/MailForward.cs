/*
 * Wraps Forward with eDontRemove, so it stays hooked and runs its handler for every forward of the
 * item.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class MailForward : ItemEvents10EventWrapperCancelWithItem
    {
        public MailForward(global::Microsoft.Office.Interop.Outlook.ItemEvents_10_Event item, ItemEvents10CancelHandlerWithItem evHandler) :
            base(item,
                 evHandler,
                 EventFactory.ERemoveEvent.eDontRemove)
        {
        }
    }
}
