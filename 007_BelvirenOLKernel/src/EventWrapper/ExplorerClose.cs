using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    public class ExplorerClose : GenericDefaultEventWrapper
    {
        public ExplorerClose(Explorer item, WrapperEventHandler<ItemEventWrapper> evHandler)
            : base(item, evHandler, EventFactory.ERemoveEvent.eDontRemove)
        {
        }
    }
}
