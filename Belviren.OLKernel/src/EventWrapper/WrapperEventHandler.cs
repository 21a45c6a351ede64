/*
 * Declares a generic handler receiving only a wrapper constrained to ItemEventWrapper.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate void WrapperEventHandler<WType> (WType wrapper) where WType:ItemEventWrapper;
}
