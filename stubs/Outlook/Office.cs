// Outlook's stand-in (Office core and Word types; stdole comes from its NuGet package): the members the add-in calls, nothing more.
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
        void Delete();
    }
}
