namespace Belviren.OLKernel.EventWrapper
{
    public class NewExplorer : GenericDefaultEventWrapperWithItem
    {
        public NewExplorer(global::Microsoft.Office.Interop.Outlook.Explorers item, WrapperEventHandlerWithItem<ItemEventWrapper> evHandler)
            : base(item, evHandler, EventFactory.ERemoveEvent.eDontRemove)
        {
        }
    }
}
