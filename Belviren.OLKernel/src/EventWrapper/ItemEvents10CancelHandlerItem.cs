/*
 * Declares a handler taking an ItemEvents10EventWrapper, an untyped item and ref Cancel.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate void ItemEvents10CancelHandlerWithItem (ItemEvents10EventWrapper wrapper, object item, ref bool Cancel);
}
