/*
 * Two ways a signature can be produced: clear-signed or detached.
 */
namespace Belviren.GpgQueue
{
    public enum QTaskSignatureType
    {
        ClearSigned = 0,
        Detached = 1,
    }
}
