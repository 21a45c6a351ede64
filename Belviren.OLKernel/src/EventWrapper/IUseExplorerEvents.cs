/*
 * Declares something that exposes an Outlook Explorer object for event use.
 */
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.EventWrapper
{
    public interface IUseExplorerEvents
    {
        Outlook::Explorer Explorer { get; }
    }
}
