/*
 * Builds and takes apart MIME messages for the mail crypto processor and maps GPG results back
 * onto Outlook items. BuildMimeMessage turns the item's bodies and attachments into a MimeKit
 * message for encryption, while CreatePgpMimeEnvelope and CreateSignedMultipart wrap content and a
 * signature into multiparts. On the receiving side, LoadMessageContent either refreshes the body
 * of a separate Outlook layer or, when the item is its own construction layer, reads the decrypted
 * MIME file in ProcessMimeFile. That method adds decoded parts and decrypted attachments, applies
 * an encrypted subject, flags header mismatches and writes the body. The remaining helpers
 * decrypt, verify and re-insert attachments, reading results from FinalCryptoResult and from each
 * attachment's CryptoProcessorAttachment.
 */
#pragma warning disable ES0002
#pragma warning disable EA0000
#pragma warning disable ES0006
#pragma warning disable HAA0101
#pragma warning disable HAA0303
#pragma warning disable HAA0401
#pragma warning disable HAA0404
#pragma warning disable HAA0502
#pragma warning disable HAA0505
#pragma warning disable HAA0601

using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Belviren.OLKernel.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.GpgQueue;
using Belviren.GPG;
using Belviren.Tools;
using Belviren.Tools.Logging;
using CGnuPG = Belviren.GPG.GnuPG;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public partial class CryptoProcessorMail : IItemRestoreProcessor, ICryptoProcessorMail
    {
        private bool IsSignedByUnknownKey(bool? decryptresult)
        {
            var result = FinalCryptoResult as IQTaskResultDecryptVerify;
            if (result != null)
            {
                // A null decryptresult skips the decryption check. True requires that no
                // DecryptionResult exists, as for a message that is only signed. False requires a
                // DecryptionResult that reports success.
                bool decryptionSuccessfully = decryptresult == null
                                              || (decryptresult.Value && result.DecryptionResult == null)
                                              || (!decryptresult.Value && result.DecryptionResult != null && result.DecryptionResult.DecryptionSuccessfully);
                if (decryptionSuccessfully && result.VerifyResult != null)
                {
                    // Compares the numeric value of the status enum, and also requires that no key
                    // object was found for the signer while a long key id is known.
                    if (((int)result.VerifyResult.SignatureStatus >= 2) &&
                        result.VerifyResult.SignatureCreatedByKey == null &&
                        !string.IsNullOrEmpty(result.VerifyResult.SignatureCreatedByLongKeyId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Plain-text mode puts every attachment, including ones with a content id, into
        /// Attachments; otherwise attachments with a content id become linked resources for the
        /// HTML body.
        /// </summary>
        private MimeKit.MimeMessage BuildMimeMessage(Encoding newMessageBodyEncoding, bool plainText)
        {
            GupAutomaticLogger logger = new GupAutomaticLogger();
            MimeKit.MimeMessage mm;
            MimeKit.BodyBuilder builder = new MimeKit.BodyBuilder();
            AttachmentLayer attachment;
            string fileName;
            string contentId;
            string contentType;
            MimeKit.MimeEntity bodypart;
            MimeKit.MimeMessage res;
            try
            {
                mm = new MimeKit.MimeMessage();
                mm.Subject = _miLayer.Subject;
                builder.TextBody = _miLayer.Body;
                // TextBody is always set, so for an HTML item both bodies are present and
                // BodyBuilder produces a multipart/alternative.
                if ((_miLayer.BodyFormat == OlBodyFormat.olFormatHTML) && !plainText)
                {
                    builder.HtmlBody = _miLayer.HTMLBody;
                }
                // add all attachments
                foreach (var att in _miLayer.Attachments)
                {
                    attachment = (AttachmentLayer)att;
                    fileName = attachment.FileName;
                    contentId = attachment.ContentId;
                    contentType = (attachment.GetMapiProperty(MAPI_TAGS.PR_ATTACH_MIME_TAG, 0) as string);
                    if (string.IsNullOrEmpty(contentId) || plainText)
                    {
                        // When the stored MIME tag does not parse as a content type, the overload
                        // without a type lets MimeKit choose the type from the file name.
                        if (MimeKit.ContentType.TryParse(contentType, out MimeKit.ContentType mimeType))
                        {
                            bodypart = builder.Attachments.Add(fileName, attachment.Data, mimeType);
                        }
                        else
                        {
                            bodypart = builder.Attachments.Add(fileName, attachment.Data);
                        }
                    }
                    else
                    {
                        if (MimeKit.ContentType.TryParse(contentType, out MimeKit.ContentType mimeType))
                        {
                            bodypart = builder.LinkedResources.Add(fileName, attachment.Data, mimeType);
                        }
                        else
                        {
                            bodypart = builder.LinkedResources.Add(fileName, attachment.Data);
                        }
                        // The part keeps the Outlook content id so that cid references in the HTML
                        // body still resolve to it.
                        bodypart.ContentId = contentId;
                    }
                    // RFC 2231 filename parameters on both headers are switched to RFC 2047
                    // encoding, so non-ASCII names are written as encoded words.
                    if (bodypart.ContentType.Parameters.TryGetValue(XBodyPartHeadersParser.ParameterNameFilenameRFC2231, out MimeKit.Parameter filenameParameter))
                    {
                        filenameParameter.EncodingMethod = MimeKit.ParameterEncodingMethod.Rfc2047;
                    }
                    if (bodypart.ContentDisposition.Parameters.TryGetValue(XBodyPartHeadersParser.ParameterNameFilenameRFC2231, out MimeKit.Parameter dispositionFileNameParameter))
                    {
                        dispositionFileNameParameter.EncodingMethod = MimeKit.ParameterEncodingMethod.Rfc2047;
                    }
                }
                // set message body 
                mm.Body = builder.ToMessageBody();
                // BodyParts yields every leaf part, so any plain or HTML TextPart is switched to
                // quoted-printable, including a text attachment and not only the bodies.
                foreach (var bodypart1 in mm.BodyParts)
                {
                    if (!(bodypart1 is MimeKit.TextPart textBody)) continue;
                    if (textBody.IsHtml || textBody.IsPlain)
                    {
                        textBody.ContentTransferEncoding = MimeKit.ContentEncoding.QuotedPrintable;
                    }
                }
                res = mm;
            }
            finally
            {
                logger.Dispose();
            }
            return res;
        }

        /// <summary>
        /// construa a new mimeStream
        ///  "This is an S/MIME signed message".
        ///  application/pkcs7-signature; name=smime.p7s; smime-type=signed-data
        /// "attachment; filename=smime.p7s"
        /// </summary>
        private MimeKit.MimeMessage CreatePgpMimeEnvelope(string filename, Stream signature)
        {
            GupAutomaticLogger logger = new GupAutomaticLogger();
            try
            {
                //msg 1 text plain
                MimeKit.MimePart textpart = new MimeKit.MimePart("text", "plain");
                // The fixed explanatory text is ASCII and labelled 7bit, so it needs no further
                // encoding.
                textpart.Content = new MimeKit.MimeContent(new MemoryStream(Encoding.ASCII.GetBytes("This is an S/MIME signed message")), MimeKit.ContentEncoding.Default);
                textpart.Headers.Add("Content-Transfer-Encoding", "7bit");
                //signature
                MimeKit.MimePart signaturePart = new MimeKit.MimePart(string.Format("application/pkcs7-signature; name=\"{0}\"; smime-type=signed-data", filename));
                // The caller must pass a MemoryStream, because the as-cast yields null for any
                // other stream type.
                signaturePart.Content = new MimeKit.MimeContent(signature as MemoryStream, MimeKit.ContentEncoding.Default);
                signaturePart.ContentDisposition = MimeKit.ContentDisposition.Parse("attachment; filename=smime.p7s");
                signaturePart.Headers.Add("Content-Transfer-Encoding", "base64");
                // MimeKit's FileName setter writes the disposition filename and the content-type
                // name, so the given name replaces smime.p7s parsed just above.
                signaturePart.FileName = filename; //or smime.p7s
                // The text part comes first and the signature second inside a multipart/mixed
                // body.
                MimeKit.Multipart mp = new MimeKit.Multipart("mixed");
                mp.Add(textpart);
                mp.Add(signaturePart);
                return new MimeKit.MimeMessage { Body = mp };
            }
            finally
            {
                logger.Dispose();
            }
        }

        private static void SetContentTypeBase(MimeKit.Multipart bp, string newContent)
        {
            // Keeps the existing boundary except its first two characters, which are replaced by
            // newContent; for example, a boundary "=-abc123" with "multipart/" becomes
            // "multipart/abc123". The boundary must already exist and be at least two characters
            // long.
            bp.ContentType.Parameters[XBodyPartHeadersParser.ParameterNameBoundary] = newContent + bp.ContentType.Parameters[XBodyPartHeadersParser.ParameterNameBoundary].Substring(2);
        }

        private static MimeKit.Multipart CreateSignedMultipart(MimeKit.MimeEntity content, MimeKit.MimePart signaturePart, SignatureAlgorithm mic)
        {
            GupAutomaticLogger logger = new GupAutomaticLogger();
            try
            {
                // micalg is the enum member's name in lower case after "pgp-", so a member named
                // SHA256 would give pgp-sha256; mic must be a defined member, or GetName returns
                // null.
                string micText = Enum.GetName(typeof(SignatureAlgorithm), mic);
                MimeKit.Multipart mp = new MimeKit.Multipart("signed");
                SetContentTypeBase(mp, "multipart/");
                mp.ContentType.Parameters.Add(new MimeKit.Parameter("micalg", "pgp-" + micText.ToLower()));
                mp.ContentType.Parameters.Add(new MimeKit.Parameter("protocol", "application/pgp-signature"));
                // Content is added before the signature, the order multipart/signed expects.
                mp.Add(content);
                mp.Add(signaturePart);
                return mp;
            }
            finally
            {
                logger.Dispose();
            }
        }

        private bool LoadMessageContent(string tempFileName)
        {
            GupAutomaticLogger logger = new GupAutomaticLogger();
            try
            {
                // When the working layer differs from the layer the item was built from, only the
                // Outlook body and the decrypted attachments are refreshed; otherwise the
                // decrypted MIME file is parsed.
                if (_miLayer != ConstructFromLayer)
                {
                    return UpdateBodyForOutlook();
                }
                else
                {
                    return ProcessMimeFile(tempFileName);
                }
            }
            finally
            {
                logger.Dispose();
            }
        }

        /// <param name="tempFileName">Name of the processed mime stream file</param>
        /// <returns>true, if everything is done</returns>
        private bool ProcessMimeFile(string tempFileName)
        {
            // Returns false without changing the item when no decrypted file name was given or the
            // file is gone.
            if (string.IsNullOrEmpty(tempFileName) || !File.Exists(tempFileName))
            {
                return false;
            }
            MimeKitLiteWrapperReader mk = new MimeKitLiteWrapperReader(tempFileName);
            var setHTMLbody = !string.IsNullOrEmpty(mk.HtmlBody);
            // The map from ParseRecipientKeys is only built when there is an HTML body; when it is
            // null, BuildAttachmentProperties drops every content id.
            Dictionary<string, string> contentIdList = setHTMLbody ? ParseRecipientKeys(mk.HtmlBody) : null;
            //change all message parts (body parts and attachments
            ProcessEntities(mk.Attachments, contentIdList);
            // add decrypted data of pgp encrypted attachments
            AddDecryptedAttachments();
            //signed and encrypted message, add decrypted inline attachments
            if (setHTMLbody)
            {
                // Non-text parts with a content id, such as inline images, are added only when an
                // HTML body can reference them.
                ProcessBodyParts(mk.BodyParts, contentIdList);
            }
            //sert mail subject if subject is meta crypto encrypted
            if (mk.FoundEncryptedMetaData)
            {
                // Inner headers are compared and the inner subject applied only when encrypted
                // meta data was found in the MIME file.
                FlagRecipientMismatch(mk);
                _miLayer.Subject = mk.Subject;
            }
            // set message body 
            ApplyMessageBody(mk, setHTMLbody);
            VerifySignatureAttachment(mk, contentIdList);
            return true;
        }

        private void AddDecryptedAttachments()
        {
            // Candidates are gathered into a list first, so the loop over _miLayer.Attachments is
            // no longer running when AddAttachment adds to the item.
            List<CryptoProcessorAttachment> attachmentList = new List<CryptoProcessorAttachment>();
            foreach (IAttachmentLayer attachment in _miLayer.Attachments)
            {
                if (!attachment.IsHidden)
                {
                    CryptoProcessorAttachment cpa = attachment.GetItemProcessor<CryptoProcessorAttachment>(true);
                    // Takes only visible PGP-encrypted attachments that are not the crypto
                    // transport and have not been processed yet.
                    if (cpa != null && cpa.IsPgpEncrypted && !cpa.IsCryptoTransport && cpa.EncInfo == CGnuPG.EncryptionInfo.NotProcessed)
                    {
                        attachmentList.Add(cpa);
                    }
                }
            }
            foreach (var attachment in attachmentList)
            {
                AddAttachment(EAttachmentTyp.eInsertedDecryptedData, attachment.DecryptedFile, null);
                // A null filter makes ProcessAttachment always prepare the original encrypted
                // attachment and request a body refresh.
                ProcessAttachment((AttachmentLayer)attachment.AttachmentLayer, null, true);
            }
        }

        private void FlagRecipientMismatch(MimeKitLiteWrapperReader mk)
        {
            // Does nothing unless the final result is a decrypt-and-verify result; its
            // VerifyResult is then expected to be set.
            if (!(FinalCryptoResult is IQTaskResultDecryptVerify finalresult)) return;
            var originalTos = _miLayer.Recipients.Where(f => f.IsTypeTo).ToList();
            var originalCcs = _miLayer.Recipients.Where(f => f.IsTypeCc).ToList();
            bool checkFrom = !string.IsNullOrEmpty(mk.From) && !string.Equals(mk.From, _miLayer.SenderMailAddress, StringComparison.OrdinalIgnoreCase);
            // An empty inner To or Cc list skips that check. For example, outer To a@x and b@x
            // against inner To a@x gives counts 2 and 1, so the message is flagged.
            bool checkTo = mk.To.Any() && (originalTos.Count() != mk.To.Count() || !originalTos.All(f => mk.To.Contains(f.EmailAddress, StringComparer.OrdinalIgnoreCase)));
            bool checkCc = mk.Cc.Any() && (originalCcs.Count() != mk.Cc.Count() || !originalCcs.All(f => mk.Cc.Contains(f.EmailAddress, StringComparer.OrdinalIgnoreCase)));
            if (checkFrom || checkTo || checkCc)
            {
                // The flag is ORed in, so other verification info bits are kept.
                finalresult.VerifyResult.VerificationInfo |= CGnuPG.VerificationInfo.INFO_CHASED;
            }
        }

        private bool UpdateBodyForOutlook()
        {
            var setHTMLBody = _miLayer.BodyFormat == OlBodyFormat.olFormatHTML;
            // The HTML body is captured before decrypted attachments are inserted, because
            // InsertDecryptedAttachments reads its content-id map from it.
            var htmlBody = setHTMLBody ? _miLayer.HTMLBody : string.Empty;
            InsertDecryptedAttachments(htmlBody);
            if (Belviren.OutlookCommon.GupOutlookCommon.IsOL2010 || Belviren.OutlookCommon.GupOutlookCommon.IsOL2013)
            {
                if (setHTMLBody)
                {
                    // On Outlook 2010 and 2013 the captured HTML is written back with an empty div
                    // appended.
                    _miLayer.HTMLBody = htmlBody + "<div contentEditable=\"truesdf\"></div>";
                }
            }
            return true;
        }

        private void ProcessEntities(IEnumerable<MimeEntityWrapperModel> attachments, Dictionary<string, string> contentIdList)
        {
            foreach (var att in attachments)
            {
                AddEntityAsAttachment(att, contentIdList);
            }
        }

        private void ProcessBodyParts(IEnumerable<MimeBodyPartWrapperModel> bodyparts, Dictionary<string, string> htmlbody)
        {
            foreach (var bodypart in bodyparts)
            {
                // Text parts and parts without a content id are skipped; body text is applied
                // separately by ApplyMessageBody.
                if (!bodypart.IsTextPart && !string.IsNullOrEmpty(bodypart.ContentId))
                {
                    AddEntityAsAttachment(bodypart, htmlbody);
                }
            }
        }

        private void ApplyMessageBody(MimeKitLiteWrapperReader mk, bool setHTMLBody)
        {
            // In plain-text mode the HTML format is forced off and HTMLBody is left alone;
            // otherwise HTMLBody is cleared before the format is set. Either way exactly one body
            // is filled from the MIME file.
            _miLayer.Body = string.Empty;
            if (IsPlainTextMode())
            {
                setHTMLBody = false;
            }
            else
            {
                _miLayer.HTMLBody = string.Empty;
            }
            _miLayer.BodyFormat = setHTMLBody ? OlBodyFormat.olFormatHTML : OlBodyFormat.olFormatPlain;
            if (setHTMLBody)
            {
                _miLayer.HTMLBody = mk.HtmlBody;
            }
            else
            {
                _miLayer.Body = mk.TextBody;
            }
        }

        private Dictionary<string, object> BuildAttachmentProperties(string contentId, Dictionary<string, string> htmlBody)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(contentId))
            {
                string usecontentid = contentId;
                // check for tokens (if encryptedHtmlParser don't find content id in the output html)
                if (htmlBody == null || !htmlBody.Values.Contains(usecontentid))
                {
                    usecontentid = null;
                }
                // set additional mapi property object
                if (usecontentid != null)
                {
                    dict[XGupInlineAttachmentProperties.ContentId] = usecontentid;
                }
            }
            return dict;
        }

        private void AddEntityAsAttachment(MimeEntityWrapperModel mimeHeaderAttachment, Dictionary<string, string> htmlBody)
        {
            GupAutomaticLogger quickLogger = new GupAutomaticLogger();
            try
            {
                // The part is decoded to a temporary file named after the part, and that file is
                // the source for the new attachment.
                using (TempFileHelper tempFile = new TempFileHelper(mimeHeaderAttachment.FileName, true, false, false))
                {
                    using (FileStream fs = new FileStream(tempFile.Filename, FileMode.Create, FileAccess.Write))
                    {
                        mimeHeaderAttachment.DecodeTo(fs);
                    }
                    // A failure to add one part is logged and swallowed, so the remaining parts
                    // are still processed.
                    try
                    {
                        AddAttachment(EAttachmentTyp.eInsertedDecryptedData, tempFile.Filename, BuildAttachmentProperties(mimeHeaderAttachment.ContentId, htmlBody));
                    }
                    catch (System.Exception exc)
                    {
                        _miLayer.LogException(exc);
                    }
                }
            }
            finally
            {
                quickLogger.Dispose();
            }
        }

        private void CheckAttachmentsDecryptable(out bool allAttachmentsDecrypted, out bool allAttachmentsSignaturesOK, out bool allAttachmentsMdcOK, bool tryToFind)
        {
            GupAutomaticLogger quickLogger = new GupAutomaticLogger();
            try
            {
                // The decrypted and signature flags start true and drop on the first non-PGP
                // attachment, failed decryption or non-SignOK signature. The MDC flag starts false
                // and becomes true once any attachment reports a missing or wrong MDC. With no
                // attachments the result is true, true, false.
                allAttachmentsDecrypted = true;
                allAttachmentsSignaturesOK = true;
                allAttachmentsMdcOK = false;
                //decrpyt attachments
                for (int i = 0; i < _miLayer.Attachments.Count(); i++)
                {
                    AttachmentLayer tempLayer = _miLayer.Attachments.ElementAt(i) as AttachmentLayer;
                    CryptoProcessorAttachment attachmentProcessor = tempLayer.GetItemProcessor<CryptoProcessorAttachment>(true);
                    if (!attachmentProcessor.IsPgpEncrypted)
                    {
                        allAttachmentsDecrypted = false;
                        allAttachmentsSignaturesOK = false;
                    }
                    else
                    {
                        attachmentProcessor.DecryptAttachment(tryToFind);
                        if (attachmentProcessor.EncInfo == CGnuPG.EncryptionInfo.EncryptionFailed)
                        {
                            allAttachmentsDecrypted = false;
                            allAttachmentsSignaturesOK = false;
                        }
                        // A result that is not a QTaskResultDecryptVerify counts as no MDC
                        // problem.
                        if ((attachmentProcessor.CryptoResult as QTaskResultDecryptVerify)?.DecryptionResult.MdcMissingOrWrong ?? false)
                        {
                            allAttachmentsMdcOK = true;
                        }
                        if (((IQTaskResultDecryptVerify)attachmentProcessor.CryptoResult).VerifyResult.SignatureStatus != CGnuPG.SignInfo.SignOK)
                        {
                            allAttachmentsSignaturesOK = false;
                        }
                    }
                }
            }
            finally
            {
                quickLogger.Dispose();
            }
        }

        private bool VerifyAttachmentSignature(IAttachmentLayer attachment, IAttachmentLayer detachedSigAttachment)
        {
            CryptoProcessorAttachment cpa = attachment.GetItemProcessor<CryptoProcessorAttachment>(true);
            if (detachedSigAttachment != null)
            {
                // The detached signature is set only when one is given; otherwise the attachment
                // is verified on its own.
                cpa.DetachedSignatureLayer = detachedSigAttachment;
            }
            cpa.VerifyAttachment();
            if (!cpa.CryptoResult.TaskSucceeded)
            {
                // The pairing is cleared on failure so that a later verification of this
                // attachment does not reuse the detached signature.
                cpa.DetachedSignatureLayer = null;
                string ext2 = Path.GetExtension(attachment.FileName);
                string name = Path.GetFileNameWithoutExtension(attachment.FileName);
                // not saver
                if (name.Length > 3)
                {
                    // The logged name is cut to three characters plus "..", so "report.pdf" is
                    // logged as "rep...pdf".
                    name = name.Substring(0, 3) + "..";
                }
                GupLogger.LogString(string.Format("CCrypto::VerifyDetachedSigAttachment: Attachment {0}{1} could not be verified", name, ext2), GupLogger.EGupLogType.eHighError);
                return false;
            }
            return true;
        }

        private void VerifyAllSignatures()
        {
            GupAutomaticLogger quickLogger = new GupAutomaticLogger();
            try
            {
                // Attachments split by the detached-signature extension in lower case; the third
                // set holds attachments for which a file with the same name plus that extension
                // exists.
                var attachmentToProcess = _miLayer.Attachments.Where(f => !f.FileName.ToLower().EndsWith(XConstCrypto.detachedSigExtenstion)).ToArray();
                var detachedSigAttachments = _miLayer.Attachments.Where(f => f.FileName.ToLower().EndsWith(XConstCrypto.detachedSigExtenstion)).ToArray();
                var attachmentsWithSigAttachment = _miLayer.Attachments.Where(f => _miLayer.Attachments.GetAttachments(f.FileName + XConstCrypto.detachedSigExtenstion).Any()).ToArray();
                if (!(FinalCryptoResult is QTaskResultDecryptVerify cryptoResult))
                {
                    // The method throws when there is no decrypt-and-verify result to downgrade.
                    throw new CryptoProcessorException(ECryptoProcessorError.UnknownErrorVerify, "__verifyDetachedSignature", null);
                }
                // Every signature file must pair with an attachment; for example, two signature
                // files but only one attachment with a matching name count as a mismatch.
                if (detachedSigAttachments.Count() != attachmentsWithSigAttachment.Count())
                {
                    // Only an OK status is downgraded to bad; other statuses are left as they are,
                    // and checking stops at the first failure.
                    if (cryptoResult.VerifyResult.SignatureStatus == CGnuPG.SignInfo.SignOK)
                    {
                        cryptoResult.VerifyResult.SignatureStatus = CGnuPG.SignInfo.SignBad;
                    }
                    return;
                }
                foreach (IAttachmentLayer attachment in attachmentToProcess)
                {
                    if (!VerifyAttachmentSignature(attachment, null))
                    {
                        if (cryptoResult.VerifyResult.SignatureStatus == CGnuPG.SignInfo.SignOK)
                        {
                            cryptoResult.VerifyResult.SignatureStatus = CGnuPG.SignInfo.SignBad;
                        }
                        return;
                    }
                }
                foreach (IAttachmentLayer attachment in attachmentsWithSigAttachment)
                {
                    // Each attachment is verified once for every signature file that carries its
                    // name plus the extension.
                    foreach (IAttachmentLayer detachedSigAttachment in _miLayer.Attachments.GetAttachments(attachment.FileName + XConstCrypto.detachedSigExtenstion) as List<IAttachmentLayer>)
                    {
                        if (!VerifyAttachmentSignature(attachment, detachedSigAttachment))
                        {
                            if (cryptoResult.VerifyResult.SignatureStatus == CGnuPG.SignInfo.SignOK)
                            {
                                cryptoResult.VerifyResult.SignatureStatus = CGnuPG.SignInfo.SignBad;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                quickLogger.Dispose();
            }
        }

        private bool ShouldInsertAttachment(AttachmentLayer attachment, Dictionary<string, string> htmlBody, bool checkHiddenState)
        {
            if (attachment.FileName.ToLower() == XConstCrypto.textMessageProceed)
            {
                // always skip text_message_proceed attachment
                return false;
            }
            // Hidden attachments are skipped only when the caller asks for the hidden-state check.
            if (checkHiddenState && attachment.IsHidden)
            {
                // do not process hid attachments
                return false;
            }
            CryptoProcessorAttachment cpa = attachment.GetItemProcessor<CryptoProcessorAttachment>(true);
            // An attachment is taken if it holds inserted decrypted data, or if it is
            // PGP-encrypted and not the crypto transport.
            bool result = cpa.IsInsertDecryptedData || (cpa.IsPgpEncrypted && !cpa.IsCryptoTransport);
            if (checkHiddenState && result && cpa.IsInsertDecryptedData)
            {
                string encryptedHtmlAttachment = Path.GetFileName(cpa.DecryptedFile.ToLower());
                // With the hidden check on, an inline attachment of inserted data is kept only
                // when its lower-case decrypted file name is a key in the map.
                result = !cpa.IsInlineAttachment || htmlBody.ContainsKey(encryptedHtmlAttachment);
            }
            return result;
        }

        /// <summary>
        /// invoked after completing verifying signature and decypting
        /// </summary>
        private void InsertDecryptedAttachments(string message)
        {
            GupAutomaticLogger quicklogger = new GupAutomaticLogger();
            try
            {
                // Only visible attachments are considered when the working layer is not the
                // construction layer.
                bool processOnlyVisible = !(_miLayer == __constructFromLayer);
                IEnumerable<CryptoProcessorAttachment> attachmentsToProcess;
                Dictionary<string, string> htmlAttachmentProperties = ParseRecipientKeys(message);
                var cpas = new List<CryptoProcessorAttachment>();
                // Candidates come from ConstructFromLayer, but the decrypted files are added to
                // _miLayer.
                for (int i = 0; i < ConstructFromLayer.Attachments.Count(); i++)
                {
                    AttachmentLayer layer = ConstructFromLayer.Attachments.ElementAt(i) as AttachmentLayer;
                    if (!ShouldInsertAttachment(layer, htmlAttachmentProperties, processOnlyVisible)) continue;
                    dynamic cpa = layer.GetItemProcessor<CryptoProcessorAttachment>(true);
                    cpas.Add(cpa);
                }
                attachmentsToProcess = cpas;
                string contentId;
                foreach (CryptoProcessorAttachment item in attachmentsToProcess)
                {
                    string newFilename = item.DecryptedFile;
                    // Attachments without a decrypted file are skipped.
                    if (string.IsNullOrEmpty(newFilename)) continue;
                    string attName = Path.GetFileName(newFilename);
                    Dictionary<string, object> attachmentDef = new Dictionary<string, object>();
                    // find content id
                    htmlAttachmentProperties.TryGetValue(attName.ToLower(), out contentId);
                    if (!string.IsNullOrEmpty(contentId))
                    {
                        attachmentDef.Add(XGupInlineAttachmentProperties.ContentId, contentId);
                        // Matched names are removed so that the loop after this one only handles
                        // names with no decrypted file.
                        htmlAttachmentProperties.Remove(attName.ToLower());
                    }
                    try
                    {
                        AddAttachment(EAttachmentTyp.eInsertedDecryptedData, newFilename, attachmentDef);
                        ProcessAttachment((AttachmentLayer)item.AttachmentLayer, null, true);
                    }
                    catch (System.Exception ex)
                    {
                        // A failure on one attachment is logged, and the loop goes on with the
                        // rest.
                        _miLayer.LogException(ex);
                    }
                }
                // Each leftover name gets its content id set on the first existing attachment that
                // carries that name.
                foreach (string k in htmlAttachmentProperties.Keys)
                {
                    AttachmentLayer al = _miLayer.Attachments.GetAttachments(k).FirstOrDefault() as AttachmentLayer;
                    if (al != null)
                    {
                        al.ContentId = htmlAttachmentProperties[k];
                    }
                }
            }
            finally
            {
                quicklogger.Dispose();
            }
        }

        private bool ProcessAttachment(AttachmentLayer attachment, Predicate<CryptoProcessorAttachment> filter, bool refreshBody)
        {
            // A null filter means the attachment is always prepared; otherwise the filter decides,
            // and a skipped attachment returns true.
            bool tryHide = filter == null;
            if (!tryHide)
            {
                CryptoProcessorAttachment cpa = attachment.GetItemProcessor<CryptoProcessorAttachment>(true);
                tryHide = filter(cpa);
            }
            if (tryHide)
            {
                bool res = PrepareAttachment(attachment, false, true);
                if (res && refreshBody)
                {
                    // The body is only marked for refresh when preparation succeeded and the
                    // caller asked for it.
                    _miLayer.NeedRefreshBody = true;
                }
                return res;
            }
            return true;
        }
    }
}
