/*
 * Watches PropertyChange of an item and hands on only the property names listed in
 * WatchProperties, optionally after DelayTime ms. It uses eDontRemove, so it stays hooked after
 * every run.
 */
using System.Collections.Generic;

namespace Belviren.OLKernel.EventWrapper
{
    /// <summary>PropertyChange of an item for the properties in WatchProperties, DelayTime ms after the change.</summary>
    public class ItemPropertyChanged : ItemEvents10EventWrapperDefaultWithItem
    {
        public ItemPropertyChanged(global::Microsoft.Office.Interop.Outlook.ItemEvents_10_Event item, ItemEvents10HandlerWithItem evHandler) :
            base(item,
                 evHandler,
                 EventFactory.ERemoveEvent.eDontRemove)
        {
        }

        public ICollection<string> WatchProperties { get; } = new List<string>();

        public int DelayTime { get; set; }

        /// <summary>
        /// The property name is items[0]; a non-string argument becomes null and does not match.
        /// Example: WatchProperties {"Subject"} and a change of "Body" gives false.
        /// </summary>
        protected override bool FireCondition(params object[] items)
        {
            return items.Length > 0 && WatchProperties.Contains(items[0] as string);
        }

        /// <summary>
        /// With DelayTime &gt; 0 and a watched name, a timer calls the base handler after DelayTime
        /// ms, and that handler checks FireCondition again. Otherwise the base handler runs at once
        /// and does the filtering itself.
        /// </summary>
        protected override void miEventHandler(object item)
        {
            if (DelayTime > 0 && FireCondition(item))
            {
                EventFactory.GetTimerEvent_(ComItem, d => base.miEventHandler(item), DelayTime, false);
            }
            else
            {
                base.miEventHandler(item);
            }
        }
    }
}
