using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    //  Zusätzliches Event zum SELECTION-CHANGED welches auf genau eine Änderung delayed, falls
    //  die Ausgangseinstellung eine Mail ist. D.h. neues Mail öffnen (1. delayed Event), durch das
    //  öffnen ändert sich auch der Folder im Explorer (daher delayed-Event), also Inspector öffnen,
    //  öffnen des Inspector ändert auch wieder den Explorer (2. delayed Event), daher hier das delayed
    //  Event welches wenn eine efreudete - kein neues - Mail geöffnet ist (ohne den Rest dieses 
    //  Events auszuführen), erneut feuert aber ohne die Mail zu öffnen, dann 3 delayed ohne inspector etc.
    public class ExplorerDistinctSelectionChange : ExplorerSelectionChange
    {
        private Timer delayTimer;
        private WrapperEventHandler<ItemEventWrapper> evChangeHandler;
        private int delayInMilliSeconds;
        private string lastSelectedEntryId;

        public ExplorerDistinctSelectionChange(Explorer item, WrapperEventHandler<ItemEventWrapper> evHandler, int delayedTime = 0)
            : base(item, MySelectionChanged)
        {
            SetLastSelectedEntryId(string.Empty);

            this.evChangeHandler = evHandler;

            delayInMilliSeconds = delayedTime;
            // Initialisiere den Timer
            delayTimer = new Timer();
            delayTimer.Interval = Math.Max(1, delayInMilliSeconds);
            delayTimer.Tick += OnTimedEvent;
        }

        public string LastSelectedEntryId => lastSelectedEntryId;

        private void SetLastSelectedEntryId(string entryId)
        {
            lastSelectedEntryId = entryId;
        }

        // Event handler in which only delayed the last event is triggered
        private static void MySelectionChanged(ItemEventWrapper wrapper)
        {
            bool restartTimer = false;

            ExplorerDistinctSelectionChange thisEventWrapper = wrapper as ExplorerDistinctSelectionChange;
            using (var selected = OlTools.GetSelected(wrapper.Item as Explorer, false).FirstOrDefault())
            {
                if (selected != null)
                {
                    restartTimer = !selected.SameEntryId(thisEventWrapper.LastSelectedEntryId);
                    thisEventWrapper.SetLastSelectedEntryId(selected.EntryId);
                }
                else
                {
                    restartTimer = !string.IsNullOrEmpty(thisEventWrapper.LastSelectedEntryId);
                    thisEventWrapper.SetLastSelectedEntryId(string.Empty);
                }
            }

            if (restartTimer)
            {
                thisEventWrapper.RestartSelectionTimer();
            }
        }

        private void RaiseMySelectionChange()
        {
            if (evChangeHandler != null)
            {
                ExecEventHelper("ExplorerDistinctSelectionChange", InvokeMtdEventHelper);
            }
        }

        protected void RestartSelectionTimer()
        {
            delayTimer.Stop();
            // Starte den Timer neu, um das Event "verzögert" zu signalisieren
            if (delayInMilliSeconds > 0)
            {
                delayTimer.Start();
            }
            else
            {
                RaiseMySelectionChange();
            }
        }

        private void OnTimedEvent(object source, EventArgs e)
        {
            Timer timer = source as Timer;
            if (timer != null)
            {
                timer.Stop();
            }
            RaiseMySelectionChange();
        }

        private void InvokeMtdEventHelper()
        {
            evChangeHandler(this);
        }

    }
}
