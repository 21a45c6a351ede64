namespace Belviren.GPGWrapper
{
    /// <summary>
    /// The gpg commands the wrapper executes (see GnuPGWrapper.BuildCommand).
    /// The values after AddSubKey are the queue tasks' names: the first four have no gpg command line,
    /// the last four name commands above.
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
        VerifySymmetric,
        DecryptAndVerifySymmetricOrPublicKey,
        Delete,
        Move,
        OpaqueSign = Sign,
        DetachSign = SignFileDetached,
        VerifyDetached = VerifyFile,
        DecryptVerifyFile = DecryptFile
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
