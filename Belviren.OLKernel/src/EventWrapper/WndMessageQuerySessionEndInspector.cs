/*
 * Hooks WM_QUERYENDSESSION (17) on the inspector window resolved from a mail item, in eDontRemove
 * mode; the handler's cancel flag is returned from the hook.
 */
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    public class WndMessageQuerySessionEndInspector : WndMessageEventWrapperInspector
    {
        public const int WM_QUERYENDSESSION = 17;

        public WndMessageQuerySessionEndInspector(MailItem item, WrapperCancelEventHandler<ItemEventWrapper> evHandler)
            : base(item, evHandler, WM_QUERYENDSESSION, EventFactory.ERemoveEvent.eDontRemove)
        {
        }
    }
}
