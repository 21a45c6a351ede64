/*
 * MIME entity wrapper for a body part, adding only an IsTextPart flag that callers set; nothing
 * here derives it.
 */
namespace Belviren.Tools
{
    public class MimeBodyPartWrapperModel : MimeEntityWrapperModel
    {
        private bool _IsTextPart;

        public MimeBodyPartWrapperModel()
        {

        }

        public bool IsTextPart
        {
            get
            {
                return _IsTextPart;
            }

            set
            {
                _IsTextPart = value;
            }
        }
    }

}
