/*
 * Attachment kinds the item processor distinguishes; eUnknown is 0, the default value.
 */
namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public enum EAttachmentTyp
    {
        eUnknown,
        eCryptoData,
        eCryptoTransport,
        eInsertedDecryptedData,
        eOwnPublicKey
    }
}
