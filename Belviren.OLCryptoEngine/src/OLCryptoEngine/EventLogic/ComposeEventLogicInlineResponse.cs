/*
 * Manages an Outlook compose mail shown as an inline response inside an explorer, keeping a side
 * panel in step with it. Initialization first registers a close handler that hides the panel and
 * then unloads and disposes the layer. Unless the add-in is disabled or the item is not a compose
 * mail, it captures the send window handle and starts a timer watchdog that retries until the
 * panel shows. It then runs base initialization and attaches send logic to the layer.
 */
namespace Belviren.OLCryptoEngine.EventLogic;

using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel.EventWrapper;
using Belviren.OutlookCommon;

using Microsoft.Office.Interop.Outlook;

using System;
using static Belviren.OLCryptoEngine.Environment;

using Explorer = Microsoft.Office.Interop.Outlook.Explorer;

public class ComposeEventLogicInlineResponse
    : ComposeEventLogicBase
{
    /// <summary>
    /// Create an object of the type desired
    /// </summary>
    public ComposeEventLogicInlineResponse(
      OlAbstractLayer parent,
      ItemEvents_10_Event olItem,
      object extraItem)
        : base(parent, olItem, extraItem)
    {
    }

    /// <summary>
    /// Each timer tick tries to show the inline-response panel; on failure it registers a new timer
    /// for the sender's explorer, so attempts repeat until ShowPanel returns true.
    /// </summary>
    protected void StartWatchDogInlineresponseVisible(object explorer)
    {
        // Try to start an inlineresponsePanel
        RegisterWrapper(EventFactory.GetTimerEvent_(
          explorer as Explorer, new WrapperEventHandler<ItemEventWrapper>(
            (ItemEventWrapper sender) =>
            {
              if (!Belviren.OLCryptoEngine.ExplorerPanelController.ShowPanel
                   (ExplorerPanelController.EPanelTyp.EInlineResponse,
                    sender,
                    base.Layer))
              {
                  // InlinePanel not created successfull, try again.
                  StartWatchDogInlineresponseVisible(sender.Item as Explorer);
              }
          }), 20, false));
    }

    protected override void InitializeEventLogic(
      ItemEvents_10_Event olItem,
      object extraItem)
    {
        // Inline: the InlinePanel must be removed last update and after sended
        RegisterWrapper(EventFactory.GetItemEvent<MailInlineresponseClose>(
         olItem,
         new ItemEvents10HandlerWithItem(
              (ItemEvents10EventWrapper a, object b) =>
              {
                  // The panel is hidden first, while the wrapper is still usable; the close
                  // wrapper is then removed, and the layer is unloaded and disposed last.
                  Belviren.OLCryptoEngine.ExplorerPanelController.HidePanel(
                    ExplorerPanelController.EPanelTyp.EInlineResponse, a);
                  FreePropertyChangedWrapper();
                  RemoveWrapper<MailInlineresponseClose>();

                  (_layer as MailItemLayer).TrigerUnload();
                  _layer.Dispose();
              })));

        // The close handler above is already registered here, so cleanup still runs for disabled
        // add-ins and non-compose items.
        if (Belviren.OLCryptoEngine.Environment.FeaturesCryptoEngine.AddInIsDisabled)
        {
            return;
        }

        if (!this.Layer.IsComposeMail)
        {
            // Not a compose mail, sorry...
            return;
        }

        // Get send window handle to provide support for inline response messages.
        if (extraItem != null)
        {
            // When extraItem is null, _sendWndHandle is left unchanged.
            _sendWndHandle = new ParentWin32Window(extraItem).Handle;
        }

        // With a null extraItem, the timer gets a null explorer.
        StartWatchDogInlineresponseVisible(extraItem);

        // The base class receives null rather than the explorer.
        base.InitializeEventLogic(olItem, null);

        (this.Layer as MailItemLayer).InitEventLogic<SendEventLogic>(null);
    }

    /// <summary>
    /// Performs the same steps, in the same order, as the close lambda.
    /// </summary>
    void OnMailInlineresponseCloseEvent(ItemEvents10EventWrapper sender, object obj)
    {
        Belviren.OLCryptoEngine.ExplorerPanelController.HidePanel(
          ExplorerPanelController.EPanelTyp.EInlineResponse, sender);
        FreePropertyChangedWrapper();
        RemoveWrapper<MailInlineresponseClose>();

        (_layer as MailItemLayer).TrigerUnload();
        _layer.Dispose();
    }

    public override void Dispose()
    {
        var closeItem = GetWrapper<MailInlineresponseClose>();
        // The close wrapper is still present only if the close handler has not run, since that
        // handler removes it.
        if (closeItem != null)
        {
            Belviren.OLCryptoEngine.ExplorerPanelController.HidePanel(
              ExplorerPanelController.EPanelTyp.EInlineResponse, closeItem);
        }

        base.Dispose();
    }

    // ExplorerPanel Watchdog
    void StartWatchDog_InlineresponseVisible(ItemEventWrapper a)
    {
        // Try to start an inlineresponsePanel
        if (!Belviren.OLCryptoEngine.ExplorerPanelController.ShowPanel(
           ExplorerPanelController.EPanelTyp.EInlineResponse,
           a,
           this.Layer))
        {
            // InlinePanel not created successfull, try again.
            this.StartWatchDogInlineresponseVisible(a.Item as Explorer);
        }
    }
}
