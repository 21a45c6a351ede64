/*
 * Kind of a row of the identities tree: a user id, the group of its resolved signatures, one
 * signature, the group of unresolved signer ids, or one unresolved signature.
 */
namespace Belviren.KeyManagement
{
    internal enum EIdentityTagType
    {
        None,
        UserID,
        Identities,
        Signature,
        UnresolvedIdentities,
        UnresolvedSignature
    }
}
