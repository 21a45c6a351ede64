/*
 * Passes an item's event source and cancelable handler to ItemEvents10EventWrapperCancel in
 * eRemove mode; all hooking is inherited.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class MailReadComplete : ItemEvents10EventWrapperCancel 
    {
         public MailReadComplete(global::Microsoft.Office.Interop.Outlook.ItemEvents_10_Event mi, ItemEvents10CancelHandler evHandler) :
             base(mi, 
                  evHandler, 
                  EventFactory.ERemoveEvent.eRemove)
         {
         } 
    }
}
