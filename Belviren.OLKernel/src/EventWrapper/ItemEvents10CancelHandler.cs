/*
 * Declares a handler taking an ItemEvents10EventWrapper and a writable ref Cancel flag.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate void ItemEvents10CancelHandler (ItemEvents10EventWrapper wrapper, ref bool Cancel);
}
