/*
 * Subclasses a window and turns one hooked window message into a cancelable wrapper event. The
 * constructor registers OnHookedMessage for the given message number and assigns the window
 * handle. Derived classes pass IntPtr.Zero and assign the real handle once they have resolved it.
 * On each hooked message the handlers run with a shared cancel flag, the message is kept in Msg,
 * and the flag is returned to the subclass helper.
 */
using Belviren.Tools;
using System;
using System.Threading;
using System.Windows.Forms;

namespace Belviren.OLKernel.EventWrapper
{
    public class WndMessageEventWrapper : GenericCancelEventWrapper
    {
        public const string cWindowHooker = "WndMessageEventWrapper.WindowHooker";
        private GupSubClassWndMessages subClassWnd;

        public WndMessageEventWrapper(
            object item,
            IntPtr wndHandle,
            WrapperCancelEventHandler<ItemEventWrapper> evHandler,
            int WM_MESSAGE,
            EventFactory.ERemoveEvent eRemoveWrapper
            )
            : base(item, evHandler, eRemoveWrapper)
        {

            this.AdditionalName = cWindowHooker;
            subClassWnd = new GupSubClassWndMessages();
            subClassWnd.SetHookForMessage(WM_MESSAGE, OnHookedMessage);
            // Derived wrappers pass IntPtr.Zero here and call InitSubClassWindowHandle again with
            // the resolved window.
            this.InitSubClassWindowHandle(wndHandle);
        }

        #region Events

        protected delegate void DelegateCancelHandler(ref bool Cancel);
        private DelegateCancelHandler windowsMsgHandler;
        /// <summary>
        /// Uses the same compare-and-swap retry loop as TimerEvent: the field changes only if no
        /// other thread replaced it in the meantime.
        /// </summary>
        protected event DelegateCancelHandler WindowsMsgEvent
        {
            add
            {
                DelegateCancelHandler weventHandler2;
                DelegateCancelHandler weventHandler = this.windowsMsgHandler;
                do
                {
                    weventHandler2 = weventHandler;
                    DelegateCancelHandler value2 = (DelegateCancelHandler)Delegate.Combine(weventHandler2, value);
                    weventHandler = Interlocked.CompareExchange<DelegateCancelHandler>(ref this.windowsMsgHandler, value2, weventHandler2);
                }
                while (weventHandler != weventHandler2);
            }
            remove
            {
                DelegateCancelHandler weventHandler2;
                DelegateCancelHandler weventHandler = this.windowsMsgHandler;
                do
                {
                    weventHandler2 = weventHandler;
                    DelegateCancelHandler value2 = (DelegateCancelHandler)Delegate.Remove(weventHandler2, value);
                    weventHandler = Interlocked.CompareExchange<DelegateCancelHandler>(ref this.windowsMsgHandler, value2, weventHandler2);
                }
                while (weventHandler != weventHandler2);
            }
        }
        #endregion

        /// <summary>
        /// Last message handed to handlers. It is updated only when at least one handler is
        /// subscribed.
        /// </summary>
        private Message msg;
        public Message Msg { get => msg; }

        private void SetMsg(Message message)
        {
            this.msg = message;
        }

        public IntPtr Handle { get => subClassWnd.Handle; }

        public void InitSubClassWindowHandle(IntPtr wndHandle)
        {
            if (this.subClassWnd != null)
            {
                this.subClassWnd.AssignHandle(wndHandle);
            }
        }

        public override void Dispose()
        {
            if (!IsDisposed)
            {
                base.Dispose();
                // subClassWnd is released after the base cleanup has run.
                subClassWnd.Dispose();
            }
        }

        private bool OnHookedMessage(GupSubClassWndMessages subClass, ref Message m)
        {
            // All handlers share one cancel flag by ref, in subscription order, so a later handler
            // sees an earlier one's choice and can override it. With no handlers the result is
            // false.
            bool cancel = false;
            if (windowsMsgHandler != null)
            {
                this.SetMsg(m);
                this.windowsMsgHandler(ref cancel);
            }
            return cancel;
        }

        protected override bool AddEvent()
        {
            this.WindowsMsgEvent += new DelegateCancelHandler(this.miEventHandler);
            return true;
        }

        protected override bool RemoveEvent()
        {
            this.WindowsMsgEvent -= new DelegateCancelHandler(this.miEventHandler);
            return true;
        }
    }
}
