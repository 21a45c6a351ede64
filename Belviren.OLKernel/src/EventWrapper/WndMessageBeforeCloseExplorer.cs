/*
 * Hooks WM_CLOSE (16) on the active explorer window resolved from the given explorer, with a
 * cancelable handler, in eRemove mode.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class WndMessageBeforeCloseExplorer : WndMessageEventWrapperExplorer
    {
        public const int WM_CLOSE = 16;

        public WndMessageBeforeCloseExplorer(global::Microsoft.Office.Interop.Outlook.Explorer item, WrapperCancelEventHandler<ItemEventWrapper> evHandler) :
            base(item, evHandler, WM_CLOSE, EventFactory.ERemoveEvent.eRemove)
        {
        }
    }
}
