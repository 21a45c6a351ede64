/*
 * Declares a generic handler receiving a typed wrapper and returning a bool result.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate bool WrapperEventHandlerBool<WType> (WType wrapper) where WType:ItemEventWrapper;
}
