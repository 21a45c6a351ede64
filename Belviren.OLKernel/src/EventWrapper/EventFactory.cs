/*
 * Keeps a process-wide registry of item event wrappers in which all wrappers attached to the same
 * Outlook item share one WrapperId, plus a per-WrapperId bag of keyed side data. AddEvent puts a
 * new wrapper into an existing group when that group's first member reports it as wrapping the
 * same item, and otherwise opens a new group with an empty data bag. RemoveEvent takes wrappers
 * out and, once a group is empty, releases every stored value and drops both entries. COM values
 * gain a reference when stored and again on each read, and are released on removal. The Find
 * methods locate a group by its first member, and the Get…Event methods build wrappers by
 * reflection, mostly swapping the passed item for the COM item of an already registered wrapper.
 */
using Outlook = Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using Belviren.Tools.Logging;
using Belviren.OLKernel.ObjectLayer;

namespace Belviren.OLKernel.EventWrapper
{

    public static class EventFactory
    {
        // Dictionary mit der WrapperId als Key um einfach gemeinsame Zusatzdaten zu speichern
        private static Dictionary<string, List<ItemEventWrapper>> eventCollection = new Dictionary<string, List<ItemEventWrapper>>();
        /// <summary>
        /// Maps a WrapperId to its bag of key to value; AddEvent creates the bag together with the
        /// group, and RemoveEvent removes it with the group once the last wrapper is gone.
        /// </summary>
        private static Dictionary<string, Dictionary<string, object>> eventDataCollection = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// Creates the bag if none exists and overwrites any earlier value under the same key;
        /// because all wrappers of one item share a WrapperId, any of them can read the value back.
        /// </summary>
        public static void AddEventData(ItemEventWrapper evWrapper, string key, object data)
        {
            if (!eventDataCollection.ContainsKey(evWrapper.WrapperId))
            {
                eventDataCollection.Add(evWrapper.WrapperId, new Dictionary<string, object>());
            }
            bool isComObject = false;
            // The bag holds one extra reference to a COM value, which RemoveEventData releases
            // again.
            if (ComUtils.IsComObject(data))
            {
                ComUtils.AddReference(data);
                isComObject = true;
            }
            eventDataCollection[evWrapper.WrapperId][key] = data;

            // Coalescing null to an empty string lets null data be logged as an empty value.
            Environment.LogDataMap.LogString("EventFactory", key, string.Format("COM: {0}; Value: {1}", isComObject.ToString(), (data ?? string.Empty)?.ToString()));
        }

        /// <summary>
        /// Returns defData only when the group or key is missing; a stored null comes back as null.
        /// </summary>
        public static object GetEventData(ItemEventWrapper evWrapper, string key, object defData = null)
        {
            if (eventDataCollection.ContainsKey(evWrapper.WrapperId) && eventDataCollection[evWrapper.WrapperId].ContainsKey(key))
            {
                object value = eventDataCollection[evWrapper.WrapperId][key];
                // Each read of a COM value adds a reference that the caller must release, separate
                // from the one the bag holds.
                if (ComUtils.IsComObject(value))
                {
                    ComUtils.AddReference(value);
                }
                return value;
            }
            return defData;
        }

        // Overload für die Suche anhand des outlookItems
        public static object GetEventData(object item, string key, object defData = null, bool checkReference = false)
        {
            // Finde den Wrapper für dieses Outlook-Item
            var wrapper = FindEvent(item, checkReference);
            // FindEvent matches against each group's first wrapper, so this reaches data stored
            // through any wrapper of the same item; checkReference is passed on to that
            // comparison.
            if (wrapper != null && eventDataCollection.ContainsKey(wrapper.WrapperId) && eventDataCollection[wrapper.WrapperId].ContainsKey(key))
            {
                object value = eventDataCollection[wrapper.WrapperId][key];
                if (ComUtils.IsComObject(value))
                {
                    ComUtils.AddReference(value);
                }
                return value;
            }
            return defData;
        }
        /// <summary>
        /// Unlike GetEventData, a key whose stored value is null counts as absent here.
        /// </summary>
        public static bool HasEventData(ItemEventWrapper evWrapper, string key) => (eventDataCollection.ContainsKey(evWrapper.WrapperId) && eventDataCollection[evWrapper.WrapperId].ContainsKey(key) && eventDataCollection[evWrapper.WrapperId][key] != null);

