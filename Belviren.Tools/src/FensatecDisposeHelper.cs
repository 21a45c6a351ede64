/*
 * Base of disposable helpers: Dispose() frees managed and unmanaged parts, the finalizer only the
 * unmanaged ones. GupDisposeHelper is the same base under its second name.
 */
using System;

namespace Belviren.Tools
{
    public abstract class FensatecDisposeHelper : IDisposable
    {
        private bool _disposed;

        ~FensatecDisposeHelper()
        {
            DisposeOnce(false);
        }

        public void Dispose()
        {
            DisposeOnce(true);
            GC.SuppressFinalize(this);
        }

        private void DisposeOnce(bool freeManagedResources)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            Dispose(freeManagedResources);
        }

        public abstract void Dispose(bool freeManagedResources);
    }

    public abstract class GupDisposeHelper : FensatecDisposeHelper
    {
    }
}
