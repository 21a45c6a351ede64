/*
 * Hooks a window message on the inspector window that OlTools resolves from the item. The base is
 * built with no handle. The constructor then gets the inspector, throws if there is none, and
 * subclasses that inspector's window handle. Dispose releases the inspector COM reference before
 * the base cleanup.
 */
using Belviren.Tools;
using Belviren.OutlookCommon;
using System;

namespace Belviren.OLKernel.EventWrapper
{
    public class WndMessageEventWrapperInspector : WndMessageEventWrapper
    {
        private object inspector;

        public WndMessageEventWrapperInspector(
            object item,
            WrapperCancelEventHandler<ItemEventWrapper> evHandler,
            int WM_MESSAGE,
            EventFactory.ERemoveEvent eRemoveWrapper
            ) :
            base(item, IntPtr.Zero, evHandler, WM_MESSAGE, eRemoveWrapper)
        {
            inspector = OlTools.GetInspector(item);
            if (inspector == null)
            {
                throw new System.Exception("GetInspector returned null");
            }
            this.InitSubClassWindowHandle((new ParentWin32Window(inspector)).Handle);
        }

        public override void Dispose()
        {
            if (!IsDisposed)
            {
                ComUtils.ReleaseComObject(this.inspector);
                this.inspector = null;
                base.Dispose();
            }
        }
    }
}