        /// <summary>
        /// Releases the bag's COM reference and disposes an OlAbstractLayer value before dropping
        /// the key; returns false and changes nothing when the group or key is missing.
        /// </summary>
        public static bool RemoveEventData(string wrapperId, string key)
        {
            if (eventDataCollection.ContainsKey(wrapperId) && eventDataCollection[wrapperId].ContainsKey(key))
            {
                object value = eventDataCollection[wrapperId][key];
                bool isComObject = false;
                bool isOlAbstractLayer = false;
                if (ComUtils.IsComObject(value))
                {
                    ComUtils.ReleaseComObject(value);
                    isComObject = true;
                }
                // This test is independent of the COM test above, so one value can be both
                // released and disposed.
                if ((value as OlAbstractLayer) != null)
                {
                    (value as OlAbstractLayer).Dispose();
                    isOlAbstractLayer = true;
                }
                eventDataCollection[wrapperId].Remove(key);

                Environment.LogDataMap.LogString("EventFactory", key, string.Format("isComObject = {0}, isOlAbstractLayer = {1}", isComObject.ToString(), isOlAbstractLayer.ToString()));
                return true;
            }
            return false;
        }
        public static bool RemoveEventData(ItemEventWrapper evWrapper, string key) => RemoveEventData(evWrapper.WrapperId, key);

        // Öffentliche Methode zum Hinzufügen eines Events
        public static void AddEvent(ItemEventWrapper evWrapper)
        {
            // Only the first wrapper of each group is compared, with checkReference false; a match
            // adopts that group's WrapperId, so the new wrapper shares the existing data bag.
            foreach (var wrapperList in eventCollection.Values)
            {
                if (wrapperList.IfNotEmptyFirst()?.IsWrapperForSameItem(evWrapper, false) == true)
                {
                    evWrapper.WrapperId = wrapperList.IfNotEmptyFirst()?.WrapperId;
                    wrapperList.Add(evWrapper);
                    return;
                }
            }
            // With no match, the wrapper's own WrapperId opens a new group and a fresh empty data
            // bag.
            eventCollection.Add(evWrapper.WrapperId, new List<ItemEventWrapper>());
            eventCollection[evWrapper.WrapperId].Add(evWrapper);
            eventDataCollection.Add(evWrapper.WrapperId, new Dictionary<string, object>());
        }

        /// <summary>
        /// Read by RemoveEvent: eDontRemove does nothing, eRemove removes the given wrapper,
        /// eRemoveAll removes every wrapper in its group.
        /// </summary>
        public enum ERemoveEvent
        {
            eDontRemove = 0,
            eRemove,
            eRemoveAll
        };

        /// <summary>
        /// Returns the number of wrappers removed, 0 when nothing was done (eDontRemove, a null
        /// wrapper or an unregistered WrapperId), and -1 after a logged exception.
        /// </summary>
        public static int RemoveEvent(ItemEventWrapper evWrapper, ERemoveEvent eRemoveWrapper = ERemoveEvent.eRemove)
        {
            try
            {
                // Entfernen nicht gewünscht
                if (eRemoveWrapper == ERemoveEvent.eDontRemove) return 0;

                // Alle entfernen gewünscht?
                bool allRemove = eRemoveWrapper == ERemoveEvent.eRemoveAll;

                if (evWrapper == null) return 0;

                string wrapperId = evWrapper.WrapperId;

                if (!eventCollection.ContainsKey(wrapperId)) return 0;

                // kill this clone
                eventCollection[wrapperId].Remove(evWrapper);
                // The wrapper is disposed even when others remain in its group.
                evWrapper.Dispose();

                // kill the rest, recursively
                if (allRemove && eventCollection[wrapperId].Any())
                {
                    // Example: a group of three gives 1 + (1 + 1) = 3; only the innermost call,
                    // which empties the group, reaches the cleanup below.
                    return 1 + RemoveEvent(eventCollection[wrapperId].FirstOrDefault(), eRemoveWrapper);
                }

                // If all events were removed, discard mailItem
                // auch die mailItemLayer Instanz

                if (!eventCollection[wrapperId].Any())
                {
                    // Each value goes through RemoveEventData so COM references are released and
                    // layers disposed; the first key is re-read on every pass because
                    // RemoveEventData changes the dictionary, which a foreach would not allow.
                    while (eventDataCollection[wrapperId].Any())
                    {
                        string key = eventDataCollection[wrapperId].FirstOrDefault().Key;
                        RemoveEventData(wrapperId, key);
                    }

                    eventDataCollection.Remove(wrapperId);
                    eventCollection.Remove(wrapperId);
                }
                return 1;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as -1 instead of being thrown.
                GupLogger.LogException(ex);
            }
            return -1;
        }

