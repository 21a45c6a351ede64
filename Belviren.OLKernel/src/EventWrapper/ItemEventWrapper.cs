using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    /// <summary>
    /// Base of every event wrapper: hooks one event of an Outlook object (AddEvent / RemoveEvent),
    /// registers itself with the EventFactory (wrappers of the same item share a WrapperId and its data)
    /// and, after its handler ran, removes itself as its ERemoveEvent says.
    /// </summary>
    public abstract class ItemEventWrapper : IDisposable
    {
        protected Explorer _explorer;
        private ICompareDataGetter compareData;
        private bool ownsCompareData;

        protected ItemEventWrapper(object item, EventFactory.ERemoveEvent eRemoveWrapper, string additionalName = null)
            : this(item, additionalName)
        {
            this.eRemoveWrapper = eRemoveWrapper;
            if (this is IUseExplorerEvents)
            {
                _explorer = OlTools.GetActiveExplorer(item) as Explorer;
            }
            EventAdded = AddEvent();
            EventFactory.AddEvent(this);
        }

        /// <summary>A wrapper that hooks nothing and is not registered (for comparisons).</summary>
        protected ItemEventWrapper(object item, string additionalName = null)
        {
            Item = item;
            AdditionalName = additionalName;
            WrapperId = Guid.NewGuid().ToString();
            eRemoveWrapper = EventFactory.ERemoveEvent.eDontRemove;
        }

        public string WrapperId { get; set; }

        public string AdditionalName { get; set; }

        public object Item { get; }

        public object ComItem => Item;

        public bool IsDisposed { get; private set; }

        public bool DisposeAllowed => !IsDisposed;

        public EventFactory.ERemoveEvent eRemoveWrapper { get; }

        public bool EventAdded { get; set; }

        public TimerEventWrapper ManualFireTimer { get; set; }

        public IMsgIDProvider MsgIDProvider { private get; set; }

        public ICompareDataGetter CompareData => compareData;

        /// <summary>The entry id the wrapper compares with (the item's, when known).</summary>
        public string EntryId => compareData?.DataToCompare as string;

        protected abstract bool AddEvent();

        protected abstract bool RemoveEvent();

        /// <summary>Adds (or removes) the wrapper's miEventHandler to the named event of the item's interface TSource.</summary>
        protected bool HookEvent<TSource>(string eventName, bool add)
        {
            EventInfo ev = typeof(TSource).GetEvent(eventName);
            if (!(Item is TSource) || ev == null) return false;
            int count = ev.EventHandlerType.GetMethod("Invoke").GetParameters().Length;
            MethodInfo handler = GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(m => m.Name == "miEventHandler" && m.GetParameters().Length == count);
            Delegate d = Delegate.CreateDelegate(ev.EventHandlerType, this, handler);
            if (add) ev.AddEventHandler(Item, d); else ev.RemoveEventHandler(Item, d);
            return true;
        }

        /// <summary>Whether the event concerns this wrapper; the arguments are the event's.</summary>
        protected virtual bool FireCondition(params object[] items)
        {
            return true;
        }

        /// <summary>Stops a pending manual firing; derived wrappers start a new one after <paramref name="intervall"/> ms.</summary>
        public virtual void FireManuell(int intervall = 1, object item = null)
        {
            if (ManualFireTimer != null)
            {
                EventFactory.RemoveEvent(ManualFireTimer);
                ManualFireTimer = null;
            }
        }

        public void SetCompareData(ICompareDataGetter data, bool disposeWithWrapper)
        {
            if (ownsCompareData && compareData != null && !ReferenceEquals(compareData, data))
            {
                compareData.Dispose();
            }
            compareData = data;
            ownsCompareData = disposeWithWrapper;
        }

        /// <summary>Same Outlook item: the same object, or (unless only references count) the same compare data.</summary>
        public bool IsWrapperForSameItem(ItemEventWrapper wrapper, bool checkReference = false)
        {
            if (wrapper == null)
            {
                return false;
            }
            if (ReferenceEquals(Item, wrapper.Item) || ReferenceEquals(this, wrapper))
            {
                return true;
            }
            object mine = checkReference ? null : compareData?.DataToCompare;
            return mine != null && mine.Equals(wrapper.CompareData?.DataToCompare);
        }

        public void AddData(string key, object data) => EventFactory.AddEventData(this, key, data);

        public T GetData<T>(string key, T defData = default(T))
        {
            return EventFactory.GetEventData(this, key, null) is T data ? data : defData;
        }

        public bool HasData(string key) => EventFactory.HasEventData(this, key);

        public bool RemoveData(string key) => EventFactory.RemoveEventData(this, key);

        /// <summary>Runs the handler, logs its time and any exception; false when it threw.</summary>
        protected bool ExecEventHelper(string title, Action handler)
        {
            return ExecEventHelper(title, () => { handler(); return true; });
        }

        protected bool ExecEventHelper(string title, Func<bool> handler)
        {
            Stopwatch watch = Stopwatch.StartNew();
            bool result = false;
            try
            {
                result = handler();
            }
            catch (System.Exception ex)
            {
                GupLogger.LogException(ex);
            }
            LogEventWrapper.LogString(this, title, string.Empty, watch.ElapsedMilliseconds);
            return result;
        }

        /// <summary>After the handler: a wrapper meant to fire once is removed (when the event went through).</summary>
        protected void ExecEventPostHelper(bool eventPassed, object item = null)
        {
            if (eventPassed && !IsDisposed && eRemoveWrapper != EventFactory.ERemoveEvent.eDontRemove)
            {
                EventFactory.RemoveEvent(this, eRemoveWrapper);
            }
        }

        public virtual void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                FireManuell(0);
                if (EventAdded)
                {
                    EventAdded = !RemoveEvent();
                }
                SetCompareData(null, false);
            }
        }

        public override string ToString()
        {
            return string.Format("{0}{1}{2}", GetType().Name, AdditionalName == null ? string.Empty : "." + AdditionalName,
                MsgIDProvider == null ? string.Empty : " " + MsgIDProvider.MsgID);
        }
    }
}
