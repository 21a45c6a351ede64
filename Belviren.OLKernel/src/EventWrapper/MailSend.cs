/*
 * Passes an item's event source and cancelable handler to ItemEvents10EventWrapperCancel in
 * eRemove mode; all hooking is inherited.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class MailSend : ItemEvents10EventWrapperCancel
    {
        public MailSend(global::Microsoft.Office.Interop.Outlook.ItemEvents_10_Event item, ItemEvents10CancelHandler evHandler) : 
            base(item, 
                 evHandler, 
                 EventFactory.ERemoveEvent.eRemove)
        {
        }
    }
}
