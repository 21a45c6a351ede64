/*
 * Checks the PGP style of a mail item and returns it as PgpMailInfo.
 */
namespace Belviren.OLCryptoEngine
{
    using Belviren.GPG;

    public interface IPgpStyleReviewService
    {
        PgpMailInfo CheckPGPStyleOfMailItem();
    }
}
