using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools.Logging;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Belviren.OLKernel.EventLogic
{
    using Microsoft.Office.Interop.Outlook;
    using Belviren.OLKernel.EventWrapper;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// Abstract base class for an EventLogic implementation
    /// EventLogic specifies a group of event wrappers with common tasks
    /// </summary>
    public abstract class EventLogicBase<LayerInterface>
        : IDisposable, IEventLogicBase<LayerInterface>
        where LayerInterface : class
    {
        public static readonly CounterLogging EventLogicLogger = new CounterLogging("EventLogicBase");

        /// <summary>
        /// Private variable which stores the _layer for this event logic
        /// </summary>
        OlAbstractLayer _layerVar;
        protected OlAbstractLayer _layer { get { return _layerVar; } }

        /// <summary>
        /// Private accessor for setting the _layer
        /// </summary>
        /// <param name="layer">the _layer to set</param>
        void SetLayer(OlAbstractLayer layer)
        {
            _layerVar = layer;
        }

        /// <summary>
        /// EventLogic layer - cast to LayerInterface
        /// </summary>
        protected LayerInterface Layer { get { return this._layer as LayerInterface; } }

        /// <summary>
        /// Quick check to see if the Layer is valid
        /// </summary>
        protected bool CheckLayer
        {
            get
            {
                return (Layer != null) && !((Layer as OlAbstractLayer).IsDisposed);
            }
        }

        /// <summary>
        /// Accessor for the Log of the _layer
        /// </summary>
        public IBasicLogger LayerLog
        {
            get
            {
                if ((_layer == null) || !(_layer is IBasicLogger))
                    return GupLogger.GetBasicLogger();
                else
                    return _layer as IBasicLogger;
            }
        }

        /// <summary>
        /// Private member of list of wrappers which this class manages
        /// </summary>
        private List<ItemEventWrapper> _listOfWrappers;

        /// <summary>
        /// Overridable method to initialize the event logic after the class has been constructed
        /// </summary>
        protected abstract void InitializeEventLogic(ItemEvents_10_Event item,
                                                     object extraItem);

        /// <summary>
        /// Constructor for an event logic class which sets the _layer and calls the initialization
        /// </summary>
        protected EventLogicBase(OlAbstractLayer layer,
                                 ItemEvents_10_Event olItem,
                                 object extraItem)
        {
            EventLogicLogger.Counter++;
            SetLayer(layer);
            _listOfWrappers = new List<ItemEventWrapper>();
            this.InitializeEventLogic(olItem, extraItem);
            AddLayerDataToFirstItem();
        }

        /// <summary>
        /// Adds Layer data to first item
        /// </summary>
        private void AddLayerDataToFirstItem()
        {
            ItemEventWrapper itemWrapper =
                                this._listOfWrappers.FirstOrDefault();

            if (itemWrapper != null)
            {
                string dataLabel = typeof(LayerInterface).Name;

                if (itemWrapper.HasData(dataLabel) == false)
                    itemWrapper.AddData(dataLabel, this._layer);
            }
        }

        /// <summary>
        /// Public method to register wrappers within the list which this event logic manages
        /// </summary>
        public void RegisterWrapper(ItemEventWrapper eventWrapper)
        {
            this._listOfWrappers.RemoveAll(d => d.IsDisposed);
            this._listOfWrappers.Add(eventWrapper);

            if (eventWrapper.ComItem is ItemEvents_10_Event)
            {
                eventWrapper.SetCompareData(this._layer, false);

                // objects implementing IMsgIDProvider have a look-up object to
                // return wrapper by message id and vice versa
                eventWrapper.MsgIDProvider = this._layer as IMsgIDProvider;
            }
        }

        /// <summary>
        /// Get the wrapper of type T
        /// </summary>
        public ItemEventWrapper GetWrapper<T>()
        {
            this._listOfWrappers.RemoveAll(d => d.IsDisposed);

            return this._listOfWrappers.FirstOrDefault(d =>
            {
                return (d.GetType() == typeof(T));
            });
        }

        /// <summary>
        /// Get the wrapper of type T
        /// </summary>
        public ItemEventWrapper GetNamedWrapper<T>(string name)
        {
            // first remove all disposed wrappers
            this._listOfWrappers.RemoveAll(d => d.IsDisposed);

            return this._listOfWrappers.FirstOrDefault(d =>
            {
                return (d.GetType() == typeof(T)) &&
                       !String.IsNullOrEmpty(name) &&
                       (d.AdditionalName == name);
            });
        }

        /// <summary>
        /// Get a wrapper from the list
        /// <returns>The first wrapper of the list or null, if no wrapper exists</returns>
        /// </summary>
        public ItemEventWrapper GetAnyWrapper()
        {
            return this._listOfWrappers.FirstOrDefault();
        }

        /// <summary>
        /// Boolean function which returns true if a wrapper with type T exists.
        /// </summary>
        public bool HaveWrapper<T>()
        {
            return (this.GetWrapper<T>() != null);
        }

        /// <summary>
        /// Boolean function which returns true if a named wrapper with type T exists.
        /// </summary>
        public bool HaveNamedWrapper<T>(string name)
        {
            return (this.GetNamedWrapper<T>(name) != null);
        }

        /// <summary>
        /// Private variable which keeps track of disposed status of this eventlogic
        /// </summary>
        private bool _isDisposed = false;

        /// <summary>
        /// Returns whether this wrapper is disposed - i.e. been cleaned-up
        /// </summary>
        public bool IsDisposed { get { return this._isDisposed; } }

        /// <summary>
        /// Private accessor for setting the disposed status
        /// </summary>
        /// <param name="isDisposed">Value to set</param>
        void SetIsDisposed(bool isDisposed)
        {
            this._isDisposed = isDisposed;
        }

        /// <summary>
        /// Default implementation for IEventLogicBase and IDispose
        /// ensures that all events within the list of wrappers are
        /// released also.
        /// </summary>
        public virtual void Dispose()
        {
            if (IsDisposed == false)
            {
                SetIsDisposed(true);
                EventLogicLogger.Counter--;

                while (this._listOfWrappers.Count() > 0)
                {
                    ItemEventWrapper ewrapper = this._listOfWrappers[0];
                    this._listOfWrappers.RemoveAt(0);
                    EventFactory.RemoveEvent
                        (ewrapper, EventFactory.ERemoveEvent.eRemove);
                }

                // layer can be set to null after the list of wrappers is empty
                SetLayer(null);
            }
        }

        protected bool RemoveWrapper<T>() where T : ItemEventWrapper
        {
            ItemEventWrapper wrapper = this.GetWrapper<T>();

            if (wrapper != null)
            {
                this._listOfWrappers.Remove(wrapper);
                EventFactory.RemoveEvent(wrapper, EventFactory.ERemoveEvent.eRemove);
                return true;
            }
            return false;
        }
    }
}
