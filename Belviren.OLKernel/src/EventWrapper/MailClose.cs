/*
 * Wraps Close with eRemove, so it unregisters after the first Close whose handler neither threw
 * nor canceled.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class MailClose : ItemEvents10EventWrapperCancel
    {
        public MailClose(global::Microsoft.Office.Interop.Outlook.ItemEvents_10_Event item, ItemEvents10CancelHandler evHandler) :
            base(item,
                 evHandler,
                 EventFactory.ERemoveEvent.eRemove)
        {
        }
    }
}
