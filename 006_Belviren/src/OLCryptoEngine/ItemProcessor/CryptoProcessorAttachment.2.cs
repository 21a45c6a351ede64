using System;
using Belviren.GPG.CheckGpg;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public partial class CryptoProcessorAttachment
    {
        /// <summary>
        /// Marks an attachment the engine added to the mail with its role.
        /// </summary>
        public void LinkAttachmentToMessage(EAttachmentTyp attType)
        {
            SetAttType(attType);
        }

        /// <summary>
        /// The encrypted part of a PGP/MIME message.
        /// </summary>
        public bool IsPgpMimeEncryptedAttachment =>
            IsPgpEncrypted && string.Equals(AttachmentLayer.FileName, CryptoProcessorMail.CPgpMimeFileNameEncryptionAttachment, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The detached signature of a PGP/MIME message.
        /// </summary>
        public bool IsPgpMimeSignatureAttachment => IsPgpSignatureFile;

        /// <summary>
        /// PGP encrypted data sent as an attachment.
        /// </summary>
        public bool MIMEEncryptedAttachment => IsPgpEncrypted;

        /// <summary>
        /// The HTML part of a partitioned inline PGP message.
        /// </summary>
        public bool IsPartitionedPgpAttachment => IsPgpExchHtmFile;

        /// <summary>
        /// Decrypted data the engine inserted, removed again when the mail is restored.
        /// </summary>
        public bool IsUnknownCryptoData => IsInsertDecryptedData;

        public CheckGpgFirstByteMark.ePgpFormat AttachmentFileType => CheckGpgFirstByteMark.Check(AttachmentLayer.Data);
    }
}
