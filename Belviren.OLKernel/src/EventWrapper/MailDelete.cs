/*
 * Wraps BeforeDelete with eRemove, so it unregisters after the first delete its handler lets
 * through without throwing.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class MailDelete : ItemEvents10EventWrapperCancelWithItem
    {
        public MailDelete(global::Microsoft.Office.Interop.Outlook.ItemEvents_10_Event item, ItemEvents10CancelHandlerWithItem evHandler) :
            base(item,
                 evHandler,
                 EventFactory.ERemoveEvent.eRemove)
        {
        }
    }
}
