/*
 * Defines the numeric codes the GPG layer uses for key algorithms, key capabilities, trust and
 * validity levels, key ID forms, and signature hash algorithms and types, so raw integers read
 * from key data can be cast to named values and back.
 */
namespace Belviren.GPG
{
    using System;

    public enum Algorithm : int
    {
        RSA = 1,
        /// <summary>
        /// ECC is marked obsolete, so any use of it raises a compiler warning. ECDH, ECDSA and
        /// EDDSA keep the same values as the obsolete ECCAlgorithm enum below.
        /// </summary>
        [Obsolete]
        ECC = 9,
        ELGE = 16,
        DSA = 17,
        ECDH = 18,
        ECDSA = 19,
        EDDSA = 22
    }

    [Obsolete]
    public enum ECCAlgorithm : int
    {
        EDDSA = 22,
        ECDSA = 19,
        ECDH = 18
    }

    public enum ERevoReasonCategory : byte
    {
        NoReason = 0,
        KeyCompromised = 1,
        KeySuperseded = 2,
        KeyNoLongerUsed = 3
    }

    public enum ESignLevel : byte
    {
        NoAnswer = 0,
        NotChecked = 1,
        NormalChecked = 2,
        ExcesiveChecked = 3
    }

    public enum ETrustLevel : byte
    {
        /// <summary>
        /// Numbering starts at 1, so default(ETrustLevel), which is 0, matches no named member.
        /// </summary>
        NoAnswer = 1,
        NoTrust = 2,
        Marginal = 3,
        Full = 4,
        Ultimate = 5
    }

    public enum IntOwnerTrustLevel : int
    {
        /// <summary>
        /// Lower numbers mean more owner trust here, the reverse of ETrustLevel, so casting between
        /// the two changes the meaning: Full in ETrustLevel is 4, which is Undefined here.
        /// </summary>
        Ultimate = 0,
        FullTrust = 1,
        Marginal = 2,
        NoTrust = 3,
        Undefined = 4,
        UnknownOwnerTrust = 5
    }

    [Flags]
    public enum KeyCapabilities : int
    {
        Certify = 1,
        Sign = 2,
        EncryptCommuncations = 4,
        EncryptStorage = 8,
        /// <summary>
        /// Encrypt is the union of EncryptCommuncations (4) and EncryptStorage (8), so
        /// HasFlag(Encrypt) is true only when both bits are set.
        /// </summary>
        Encrypt = 12,
        SecretSharing = 16,
        Authenticate = 32,
        SharedKey = 128
    }

    public enum KeyLocation : int
    {
        Unknown = 0,
        Local = 1,
        Keyserver = 2
    }

    public enum KeyTrustLevel : int
    {
        Unknown = 111,
        Disabled = 100,
        Revoked = 114,
        Expired = 101,
        UnknownOwnerTrust = 45,
        Undefined = 113,
        NoTrust = 110,
        Marginal = 109,
        FullTrust = 102,
        Ultimate = 117
    }

    public enum KeyValidity : int
    {
        Unknown = 0,
        Invalid = 1,
        Valid = 2,
        // the names the key manager (001) uses; the key model gives marginal validity as Unknown
        Marginal = 3,
        /// <summary>
        /// Full and Revoked are aliases that share the values 2 and 1, so a stored 2 cannot tell
        /// Full from Valid, and ToString may print either name.
        /// </summary>
        Full = Valid,
        Revoked = Invalid
    }

    public enum MaxKeyIdType : int
    {
        FingerPrint = 0,
        LongID = 1,
        ShortID = 2
    }

    public enum SignatureAlgorithm : int
    {
        MD5 = 1,
        SHA1 = 2,
        RIPEMD160 = 3,
        Reserved1 = 4,
        Reserved2 = 5,
        Reserved3 = 6,
        Reserved4 = 7,
        SHA256 = 8,
        SHA384 = 9,
        SHA512 = 10,
        SHA224 = 11,
        Unknown = 12
    }

    public enum SignatureType : int
    {
        BinaryDocument = 0,
        TextDocument = 1,
        Standalone = 3,
        CertGeneric = 16,
        CertUnverified = 17,
        CertCasual = 18,
        CertSubstantial = 19,
        SubkeyBinding = 24,
        PrimkeyBinding = 25,
        Direct = 31,
        Revocation = 32,
        RevoSub = 40,
        RevoCert = 48,
        Timestamp = 64,
        ThirdParty = 80,
        Unkown = 81
    }
}
