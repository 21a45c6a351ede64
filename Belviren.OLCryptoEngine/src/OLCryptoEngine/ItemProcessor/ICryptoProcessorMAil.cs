namespace Belviren.OLCryptoEngine.ItemProcessor
{
    using Belviren.GPG;
    using Belviren.OLCryptoEngine.SendOptionsProcessing;
    using System;

    public interface ICryptoProcessorMail : IDisposable
    {
        PgpMailInfo MailInfo { get; }

        bool IsPGPProcessed { get; set; }

        string SaveAsDecryptedIncludingNonPgpParts(string path, bool allowOverride, object type, bool ignoreMdcError);

        /// <summary>
        /// Encrypt outgoing mail.
        /// </summary>
        /// <param name="sendOptions"></param>
        /// <param name="silentSend">If true, do not play a sound if an error occurs.</param>
        /// <exception cref="CryptoProcessorException"></exception>
        bool Encrypt(SendOptions sendOptions, bool silentSend=false);
        void RemovePgpRelatedAttachments();
        bool Decrypt(bool decryptOnly = false, bool forceException = false, bool suppressIncompletePgpBodyError=false, bool extractPgpBodyPartsOnly=true, bool ignoreMdcError=false);
    }
}
