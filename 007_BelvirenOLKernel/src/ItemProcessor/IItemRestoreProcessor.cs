using System;

namespace Belviren.OLKernel.ItemProcessor
{
    public interface IItemRestoreProcessor : IItemProcessor, IDisposable
    {
        bool Restore ();

        bool IsProcessed { get; }
    }
}
