/*
 * Declares a handler receiving an ItemEvents10EventWrapper plus one untyped item argument.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate void ItemEvents10HandlerWithItem (ItemEvents10EventWrapper wrapper, object item);
}
