/*
 * Shared regular expressions, each built once, for protected header lines, Unix line endings and a
 * key-server comment, plus a lookup from encoding names to Encoding instances.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Belviren.Tools
{
    public static class RegexConstants
    {
        /// <summary>
        /// Matches a line starting with "GNUPG:" or "PW|...|:" together with any following lines
        /// indented by two spaces.
        /// </summary>
        public static readonly Regex ProtectedHeaderPattern = new Regex(@"(?m)(^(GNUPG|PW\|[^|]*\|):([^\n]+)*(\n  ([^\n]+)+?)*\n{0,1})");
        /// <summary>
        /// As above, but the header may be preceded by one space, tab or '|'.
        /// </summary>
        public static readonly Regex ProtectedHeaderPatternForwardReplyMail = new Regex(@"(?m)(^[ |\t]{0,1}(GNUPG|PW\|[^|]*\|):([^\n]+)*(\n  ([^\n]+)+?)*\n{0,1})");
        public static readonly Regex LineEndingUnix = new Regex(@"(?<!\r)\n");
        /// <summary>
        /// Takes the text after "Comment: Hkp: " up to a final ":digits", so "Hkp: host:123" yields
        /// "host".
        /// </summary>
        public static readonly Regex KeysOpenPgpOrg = new Regex(@"(?m)(?<=^[-]+BEGIN PGP PUBLIC KEY BLOCK[-]+\nComment: Hkp: ).*(?=:\d*$)");

        /// <summary>
        /// Names must match exactly and case-sensitively.
        /// </summary>
        public static readonly Dictionary<Regex, Encoding> Encodings = new Dictionary<Regex, Encoding>()
        {
                { new Regex(@"^UTF-8$"), Encoding.UTF8 },
                { new Regex(@"^UTF-16$"), Encoding.Unicode },
                { new Regex(@"^UTF-32$"), Encoding.UTF32 },
        };

        public const string CidHidePrefix = "___hIde_mE___";
    }
}
