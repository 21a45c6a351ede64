using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    public class ExplorerAttachmentSelectionChange : GenericDefaultEventWrapper
    {
        public ExplorerAttachmentSelectionChange(Explorer item, WrapperEventHandler<ItemEventWrapper> evHandler)
            : base(item, evHandler, EventFactory.ERemoveEvent.eDontRemove)
        {
        }
    }
}
