/*
 * Passes an item's event source and plain handler to ItemEvents10EventWrapperDefault in
 * eDontRemove mode; all hooking is inherited.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class MailRead : ItemEvents10EventWrapperDefault
    {
        public MailRead(global::Microsoft.Office.Interop.Outlook.ItemEvents_10_Event mi, ItemEvents10Handler evHandler) : 
            base(mi, 
                 evHandler, 
                 EventFactory.ERemoveEvent.eDontRemove)
        {
        }
    }
}
