/*
 * Works out which kind of PGP mail the current Outlook item is and returns that kind together with
 * its encryption and signature details. CheckPGPStyleOfMailItem first looks for an empty body that
 * has both a PGP/MIME encrypted attachment and a PGP/MIME signature attachment. If it does not
 * find them, it runs GnuPG.CheckPGPStyleOfText on the body, and for HTML mails it runs the check
 * again on a plain-text version of the body. It then uses each attachment's
 * CryptoProcessorAttachment to pick partitioned, MIME or inline. Every check reads the one mail
 * item layer passed to the constructor, and the first attachment check can also retag an
 * attachment.
 */
using Belviren.GPG;
using static Belviren.GPG.GnuPG;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Linq;


namespace Belviren.OLCryptoEngine
{
    public class PgpStyleReviewService : IPgpStyleReviewService
    {

        #region Fields (1) 

        /// <summary>
        /// Mail item set by the constructor; every check reads its body, body format and
        /// attachments.
        /// </summary>
        private IMailItemLayer mailItemLayer;

        #endregion Fields 

        #region Constructors (1) 
        public PgpStyleReviewService(IMailItemLayer miLayer)
        {
            this.mailItemLayer = miLayer;

        }


        #endregion Constructors 


        #region Additional Constants (1) 

        /// <summary>
        /// One encrypted part plus one signature part; with fewer attachments than this, the
        /// PGP/MIME check returns false without looking at any attachment.
        /// </summary>
        public const int ExpectedNumberPgpMimeAttachments = 2;

        #endregion Additional Constants 


        #region Methods (6) 
        // Public Methods (2) 
        public PgpMailInfo CheckPGPStyleOfMailItem()
        {
            using (new GupAutoLoggerTimeStamp(string.Empty, string.Empty))
            {
                var result = new PgpMailInfo();
                string plainText = string.Empty;

                //determine if an PGP MIME encrypted mail
                if (string.IsNullOrWhiteSpace(this.mailItemLayer.Body)
                    && HasAttachmentsStateForPgpMimeEncryptionAndVerifyAttachments())
                {
                    //found PGP Mime encryption and signature attachments
                    result.MailType = PgpMailType.PgpMimeAndOutlookSignature;
                    // Only EncryptionType is set here, and the text check of the body is skipped
                    // entirely.
                    result.EncSigInfo = new PgpEncryptionSignatureInfo
                                        {
                                            EncryptionType = PgpEncryptionType.PgpMime
                                        };
                    return result;
                }

                // get the String on which the test on PGP should be processed
                // (-style-signature and/or style-encryption)
                plainText = this.mailItemLayer.Body;

                // check if Style-Signature and/or Style-Encryption
                // of the plainText with Body-Attribute und Datencontainer
                result.EncSigInfo = GnuPG.CheckPGPStyleOfText(plainText, true, false, true);
                //on a hit in an HTML mail check again with the plaintext taken from the HTML body
                if ((this.mailItemLayer.BodyFormat == OlBodyFormat.olFormatHTML)
                    && (result.EncSigInfo.IsEncrypted || result.EncSigInfo.IsSigned))
                {
                    // The second check replaces the first result, so if the plain-text version has
                    // no PGP markers, both flags end up false and the mail goes to the
                    // attachment-only branch below.
                    plainText = GetHtmlMailBodyAsPlaintext();
                    result.EncSigInfo = GnuPG.CheckPGPStyleOfText(plainText, true, false, true);
                }

                //set enum
                if (result.EncSigInfo.IsEncrypted
                    || result.EncSigInfo.IsSigned)
                {
                    // inline
                    if (IsPgpPartitionedMail())
                    {
                        // A partitioned attachment takes priority, even when the body text is
                        // encrypted.
                        result.MailType = PgpMailType.Partitioned;
                    }
                    else if ((!result.EncSigInfo.IsEncrypted)
                             && HasOneOrMoreEncryptedAttachments)
                    {
                        // A signed but unencrypted body with at least one MIME-encrypted
                        // attachment counts as MIME.
                        result.MailType = PgpMailType.MIME;
                    }
                    else
                    {
                        result.MailType = PgpMailType.Inline;
                    }
                }
                else // PGPmime
                {
                    // No PGP text was found in the body, so only the attachments decide; if
                    // neither test matches, MailType keeps whatever value PgpMailInfo gives it by
                    // default.
                    if (HasOneOrMoreEncryptedAttachments)
                    {
                        result.MailType = PgpMailType.MIME;
                    }
                    else if (HasExcactlyOneSignatureAttachment)
                    {
                        result.MailType = PgpMailType.PgpMimeAndOutlookSignature;
                        // The text-check result is thrown away and only SignatureType Inline is
                        // kept.
                        result.EncSigInfo = new PgpEncryptionSignatureInfo
                                            {
                                                SignatureType = PgpSignatureType.Inline
                                            };
                    }
                }

                // second level of PGP decode
                if (result.MailType == PgpMailType.MIME)
                {
                    // Every MIME result is rewritten as PGP/MIME encryption, keeping the
                    // SignatureType from whichever info was set before.
                    result.EncSigInfo = new PgpEncryptionSignatureInfo
                                        {
                                            EncryptionType = PgpEncryptionType.PgpMime,
                                            SignatureType = result.EncSigInfo.SignatureType
                                        };
                }

                return result;
            }
        }


