/*
 * Single-method source that supplies the send options to use.
 */
namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    public interface ISendOptionsProvider
    {
        SendOptions GetOptions();
    }
}
