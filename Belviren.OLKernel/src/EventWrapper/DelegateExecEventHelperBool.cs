/*
 * Declares a parameterless callback type whose result is a bool.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate bool DelegateExecEventHelperBool ();
}
