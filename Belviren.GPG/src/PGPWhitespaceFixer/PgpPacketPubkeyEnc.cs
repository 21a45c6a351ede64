/*
 * Reads a public-key encrypted packet body and takes from it the 8-byte key ID of the recipient
 * key. Only version 3 bodies are accepted; any other version records a parser error and leaves
 * EncryptedTo unset.
 */
namespace PGPWhitespaceFixer
{
    using System.Linq;
    using Belviren.GPG;
    using Belviren.Tools;

    public class PgpPacketPubkeyEnc : PgpPacketContent
    {
        private KeyID m_keyID;

        public PgpPacketPubkeyEnc(ChunkedList<byte> rawData)
            : base(rawData)
        {
            if (RawContent[0] != 3)
            {
                Error = ParserError.Fail(0, "Public-Key enryped packages without version 3 are not supported yet.");
                return;
            }

            // The key ID follows the version byte at offsets 1 to 8.
            byte[] keyIdAsBytes = RawContent.Skip(1).Take(8).ToArray();
            SetEncryptedTo(new KeyID(keyIdAsBytes));
        }

        /// <summary>
        /// The key this packet was encrypted to
        /// </summary>
        public KeyID EncryptedTo
        {
            get { return m_keyID; }
        }

        private void SetEncryptedTo(KeyID keyID)
        {
            m_keyID = keyID;
        }
    }
}
