using System;
using System.Linq;
using Belviren.OLKernel.ObjectLayer;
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
        /// The encrypted data of a PGP/MIME message: beside it the mail holds the PGP/MIME version
        /// part (application/pgp-encrypted).
        /// </summary>
        public bool MIMEEncryptedAttachment =>
            IsPgpEncrypted && (IsPgpMimeEncryptedAttachment
                || AttachmentLayer.CorrespondingMailItem?.Attachments.Any(a => a != AttachmentLayer
                    && string.Equals(((OlAbstractLayer)a).GetMapiProperty(MAPI_TAGS.PR_ATTACH_MIME_TAG, null) as string, "application/pgp-encrypted", StringComparison.OrdinalIgnoreCase)) == true);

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