        /// <summary>
        /// Matches are collected first and removed afterwards because RemoveEvent changes
        /// eventCollection, which would break its enumeration; the result is the number of matches,
        /// not the sum of RemoveEvent results.
        /// </summary>
        public static int RemoveAllEvents(Predicate<ItemEventWrapper> predicate, bool discardMailItem = false)
        {
            // Sammle alle Wrapper, auf die das Prädikat zutrifft
            var eventWrapperFound = new List<ItemEventWrapper>();
            foreach (var wrapperList in eventCollection.Values)
            {
                eventWrapperFound.AddRange(wrapperList.FindAll(d => predicate(d)));
            }
            
            foreach (var eventWrapper in eventWrapperFound)
            {
                if (discardMailItem)
                {
                    // With discardMailItem, a MailItemLayer fetched from the wrapper under the key
                    // typeof(IMailItemLayer).Name has its changes discarded and is disposed before
                    // the wrapper is removed, unless it is already disposed.
                    var mailItemLayer = eventWrapper.GetData<IMailItemLayer>(typeof(IMailItemLayer).Name) as MailItemLayer;
                    if (mailItemLayer != null  && !mailItemLayer.IsDisposed)
                    {
                        mailItemLayer.DiscardChanges(false);
                        mailItemLayer.Dispose();
                    }
                }
                // Uses the default eRemove, so each match removes only itself.
                EventFactory.RemoveEvent(eventWrapper);
            }
            return eventWrapperFound.Count();
        }

        public static int RemoveProccessedMailItems()
        {
            // Targets WndMessageBeforeItemCloseExplorer wrappers and discards their mail item
            // changes.
            return EventFactory.RemoveAllEvents((d) => d is WndMessageBeforeItemCloseExplorer, true);
        }

        public static int RemoveAllEvents(string byAdditionalName)
        {
            // Matches by exact equality, so a null name matches wrappers whose AdditionalName is
            // null.
            return RemoveAllEvents((d) => byAdditionalName == d.AdditionalName);
        }

        /// <summary>
        /// Yields the first wrapper of the group under key when that wrapper reports the same item
        /// as compareEventWrapper; the return value tells whether one was found.
        /// </summary>
        private static bool GetSameWrapper(out ItemEventWrapper transferWrapper, string key, ItemEventWrapper compareEventWrapper, bool checkReference)
        {
            transferWrapper = null;
            if (eventCollection.ContainsKey(key))
            {
                List<ItemEventWrapper> wrappeList = eventCollection[key]; 
                if (wrappeList?.IfNotEmptyFirst()?.IsWrapperForSameItem(compareEventWrapper, checkReference) == true)
                {
                    transferWrapper = wrappeList.IfNotEmptyFirst();
                }
            }
            return transferWrapper != null;
        }

        public static ItemEventWrapper FindEvent(ItemEventWrapper compareEventWrapper, bool checkReference = false)
        {
            if (compareEventWrapper != null)
            {
                // Erst über die eigentliche Collection versuchen
                List<string> checkedKeys = new List<string>(eventCollection.Keys);
                // Iterating a copy of the keys keeps the loop independent of changes to
                // eventCollection while the comparisons run.
                foreach (var key in checkedKeys)
                {
                    if (GetSameWrapper(out ItemEventWrapper transferWrapper, key, compareEventWrapper, checkReference))
                    {
                        return transferWrapper;
                    }
                }

                // Dann über die dictionary keys die in checkedKeys nicht vorhanden sind.
                // Hier könnte theoretisch die exception abgefangen
                // in der code für das explorer selection change ausgeführt wird, obwohl der 
                // code für die items noch nicht ausgeführt worden sind.
                var consolidatedKeys = new List<string>(eventCollection.Keys.Where(x => !checkedKeys.Contains(x)));
                // Covers only groups added after the snapshot was taken; the list is empty when
                // nothing was added.
                foreach (var key in consolidatedKeys)
                {
                    if (GetSameWrapper(out ItemEventWrapper transferWrapper, key, compareEventWrapper, checkReference))
                    {
                        return transferWrapper;
                    }
                }
            }
            return null;
        }

