/*
 * Raises the wrapper's handler from GuiTimer ticks, either once or repeatedly. The constructor
 * maps recuring to the removal mode: eDontRemove for a repeating timer and eRemove for a one-shot.
 * Each tick stops the timer, runs the subscribed handlers and restarts the timer only in
 * eDontRemove mode. As a result, handlers never overlap the next tick and a one-shot fires once.
 * AddEvent and RemoveEvent subscribe the base handler to the private TimerEvent.
 */
using Belviren.Tools;
using System;
using System.Threading;

namespace Belviren.OLKernel.EventWrapper
{
    public class TimerEventWrapper : GenericDefaultEventWrapper
    {
        private GuiTimer eventTimer;
        #region Timer

        protected GuiTimer EventTimer { get => eventTimer; }
        private void SetEventTimer(GuiTimer timer)
        {
            eventTimer = timer;
        }
        protected delegate void DelegateEventHandler();
        private DelegateEventHandler timerEventHandler;
        /// <summary>
        /// Lock-free accessors: each reads the current delegate, builds the combined or reduced one
        /// and publishes it with CompareExchange. It retries if another thread replaced the field
        /// in between, so no concurrent subscription is lost.
        /// </summary>
        protected event DelegateEventHandler TimerEvent
        {
            add
            {
                DelegateEventHandler teventHandler2;
                DelegateEventHandler teventHandler = this.timerEventHandler;
                do
                {
                    teventHandler2 = teventHandler;
                    DelegateEventHandler value2 = (DelegateEventHandler)Delegate.Combine(teventHandler2, value);
                    teventHandler = Interlocked.CompareExchange<DelegateEventHandler>(ref this.timerEventHandler, value2, teventHandler2);
                }
                while (teventHandler != teventHandler2);
            }
            remove
            {
                DelegateEventHandler teventHandler2;
                DelegateEventHandler teventHandler = this.timerEventHandler;
                do
                {
                    teventHandler2 = teventHandler;
                    DelegateEventHandler value2 = (DelegateEventHandler)Delegate.Remove(teventHandler2, value);
                    teventHandler = Interlocked.CompareExchange<DelegateEventHandler>(ref this.timerEventHandler, value2, teventHandler2);
                }
                while (teventHandler != teventHandler2);
            }
        }

        #endregion

        public TimerEventWrapper(
            object item,
            WrapperEventHandler<ItemEventWrapper> evHandler,
            int interval,
            bool recuring
            )
            : base(item,
                   evHandler,
                   recuring ? EventFactory.ERemoveEvent.eDontRemove : EventFactory.ERemoveEvent.eRemove)
        {
            this.SetEventTimer(new GuiTimer(false, 100));
            this.EventTimer.Tick += this.TimerTick;
            // With an interval of 0 or below, the timer is created but not started. A repeating
            // wrapper can still be started later through Start; a one-shot cannot.
            if (interval > 0)
            {
                this.EventTimer.Interval = interval;
                this.EventTimer.Start();
            }
        }

        public override void Dispose()
        {
            if (this.DisposeAllowed)
            {
                base.Dispose();
                this.EventTimer.Stop();
            }
        }

        public bool Stop()
        {
            // Manual Stop and Start apply only to repeating wrappers. For a one-shot they return
            // false and leave the timer alone.
            if (eRemoveWrapper == EventFactory.ERemoveEvent.eDontRemove)
            {
                this.EventTimer.Stop();
                return true;
            }
            return false;
        }
        public bool Start()
        {
            if (eRemoveWrapper == EventFactory.ERemoveEvent.eDontRemove)
            {
                this.EventTimer.Start();
                return true;
            }
            return false;
        }

        protected void TimerTick(object sender, EventArgs e)
        {
            // Ticks whose sender is not a GuiTimer are ignored.
            if (sender is GuiTimer t)
            {
                t.Stop();
                if (timerEventHandler != null)
                {
                    timerEventHandler();
                }
                // A one-shot stays stopped after its single run, because only eDontRemove restarts
                // the timer.
                if (this.eRemoveWrapper == EventFactory.ERemoveEvent.eDontRemove)
                {
                    t.Start();
                }
            }
        }

        protected override bool AddEvent()
        {
            this.TimerEvent += this.miEventHandler;
            return true;
        }

        protected override bool RemoveEvent()
        {
            this.TimerEvent -= this.miEventHandler;
            return true;
        }
    }
}
