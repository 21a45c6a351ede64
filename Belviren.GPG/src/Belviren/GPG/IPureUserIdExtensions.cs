namespace Belviren.GPG
{
    public static class IPureUserIdExtensions
    {
        /// <summary>
        /// The lower case mail address of a user id "Name (Comment) &lt;address&gt;", or the whole value if it is an address.
        /// </summary>
        public static string MailAddress(this IPureUserID userId)
        {
            string value = userId?.Value;
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            int start = value.LastIndexOf('<');
            int end = value.LastIndexOf('>');
            if (start > -1 && end > start)
                value = value.Substring(start + 1, end - start - 1);
            value = value.Trim();
            return value.Contains("@") ? value.ToLower() : string.Empty;
        }
    }
}
