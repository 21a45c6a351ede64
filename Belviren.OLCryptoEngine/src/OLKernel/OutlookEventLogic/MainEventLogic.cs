/*
 * Runs PGP handling for one Outlook mail item and follows its open, reply, forward, move, copy and
 * close events. InitializeEventLogic registers the open handlers and a GUI timer. A timer tick
 * calls MailItemOpen_Initialize once the item is usable. That method normalizes the message class
 * and asks the crypto processor whether PGP processing applies; it then either schedules a
 * key-attachment import or decrypts, synchronously or as an async task. When the processor reports
 * that the mail is constructed (Notify), the reply/forward blockers are dropped and the move,
 * copy, close, reply, forward and property-change handlers are added. The static processedItemIds
 * list is shared by every instance so that keys from the same item are imported only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

using Belviren.GPG.Properties;
using Belviren.OLCryptoEngine;
using Belviren.OLCryptoEngine.EventLogic;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel.EventLogic;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.StringConstants;
using Belviren.OutlookCommon;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools;
using Belviren.Tools.Extensions;
using Belviren.Tools.Logging;

namespace Belviren.OLKernel.OutlookEventLogic
{
  using Environment = Belviren.OLCryptoEngine.Environment;
  using KernelEnvironment = Belviren.OLKernel.Environment;

  /// <summary>
  /// Event logic bound to one mail item layer. It is also the receiver of the crypto processor's
  /// mail-constructed notification through Notify, and it owns a notifier that reports when open
  /// processing has ended.
  /// </summary>
  public class MainEventLogic
      : EventLogicBase<IMailItemLayer>
      , NotifyEventManager.INotify
  {
    #region lifetime
    /// <summary>
    /// The parent layer is registered as a receiver of the mail-processed notification, so
    /// FireOnMailProcessed reaches it.
    /// </summary>
    public MainEventLogic( OlAbstractLayer parent, MailItem mailItem,
        object extraItem )
        : base( parent, mailItem, extraItem )
    {
      notifyEventManager = new NotifyEventManager();
      NotifyEventMailProcessed.RegisterNotifier( parent as NotifyEventManager.INotify, false );
    }

    /// <summary>
    /// The list is static, so item ids recorded by one instance suppress key import in every other
    /// instance for the rest of the process.
    /// </summary>
    static MainEventLogic()
    {
      processedItemIds = new List<string>();
    }

    public NotifyEventManager NotifyEventMailProcessed
    { get { return notifyEventManager; }
      private set { notifyEventManager = value; } }

    /// <summary>
    /// Passes null event args to every registered receiver. MailItemOpen_Initialize calls it on its
    /// early exits, on the non-PGP path and when the async decryption ends; the synchronous
    /// decryption path does not call it.
    /// </summary>
    public void FireOnMailProcessed( object sender )
    {
      NotifyEventMailProcessed.NotifyAll( sender, null );
      return;
    }


    public override void Dispose()
    {
      // The notifier is disposed only on the first call; base.Dispose runs every time.
      if( !IsDisposed )
      {
        NotifyEventMailProcessed.Dispose();
      }
      base.Dispose();
    }

    /// <summary>
    /// Consumes the one-shot LastItemLoad marker. When the opened item's wrapper id equals it, the
    /// marker is reset to empty; an empty marker never matches.
    /// </summary>
    private void HandleOpenCommands( ItemEventWrapper wrapper )
    {
      if( wrapper != null )
      {
        // Automatisches Öffnen nach Click in LastList
        var lastLoadedItemEntryId =
          LoadUnloadEventLogic.LastItemLoad;

        if( !String.IsNullOrEmpty( lastLoadedItemEntryId ) &&
            wrapper.WrapperId == lastLoadedItemEntryId )
        {
          LoadUnloadEventLogic.LastItemLoad = string.Empty;
        }
      }
    }

    #endregion

    #region eventhandling

    /// <summary>
    /// Saves each attachment to a new temp file and appends that file to the caller's list. The
    /// caller owns the list and disposes the files. Null attachments add nothing.
    /// </summary>
    private void MarkNewAttachmentKeysAndContacts( IEnumerable<IAttachmentLayer> attachments, List<TempFileHelper> files )
    {
      if( attachments != null )
      {
        foreach( var attachment in attachments )
        {
          var tempFile = new TempFileHelper( null, true );
          files.Add( tempFile );

          attachment.SaveAsFile( tempFile.Filename );
        }
      }
    }

    /// <summary>
    /// Schedules the key-attachment import as a timer event with a delay argument of 100. When
    /// disposeOnFinish is true, this event logic is disposed after the pass.
    /// </summary>
    private void RegisterWrapperOnTimer( object o, bool disposeOnFinish )
    {
      RegisterWrapper( EventFactory.GetTimerEvent_( o, wrapper =>
        {
          // Both checks return before the try block is entered.
          if( !Environment.FeaturesCryptoEngine.CanDetectKeyInAttachments )
          {
            // ohne import und select key dialog kein download in das kontakt verzeichnis möglich
            return;
          }

          // Keyed by the layer's UniqueId, so reopening the same item does not show the import
          // dialog again.
          if( processedItemIds.Contains( Layer.UniqueId ) )
          {
            // Es sind exakt die gleichen Attachments mehrfach
            // auf der Tabelle, die sollten wir ignorieren
            return;
          }

          // Temp files from the public-key and secret-key passes are collected in one list, so a
          // single import call receives all of them.
          List<TempFileHelper> files = new List<TempFileHelper>();
          try
          {
          // mark PublicKey
          if( Environment.FeaturesCryptoEngine.CanImportPublicKey )
          {

            // The Where query is lazy: each attachment is classified only while
            // MarkNewAttachmentKeysAndContacts iterates over it.
            IEnumerable<IAttachmentLayer> publickeyAttachments = Layer.Attachments.Attachments.Where(
                att => att.GetItemProcessor<CryptoProcessorAttachment>( true ).IsPublicKey );
            MarkNewAttachmentKeysAndContacts( publickeyAttachments, files );
          }

          // mark SecretKey
          if( Environment.FeaturesCryptoEngine.CanImportKeyPair )
          {
            IEnumerable<IAttachmentLayer> keypairAttachments = Layer.Attachments.Attachments.Where( 
                att => att.GetItemProcessor<CryptoProcessorAttachment>( true ).IsSecretKey );
            MarkNewAttachmentKeysAndContacts( keypairAttachments, files );
          }

          // The import dialog opens only when at least one key attachment was saved.
          if( files.Any() )
          {
            Environment.GUIProxy.KmgmtDoKeyImport( files.Select(f => f.Filename).ToList() );
          }

          // The id is recorded only after a pass finishes without an exception, so a failed pass
          // leaves the item eligible for a later run.
          processedItemIds.AddIfNotExists( Layer.UniqueId, 100 );
          }
          finally
          {
            // remove tempfiles
            files.All( f => { f.Dispose(); return true; } );
            // The non-PGP open path passes true. The async decryption completion passes false
            // because its own cleanup decides about disposal.
            if( disposeOnFinish )
            {
              Dispose();
            }
          }
        }, 100, false ) );
    }

    #endregion

    #region event handlers

    /// <summary>
    /// The before-open handler is registered even when the add-in is disabled, so write protection
    /// and restore still apply. The open handler and the first polling timer (1000, no reset) are
    /// added only when the add-in is enabled.
    /// </summary>
    protected override void InitializeEventLogic( ItemEvents_10_Event mailItem,
        object extraItem )
    {
      RegisterWrapper(
          EventFactory.GetItemEvent<MailWrite>( mailItem,
              new ItemEvents10CancelHandler( HandleBeforeMailItemOpen ) ) );

      if( Environment.FeaturesCryptoEngine.AddInIsDisabled )
      {
        return;
      }

      RegisterWrapper(
          EventFactory.GetItemEvent<MailRead>( mailItem,
              new ItemEvents10Handler( MailItemOpen ) ) );

      RegisterTimer( "MailItemOpened", false );
    }

    private void CancelMailReloadTimer()
    {
      if( guiTimer != null )
      {
        guiTimer.Stop();
        guiTimer = null;
      }
    }

    /// <summary>
    /// Replaces any pending timer with a new one. tickStart is set only on the first call, so
    /// logged times are measured from the first registration; for example, tickStart 5000 and a
    /// tick at 6020 logs 1020. With canReset the timeout is 10 and the tick initializes without a
    /// readiness check. Otherwise the timeout is 1000, and a tick that finds the control not ready
    /// but the layer alive registers a new timer. This keeps polling until Saved can be read or the
    /// layer is disposed.
    /// </summary>
    private void RegisterTimer( string reason, bool canReset )
    {
      if( tickStart == 0 )
      {
        tickStart = System.Environment.TickCount;
      }

      // Cancels before re-creating, so at most one guiTimer is pending per instance.
      CancelMailReloadTimer();

      if( !IsDisposed )
      {
          var timeout = canReset ? 10 : 1000;
          guiTimer = new GuiTimer( false, timeout );
          
          guiTimer.Tick += ( sender, args )=>
            { 
              if( canReset || IsControlReady() )
              {
                  try
                  {
                      // The MailRead wrapper exists only when InitializeEventLogic got past the
                      // disabled check; without it the tick does nothing.
                      var timerWrapper = GetWrapper<MailRead>();
                      if( timerWrapper != null )
                      {
                          LogEvent.LogString( (IBasicLogger)Layer, "MailReadTimer", reason, string.Empty,
                                              System.Environment.TickCount - tickStart, FensatecLogger.EFensatecLogType.Warning );
                          MailItemOpen_Initialize(timerWrapper as ItemEvents10EventWrapper);
                      }
                  }
                  catch (System.Exception e)
                  {
                      LayerLog.LogException(e);
                  }
              }
              else if( IsLayerReady() )
              {
                  // Re-arms with canReset false, which gives another 1000 wait.
                  RegisterTimer(reason, false);
              }
            };

          guiTimer.Start();
      }
    }

    private bool IsLayerReady()
    { return !IsDisposed && Layer != null
          && !(Layer as OlAbstractLayer).IsDisposed; }

    /// <summary>
    /// Reading Saved throws while Outlook has not finished loading the item; any exception counts
    /// as not ready.
    /// </summary>
    private bool IsControlReady()
    {
      if( !IsLayerReady() )
        return false;

      try
      { // will throw an exception if not ready
        // ReSharper disable once UnusedVariable
        var saveCheck = Layer.Saved;
        return true;
      }
      catch
      {
      }

      return false;
    }

    /// <summary>
    /// Outlook's open event replaces the 1000 polling timer with a 10 timer that skips the
    /// readiness check.
    /// </summary>
    private void MailItemOpen( ItemEvents10EventWrapper eai )
    {
      RegisterTimer("MailItemOpened", true );
    }

    /// <summary>
    /// Returns true when open processing must be skipped: the layer is null or disposed, the
    /// wrapper is null, the layer disallows mail processing, or the item is a reply or forward. The
    /// null checks run first because the later checks dereference Layer.
    /// </summary>
    private bool CheckMailEventOpen( ItemEvents10EventWrapper eai )
    {
      if( Layer == null ||
          (Layer as OlAbstractLayer).IsDisposed )
      {
        FensatecLogger.LogString( "ItemEvents.ItemOpen shouldn't get called " +
                             "(Layer is null/disposed)",
                             FensatecLogger.EFensatecLogType.Error );
        // Returning true makes the caller send the mail-processed notification without doing any
        // work.
        return true;
      }

      if( eai == null )
      {
        LayerLog.LogError( "Item open: eai is null" );
        return true;
      }

      if( Layer != null &&
          !((IProcessMailProvider) Layer).CanProcessMail )
      {
        LayerLog.LogNormal( "Item open not cared - " +
                            "." +
                            "IProcessMailProvider - " +
                            "CanProcessMail=false" );
        return true;
      }

      // Replies and forwards get these flags through InheritForwardOrReply, so a newly created
      // reply or forward item is not processed again on open.
      if( Layer.IsForward || Layer.IsReply )
      {
        LayerLog.LogDetail( "Item open not cared - " +
                            "layer is forwarded or replied" );
        return true;
      }

      return false;
    }

    /// <summary>
    /// Main open pipeline, reached only from a timer tick. It clears the last-load marker and
    /// checks whether to skip. It then normalizes the class and branches on DoPGPProcessing into
    /// key import only, async decryption, or synchronous decryption.
    /// </summary>
    private void MailItemOpen_Initialize( ItemEvents10EventWrapper eai )
    {
      HandleOpenCommands( eai );
      if( this.CheckMailEventOpen( eai ) )
      {
        FireOnMailProcessed( null );
        return;
      }

      var windowActive = Layer.ActiveWindow is Explorer;
      if( windowActive )
      {
        ExplorerPanelController.TriggerSelectionChangeManuell( Layer.ActiveWindow, true );
      }

      // PGP/MIME classes and classes ending in the TNEF signed key are rewritten to the IPM class
      // and saved. A class exactly equal to the TNEF signed key is left unchanged, while a longer
      // class that merely ends with it is rewritten.
      if( Layer.MessageClass.StartsWith( StaticMsgClassDefinitions.PGPMimeMsgClassKey ) ||
          Layer.MessageClass.StartsWith( StaticMsgClassDefinitions.PGPMimeMultipartSignedMsgClass ) ||
          Layer.MessageClass.EndsWith( StaticMsgClassDefinitions.TnefSignedMsgClassKey )
        )
      {
        if( Layer.MessageClass != StaticMsgClassDefinitions.TnefSignedMsgClassKey )
        {
          Layer.MessageClass = StaticMsgClassDefinitions.IPmMsgClassKey;

          Layer.Save( true );
        }
      }

      var ip = Layer.GetItemProcessor<CryptoProcessorMail>( true );
      var execEnc = ip.DoPGPProcessing;

      LayerLog.LogNormal(string.Format("MailItemOpen_Initialize DoPGPProcessing {0}", execEnc));
      if( Environment.FeaturesCryptoEngine.LogAttachmentInfoAlways )
      {
        (Layer.Attachments as AttachmentsLayer).LogAttachments( (IBasicLogger)Layer );
      }

      // When no PGP processing applies, only attached keys are handled. That timer disposes this
      // logic when it finishes, and receivers are told now.
      if( !execEnc )
      {
        RegisterWrapperOnTimer( eai.ComItem, true );
        FireOnMailProcessed( null );
        return;
      }

      // Makes the processor call Notify after the mail is constructed; Notify adds the remaining
      // item handlers.
      ip.NotifyEventMailConstructed.RegisterNotifier( this, false );

      if ((bool)Environment.ConfigGnuPG.UseAsyncronDecryption)
      {
          /*
              * für die Reply all und forward Operationen im Outlook ist es notwendig, beim OpenEvent das MailItem
              * zu decodieren. Grund dafür ist die implementierung von Outlook.
              * Sofern ein Item offen ist und ForwardMessage aufgerufen wird, erstellt Outlook eine neue
              * Mail unberücksichtigt seines Init Status.
              * Bevor das Addin die Mail decodieren kann, ist das Mail bereits verschickt.
              */

          RegisterWrapper(EventFactory.GetItemEvent<MailReply>(eai.ComItem as ItemEvents_10_Event,
                                                               new ItemEvents10CancelHandlerWithItem(ShowDecryptionInProgress)));
          // These blockers stay until Notify or a failed async task removes them. After that,
          // AddMailReplyForwardHandlers registers the normal reply and forward handlers.
          RegisterWrapper(EventFactory.GetItemEvent<MailReplyAll>(eai.ComItem as ItemEvents_10_Event,
                                                                  new ItemEvents10CancelHandlerWithItem(ShowDecryptionInProgress)));
          RegisterWrapper(EventFactory.GetItemEvent<MailForward>(eai.ComItem as ItemEvents_10_Event,
                                                                 new ItemEvents10CancelHandlerWithItem(ShowDecryptionInProgress)));
          
          // In read-as-plain-text mode, a received PGP/MIME encrypted item is switched to plain
          // format with an empty body before the async decryption starts.
          if (Environment.FeaturesCryptoEngine.IsReadAsPlainTextModeActive
                  &&
              !Layer.IsComposeMail
              &&
              ip.MailInfo != null
              &&
              ip.MailInfo.IsPGPMimeEncrypted)
          {
              Layer.BodyFormat = OlBodyFormat.olFormatPlain;

              Layer.Body = "";
          }                  

          // The first delegate does the decryption and reports false if decryption fails or the
          // signer-key import locked the item. The next delegate builds the mail and schedules key
          // import without disposing. The last delegate reads Success and Canceled from the
          // wrapper to clean up and notify.
          RegisterWrapper(
              EventFactory.GetAsyncTaskEvent( eai.ComItem,
                  "PGPAutoDecryption",
                  a =>
                  {
                      LayerLog.LogDetail( "Start asynchronous decryption" );
                      var success = ip.Decrypt( true, false, false, true );

                      bool locked = false;
                      FireAutoImportSignerIfNeeded( ip, ref locked );

                      return success && !locked;
                  },
                  a =>
                  {
                    ip.InitializeMailConstruction( false );

                    RegisterWrapperOnTimer( a.ComItem, false );
                  },
                  null,
                  null,
                  a =>
                  {
                      var thisEventWrapper = a as AyncTaskEventWrapper;

                      if (thisEventWrapper != null)
                      {
                          if (!thisEventWrapper.Success)
                          {
                              // On failure the reply/forward blockers are removed so that replying
                              // and forwarding are not refused indefinitely.
                              UnregisterMailReloadWrappers();
                          }
                          if (thisEventWrapper.Canceled)
                          {
                              Dispose();
                          }

                          FireOnMailProcessed(
                              Layer != null ? Layer : null );
                      }
                  }
              ) );
      }
      else
      {
          // A failed synchronous decryption disposes this logic; no mail-processed notification is
          // sent here.
          if (!ip.Decrypt( false, false, false, true ))
          {
              Dispose();
          }
      }
    }

    /// <summary>
    /// Removes whichever reply, reply-all and forward wrappers are registered, whether they are
    /// blockers or normal handlers.
    /// </summary>
    private void UnregisterMailReloadWrappers()
    {
      RemoveWrapper<MailReply>();
      RemoveWrapper<MailReplyAll>();
      RemoveWrapper<MailForward>();
    }

    /// <summary>
    /// Adds handlers only for received items in a live layer. The HaveWrapper guards make repeated
    /// calls from Notify add each wrapper at most once. With an active explorer, move, copy, close
    /// and session-end handlers are added. Otherwise inspector close and session-end handlers are
    /// added, and only while the modal-inspector flag is set.
    /// </summary>
    private void RegisterAdditionalEvents( object comMailItem )
    {
      if( this.IsDisposed
          || Layer == null
          || Layer.IsComposeMail )
      {
        return;
      }

      if( OlTools.HaveActiceExplorer == true )
      {

        if( !HaveWrapper<BeforeItemMove>() )
          RegisterWrapper( EventFactory.GetItemEvent<BeforeItemMove>( comMailItem as ItemEvents_10_Event, new ItemEvents10CancelHandlerWithItemItem( EventHandlerMailItemBeforeMove ) ) );

        if( !HaveWrapper<BeforeItemCopy>() )
          RegisterWrapper( EventFactory.GetItemEvent<BeforeItemCopy>( comMailItem as ItemEvents_10_Event, new ItemEvents10CancelHandler( EventHandlerMailItemBeforeCopy ) ) );

        if( !HaveWrapper<WndMessageBeforeItemCloseExplorer>() )
          RegisterWrapper( EventFactory.GetOlEvent<WndMessageBeforeItemCloseExplorer>( comMailItem as ItemEvents_10_Event, new WrapperCancelEventHandler<ItemEventWrapper>( OlMailItemBeforeClose ) ) );

        // The explorer session-end message is routed to OlMessageBeforeItemClose, which acts only
        // when the message's WParam is non-zero.
        if( !HaveWrapper<WndMessageBeforeSessionEndExplorer>() )
          RegisterWrapper( EventFactory.GetOlEvent<WndMessageBeforeSessionEndExplorer>( comMailItem as ItemEvents_10_Event, new WrapperCancelEventHandler<ItemEventWrapper>( OlMessageBeforeItemClose ) ) );
      }
      else
      {
        if( Environment.FeaturesCryptoEngine.HaveModalInspectorStartet )
        {
          if( !HaveWrapper<WndMessageBeforeItemCloseInspector>() )
            RegisterWrapper( EventFactory.GetOlEvent<WndMessageBeforeItemCloseInspector>( comMailItem as ItemEvents_10_Event, new WrapperCancelEventHandler<ItemEventWrapper>( OlMailItemBeforeClose ) ) );

          if( !HaveWrapper<WndMessageQuerySessionEndInspector>() )
            RegisterWrapper( EventFactory.GetOlEvent<WndMessageQuerySessionEndInspector>( comMailItem as ItemEvents_10_Event, new WrapperCancelEventHandler<ItemEventWrapper>( OlMessageBeforeSessionClose ) ) );
        }
      }

      AddMailReplyForwardHandlers( comMailItem );

      // The wrapper is stored under a fixed name so that HaveNamedWrapper finds it on later calls.
      if( !HaveNamedWrapper<ItemPropertyChanged>( ItemPropertyChanged_EAIName ) )
      {
        var wrapper =
            EventFactory.GetItemEvent<ItemPropertyChanged>( 
                comMailItem as ItemEvents_10_Event,
                new ItemEvents10HandlerWithItem( (eai, propertyName) =>
                    {
                        var propObj = OlTools.GetProp<object>( eai.ComItem, propertyName as string );
                        LogEvent.LogString( (IBasicLogger)Layer, "Item property changed ", propertyName as string,
                                            propObj != null ? propObj.ToString() : null, -1,
                                            FensatecLogger.EFensatecLogType.Warning );

                        // A change to a watched property on an item the processor had altered
                        // discards those changes. If discarding cleared the flag, the item is
                        // removed from the selection after a delay of 50. EntryID and inspector
                        // visibility are captured before scheduling, so the timer uses the values
                        // from this moment.
                        if( Layer.IsChangedByItemProcessor )
                        {
                            Layer.DiscardChanges( true );

                            if( !Layer.IsChangedByItemProcessor )
                            {
                                var EntryID = Layer.EntryID;
                                var inspVisible = Layer.InspectorVisible;

                                EventFactory.GetTimerEvent_( eai.ComItem,
                                    wrapper2
                                    =>
                                        Environment.RemoveFromSelection( EntryID, true, inspVisible ), 50,
                                    false );
                            }
                        }
                    } ) );

        wrapper.AdditionalName = ItemPropertyChanged_EAIName;
        wrapper.WatchProperties.Add( "SenderEmailAddress" );
        wrapper.WatchProperties.Add( "To" ); // nach einem Adressbuchaufruf, wird die *TO* Zeile verändert
        RegisterWrapper( wrapper );
      }
    }