        // öffentliche Methode zum Abrufen eines Events anhand des OL-Items
        public static ItemEventWrapper FindEvent(object item, bool checkReference = false)
        {
            if (item == null) return null;

            // The CompareEventWrapper around the raw item exists only for this comparison and is
            // disposed by the using block.
            using (CompareEventWrapper compareEventWrapper = new CompareEventWrapper(item, (string)null))
            {
                if (item is Outlook.MailItem)
                {
                    // For mail items a MailItemLayer created from the item is attached as compare
                    // data; other item types are compared without it.
                    compareEventWrapper.SetCompareData(OlAbstractLayer.CreateLayer<MailItemLayer, Outlook.MailItem>(item as Outlook.MailItem), true);
                }
                return FindEvent(compareEventWrapper, checkReference);
            }
        }

        // öffentliche Methode zum Abrufen eines Events basierend auf Item und Zusatzname
        public static T FindEvent<T>(string byAdditionalName) where T : ItemEventWrapper
        {
            // Returns the first match in group enumeration order, or null if none.
            return FindAllEvents<T>(byAdditionalName).FirstOrDefault();
        }

        /// <summary>
        /// Unlike the lookups by item, this checks every member of every group and returns a fully
        /// built list.
        /// </summary>
        public static IEnumerable<T> FindAllEvents<T>(string byAdditionalName) where T : ItemEventWrapper
        {
            var events = new List<T>();
            foreach (var wrapperList in eventCollection.Values)
            {
                events.AddRange(wrapperList.FindAll(d => d is T && d.AdditionalName == byAdditionalName).ConvertAll(d => d as T));
            }
            return events;
        }

        /// <summary>
        /// All members of a group carry its WrapperId, so checking the first suffices; null for an
        /// unknown id.
        /// </summary>
        public static ItemEventWrapper FindEvent(string wrapperId)
        {
            foreach (var wrapperList in eventCollection.Values)
            {
                if (wrapperList.IfNotEmptyFirst()?.WrapperId == wrapperId)
                {
                    return wrapperList.IfNotEmptyFirst();
                }
            }
            return null;
        }



        /// <summary>
        /// Returns the ComItem of the registered wrapper for item, with an added COM reference the
        /// caller must release unless addReference is false; null when item is null or not
        /// registered.
        /// </summary>
        public static object FindEventItem(object item, bool addReference = true)
        {
            if (item != null)
            {
                var wrapper = EventFactory.FindEvent(item);
                if (wrapper != null)
                {
                    return addReference ? ComUtils.AddReference(wrapper.ComItem) : wrapper.ComItem;
                }
            }
            return null;
        }

        //Timer
        public static TimerEventWrapper GetTimerEvent_(object item,
                                    WrapperEventHandler<ItemEventWrapper> evHandler, int interval, bool recuring = false)
        {
            // Uses the COM item of an already registered wrapper for the same item when there is
            // one, else the passed item; false means no extra reference is taken.
            object newItem = EventFactory.FindEventItem(item, false) ?? item;
            return new TimerEventWrapper(newItem, evHandler, interval, recuring);
        }

        public static AyncTaskEventWrapper GetAsyncTaskEvent(object item,
                                    string asyncWrapperName,
                                    WrapperEventHandlerBool<ItemEventWrapper> evTaskHandler,
                                    WrapperEventHandler<ItemEventWrapper> evSuccessHandler,
                                    WrapperEventHandler<ItemEventWrapper> evCancelHandler = null,
                                    WrapperEventHandlerWithItem<ItemEventWrapper> evErrorHandler = null,
                                    WrapperEventHandler<ItemEventWrapper> evTaskFinallyHandler = null)
        {
            // Same item substitution as in GetTimerEvent_, after which all handlers are passed on
            // unchanged.
            object newItem = EventFactory.FindEventItem(item, false) ?? item;
            return new AyncTaskEventWrapper(newItem, asyncWrapperName, evTaskHandler,
                evSuccessHandler, evCancelHandler, evErrorHandler, evTaskFinallyHandler);
        }
        //Outlook-Item Events

