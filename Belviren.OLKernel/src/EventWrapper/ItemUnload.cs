/*
 * Wraps Unload with eRemove, so it unregisters after the first handler run that does not throw.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class ItemUnload : ItemEvents10EventWrapperDefault
    {
        public ItemUnload(global::Microsoft.Office.Interop.Outlook.ItemEvents_10_Event item, ItemEvents10Handler evHandler) :
            base(item,
                 evHandler,
                 EventFactory.ERemoveEvent.eRemove)
        {
        }
    }
}
