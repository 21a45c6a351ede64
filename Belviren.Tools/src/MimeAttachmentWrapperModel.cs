/*
 * Marks a MIME entity wrapper as an attachment; it adds nothing to its base.
 */
namespace Belviren.Tools
{
    public class MimeAttachmentWrapperModel : MimeEntityWrapperModel
    {
        public MimeAttachmentWrapperModel()
        {

        }

    }
}