        public static WrapperClass GetOlEvent<WrapperClass>(object item,
                                    WrapperEventHandler<ItemEventWrapper> evHandler) where WrapperClass : ItemEventWrapper
        {
            // Reflection passes (item, evHandler) to the wrapper's constructor; unlike most
            // overloads below, the item is not swapped for a registered wrapper's ComItem.
            return (WrapperClass)Activator.CreateInstance(typeof(WrapperClass), item, evHandler);
        }
        public static WrapperClass GetOlEvent<WrapperClass, TParam>(object item,
                                    WrapperEventHandler<ItemEventWrapper> evHandler, TParam constructParam)
                                    where WrapperClass : ItemEventWrapper
        {
            // Also without item substitution; constructParam becomes the constructor's third
            // argument.
            return (WrapperClass)Activator.CreateInstance(typeof(WrapperClass), item, evHandler, constructParam);
        }

        public static WrapperClass GetOlEvent<WrapperClass>(object item,
                                    WrapperCancelEventHandler<ItemEventWrapper> evHandler) where WrapperClass : ItemEventWrapper
        {
            // From here on, overloads swap in the registered wrapper's ComItem when one exists.
            object newItem = EventFactory.FindEventItem(item, false) ?? item;
            return (WrapperClass)Activator.CreateInstance(typeof(WrapperClass), newItem, evHandler);
        }

        public static WrapperClass GetOlEvent<WrapperClass>(object item,
                                    WrapperEventHandlerWithItem<ItemEventWrapper> evHandler) where WrapperClass : ItemEventWrapper
        {
            object newItem = EventFactory.FindEventItem(item, false) ?? item;
            return (WrapperClass)Activator.CreateInstance(typeof(WrapperClass), newItem, evHandler);
        }

        public static WrapperClass GetOlEvent<WrapperClass>(object item,
                            WrapperCancelEventHandlerWithItem<ItemEventWrapper> evHandler) where WrapperClass : ItemEventWrapper
        {
            object newItem = EventFactory.FindEventItem(item, false) ?? item;
            return (WrapperClass)Activator.CreateInstance(typeof(WrapperClass), newItem, evHandler);
        }

        public static WrapperClass GetItemEvent<WrapperClass>(Outlook.ItemEvents_10_Event item,
                                    ItemEvents10Handler evHandler) where WrapperClass : ItemEventWrapper
        {
            // Passes the item unchanged, like the first GetOlEvent overload.
            return (WrapperClass)Activator.CreateInstance(typeof(WrapperClass), item, evHandler);
        }

        public static WrapperClass GetItemEvent<WrapperClass>(Outlook.ItemEvents_10_Event item,
            ItemEvents10CancelHandler evHandler) where WrapperClass : ItemEventWrapper
        {
            object newItem = EventFactory.FindEventItem(item, false) ?? item;
            return (WrapperClass)Activator.CreateInstance(typeof(WrapperClass), newItem, evHandler);
        }

        public static WrapperClass GetItemEvent<WrapperClass>(Outlook.ItemEvents_10_Event item,
            ItemEvents10HandlerWithItem evHandler) where WrapperClass : ItemEventWrapper
        {
            object newItem = EventFactory.FindEventItem(item, false) ?? item;
            return (WrapperClass)Activator.CreateInstance(typeof(WrapperClass), newItem, evHandler);
        }

        public static WrapperClass GetItemEvent<WrapperClass>(Outlook.ItemEvents_10_Event item,
            ItemEvents10CancelHandlerWithItem evHandler) where WrapperClass : ItemEventWrapper
        {
            object newItem = EventFactory.FindEventItem(item, false) ?? item;
            return (WrapperClass)Activator.CreateInstance(typeof(WrapperClass), newItem, evHandler);
        }

        public static WrapperClass GetItemEvent<WrapperClass>(Outlook.ItemEvents_10_Event item, object item2,
            ItemEvents10HandlerWithItem evHandler) where WrapperClass : ItemEventWrapper
        {
            object newItem = EventFactory.FindEventItem(item, false) ?? item;
            // item2 goes through unchanged as the constructor's second argument, between the item
            // and the handler.
            return (WrapperClass)Activator.CreateInstance(typeof(WrapperClass), newItem, item2, evHandler);
        }

        public static WrapperClass GetItemEvent<WrapperClass>(Outlook.ItemEvents_10_Event item,
            ItemEvents10CancelHandlerWithItemItem evHandler) where WrapperClass : ItemEventWrapper
        {
            object newItem = EventFactory.FindEventItem(item, false) ?? item;
            return (WrapperClass)Activator.CreateInstance(typeof(WrapperClass), newItem, evHandler);
        }
    }
}
