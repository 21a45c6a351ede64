/*
 * Encrypt-or-sign result that also carries an output file name.
 */
namespace Belviren.GpgQueue
{
    public interface IQTaskResultEncryptSignFile : IQTaskResultEncryptSign
    {
        string Filename { get; set; }
    }
}
