/*
 * Declares an item processor that also exposes an Info string and is disposable.
 */
using System;

namespace Belviren.OLKernel.ItemProcessor
{
    public interface IItemInfoProcessor : IItemProcessor, IDisposable
    {
        string Info { get; }
    }
}
