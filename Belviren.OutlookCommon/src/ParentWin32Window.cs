using System;
using System.Windows.Forms;

namespace Belviren.OutlookCommon
{
    /// <summary>
    /// Owner window for dialogs: the window of an explorer or inspector (any object that is a window),
    /// or, without one, Outlook's active window.
    /// </summary>
    public class ParentWin32Window : IWin32Window
    {
        public ParentWin32Window() : this(GupOutlookCommon.Application?.ActiveWindow())
        {
        }

        public ParentWin32Window(object explorerOrInspectorOrWindow)
        {
            Handle = (explorerOrInspectorOrWindow as IWin32Window)?.Handle ?? Form.ActiveForm?.Handle ?? IntPtr.Zero;
        }

        public IntPtr Handle { get; }
    }
}
