/*
 * Builds a tree snapshot of a mail recipient from the recipient layer: the address in lower case,
 * the display name and, for distribution lists, child entries built recursively from the inner
 * recipients. For a non-null recipient, construction does not throw. Failures are logged and
 * recorded in RecipientError, which is also set when the recipient has neither an address nor a
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools.Logging;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    public class GupRecipient
    {
        private readonly List<GupRecipient> _distributionEntries = new List<GupRecipient>();

        public GupRecipient(IRecipientLayer recipient) : this(recipient, 0)
        {
        }

        private GupRecipient(IRecipientLayer recipient, int distListLevel)
        {
            if (recipient == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                SetEmailAddress(recipient.EmailAddress);
                SetName(recipient.Name);
                SetIsDistributionList(recipient.IsDistributionList);

                // Nesting is capped. Lists at depth 0 to 9 expand, and each child gets a depth one
                // higher. A list reached at depth 10 is kept but has no entries, which also bounds
                // recursion through lists that contain each other.
                if (IsDistributionList && distListLevel < 10)
                {
                    IEnumerable<IRecipientLayer> innerRecipients = recipient.InnerRecipients;
                    if (innerRecipients.Count() > 0)
                    {
                        distListLevel++;
                        // Inner recipients with an empty EntryID are skipped and do not appear in
                        // the tree.
                        DistributionEntries.AddRange(innerRecipients.Where(r => !string.IsNullOrEmpty(r.EntryID)).Select(r => new GupRecipient(r, distListLevel)));
                    }
                }

                // UniqueId is the address, or the name when the address is empty; the entry counts
                // as an error when both are empty.
                SetRecipientError(string.IsNullOrEmpty(UniqueId));
            }
            catch (Exception e)
            {
                // Fields set before the exception keep their values, and the object is still
                // constructed.
                SetRecipientError(true);
                GupLogger.LogException(e, true, false);
            }
        }

        public String EmailAddress { get; private set; }

        private void SetEmailAddress(String emailAddress)
        {
            EmailAddress = emailAddress == null ? String.Empty : emailAddress.ToLower();
        }

        public bool RecipientError { get; private set; }

        private void SetRecipientError(bool recipientError)
        {
            RecipientError = recipientError;
        }

        public bool IsDistributionList { get; private set; }

        private void SetIsDistributionList(bool isDistributionList)
        {
            IsDistributionList = isDistributionList;
        }

        public String Name { get; private set; }

        private void SetName(String name)
        {
            Name = name;
        }

        public String UniqueId
        {
            get { return !String.IsNullOrEmpty(this.EmailAddress) ? EmailAddress : Name; }
        }

        public List<GupRecipient> DistributionEntries
        {
            get
            {
                // Reading this on a non-list throws InvalidOperationException, and
                // GetFirstLevelEmailAddresses inherits that rule.
                if (!IsDistributionList)
                {
                    throw new InvalidOperationException("recipient is not a distribution list");
                }

                return _distributionEntries;
            }
        }

        public static List<GupRecipient> ConvertFromLayer(IEnumerable<IRecipientLayer> recipients)
        {
            List<GupRecipient> ret = new List<GupRecipient>();
            foreach (var rec in recipients)
            {
                // Each recipient is converted through its CryptoProcessorRecipient processor, not
                // through the constructor here. Null results are dropped, so the output can be
                // shorter than the input.
                GupRecipient gupRecipient = rec.GetItemProcessor<CryptoProcessorRecipient>(true).GetGupRecipient();
                if (gupRecipient != null)
                {
                    ret.Add(gupRecipient);
                }
            }

            return ret;
        }

        public List<string> GetFirstLevelEmailAddresses()
        {
            return DistributionEntries.ConvertAll(a => a.EmailAddress);
        }
    }
}
