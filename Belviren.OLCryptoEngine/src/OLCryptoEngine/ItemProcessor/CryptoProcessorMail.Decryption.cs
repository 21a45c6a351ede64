/*
 * Decrypts and verifies received mail in several forms: inline PGP bodies, PGP/MIME and encrypted
 * attachments, HTML attachment bodies and detached signatures. The outcome is stored in
 * FinalCryptoResult and DecryptedBody. Most paths either run a QTaskDecryptVerify or hand the work
 * to a CryptoProcessorAttachment and copy its result. Many then call CheckAttachmentsDecryptable
 * and AdjustDecryptionResult to downgrade a fully successful status when the attachments did not
 * all succeed. AdjustDecryptionResult, ReportUnexpectedAttachments and MergeVerifyResult read
 * FinalCryptoResult, so a decryption step must set it before they run. Status reports and body
 * changes go through OlTools.ExecSynchronized, and AutoImportSignerKeyIfNeeded can fetch an
 * unknown signer's key and block up to 20 seconds for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belviren.GPG;
using Belviren.GPG.CheckGpg;
using static Belviren.GPG.GnuPG;
using Belviren.GpgQueue;
using Belviren.GPG.Properties;
using Belviren.OLKernel;
using Belviren.Tools;
using Belviren.Tools.Logging;
using static Belviren.GPG.StatusEvaluator;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel.ObjectLayer;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using System.Threading;

// ReSharper disable once CheckNamespace



namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public partial class CryptoProcessorMail : Belviren.OLKernel.ItemProcessor.IItemRestoreProcessor, ICryptoProcessorMail
    {
        // Silently import the signer's key in background
        public bool AutoImportSignerKeyIfNeeded()
        {
            // The closure carries the signer key id, the result flag and the wait handle for the
            // timer tick handler; it is created per call, so HasPublicKeys always starts out
            // false.
            var closure = new AutoImportClosure { Owner = this };
            using (new GupAutomaticLogger())
            {
                // Disabled auto import, or a signature that is not from an unknown key, returns
                // false before anything is downloaded.
                if (!CanAutoImportPublicKey)
                    return false;

                if (!IsSignedByUnknownKey(null))
                    return false;

                Belviren.GpgQueue.IQTaskResultDecryptVerify mV = FinalCryptoResult as
                    Belviren.GpgQueue.IQTaskResultDecryptVerify;
                bool downloadErrorOccured = false;
                closure.HasPublicKeys = false;
                // The handle starts unsignaled, and the wait below blocks on it until the download
                // completion path sets it.
                closure.CompletionWaitHandle = new ManualResetEvent(false);

                // If this instance was called somewhere else, we must not create another key downloader object
                if (keyDownloader == null)
                {
                    // When a downloader already exists, this whole block is skipped, HasPublicKeys
                    // stays false and the method returns false without waiting.
                    closure.SignerKeyId = mV.VerifyResult.SignatureCreatedByLongKeyId;

                    // Can be called from Background Thread
                    GuiTimer timer = OlTools.ExecSynchronized(() => new GuiTimer(false, 10));

                    // Completion is signalled through the timer's Tick event, and the timer is
                    // handed to KeyDownloader, so the handler must be attached before Update
                    // starts the download.
                    timer.Tick += closure.OnDownloadCompleted;

                    keyDownloader = new KeyDownloader(timer);

                    // Requests exactly one key, the signer's, from the key server configured for
                    // automatic import.
                    keyDownloader.Update(
                        new HashSet<string> { closure.SignerKeyId },
                        (string)((IConfigKeyMgmt)Environment.ConfigGnuPG).KeyServerForAutoImport);

                    // WaitOne returns false after 20 seconds without a signal, and that timeout is
                    // counted as a download error, so the calling thread blocks for at most that
                    // long.
                    downloadErrorOccured = !closure.CompletionWaitHandle.WaitOne(new TimeSpan(0, 0, 20));
                }

                // Returns true only when the handler reported public keys and the wait did not
                // time out.
                return closure.HasPublicKeys && !downloadErrorOccured;
            }
        }

        private void ReportDecryptionResult(string decryptedType, EncryptionInfo encryptionInfo, SignInfo signInfo, string moreInfo)
        {
            // The status values are bundled so they can be applied in one synchronized call;
            // decryptedType goes to AdditionalInfo and moreInfo to TechnicalInfo.
            var applier = new DecryptResultApplier
            {
                Owner = this,
                EncryptionInfo = encryptionInfo,
                SignInfo = signInfo,
                TechnicalInfo = moreInfo,
                AdditionalInfo = decryptedType
            };
            using (new GupAutomaticLogger())
            {
                // The result is applied through ExecSynchronized, so callers may report from a
                // background thread.
                OlTools.ExecSynchronized(applier.ApplyDecryptResult);
            }
        }

        // Returns attachment decryption success
        private bool TryDecryptAttachment(bool ignoreNullMdc)
        {
            // FindPgpStyleAttachment throws rather than returning null when no usable PGP
            // attachment exists.
            CryptoProcessorAttachment cp = FindPgpStyleAttachment();
            if (cp == null)
                return false;

            cp.DecryptAttachment(ignoreNullMdc);
            string decryptedFile = cp.DecryptedFile;
            // The attachment's result becomes the mail's result even when decryption failed.
            FinalCryptoResult = cp.CryptoResult;
            // Success needs both an EncryptionOK status and a decrypted file that exists on disk.
            var ret = cp.EncInfo == EncryptionInfo.EncryptionOK && File.Exists(decryptedFile);

            // Exactly two attachments are treated as the expected layout; any other count is
            // reported and FinalCryptoResult is cleared, but the decryption outcome is still
            // returned.
            if (_miLayer.Attachments.Count() == 2)
                return ret;

            ReportUnexpectedAttachments();
            // Cleared only after reporting, because ReportUnexpectedAttachments reads the
            // attachment's result from FinalCryptoResult.
            FinalCryptoResult = null;
            return ret;
        }

        private void ReportUnexpectedAttachments()
        {
            // Requires a decrypt/verify result; anything else, including null, raises
            // UnknownErrorDecryption.
            Belviren.GpgQueue.QTaskResultDecryptVerify mV = FinalCryptoResult as Belviren.GpgQueue.QTaskResultDecryptVerify;
            if (mV == null)
                throw new CryptoProcessorException(ECryptoProcessorError.UnknownErrorDecryption, 
                    NoDebug_GetCurrentMethod(), null);

            string s = Resources.UnexpectedAttachmentsPgpMime;
            string moreInfo = GupString.AddAdditionalUserInfo(mV.MoreInfo, s);
            // A missing DecryptionResult counts as NotProcessed.
            var ei = mV.DecryptionResult?.EncryptionInfo ?? EncryptionInfo.NotProcessed;
            // Unexpected parts make good statuses suspect: EncryptionOK becomes MdcMissingOrWrong
            // and SignOK becomes SignBad, while other statuses pass through. For example,
            // EncryptionFailed with SignOK is reported as EncryptionFailed with SignBad.
            EncryptionInfo mdcDefect = ei == EncryptionInfo.EncryptionOK ? EncryptionInfo.MdcMissingOrWrong : ei;
            var signatureStatus = mV.VerifyResult.SignatureStatus;
            var signDefect = signatureStatus == SignInfo.SignOK ? SignInfo.SignBad : signatureStatus;
            ReportDecryptionResult(DecryptedType, mdcDefect, signDefect, moreInfo);
        }

        // Identify PGP attachment
        // Throws if more than one matching attachment is detected 
        private CryptoProcessorAttachment FindPgpStyleAttachment()
        {
            var pgpAttachments = _miLayer.Attachments.Where(x => x.IsAttachmentPGP).ToArray();
            // With exactly one PGP attachment it is taken directly. With several, the one marked
            // as MS PGP is chosen, and SingleOrDefault throws if more than one is so marked. With
            // none, or with several but no MS PGP one, the result is null and MissingPgpStyle is
            // thrown.
            IAttachmentLayer attachment = pgpAttachments.Count() == 1 ? pgpAttachments.First() : pgpAttachments.SingleOrDefault(x => x.IsAttachmentMsPGP);
            if (attachment != null)
                return attachment.GetItemProcessor<CryptoProcessorAttachment>(true);
            throw new CryptoProcessorException(ECryptoProcessorError.MissingPgpStyle, 
                NoDebug_GetCurrentMethod(), null);
        }

        private void VerifySignatureAttachment(MimeKitLiteWrapperReader mimeKitWrapper, Dictionary<string,string> mimeParts)
        {
            // Sign parts are added as attachments
            CryptoProcessorAttachment cp;
            // Only acts on a decrypt/verify result that reported no signature, so a signature
            // already found in the encrypted data is never replaced here.
            var preFinalResult = FinalCryptoResult as QTaskResultDecryptVerify;
            if (preFinalResult == null) return;

            if (preFinalResult.VerifyResult.SignatureStatus != SignInfo.NotSigned) return;

            bool addedSignatureAttachment = false;
            // A signature entity that is not already an attachment model is added as an attachment
            // so it can be found below; the flag drives the removal in finally.
            MimeEntityWrapperModel signature = mimeKitWrapper.SignatureThrowsSingleOrDefault;
            if (signature != null && !(signature is MimeAttachmentWrapperModel))
            {
                addedSignatureAttachment = true;
                AddEntityAsAttachment(mimeKitWrapper.SignatureThrowsSingleOrDefault, mimeParts);
            }

            // The signature attachment is located by a non-blank PGP/MIME signature filename;
            // without one there is nothing to verify.
            var att = _miLayer.Attachments.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.GetPgpMimeFilenameSign()));
            if (att == null) return;

            try
            {
                cp = att.GetItemProcessor<CryptoProcessorAttachment>(true);

                // The detached signature is checked against the encoded bytes of the signed MIME
                // entity, not against decoded text.
                byte[] signedPart = GetSignedPartBytes(mimeKitWrapper);
                cp?.VerifyDetached(signedPart);

                // Take result of detached signature verification
                var mV = cp?.CryptoResult;
                // If the attachment verification also finds no signature, the earlier result is
                // left unchanged.
                if (mV == null || mV.VerifyResult.SignatureStatus == SignInfo.NotSigned) return;

                MergeVerifyResult(preFinalResult, cp);
            }
            finally
            {
                // Runs even when verification throws, so the attachment found above is removed
                // whenever a signature entity had been added.
                if (addedSignatureAttachment)
                    _miLayer.Attachments.RemoveAttachment(att);
            }
        }

        // Use _more_ verification info as result (sign is in encrypted data, if MDC is missing or wrong)
        private static void MergeVerifyResult(QTaskResultDecryptVerify main, CryptoProcessorAttachment cp)
        {
            // Records whether decryption flagged a missing MDC before the verify result is
            // replaced.
            bool ensureMdcError = (main.VerifyResult.VerificationInfo & VerificationInfo.DecMissingMdc) ==
                                  VerificationInfo.DecMissingMdc;
            // The attachment's verify result replaces the main one as a whole, so no other field
            // of the old result survives.
            main.VerifyResult = cp.CryptoResult.VerifyResult;

            // Re-adds the MDC flag so the replacement cannot hide it; for example, a main result
            // with DecMissingMdc and an attachment result without it ends with DecMissingMdc set.
            if (ensureMdcError)
                main.VerifyResult.VerificationInfo = main.VerifyResult.VerificationInfo | VerificationInfo.DecMissingMdc;
        }

        private bool ProcessHiddenAttachment()
        {
            using (new GupAutomaticLogger())
            {
                // Hides every attachment whose first bytes were recognised as some PGP format
                // before looking for one that still needs inline decryption.
                HideAttachments(at => at.AttachmentFileType != CheckGpgFirstByteMark.ePgpFormat.Unknown);

                // Only the first marked attachment is handled; without one, nothing is decrypted
                // and false is returned.
                var attachment = ConstructFromLayer.Attachments.FirstOrDefault(att => att.IsMarkedInlineDecryptNeeded);
                if (attachment != null)
                    return HandleDecryptMailRightNow_PgpInline_PurifyAttachments(attachment.GetItemProcessor<CryptoProcessorAttachment>(true));
                return false;
            }
        }

        private bool DecryptEncryptedAttachmentBody(bool ignoreNullMdc)
        {
            // Reset first, so a failed or skipped attachment never leaves an earlier body in
            // place.
            DecryptedBody = string.Empty;
            // Without an encrypted attachment, decryption is skipped and only the other
            // attachments are evaluated, with DecryptedBody left empty.
            var attachment = _miLayer.Attachments.FirstOrDefault(DelegateCache.Instance.IsPgpEncryptedAttachment);
            if (attachment != null)
            {
                CryptoProcessorAttachment cp = attachment.GetItemProcessor<CryptoProcessorAttachment>(true);
                cp.DecryptAttachment(ignoreNullMdc);
                DecryptedBody = cp.GetDecryptedTextFile();
                FinalCryptoResult = cp.CryptoResult;

                // A failed decryption, or decrypted text lacking both PGP ASCII header markers,
                // returns false while FinalCryptoResult already holds the attachment's result.
                if (cp.EncInfo != EncryptionInfo.EncryptionOK)
                    return false;
                if (!(DecryptedBody.Contains(Strings.STR_PGPASCII_HDR7) || DecryptedBody.Contains(Strings.STR_PGPASCII_HDR7_2)))
                    return false;
            }

            bool encryptionSucceeded;
            bool signatureSucceeded;
            bool mdcError;
            CheckAttachmentsDecryptable(out encryptionSucceeded, out signatureSucceeded, out mdcError, ignoreNullMdc);
            // An MDC problem in any attachment marks the whole result, but only when
            // FinalCryptoResult is a decrypt/verify result.
            if (mdcError)
            {
                Belviren.GpgQueue.QTaskResultDecryptVerify mV = FinalCryptoResult as Belviren.GpgQueue.QTaskResultDecryptVerify;
                if (mV != null)
                    mV.DecryptionResult.MdcMissingOrWrong = true;
            }
            // Throws if FinalCryptoResult is not a decrypt/verify result, for instance when
            // neither this method nor an earlier step set one.
            AdjustDecryptionResult(encryptionSucceeded, signatureSucceeded);
            return true;
        }

        private bool BuildAttachmentStatusResult(bool ignoreNullMdc)
        {
            EncryptionInfo ei;
            SignInfo si;
            bool mdcError;
            bool hasEncAttachments;
            bool hasSignedAttachments;

            // Builds a new result purely from attachment outcomes, replacing whatever
            // FinalCryptoResult held.
            CheckAttachmentsDecryptable(out hasEncAttachments, out hasSignedAttachments, out mdcError, ignoreNullMdc);

            var hasPgpAttachment = _miLayer.Attachments.Any(x => x.IsAttachmentPGP);
            // Verified signed attachments give SignOkOnlyBody. Otherwise any PGP attachment means
            // a signature that could not be confirmed, so SignBad. With neither, the result is
            // NotSigned.
            si = hasSignedAttachments ? SignInfo.SignOkOnlyBody : hasPgpAttachment ? SignInfo.SignBad : SignInfo.NotSigned;

            // For example, encrypted attachments with no verified signature and one PGP attachment
            // yield EncryptionOKOnlyBody and SignBad. The hint then joins
            // encryption_attachmentsEncrypted and STR_SIGNINFO_SIGNBAD.
            ei = hasEncAttachments ? EncryptionInfo.EncryptionOKOnlyBody : EncryptionInfo.NotProcessed;

            var text = ei == EncryptionInfo.EncryptionOKOnlyBody 
                ? Resources.encryption_attachmentsEncrypted 
                : Resources.STR_ENCINFO_ENCRYPTIONFAILED;
            string s = SignInfo.SignOkOnlyBody == si ? Resources.Verify_SignatureOkOnlyAttachments :
                si == SignInfo.SignBad ? Resources.STR_SIGNINFO_SIGNBAD :
                string.Empty;
            string mailHint = GupString.AddAdditionalUserInfo(text, s);
            // The MDC message replaces the hint only when nothing was decrypted; otherwise the MDC
            // problem is carried only in MdcMissingOrWrong.
            FinalCryptoResult = new QTaskResultDecryptVerify()
            {
                MoreInfo = mdcError && ei == EncryptionInfo.NotProcessed ? Resources.Decrypt_MdcMissingOrWrong : mailHint,
                DecryptionResult = new DecryptionResult()
                {
                    EncryptionInfo = ei,
                    MdcMissingOrWrong = mdcError,
                    VerifyResult = new VerifyResult()
                    {
                        SignatureStatus = si
                    }
                }
            };
            // Non-short-circuit OR: this returns false only when an MDC error occurred and
            // ignoring it was not requested.
            return !mdcError | ignoreNullMdc;
        }

        private bool ApplyDecryptedBodySynchronized()
        {
            using (new GupAutomaticLogger())
            {
                // Runs the body change through ExecSynchronized and passes its result back, as the
                // clear and fallback wrappers do.
                return OlTools.ExecSynchronized<bool>(ApplyDecryptedBody);
            }
        }

        private bool ClearDecryptedBodySynchronized()
        {
            using (new GupAutomaticLogger())
            {
                return OlTools.ExecSynchronized<bool>(ClearDecryptedBody);
            }
        }

        private bool DecryptMailBody(bool suppressErrorForPartiallyEncrypted, bool textOnly, bool ignoreMissingMdc)
        {
            using (new GupAutomaticLogger())
            {
                string clearTxt;
                string restStart;
                string restEnd;

                int i = 0;
                // Extracts the first encrypted block, starting at offset 0, together with the text
                // before and after it.
                GetEncBlock(_miLayer.Body, out clearTxt, out _, out restStart, out restEnd, ref i, false);

                // Are further sections outside the message block?
                bool partiallyEncrypted = ! AreBlocksEmpty(new[] { restStart, restEnd });

                // Text around the block that is more than whitespace means only part of the body
                // is encrypted. Unless suppressed, this is reported as failed and nothing is
                // decrypted.
                if (partiallyEncrypted && ! suppressErrorForPartiallyEncrypted)
                {
                    FinalCryptoResult = null;

                    ReportDecryptionResult(DecryptedType, EncryptionInfo.EncryptionFailed, SignInfo.SignElse, 
                        Resources.info_MailPartiallyEncrypted);
                    return false;
                }

                // Internet coding page
                int cp = _miLayer.InternetCodepage;
                // A code page of 0 falls back to UTF-8; the same encoding is used for the input
                // and for reading the output.
                Encoding ec = cp != 0 ? Encoding.GetEncoding(cp) : Encoding.UTF8;

                var mV = new QTaskDecryptVerify(clearTxt, ec, CreateStatusEvaluator());

                try
                {
                    mV.SetIgnoreMdcError(ignoreMissingMdc);
                    // Both the task start and the crypto operation must succeed.
                    bool isOk = mV.Start() && mV.Result.CryptoOperationOK;

                    // Recorded before the success check, so the flag is present in the result even
                    // when decryption fails.
                    mV.Result.DecryptionResult.SuppressedIncompletePgpBodyError = suppressErrorForPartiallyEncrypted;

                    FinalCryptoResult = mV.Result;
                    if (!isOk)
                        return false;

                    // The output stream is read here, before the finally block disposes the task.
                    string signedText = new StreamReader(mV.Result.OutputData, ec).ReadToEnd();
                    // textOnly keeps just the decrypted text; otherwise the clear text around the
                    // block is kept, joined by newlines.
                    if (textOnly)
                        DecryptedBody = signedText;
                    else
                        DecryptedBody = restStart + System.Environment.NewLine + signedText + System.Environment.NewLine + restEnd;

                    // Attachments are evaluated after the body, and an MDC error in any of them
                    // marks the body result too.
                    CheckAttachmentsDecryptable(out var encrytionSucceeded, out var signatureSucceeded, out var mdcError, ignoreMissingMdc);

                    if (mdcError)
                    {
                        QTaskResultDecryptVerify qr = FinalCryptoResult as QTaskResultDecryptVerify;
                        if (qr != null)
                            qr.DecryptionResult.MdcMissingOrWrong = true;
                    }

                    AdjustDecryptionResult(encrytionSucceeded, signatureSucceeded);
                    return true;
                }
                finally
                {
                    // Cleanup
                    mV.Dispose();
                }
            }
        }

        private void AdjustDecryptionResult(bool encryptionSucceeded, bool signatureSucceeded)
        {
            // Requires a decrypt/verify result; otherwise UnknownErrorDecryption is thrown.
            QTaskResultDecryptVerify mV = FinalCryptoResult as QTaskResultDecryptVerify;
            if (mV == null)
                throw new CryptoProcessorException(ECryptoProcessorError.UnknownErrorDecryption, 
                    NoDebug_GetCurrentMethod(), null);

            // Only fully successful statuses are downgraded: EncryptionOK becomes
            // EncryptionOKOnlyBody, and SignOK becomes SignUnknown. For example, EncryptionOK and
            // SignOK with encryptionSucceeded true and signatureSucceeded false end as
            // EncryptionOK and SignUnknown.
            if (!encryptionSucceeded)
            {
                if (mV.DecryptionResult.EncryptionInfo == EncryptionInfo.EncryptionOK)
                    mV.DecryptionResult.EncryptionInfo = EncryptionInfo.EncryptionOKOnlyBody;
            }
            if (!signatureSucceeded)
                if (mV.DecryptionResult.VerifyResult.SignatureStatus == SignInfo.SignOK)
                    mV.DecryptionResult.VerifyResult.SignatureStatus = SignInfo.SignUnknown;
        }

        private bool VerifyDetachedSignature()
        {
            // The raw MIME is fetched through the hook once and stored with SetRawData, and later
            // calls reuse it.
            if (GetRawData() == null)
                SetRawData(GetSignedMimeData());

            var mimeKitWrapper = new MimeKitLiteWrapperReader(GetRawData());
            // Fails before the attachment lookup when the MIME does not split into exactly one
            // signed part.
            byte[] signedPart = GetSignedPartBytes(mimeKitWrapper);
            // The signature attachment is required; without it, MissingSignedData is thrown.
            IAttachmentLayer attachment = _miLayer.Attachments.FirstOrDefault(DelegateCache.Instance.IsPgpMimeSignatureAttachment);
            if (attachment == null)
                throw new CryptoProcessorException(ECryptoProcessorError.MissingSignedData, 
                    NoDebug_GetCurrentMethod(), null);

            CryptoProcessorAttachment cp = attachment.GetItemProcessor<CryptoProcessorAttachment>(true);
            if (cp == null)
                throw new CryptoProcessorException(ECryptoProcessorError.UnknownErrorVerify, 
                    NoDebug_GetCurrentMethod(), null);

            cp.VerifyDetached(signedPart);
            // Failures surface as exceptions or inside FinalCryptoResult, so the return value is
            // always true.
            FinalCryptoResult = cp.CryptoResult;
            return true;
        }

        private byte[] GetSignedMimeData()
        {
            // The raw MIME is available only while the hook is active; otherwise the operation
            // counts as deactivated.
            if (!GupCSHook.IsHooked)
                throw new CryptoProcessorException(ECryptoProcessorError.OperationDeactivated, 
                    NoDebug_GetCurrentMethod(), null);

            string searchKey = _miLayer.SearchKey;
            // A missing entry and a null buffer both count as missing data.
            if (!GupCSHook.HasMimeData(searchKey))
                throw new CryptoProcessorException(ECryptoProcessorError.MissingDataToVerifySignature, 
                    NoDebug_GetCurrentMethod(), null);

            byte[] mimeData = GupCSHook.GetMimeData(searchKey, false);
            if (mimeData == null)
                throw new CryptoProcessorException(ECryptoProcessorError.MissingDataToVerifySignature, 
                    NoDebug_GetCurrentMethod(), null);

            return mimeData;
        }

        private byte[] GetSignedPartBytes(MimeKitLiteWrapperReader mimeKitWrapper)
        {
            // More than two top-level entities, meaning anything beyond one signed part and its
            // signature, is rejected as a PGP/MIME violation.
            MimeEntityWrapperModel[] entities = mimeKitWrapper.MimeEntities.Where(DelegateCache.Instance.IsTopLevelEntity).ToArray();
            if (entities.Length > 2)
                throw new CryptoProcessorException(ECryptoProcessorError.ViolatedPgpMimeStandardVerification, 
                    NoDebug_GetCurrentMethod(), null);

            try
            {
                // Single throws on zero or several non-signature parts, and either case becomes
                // MissingSignedData. For example, one body entity plus a signature returns the
                // body's encoded bytes, while two body entities fail here.
                return entities.Single(DelegateCache.Instance.IsNotSignaturePart).EncodedPart;
            }
            catch
            {
                throw new CryptoProcessorException(ECryptoProcessorError.MissingSignedData, 
                    NoDebug_GetCurrentMethod(), null);
            }
        }

        private bool LoadHtmlAttachmentBody(bool ignoreNonPgpParts)
        {
            using (new GupAutomaticLogger())
            {
                // Verification must succeed first; a partially signed mail returns false here
                // after being reported.
                if (!VerifyInlineMail(ignoreNonPgpParts))
                    return false;

                // The first attachment of the looked-up kind is used, and an empty list means the
                // expected HTML attachment is missing.
                var attachments = _miLayer.Attachments.GetAttachments(EncodedStringLookup.ee(1212688935)) as List<IAttachmentLayer>;
                if (attachments.Count < 1)
                    throw new CryptoProcessorException(ECryptoProcessorError.MissingPgpHtmlAttachment, 
                        NoDebug_GetCurrentMethod(), null);

                CryptoProcessorAttachment cp = attachments[0].GetItemProcessor<CryptoProcessorAttachment>(true);
                // The body is read from the attachment's decrypted file and the result is taken
                // from its processor, replacing what VerifyInlineMail stored.
                DecryptedBody = File.ReadAllText(cp.DecryptedFile);
                FinalCryptoResult = cp.CryptoResult;
                return true;
            }
        }

        private bool VerifyInlineMail(bool ignoreNonPgpParts)
        {
            using (new GupAutomaticLogger())
            {
                if (!ignoreNonPgpParts)
                {
                    // Clear text before or after the signed block makes the mail partially signed.
                    // This is reported and verification is skipped, unless the caller chose to
                    // ignore non-PGP parts.
                    GnuPG.SplitBlocksClearTextSignature(_miLayer.Body, out string clearPart, out string srcAfterTo);
                    if (!AreBlocksEmpty(new[] { clearPart, srcAfterTo }))
                    {
                        FinalCryptoResult = null;
                        ReportDecryptionResult(DecryptedType, EncryptionInfo.NotProcessed, SignInfo.SignElse, Resources.info_MailPartiallySigned);
                        return false;
                    }
                }

                Encoding encoding = Encoding.GetEncoding(_miLayer.InternetCodepage);
                var de = new QTaskDecryptVerify(_miLayer.Body, encoding, CreateStatusEvaluator());

                try
                {
                    de.SetDecryptVerifyCommand(false, true, false);
                    de.Start();
                    QTaskResultDecryptVerify res = de.Result;
                    // Records on the result whether non-PGP parts were ignored for this
                    // verification.
                    res.VerifyResult.IgnoredNonPgpParts = ignoreNonPgpParts;
                    FinalCryptoResult = res;

                    // The body is taken from the result before the success check, so it is set
                    // even when UnknownErrorVerify is then thrown.
                    DecryptedBody = res.ToString(encoding);

                    if (!res.TaskSucceeded)
                        throw new CryptoProcessorException(ECryptoProcessorError.UnknownErrorVerify, 
                            NoDebug_GetCurrentMethod(), null);

                    // The remaining signatures are checked only after a successful task.
                    VerifyAllSignatures();
                    return true;
                }
                finally
                {
                    de.Dispose();
                }
            }
        }

        private static bool AreBlocksEmpty(string[] snippets)
        {
            // A snippet counts as empty once every match of the spaces pattern is removed; an
            // empty array counts as empty.
            return snippets.All(b => string.IsNullOrEmpty(Regex.Replace(b, Strings.RE_JUST_SPACES, string.Empty)));
        }

        private bool ApplyFallbackBodySynchronized()
        {
            using (new GupAutomaticLogger())
            {
                return OlTools.ExecSynchronized<bool>(ApplyFallbackBody);
            }
        }

    }
}
