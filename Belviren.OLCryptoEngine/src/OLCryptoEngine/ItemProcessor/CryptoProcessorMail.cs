/*
 * Holds the mail processor's constants, fields and helpers: the message-class mark that flags a
 * decrypted view, the PGP/MIME attachment names, the cached mail classification, the two notifier
 * managers, attachment adding with duplicate detection, and checking of an encryption result. The
 * constructor binds the processor to its item layer. IsDisposed is simply a null layer, so Dispose
 * clears it last and several members return early on it. MailInfo is computed lazily through the
 * review service and reused until ForceCalculateMailInfo clears it; listeners subscribe to the
 * notifier managers, which the Fire methods call and Dispose releases.
 */
using Belviren.GPG;
using static Belviren.GPG.GnuPG;
using static Belviren.GPG.StatusEvaluator;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools;
using Belviren.Tools.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.CSharp.RuntimeBinder;


namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public partial class CryptoProcessorMail : IItemRestoreProcessor, ICryptoProcessorMail
    {
        #region CMsgClasses and CFileNames and Boundaries

        /// <summary>
        /// Appended to the message class while the decrypted view is shown; IsProcessed looks for
        /// it and RestoreMsgClass removes it.
        /// </summary>
        public const string CMsgClassExtensionForDecryption = ".GPG4O_Decrypted";

        public const string CPgpMimeFilenameExchangeContainer = "PGPAttachment";
        /// <summary>
        /// These two names are matched ignoring case by RemovePgpRelatedAttachments.
        /// </summary>
        public const string CPgpMimeFilenameSignatureAttachment = "signature.asc";
        public const string CPgpMimeFileNameEncryptionAttachment = "encrypted.asc";
        public const string CPgpMimeBoundaryPreceeder = "=-gpg4o-";

        #endregion

        #region Fields

        private bool isReady = true;
        private bool isCheckPending;
        private IPgpStyleReviewService reviewService;
        /// <summary>
        /// Released and cleared by Dispose.
        /// </summary>
        private KeyDownloader keyDownloader;
        private Belviren.GpgQueue.IQTaskResult cryptoTaskResult;

        #endregion

        #region ctor

        public CryptoProcessorMail(IMailItemLayer miLayer)
        {
            // A null layer is refused here because a null _miLayer is exactly what IsDisposed
            // reports.
            this._miLayer = miLayer ?? throw new ArgumentNullException(nameof(miLayer));

            // Plain-text reading mode is read once from the feature settings, at construction.
            SetPlainTextMode(Environment.FeaturesCryptoEngine.IsReadAsPlainTextModeActive);
            // The review service classifies the item's PGP style and feeds MailInfo.
            this.reviewService = new PgpStyleReviewService(this._miLayer);
        }

        #endregion

        #region Helper

        /// <summary>
        /// Summary description: Get appropriated helper for logging.
        /// </summary>
        protected IBasicLogger LayerLog { get { return _miLayer ?? (IBasicLogger)GupLogger.GetBasicLogger(); } }


        #endregion

        #region ConstructOptions

        /// <summary>
        /// During ConstructFromDecrypted this is the decrypted parent, otherwise the mail itself,
        /// so content loading reads from whichever layer is the source.
        /// </summary>
        protected IMailItemLayer ConstructFromLayer => __constructFromLayer ?? _miLayer;

        protected CryptoProcessorMail ConstructFromCryptoProc => this.ConstructFromLayer.GetItemProcessor<CryptoProcessorMail>();

        #endregion

        #region NotifyEvents Decryption and Processed-Construction of MimeMessage

        private string decryptedBody;
        private string decryptedType;
        private byte[] rawData;
        private Microsoft.Office.Interop.Outlook.OlBodyFormat decryptedBodyFormat;

        /// <summary>
        /// Evaluated Body from Mail with decrypted Content.
        /// </summary>
        public string DecryptedBody { get { return this.decryptedBody; } protected set { this.decryptedBody = value; } }
        /// <summary>
        /// Bodytype.
        /// </summary>
        public string DecryptedType { get { return this.decryptedType; } protected set { this.decryptedType = value; } }

        private byte[] GetRawData()
        {
            return this.rawData;
        }

        private void SetRawData(byte[] data)
        {
            this.rawData = data;
        }

        public Microsoft.Office.Interop.Outlook.OlBodyFormat DecryptedBodyFormat { get { return this.decryptedBodyFormat; } protected set { this.decryptedBodyFormat = value; } }

        /// <summary>
        /// Replaced only through SetDecryptedNotifier; Dispose disposes whichever instance is
        /// current.
        /// </summary>
        private NotifyEventManager decryptedNotifier = new NotifyEventManager();

        public NotifyEventManager NotifyEventMailDecrypted
        {
            get { return this.decryptedNotifier; }
        }

        private void SetDecryptedNotifier(NotifyEventManager notifier)
        {
            this.decryptedNotifier = notifier;
        }

        private NotifyEventManager constructedNotifier = new NotifyEventManager();

        public NotifyEventManager NotifyEventMailConstructed
        {
            get { return this.constructedNotifier; }
        }

        private void SetConstructedNotifier(NotifyEventManager notifier)
        {
            this.constructedNotifier = notifier;
        }
        #endregion

        #region Notifier

        /// <summary>
        /// Raises the OnDecryptStatusChanged for caller.
        /// </summary>
        protected void FireOnDecryptStatusChangedNotifer(EncryptionInfo encInfo = EncryptionInfo.NotProcessed, SignInfo signInfo = SignInfo.NotProccessed, string moreInfo = "", GpgQueue.IQTaskResult cryptoResult = null)
        {
            if (this.NotifyEventMailDecrypted != null)
            {
                // Invokes the delegates.
                this.NotifyEventMailDecrypted.NotifyAll(this,
                    new EventArgsCryptoResult(encInfo, signInfo, moreInfo, cryptoResult));
            }
        }

        protected void FireOnConstructedNotifer()
        {
            if (this.NotifyEventMailConstructed != null)
            {
                // Invokes the delegates.
                this.NotifyEventMailConstructed.NotifyAll(this, null);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// States if the object was already disposed.
        /// </summary>
        public bool IsDisposed { get { return _miLayer == null; } }
        /// <summary>
        /// A second call sees IsDisposed and returns, so disposing twice does nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (IsDisposed)
                return;

            if (this.keyDownloader != null)
            {
                this.keyDownloader.Dispose();
                this.keyDownloader = null;
            }

            // Both managers are disposed before the layer is dropped; clearing _miLayer last is
            // what makes IsDisposed true, which stops a pending DecryptResultApplier from touching
            // the mail info.
            this.NotifyEventMailDecrypted.Dispose();
            this.NotifyEventMailConstructed.Dispose();

            this._miLayer = null;
        }

        #endregion

        #region PGP Info-Eval

        private PgpMailInfo mailInfo;

        /// <summary>
        /// Gets the type of the mail.
        /// </summary>
        public PgpMailInfo MailInfo
        {
            get
            {
                if (this.mailInfo != null)
                {
                    return this.mailInfo;
                }

                // The first read asks the review service to classify the mail; the result is
                // cached, so later changes to the item are not seen until ForceCalculateMailInfo.
                this.mailInfo = this.reviewService.CheckPGPStyleOfMailItem();

                // The field is already set here, so reading MailInfo inside the log message
                // returns the cache instead of recursing.
                LayerLog.LogNormal($"Decrypted Mailinfo calculated {MailInfo.MailType}");

                return this.mailInfo;
            }
        }

        private void SetMailInfo(PgpMailInfo info)
        {
            this.mailInfo = info;
        }

        public void ForceCalculateMailInfo()
        {
            // Clearing the cache and then reading the property forces a fresh classification right
            // away; Decrypt relies on this before choosing its path by mail type.
            SetMailInfo(null);
            // ReSharper disable once UnusedVariable
            var mi = MailInfo;
        }

        /// <summary>
        /// States if mail is a PGP Mail.
        /// </summary>
        public bool IsPGPMail
        {
            get
            {
                // A mail counts only when it is encrypted or signed and its type is not
                // NoCryptMail.
                return (MailInfo.EncSigInfo.IsEncryptedOrSigned && MailInfo.MailType != PgpMailType.NoCryptMail);
            }
        }

        #endregion

        #region Others

        /// <summary>
        /// Telss CryptMails if they already had been processed (MesageClass changed/must be restored).
        /// </summary>
        public bool IsProcessed
        {
            get
            {
                // The mark alone is not enough: the item must also be unsaved, so a saved item
                // still carrying the mark is treated as unprocessed.
                return _miLayer != null
                    && _miLayer.MessageClass.Contains(CMsgClassExtensionForDecryption)
                    && _miLayer.Saved == false;
            }
        }

        /// <summary>
        /// If this is set then changes of the mail are not allowed.
        /// This ensures that no changes were done by someone else, so you
        /// gan go on working safely.
        /// </summary>
        public bool DoNotChangeMail
        {
            get
            {
                if (_miLayer == null)
                    return false;
                // Write protection lives on the layer itself; ConstructMail sets
                // BypassWriteProtection while it writes the decrypted view.
                return ((OlAbstractLayer)_miLayer).IsWriteProtected;
            }
            protected set
            {
                if (_miLayer != null)
                    ((OlAbstractLayer)_miLayer).IsWriteProtected = value;
            }
        }
        #endregion

        #region SingleKeyDecryption

        private bool isPlainTextMode;

        private bool IsPlainTextMode()
        {
            return this.isPlainTextMode;
        }

        private void SetPlainTextMode(bool active)
        {
            this.isPlainTextMode = active;
        }
        #endregion

        #region Crypto Key Retrieval

        /// <summary>
        /// Removes the PGP/MIME encryption and signature attachments from the mail.
        /// </summary>
        public void RemovePgpRelatedAttachments()
        {
            using (new GupAutomaticLogger())
            {
                // Every attachment whose file name equals encrypted.asc or signature.asc, ignoring
                // case, is removed.
                _miLayer.Attachments.RemoveAttachments(att =>
                    string.Compare(att.FileName, CPgpMimeFileNameEncryptionAttachment, StringComparison.InvariantCultureIgnoreCase) == 0
                 || string.Compare(att.FileName, CPgpMimeFilenameSignatureAttachment, StringComparison.InvariantCultureIgnoreCase) == 0);
            }
        }

        #endregion

        #region Read As Plain-Text

        private bool isProcessing;

        private static Dictionary<string, string> ParseRecipientKeys(string mpSignature)
        {
            // Syntax: <a href="mailto:address">address</a></span>
            // split into single ref
            // get body from each citation

            Dictionary<string, string> dicResult = new Dictionary<string, string>();

            int pos = 0;
            pos = mpSignature.IndexOf("mailto:", pos, StringComparison.CurrentCultureIgnoreCase);
            while (pos > -1)
            {
                // Seven is the length of "mailto:", so pos now points at the first character of
                // the address.
                pos += 7;
                int lpos = mpSignature.IndexOf("\"", pos);
                // Requiring lpos > pos skips an empty address and a link with no closing quote.
                if (lpos > pos)
                {
                    var mail = mpSignature.Substring(pos, lpos - pos);

                    var data = mail.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                    if (data.Length > 0)
                    {
                        var el = data[0].ToLower();
                        if (dicResult.ContainsKey(el) == false)
                            dicResult.Add(el, mail);
                    }
                }
                // The search resumes just past the previous "mailto:", so each link is visited
                // once and the loop ends when no further match is found.
                pos = mpSignature.IndexOf("mailto:", pos);
            }
            return dicResult;
        }

        #endregion

        #region AddAttachments and Extra-AddAttachment Methods

        /// <summary>
        /// Reuses an existing attachment instead of adding a duplicate. A name match ignoring case
        /// counts when the sizes agree or, failing that, when mapiProps holds a "4082" value equal
        /// to the attachment's ContentId. Otherwise the file is added and linked to the message
        /// with the given type; the result is null if the layer returns no AttachmentLayer.
        /// </summary>
        public AttachmentLayer AddAttachment(EAttachmentTyp attTyp, string fileName, Dictionary<string, object> mapiProps = null)
        {
            using (new GupAutomaticLogger())
            {
                // Only the bare file name is compared, so a file in a temporary folder matches an
                // attachment of the same name.
                var fileinfo = new FileInfo(fileName);
                foreach (IAttachmentLayer attach in _miLayer.Attachments)
                {
                    var retVal = string.Compare(attach.FileName, fileinfo.Name, StringComparison.InvariantCultureIgnoreCase) == 0;

                    if (retVal == true)
                    {
                        var sameContent = attach.Size == fileinfo.Length;

                        if (sameContent == false && mapiProps != null && mapiProps.ContainsKey("4082"))
                        {
                            string attachContentId = (attach as AttachmentLayer).ContentId;
                            sameContent = mapiProps["4082"] as string == attachContentId;
                        }

                        retVal &= sameContent;

                    }

                    if (retVal == true)
                    {
                        return attach as AttachmentLayer;
                    }
                }

                var att = _miLayer.Attachments.AddAttachment(fileName, mapiProps) as AttachmentLayer;
                if (att != null)
                {
                    // The new attachment's processor is told which role it plays for this message.
                    att.GetItemProcessor<CryptoProcessorAttachment>().LinkAttachmentToMessage(attTyp);

                    return att;
                }
                return null;
            }
        }

        /// <summary>
        /// Writes the bytes to a temporary file from TempFileHelper under the given name and adds
        /// that file; the helper is disposed only after AddAttachment has returned.
        /// </summary>
        public AttachmentLayer AddAttachment(EAttachmentTyp attTyp, string fileName, byte[] data, Dictionary<string, object> mapiProps = null)
        {
            using (TempFileHelper tfh = new TempFileHelper(fileName, true))
            {
                //save data to temp-folder with given filename
                File.WriteAllBytes(tfh.Filename, data);

                //add attachment to mail
                var att = AddAttachment(attTyp, tfh.Filename, mapiProps);

                return att;
            }
        }

        #endregion

        #region Eval MessageEvaluation

        /// <summary>
        /// Turns a failing encryption result into a CryptoProcessorException and returns quietly
        /// when it passes or is null. Recipients without a usable key always fail with InvalidKeys;
        /// untrusted keys fail with UntrustedKeys unless AlwaysTrustKeys is set; after that, a
        /// failed encryption or a bad signature fails with the evaluated status message.
        /// </summary>
        private void ValidateEncryptionResult(EncryptionResult encRes)
        {
            if (encRes == null)
                return;

            if (encRes.HaveInvalidRecipients)
            {
                string invalidPublicKeysString = string.Empty;
                string invalidPublicKeysStringForTrust = string.Empty;
                // Each invalid recipient goes onto one of two lists, one per line: untrusted keys
                // apart from every other reason.
                foreach (var de in encRes.InvalidRecipients)
                {
                    if (de.Value == InvalidRecipientReason.KeyNotTrusted)
                    {
                        GupString.AddLine(ref invalidPublicKeysStringForTrust, de.Key);
                    }
                    else
                    {
                        GupString.AddLine(ref invalidPublicKeysString, de.Key);
                    }
                }

                //check : no public keys available for this recipients
                if (invalidPublicKeysString.Length > 0)
                {
                    // The missing-key check runs first, so when both lists are filled only
                    // InvalidKeys is reported.
                    throw new CryptoProcessorException(ECryptoProcessorError.InvalidKeys,
                        "Recipients_without_withpublickeys.Message",
                        invalidPublicKeysString);
                }

                //check : keys not trusted
                if (invalidPublicKeysStringForTrust.Length > 0 && Environment.ConfigGnuPG.OpenPGP_AlwaysTrustKeys == false)
                {
                    throw new CryptoProcessorException(ECryptoProcessorError.UntrustedKeys,
                        "Recipients_without_withpublickeys.Message",
                        invalidPublicKeysStringForTrust);
                }
            }

            var message = StatusEvaluator.GetEvaluatedStringAfterEncrypt(encRes);

            // The status message is built before this check so the exception can carry it.
            if (encRes.EncryptionInfo == EncryptionInfo.EncryptionFailed ||
                encRes.SignResult.SignInfo == SignInfo.SignBad)
            {
                throw new CryptoProcessorException(ECryptoProcessorError.UnknownErrorEncryptionSigning,
                    message,
                    null);
            }
        }

        #endregion
    }
}
