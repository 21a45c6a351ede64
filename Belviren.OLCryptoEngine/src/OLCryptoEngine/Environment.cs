/*
 * Static entry point of the crypto engine, run through the LibraryHost's InitHandler, FreeHandler
 * and LanguageChangedHandler. Init stores the Outlook application and the host-supplied services
 * in static properties, then hooks item-load, new-explorer and active-explorer events. Every
 * explorer gets the same set of handlers for closing, inline replies, selection and attachment
 * selection, and a status panel controller. The selection handler cancels queued background tasks
 * for other messages. The RemoveFromSelection overloads walk all explorers and, on request,
 * arrange for a message to be reselected when it unloads.
 */
using System;

namespace Belviren.OLCryptoEngine
{
  using System.Diagnostics.CodeAnalysis;
  using Belviren.OutlookCommon;
  using Belviren.OLKernel;
  using Belviren.OLKernel.EventWrapper;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;
  using Belviren.OLKernel.ObjectLayer;
  using Application = Microsoft.Office.Interop.Outlook.Application;
  using Belviren.GPG;
  using Belviren.Tools;
  using Belviren.OLCryptoEngine.EventLogic;
  using Belviren.OLCryptoEngine.ItemProcessor;
  using Belviren.OLCryptoEngine.FeaturesInterface;

  /// <summary>
  /// Standard Module
  /// </summary>
  public static class Environment
  {
    #region member fields

    public static LibraryHost Library = new LibraryHost("f803021f-1bb1-4e6d-bae8-8b172eb73294")
    {
      InitHandler = delegate(object[] param)
      {
        // Fails unless five arguments are passed; param[2] must implement all three config
        // interfaces, since each as-cast yields null for an interface it lacks.
        LibraryHost.CheckArg(5, param);
        Application appl = param[0] as Application;
        IGUIProxy guiProxy = param[1] as IGUIProxy;
        IConfigGnuPG iConfGnugpg = param[2] as IConfigGnuPG;
        IConfigAccountSettings iConfAccount = param[2] as IConfigAccountSettings;
        IConfigCryptoEngine iConfCryptoEngine = param[2] as IConfigCryptoEngine;
        FeaturesInterface.IFeaturesCryptoEngine iFeatures = param[3] as Belviren.OLCryptoEngine.FeaturesInterface.IFeaturesCryptoEngine;
        IKeyDataNotification iKeyDataNotification = param[4] as IKeyDataNotification;
        // The application is stored and the kernel initialised before any event is hooked, because
        // the handlers and InitExplorerEventWrapper read these globals.
        GupOutlookCommon.Application = appl;
        OLKernel.Environment.Library.Init(new object[] { appl });
        FeaturesCryptoEngine = iFeatures;
        GUIProxy = guiProxy;
        ConfigGnuPG = iConfGnugpg;
        ConfigAccount = iConfAccount;
        KeyDataNotification = iKeyDataNotification;
        ConfigCryptoEngine = iConfCryptoEngine;
        EventFactory.GetOlEvent<ApplItemLoad>(appl, new WrapperEventHandlerWithItem<ItemEventWrapper>(LoadUnloadEventLogic.ApplicationItemLoadHandler));
        using (GupComAutoRelease autoExplorers = new GupComAutoRelease(appl.Explorers))
          EventFactory.GetOlEvent<NewExplorer>(autoExplorers.GetItem<Microsoft.Office.Interop.Outlook.Explorers>(), new WrapperEventHandlerWithItem<ItemEventWrapper>(NewExplorerHandler));
        // GUIProxy must already be set here, as InitExplorerEventWrapper registers the explorer
        // with it; a null ActiveExplorer is handled by the null check there.
        using (GupComAutoRelease autoExplorer = new GupComAutoRelease(appl.ActiveExplorer()))
          InitExplorerEventWrapper(autoExplorer.GetItem<Microsoft.Office.Interop.Outlook.Explorer>());
        PgpExtensionChecker = new PGPFileExtensionChecker();
      },
      FreeHandler = delegate()
      {
        // Runs the close path for every open explorer with forced set, so subclassed windows are
        // released as well.
        RemoveAllKnownExplorers();
      },
      LanguageChangedHandler = delegate(object s, LanguageArgs args)
      {
        Properties.Resources.Culture = args.CultureInfo;
      }
    };

    #endregion
    #region member properties

    /// <summary>
    /// Public setter with internal getter: the host may replace the proxy, but only this assembly
    /// reads it.
    /// </summary>
    public static IGUIProxy GUIProxy { internal get; set; }

    internal static IConfigGnuPG ConfigGnuPG { get; set; }

    internal static IConfigAccountSettings ConfigAccount { get; set; }

