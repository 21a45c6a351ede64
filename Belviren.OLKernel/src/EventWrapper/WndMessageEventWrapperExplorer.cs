/*
 * Hooks a window message on the explorer window that OlTools resolves from the item. The base is
 * built with no handle. The constructor then gets the active explorer, throws if there is none,
 * and subclasses that explorer's window handle. Dispose releases the explorer COM reference before
 * the base cleanup.
 */
using Belviren.Tools;
using Belviren.OutlookCommon;
using System;

namespace Belviren.OLKernel.EventWrapper
{
    public class WndMessageEventWrapperExplorer : WndMessageEventWrapper
    {
        private object activeExplorer;

        public WndMessageEventWrapperExplorer(
            object item,
            WrapperCancelEventHandler<ItemEventWrapper> evHandler,
            int WM_MESSAGE,
            EventFactory.ERemoveEvent eRemoveWrapper
            ) :
            base(item, IntPtr.Zero, evHandler, WM_MESSAGE, eRemoveWrapper)
        {
            activeExplorer = OlTools.GetActiveExplorer(item);
            if (activeExplorer == null)
            {
                throw new System.Exception("GetActiveExplorer returned null");
            }
            this.InitSubClassWindowHandle((new ParentWin32Window(activeExplorer)).Handle);
        }

        public override void Dispose()
        {
            if (!IsDisposed)
            {
                ComUtils.ReleaseComObject(this.activeExplorer);
                this.activeExplorer = null;
                base.Dispose();
            }
        }
    }
}
