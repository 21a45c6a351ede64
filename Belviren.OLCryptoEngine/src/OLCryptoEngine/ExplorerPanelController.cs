/*
 * Keeps at most one inline-response pane and one status-view pane per explorer. It stores itself
 * in the explorer's event wrapper under the key "ExplorerPanelController" so the static entry
 * points can find it. A selection change hides a stale status pane at once, then starts a one-shot
 * Windows Forms timer. The timer's tick shows the status pane for the first selected mail if that
 * mail's crypto processor asks for one. The inline pane takes priority: showing it hides the
 * status pane, no status pane is shown while it exists, and hiding it starts a new selection
 * check. Dispose stops the timer and hides both panes.
 */
using System;
using System.Linq;
using Belviren.OLCryptoEngine.EventLogic;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLCryptoEngine.Properties;
using Belviren.OLKernel;
using Belviren.OLKernel.EventWrapper;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OutlookCommon;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Office = Microsoft.Office.Core;

namespace Belviren.OLCryptoEngine
{
  
    public class ExplorerPanelController : IDisposable
    {
        /// <summary>
        /// Selects which of the two pane slots a show, hide or check call works on.
        /// </summary>
        public enum EPanelTyp
        {
            EInlineResponse,
            EStatusView
        }

        #region Fields & Properties

    
        /// <summary>
        /// Proxy that creates the extra panes for the explorer and hides them again.
        /// </summary>
        private IPanelProxy _panel;
        /// <summary>
        /// Explorer event wrapper that stores this controller in its data; its Item and ComItem are
        /// read as the explorer.
        /// </summary>
        private ItemEventWrapper _selectionWrapper;

        /// <summary>
        /// Pane objects returned by the proxy; null means that pane is not shown, which is all
        /// HasPanelControl checks.
        /// </summary>
        private object _inlineControl;
        private object _statusControl;

        private System.Windows.Forms.Timer _timer;
        /// <summary>
        /// EntryID of the mail the status pane was last shown for; DeleteOldSelect compares the
        /// current selection with it, and it is emptied when that pane is hidden.
        /// </summary>
        private string _lastSelectedEntryId;

        /// <summary>
        /// One-shot delay override; zero or less means the default of 733 ms.
        /// </summary>
        private int _timerInterval;

        /// <summary>
        /// Example: TriggerSelectionChangeManuell stores 1, so the next ChangeSelectionManually
        /// starts the timer at 1 ms and then stores 733 again.
        /// </summary>
        private int AdjustTimer()
        {
            if (_timerInterval > 0) return _timerInterval;

            return 733;
        }

        private void SetAdjustTimer(int interval)
        {
            _timerInterval = interval;
        }

        #endregion
        #region Constructor

        public ExplorerPanelController(ItemEventWrapper explorerWrapper, IPanelProxy panelProxy)
        {
            _statusControl = _inlineControl = null;
           
            _panel = panelProxy;
            _selectionWrapper = explorerWrapper;
            _selectionWrapper.AddData("ExplorerPanelController", this);

            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = AdjustTimer();
            // Each tick stops the timer, so it fires once per start; the status check is skipped
            // while the add-in is disabled.
            _timer.Tick += (sender, args) =>
            {
                var t = sender as System.Windows.Forms.Timer;
                if (t != null)
                {
                    t.Stop();
                    if(Environment.FeaturesCryptoEngine.AddInIsDisabled)
                        return;

                    StatusPanelCheck();
                }
            };
        }

        #endregion

        #region Static Methods
        private static bool HasControl(ItemEventWrapper explorerWrapper)
        {
            return Control(explorerWrapper) != null;
        }

        /// <summary>
        /// Returns null when the wrapper holds no controller, which is what HasControl tests.
        /// </summary>
        private static ExplorerPanelController Control(ItemEventWrapper explorerWrapper)
        {
            return explorerWrapper.GetData<ExplorerPanelController>("ExplorerPanelController");
        }

        /// <summary>
        /// Starts the delayed selection check only when a controller is attached to the wrapper.
        /// </summary>
        public static void TriggerSelectionChange(ItemEventWrapper explorerWrapper)
        {
            if (explorerWrapper != null && HasControl(explorerWrapper))
            {
                Control(explorerWrapper).ChangeSelectionManually();
            }
        }

