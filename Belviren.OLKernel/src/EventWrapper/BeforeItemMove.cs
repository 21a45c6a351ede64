using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Belviren.OLKernel.EventWrapper
{
    /// <summary>
    /// Event wrapper for an outlook item beeing moved
    /// </summary>
    public class BeforeItemMove : ItemEvents10EventWrapperCancelWithItemItem
    {
        /// <summary>
        /// Private member variable storing folder this wrapper is connected to
        /// </summary>
        object _folder;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">Outlook item get events from</param>
        /// <param name="evHandler">Event handler</param>
        public BeforeItemMove(ItemEvents_10_Event item,
                             ItemEvents10CancelHandlerWithItemItem evHandler)
            : base(item, evHandler, EventFactory.ERemoveEvent.eDontRemove)
        {
            try
            {
                // Parent of an item is a folder - which allows to check for folder events
                this._folder = GupReflection.GetProperty<object>(this.Item, "Parent");
                using (GupComAutoRelease pr = new GupComAutoRelease(this._folder))
                {
                    if (pr.ValidComObj &&
                        (pr.Item is MAPIFolderEvents_12_Event))
                    {
                        this._folder = ComUtils.AddReference<object>(this._folder);
                    }
                    else
                    {
                        this._folder = null;
                    }
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
            }

            if (!this.EventAdded)
            {
                if (this._folder != null)
                {
                    this.EventAdded = this.AddEvent();
                }
            }
        }

        /// <summary>
        /// This event should be only raised if the wrapped object 
        /// is the first argument.
        /// </summary>
        protected override bool FireCondition(params object[] items)
        {
            if ((items != null) && (items.Length > 0))
            {
                ItemEventWrapper wrapper =
                    EventFactory.FindEvent(items[0]);

                return IsWrapperForSameItem(wrapper);
            }

            return false;
        }

        public override void Dispose()
        {
            if (!this.IsDisposed)
            {
                base.Dispose();
                ComUtils.ReleaseComObject(this._folder);
                this._folder = null;
            }
        }
    }
}
