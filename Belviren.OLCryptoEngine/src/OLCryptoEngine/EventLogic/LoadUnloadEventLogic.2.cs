/*
 * Attaches per-item logic when Outlook reports an item load and tears it down on unload. The
 * static load handler counts loads and wraps each MailItem in a MailItemLayer. It then initialises
 * this logic (which registers the unload handler) and, unless native loading is set, the main and
 * compose logic. It records the unload wrapper's id as the last loaded item. The unload handler
 * fetches the layer stored on the wrapper, calls OnUnload, then disposes it.
 */
using System;
using Belviren.OLKernel;
using Belviren.OLKernel.EventLogic;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel.OutlookEventLogic;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;
using static Belviren.OLCryptoEngine.Environment;

namespace Belviren.OLCryptoEngine.EventLogic
{
	public class LoadUnloadEventLogic : EventLogicBase<IMailItemLayer>
	{
		public LoadUnloadEventLogic(OlAbstractLayer parent, ItemEvents_10_Event olItem,  object extraItem) : base(parent, olItem, extraItem)
		{
		}

		public static string LastItemLoad { get; set; }

		public static bool HasLastItem
		{
			get { return !String.IsNullOrEmpty(LastItemLoad); }
		}

		public static EventHandler MailItemProcecessedHandler { get; set; }

		/// <summary>
		/// Non-mail items are ignored; on every mail load the hook is matched to
		/// ConfigCryptoEngine.ExSignatureCheck, installed only when absent and removed only when
		/// present.
		/// </summary>
		private static void GetLayerAndInitialise(ItemEventWrapper wrapper, object item, bool isModalInspector = false)
		{
			if (!(item is MailItem))
				return;

			OlTools.CreateSynchronizationContext();

			MailItemLayer layer = new MailItemLayer(item as MailItem);

			if (MailItemProcecessedHandler != null)
			{
				layer.MailProcessed += MailItemProcecessedHandler;
				// Cleared after attaching so the pending handler subscribes to one layer only.
				MailItemProcecessedHandler = null;
			}
			layer.InitEventLogic<LoadUnloadEventLogic>();
			ItemEventWrapper itemUnload = layer.GetWrapper<ItemUnload>();
			// This logic's InitializeEventLogic registers an ItemUnload wrapper; that wrapper's id
			// becomes LastItemLoad.
			LastItemLoad = itemUnload.WrapperId;
			if (!OlTools.LoadItemNative)
			{
				layer.InitEventLogic<MainEventLogic>();
				layer.InitEventLogic<ComposeEventLogicInspector>().HaveModalInspector = isModalInspector;
			}

			LogEvent.LogString(Library.Log, $"Item_Logic_{itemUnload?.WrapperId}",
				$"Item '{itemUnload?.WrapperId}' from '{wrapper.GetType()}' loaded.", "GetLayerAndInitialise");

			if (ConfigCryptoEngine.ExSignatureCheck)
			{
				if (GupCSHook.IsHooked == false)
					GupCSHook.HookingCS(true, true);
			}
			else 
			{
				if (GupCSHook.IsHooked)
					GupCSHook.HookingCS(false, false);
			}			
		}

		/// <summary>
		/// Never reset here, so the value 1 checked in the load handler means the very first item
		/// loaded.
		/// </summary>
		public static int ItemsLoaded { get; set; } = 0;

		public static void ApplicationItemLoadHandler(ItemEventWrapper wrapper, object item)
		{
			ItemsLoaded++;
			OlObjectClass objectClass = OlTools.GetOlObjectClass(item);
			GupLogger.LogString("New Item: " + objectClass.ToString());
			if (item is MailItem)
			{
				GetLayerAndInitialise(wrapper, item);
				return;
			}

			// Example: if the first load is a StorageItem while a modal inspector is flagged, the
			// current inspector's item, if a MailItem, is initialised with isModalInspector true;
			// later loads have ItemsLoaded above 1 and skip this.
			if (item is StorageItem && ItemsLoaded == 1 && FeaturesCryptoEngine.HaveModalInspectorStartet)
			{
				//We don't want to hook the inspector of the DelayedDeliveryEditor wich do appear after some seconds in Sending Items
				using (GupComAutoRelease windowRelase = new GupComAutoRelease(OlTools.CurrentItem<Inspector>()))
				{
					if (windowRelase.ValidComObj && windowRelase.Item is MailItem)
						GetLayerAndInitialise(wrapper, windowRelase.Item, true);
				}
			}
		}

		public static void ItemUnloadHandler(ItemEventWrapper wrapper)
		{
			string key = typeof(IMailItemLayer).Name;
			// With the null default, nothing is unloaded when no layer is stored under the
			// interface name.
			IMailItemLayer layer = wrapper.GetData<IMailItemLayer>(key, null);
			if (layer != null)
			{
				layer.OnUnload();
				(layer as OlAbstractLayer).Dispose();
			}
		}

		protected override void InitializeEventLogic(ItemEvents_10_Event mailItem, object extraItem)
		{
			// Ties the item's unload event to ItemUnloadHandler, which disposes the layer.
			RegisterWrapper(EventFactory.GetItemEvent<ItemUnload>(mailItem, ItemUnloadHandler));
		}
	}
}