/// <summary>
/// Adds the normal reply, reply-all and forward handlers. It runs after the blockers were removed,
/// so the HaveWrapper checks succeed.
/// </summary>
private void AddMailReplyForwardHandlers( object comMailItem )
{
  if( !HaveWrapper<MailForward>() )
    RegisterWrapper( EventFactory.GetItemEvent<MailForward>( comMailItem as ItemEvents_10_Event, new ItemEvents10CancelHandlerWithItem( ForwardMessage ) ) );
  if( !HaveWrapper<MailReply>() )
    RegisterWrapper( EventFactory.GetItemEvent<MailReply>( comMailItem as ItemEvents_10_Event, new ItemEvents10CancelHandlerWithItem( ReplyMessage ) ) );
  if( !HaveWrapper<MailReplyAll>() )
    RegisterWrapper( EventFactory.GetItemEvent<MailReplyAll>( comMailItem as ItemEvents_10_Event, new ItemEvents10CancelHandlerWithItem( ReplyMessageAll ) ) );
}

/// <summary>
/// Runs inside the async decryption delegate. If the signer-key import reports the item locked, a
/// 10 timer is created through OlTools.ExecSynchronized; its tick removes the item from the
/// selection. The locked value also makes the async task report failure.
/// </summary>
private void FireAutoImportSignerIfNeeded( CryptoProcessorMail ip, ref bool locked ) {
    locked = ip.AutoImportSignerKeyIfNeeded();

    if( locked )
    {
        var t = OlTools.ExecSynchronized( () => new GuiTimer( false, 10 ) );

        t.Tick += OnStartAsyncDecryptTimer_Tick;

        t.Start();
    }
  }

  /// <summary>
  /// If the processor had changed this item and the last-loaded item's layer is empty, the crypto
  /// processor restores this item before it opens. A write-protected layer sets the cancel flag,
  /// which blocks the open.
  /// </summary>
  private void HandleBeforeMailItemOpen( ItemEvents10EventWrapper a, ref bool handled )
  {
    if( Layer.IsChangedByItemProcessor && LoadUnloadEventLogic.HasLastItem )
    {
        var wrapper = EventFactory.FindEvent( LoadUnloadEventLogic.LastItemLoad );
        if( wrapper != null )
        {
            var mailLayer = OlAbstractLayer.Find<IMailItemLayer>( wrapper.ComItem );
            if( mailLayer != null && mailLayer.IsEmpty )
            {
                Layer.GetItemProcessor<CryptoProcessorMail>( true ).Restore();
            }
        }
    }

    if( ( Layer as OlAbstractLayer ).IsWriteProtected )
    {
        handled = true;
    }
  }

  /// <returns>whether the found layer is a mail item layer</returns>
  private bool InheritForwardOrReply( object OutComItem, bool forward )
  {
      IMailItemLayer Layer2 = OlAbstractLayer.Find<IMailItemLayer>( OutComItem );
    if( Layer2 is MailItemLayer )
    {
      ( (IProcessMailProvider) Layer2 ).CanProcessMail = false;
      if( forward )
      {
        Layer2.IsForward = true;

        Layer2.GetItemProcessor<CryptoProcessorMail>( true ).Restore();
      }
      else
      {
        Layer2.IsReply = true;
      }

      return true;
    }

    return false;
  }

  /// <summary>
  /// Used while the async decryption runs. If another handler has already cancelled, only a warning
  /// is logged; otherwise the user is told that decryption is in progress and the reply or forward
  /// is cancelled.
  /// </summary>
  private void ShowDecryptionInProgress( ItemEvents10EventWrapper a, object outComItem, ref bool cancel )
  {
    if( cancel )
    {
      KernelEnvironment.LogLayer.LogString(
          "Reply message wird durch einen anderen Vorgang schon behandelt",
          FensatecLogger.EFensatecLogType.Warning );
      return;
    }

    Environment.GUIProxy.ShowMessageBox( new ParentWin32Window(), Resources.ProductNameShort,
                                         Resources.Msgbox_DecryptionInProgress,
                                         System.Windows.Forms.MessageBoxButtons.OK,
                                         System.Windows.Forms.MessageBoxIcon.Asterisk );
    cancel = true;
  }

  /// <summary>
  /// Links the new item to this layer as its parent. If this item still had a PGP/MIME or TNEF
  /// signed class that is not signed-only, it is restored and decrypted again. The new item is then
  /// marked as a reply and inherits the send options.
  /// </summary>
  private void ReplyMessageAll( ItemEvents10EventWrapper a, object outComItem, ref bool cancel )
  {
    var olMailItemLayer = OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>( outComItem ) as MailItemLayer;

    olMailItemLayer.ReplyForwardParenLayer = Layer;

    if( UpdateMessageClassIfNeeded() )
    {
      Layer.GetItemProcessor<CryptoProcessorMail>( true ).Decrypt( false, false, false, true );
    }

    InheritForwardOrReply( outComItem , false );

    SendOptionsHeritage.AdoptSendOptionsFromParent( Layer, olMailItemLayer );
  }

  /// <summary>
  /// Same steps as ReplyMessageAll for a plain reply.
  /// </summary>
  private void ReplyMessage( ItemEvents10EventWrapper a, object outComItem, ref bool cancel )
  {
    var olMailItemLayer = OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>( outComItem ) as MailItemLayer;

    olMailItemLayer.ReplyForwardParenLayer = Layer;

    if( UpdateMessageClassIfNeeded() )
    {
      Layer.GetItemProcessor<CryptoProcessorMail>( true ).Decrypt( false, false, false, true );
    }

    InheritForwardOrReply( outComItem, false );

    SendOptionsHeritage.AdoptSendOptionsFromParent( Layer, olMailItemLayer );
  }

  /// <summary>
  /// A forward first decrypts this item, but only if the processor has not already changed it. The
  /// new item is linked to its parent only when that decryption succeeds and changes the layer,
  /// unlike the reply handlers, which always link.
  /// </summary>
  private void ForwardMessage( ItemEvents10EventWrapper a, object outComItem, ref bool cancel )
  {
    var olMailItemLayer = (MailItemLayer) OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>( outComItem );
    if( !Layer.IsChangedByItemProcessor )
    {
      if( Layer.MessageClass.StartsWith( StaticMsgClassDefinitions.PGPMimeMsgClassKey ) )
      {
        Layer.MessageClass = StaticMsgClassDefinitions.IPmMsgClassKey;
      }

      if( !Layer.Saved )
      {
        Layer.Save( true );
      }

      // The match is taken before decryption; afterwards the decrypted Layer.Subject is the
      // replacement text in the forwarded subject.
      var hasProtectedHeader = RegexConstants.ProtectedHeaderPattern.IsMatch( Layer.Subject );

      if( Layer.GetItemProcessor<CryptoProcessorMail>( true )
              .Decrypt( false, false, false, true )
          && Layer.IsChangedByItemProcessor )
      {
        if( hasProtectedHeader )
        {
          olMailItemLayer.Subject =
              RegexConstants.ProtectedHeaderPatternForwardReplyMail.Replace( olMailItemLayer.Subject, Layer.Subject );
        }

        olMailItemLayer.ReplyForwardParenLayer = Layer;
      }
    }

    InheritForwardOrReply( outComItem, true );

    SendOptionsHeritage.AdoptSendOptionsFromParent( Layer, olMailItemLayer );
  }

  /// <summary>
  /// Closing discards the processor's changes and disposes the layer.
  /// </summary>
  private void OlMailItemBeforeClose( ItemEventWrapper a, ref bool cancel )
  {
    if( CheckLayer )
    {
      Layer.DiscardChanges( false );

      (Layer as OlAbstractLayer).Dispose();
    }
  }

  private void OlMessageBeforeItemClose( ItemEventWrapper a, ref bool cancel )
  {
    try
    {
        if( CheckLayer )
        {
            var wrapper = a as WndMessageEventWrapper;
            var Msg = wrapper.Msg;
            // A non-zero WParam is treated as the start of a modal operation; only then are
            // changes discarded and the layer disposed.
            bool modalStart = Msg.WParam != IntPtr.Zero;

            ((IBasicLogger)Layer).LogNormal( string.Format( "Keystroke Bypass-Message from Inspector: {0}", modalStart.ToString() ) );

            if( modalStart )
            {
              Layer.DiscardChanges( Environment.FeaturesCryptoEngine.HaveModalInspectorStartet );

              (Layer as OlAbstractLayer).Dispose();
            }
        }
    }
    catch( System.Exception e )
    {
      ((IBasicLogger)Layer).LogException( e );
    }
  }

  /// <summary>
  /// Unlike the item-close message, this session-end message always discards changes and disposes
  /// the layer.
  /// </summary>
  private void OlMessageBeforeSessionClose( ItemEventWrapper a, ref bool cancel )
  {
    try
    {
      if( CheckLayer )
      {
        var wrapper = a as WndMessageEventWrapper;
        // ReSharper disable once UnusedVariable
        var Msg = wrapper.Msg;

        ((IBasicLogger)Layer).LogNormal( string.Format( "Keystroke Session-Quit-Message from Inspector", new object[] { } ) );

        Layer.DiscardChanges( Environment.FeaturesCryptoEngine.HaveModalInspectorStartet );
        (Layer as OlAbstractLayer).Dispose();
      }
    }
    catch( System.Exception e )
    {
      ((IBasicLogger)Layer).LogException( e );
    }
  }

  /// <summary>
  /// The move goes ahead only if discarding changes succeeded. A dead layer returns without
  /// cancelling. A false result from DiscardChanges or any exception falls through to cancel =
  /// true. For example, discarded false leads to the log line and then cancel.
  /// </summary>
  private void EventHandlerMailItemBeforeMove( ItemEvents10EventWrapper a, 
                                               object i, 
                                               object ni,
                                               ref bool cancel )
  {
    try
    {
      FensatecLogger.LogString( "EventHandlerMailItemBeforeMove", FensatecLogger.EFensatecLogType.Notice );
      if( CheckLayer == false )
      {
        FensatecLogger.LogString( "EventHandlerMailItemBeforeMove - Layer tod", FensatecLogger.EFensatecLogType.Notice );
        return;
      }

      var discarded = Layer.DiscardChanges( false );
      FensatecLogger.LogString( "EventHandlerMailItemBeforeMove - ContextGuard", FensatecLogger.EFensatecLogType.Notice );

      if( !discarded )
        return;
    }
    catch( System.Exception exception )
    {
      FensatecLogger.LogException( exception, true, false );
    }

    FensatecLogger.LogString( "EventHandlerMailItemBeforeMove - Cancel", FensatecLogger.EFensatecLogType.Error );
    cancel = true;
  }


  /// <summary>
  /// The copy is never cancelled; changes are discarded first. The entry id and inspector
  /// visibility are read before discarding. Outside Outlook 2010, the item is then removed from the
  /// selection.
  /// </summary>
  private void EventHandlerMailItemBeforeCopy( ItemEvents10EventWrapper a, ref bool cancel )
  {
    if( CheckLayer )
    {
      var entryId = Layer.EntryID;
      var withInspector = Layer.InspectorVisible;
      Layer.DiscardChanges( false );

      if( !GupOutlookCommon.IsOL2010 )
      {
        Environment.RemoveFromSelection( entryId, true, withInspector );
      }
    }
  }

  #endregion

  #region  notifier implementation

  public bool NotifierDisposed { get { return IsDisposed || Layer == null; } }

  /// <summary>
  /// Called by the crypto processor registered in MailItemOpen_Initialize. The reply/forward
  /// blockers are always removed first. Item handlers are added only if the sender is a
  /// CryptoProcessorMail that has processed the item or will do PGP processing.
  /// </summary>
  public void Notify( object sender, EventArgs args )
  {
    if( IsDisposed || Layer == null ) return;
    UnregisterMailReloadWrappers();

    var ip = sender as CryptoProcessorMail;

    if( ip == null )
      return;

    if( ip.IsProcessed || ip.DoPGPProcessing )
    {
        // The COM item is wrapped for release at the end of the using block, and handlers are
        // registered only while it is valid.
        using (var item = new FensatecComAutoRelease((Layer as MailItemLayer).Item, false))
        {
            if (item.ValidComObj)
            {
                RegisterAdditionalEvents(item.Item);
            }
        }
    }
  }

  #endregion

  /// <summary>
  /// Returns true after turning a PGP/MIME or TNEF signed item that is not signed-only back into an
  /// IPM item: it restores the item, sets the class and saves if dirty. Callers then decrypt again
  /// before replying. Signed-only and other classes return false unchanged.
  /// </summary>
  private bool UpdateMessageClassIfNeeded()
  {
      FensatecAutomaticLogger myLogger = new FensatecAutomaticLogger();
      try
      {
          bool retValue = false;
          if (Layer.MessageClass.StartsWith(StaticMsgClassDefinitions.PGPMimeMsgClassKey) ||
              Layer.MessageClass.StartsWith(StaticMsgClassDefinitions.PGPMimeMultipartSignedMsgClass) ||
              Layer.MessageClass.EndsWith(StaticMsgClassDefinitions.TnefSignedMsgClassKey)
              )
          {
              var ip = Layer.GetItemProcessor<CryptoProcessorMail>(true);
              if (!ip.MailInfo.IsPGPMimeSignedOnly)
              {
                  ip.Restore();

                  Layer.MessageClass = StaticMsgClassDefinitions.IPmMsgClassKey;

                  if (!Layer.Saved)
                  {
                      Layer.Save(true);
                  }

                  KernelEnvironment.LogLayer.LogString(
                      "MessageClass angepasst auf 'IPM.Note'",
                      Belviren.Tools.Logging.FensatecLogger.EFensatecLogType.Notice);

                  retValue = true;
              }
          }

          return retValue;
      }
      finally
      {
          myLogger.Dispose();
      }
  }

  /// <summary>
  /// Tick of the locked-signer timer; it does nothing once this logic is disposed.
  /// </summary>
  private void OnStartAsyncDecryptTimer_Tick( object sender, EventArgs a )
  {
    if( IsDisposed ) return;

    Environment.RemoveFromSelection( Layer.EntryID, true, true );
  }

  #region data

  private const string ItemPropertyChanged_EAIName = "ItemPropertyChangedWrapper";

  private NotifyEventManager notifyEventManager;

  /// <summary>
  /// Item UniqueIds whose key attachments have already been handled; shared by all instances.
  /// </summary>
  private static List<string> processedItemIds;

  /// <summary>
  /// The only pending open-polling timer; it is cleared by CancelMailReloadTimer.
  /// </summary>
  private GuiTimer guiTimer;

  /// <summary>
  /// TickCount at the first RegisterTimer call; zero means it has not been set yet.
  /// </summary>
  private int tickStart;
  #endregion
}
}
