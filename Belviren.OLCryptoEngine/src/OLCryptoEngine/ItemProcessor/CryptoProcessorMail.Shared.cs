using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Belviren.GPG;
using Belviren.GpgQueue;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel;
using Belviren.OLKernel.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;
using static Belviren.GPG.GnuPG;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    /// <summary>
    /// Shared part of the mail processor: its state, reading a mail's PGP content (decrypt and
    /// verify, inline and PGP/MIME) and building the decrypted view the other parts show and
    /// restore. The view is never saved: the message class gets
    /// <see cref="CMsgClassExtensionForDecryption"/>, which marks the item as processed.
    /// </summary>
    public partial class CryptoProcessorMail : IItemRestoreProcessor, ICryptoProcessorMail
    {
        #region state

        private IMailItemLayer _miLayer;

        /// <summary>Decrypted parent a compose mail (forward, send again) is built from.</summary>
        private IMailItemLayer __constructFromLayer;

        /// <summary>Decrypted MIME of a PGP/MIME mail, shown by the next construction.</summary>
        private string decryptedMimeFile;

        /// <summary>HTML body of the decrypted view as shown, to tell whether Outlook dropped it.</summary>
        public string HTMLBody { get; private set; }

        /// <summary>Result of the last decryption or verification.</summary>
        public IQTaskResult FinalCryptoResult { get; set; }

        /// <summary>Set when an outgoing mail has been encrypted or signed.</summary>
        public bool IsPGPProcessed { get; set; }

        /// <summary>Another name of <see cref="IsPGPProcessed"/> used by the send logic.</summary>
        public bool Signed
        {
            get { return IsPGPProcessed; }
            set { IsPGPProcessed = value; }
        }

        /// <summary>A received PGP mail the add-in may decrypt or verify.</summary>
        public bool DoPGPProcessing =>
            _miLayer != null && !_miLayer.IsComposeMail && Environment.FeaturesCryptoEngine.CanUseGnuPG && IsPGPMail;

        /// <summary>The mail needs the reading pane of the add-in.</summary>
        public bool NeedMake => IsProcessed || DoPGPProcessing;

        /// <summary>The explorer shows the status panel for this mail.</summary>
        public bool ShowStatusView => IsProcessed || IsPGPMail;

        public bool CanAutoImportPublicKey =>
            Environment.FeaturesCryptoEngine.CanAutoImportPublicKey && (bool)Environment.ConfigGnuPG.AutoImportKeyForVerification;

        private static string NoDebug_GetCurrentMethod([CallerMemberName] string method = "")
        {
            return method;
        }

        #endregion

        #region read: decrypt and verify

        /// <summary>
        /// Decrypts and verifies the mail's PGP content through the queue's tasks and, unless
        /// <paramref name="decryptOnly"/>, shows the result in the mail.
        /// </summary>
        public bool Decrypt(bool decryptOnly = false, bool forceException = false, bool suppressIncompletePgpBodyError = false, bool extractPgpBodyPartsOnly = true, bool ignoreMdcError = false)
        {
            using (new GupAutomaticLogger())
            {
                if (_miLayer == null)
                    return false;
                if (IsProcessed)
                    return true;
                try
                {
                    isProcessing = true;
                    ForceCalculateMailInfo();
                    DecryptedType = MailInfo.MailType.ToString();
                    FinalCryptoResult = null;
                    decryptedMimeFile = null;

                    bool ok = DecryptByMailType(suppressIncompletePgpBodyError, extractPgpBodyPartsOnly, ignoreMdcError);
                    if (ok && !decryptOnly)
                        InitializeMailConstruction(false);
                    else if (!ok)
                        ReportFinalResult();
                    return ok;
                }
                catch (System.Exception e)
                {
                    LayerLog.LogException(e);
                    if (forceException)
                        throw;
                    var cpe = e as CryptoProcessorException;
                    ReportDecryptionResult(DecryptedType, EncryptionInfo.EncryptionFailed, SignInfo.SignElse,
                        cpe != null ? Environment.ConfigCryptoEngine.GetCryptoErrorString(cpe.CryptoProcessorError) : e.Message);
                    return false;
                }
                finally
                {
                    isProcessing = false;
                }
            }
        }

        private bool DecryptByMailType(bool suppressIncompletePgpBodyError, bool textOnly, bool ignoreMdcError)
        {
            PgpMailInfo info = MailInfo;
            switch (info.MailType)
            {
                case PgpMailType.MIME:
                    return DecryptPgpMime(ignoreMdcError);

                case PgpMailType.PgpMimeAndOutlookSignature:
                    if (info.EncSigInfo.IsEncrypted)
                        return DecryptPgpMime(ignoreMdcError);
                    DecryptedBodyFormat = _miLayer.BodyFormat;
                    return VerifyDetachedSignature();

                case PgpMailType.Partitioned:
                case PgpMailType.Inline:
                    DecryptedBodyFormat = OlBodyFormat.olFormatPlain;
                    if (info.EncSigInfo.IsEncrypted)
                        return DecryptMailBody(suppressIncompletePgpBodyError, textOnly, ignoreMdcError);
                    if (info.MailType == PgpMailType.Partitioned)
                    {
                        DecryptedBodyFormat = OlBodyFormat.olFormatHTML;
                        return LoadHtmlAttachmentBody(suppressIncompletePgpBodyError);
                    }
                    return VerifyInlineMail(suppressIncompletePgpBodyError);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Decrypts the encrypted part of a PGP/MIME mail; its content, a MIME message, becomes the view.
        /// </summary>
        private bool DecryptPgpMime(bool ignoreMdcError)
        {
            bool ok = TryDecryptAttachment(ignoreMdcError);
            if (ok)
                decryptedMimeFile = FindPgpStyleAttachment().DecryptedFile;
            return ok && FinalCryptoResult != null;
        }

        /// <summary>
        /// Builds the decrypted view from the last decryption, on Outlook's thread, and reports
        /// the result to the reading pane.
        /// </summary>
        public void InitializeMailConstruction(bool refresh)
        {
            using (new GupAutomaticLogger())
            {
                if (_miLayer == null || (IsProcessed && !refresh))
                    return;
                bool constructed = OlTools.ExecSynchronized<bool>(ConstructMail);
                if (constructed)
                    FireOnConstructedNotifer();
                ReportFinalResult();
            }
        }

        private bool ConstructMail()
        {
            if (FinalCryptoResult == null)
                return false;
            var layer = (OlAbstractLayer)_miLayer;
            if (!IsProcessed)
                layer.CreateCachedCopy();
            _miLayer.MessageClass = (_miLayer.MessageClass ?? string.Empty) + CMsgClassExtensionForDecryption;
            try
            {
                layer.BypassWriteProtection = true;
                if (decryptedMimeFile != null)
                {
                    LoadMessageContent(decryptedMimeFile);
                    HideCryptoTransportAttachments();
                }
                else if (MailInfo.MailType == PgpMailType.PgpMimeAndOutlookSignature)
                {
                    HideCryptoTransportAttachments();
                }
                else if (DecryptedBodyFormat == OlBodyFormat.olFormatHTML)
                {
                    ApplyDecryptedBody();
                }
                else
                {
                    ApplyFallbackBody();
                }
                _miLayer.NeedRefreshBody = true;
                HTMLBody = _miLayer.IsBodyFormatHtml ? _miLayer.HTMLBody : null;
            }
            finally
            {
                layer.BypassWriteProtection = false;
            }
            return true;
        }

        private void ReportFinalResult()
        {
            var result = FinalCryptoResult as IQTaskResultDecryptVerify;
            if (result == null)
            {
                ReportDecryptionResult(DecryptedType, EncryptionInfo.EncryptionFailed, SignInfo.SignElse, string.Empty);
                return;
            }
            EncryptionInfo encInfo = result.DecryptionResult?.EncryptionInfo ?? EncryptionInfo.NotProcessed;
            SignInfo signInfo = result.VerifyResult?.SignatureStatus ?? SignInfo.NotSigned;
            ReportDecryptionResult(DecryptedType, encInfo, signInfo, result.MoreInfo);
        }

        /// <summary>
        /// Removes the add-in's mark from the message class.
        /// </summary>
        public void RestoreMsgClass()
        {
            string msgClass = _miLayer?.MessageClass;
            if (msgClass != null && msgClass.Contains(CMsgClassExtensionForDecryption))
                _miLayer.MessageClass = msgClass.Replace(CMsgClassExtensionForDecryption, string.Empty);
        }

        /// <summary>
        /// Finds the next armoured PGP block of text from start: the block, its header line, the
        /// text before and after it; start moves past the block.
        /// </summary>
        internal bool GetEncBlock(string text, out string block, out string header, out string before, out string after, ref int start, bool signedBlock)
        {
            text = text ?? string.Empty;
            string begin = signedBlock ? Strings.STR_PGPASCII_HDR7 : Strings.STR_PGPASCII_HDR7_2;
            string end = signedBlock ? "-----END PGP SIGNATURE-----" : "-----END PGP MESSAGE-----";
            int from = text.IndexOf(begin, Math.Min(start, text.Length), StringComparison.Ordinal);
            int to = from < 0 ? -1 : text.IndexOf(end, from, StringComparison.Ordinal);
            if (to < 0)
            {
                block = text;
                header = string.Empty;
                before = after = string.Empty;
                return false;
            }
            to += end.Length;
            block = text.Substring(from, to - from);
            header = begin;
            before = text.Substring(0, from);
            after = text.Substring(to);
            start = to;
            return true;
        }

        /// <summary>
        /// Decrypts an attachment of an inline mail that must be shown decrypted at once and hides
        /// the encrypted original.
        /// </summary>
        private bool HandleDecryptMailRightNow_PgpInline_PurifyAttachments(CryptoProcessorAttachment attachment)
        {
            attachment.DecryptAttachment();
            string decrypted = attachment.DecryptedFile;
            if (string.IsNullOrEmpty(decrypted))
                return false;
            AddAttachment(EAttachmentTyp.eInsertedDecryptedData, decrypted);
            return ProcessAttachment((AttachmentLayer)attachment.AttachmentLayer, null, true);
        }

        /// <summary>
        /// Shows the decrypted content before the mail is printed.
        /// </summary>
        public void PrepareMailForPrinting()
        {
            if (!IsProcessed && DoPGPProcessing)
                Decrypt(false, false, false, true);
        }

        /// <summary>
        /// Decrypts the mail and saves it, decrypted, as a file.
        /// </summary>
        public string SaveAsDecryptedIncludingNonPgpParts(string path, bool allowOverride, object type, bool ignoreMdcError)
        {
            if (File.Exists(path) && !allowOverride)
                throw new IOException(path);
            if (!Decrypt(false, true, true, false, ignoreMdcError))
                return null;
            ((dynamic)(_miLayer as MailItemLayer).Item).SaveAs(path, type);
            return path;
        }

        #endregion

        #region compose: forward, reply and send again

        /// <summary>
        /// Fills this compose mail with the decrypted attachments of its decrypted parent.
        /// </summary>
        public bool ConstructFromDecrypted(IMailItemLayer parentLayer, bool withAttachments, bool refreshBody)
        {
            if (parentLayer == null || parentLayer == _miLayer || !parentLayer.IsChangedByItemProcessor)
                return false;
            __constructFromLayer = parentLayer;
            try
            {
                bool ok = !withAttachments || LoadMessageContent(null);
                if (refreshBody)
                    _miLayer.NeedRefreshBody = true;
                return ok;
            }
            finally
            {
                __constructFromLayer = null;
            }
        }

        /// <summary>
        /// Prepares a mail sent again from a decrypted item: it is a new outgoing mail.
        /// </summary>
        public void DoSend()
        {
            RestoreMsgClass();
            IsPGPProcessed = false;
        }

        #endregion

        #region send: sign inline

        public bool SignOnlyPGPPartioned(SendOptions sendOptions)
        {
            using (new GupAutomaticLogger())
            {
                _miLayer.InternetCodepage = Encoding.UTF8.CodePage;
                object result;
                if (!sendOptions.ExecQTask(out result, Encoding.UTF8.GetBytes(_miLayer.Body ?? string.Empty), true))
                    return false;
                string body = ((QTaskResult)result).ToString(Encoding.UTF8);

                if (!EncryptSignAllAttachments(sendOptions))
                    return false;
                AddEncryptedSignedAttachments(sendOptions);
                _miLayer.BodyFormat = OlBodyFormat.olFormatPlain;
                _miLayer.Body = body;
                DeleteMarkedAttachments();
                return true;
            }
        }

        #endregion

        #region nested classes

        /// <summary>
        /// Waits for the signer's key that the key downloader fetches.
        /// </summary>
        private class AutoImportClosure
        {
            public CryptoProcessorMail Owner;
            public bool HasPublicKeys;
            public ManualResetEvent CompletionWaitHandle;
            public string SignerKeyId;

            public void OnDownloadCompleted(object sender, EventArgs e)
            {
                (sender as GuiTimer)?.Stop();
                HasPublicKeys = GnuPGKeyList.Instance().PublicKeys(SignerKeyId, GnuPGKeyCacheObject.EKeyUsage.AllKeys, true).Any();
                CompletionWaitHandle.Set();
            }
        }

        /// <summary>
        /// Applies a decryption result on Outlook's thread: stores it in the mail info and tells
        /// the listeners (the reading pane).
        /// </summary>
        private class DecryptResultApplier
        {
            public CryptoProcessorMail Owner;
            public EncryptionInfo EncryptionInfo;
            public SignInfo SignInfo;
            public string TechnicalInfo;
            public string AdditionalInfo;

            public void ApplyDecryptResult()
            {
                if (Owner.IsDisposed)
                    return;
                PgpMailInfo info = Owner.MailInfo;
                info.EncryptionInfoResult = EncryptionInfo;
                info.SignatureInfoResult = SignInfo;
                info.MoreInfo = TechnicalInfo;
                Owner.FireOnDecryptStatusChangedNotifer(EncryptionInfo, SignInfo, TechnicalInfo, Owner.FinalCryptoResult);
            }
        }

        #endregion
    }
}
