/*
 * Compares a wrapped item's stored compare data against an entry ID; its add and remove event
 * hooks throw, so the wrapper does its setup only through its constructors.
 */
namespace Belviren.OLKernel.EventWrapper
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;

    public class CompareEventWrapper : ItemEventWrapper
    {
        protected CompareEventWrapper(object item,
                                   EventFactory.ERemoveEvent removeWrapper,
                                   string additionalName = null)
            : base(item, removeWrapper, additionalName)
        {
        }

        public CompareEventWrapper(object item, string additionalName = null)
            : base(item, additionalName)
        {
        }

        public bool SameEntryId(string entryId)
        {
            // Null or empty entryId, or missing compare data, gives false; otherwise the match is
            // exact and case-sensitive, so "AB" fails against "ab".
            return (this.CompareData != null &&
                    this.CompareData.DataToCompare != null &&
                    !String.IsNullOrEmpty(entryId) &&
                    entryId.Equals(this.CompareData.DataToCompare));
        }

        protected override bool AddEvent()
        {
            throw new NotImplementedException("Use constructor");
        }

        protected override bool RemoveEvent()
        {
            throw new NotImplementedException("Use constructor");
        }
    }
}