    internal static FeaturesInterface.IFeaturesCryptoEngine FeaturesCryptoEngine { get; set; }

    internal static IConfigCryptoEngine ConfigCryptoEngine { get; set; }

    internal static IKeyDataNotification KeyDataNotification { get; set; }

    internal static PGPFileExtensionChecker PgpExtensionChecker { get; set; }

    #endregion
    #region member methods

    /// <summary>
    /// Shared close path: closes the explorer's panel, stops GUI notifications and, only when
    /// forced, releases the subclassed window found from the explorer handle.
    /// </summary>
    private static void ExplorersClosedHandler(Microsoft.Office.Interop.Outlook.Explorer explorer, bool forced)
    {
      ExplorerPanelController.Close(EventFactory.FindEvent(explorer, false));
      GUIProxy.UnRegisterObjectForNotification(explorer);
      if (forced) GupSubClassWndMessages.ReleaseSubclassingWindow(new ParentWin32Window(explorer).Handle);
    }

    private static void RemoveAllKnownExplorers()
    {
      using (GupComAutoRelease autoExplorers = new GupComAutoRelease(GupOutlookCommon.Application.Explorers))
      {
        Microsoft.Office.Interop.Outlook.Explorers explorers = autoExplorers.Item as Microsoft.Office.Interop.Outlook.Explorers;
        // Outlook COM collections are 1-based, hence i runs from 1 to Count inclusive.
        for (int i = 1; i <= explorers.Count; i++)
        {
          using (GupComAutoRelease autoExplorer = new GupComAutoRelease(explorers[i]))
            ExplorersClosedHandler(autoExplorer.Item as Microsoft.Office.Interop.Outlook.Explorer, true);
        }
      }
    }

    internal static void InitExplorerEventWrapper(Microsoft.Office.Interop.Outlook.Explorer explorer)
    {
      if (explorer == null) return;
      EventFactory.GetOlEvent<WndMessageBeforeCloseExplorer>(explorer, new WrapperCancelEventHandler<ItemEventWrapper>(BeforeCloseExplorerHandler));
      EventFactory.GetOlEvent<MailInlineResponseGlobal>(explorer, new WrapperEventHandlerWithItem<ItemEventWrapper>(MailItemInlineResponseOpen));
      // On a distinct selection change, every queued "QueueListTask" task whose item CacheMailId
      // differs from the newly selected entry ID is cancelled. For example, selecting message A
      // keeps A's task but cancels B's. If no entry ID is known, all queued tasks are cancelled.
      EventFactory.GetOlEvent<ExplorerDistinctSelectionChange, int>(explorer, new WrapperEventHandler<ItemEventWrapper>(x =>
      {
        string lastSelectedEntryId = null;
        if (x is ExplorerDistinctSelectionChange)
          lastSelectedEntryId = (x as ExplorerDistinctSelectionChange).LastSelectedEntryId;
        foreach (AyncTaskEventWrapper awEvent in EventFactory.FindAllEvents<AyncTaskEventWrapper>("QueueListTask"))
        {
          // A missing CacheMailId becomes an empty string, so such tasks never match and are
          // cancelled.
          if (string.IsNullOrEmpty(lastSelectedEntryId) || !(OlTools.GetProp<string>(((ItemEventWrapper)awEvent).Item, "CacheMailId", false) ?? "").Equals(lastSelectedEntryId))
            awEvent.Cancel();
        }
      }), 250);
      EventFactory.GetOlEvent<ExplorerAttachmentSelectionChange>(explorer, new WrapperEventHandler<ItemEventWrapper>(x =>
      {
        // The ribbon refresh is scheduled as a timer event for the explorer rather than done at
        // once.
        EventFactory.GetTimerEvent_(x.ComItem, new WrapperEventHandler<ItemEventWrapper>(_ => GUIProxy.InvalidateRibbon()), 100, false);
      }));
      // The controller is built around the selection-change event wrapper, so panel updates follow
      // the explorer's selection.
      new ExplorerPanelController(EventFactory.GetOlEvent<ExplorerSelectionChange>(explorer, new WrapperEventHandler<ItemEventWrapper>(x => ExplorerPanelController.TriggerSelectionChange(x))), GUIProxy);
      GUIProxy.RegisterObjectForNotification(explorer);
    }

    // HANDLER DEFINITIONS
    public static void NewExplorerHandler(ItemEventWrapper wrapper, object item)
    {
      InitExplorerEventWrapper(item as Microsoft.Office.Interop.Outlook.Explorer);
    }

    #endregion

    #region member methods

