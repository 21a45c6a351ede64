/*
 * Connects a wrapper to an Outlook Inspector's Activate event, subscribing in AddEvent and
 * unsubscribing in RemoveEvent via HookEvent on InspectorEvents_10_Event, created with removal
 * mode eRemove instead of eDontRemove.
 */
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    public class InspectorActivate : GenericDefaultEventWrapper
    {
        public InspectorActivate(Inspector item, WrapperEventHandler<ItemEventWrapper> evHandler)
            : base(item, evHandler, EventFactory.ERemoveEvent.eRemove)
        {
        }

        protected override bool AddEvent() => HookEvent<global::Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event>("Activate", true);

        protected override bool RemoveEvent() => HookEvent<global::Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event>("Activate", false);
    }
}
