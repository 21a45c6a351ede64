/*
 * Declares the pane operations a host must provide: six creators, each taking an explorer or
 * inspector object and a data payload and returning an untyped pane, plus a hider.
 */
namespace Belviren.OutlookCommon
{
    public interface IPanelProxy
    {
        object CreateExtraPaneReading(object explorer, object data);
        object CreateExtraPaneReadingInspector(object inspector, object data);
        object CreateExtraPaneSendOptionsInspector(object inspector, object data);
        object CreateExtraPaneSendOptionsInlineResponse(object explorer, object data);
        object CreateExtraPaneExplorerNotification(object explorer, object data);
        object CreateExtraPaneInspectorNotification(object inspector, object data);
        void HideExtraPane(object extraPane);
    }
}
