/*
 * File names proposed when keys or revocation certificates are saved: the long key id for a
 * public key, the fingerprint marked as secret for a key pair's export, the fingerprint with the
 * revocation extension for a revocation certificate.
 */
using Belviren.GPG;

internal static class GupGpgCommon
{
    internal enum EFilenameTypeForExport
    {
        Keyid,
        FingerprintWithSecInfo,
        RevocationCertificate
    }

    internal static string FilenameForKeyExport(PrimaryKey key, EFilenameTypeForExport type)
    {
        switch (type)
        {
            case EFilenameTypeForExport.FingerprintWithSecInfo:
                return key.Fingerprint + "_SECRET.asc";
            case EFilenameTypeForExport.RevocationCertificate:
                return key.Fingerprint + ".rev";
            default:
                return "0x" + key.LongKeyID + ".asc";
        }
    }
}
