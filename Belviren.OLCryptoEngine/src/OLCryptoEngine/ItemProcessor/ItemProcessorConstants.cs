using System;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    internal static class XConstCrypto
    {
        public const string detachedSigExtenstion = ".sig";
        public const string textMessageProceed = "text_message_proceed";
    }

    internal static class MAPI_TAGS
    {
        public const string PR_ATTACH_MIME_TAG = AttachmentConstants.MAPI_ATTACH_MIME_TAG;
    }

    internal static class XGupInlineAttachmentProperties
    {
        public const string ContentId = AttachmentConstants.MAPI_ContentId;
    }

    internal static class XBodyPartHeadersParser
    {
        public const string ParameterNameBoundary = "boundary";
        public const string ParameterNameFilenameRFC2231 = "filename";
    }

    /// <summary>
    /// Predicates the decryption and verification of a mail picks its parts with.
    /// </summary>
    internal class DelegateCache
    {
        public static DelegateCache Instance { get; } = new DelegateCache();

        /// <summary>The attachment carrying the PGP data of a mail body.</summary>
        public readonly Func<IAttachmentLayer, bool> IsPgpEncryptedAttachment = a =>
            a.GetItemProcessor<CryptoProcessorAttachment>(true).IsPgpEncrypted;

        /// <summary>The attachment holding a PGP/MIME detached signature.</summary>
        public readonly Func<IAttachmentLayer, bool> IsPgpMimeSignatureAttachment = a =>
            a.GetItemProcessor<CryptoProcessorAttachment>(true).IsPgpMimeSignatureAttachment;

        /// <summary>A direct part of the message's top multipart.</summary>
        public readonly Func<MimeEntityWrapperModel, bool> IsTopLevelEntity = e => e.Depth == 1;

        public readonly Func<MimeEntityWrapperModel, bool> IsNotSignaturePart = e => !e.IsSignature;
    }
}
