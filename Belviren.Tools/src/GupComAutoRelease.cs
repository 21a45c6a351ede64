/*
 * Holds a host COM object for a using block and releases it at the end (unless told not to).
 * Item gives late-bound (dynamic) access to the object.
 */
using System;

namespace Belviren.Tools
{
    public class GupComAutoRelease : IDisposable
    {
        private readonly bool release;

        public GupComAutoRelease(object comObj, bool release = true) : this(null, comObj, release)
        {
        }

        public GupComAutoRelease(Type owner, object comObj, bool release = true)
        {
            ComObj = comObj;
            this.release = release;
            LayerName = owner?.Name ?? string.Empty;
        }

        public object ComObj { get; private set; }

        public dynamic Item => ComObj;

        public bool ValidComObj => GupCom.IsComObject(ComObj);

        /// <summary>Name of the type that holds the object (for logging).</summary>
        public string LayerName { get; }

        public T GetItem<T>() where T : class => ComObj as T;

        public void Dispose()
        {
            if (release && ComObj != null) GupCom.ReleaseComObject(ComObj);
            ComObj = null;
        }
    }

    /// <summary>The same helper under its other name.</summary>
    public class FensatecComAutoRelease : GupComAutoRelease
    {
        public FensatecComAutoRelease(object comObj, bool release = true) : base(comObj, release)
        {
        }

        public FensatecComAutoRelease(Type owner, object comObj, bool release = true) : base(owner, comObj, release)
        {
        }
    }
}
