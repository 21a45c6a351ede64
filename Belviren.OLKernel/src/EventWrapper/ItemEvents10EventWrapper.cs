/*
 * Hooks one Outlook event per wrapper (an item's ItemEvents_10 event, the explorer's
 * BeforeItemCopy or the parent folder's BeforeItemMove), with one base class for each handler
 * signature. The base ItemEventWrapper constructor calls AddEvent, which runs Hook(true) through
 * OlTools.ExecSynchronized, and Dispose calls RemoveEvent, which runs Hook(false). Each class
 * picks the concrete event by testing the runtime type of this (MailOpen, MailReply, ItemUnload
 * and so on), so a new wrapper class must also appear in the matching test. When the event fires,
 * miEventHandler checks FireCondition, runs the handler through ExecEventHelper and passes the
 * outcome to ExecEventPostHelper, which unregisters wrappers not marked eDontRemove.
 */
using System;
using Belviren.Tools;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    /// <summary>
    /// Wrappers of the item events (ItemEvents_10). Each base hooks the event its wrapper class stands for
    /// and hands it to the handler when FireCondition holds.
    /// </summary>
    public abstract class ItemEvents10EventWrapper : ItemEventWrapper
    {
        protected ItemEvents10EventWrapper(object item, EventFactory.ERemoveEvent eRemoveWrapper)
            : base(item, eRemoveWrapper)
        {
        }

        /// <summary>
        /// Null when Item does not implement ItemEvents_10_Event; the Hook methods that read it
        /// then return false, so EventAdded stays false and Dispose does not call RemoveEvent.
        /// </summary>
        protected ItemEvents_10_Event ItemEvents => Item as ItemEvents_10_Event;

        /// <summary>Hooks (add) or unhooks the wrapper's event; false when the item has no such event.</summary>
        protected abstract bool Hook(bool add);

        /// <summary>
        /// Hook runs inside the base constructor, before the derived constructor body has stored
        /// evHandler, so only the subscription happens here; that is why each handler checks
        /// evHandler for null when the event fires.
        /// </summary>
        protected override bool AddEvent() => OlTools.ExecSynchronized(() => Hook(true));

        /// <summary>
        /// Dispose stores the negation of this result in EventAdded, so a failed unhook leaves
        /// EventAdded true.
        /// </summary>
        protected override bool RemoveEvent() => OlTools.ExecSynchronized(() => Hook(false));
    }

    /// <summary>Events without arguments: Read, Unload.</summary>
    public class ItemEvents10EventWrapperDefault : ItemEvents10EventWrapper
    {
        private readonly ItemEvents10Handler evHandler;

        public ItemEvents10EventWrapperDefault(ItemEvents_10_Event item, ItemEvents10Handler evHandler, EventFactory.ERemoveEvent eRemoveWrapper)
            : base(item, eRemoveWrapper)
        {
            this.evHandler = evHandler;
        }

        protected override bool Hook(bool add)
        {
            ItemEvents_10_Event ev = ItemEvents;
            if (ev == null) return false;
            // The choice rests on the runtime type only: ItemUnload hooks Unload and every other
            // subclass of this class hooks Read.
            if (this is ItemUnload)
            {
                if (add) ev.Unload += miEventHandler; else ev.Unload -= miEventHandler;
            }
            else
            {
                if (add) ev.Read += miEventHandler; else ev.Read -= miEventHandler;
            }
            return true;
        }

        /// <summary>
        /// Read and Unload carry no arguments, so FireCondition gets an empty array. The Action
        /// overload of ExecEventHelper returns true unless the handler throws, so a wrapper marked
        /// eRemove (such as ItemUnload) is unregistered after its first run that did not throw.
        /// </summary>
        protected void miEventHandler()
        {
            if (evHandler != null && FireCondition())
            {
                ExecEventPostHelper(ExecEventHelper("Unit", () => evHandler(this)));
            }
        }
    }

    /// <summary>Events with a name or item argument: PropertyChange.</summary>
    public class ItemEvents10EventWrapperDefaultWithItem : ItemEvents10EventWrapper
    {
        private readonly ItemEvents10HandlerWithItem evHandler;

        public ItemEvents10EventWrapperDefaultWithItem(ItemEvents_10_Event item, ItemEvents10HandlerWithItem evHandler, EventFactory.ERemoveEvent eRemoveWrapper)
            : base(item, eRemoveWrapper)
        {
            this.evHandler = evHandler;
        }

        protected override bool Hook(bool add)
        {
            ItemEvents_10_Event ev = ItemEvents;
            if (ev == null) return false;
            // Only PropertyChange is hooked here, whatever the subclass.
            if (add) ev.PropertyChange += miEventHandler; else ev.PropertyChange -= miEventHandler;
            return true;
        }

        /// <summary>
        /// Adapts an (object, EventArgs) call to the one-argument handler; args is dropped.
        /// </summary>
        public void miEventHandlerWithArgs(object item, EventArgs args)
        {
            miEventHandler(item);
        }

        /// <summary>
        /// Virtual so ItemPropertyChanged can delay the call. For PropertyChange the argument is
        /// the property name, which reaches FireCondition as items[0].
        /// </summary>
        protected virtual void miEventHandler(object item)
        {
            if (evHandler != null && FireCondition(item))
            {
                ExecEventPostHelper(ExecEventHelper("Item", () => evHandler(this, item)), item);
            }
        }
    }

    /// <summary>Cancelable events: Open, ReadComplete, Write, Send, Close, and the explorer's BeforeItemCopy.</summary>
    public class ItemEvents10EventWrapperCancel : ItemEvents10EventWrapper
    {
        private readonly ItemEvents10CancelHandler evHandler;

        public ItemEvents10EventWrapperCancel(ItemEvents_10_Event item, ItemEvents10CancelHandler evHandler, EventFactory.ERemoveEvent eRemoveWrapper)
            : base(item, eRemoveWrapper)
        {
            this.evHandler = evHandler;
        }

        /// <summary>
        /// The base call first stops any pending timer, so at most one manual firing is pending. An
        /// intervall of 0, as Dispose passes, only stops it. Otherwise a timer fires the handler
        /// after intervall ms with a fresh cancel flag whose result is not read.
        /// </summary>
        public override void FireManuell(int intervall = 1, object item = null)
        {
            base.FireManuell(intervall, item);
            if (intervall > 0)
            {
                ManualFireTimer = EventFactory.GetTimerEvent_(ComItem, d => { bool cancel = false; this.miEventHandler(ref cancel); }, intervall, false);
            }
        }

        protected override bool Hook(bool add)
        {
            // BeforeItemCopy is an explorer event. The base constructor stores _explorer only for
            // wrappers that implement IUseExplorerEvents, and without it the hook fails.
            if (this is BeforeItemCopy)
            {
                if (_explorer == null) return false;
                if (add) _explorer.BeforeItemCopy += miEventHandler; else _explorer.BeforeItemCopy -= miEventHandler;
                return true;
            }
            ItemEvents_10_Event ev = ItemEvents;
            if (ev == null) return false;
            // The first case that matches the runtime type decides the event. Any other subclass
            // reaches default, so AddEvent returns false and nothing is hooked.
            switch (this)
            {
                case MailOpen _: if (add) ev.Open += miEventHandler; else ev.Open -= miEventHandler; break;
                case MailReadComplete _: if (add) ev.ReadComplete += miEventHandler; else ev.ReadComplete -= miEventHandler; break;
                case MailWrite _: if (add) ev.Write += miEventHandler; else ev.Write -= miEventHandler; break;
                case MailSend _: if (add) ev.Send += miEventHandler; else ev.Send -= miEventHandler; break;
                case MailClose _: if (add) ev.Close += miEventHandler; else ev.Close -= miEventHandler; break;
                default: return false;
            }
            return true;
        }

        /// <summary>
        /// A Cancel already set by an earlier handler skips this one. Example: the handler sets
        /// localCancel to true, Cancel becomes true and ExecEventPostHelper gets false, so a
        /// once-only wrapper such as MailClose stays registered for the next Close.
        /// </summary>
        protected void miEventHandler(ref bool Cancel)
        {
            if (!Cancel && evHandler != null && FireCondition())
            {
                // A ref parameter cannot be captured by a lambda, so the flag is copied in and
                // written back after the handler.
                bool localCancel = Cancel;
                bool ok = ExecEventHelper("Bool", () => evHandler(this, ref localCancel));
                Cancel = localCancel;
                // Removal needs both conditions: the handler did not throw and the event was not
                // canceled.
                ExecEventPostHelper(ok && !Cancel);
            }
        }
    }

    /// <summary>Cancelable events with an item argument: Reply, ReplyAll, Forward, BeforeDelete, BeforeAttachmentWriteToTempFile.</summary>
    public class ItemEvents10EventWrapperCancelWithItem : ItemEvents10EventWrapper
    {
        private readonly ItemEvents10CancelHandlerWithItem evHandler;

        public ItemEvents10EventWrapperCancelWithItem(ItemEvents_10_Event item, ItemEvents10CancelHandlerWithItem evHandler, EventFactory.ERemoveEvent eRemoveWrapper)
            : base(item, eRemoveWrapper)
        {
            this.evHandler = evHandler;
        }

        protected override bool Hook(bool add)
        {
            ItemEvents_10_Event ev = ItemEvents;
            if (ev == null) return false;
            switch (this)
            {
                case MailReplyAll _: if (add) ev.ReplyAll += miEventHandler; else ev.ReplyAll -= miEventHandler; break;
                case MailReply _: if (add) ev.Reply += miEventHandler; else ev.Reply -= miEventHandler; break;
                case MailForward _: if (add) ev.Forward += miEventHandler; else ev.Forward -= miEventHandler; break;
                case MailDelete _: if (add) ev.BeforeDelete += miEventHandler; else ev.BeforeDelete -= miEventHandler; break;
                // This event hands over an Attachment, so it goes through miAttachmentHandler,
                // which passes the attachment on as the item argument.
                case MailBeforeAttachmentWriteToTempFile _:
                    if (add) ev.BeforeAttachmentWriteToTempFile += miAttachmentHandler; else ev.BeforeAttachmentWriteToTempFile -= miAttachmentHandler;
                    break;
                default: return false;
            }
            return true;
        }

        private void miAttachmentHandler(Attachment attachment, ref bool Cancel)
        {
            miEventHandler(attachment, ref Cancel);
        }

        protected void miEventHandler(object item, ref bool Cancel)
        {
            if (!Cancel && evHandler != null && FireCondition(item))
            {
                bool localCancel = Cancel;
                bool ok = ExecEventHelper("Bool&Item", () => evHandler(this, item, ref localCancel));
                Cancel = localCancel;
                ExecEventPostHelper(ok && !Cancel, item);
            }
        }
    }

    /// <summary>The folder's BeforeItemMove (item, target folder) for an item in it.</summary>
    public class ItemEvents10EventWrapperCancelWithItemItem : ItemEvents10EventWrapper
    {
        private readonly ItemEvents10CancelHandlerWithItemItem evHandler;
        private MAPIFolderEvents_12_Event folder;

        public ItemEvents10EventWrapperCancelWithItemItem(ItemEvents_10_Event item, ItemEvents10CancelHandlerWithItemItem evHandler, EventFactory.ERemoveEvent eRemoveWrapper)
            : base(item, eRemoveWrapper)
        {
            this.evHandler = evHandler;
        }

        /// <summary>
        /// The folder is the item's Parent, read by reflection, and it is kept so that unhooking
        /// detaches from the same object. If Parent is not a folder with events, Hook returns
        /// false.
        /// </summary>
        protected override bool Hook(bool add)
        {
            if (add)
            {
                folder = GupReflection.GetProperty<object>(Item, "Parent") as MAPIFolderEvents_12_Event;
                if (folder == null) return false;
                folder.BeforeItemMove += miEventHandler;
            }
            else if (folder != null)
            {
                // Clearing folder makes a second unhook a no-op; unhooking also reports true when
                // nothing was hooked.
                folder.BeforeItemMove -= miEventHandler;
                folder = null;
            }
            return true;
        }

        /// <summary>
        /// The folder raises this for whichever of its items is moved, and FireCondition receives
        /// the moved item and the target folder.
        /// </summary>
        protected void miEventHandler(object item, MAPIFolder moveTo, ref bool Cancel)
        {
            if (!Cancel && evHandler != null && FireCondition(item, moveTo))
            {
                bool localCancel = Cancel;
                bool ok = ExecEventHelper("Bool&Item&Item", () => evHandler(this, item, moveTo, ref localCancel));
                Cancel = localCancel;
                ExecEventPostHelper(ok && !Cancel, item);
            }
        }
    }
}
