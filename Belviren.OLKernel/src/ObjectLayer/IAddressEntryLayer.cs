/*
 * Describes an address entry: its address, name, type, ID, display type and user type, plus
 * getters for a related contact, Exchange user or Exchange distribution list, and its raw Members
 * collection.
 */
namespace Belviren.OLKernel.ObjectLayer
{
    public interface IAddressEntryLayer
    {
        Microsoft.Office.Interop.Outlook.ContactItem GetContact ();
        Microsoft.Office.Interop.Outlook.ExchangeUser GetExchangeUser ();
        Microsoft.Office.Interop.Outlook.ExchangeDistributionList GetExchangeDistributionList ();
        string Address { get; set; }
        Microsoft.Office.Interop.Outlook.OlDisplayType DisplayType { get; }
        string ID { get; }
        string Name { get; set; }
        string Type { get; set; }
        Microsoft.Office.Interop.Outlook.OlAddressEntryUserType AddressEntryUserType { get; }
        Microsoft.Office.Interop.Outlook.AddressEntries Members { get; }
    }
}
