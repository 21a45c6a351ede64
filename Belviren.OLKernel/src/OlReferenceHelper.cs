/*
 * Wraps an Outlook COM object and ties its release to ComUtils reference tracking. At
 * construction, the object's Class property decides whether the wrapper will release it at all.
 * Optional flags register the object with ComUtils, either as a traced reference or as an
 * incremented one. Release, also reached through Dispose, acts at most once and keeps the count
 * ComUtils reports. ReferenceNoRelease hands the object out and cancels that release.
 */
namespace Belviren.OLKernel
{
    using Belviren.Tools;
    using Belviren.Tools.Logging;
    using Microsoft.Office.Interop.Outlook;
    using System;
    using System.Runtime.CompilerServices;

    public class OlReferenceHelper<T> : IOutlookObject, IDisposable where T: class
    {
        protected object _comObj;
        protected bool _incremented;
        protected int _olClass;
        protected bool _releaseObject;
        private int _releaseCount;

        public OlReferenceHelper(object comObj, bool incReference = false, bool traceReference = false)
        {
            // ReleaseCount holds the invalid marker until Release runs; -1 in _olClass means Class
            // has not been read yet.
            this._releaseCount = ComUtils.cComObjectInvalid;
            this._olClass = -1;
            this._comObj = comObj;
            // Only objects whose Class reads as zero or more are released; a failed read leaves -2
            // and the wrapper does nothing on release.
            this._releaseObject = this.OlClass >= 0;
            if (this._releaseObject)
            {
                if (traceReference)
                {
                    ComUtils.AddOutlookReference(this);
                    // With tracing, the object is registered first and then one runtime reference
                    // is dropped through GupCom.
                    GupCom.ReleaseComObject(this.ComObj, false);
                }
                if (incReference)
                {
                    this._incremented = true;
                    ComUtils.AddOutlookReference(this);
                }
            }
        }

        public void Dispose()
        {
            this.Release();
        }

        public int Release()
        {
            if (this._releaseObject)
            {
                // Cleared first, so repeat calls skip the release and return the stored count.
                this._releaseObject = false;
                this._releaseCount = ComUtils.ReleaseOutlookReference(this);
                // Only for incremented wrappers whose release reported the invalid marker, this
                // decrements the logger counter named after the OlObjectClass member, for example
                // olMail for a class value of 43.
                if ((this.ReleaseCount == ComUtils.cComObjectInvalid) && this._incremented)
                {
                    ComUtils.ComObjLogger.DecCounter(Enum.GetName(typeof(Microsoft.Office.Interop.Outlook.OlObjectClass), this.OlClass), string.Empty);
                }
            }
            return this.ReleaseCount;
        }

        public object ComObj
        {
            get
            {
                return this._comObj;
            }
            set
            {
                // A value that is not a T is stored as null, and the cached Class value is not
                // read again.
                this._comObj = value as T;
            }
        }

        public bool ValidObj
        {
            get
            {
                return OlTools.CheckOlObj(this.ComObj);
            }
        }

        public T OlObj
        {
            get
            {
                return (this._comObj as T);
            }
        }

        public T ReferenceNoRelease
        {
            get
            {
                this._releaseObject = false;
                return (this._comObj as T);
            }
        }

        public int ReleaseCount
        {
            get
            {
                return this._releaseCount;
            }
        }

        public int OlClass
        {
            get
            {
                if (this._olClass == -1)
                {
                    try
                    {
                        this._olClass = OlTools.GetProp<int>(this.ComObj, "Class", true);
                    }
                    catch
                    {
                        this._olClass = -2;
                    }
                }
                return this._olClass;
            }
        }
    }

    /// <summary>
    /// A wrapper that traces the reference without incrementing it.
    /// </summary>
    public class OlReferenceTraceHelper<T> : OlReferenceHelper<T> where T : class
    {
        public OlReferenceTraceHelper(T comObj) : base(comObj, false, true)
        {
        }
    }
}
