/*
 * Wraps BeforeAttachmentWriteToTempFile and passes the attachment as the item; eDontRemove keeps
 * it hooked for every attachment written.
 */
namespace Belviren.OLKernel.EventWrapper
{
    public class MailBeforeAttachmentWriteToTempFile : ItemEvents10EventWrapperCancelWithItem
    {
        public MailBeforeAttachmentWriteToTempFile(global::Microsoft.Office.Interop.Outlook.ItemEvents_10_Event item, ItemEvents10CancelHandlerWithItem evHandler) :
            base(item,
                 evHandler,
                 EventFactory.ERemoveEvent.eDontRemove)
        {
        }
    }
}
