/*
 * Declares a generic handler receiving a typed wrapper and an Outlook Attachment.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public delegate void WrapperEventHandlerWithAttachment<WType> (WType wrapper, Microsoft.Office.Interop.Outlook.Attachment item) where WType: ItemEventWrapper;
}
