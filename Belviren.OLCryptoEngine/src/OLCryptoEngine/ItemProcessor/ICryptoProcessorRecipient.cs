/*
 * Exposes a recipient to the crypto processor as a GupRecipient.
 */
namespace Belviren.OLCryptoEngine.ItemProcessor
{
    using Belviren.OLCryptoEngine.SendOptionsProcessing;

    public interface ICryptoProcessorRecipient
    {
        GupRecipient GetGupRecipient();
    }
}
