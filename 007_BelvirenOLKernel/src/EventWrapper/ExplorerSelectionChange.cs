using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    public class ExplorerSelectionChange : GenericDefaultEventWrapper
    {
        public ExplorerSelectionChange(Explorer item, WrapperEventHandler<ItemEventWrapper> evHandler)
            : base(item, evHandler, EventFactory.ERemoveEvent.eDontRemove)
        {
        }
    }
}
