/*
 * Declares a generic handler receiving a typed wrapper and one untyped item.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate void WrapperEventHandlerWithItem<WType> (WType wrapper, object item) where WType:ItemEventWrapper;
}
