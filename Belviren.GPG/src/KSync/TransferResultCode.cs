/*
 * Base for transfer outcomes, each reporting its result as an integer error code.
 */
namespace KSync;

public abstract class TransferResultCode
{
    public abstract int GetErrorCode();
}
