namespace Belviren.OLCryptoEngine.ItemProcessor
{
    /// <summary>
    /// Enumeration of all possible crypto process errors.
    /// </summary>
    public enum ECryptoProcessorError
    {
        None,

        OperationNotImplemented,
        OperationNotAllowed,
        OperationNotNeeded,
        OperationDeactivated,

        DoNotChangeMailActive,

        DecryptionTemporarilyNotActive,

        UnknownErrorDecryption,
        UnknownErrorVerify,
        UnknownErrorConstruction,

        MissingDataToVerifySignature,
        MissingSignedData,

        ViolatedPgpMimeStandardVerification,

        MissingPgpHtmlAttachment,

        NoMailBackupCreated,

        VerifyMissingDetached,    // used if encrypted/sign:detached combined

        MissingPgpStyle,

        MissingKeys,
        UntrustedKeys,
        InvalidKeys,

        UnknownErrorEncryptionSigning,

        MailAlreadyProcessed,      // Outlook mail item is already processed and queued up

        GnuPgNotReady,            /* Cannot connect to home/weird directory for gpg.exe */

        RtfNotSupported,

        InvalidSendOptions,
        SMimeConflict
    }
}
