using System;

namespace Belviren.GPG
{
    /// <summary>
    /// Markers of ASCII armored PGP data.
    /// </summary>
    public static class PGPConstStrings
    {
        public const string BeginHeader = "-----BEGIN PGP";
        public const string EndHeader = "-----END PGP";
        public const string EndArmortedBlock = "-----";
    }

    /// <summary>
    /// Kinds of PGP data found in a file or text.
    /// </summary>
    [Flags]
    public enum EPgpType
    {
        Signed = 1,
        Encrypted = 2,
        PublicKeyFile = 4,
        SecretKeyFile = 8,
        SignatureFile = 16,
        RevocationCertificate = 32,
        Compressed = 64,
        UnknownData = 128
    }
}
