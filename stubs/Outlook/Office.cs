// Outlook's stand-in (Office core, stdole and Word types): the members the add-in calls, nothing more.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
    }

    public interface CommandBars
    {
        void ExecuteMso(string idMso);
    }
}

namespace stdole
{
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPictureDisp
    {
    }
}

namespace Microsoft.Office.Interop.Word
{
    public interface Document
    {
        Range Content { get; }
    }

    public interface Range
    {
        string Text { get; set; }
        void InsertBefore(string Text);
        void InsertAfter(string Text);
        void Cut();
    }
}
