/*
 * Sets up the per-item logic when Outlook loads an item and tears it down when the item unloads.
 * The static load handler ignores anything that is not a mail item. For a mail, it wraps the item
 * in a MailItemLayer and initializes three logics in order; the first registers the unload hook,
 * whose wrapper id is stored in LastItemLoad. Each load also turns a hook on or off to match the
 * ExSignatureCheck setting. On unload, the layer stored on the wrapper is looked up and disposed.
 */
using Belviren.OLCryptoEngine;
using Belviren.OLCryptoEngine.Environment;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLKernel;
using Belviren.OLKernel.EventLogic;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel.OutlookEventLogic;

using Belviren.OutlookCommon;

using Belviren.Tools;
using Belviren.Tools.Logging;

using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.OutlookEventLogic
{
    public class LoadUnloadEventLogic : EventLogicBase<IMailItemLayer>
    {

        public static string LastItemLoad { get; set; }
        /// <summary>
        /// True once a load has stored a non-empty wrapper id; an empty or null value reads as no
        /// last item.
        /// </summary>
        public static bool HasLastItem { get { return string.IsNullOrEmpty(LastItemLoad) == false; } }

        public LoadUnloadEventLogic(OlAbstractLayer parent, ItemEvents_10_Event olItem, object extraItem) : base(parent, olItem, extraItem) { }

        public static void ApplicationItemLoadHandler(ItemEventWrapper wrapper, object item)
        {
            //Never display form if there is no mail item - for example when a meeting form has to be displayed
            if (!(item is MailItem)) { return; }
            OlTools.CreateSynchronizationContext();
            var layer = new MailItemLayer(item as MailItem);

            // LoadUnloadEventLogic registers the ItemUnload wrapper in its InitializeEventLogic,
            // and that wrapper is read by the GetWrapper call below.
            layer.InitEventLogic<LoadUnloadEventLogic>();
            layer.InitEventLogic<MainEventLogic>();
            layer.InitEventLogic<ComposeEventLogicInspector>();

            var itemEvetWrapper = ((OlAbstractLayer)layer).GetWrapper<ItemUnload>();
            LastItemLoad = itemEvetWrapper.WrapperId;
            LogEvent.LogString(Library.Log, "Loadunload", string.Format("LoadUnload={0}:{1}", itemEvetWrapper?.WrapperId, wrapper.GetType().ToString()));
            // The hook follows the setting on every mail load: it is hooked when ExSignatureCheck
            // is on and unhooked otherwise, and the IsHooked checks skip a call when the state
            // already matches.
            if ((bool)ConfigCryptoEngine.ExSignatureCheck)
            {
                if (GupCSHook.IsHooked == false) { GupCSHook.HookingCS(true, true); }
            }
            else
            {
                if (GupCSHook.IsHooked) { GupCSHook.HookingCS(false, false); }
            }
        }

        public static void ItemUnloadHandler(ItemEventWrapper wrapper)
        {
            // The key is the interface name, IMailItemLayer; with null as the default, a wrapper
            // that holds no layer leads to no disposal.
            string dataKey = typeof(IMailItemLayer).Name;


            IMailItemLayer layer = wrapper.GetData<IMailItemLayer>(dataKey, null);

            if (layer != null) { ((OlAbstractLayer)layer).Dispose(); }
        }

        protected override void InitializeEventLogic(ItemEvents_10_Event mailItem, object extraItem)
        {
            // ItemUnloadHandler is static and finds its layer through the wrapper's data, so
            // unloading needs no reference to this logic instance.
            base.RegisterWrapper(EventFactory.GetItemEvent<ItemUnload>(mailItem, new ItemEvents10Handler(ItemUnloadHandler)));
        }
    }
}
