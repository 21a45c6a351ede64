/*
 * Declares a handler that receives only an ItemEvents10EventWrapper and returns nothing.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate void ItemEvents10Handler (ItemEvents10EventWrapper wrapper);
}
