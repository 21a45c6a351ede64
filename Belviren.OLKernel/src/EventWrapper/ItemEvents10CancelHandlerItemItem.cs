namespace Belviren.OLKernel.EventWrapper
{
    /// <summary>
    /// Method for ItemEvents_10CancelHandlerItemItem-Handler
    /// </summary>
    public delegate void ItemEvents10CancelHandlerWithItemItem (ItemEvents10EventWrapper wrapper, object Item, object Item2, ref bool Cancel);
}
