/*
 * Ties an item and handler to the Win32 WM_DESTROY message through the window-message wrapper
 * base.
 */
using System;

namespace Belviren.OLKernel.EventWrapper
{
    public class DestroyNativeWindow : WndMessageEventWrapper
    {
        public const int WM_DESTROY = 0x02;

        /// <summary>
        /// Gives the base a zero window handle and the eRemove option.
        /// </summary>
        public DestroyNativeWindow(object item, WrapperCancelEventHandler<ItemEventWrapper> evHandler)
            : base(item, IntPtr.Zero, evHandler, WM_DESTROY, EventFactory.ERemoveEvent.eRemove)
        {
        }
    }
}
