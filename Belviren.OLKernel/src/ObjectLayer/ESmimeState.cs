/*
 * Declares bit flags where EncryptedSigned is Encrypted | Signed, value 3, so each bit can be
 * tested separately.
 */
namespace Belviren.OLKernel.ObjectLayer
{
    [System.Flags]
    public enum ESmimeState
    {
        NoSMime = 0,
        Encrypted = 1,
        Signed = 2,
        EncryptedSigned = Encrypted | Signed
    }
}
