using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    public class InspectorActivate : GenericDefaultEventWrapper
    {
        public InspectorActivate(Inspector item, WrapperEventHandler<ItemEventWrapper> evHandler)
            : base(item, evHandler, EventFactory.ERemoveEvent.eRemove)
        {
        }
    }
}
