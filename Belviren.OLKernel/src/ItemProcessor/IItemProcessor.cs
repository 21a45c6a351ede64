using System;

namespace Belviren.OLKernel.ItemProcessor
{
    /// <summary>A processor a layer keeps for its item (GetItemProcessor); disposed with the layer.</summary>
    public interface IItemProcessor : IDisposable
    {
    }
}
