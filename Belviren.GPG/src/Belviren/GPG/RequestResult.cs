namespace Belviren.GPG
{
    /// <summary>
    /// A Class to convert/wrap 'TransferResultCode' into a simpler .Net-based class
    /// </summary>
    public class RequestResult
    {
        /// <summary>
        /// Constructor with pre-initialization
        /// </summary>
        /// <param name="resultCode"></param>
        /// <param name="content"></param>
        public RequestResult(KSync.TransferResultCode resultCode, string content = "")
        {
            ResultCode = resultCode;
            SetContent(content);
        }

        /// <summary>
        /// Property returns the Content associated with the object's result code
        /// </summary>
        public string Content { get; private set; }
        /// <summary>
        /// Method for setting the object's content
        /// </summary>
        /// <param name="content"></param>
        private void SetContent(string content)
        {
            Content = content;
        }

        /// <summary>
        /// Propety encapsulating the 'outstanding' ResultCode that may be retrieved by other objects/packages
        /// </summary>
        public KSync.TransferResultCode ResultCode { get; set; }
    }
}
