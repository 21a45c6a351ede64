/*
 * Keeps a cache of RecipientLayer objects, keyed by EntryID, that mirrors the Recipients
 * collection of the parent layer's Outlook item. The OlItem override fetches that collection from
 * the parent. RefreshRecipients walks the collection, opening layers for new entries and disposing
 * layers whose entries have gone. AddRecipient refreshes, adds an address through the collection,
 * refreshes again and then looks the new entry up in the cache. Both public operations run their
 * COM work inside OlTools.ExecSynchronized.
 */
namespace Belviren.OLKernel.ObjectLayer
{
    using Belviren.Tools;
    using Belviren.Tools.Logging;
    using Microsoft.Office.Interop.Outlook;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    [LayerInterface(typeof(IRecipientsLayer), true)]
    public class RecipientsLayer : OlAbstractLayer, IRecipientsLayer, IEnumerable<IRecipientLayer>, IEnumerable
    {
        /// <summary>
        /// Keyed by EntryID; each stored layer has been opened, and it is disposed once its entry
        /// leaves the Outlook collection.
        /// </summary>
        private Dictionary<string, RecipientLayer> _recipients;

        public RecipientsLayer(OlAbstractLayer parent) : base(parent)
        {
            this._recipients = new Dictionary<string, RecipientLayer>();
            // Fills the cache at once, so enumeration works right after construction.
            RefreshRecipients();
        }

        public IRecipientLayer AddRecipient(string smtpAddressRecipient)
        {
            Func<IRecipientLayer> func = delegate {
                Microsoft.Office.Interop.Outlook.Recipient recipient = null;
                try
                {
                    // Brings the cache up to date before the Add, so layers for entries already
                    // present are in place before the new one is looked up.
                    this.RefreshRecipients();
                    using (Belviren.Tools.GupComAutoRelease release = new Belviren.Tools.GupComAutoRelease(this.OlItem, false))
                    {
                        using (LogEvent.DurationLog log = new LogEvent.DurationLog("ResolveRecipient", null))
                        {
                            // The Add result lands in recipient, which the finally block releases
                            // whether or not the lookup below succeeds.
                            GupLogger.LogExpressionEX(() => recipient = release.Item.Add(smtpAddressRecipient));
                        }
                    }
                    if (recipient != null)
                    {
                        this.RefreshRecipients();
                        // Matches by EntryID when the cached layer has one; otherwise, or on a
                        // mismatch, it compares the layer's e-mail address with the requested
                        // string, ignoring case.
                        return this.FirstOrDefault<IRecipientLayer>(delegate (IRecipientLayer r) {
                            if (!string.IsNullOrEmpty(r.EntryID) && (r.EntryID == recipient.EntryID))
                            {
                                return true;
                            }
                            return r.EmailAddress.Equals(smtpAddressRecipient, StringComparison.CurrentCultureIgnoreCase);
                        });
                    }
                    // Null here means Outlook returned no recipient from Add.
                    return null;
                }
                finally
                {
                    ComUtils.ReleaseComObject(recipient);
                }
            };
            return Belviren.OLKernel.OlTools.ExecSynchronized<IRecipientLayer>(func);
        }

        public IEnumerator<RecipientLayer> GetEnumerator()
        {
            return this._recipients.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        IEnumerator<IRecipientLayer> IEnumerable<IRecipientLayer>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void RefreshRecipients()
        {
            OlTools.ExecSynchronized(delegate {
                using (Belviren.Tools.GupComAutoRelease release = new Belviren.Tools.GupComAutoRelease(this.OlItem, false))
                {
                    if (release.ValidComObj)
                    {
                        // Starts as every cached key, and each key still present in Outlook is
                        // struck off, leaving the entries that have left the collection. Example:
                        // the cache holds A and B, and Outlook now holds B and C; B is struck off,
                        // C is added and opened, and A is disposed and removed.
                        List<string> goneEntryIds = new List<string>(this._recipients.Keys);
                        // Outlook collections are 1-based, so the index runs from 1 to Count
                        // inclusive; Count is read again on each pass.
                        for (int i = 1; i <= this.Count; i++)
                        {
                            dynamic item;
                            using (Belviren.Tools.GupComAutoRelease recipientRelease = new Belviren.Tools.GupComAutoRelease(release.Item[i]))
                            {
                                item = CreateLayer<RecipientLayer, Microsoft.Office.Interop.Outlook.Recipient>(recipientRelease.Item);
                                string entryId = item.EntryID;
                                goneEntryIds.Remove(entryId);
                                // A layer is stored and opened only for an EntryID not yet cached;
                                // for a known EntryID, or a second recipient with the same
                                // EntryID, the existing layer is kept.
                                if (!this._recipients.Keys.Contains<string>(entryId))
                                {
                                    this._recipients[item.EntryID] = item;
                                    item.Open();
                                }
                            }
                        }
                        foreach (string goneEntryId in goneEntryIds)
                        {
                            this._recipients[goneEntryId].Dispose();
                            this._recipients.Remove(goneEntryId);
                        }
                    }
                }
            });
        }

        protected int Count
        {
            get
            {
                return this.GetProp<int>("Count");
            }
        }

        IEnumerable<IRecipientLayer> IRecipientsLayer.Recipients
        {
            get
            {
                // Returns the dictionary's live value collection, so it reflects later refreshes.
                return this._recipients.Values;
            }
        }

        protected override object OlItem
        {
            get
            {
                if ((base.ParentLayer == null) || !base.ParentLayer.IsValidObj)
                {
                    return base.OlItem;
                }
                return OlTools.ExecSynchronized<Recipients>(delegate {
                    // This wrapper neither adds nor traces a reference, so disposing it releases
                    // the parent item only when its Class could be read.
                    using (OlReferenceHelper<object> parentItem = new OlReferenceHelper<object>(base.ParentLayer.Item, false, false))
                    {
                        // The trace helper registers the Recipients object, and ReferenceNoRelease
                        // then stops the helper from releasing it, handing the reference to the
                        // caller.
                        OlReferenceTraceHelper<Microsoft.Office.Interop.Outlook.Recipients> recipients = new OlReferenceTraceHelper<Microsoft.Office.Interop.Outlook.Recipients>(OlTools.GetProp<Microsoft.Office.Interop.Outlook.Recipients>(parentItem.ComObj, "Recipients", true));
                        return recipients.ReferenceNoRelease;
                    }
                });
            }
        }
    }
}
