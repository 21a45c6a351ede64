/*
 * Hooks WM_CLOSE (16) on the inspector window resolved from the given inspector, with a cancelable
 * handler, in eRemove mode.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class WndMessageBeforeCloseInspector : WndMessageEventWrapperInspector
    {
        public const int WM_CLOSE = 16;

        public WndMessageBeforeCloseInspector(global::Microsoft.Office.Interop.Outlook.Inspector item, WrapperCancelEventHandler<ItemEventWrapper> evHandler)
            : base(item, evHandler, WM_CLOSE, EventFactory.ERemoveEvent.eRemove)
        {
        }
    }
}
