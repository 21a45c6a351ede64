/*
 * Hooks WM_ENDSESSION (22) on the inspector window resolved from a mail item, with a cancelable
 * handler, in eRemove mode.
 */
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    public class WndMessageBeforeSessionEndInspector : WndMessageEventWrapperInspector
    {
        public const int WM_ENDSESSION = 22;

        public WndMessageBeforeSessionEndInspector(MailItem item, WrapperCancelEventHandler<ItemEventWrapper> evHandler)
             : base(item, evHandler, WM_ENDSESSION, EventFactory.ERemoveEvent.eRemove)
        {
        }
    }
}
