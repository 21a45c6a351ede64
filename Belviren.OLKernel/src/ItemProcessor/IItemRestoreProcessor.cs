using System;

namespace Belviren.OLKernel.ItemProcessor
{
    public interface IItemRestoreProcessor : IItemProcessor, IDisposable
    {
        bool Restore ();

        bool IsProcessed { get; }

        /// <summary>The item's HTML body before processing.</summary>
        string HTMLBody { get; }
    }
}
