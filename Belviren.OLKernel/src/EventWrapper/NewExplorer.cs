/*
 * Hooks the NewExplorer event of an Explorers collection through the base HookEvent helper in
 * eDontRemove mode. AddEvent passes true to attach the handler and RemoveEvent passes false to
 * detach it.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class NewExplorer : GenericDefaultEventWrapperWithItem
    {
        public NewExplorer(global::Microsoft.Office.Interop.Outlook.Explorers item, WrapperEventHandlerWithItem<ItemEventWrapper> evHandler)
            : base(item, evHandler, EventFactory.ERemoveEvent.eDontRemove)
        {
        }

        protected override bool AddEvent() => HookEvent<global::Microsoft.Office.Interop.Outlook.ExplorersEvents_Event>("NewExplorer", true);

        protected override bool RemoveEvent() => HookEvent<global::Microsoft.Office.Interop.Outlook.ExplorersEvents_Event>("NewExplorer", false);
    }
}
