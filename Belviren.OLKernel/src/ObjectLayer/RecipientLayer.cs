/*
 * Wraps one Outlook recipient as a layer. Simple values are read and written by name through the
 * base class's GetProp and SetProp. The address entry is a child layer created on first use with
 * this recipient as its parent, and it is disposed along with it. EmailAddress combines the two,
 * and Resolve runs on the UI thread through OlTools.ExecSynchronized.
 */
using System.Collections.Generic;
using System.Linq;
using Belviren.Tools;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.ObjectLayer
{
    /// <summary>Layer over one recipient of an item.</summary>
    [LayerInterface(typeof(IRecipientLayer), true)]
    public class RecipientLayer : OlAbstractLayer, IRecipientLayer
    {
        private AddressEntryLayer addressEntry;

        public RecipientLayer(Recipient recipient) : base(recipient)
        {
        }

        public RecipientLayer(OlAbstractLayer parent) : base(parent)
        {
        }

        public string Address => GetProp<string>("Address");

        public string Name => GetProp<string>("Name");

        public string EntryID => GetProp<string>("EntryID");

        public int Index => GetProp<int>("Index");

        public bool Resolved => GetProp<bool>("Resolved");

        public int Type
        {
            get => GetProp<int>("Type");
            set => SetProp("Type", value);
        }

        /// <summary>The SMTP address (an Exchange user's primary one).</summary>
        public string EmailAddress
        {
            get
            {
                // Only Exchange user entries, local or remote, are asked for an SMTP address; any
                // other entry type, or no entry at all, goes straight to Address.
                if (AddressEntry != null &&
                    (AddressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry ||
                     AddressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry))
                {
                    string smtp = AddressEntry.GetExchangeUser()?.PrimarySmtpAddress;
                    // A missing Exchange user or an empty primary address also falls back to
                    // Address, so a failed Exchange lookup yields the raw address.
                    if (!string.IsNullOrEmpty(smtp)) return smtp;
                }
                return Address;
            }
        }

        public bool IsDistributionList => AddressEntry != null && AddressEntry.DisplayType == OlDisplayType.olDistList;

        public IAddressEntryLayer AddressEntry => addressEntry ?? (addressEntry = new AddressEntryLayer(this));

        /// <summary>Members of a distribution list as recipients (the host has no distribution lists: none).</summary>
        public IEnumerable<IRecipientLayer> InnerRecipients => new List<IRecipientLayer>();

        /// <summary>
        /// 1 and 2 are the OlMailRecipientType values for To and CC, so a BCC recipient (3) is
        /// neither.
        /// </summary>
        public bool IsTypeTo => Type == 1;

        public bool IsTypeCc => Type == 2;

        public bool Resolve()
        {
            return OlTools.ExecSynchronized(() =>
            {
                using (var recipient = new GupComAutoRelease(OlItem))
                {
                    // A recipient whose COM object is no longer valid reports false without
                    // calling Resolve.
                    return recipient.ValidComObj && (bool)recipient.Item.Resolve();
                }
            });
        }

        /// <summary>Reads the recipient's values into the layer's cache, which it works from afterwards.</summary>
        public void Open()
        {
            // These are the six names that the read-only properties and Type above ask for, and
            // they are all read before UseCache is switched on.
            foreach (string name in new[] { "Address", "Name", "EntryID", "Index", "Resolved", "Type" })
            {
                GetProp<object>(name);
            }
            UseCache = true;
        }

        public override void Dispose()
        {
            // The child layer was created with this layer as its parent, so it is released before
            // the base disposes this layer.
            addressEntry?.Dispose();
            addressEntry = null;
            base.Dispose();
        }
    }
}
