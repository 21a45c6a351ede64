using Belviren.Tools;
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;

namespace Belviren.OLKernel.EventWrapper
{
    /// <summary>
    /// Event wrapper for an outlook item beeing copied
    /// </summary>
    public class BeforeItemCopy : ItemEvents10EventWrapperCancel, IUseExplorerEvents
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">Outlook item get events from</param>
        /// <param name="evHandler">Event handler</param>
        public BeforeItemCopy(ItemEvents_10_Event item,
                             ItemEvents10CancelHandler evHandler)
            : base(item, evHandler, EventFactory.ERemoveEvent.eDontRemove)
        {
        }

        /// <summary>
        /// Explorer accessor
        /// </summary>
        public Explorer Explorer
        {
            get
            {
                return this._explorer;
            }
        }

        /// <summary>
        /// Only fire event if item is selected in current explorer
        /// </summary>
        protected override bool FireCondition(params object[] items)
        {
            if (this.Explorer != null)
            {
                IEnumerable<ItemEventWrapper> selItems = null;
                try
                {
                    selItems = OlTools.GetSelected(this.Explorer, true);

                    foreach (var item in selItems)
                    {
                        if (this.IsWrapperForSameItem(item, false))
                            return true;
                    }
                }
                finally
                {
                    if (selItems != null)
                    {
                        foreach (var selItem in selItems)
                            selItem.Dispose();
                    }
                }
            }

            return false;
        }
    }
}
