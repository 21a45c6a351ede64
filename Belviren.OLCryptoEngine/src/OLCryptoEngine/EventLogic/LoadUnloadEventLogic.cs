/*
 * Handles Outlook's application-wide item load and per-item unload. Each loaded mail item gets a
 * MailItemLayer with this logic, whose only job is an unload wrapper. Main and inspector compose
 * logic are added too unless items load natively. A storage item arriving as the very first load
 * while a modal inspector was started causes the inspector's current mail to be loaded instead.
 * Static state is shared across all items: the load counter, the last unload wrapper id and a
 * one-shot processed handler. On unload the layer stored on the wrapper is told and disposed.
 */
using Microsoft.Office.Interop.Outlook;
using Belviren.OLKernel;
using Belviren.OLKernel.EventLogic;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel.OutlookEventLogic;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.GpgQueue;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLCryptoEngine.Environment;
using System;


namespace Belviren.OLCryptoEngine.EventLogic
{
    public class LoadUnloadEventLogic : EventLogicBase<IMailItemLayer>
	{

		public LoadUnloadEventLogic(OlAbstractLayer parent, ItemEvents_10_Event olItem, object extraItem) : base(parent, olItem, extraItem) { }

	    public static string LastItemLoad
        {
            get
            {
                return LastItemLoad_;
            }
            set
            {
                LastItemLoad_ = value;
            }
        }

        /// <summary>
        /// True once a mail load has stored a non-empty wrapper id.
        /// </summary>
        public static bool HasLastItem { get { return !string.IsNullOrEmpty(LastItemLoad); } }

        /// <summary>
        /// One-shot: attached to the next mail layer created, then cleared.
        /// </summary>
        public static EventHandler MailItemProcecessedHandler { get; set; }

        static void LoadMailItemHandler(ItemEventWrapper wrapper, object item, bool inspectorVisible = false)
        {

            // Non-mail items, including a non-mail inspector item, are ignored.
            if (!(item is MailItem)) return;


            OlTools.CreateSynchronizationContext();
            var ml = new MailItemLayer(item as MailItem);
            if (MailItemProcecessedHandler != null)
            {
                ml.MailProcessed += MailItemProcecessedHandler;
				MailItemProcecessedHandler = null; 
            }
            ml.InitEventLogic<LoadUnloadEventLogic>();
            // Initialize Event Logic

            var w = ml.GetWrapper<ItemUnload>();
            // The ItemUnload wrapper was registered by InitEventLogic<LoadUnloadEventLogic> just
            // above; its id becomes the last loaded item.
            LastItemLoad = w.WrapperId;
            // HaveModalInspector is set after InitEventLogic, so its setter finds the open wrapper
            // and, for true, fires it.
            if (!OlTools.LoadItemNative)
            {
                var main = ml.InitEventLogic<MainEventLogic>();
                var lc =ml.InitEventLogic< ComposeEventLogicInspector>();

                lc.HaveModalInspector = inspectorVisible;
            }

            LogEvent.LogString(Library.Log,
            "DebugInfos", $"eventID = {w?. WrapperId ?? "NEU" }, eventType = {wrapper.GetType().ToString() }", "ApplicationItemLoadHandler",
            -1, EGupLogType.Info);

            // Hook state is synced with the configuration on every mail load: hooked when enabled
            // and not yet hooked, unhooked when disabled and hooked.
            if (ConfigCryptoEngine.ExSignatureCheck)
            {
                if (!GupCSHook.IsHooked)
                    GupCSHook.HookingCS();
            }
            else
            {
                if (GupCSHook.IsHooked)
                    GupCSHook.HookingCS(false, false);
            }


        }





        public static int ItemsLoaded
        {
            get
            {
                return ItemsLoaded_;
            }
            set
            {
                ItemsLoaded_ = value;
            }
        }

		public static void ApplicationItemLoadHandler(ItemEventWrapper wrapper, object item)
		{
            

			// Counted for every item type before any check, so ItemsLoaded == 1 means this is the
			// first item of any kind.
			ItemsLoaded++;
			OlObjectClass itemType = OlTools.GetOlObjectClass(item);

			GupLogger.LogString("ApplicationItemLoad, Type: " + itemType.ToString(), EGupLogType.ObjectTrace);
			if (item is MailItem)
			{
				LoadMailItemHandler(wrapper, item);
				return;
			}


            // Example: the first loaded item is a StorageItem while HaveModalInspectorStartet is
            // set; the current inspector's item is then loaded as a mail with inspectorVisible
            // true.
            if (item is StorageItem && (ItemsLoaded == 1) && (FeaturesCryptoEngine.HaveModalInspectorStartet))
            {


                GupComAutoRelease staticInspector = new GupComAutoRelease(OlTools.CurrentItem<Inspector>());
                try
                {
                    if ((staticInspector.ValidComObj && (staticInspector.Item is MailItem)))
                    {
                        LoadMailItemHandler(wrapper, staticInspector.Item, true);

                    }
                }
                finally
                {
                    staticInspector.Dispose();
                }
            }


		}

		public static void ItemUnloadHandler(ItemEventWrapper wrapper)
		{
			string name = typeof(IMailItemLayer).Name;
			// Data is looked up under the interface's type name, "IMailItemLayer".
			var mailItemExtra = wrapper.GetData<IMailItemLayer>(name);
			if (mailItemExtra != null)
			{
				// OnUnload runs before Dispose; nothing happens when no layer is stored on the
				// wrapper.
				mailItemExtra.OnUnload();
				(mailItemExtra as OlAbstractLayer).Dispose();
			}
		}

		protected override void InitializeEventLogic(ItemEvents_10_Event mailItem,object extraItem)
		{			
			// Registers the unload handler that later tears down this layer.
			RegisterWrapper(EventFactory.GetItemEvent<ItemUnload>(mailItem, ItemUnloadHandler));
		}


        static int ItemsLoaded_ = 0;
        static string LastItemLoad_;
    }
}
