/*
 * Holds fixed values for the crypto engine: the default Outlook message class, messages for
 * failing to attach the sender's own public key, and PGP armour header lines.
 */
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OutlookCommon;

namespace Belviren.OLCryptoEngine
{
    internal static class Constants
    {
        public const string OutlookStandardMessageClass = GupOutlookCommon.cMessageClass_Default;
    }

    internal static class StringConstants
    {
        public const string STR_SENDOPTIONS_WANTED_PUBLICKEY_MISSING_SKEY = "The own public key should be attached, but no sender key is set.";
        public const string STR_SENDOPTIONS_WANTED_PUBLICKEY_MISSING_EXPORT = "The own public key should be attached, but it could not be exported.";
        public const string STR_SENDOPTIONS_WANTED_PUBLICKEY_FAILED = "The own public key could not be attached.";
    }

    internal static class Strings
    {
        /// <summary>
        /// Despite its name, the pattern matches one whitespace character of any kind, including
        /// tabs and line breaks.
        /// </summary>
        public const string RE_JUST_SPACES = @"\s";
        public const string STR_PGPASCII_HDR7 = "-----BEGIN PGP SIGNED MESSAGE-----";
        public const string STR_PGPASCII_HDR7_2 = "-----BEGIN PGP MESSAGE-----";
        public const string cNoKey = ResolvedRecipient.cNoKey;
        /// <summary>
        /// This is readonly rather than const because Environment.NewLine is only known at run
        /// time.
        /// </summary>
        public static readonly string cNewLine = System.Environment.NewLine;
    }
}
