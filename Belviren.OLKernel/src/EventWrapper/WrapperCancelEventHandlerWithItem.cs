/*
 * Declares a generic handler taking a typed wrapper, an untyped item and ref Cancel.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate void WrapperCancelEventHandlerWithItem<WType> (WType wrapper, object item, ref bool Cancel) where WType:ItemEventWrapper;
}
