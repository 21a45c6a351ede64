using System;
using Belviren.OLKernel.EventWrapper;

namespace Belviren.OLKernel.EventLogic
{
    /// <summary>A group of event wrappers with common tasks for one layer.</summary>
    public interface IEventLogicBase<LayerInterface> : IDisposable where LayerInterface : class
    {
        bool IsDisposed { get; }

        void RegisterWrapper(ItemEventWrapper eventWrapper);

        ItemEventWrapper GetWrapper<T>();

        bool HaveWrapper<T>();
    }
}
