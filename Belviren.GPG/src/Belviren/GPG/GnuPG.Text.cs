using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Belviren.GPG
{
    public static partial class GnuPG
    {
        #region result and style types

        /// <summary>
        /// Signature state of data; ordered, everything above NotSigned has a signature.
        /// </summary>
        public enum SignInfo
        {
            NotProccessed,
            NotSigned,
            SignOK,
            SignBad,
            SignUnknown,
            SignElse,
            SignOkOnlyBody,
            /// <summary>The verified input holds encrypted data (006).</summary>
            EncryptedInInput
        }

        /// <summary>
        /// Encryption state of data.
        /// </summary>
        public enum EncryptionInfo
        {
            NotProcessed,
            EncryptionOK,
            EncryptionFailed,
            EncryptionOKOnlyBody,
            /// <summary>Decrypted, but the integrity check (MDC) is missing or wrong (006).</summary>
            MdcMissingOrWrong
        }

        /// <summary>
        /// Details of a verification.
        /// </summary>
        [Flags]
        public enum VerificationInfo
        {
            None = 0,
            SignatureCompletelyInvalid = 1,
            SignatureExpired = 2,
            SignerKeyExpired = 4,
            SignerKeyRevoked = 8,
            ProtectedHeaderError = 16,
            /// <summary>Decrypted without a valid integrity check (006).</summary>
            DecMissingMdc = 32,
            /// <summary>Sender or recipients in the encrypted headers differ from the mail's (006).</summary>
            INFO_CHASED = 64
        }

        /// <summary>
        /// The trust keywords of gpg's status output.
        /// </summary>
        public static class TrustInfo
        {
            public const string Undefined = "TRUST_UNDEFINED";
            public const string NotTrusted = "TRUST_NEVER";
            public const string Marginal = "TRUST_MARGINAL";
            public const string Full = "TRUST_FULLY";
            public const string UltimateTrust = "TRUST_ULTIMATE";
        }

        /// <summary>
        /// How a mail carries PGP data; NoCryptMail for none.
        /// </summary>
        public enum PgpMailType
        {
            NoCryptMail,
            Inline,
            Partitioned,
            MIME,
            AttachmentsOnly,
            /// <summary>PGP/MIME signed: the signature is an attachment beside the body (006).</summary>
            PgpMimeAndOutlookSignature,
            /// <summary>Inline or partitioned PGP body in an attachment (006).</summary>
            PGP_InlineOrPartitionedMSG
        }

        public enum PgpSignatureType
        {
            None,
            Inline
        }

        public enum PgpEncryptionType
        {
            None,
            Inline,
            PgpMime
        }

        /// <summary>
        /// The PGP style of a text: whether and how it is signed and encrypted.
        /// </summary>
        public class PgpEncryptionSignatureInfo
        {
            public PgpSignatureType SignatureType { get; set; }

            public PgpEncryptionType EncryptionType { get; set; }

            public bool IsSigned
            {
                get { return SignatureType != PgpSignatureType.None; }
            }

            public bool IsEncrypted
            {
                get { return EncryptionType != PgpEncryptionType.None; }
            }

            public bool IsEncryptedOrSigned
            {
                get { return IsSigned || IsEncrypted; }
            }
        }

        #endregion

        #region text

        private const string SignedMessageHeader = "-----BEGIN PGP SIGNED MESSAGE-----";
        private const string SignatureHeader = "-----BEGIN PGP SIGNATURE-----";
        private const string SignatureFooter = "-----END PGP SIGNATURE-----";
        private const string MessageHeader = "-----BEGIN PGP MESSAGE-----";
        private const string MessageFooter = "-----END PGP MESSAGE-----";

        // position of a marker in a text, -1 if missing; atLineStart demands it at the start of a line
        private static int FindMarker(string text, string marker, int start, bool atLineStart)
        {
            if (!atLineStart)
                return text.IndexOf(marker, start, StringComparison.Ordinal);
            Match match = new Regex("^[ \\t]*" + Regex.Escape(marker), RegexOptions.Multiline).Match(text, start);
            return match.Success ? match.Index + match.Length - marker.Length : -1;
        }

        /// <summary>
        /// Finds inline PGP blocks in a text: a clear signed block (IsSigned) and, if evalEncryption, an encrypted block.
        /// evalSignatureType also names the kind of the signature; markersAtLineStart only counts markers that start a line.
        /// </summary>
        public static PgpEncryptionSignatureInfo CheckPGPStyleOfText(string text, bool evalSignatureType, bool markersAtLineStart, bool evalEncryption)
        {
            PgpEncryptionSignatureInfo info = new PgpEncryptionSignatureInfo();
            if (string.IsNullOrEmpty(text))
                return info;

            int signed = FindMarker(text, SignedMessageHeader, 0, markersAtLineStart);
            int signature = signed < 0 ? -1 : FindMarker(text, SignatureHeader, signed, markersAtLineStart);
            if (signature > -1 && FindMarker(text, SignatureFooter, signature, markersAtLineStart) > -1)
                info.SignatureType = PgpSignatureType.Inline;
            else if (!evalSignatureType && FindMarker(text, SignatureHeader, 0, markersAtLineStart) > -1)
                info.SignatureType = PgpSignatureType.Inline;

            if (evalEncryption)
            {
                int message = FindMarker(text, MessageHeader, 0, markersAtLineStart);
                if (message > -1 && FindMarker(text, MessageFooter, message, markersAtLineStart) > -1)
                    info.EncryptionType = PgpEncryptionType.Inline;
            }
            return info;
        }

        /// <summary>
        /// The text before and after the clear signed block of a body (the whole body before it if there is none).
        /// </summary>
        public static void SplitBlocksClearTextSignature(string body, out string before, out string after)
        {
            body = body ?? string.Empty;
            int start = body.IndexOf(SignedMessageHeader, StringComparison.Ordinal);
            int end = start < 0 ? -1 : body.IndexOf(SignatureFooter, start, StringComparison.Ordinal);
            if (end < 0)
            {
                before = body;
                after = string.Empty;
                return;
            }
            before = body.Substring(0, start);
            after = body.Substring(end + SignatureFooter.Length);
        }

        /// <summary>
        /// The file name without a trailing .gpg, .asc, .pgp or .sig.
        /// </summary>
        public static string RemoveGpgExtensions(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return fileName;
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".gpg":
                case ".asc":
                case ".pgp":
                case ".sig":
                    return fileName.Substring(0, fileName.Length - 4);
            }
            return fileName;
        }

        #endregion

        #region resources

        private static Dictionary<SignInfo, string> signInfoStrings;
        private static Dictionary<EncryptionInfo, string> encryptionInfoStrings;

        /// <summary>
        /// Loads the texts of the sign and encryption states (again if forced, after a language change).
        /// </summary>
        public static void InitResources(bool forceReload = false)
        {
            if (!forceReload && signInfoStrings != null)
                return;
            signInfoStrings = new Dictionary<SignInfo, string>
            {
                { SignInfo.NotProccessed, Properties.Resources.STR_SIGNINFO_NOTSIGNED },
                { SignInfo.NotSigned, Properties.Resources.STR_SIGNINFO_NOTSIGNED },
                { SignInfo.SignOK, Properties.Resources.STR_SIGNINFO_SIGNOK },
                { SignInfo.SignBad, Properties.Resources.STR_SIGNINFO_SIGNBAD },
                { SignInfo.SignUnknown, Properties.Resources.STR_SIGNINFO_SIGNUNKNOWN },
                { SignInfo.SignElse, Properties.Resources.STR_SIGNINFO_SIGELSE },
                { SignInfo.SignOkOnlyBody, Properties.Resources.STR_SIGNINFO_EvaluateSignedPartOfMessage }
            };
            encryptionInfoStrings = new Dictionary<EncryptionInfo, string>
            {
                { EncryptionInfo.NotProcessed, Properties.Resources.STR_ENCINFO_NOTENCRYPTED },
                { EncryptionInfo.EncryptionOK, Properties.Resources.STR_ENCINFO_ENCRYPTIONOK },
                { EncryptionInfo.EncryptionFailed, Properties.Resources.STR_ENCINFO_ENCRYPTIONFAILED },
                { EncryptionInfo.EncryptionOKOnlyBody, Properties.Resources.STR_ENCINFO_IncompleteEncryption }
            };
        }

        public static string SignInfoString(SignInfo info)
        {
            InitResources();
            return signInfoStrings[info];
        }

        public static string EncryptionInfoString(EncryptionInfo info)
        {
            InitResources();
            return encryptionInfoStrings[info];
        }

        #endregion
    }
}
