/*
 * Declares a generic handler taking a wrapper, an Outlook Attachment and ref Cancel.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate void WrapperCancelEventHandlerWithAttachment<WType> (WType wrapper, Microsoft.Office.Interop.Outlook.Attachment item, ref bool Cancel) where WType: ItemEventWrapper;
}
