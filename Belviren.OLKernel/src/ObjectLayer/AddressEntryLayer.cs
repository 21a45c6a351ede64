/*
 * Wraps an Outlook address entry, either held directly or reached on each access through a parent
 * layer whose item is a Recipient. Simple properties read and write through GetProp and SetProp.
 * GetContact, GetExchangeDistributionList and GetExchangeUser follow one pattern. Inside
 * OlTools.ExecSynchronized they wrap OlItem in an auto-release holder, call the matching method on
 * the entry, and turn both an invalid entry and any exception into a null result, logging the
 * exception.
 */
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.ObjectLayer
{
    [LayerInterface(typeof(IAddressEntryLayer), false)]
    public class AddressEntryLayer : OlAbstractLayer, IAddressEntryLayer
    {
        public AddressEntryLayer(AddressEntry addressEntry) : base(addressEntry) 
        {
           
        }

        public AddressEntryLayer(OlAbstractLayer parent) : base(parent)
        {
        }

        protected override object OlItem
        {
            get
            {
                // With no usable parent, the layer falls back to the base item.
                if (ParentLayer == null
                    || !ParentLayer.IsValidObj)
                    return base.OlItem;
                return OlTools.ExecSynchronized<AddressEntry>(() =>
                {
                    // The parent's Item is read as a Recipient, and the entry is taken from it on
                    // every access rather than stored.
                    using (var recipient = new OlReferenceHelper<Recipient>(ParentLayer.Item))
                    {
                        if (recipient.OlObj != null)
                        {
                            return recipient.OlObj.AddressEntry;
                        }
                    }

                    // Null when the parent does not hold a recipient.
                    return null;
                });
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public string Address
        {
            get { return GetProp<string>("Address"); }
            // Writes to the resolved entry through SetProp; with a parent, that is the recipient's
            // current AddressEntry.
            set { SetProp("Address", value); }
        }

        public OlDisplayType DisplayType => GetProp<OlDisplayType>("DisplayType");

        public string ID => GetProp<string>("ID");

        public string Name
        {
            get => GetProp<string>("Name");
            set => SetProp("Name", value);
        }

        public string Type
        {
            get => GetProp<string>("Type");
            set => SetProp("Type", value);
        }

        public OlAddressEntryUserType AddressEntryUserType => GetProp<OlAddressEntryUserType>("AddressEntryUserType");

        public AddressEntries Members => GetProp<AddressEntries>("Members");

        public ContactItem GetContact()
        {
            return OlTools.ExecSynchronized<ContactItem>(() =>
            {
                try
                {
                    using (var item = new FensatecComAutoRelease(OlItem))
                    {
                        if (item.ValidComObj)
                        {
                            // The call is made on the wrapped entry; the holder's using block ends
                            // after the result is returned.
                            return item.Item.GetContact();
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // Exceptions from the call are logged and swallowed, so the method then
                    // returns null.
                    FensatecLogger.LogException(e);
                }

                // Null here means either an invalid entry or a failed call; callers cannot tell
                // which from the result.
                return null;
            });
        }

        public ExchangeDistributionList GetExchangeDistributionList()
        {
            return OlTools.ExecSynchronized<ExchangeDistributionList>(() =>
            {
                try
                {
                    using (var item = new FensatecComAutoRelease(OlItem))
                    {
                        if (item.ValidComObj)
                        {
                            // Same pattern as GetContact: null for an invalid entry or after a
                            // logged exception.
                            return item.Item.GetExchangeDistributionList();
                        }
                    }
                }
                catch (System.Exception e)
                {
                    FensatecLogger.LogException(e);
                }

                return null;
            });
        }

        public ExchangeUser GetExchangeUser()
        {
            return OlTools.ExecSynchronized<ExchangeUser>(() =>
            {
                try
                {
                    using (var item = new FensatecComAutoRelease(OlItem))
                    {
                        if (item.ValidComObj)
                        {
                            // Same pattern as GetContact: null for an invalid entry or after a
                            // logged exception.
                            return item.Item.GetExchangeUser();
                        }
                    }
                }
                catch (System.Exception e)
                {
                    FensatecLogger.LogException(e);
                }

                return null;
            });
        }
    }
}
