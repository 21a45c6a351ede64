/*
 * BindingList that a bound DataGridView can sort by a column's property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace GupGui
{
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool m_IsSorted;
        private PropertyDescriptor m_SortProperty;
        private ListSortDirection m_SortDirection;

        public SortableBindingList()
        {
        }

        public SortableBindingList(IEnumerable<T> items)
            : base(new List<T>(items))
        {
        }

        protected override bool SupportsSortingCore => true;

        protected override bool IsSortedCore => m_IsSorted;

        protected override PropertyDescriptor SortPropertyCore => m_SortProperty;

        protected override ListSortDirection SortDirectionCore => m_SortDirection;

        /// <summary>
        /// Sorts the backing list in place by the value prop reads from each item. The cast to
        /// List&lt;T&gt; holds because both constructors leave a List&lt;T&gt; as the backing
        /// store.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            var items = (List<T>)Items;
            items.Sort((a, b) =>
            {
                object x = prop.GetValue(a);
                object y = prop.GetValue(b);
                // Comparable values and nulls go through Comparer.Default, which puts null before
                // any value. Other values are compared by the ordinal order of their ToString
                // text, so "B" comes before "a".
                int result = x is IComparable || x == null || y == null
                    ? Comparer.Default.Compare(x, y)
                    : string.CompareOrdinal(x.ToString(), y.ToString());
                return direction == ListSortDirection.Ascending ? result : -result;
            });
            m_SortProperty = prop;
            m_SortDirection = direction;
            m_IsSorted = true;
            // A Reset makes bound controls reload every row in the new order.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override void RemoveSortCore()
        {
            // Only the sort state is cleared: the items keep their sorted order and no list change
            // is raised.
            m_IsSorted = false;
            m_SortProperty = null;
        }
    }
}
