/*
 * Encrypt-or-sign result that judges success from its encryption and signing outcomes and can wrap
 * its output as a PGP/MIME message. The task counts as succeeded only when the base result
 * succeeds and at least one crypto outcome is present with none left unprocessed. A signing
 * outcome nested in the encryption outcome takes precedence over one set directly. MoreInfo gives
 * the encryption summary when there is an encryption outcome and the signing summary otherwise.
 */
using System.IO;
using System.Text;
using Belviren.GPG;
using MimeKit;

namespace Belviren.GpgQueue
{
    public class QTaskResultEncryptSign : QTaskResult, IQTaskResultEncryptSign
    {
        StatusEvaluator.SignResult SignResultInner;
        StatusEvaluator.EncryptionResult EncryptResultInner;

        public QTaskResultEncryptSign() : base() { }
        public QTaskResultEncryptSign(IQTaskResult result) : base(result) { }

        public override bool TaskSucceeded
        {
            get
            {
                return base.TaskSucceeded && CryptoOperationOK;
            }
        }

        /// <summary>
        /// Determines whether CryptoOperation is OK (eg Signing or Encryption was OK)
        /// </summary>
        /// <returns>
        ///   <c>true</c> if EncryptionStatus or SignStatus is not info; otherwise, <c>false</c>.
        /// </returns>
        public bool CryptoOperationOK
        {
            get
            {
                bool bEncryptYes = EncryptResult != null;
                // Because of the SignResult getter, when an encryption outcome exists this checks
                // the signing outcome nested in it, not the one assigned directly.
                bool bSignYes = SignResult != null;

                // no crypto operation
                if (!bEncryptYes && !bSignYes)
                {
                    return false;
                }
                //Enctyption Yes? -> OK?
                bool bEncyrptOk = bEncryptYes && !(EncryptResult.EncryptionInfo == GnuPG.EncryptionInfo.NotProcessed);
                // Sign Yes? -> OK?
                bool bSignOk = bSignYes && !(SignResult.SignInfo == GnuPG.SignInfo.NotProccessed);

                // An absent outcome passes and a present one must not be NotProcessed. With
                // encryption processed and no signing outcome this is (false || true) && (true ||
                // false), which is true.
                return (!bEncryptYes || bEncyrptOk) && (!bSignYes || bSignOk);
            }
        }

        public StatusEvaluator.EncryptionResult EncryptResult
        {
            get
            {
                return EncryptResultInner;
            }
            set
            {
                EncryptResultInner = value;
            }
        }

        public StatusEvaluator.SignResult SignResult
        {
            get
            {
                // While an encryption outcome exists, any value assigned through the setter is
                // hidden; it shows again only once EncryptResult is set to null.
                if (EncryptResult != null) return EncryptResult.SignResult;

                return SignResultInner;
            }
            set
            {
                SignResultInner = value;
            }
        }

        /// <summary>
        /// The PGP/MIME message (RFC 3156) around the encrypted output: multipart/encrypted with the version part and the encrypted data.
        /// </summary>
        public MimeMessage GetMimeMessage()
        {
            // The version part must come first and the encrypted data second in the multipart, so
            // the order of the two parts in the initializer matters.
            var version = new MimePart("application", "pgp-encrypted") { Content = new MimeContent(new MemoryStream(Encoding.ASCII.GetBytes("Version: 1\r\n"))) };
            // The data part reads from OutputData itself, so that stream must still be open when
            // the message is written out.
            var data = new MimePart("application", "octet-stream") { FileName = "encrypted.asc", Content = new MimeContent(OutputData) };
            var encrypted = new Multipart("encrypted") { version, data };
            // Adds the protocol parameter to the Content-Type header, which a multipart/encrypted
            // body needs in order to name its encryption scheme.
            encrypted.ContentType.Parameters.Add("protocol", "application/pgp-encrypted");
            var message = new MimeMessage();
            message.Headers.Clear(); // the mail's own headers stay Outlook's
            message.Body = encrypted;
            return message;
        }

        public string MoreInfo
        {
            get
            {
                if (EncryptResult != null)
                {
                    return StatusEvaluator.GetEvaluatedStringAfterEncrypt(EncryptResult);
                }
                else
                {
                    return StatusEvaluator.GetEvaluatedStringAfterSign(SignResult,false);
                }

            }
        }
    }
}
