/*
 * File name parts of exported mails.
 */
namespace Belviren.GPG4O.Main
{
    public static class FileFormats
    {
        public const string MsgFileExtension = ".msg";
        public const string PgpFileExtension = ".pgp";
        public const string HtmlFileExtension = ".html";

        /// <summary>
        /// Marks a file name shortened to fit the path length limit.
        /// </summary>
        public const string ShortenedFilenameInfix = "~";
    }
}
