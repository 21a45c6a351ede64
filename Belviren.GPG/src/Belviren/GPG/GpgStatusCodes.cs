namespace Belviren.GPG
{
    /// <summary>
    /// Keywords of the lines gpg writes to its --status-file (also used in regular expressions).
    /// </summary>
    public static class GpgStatusCodes
    {
        public const string ERRSIG = "ERRSIG";
        public const string GOODSIG = "GOODSIG";
        public const string VALIDSIG = "VALIDSIG";
        public const string BADSIG = "BADSIG";
        public const string INVALIDSIG = "INVALIDSIG";
        /// <summary>
        /// Follows BADSIG in a pattern; the group holds the first value of the line.
        /// </summary>
        public const string IGNORE_BADSIG = @"(\S+)";
        public const string NO_PUBKEY = "NO_PUBKEY";
        public const string EXPSIG = "EXPSIG";
        public const string EXPKEYSIG = "EXPKEYSIG";
        public const string REVKEYSIG = "REVKEYSIG";
    }
}
