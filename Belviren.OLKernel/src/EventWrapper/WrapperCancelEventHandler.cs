/*
 * Declares a generic handler taking a typed ItemEventWrapper and a ref Cancel.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate void WrapperCancelEventHandler<WType> (WType wrapper, ref bool Cancel) where WType:ItemEventWrapper;
}