        /// <summary>
        /// Does nothing if no wrapper is found for the explorer or no controller is attached.
        /// Otherwise it sets a 1 ms delay for the next timer-driven check and fires the wrapper's
        /// selection event manually.
        /// </summary>
        public static void TriggerSelectionChangeManuell(object explorer, bool imeditateCheck = true)
        {
            var explorerWrapper = EventFactory.FindEvent(explorer, false);

            if (explorerWrapper != null)
            {
                var control = Control(explorerWrapper);
                if (control != null)
                {
                    control.SetAdjustTimer(1);
                    control.TriggerSelectionChangeManuell();
                }
            }
            
        }
        /// <summary>
        /// Dispose hides both panes, and removing the data entry afterwards means later static
        /// calls find no controller here.
        /// </summary>
        public static void Close(ItemEventWrapper wrapper)
        {
            if (wrapper != null && HasControl(wrapper))
            {
                Control(wrapper).Dispose();
                wrapper.RemoveData("ExplorerPanelController");
            }
        }
            
        private static bool HidePanel(EPanelTyp paneType, object explorer)
        {
            return HidePanel(paneType, EventFactory.FindEvent(explorer, false));
        }

        /// <summary>
        /// If this wrapper has no controller but uses explorer events, the call looks up the
        /// wrapper registered for its Explorer and tries again. It returns false when there is no
        /// controller.
        /// </summary>
        public static bool HidePanel(EPanelTyp paneType, ItemEventWrapper wrapper)
        {
            if (HasControl(wrapper))
            {
                return Control(wrapper).InternHidePanel(paneType);
            }

            if (wrapper is IUseExplorerEvents)
            {
                return HidePanel(paneType, (object)(wrapper as IUseExplorerEvents).Explorer);
            }

            return false;
        }

        /// <summary>
        /// Unlike HidePanel there is no fallback lookup; with no controller nothing is shown.
        /// </summary>
        public static bool ShowPanel(EPanelTyp paneType, ItemEventWrapper wrapper, object paneData)
        {
            if (HasControl(wrapper))
            {
                return Control(wrapper).InternShowStatusPanel(paneType, paneData);
            }
            
            return false;


        }
        #endregion

        #region Methods



        private bool HasPanelControl(EPanelTyp panelType)
        {
            if (panelType == EPanelTyp.EInlineResponse)
            {
                return this._inlineControl != null;
            }

            return this._statusControl != null;
        }

        /// <summary>
        /// Returns false and changes nothing when the requested pane already exists. A status pane
        /// is refused while an inline pane exists, and showing an inline pane first hides the
        /// status pane. The result is true only if the proxy returned a pane; a null return leaves
        /// the slot empty.
        /// </summary>
        private bool InternShowStatusPanel(EPanelTyp panelType, object paneData)
        {
            var isInlineReply = panelType == EPanelTyp.EInlineResponse;

            object value = isInlineReply ? this._inlineControl : this._statusControl;
            bool result = false;

            if (value == null)
            {
                if (isInlineReply)
                {
                    HidePanel(EPanelTyp.EStatusView, this._selectionWrapper);
                }

                if (!isInlineReply && this.HasPanelControl(EPanelTyp.EInlineResponse))
                    return result;

                object objectPanel = isInlineReply
                    ? this._panel.CreateExtraPaneSendOptionsInlineResponse(this._selectionWrapper.ComItem as Microsoft.Office.Interop.Outlook.Explorer, paneData)
                    : this._panel.CreateExtraPaneReading(this._selectionWrapper.ComItem as Microsoft.Office.Interop.Outlook.Explorer, paneData);

                result = objectPanel != null;

                if (isInlineReply)
                {
                    this._inlineControl = objectPanel;
                }
                else
                {
                    this._statusControl = objectPanel;
                }
            }

            return result;
        }

