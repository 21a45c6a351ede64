namespace Belviren.GPGWrapper
{
    /// <summary>
    /// The gpg commands the wrapper executes (see GnuPGWrapper.BuildCommand).
    /// The values after AddSubKey are named by the queue tasks and have no gpg command line.
    /// </summary>
    public enum Commands
    {
        Sign,
        SignFileDetached,
        Encrypt,
        EncryptFile,
        SignAndEncrypt,
        SignAndEncryptFile,
        Decrypt,
        DecryptFile,
        Verify,
        VerifyFile,
        GenerateKey,
        ExportPublicKey,
        ExportSecretKey,
        ImportKeyFile,
        DeleteKey,
        ListPackets,
        ListEncryptionKeys,
        ListPacketsOnly,
        ListPublicKeys,
        ListSecretKeys,
        ListSignatures,
        Version,
        SignKey,
        LocalSignKey,
        TrustKey,
        EnableKey,
        DisableKey,
        ChangePassphrase,
        SetExpireDate,
        EditKey,
        AddUserId,
        SetPrimaryUserId,
        SearchKeys,
        ReceiveKeys,
        SendKeys,
        CreateRevocationCertificate,
        ImportOwnertrust,
        ExportOwnertrust,
        ImportRevocationCertificate,
        ListConfig,
        ReSignWeakSignedKey,
        AddSubKey,
        OpaqueSign,
        DetachSign,
        VerifyDetached,
        DecryptVerifyFile,
        VerifySymmetric,
        DecryptAndVerifySymmetricOrPublicKey,
        Delete,
        Move
    }

    /// <summary>
    /// Verbosity of the gpg output
    /// </summary>
    public enum VerboseLevel
    {
        NoVerbose,
        Verbose,
        VerboseVerbose
    }
}
