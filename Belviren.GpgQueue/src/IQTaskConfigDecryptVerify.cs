/*
 * Options for a decrypt-or-verify task: key retrieval, MDC errors and passphrase.
 */
namespace Belviren.GpgQueue
{
    public interface IQTaskConfigDecryptVerify
    {
        bool NoAutoKeyRetrieve { get; set; }

        bool IgnoreMdcError { get; set; }

        string Passphrase { get; set; }
    }
}