        /// <summary>
        /// The slot is cleared before HideExtraPane, so controller state already reads as hidden.
        /// Hiding an inline pane starts a new selection check so a status pane can come back.
        /// </summary>
        private bool InternHidePanel(EPanelTyp panelType)
        {
            bool isInlineReply = panelType == EPanelTyp.EInlineResponse;
            object control = isInlineReply ? this._inlineControl : this._statusControl;

            if (control != null)
            {
                if (isInlineReply)
                {
                    this._inlineControl = null;
                }
                else
                {
                    this._statusControl = null;
                }

                this._panel.HideExtraPane(control);

                if (isInlineReply)
                {
                    this.ChangeSelectionManually();
                }

                return true;
            }

            return false;
        }

        public void TriggerSelectionChangeManuell()
        {
            // Only an ExplorerSelectionChange wrapper can be fired manually; any other wrapper
            // type is ignored.
            if (this._selectionWrapper is ExplorerSelectionChange)
            {
                (this._selectionWrapper as ExplorerSelectionChange).FireManuell(1);
            }
                

        }

        /// <summary>
        /// A stale status pane is removed right away, but showing a new one waits for the timer
        /// tick.
        /// </summary>
        private void ChangeSelectionManually()
        {
            if (this._timer != null)
            {
                this._timer.Stop();
                this.DeleteOldSelect();
                this._timer.Interval = this.AdjustTimer();
                this._timer.Start();
                // The interval has already been applied to this start, so any override lasts for
                // one run only.
                this.SetAdjustTimer(733);
            }
        }

        /// <summary>
        /// Returns true only when a status pane was requested for the first selected mail. It does
        /// nothing if either pane is already shown. The selection wrapper is disposed by the using
        /// block.
        /// </summary>
        private bool StatusPanelCheck()
        {
            if (this.HasPanelControl(EPanelTyp.EStatusView) || this.HasPanelControl(EPanelTyp.EInlineResponse))
                return false;

            using (var compareEventWrapper = OlTools.GetSelected(this._selectionWrapper.Item as Microsoft.Office.Interop.Outlook.Explorer).FirstOrDefault<CompareEventWrapper>())
            {
                if (compareEventWrapper == null)
                    return false;

                var mailItemLayer = OlAbstractLayer.Find<IMailItemLayer>(compareEventWrapper.ComItem, false);

                if (mailItemLayer != null && mailItemLayer.GetItemProcessor<CryptoProcessorMail>(true).ShowStatusView)
                {
                    // Recorded so DeleteOldSelect can tell whether a later selection is still this
                    // mail.
                    this._lastSelectedEntryId = mailItemLayer.EntryID;
                    this.InternShowStatusPanel(EPanelTyp.EStatusView, mailItemLayer);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hides the status pane when the selection is empty, has moved to another entry, or is the
        /// same mail but no longer wants a status view. Example: the pane is shown for mail A and
        /// mail B is selected, so SameEntryId is false and the pane is hidden.
        /// </summary>
        private void DeleteOldSelect()
        {
            using (var compareEventWrapper = OlTools.GetSelected(this._selectionWrapper.Item as Microsoft.Office.Interop.Outlook.Explorer).FirstOrDefault<CompareEventWrapper>())
            {
                bool hasStatusPanel = this.HasPanelControl(EPanelTyp.EStatusView);
                bool hide = compareEventWrapper == null;

                if (!hide && hasStatusPanel)
                {
                    hide = !compareEventWrapper.SameEntryId(this._lastSelectedEntryId);
                    if (!hide)
                    {
                        var mailItemLayer = OlAbstractLayer.Find<IMailItemLayer>(compareEventWrapper.ComItem, false);
                        hide = mailItemLayer == null || !mailItemLayer.GetItemProcessor<CryptoProcessorMail>(true).ShowStatusView;
                    }
                }

                if (hasStatusPanel && hide)
                {
                    this._lastSelectedEntryId = string.Empty;
                    this.InternHidePanel(EPanelTyp.EStatusView);
                }
            }
        }
        #endregion

        #region IDispose

        public void Dispose()
        {
            // The null check makes a second Dispose do nothing. Because _timer is null before the
            // inline pane is hidden, the ChangeSelectionManually call inside InternHidePanel does
            // not restart the timer.
            if (this._timer != null)
            {
                this._timer.Stop();
                this._timer.Dispose();
                this._timer = null;
                this.InternHidePanel(EPanelTyp.EStatusView);
                this.InternHidePanel(EPanelTyp.EInlineResponse);
            }
        }

        #endregion
    }
}
