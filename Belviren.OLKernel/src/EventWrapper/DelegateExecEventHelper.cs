/*
 * Declares a parameterless callback type that returns nothing.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate void DelegateExecEventHelper ();
}
