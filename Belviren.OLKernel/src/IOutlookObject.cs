/*
 * Declares a settable raw COM object paired with a read-only integer class code.
 */
namespace Belviren.OLKernel
{
    public interface IOutlookObject
    {
        object ComObj { get; set; }

        int OlClass { get; }
    }
}
