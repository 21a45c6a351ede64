using Microsoft.Office.Interop.Outlook;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Belviren.OLKernel.EventWrapper
{
    /// <summary>
    /// Event wrapper for the application item load event
    /// </summary>
    public class ApplItemLoad : GenericDefaultEventWrapperWithItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">Outlook Application object</param>
        /// <param name="evHandler">Event handler</param>
        public ApplItemLoad(Microsoft.Office.Interop.Outlook.Application item,
                            WrapperEventHandlerWithItem<ItemEventWrapper> evHandler)
            : base(item, evHandler, EventFactory.ERemoveEvent.eDontRemove)
        {
        }

        protected override bool AddEvent() => HookEvent<global::Microsoft.Office.Interop.Outlook.ApplicationEvents_11_Event>("ItemLoad", true);

        protected override bool RemoveEvent() => HookEvent<global::Microsoft.Office.Interop.Outlook.ApplicationEvents_11_Event>("ItemLoad", false);
    }
}
