/*
 * Declares the configuration contracts the GPG layer reads and the read-only key model it works
 * with. The configuration side covers the GnuPG program and home directory, key servers, the
 * agent, timeouts and home-directory backups. Configuration interfaces inherit one another, so an
 * IConfigGnuPG instance can be passed wherever only wrapper or key-management settings are needed.
 * The key interfaces build up from IPureKey (creation date, algorithm, fingerprint, length)
 * through IKey to IPublicPrimaryKey, which adds user IDs, subkeys, expiry, revocation and whether
 * a secret key exists.
 */
namespace Belviren.GPG
{
    using System;
    using System.Collections.Generic;
    using Belviren.Tools;

    public interface IConfigGnuPG : IConfigGnuPGWrapper, IConfigKeyMgmt, IPropAccessor
    {
        string GnuPGComment { get; }
        BoolConfigProperty UseInternalPacketParser { get; }
        BoolConfigProperty UseGPGFileExtension { get; }
        BoolConfigProperty HideAttachmentFileName { get; }
        BoolConfigProperty OpenPGP_HideGnuPGHeaders { get; }
        BoolConfigProperty RefreshLocalKeys { get; }
        BoolConfigProperty AutoImportKeyForVerification { get; }
        BoolConfigProperty ShutdownGnuPGAgentWithgpg4o { get; }
        IntConfigProperty AgentDebugLevel { get; }
        IntConfigProperty AgentPassphraseCachingTime { get; }
        BoolConfigProperty CopyGpgConfFile { get; }
        BoolConfigProperty UseTimeoutExpirationKeyCache { get; }
        BoolConfigProperty UseAsyncronDecryption { get; }
    }

    public interface IConfigGnuPGWrapper
    {
        ExpandableStringConfigProperty GnuPGHomeDir { get; }
        ExpandableStringConfigProperty OpenPGP_PathToExecutable { get; }
        BoolConfigProperty OpenPGP_AlwaysTrustKeys { get; }
        bool EncryptToMyself { get; }
        string DefaultKey { get; }
        IntConfigProperty GPGTimeout { get; }
        BoolConfigProperty UseThreadedWriting { get; }
        BoolConfigProperty GpgInteruptAllowed { get; }
        BoolConfigProperty GpgUseBlockingWait { get; }
    }

    /// <summary>
    /// This interface also extends IConfigGnuPGWrapper, so IConfigGnuPG inherits the wrapper
    /// members along two paths. C# merges them into one set, and an implementation provides each
    /// member once.
    /// </summary>
    public interface IConfigKeyMgmt : IConfigGnuPGWrapper, IPropAccessor
    {
        string RegPathToKeyservers { get; }
        string RegPathToKeyserversPolicies { get; }
        StringConfigProperty PreferedKeyServer { get; }
        CustomConfigProperty<string> KeyServerForAutoImport { get; }
        CustomConfigProperty<string> KeyServerForAutoExport { get; }
        DialogResultConfigProperty ShowMissingKeyserversDialog { get; }
        StringConfigProperty Language { get; }
        string UriToGpg4o { get; }
        /// <summary>
        /// The version parameter defaults to null, so callers may omit it. What null selects is
        /// left to the implementation.
        /// </summary>
        bool GnuPGVersionUsable(Version version = null);
    }

    public interface IConfigKeyRingBackup
    {
        BoolConfigProperty HomeDirBackup_ShowActivationQuestion { get; }
        BoolConfigProperty HomeDirBackup_Active { get; }
        IntConfigProperty HomeDirBackup_CountToKeep { get; }
        IntConfigProperty HomeDirBackup_Interval { get; }
        ExpandableStringConfigProperty HomeDirBackup_DestinationBaseFolder { get; }
        IntConfigProperty HomeDirBackup_Type { get; }
    }

    /// <summary>
    /// A fingerprint is also an IKeyID, so any code that takes a key ID also accepts a fingerprint
    /// object.
    /// </summary>
    public interface IFingerprint : IKeyID
    {
        string StringFingerprint { get; }
        byte[] ByteFingerprint { get; }
    }

    public interface IKey : IPureKey
    {
        KeyCapabilities KeyCapabilities { get; }
    }

    public interface IKeyID
    {
        string StringKeyID { get; }
        byte[] ByteKeyID { get; }
    }

    public interface IPublicPrimaryKey : IKey, IPureKey
    {
        List<IPureUserID> PureUserIds { get; }
        IEnumerable<IPureKey> PureSubKeys { get; }
        DateTime ExpireDate { get; }
        bool Revoked { get; }
        bool HaveSecretKey { get; }
        KeyCapabilities CombinedKeyCapabilities { get; }
    }

    public interface IPureKey
    {
        DateTime CreateDate { get; }
        Algorithm Algorithm { get; }
        IFingerprint IFingerprint { get; }
        short KeyLength { get; }
    }

    public interface IPureUserID
    {
        string Value { get; }
    }

    public interface ISignable
    {
        /// <summary>
        /// Signatures is exposed as a mutable List, so callers can add or remove entries without
        /// going through AddSignature.
        /// </summary>
        List<Signature> Signatures { get; }
        void AddSignature(Signature toAdd);
    }
}
