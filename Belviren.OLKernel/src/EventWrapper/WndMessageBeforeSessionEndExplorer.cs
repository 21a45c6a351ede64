/*
 * Hooks WM_ENDSESSION (22) on the active explorer window resolved from a mail item, with a
 * cancelable handler, in eRemove mode.
 */
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    public class WndMessageBeforeSessionEndExplorer : WndMessageEventWrapperExplorer
    {
        public const int WM_ENDSESSION = 22;

        public WndMessageBeforeSessionEndExplorer(MailItem item, WrapperCancelEventHandler<ItemEventWrapper> evHandler)
            : base(item, evHandler, WM_ENDSESSION, EventFactory.ERemoveEvent.eRemove)
        {
        }
    }
}
