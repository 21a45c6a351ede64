/*
 * Wraps one Outlook COM object, or stands in for a parent layer, and gives typed property and MAPI
 * property access through a per-instance value cache. A layer built from a COM object holds it in
 * _olObjRef, and each read fetches it through OlItem inside a using block. While UseCache is
 * false, reads go to Outlook and store their result in CacheMap. ReleaseItem drops the COM
 * reference and, for a layer with no parent, sets UseCache to true, so later reads return only
 * cached values. CreateCachedCopy builds a second instance of the same runtime type and fills its
 * cache through CopyInterfaceVals. The layer also owns item processors and event logic objects,
 * and Dispose releases them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Outlook;

using Belviren.Tools;
using Belviren.Tools.Extensions;
using Belviren.Tools.Logging;

using Belviren.OLKernel.ItemProcessor;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.EventLogic;

namespace Belviren.OLKernel.ObjectLayer
{
    public abstract class OlAbstractLayer : IDisposable, IEquatable<OlAbstractLayer>, ICompareDataGetter
    {
        /// <summary>
        /// Shared by all instances: BaseInit increments it and Dispose decrements it, keyed by
        /// LayerName and the instance's _unqiueId, so each live layer is counted once under its
        /// runtime type name.
        /// </summary>
        public readonly static CounterTypeLogging<string> LayerLogger = new CounterTypeLogging<string>("OlAbstractLayer");
        /// <summary>
        /// Dispose decrements it once per owned processor, keyed by the processor's type name and
        /// an empty id.
        /// </summary>
        public readonly static CounterTypeLogging<string> ProccessorLogger = new CounterTypeLogging<string>("ItemProcessors");

        /// <summary>
        /// A fresh GUID string per instance, so the increment in BaseInit and the decrement in
        /// Dispose refer to the same counter entry; trace lines log it only in hashed form.
        /// </summary>
        private string _unqiueId;
        /// <summary>
        /// Set only by the COM-object constructor; it stays null for parent-derived layers and
        /// becomes null again in ReleaseItem.
        /// </summary>
        private OlReferenceHelper<object> _olObjRef;

        /// <summary>
        /// Reset to null by BaseInit. When ReleaseItem runs, a non-null value keeps UseCache false,
        /// so reads keep going through OlItem.
        /// </summary>
        public OlAbstractLayer ParentLayer;
        /// <summary>
        /// GetItemProcessor matches entries by assignability, so a processor of a derived type also
        /// answers a request for its base type.
        /// </summary>
        public HashSet<IItemProcessor> _ItemProcs = new HashSet<IItemProcessor>();

        /// <summary>
        /// GetName&lt;T&gt; uses this constructor; it still runs BaseInit, so the instance is
        /// counted and logged like any other.
        /// </summary>
        protected OlAbstractLayer()
        {
            BaseInit();
        }

        // derived layers by parentlayer
        protected OlAbstractLayer(OlAbstractLayer parent)
        {
            if (parent == null)
            {
                throw new ArgumentException("parent in not allowed to be null");
            }

            // BaseInit sets ParentLayer to null, so the parent must be assigned after it, never
            // before.
            BaseInit();
            ParentLayer = parent;
        }

        // create generic layer from com object
        protected OlAbstractLayer(object olItem)
        {
            if (olItem == null)
            {
                throw new ArgumentException("item is not allowed to be null");
            }

            // The null and COM checks come before BaseInit, so a rejected argument never touches
            // LayerLogger.
            if (!ComUtils.IsComObject(olItem))
            {
                throw new System.Exception("item is not a com object");
            }

            BaseInit();
            _olObjRef = new OlReferenceHelper<object>(olItem, true, false);
        }

        /// <summary>
        /// Returns null when no COM reference is held. Otherwise it returns what
        /// ComUtils.AddOutlookReference gives for the helper, and every caller in this class wraps
        /// that value in a using block.
        /// </summary>
        protected virtual object OlItem
        {
            get
            {
                if (_olObjRef == null)
                {
                    return null;
                }

                return ComUtils.AddOutlookReference(_olObjRef);
            }
        }

        /// <summary>
        /// Hands out OlItem as is; unlike the members below, no using block surrounds it here.
        /// </summary>
        public object Item
        {
            get
            {
                return OlItem;
            }
        }

        /// <summary>
        /// Unlike IsValidObj, this does not consult IsDisposed first.
        /// </summary>
        public bool ValidItem
        {
            get
            {
                using (GupComAutoRelease obj = new GupComAutoRelease(OlItem))
                {
                    return obj.ValidComObj;
                }
            }
        }

        /// <summary>
        /// Keyed by the logic's type name (see AddLogic), so it holds at most one logic per type.
        /// </summary>
        protected Dictionary<string, IDisposable> EventLogicMap { get; private set; }
        /// <summary>
        /// Holds both plain property names and MAPI property strings as keys in one map, so equal
        /// strings share one entry.
        /// </summary>
        protected Dictionary<string, object> CacheMap { get; private set; }
        /// <summary>
        /// Typed as object and used through dynamic. CreateCachedCopy disposes it when replacing
        /// it, and Dispose disposes it too.
        /// </summary>
        public object CachedCopy { get; set; }

        /// <summary>
        /// False after BaseInit; it becomes true only in ReleaseItem on a layer without a parent.
        /// From then on the getters serve CacheMap alone.
        /// </summary>
        protected bool UseCache { get; set; }
        public bool BypassWriteProtection { get; set; }

        public virtual bool IsWriteProtected { get; set; }

        /// <summary>
        /// If IsWriteProtected is true and BypassWriteProtection is false, the setters below return
        /// without writing and without any error.
        /// </summary>
        private bool WriteAllowed
        {
            get
            {
                return BypassWriteProtection || (!IsWriteProtected);
            }
        }

        public OlObjectClass Class
        {
            get
            {
                // Reads the class from the held reference, not from the item fetched through
                // OlItem.
                return (OlObjectClass)_olObjRef.OlClass;
            }
        }

        #region IEquatable

        /// <summary>
        /// Returns false for null, and false unless both items report a valid COM object. It first
        /// tests object.Equals on the two GupComAutoRelease wrappers; an exception there is
        /// swallowed and leaves the result false. It then falls back to comparing DataToCompare,
        /// which needs both wrappers to implement ICompareDataGetter and both values to be
        /// non-null.
        /// </summary>
        public bool Equals(OlAbstractLayer other)
        {
            if (other == null)
            {
                return false;
            }

            using (GupComAutoRelease unmanagedLayerObj = new GupComAutoRelease(OlItem))
            using (GupComAutoRelease unmanagedLayerObjOther = new GupComAutoRelease(other.OlItem))
            {
                bool compResult = false;

                if (unmanagedLayerObj.ValidComObj && unmanagedLayerObjOther.ValidComObj)
                {
                    try
                    {
                        compResult = object.Equals(unmanagedLayerObj, unmanagedLayerObjOther);
                    }
                    catch
                    {
                        // Object does not have equal 
                    }

                    if (!compResult &&
                        unmanagedLayerObj is ICompareDataGetter &&
                        unmanagedLayerObjOther is ICompareDataGetter)
                    {
                        ICompareDataGetter l = unmanagedLayerObj as ICompareDataGetter;
                        ICompareDataGetter r = unmanagedLayerObjOther as ICompareDataGetter;

                        if (l.DataToCompare != null &&
                            r.DataToCompare != null)
                        {
                            compResult = l.DataToCompare.Equals(r.DataToCompare);
                        }
                    }
                }

                return compResult;
            }
        }

        #endregion

        /// <summary>
        /// Runs before every constructor assigns its own state; it also resets ParentLayer and
        /// gives the instance empty maps.
        /// </summary>
        private void BaseInit()
        {
            _unqiueId = Guid.NewGuid().ToString();
            LayerLogger.IncCounter(LayerName, _unqiueId);
            // Environment here is a different class from System.Environment, which is why other
            // code in this class writes System.Environment in full.
            Environment.LogLayer.LogString("+new [{0}]", _unqiueId.HashedStr(), LayerName, -1L, GupLogger.EGupLogType.eTrace);

            ParentLayer = null;
            EventLogicMap = new Dictionary<string, IDisposable>();
            CacheMap = new Dictionary<string, object>();

            UseCache = false;
        }

        /// <summary>
        /// Reparents the layer, then drops its own COM reference. Because a parent is now set,
        /// ReleaseItem leaves UseCache false, so later reads still go through the virtual OlItem.
        /// </summary>
        public void AssignParentLayer(OlAbstractLayer parentLayer)
        {
            if (parentLayer == null)
            {
                throw new ArgumentException("parentLayer is null");
            }

            ParentLayer = parentLayer;
            ReleaseItem();
        }

        private void ReleaseItem()
        {
            if (_olObjRef != null)
            {
                _olObjRef.Dispose();
                _olObjRef = null;
            }

            // A layer with no parent has no other source once its item is gone, so it switches to
            // serving cached values.
            UseCache = ParentLayer == null;
        }

        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// IsDisposed is set first, so a second call does nothing. Processors, event logic and the
        /// cached copy are released before the item itself. After this, a parentless layer answers
        /// GetProp from the values it cached earlier.
        /// </summary>
        public virtual void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                LayerLogger.DecCounter(LayerName, _unqiueId);
                Environment.LogLayer.LogString("-del [{0}]", _unqiueId.HashedStr(), LayerName, -1L, GupLogger.EGupLogType.eTrace);

                foreach (var proc in _ItemProcs)
                {
                    proc.Dispose();
                    ProccessorLogger.DecCounter(proc.GetType().Name, string.Empty);
                }

                foreach (var key in EventLogicMap.Keys)
                {
                    EventLogicMap[key].Dispose();
                }

                // The keys are only read during the loop; Clear runs after it, so the collection
                // is not changed while it is being enumerated.
                EventLogicMap.Clear();

                if ((CachedCopy as dynamic) != null)
                {
                    (CachedCopy as dynamic).Dispose();
                }


                ReleaseItem();
            }
        }

        /// <summary>
        /// Returns the first processor whose type is assignable to T; HashSet order decides which
        /// one when several match. With create false and no match, it returns the default for T.
        /// Otherwise it constructs T with this layer as the constructor argument, so T needs a
        /// public constructor that accepts it. The new processor is kept in _ItemProcs and disposed
        /// with the layer.
        /// </summary>
        public T GetItemProcessor<T>(bool create = true) where T : IItemProcessor
        {
            IItemProcessor ret = null;
            foreach(var item in _ItemProcs)
            {
                if (typeof(T).IsAssignableFrom(item.GetType()))
                {
                    return (T)item;
                }
            }

            if (!create)
            {
                return (T)ret;
            }

            ret = Activator.CreateInstance(typeof(T), this) as IItemProcessor;
            _ItemProcs.Add(ret);
            return (T)ret;
        }

        /// <summary>
        /// Always false after Dispose, without touching the COM object.
        /// </summary>
        public bool IsValidObj
        {
            get
            {
                if (!IsDisposed)
                {
                    using (var unmanaged = new OlReferenceHelper<object>(OlItem, false))
                    {
                        return unmanaged.ValidObj;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        //
        // STATIC USER METHODS
        //

        public static LayerInterface Find<LayerInterface>(object item, bool checkReference = false) where LayerInterface : class
        {
            LayerInterface obj = EventFactory.GetEventData(item, typeof(LayerInterface).Name, null, checkReference) as LayerInterface;
            return obj;
        }

        /// <summary>
        /// A found object is reused only if it is already a LayerImpl; otherwise a new LayerImpl is
        /// constructed from the item and returned directly.
        /// </summary>
        public static LayerInterface FindCreate<LayerInterface, LayerImpl>(object item, bool checkReference = false) where LayerImpl : LayerInterface where LayerInterface : class
        {
            LayerInterface layerIface = EventFactory.GetEventData(item, typeof(LayerInterface).Name, null, checkReference) as LayerInterface;
            if (layerIface == null || !(layerIface is LayerImpl))
            {
                layerIface = Activator.CreateInstance(typeof(LayerImpl), item) as LayerInterface;
            }

            return layerIface;
        }

        /*
         * GetProp
         * 
         * Read a Outlook.Application item property.
         * The value is read from the item and stored in the cache (CacheMap);
         * once the layer works from the cache, the cached value is returned.
         */
        public T GetProp<T>([CallerMemberName] string propName = null)
        {
            if (!UseCache)
            {
                using (var obj = new OlReferenceHelper<object>(OlItem, false))
                {
                    CacheMap[propName] = null;
                    var result = OlTools.GetProp<T>(obj.ComObj, propName);
                    // Only strings are normalized: a missing string property returns "" and is
                    // cached as "".
                    if (typeof(T) == typeof(string) && result == null)
                    {
                        result = (T)(object)string.Empty;
                    }

                    CacheMap[propName] = result;
                    return result;
                }
            }
            else
            {
                return (T)(CacheMap.ContainsKey(propName) ? CacheMap[propName] : null);
            }
        }

        /*
         * GetPropFrom
         * 
         * Read Outlook.Application item propety from a specified object
         * and store the value in the cache (CacheMap)
         */
        public T GetPropFrom<T>(object obj, string propName)
        {
            if (!UseCache)
            {
                CacheMap[propName] = null;
                T result = OlTools.GetProp<T>(obj, propName);
                CacheMap[propName] = result;
                return result;
            }
            else
            {
                return (T)(CacheMap.ContainsKey(propName) ? CacheMap[propName] : null);
            }
        }

        /// <summary>
        /// Does nothing when writing is not allowed. The read-back refreshes CacheMap only while
        /// UseCache is false; in cache mode it just returns the old cached value.
        /// </summary>
        public void SetProp<T>(string propName, T value)
        {
            if (WriteAllowed)
            {
                using (var obj = new OlReferenceHelper<object>(OlItem, false))
                {
                    OlTools.SetProp<T>(obj.ComObj, propName, value);
                    GetProp<T>(propName);
                }
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed, and the method always returns a cached entry,
        /// adding defValue when none exists. In cache mode nothing is read from Outlook.
        /// </summary>
        public object GetMapiProperty(string mapiProperty, object defValue = null)
        {
            try
            {
                if (!UseCache)
                {
                    using (var obj = new OlReferenceHelper<object>(OlItem, false))
                    {
                        // For names containing "0x8" a value already cached becomes the fallback.
                        // For example, if "A" is cached and the read yields the default, the cache
                        // keeps "A".
                        if (CacheMap.ContainsKey(mapiProperty) && mapiProperty.Contains("0x8"))
                        {
                            defValue = CacheMap[mapiProperty];
                        }

                        CacheMap[mapiProperty] = defValue;
                        // If the item is not valid, the cache keeps the fallback value in place of
                        // a read result.
                        if (IsValidObj)
                        {
                            CacheMap[mapiProperty] = OlTools.GetMapiProperty(obj.ComObj, mapiProperty, defValue);
                        }
                    }
                }
            }
            catch(System.Exception e)
            {
                GupLogger.LogException(e);
            }

            if (!CacheMap.ContainsKey(mapiProperty))
            {
                CacheMap[mapiProperty] = defValue;
            }
            return CacheMap[mapiProperty];
        }

        /// <summary>
        /// The cache entry is removed before writing so that GetMapiProperty does not reuse the old
        /// value as its fallback.
        /// </summary>
        public void SetMapiProperty(string mapiProperty, object value)
        {
            if (WriteAllowed && IsValidObj)
            {
                using (var unmanaged = new OlReferenceHelper<object>(OlItem, false))
                {
                    CacheMap.Remove(mapiProperty);
                    OlTools.SetMapiProperty(unmanaged.ComObj, mapiProperty, value);
                }

                // For "0x8" names in online Exchange mode, the written value becomes the fallback
                // for the read-back. If the read yields the default, the cache then holds what was
                // just written instead of null.
                bool isNamedProp = mapiProperty.Contains("0x8") && OlTools.GetOnlineMode() == OlExchangeConnectionMode.olOnline;
                GetMapiProperty(mapiProperty, isNamedProp ? value : null);
            }
        }

        /// <summary>
        /// Unlike SetMapiProperty it does not check IsValidObj and does not read back; dropping the
        /// cache entry makes the next GetMapiProperty outside cache mode fetch a fresh value.
        /// </summary>
        public void DelMapiProperty(string mapiProperty)
        {
            if (WriteAllowed)
            {
                using (var unmanaged = new OlReferenceHelper<object>(OlItem, false))
                {
                    CacheMap.Remove(mapiProperty);
                    OlTools.DelMapiProperty(unmanaged.ComObj, mapiProperty);
                }
            }
        }

        /// <summary>
        /// Uses the runtime type name, so each subclass is logged and counted under its own name.
        /// </summary>
        protected string LayerName
        {
            get
            {
                return GetType().Name;
            }
        }

        /// <summary>
        /// The temporary instance runs BaseInit like any layer, so it is counted in LayerLogger.
        /// </summary>
        public static string GetName<T>() where T : OlAbstractLayer, new()
        {
            T obj = new T();
            return obj.LayerName;
        }

        /// <summary>
        /// TLayer needs a public constructor taking the item. Any exception, including one thrown
        /// by that constructor, is logged and null is returned.
        /// </summary>
        public static TLayer CreateLayer<TLayer, TOlType>(TOlType olItem) where TLayer : OlAbstractLayer
        {
            try
            {
                return (TLayer)Activator.CreateInstance(typeof(TLayer), olItem);
            }
            catch (System.Exception e)
            {
                GupLogger.LogException(e);
            }

            return default(TLayer);
        }

        /// <summary>A layer derived from this one.</summary>
        protected TLayer CreateLayer<TLayer>() where TLayer : OlAbstractLayer
        {
            // Passes this layer as the parent, so TLayer needs a public constructor accepting an
            // OlAbstractLayer.
            return CreateLayer<TLayer>(this);
        }

        public static TLayer CreateLayer<TLayer>(OlAbstractLayer parent) where TLayer : OlAbstractLayer
        {
            try
            {
                return (TLayer)Activator.CreateInstance(typeof(TLayer), parent);
            }
            catch (System.Exception e)
            {
                GupLogger.LogException(e);
            }

            return default(TLayer);
        }

        /// <summary>
        /// Appends a line only for a non-empty value, and a read failure counts as empty. For
        /// example, name "Subject" with value "Hi" appends a newline followed by "Subject: Hi".
        /// </summary>
        public static void AddInfoPropertyHelper(ref string result, object obj, string name, bool maskFile = false)
        {
            string value;
            try
            {
                object objVal = OlTools.GetProp<object>(obj, name);
                value = objVal != null ? objVal.ToString() : string.Empty;
            }
            catch
            {
                value = string.Empty;
            }

            if (value != string.Empty)
            {
                if (maskFile)
                {
                    value = GupLogger.RealMaskingFilenames(value);
                }

                result += System.Environment.NewLine + name + ": " + value;
            }
        }

        /// <summary>
        /// Returns whether CachedCopy is set afterwards. A failed build logs the error and disposes
        /// the partial copy, and it still disposes and clears the previous copy.
        /// </summary>
        public bool CreateCachedCopy()
        {
            using (var log = new GupAutomaticLogger())
            {
                dynamic cachedCopy = null;
                try
                {
                    using (var olRef = new OlReferenceHelper<object>(OlItem, false))
                    {
                        // The copy is constructed on the same COM object, so the runtime type
                        // needs a public constructor that accepts it.
                        cachedCopy = Activator.CreateInstance(GetType(), olRef.ComObj);
                        cachedCopy.CopyInterfaceVals(this);

                        // Prevent dirty writes after the caches has been created
                        if (typeof(IAttachmentLayer).IsAssignableFrom(GetType()))
                        {
                            cachedCopy.LockAttachments();
                        }
                    }
                }
                catch (System.Exception e)
                {
                    GupLogger.LogException(e);
                    if (cachedCopy != null)
                    {
                        cachedCopy.Dispose();
                    }

                    cachedCopy = null;
                }

                if ((CachedCopy as dynamic) != null)
                {
                    (CachedCopy as dynamic).Dispose();
                }

                CachedCopy = cachedCopy;
                return (CachedCopy as dynamic) != null;
            }
        }

        /// <summary>
        /// The type must carry a LayerInterface attribute or this throws. Each public instance
        /// property of the attribute's IType is handled unless it is marked ExcludeFromCache. A
        /// property with its own LayerInterface attribute is treated as a nested layer, or a
        /// collection of layers, and gets its own cached copy. Other properties are read from this
        /// layer's item when CopyFromItem is set, and otherwise from layerToCopyFrom.
        /// </summary>
        protected void CopyInterfaceVals(object layerToCopyFrom)
        {
            LayerInterface layerIface = (LayerInterface)GetType().GetCustomAttributes(false).FirstOrDefault(d => d is LayerInterface);
            if (layerIface == null)
            {
                throw new System.Exception("Layer has no LayerInterface associated to it");
            }

            if (layerIface.IType.IsAssignableFrom(GetType()))
            {
                // Read before the loop because layerIface is reassigned per property below.
                bool useToCache = layerIface.CopyFromItem;

                foreach (var property in layerIface.IType.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
                {
                    var attributes = property.GetCustomAttributes(false);
                    if (!attributes.Any(d => d is ExcludeFromCache))
                    {
                        layerIface = (LayerInterface)attributes.FirstOrDefault(d => d is LayerInterface);
                        if (layerIface != null)
                        {
                            dynamic val = GupReflection.GetProperty<dynamic>(layerToCopyFrom, property.Name);
                            if (val != null)
                            {
                                if (val is System.Collections.IEnumerable)
                                {
                                    foreach (dynamic listItem in (System.Collections.IEnumerable)val)
                                    {
                                        listItem.CreateCachedCopy();
                                    }
                                }
                                else
                                {
                                    val.CreateCachedCopy();
                                }
                            }


                        }
                        else if (useToCache)
                        {
                            GetProp<dynamic>(property.Name);
                        }
                        else
                        {
                            GetPropFrom<dynamic>(layerToCopyFrom, property.Name);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Returns null here, so Equals can fall back to this value only in subclasses that
        /// override it.
        /// </summary>
        public virtual object DataToCompare
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Disposes the logic before removing it; an unknown key does nothing.
        /// </summary>
        public void RemoveLogic(string key)
        {
            if (EventLogicMap.ContainsKey(key))
            {
                EventLogicMap[key].Dispose();
                EventLogicMap.Remove(key);
            }
        }


        public IDisposable GetLogic(string key)
        {
            if (EventLogicMap.ContainsKey(key))
            {
                return EventLogicMap[key];
            }

            return null;
        }

        /// <summary>
        /// Returns the first value of type T in dictionary order, or null when none matches.
        /// </summary>
        public T GetLogic<T>() where T : EventLogicBase<IMailItemLayer>
        {
            foreach (var item in EventLogicMap.Values)
            {
                if (item is T)
                {
                    return item as T;
                }
            }

            return default(T);
        }

        public IDisposable GetAnyLogic()
        {
            return EventLogicMap.Values.FirstOrDefault();
        }

        /// <summary>
        /// Only values that are EventLogicBase&lt;IMailItemLayer&gt; are asked, and the first that
        /// returns a non-null wrapper for T wins.
        /// </summary>
        public ItemEventWrapper GetWrapper<T>()
        {
            foreach (var logic in EventLogicMap.Values)
            {
                EventLogicBase<IMailItemLayer> baseLogic = logic as EventLogicBase<IMailItemLayer>;
                if (baseLogic != null
                    && baseLogic.GetWrapper<T>() != null)
                {
                    return baseLogic.GetWrapper<T>();
                }
            }

            return null;
        }

        /// <summary>
        /// The key is the runtime type name, so adding a logic disposes and replaces any earlier
        /// logic of the same type.
        /// </summary>
        protected void AddLogic(IDisposable logic)
        {
            string key = logic.GetType().Name;
            RemoveLogic(key);

            if (logic != null)
            {

                EventLogicMap[key] = logic;
            }
        }

        public T GetEventLogic<T>() where T : IEventLogicBase<IMailItemLayer>
        {
            // When nothing matches, FirstOrDefault yields a default pair whose Value is null,
            // which is then cast to T.
            return (T)EventLogicMap.FirstOrDefault(d => d.Value is T).Value;
        }
    }
}