    public static void MailItemInlineResponseOpen(ItemEventWrapper wrapper, object mailItem)
    {
      // The status view panel is hidden while an inline response is open in the explorer.
      ExplorerPanelController.HidePanel(ExplorerPanelController.EPanelTyp.EStatusView, wrapper);
      var layer = OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(mailItem, false);
      if (layer is MailItemLayer)
      {
        var mLayer = (MailItemLayer)layer;
        mLayer.InitEventLogic<ComposeEventLogicInlineResponse>(wrapper.Item);
        // Only a forward with a known parent layer is rebuilt from the parent's decrypted content.
        if (mLayer.IsForward && mLayer.ReplyForwardParenLayer != null)
        {
          mLayer.GetItemProcessor<CryptoProcessorMail>(true).ConstructFromDecrypted(mLayer.ReplyForwardParenLayer, true, true);
        }
      }
    }

    /// <summary>
    /// Does not set cancel, so the close always proceeds; the wrapper is removed with Delayed mode
    /// after the panel and notifications are torn down.
    /// </summary>
    public static void BeforeCloseExplorerHandler(ItemEventWrapper wrapper, ref bool cancel)
    {
      ExplorersClosedHandler(wrapper.ComItem as Microsoft.Office.Interop.Outlook.Explorer, false);
      EventFactory.RemoveEvent(wrapper, EventFactory.ERemoveEvent.eRemove);
    }

    public static void RemoveFromSelection(object item)
    {
      using (GupComAutoRelease autoExplorers = new GupComAutoRelease(GupOutlookCommon.Application.Explorers))
      {
        var explorers = autoExplorers.Item as Microsoft.Office.Interop.Outlook.Explorers;
        for (int i = 1; i <= explorers.Count; i++)
        {
          using (GupComAutoRelease autoExplorer = new GupComAutoRelease(explorers[i]))
          {
            // Failures from explorers that cannot change their selection are swallowed so the
            // remaining explorers are still tried.
            try
            {
              ((Microsoft.Office.Interop.Outlook.Explorer)autoExplorer.Item).RemoveFromSelection(item);
            }
            catch { }
          }
        }
      }
    }

    /// <summary>
    /// Finds the first explorer whose selection holds the item with this entry ID, then calls
    /// RemoveFromSelection on it and returns, so later explorers are left untouched.
    /// </summary>
    public static void RemoveFromSelection(string entryId, bool reSelectAfterUnload = false, bool closeInspector = false, EventHandler processAfterReselction = null)
    {
      using (GupComAutoRelease autoExplorers = new GupComAutoRelease(GupOutlookCommon.Application.Explorers))
      {
        var explorers = autoExplorers.Item as Microsoft.Office.Interop.Outlook.Explorers;
        for (int i = 1; i <= explorers.Count; i++)
        {
          using (GupComAutoRelease autoExplorer = new GupComAutoRelease(explorers[i]))
          using (GupComAutoRelease autoItem = new GupComAutoRelease(OlTools.GetSelectedItem((Microsoft.Office.Interop.Outlook.Explorer)autoExplorer.Item, entryId)))
          {
            if (autoItem.ValidComObj)
            {
              // When requested, the mail layer's Unload callback reselects the entry ID in the
              // same explorer index and installs processAfterReselction as the processed handler
              // first.
              if (reSelectAfterUnload)
              {
                var item = OlAbstractLayer.FindCreate<IMailItemLayer, Belviren.OLKernel.ObjectLayer.MailItemLayer>(autoItem.Item);
                if (item is Belviren.OLKernel.ObjectLayer.MailItemLayer)
                {
                  (item as Belviren.OLKernel.ObjectLayer.MailItemLayer).Unload = path =>
                  {
                    using (GupComAutoRelease autoExplorersEnum = new GupComAutoRelease(GupOutlookCommon.Application.Explorers))
                    using (GupComAutoRelease autoExp = new GupComAutoRelease((autoExplorersEnum.Item as Microsoft.Office.Interop.Outlook.Explorers)[i]))
                    {
                      EventLogic.LoadUnloadEventLogic.MailItemProcecessedHandler = processAfterReselction;
                      OlTools.SelectItemByEntryId(autoExp.Item as Microsoft.Office.Interop.Outlook.Explorer, entryId);
                    }
                  };
                  // Closing with olDiscard drops unsaved inspector changes.
                  if (closeInspector)
                  {
                    using (var auto = new GupComAutoRelease(item.Inspector))
                    {
                      auto.Item.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
                    }
                  }
                }
              }
              ((Microsoft.Office.Interop.Outlook.Explorer)autoExplorer.Item).RemoveFromSelection(autoItem.Item);
              return;
            }
          }
        }
      }
    }

    public static void LogCounter(string info)
    {
    }

    #endregion

  }
}
