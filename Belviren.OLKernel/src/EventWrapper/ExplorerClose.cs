/*
 * Connects a wrapper to an Outlook Explorer's Close event, subscribing in AddEvent and
 * unsubscribing in RemoveEvent via HookEvent on ExplorerEvents_10_Event, with the base handler and
 * removal mode eDontRemove.
 */
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    public class ExplorerClose : GenericDefaultEventWrapper
    {
        public ExplorerClose(Explorer item, WrapperEventHandler<ItemEventWrapper> evHandler)
            : base(item, evHandler, EventFactory.ERemoveEvent.eDontRemove)
        {
        }

        protected override bool AddEvent() => HookEvent<global::Microsoft.Office.Interop.Outlook.ExplorerEvents_10_Event>("Close", true);

        protected override bool RemoveEvent() => HookEvent<global::Microsoft.Office.Interop.Outlook.ExplorerEvents_10_Event>("Close", false);
    }
}