        private bool HasAttachmentsStateForPgpMimeEncryptionAndVerifyAttachments()
        {
            //both attachements states PGP mime must exist
            int index = -1;
            int signIndex = -1;
            // Counts the attachments once; each ElementAt(i) below walks the sequence again to
            // reach attachment i.
            int attachmentCnt = this.mailItemLayer.Attachments.Count();
            if (attachmentCnt < PgpStyleReviewService.ExpectedNumberPgpMimeAttachments)
            {
                return false;
            }

            for (int i = 0; i < attachmentCnt; i++)
            {
                var attachment
                    = this.mailItemLayer.Attachments.ElementAt(i);
                // Because of the else-if, an attachment marked encrypted is never tested as a
                // signature; if several attachments match, the last index wins.
                if (attachment.GetItemProcessor<CryptoProcessorAttachment>(true).IsPgpMimeEncryptedAttachment)
                {
                    index = i;
                }
                else if (attachment.GetItemProcessor<CryptoProcessorAttachment>(true).IsPgpMimeSignatureAttachment)
                {
                    signIndex = i;
                }
            }

            // Both indices are only set to values above -1 on different loop passes, so both being
            // found means two separate attachments.
            if ((index != signIndex)
                && (index > -1)
                && (signIndex > -1))
            {
                // Side effect of what looks like a query: the encrypted attachment is tagged as
                // crypto transport before the result is returned.
                mailItemLayer.Attachments.ElementAt(index).GetItemProcessor<CryptoProcessorAttachment>(true)
                    .SetAttType(EAttachmentTyp.eCryptoTransport);
            }

            return (index != signIndex)
                   && (index > -1)
                   && (signIndex > -1);
        }

        private string GetHtmlMailBodyAsPlaintext()
        {
            using (new GupAutomaticLogger())
            {
                string textInHtmlItem = null;

                // For a non-HTML mail, the plain-format body is returned directly and skips the
                // empty-string fallback at the end.
                if (this.mailItemLayer.BodyFormat != OlBodyFormat.olFormatHTML)
                {
                    textInHtmlItem =
                        this.mailItemLayer.BodyOfFormat(
                            OlBodyFormat.olFormatPlain);
                    return textInHtmlItem;
                }
                var plainText
                    = this.mailItemLayer.BodyOfFormat(
                        OlBodyFormat.olFormatHTML);
                // An HTML body that is null or contains an RTF header falls through to
                // GetPlainTextForHtmlItems instead of being trimmed.
                if ((plainText != null)
                    && (!plainText.Contains(@"{\rtf")))
                {
                    textInHtmlItem = plainText.Trim();
                }
                else
                {
                    string htmlPlainText = null;
            
                    htmlPlainText = this.mailItemLayer.GetPlainTextForHtmlItems();
                    if ((htmlPlainText != null))
                    {
                        textInHtmlItem = htmlPlainText;
                    }
               }

                // A null from both sources becomes an empty string for the text check.
                return textInHtmlItem ?? string.Empty;
            }
        }

        public bool IsPgpPartitionedMail()
        {
            // True as soon as one attachment's processor reports a partitioned PGP part.
            return this.mailItemLayer.Attachments.Any(a =>
                a.GetItemProcessor<CryptoProcessorAttachment>(true).IsPartitionedPgpAttachment);
        }

        // Properties (2) 
        public bool HasOneOrMoreEncryptedAttachments
        {
            get
            {
                // True if at least one attachment's processor reports MIME encryption; this is
                // false when there are no attachments.
                return
                    this.mailItemLayer.Attachments.Any(a =>
                        a.GetItemProcessor<CryptoProcessorAttachment>(true).MIMEEncryptedAttachment);
            }
        }

        public bool HasExcactlyOneSignatureAttachment
        {
            get
            {
                // Exactly one is needed: zero or two signature attachments both give false.
                return 1 == this.mailItemLayer.Attachments.Count(a =>
                           a.GetItemProcessor<CryptoProcessorAttachment>(true).IsPgpMimeSignatureAttachment);
            }
        }


        #endregion Methods 
    }
}
