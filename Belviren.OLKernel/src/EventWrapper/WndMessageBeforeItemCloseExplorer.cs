/*
 * Hooks WM_CLOSE (16) on the active explorer window resolved from a mail item, with a cancelable
 * handler, in eDontRemove mode.
 */
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    public class WndMessageBeforeItemCloseExplorer : WndMessageEventWrapperExplorer
    {
        public const int WM_CLOSE = 16;

        public WndMessageBeforeItemCloseExplorer(MailItem item, WrapperCancelEventHandler<ItemEventWrapper> evHandler)
            : base(item, evHandler, WM_CLOSE, EventFactory.ERemoveEvent.eDontRemove)
        {
        }
    }
}
