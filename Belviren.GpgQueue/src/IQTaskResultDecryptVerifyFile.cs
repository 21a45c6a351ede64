/*
 * Decrypt-or-verify result that also carries two file names.
 */
namespace Belviren.GpgQueue
{
    public interface IQTaskResultDecryptVerifyFile : IQTaskResultDecryptVerify
    {
        string RealFilename { get; set; }

        string Filename { get; set; }
    }
}
