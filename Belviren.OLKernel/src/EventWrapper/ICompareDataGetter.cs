/*
 * Declares a disposable source exposing one untyped value to compare.
 */
using System;

namespace Belviren.OLKernel.EventWrapper
{
    public interface ICompareDataGetter : IDisposable
    {
        object DataToCompare { get; }
    }
}
