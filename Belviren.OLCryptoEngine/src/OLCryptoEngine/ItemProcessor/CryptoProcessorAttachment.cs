/*
 * Wraps one mail attachment layer and runs PGP work on it through queued GPG tasks. It classifies
 * the attachment from its bytes, MIME tag and file name, decrypts it or verifies it (inline or
 * against a detached signature), and encrypts or signs it for sending. Classification is lazy: the
 * PGPFile parse of the attachment data is built once and cached. Several Is* getters also set the
 * transport or crypto-data flag as a side effect, so reading them changes what IsCryptoData and
 * IsCryptoTransport report later. Decrypt and verify outcomes land in CryptoResult and the
 * SigInfo, EncInfo and MoreInfo fields, the output file is held in m_DecFilename, and Dispose
 * releases both.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Belviren.Tools.Logging;
using Belviren.GpgQueue;
using Belviren.GPG;

using static Belviren.GPG.GnuPG;
using Belviren.Tools;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public partial class CryptoProcessorAttachment : IItemInfoProcessor
    {
        #region Attributes
        /// <summary>
        /// Partner attachment whose bytes are checked together with this one; VerifyAttachment uses
        /// it only when this attachment is not inline-signed.
        /// </summary>
        private IAttachmentLayer m_DetachedSignatureLayer;

        private IAttachmentLayer m_attLayer = null;
        /// <summary>
        /// Holder of the decrypted, extracted or copied output file. Null means nothing has been
        /// produced yet, and DecryptedFile relies on that to trigger a lazy decrypt.
        /// </summary>
        private TempFileHelper m_DecFilename = null;
        /// <summary>
        /// Both status fields start as not processed and change only when a decrypt or verify task
        /// reports back.
        /// </summary>
        private SignInfo m_sigInfo = SignInfo.NotProccessed;
        private EncryptionInfo m_encInfo = EncryptionInfo.NotProcessed;
        private string m_MoreInfo = String.Empty;

        /// <summary>
        /// These flags are set from outside through SetAttType, and the lazy content checks below
        /// can switch the transport and crypto-data flags on.
        /// </summary>
        bool m_IsOwnPublicKey = false;
        bool m_CryptoTransport = false;
        // indicates that this attachment contains essential parts of the crypto message body
        // which is not visible for the user, but importand for crypto-processing
        bool m_CryptoData = false;
        bool m_InsertDecryptedData = false;
        private IQTaskResultDecryptVerifyFile m_CryptoResult = null;
        /// <summary>
        /// Kept after a successful EncryptSignAttachment so repeated calls reuse its result instead
        /// of running GPG again; cleared on failure.
        /// </summary>
        private QTaskEncryptSignFile m_CryptoEncryptSignTask = null;
        private IQTaskResultEncryptSignFile m_EncryptSignResult = null;
        /// <summary>
        /// Lazily built parse of AttachmentLayer.Data; see the PGPFile property.
        /// </summary>
        private PGPFile m_PGPFile = null;
        #endregion

        public CryptoProcessorAttachment(IAttachmentLayer attLayer)
        {
            SetAttachmentLayer(attLayer);
        }

        #region Properties

        public IAttachmentLayer AttachmentLayer
        {
            get
            {
                return m_attLayer;
            }
        }

        void SetAttachmentLayer(IAttachmentLayer a)
        {
            m_attLayer = a;
        }

        public IAttachmentLayer DetachedSignatureLayer
        {
            get
            {
                return m_DetachedSignatureLayer;
            }
            set
            {
                // A file that is itself a PGP signature never keeps a detached partner, and the
                // setter discards the value. Reading IsPgpSignatureFile here also parses the data
                // and may set the transport flag.
                m_DetachedSignatureLayer = IsPgpSignatureFile ? null : value;
            }
        }

        public string RealFileName
        {
            get
            {
                // Reading DecryptedFile can start a decryption, so this getter is not free. It
                // returns empty when nothing was decrypted or copied.
                if (!String.IsNullOrEmpty(DecryptedFile))
                {
                    return new FileInfo(DecryptedFile).Name;
                }
                return String.Empty;
            }
        }

        string GetAttachmentFilename()
        {
            // Fallback name for unnamed attachments, so index 3 gives "attachment3". A real file
            // name wins, with GPG extensions stripped so the output does not keep them.
            string strFileName = "attachment" + AttachmentLayer.Index.ToString();
            if (!String.IsNullOrEmpty(AttachmentLayer.FileName))
            {
                strFileName = AttachmentLayer.FileName;
                strFileName = GnuPG.RemoveGpgExtensions(strFileName);
            }
            return strFileName;
        }

        public SignInfo SigInfo
        {
            get
            {
                return m_sigInfo;
            }
        }

        void SetSigInfo(SignInfo a)
        {
            m_sigInfo = a;
        }

        public EncryptionInfo EncInfo
        {
            get
            {
                return m_encInfo;
            }
        }

        void SetEncInfo(EncryptionInfo a)
        {
            m_encInfo = a;
        }

        public string MoreInfo
        {
            get
            {
                return m_MoreInfo;
            }
        }

        void SetMoreInfo(string a)
        {
            m_MoreInfo = a;
        }

        public void SetAttType(EAttachmentTyp attType)
        {
            // eUnknown leaves every flag as it was. Any other type switches on at most the one
            // matching flag and clears the other three, so eCryptoData clears transport,
            // inserted-data and own-key.
            if (attType != EAttachmentTyp.eUnknown)
            {
                SetCryptoData(attType == EAttachmentTyp.eCryptoData);
                SetCryptoTransport(attType == EAttachmentTyp.eCryptoTransport);
                SetInsertDecryptedData(attType == EAttachmentTyp.eInsertedDecryptedData);
                IsOwnPublicKey = attType == EAttachmentTyp.eOwnPublicKey;
            }
        }

        public bool IsOwnPublicKey
        {
            get
            {
                return m_IsOwnPublicKey;
            }
            protected set
            {
                m_IsOwnPublicKey = value;
            }
        }
        /// <summary>
        /// Indicates that this attachment is inline attachment
        /// </summary>
        public bool IsInlineAttachment
        {
            get
            {
                return AttachmentLayer.IsInlineAttachment;
            }
        }

        protected bool CryptoTransport
        {
            get
            {
                return m_CryptoTransport;
            }
        }

        void SetCryptoTransport(bool a)
        {
            m_CryptoTransport = a;
        }
        /// <summary>
        /// Is attachment a attachment used to transport an cryptographic header or footer?
        /// </summary>
        public bool IsCryptoTransport
        {
            get
            {
                // Evaluation stops at the first true term. Each content check that matches also
                // sets the transport flag, so a later read short-circuits on CryptoTransport.
                return CryptoTransport ||
                       IsPgpSignatureFile ||
                       IsPgpMimeVersionFile ||
                       IsPgpExchHtmFile;
            }
        }

        protected bool CryptoData
        {
            get
            {
                return m_CryptoData;
            }
        }

        void SetCryptoData(bool a)
        {
            m_CryptoData = a;
        }

        public bool IsCryptoData
        {
            get
            {
                // Transport wins, and a transport attachment is never crypto data. With the flag
                // clear and CryptoData false, IsPgpSigned is read first and IsPgpEncrypted only if
                // it is not signed; either match also sets the crypto-data flag.
                return !CryptoTransport && (CryptoData || IsPgpSigned || IsPgpEncrypted);
            }
        }

        protected bool InsertDecryptedData
        {
            get
            {
                return m_InsertDecryptedData;
            }
        }

        void SetInsertDecryptedData(bool a)
        {
            m_InsertDecryptedData = a;
        }

        /// <summary>
        /// Indicates if attachment has to be inserted into the body.
        /// This is the case if a signed message was decrypted.
        /// </summary>
        public bool IsInsertDecryptedData
        {
            get
            {
                return InsertDecryptedData;
            }
        }

        /// <summary>
        /// Result of the last decrypt or verify task
        /// </summary>
        public IQTaskResultDecryptVerifyFile CryptoResult
        {
            get
            {
                return m_CryptoResult;
            }
            protected set
            {
                m_CryptoResult = value;
            }
        }

        public void DecryptAttachment(bool ignoreMdcError = false)
        {
            // GPG runs only for encrypted data, and only when no output exists yet or the stored
            // result failed on the passphrase. A retry after a wrong passphrase therefore runs
            // again, while a successful decryption is reused.
            if (IsPgpEncrypted)
            {
                if (m_DecFilename == null ||
                    CryptoResult.DecryptionResult.IsPassphraseError
                    )
                {
                    using (QTaskDecryptVerifyFile task = new QTaskDecryptVerifyFile(GetStatusModelContext()))
                    {
                        task.OutputFilename = GetAttachmentFilename();
                        task.PreferRealFileName = true;
                        task.InputData = new MemoryStream(AttachmentLayer.Data);
                        // ignoreMdcError is passed straight to the task, so the caller decides
                        // whether an integrity-check failure is tolerated for this run.
                        task.SetIgnoreMdcError(ignoreMdcError);
                        task.Start();
                        // The status fields are overwritten from every run, failed ones included,
                        // so they always reflect the latest attempt.
                        CryptoResult = task.Result;
                        SetEncInfo(CryptoResult.DecryptionResult.EncryptionInfo);
                        SetSigInfo(CryptoResult.DecryptionResult.VerifyResult.SignatureStatus);
                        SetMoreInfo(CryptoResult.MoreInfo);

                        // Only a successful decryption keeps the output file. On failure
                        // m_DecFilename stays null, so the next DecryptedFile read tries again.
                        if (CryptoResult.DecryptionResult.EncryptionInfo == EncryptionInfo.EncryptionOK)
                        {
                            m_DecFilename = new TempFileHelper(task.Result.Filename, true, true, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the decrypted attachment file.
        /// If attachment could not be decrypted, return an empty string.
        /// </summary>
        public string DecryptedFile
        {
            get
            {
                if (IsPgpEncrypted)
                {
                    // Encrypted attachments decrypt lazily on first read. An exception is logged
                    // and recorded as EncryptionFailed instead of being thrown, so the caller just
                    // sees an empty string.
                    if (m_DecFilename == null)
                    {
                        try
                        {
                            DecryptAttachment();
                        }
                        catch (Exception ex)
                        {
                            SetEncInfo(EncryptionInfo.EncryptionFailed);
                            GupLogger.LogException(ex);
                        }
                    }
                }
                else if (IsInsertDecryptedData)
                {
                    // workaround to use the same filename for decrypted message.
                    // mapi inline attachments are embedded with the name of the original sign/cipher text file.
                    m_DecFilename = new TempFileHelper(AttachmentLayer.FileName, true, false, true);
                    // Inserted data is already plaintext, so the raw bytes are copied. This
                    // happens on every read, which builds a new holder and rewrites the file each
                    // time.
                    File.WriteAllBytes(m_DecFilename.Filename, AttachmentLayer.Data);
                }
                // The path is returned only if the file exists on disk at this moment; otherwise
                // the result is empty.
                if (m_DecFilename != null && File.Exists(m_DecFilename.Filename))
                {
                    return m_DecFilename.Filename;

                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Use the given data to check the attachment data for inconsistencies.
        /// This method is needed to check the signature attachments. (Detached Signature)
        /// </summary>
        /// <param name="verifyData"></param>
        public void VerifyDetached(byte[] verifyData)
        {
            // Both byte arrays go to temp files whose holders are disposed when these using blocks
            // end, so the verify task runs and finishes entirely inside them.
            using (TempFileHelper sigAttachment = new TempFileHelper())
            {
                using (TempFileHelper verifySigAttachment = new TempFileHelper())
                {
                    File.WriteAllBytes(sigAttachment.Filename, AttachmentLayer.Data);
                    File.WriteAllBytes(verifySigAttachment.Filename, verifyData);
                    string filenameSig;
                    string filenameVerify;
                    // Traced through GetDetachedStatusModel: when this attachment is a signature
                    // file, its own bytes become the model's FileNameSignature and the passed data
                    // its FileName. Otherwise the passed bytes are the signature and this
                    // attachment is the signed content.
                    if (IsPgpSignatureFile)
                    {
                        filenameSig = verifySigAttachment.Filename;
                        filenameVerify = sigAttachment.Filename;
                    }
                    else
                    {
                        filenameSig = sigAttachment.Filename;
                        filenameVerify = verifySigAttachment.Filename;
                    }
                    QTaskVerifyDetachedFile task = new QTaskVerifyDetachedFile(GetDetachedStatusModel(filenameSig, filenameVerify));
                    try
                    {
                        task.Start();
                        CryptoResult = task.Result;
                        // A detached verify sets only SigInfo and MoreInfo; EncInfo keeps its
                        // earlier value.
                        SetSigInfo(CryptoResult.VerifyResult.SignatureStatus);
                        SetMoreInfo(CryptoResult.MoreInfo);
                        return;
                    }
                    finally
                    {
                        task.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Verify a attachment and returns the verification result.
        /// </summary>
        public void VerifyAttachment()
        {
            // Verification happens at most once. Any stored result, including one left by an
            // earlier decrypt, ends the call at once.
            if (CryptoResult != null)
            {
                return;
            }
            IAttachmentLayer attDetached = DetachedSignatureLayer;
            if (IsPgpSigned)
            {
                // The return value is unused here. The call makes a failing sender lookup throw
                // CryptoProcessorException before any GPG work starts.
                GetExpectedMailAddress();
                using (QTaskDecryptVerifyFile task = new QTaskDecryptVerifyFile(GetStatusModelContext()))
                {
                    task.OutputFilename = GetAttachmentFilename();
                    task.PreferRealFileName = true;
                    task.InputData = new MemoryStream(AttachmentLayer.Data);
                    task.Start();
                    CryptoResult = task.Result;
                    SetEncInfo(CryptoResult.DecryptionResult.EncryptionInfo);
                    SetSigInfo(CryptoResult.DecryptionResult.VerifyResult.SignatureStatus);
                    SetMoreInfo(CryptoResult.MoreInfo);

                    // The extracted signed content is kept only when the signature came back
                    // SignOK.
                    if (SigInfo == SignInfo.SignOK)
                    {
                        m_DecFilename = new TempFileHelper(task.Result.Filename, true, true, false);
                    }
                }
            }
            else if (attDetached != null)
            {
                // workaround to use the same filename for decrypted message.
                // mapi inline attachments are embedded with the name of the original sign/cipher text file.
                m_DecFilename = new TempFileHelper(AttachmentLayer.FileName, true, false, true);
                // This attachment's bytes are kept as the output file under its own name, so
                // DecryptedFile can return them after verification.
                File.WriteAllBytes(m_DecFilename.Filename, AttachmentLayer.Data);

                // In this branch this attachment is the signed content and the partner layer
                // supplies the signature bytes, following the role mapping in VerifyDetached.
                VerifyDetached(m_DetachedSignatureLayer.Data);
            }
        }

        public IQTaskResultEncryptSignFile EncryptSignResult
        {
            get
            {
                return m_EncryptSignResult;
            }
        }

        void SetEncryptSignResult(IQTaskResultEncryptSignFile a)
        {
            m_EncryptSignResult = a;
        }

        public string EncryptedSignedFile
        {
            get
            {
                if (EncryptSignResult == null)
                {
                    return String.Empty;
                }
                return EncryptSignResult.Filename;
            }
        }

        public bool EncryptSignAttachment(SendOptions sendOptions, bool asciiArmor = false)
        {
            // The task is built and run only when none is cached. QTaskFactory picks the operation
            // from sendOptions, and asciiArmor, file name and index are passed along.
            if (m_CryptoEncryptSignTask == null)
            {
                m_CryptoEncryptSignTask = QTaskFactory.GetQTask(sendOptions,
                                                                             AttachmentLayer.Data,
                                                                             asciiArmor,
                                                                             AttachmentLayer.FileName,
                                                                             AttachmentLayer.Index) as
                                         QTaskEncryptSignFile;
                // Process QTask
                m_CryptoEncryptSignTask.Start();
                SetEncryptSignResult(m_CryptoEncryptSignTask.Result);
            }
            // if crypto operation failed, set crypto result to null
            if (!m_CryptoEncryptSignTask.Result.TaskSucceeded ||
                String.IsNullOrEmpty(EncryptedSignedFile) ||
                !File.Exists(EncryptedSignedFile))
            {
                m_CryptoEncryptSignTask = null;
            }
            return m_CryptoEncryptSignTask != null;
        }

        public byte[] DecryptedData
        {
            get
            {
                // Only encrypted attachments yield bytes. Inserted or verified plaintext returns
                // null even when DecryptedFile has a path, and reading this may start a
                // decryption.
                if (IsPgpEncrypted)
                {
                    string strDecFilename = DecryptedFile;
                    if (!String.IsNullOrEmpty(strDecFilename) && File.Exists(strDecFilename))
                    {
                        return File.ReadAllBytes(strDecFilename);
                    }
                }
                return null;
            }
        }

        public string GetDecryptedTextFile()
        {
            byte[] decData = DecryptedData;
            if (decData == null)
            {
                return String.Empty;
            }
            // The decrypted bytes are decoded with the attachment layer's encoding; the result is
            // empty when there is no decrypted data.
            return AttachmentLayer.Encoding.GetString(decData);
        }

        public bool IsPgpExchHtmFile
        {
            get
            {
                using (new GupAutoLoggerTimeStamp())
                {
                    string strFilenameAttachment = (AttachmentLayer.FileName ?? String.Empty).ToLower();

                    bool isPgpExchHtmFile = false;
                    // The comparison is case-insensitive because the name was lower-cased. A file
                    // starting with exch.txt.htm counts when its content is encrypted or is not a
                    // detached signature, and a match marks the attachment as transport.
                    if (!String.IsNullOrEmpty(strFilenameAttachment) &&
                        strFilenameAttachment.StartsWith("exch.txt.htm"))
                    {
                        isPgpExchHtmFile = (PGPFile.IsEncrypted || !PGPFile.IsSignatureFile);
                        if (isPgpExchHtmFile)
                        {
                            SetCryptoTransport(true);
                        }
                    }
                    return isPgpExchHtmFile;
                }
            }
        }

        /// <summary>
        /// Returns true if PGP/Mime layer was detected.
        /// </summary>
        public bool IsPgpMimeVersionFile
        {
            get
            {
                using (new GupAutoLoggerTimeStamp())
                {
                    // The MIME tag is read through the concrete OlAbstractLayer, and a missing
                    // property becomes an empty string so the Contains checks below do not fail.
                    string strMimeType = (AttachmentLayer as OlAbstractLayer).GetMapiProperty(MAPI_TAGS.PR_ATTACH_MIME_TAG, null) as string ?? String.Empty;
                    string strFilenameAttachment = (AttachmentLayer.FileName ?? String.Empty).ToLower();
                    bool isFilenameVersion = strFilenameAttachment.Contains("versions");
                    // The name or MIME tag only makes the file a candidate. The byte search below
                    // must confirm it, since the name alone also matches ordinary files.
                    bool isPgpMime = isFilenameVersion || strFilenameAttachment.Contains("unnamedattachment") || strMimeType.Contains("pgp-encrypted");

                    // We could have a attachment named "versions(x).dat.asc" with content-type to "text/plain", so we have to check the content
                    bool isPgpHeaderFooter = false;
                    if (isPgpMime)
                    {
                        // The raw bytes are scanned from offset 0 for either marker, and a hit
                        // marks the attachment as transport.
                        isPgpHeaderFooter = GupString.FindStringInArray(AttachmentLayer.Data, 0, "pgp-encrypted") > -1 ||
                                            GupString.FindStringInArray(AttachmentLayer.Data, 0, "google-mail-signature") > -1;
                        if (isPgpHeaderFooter)
                        {
                            SetCryptoTransport(true);
                        }
                    }
                    return isPgpHeaderFooter;
                }
            }

        }

        public PGPFile PGPFile
        {
            get
            {
                if (m_PGPFile == null)
                {
                    // The parse runs once per instance and is timed under the "GPG" log category;
                    // every Is* content check reads this cached result.
                    using (LogEvent.DurationLog durationLog = new LogEvent.DurationLog("GPG"))
                    {
                        m_PGPFile = new PGPFile(AttachmentLayer.Data);
                    }
                }
                return m_PGPFile;
            }
        }

        public bool IsPublicKey
        {
            get
            {
                return PGPFile.IsPublicKey;
            }
        }

        public bool IsSecretKey
        {
            get
            {
                return PGPFile.IsSecretKey;
            }
        }

        public bool IsPgpEncrypted
        {
            get
            {
                // Reading this sets the crypto-data flag when the content is encrypted; it never
                // clears the flag.
                if (PGPFile.IsEncrypted)
                {
                    SetCryptoData(true);
                }
                return PGPFile.IsEncrypted;
            }
        }

        public bool IsPgpSignatureFile
        {
            get
            {
                // Reading this sets the transport flag when the content is a signature file, which
                // also makes the DetachedSignatureLayer setter discard values.
                if (PGPFile.IsSignatureFile)
                {
                    SetCryptoTransport(true);
                }
                return PGPFile.IsSignatureFile;
            }
        }

        public bool IsPgpSigned
        {
            get
            {
                // Reading this sets the crypto-data flag when the content is signed.
                if (PGPFile.IsSigned)
                {
                    SetCryptoData(true);
                }
                return PGPFile.IsSigned;
            }
        }

        public bool IsRestoreProcessor { get { return false; } }

        public string Info
        {
            get
            {
                // Builds a diagnostics string by passing each property name to the shared helper,
                // which appends to strInfo by reference.
                string strInfo = "Attachment:[";
                OlAbstractLayer.AddInfoPropertyHelper(ref strInfo, this, "AttFlagData");
                OlAbstractLayer.AddInfoPropertyHelper(ref strInfo, this, "InsertDecryptedData");
                OlAbstractLayer.AddInfoPropertyHelper(ref strInfo, this, "AttFlagTransport");
                OlAbstractLayer.AddInfoPropertyHelper(ref strInfo, this, "OwnKey");
                OlAbstractLayer.AddInfoPropertyHelper(ref strInfo, this, "IsPgpSignatureFile");
                OlAbstractLayer.AddInfoPropertyHelper(ref strInfo, this, "IsPgpMimeVersionFile");
                OlAbstractLayer.AddInfoPropertyHelper(ref strInfo, this, "IsPgpExchHtmFile");
                return strInfo;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Both references are nulled after disposal, so a second call does nothing. With
            // CryptoResult gone, a later VerifyAttachment would run again.
            if (m_DecFilename != null)
            {
                m_DecFilename.Dispose();
                m_DecFilename = null;
            }
            if (CryptoResult != null)
            {
                CryptoResult.Dispose();
                CryptoResult = null;
            }
        }

        #endregion

        StatusEvaluatorModel GetStatusModelContext()
        {
            // A fresh model is built for each task, so the expected sender is looked up again
            // every time.
            StatusEvaluatorModel a = new StatusEvaluatorModel();
            InitStatusModel(a);
            return a;
        }

        StatusEvaluatorDetachedFileOperationModel GetDetachedStatusModel(string filename, string filenameSignature)
        {
            StatusEvaluatorDetachedFileOperationModel a = new StatusEvaluatorDetachedFileOperationModel();
            InitStatusModel(a);
            // FileName and FileNameSignature take the arguments in order; VerifyDetached decides
            // which temp file goes into which slot.
            a.FileName = filename;
            a.FileNameSignature = filenameSignature;
            return a;

        }

        void InitStatusModel(StatusEvaluatorModel a)
        {
            // Sender validation is always switched on. The address can be null when the attachment
            // has no mail item.
            a.ExpectedEmailAddress = GetExpectedMailAddress();
            a.ValidateEmailAddress = true;
        }

        string GetExpectedMailAddress()
        {
            try
            {
                // The ?. returns null when there is no mail item. Any exception from the lookup is
                // replaced by a CryptoProcessorException with UnknownErrorDecryption, and the
                // original is not attached as inner exception.
                return AttachmentLayer.CorrespondingMailItem?.SenderMailAddress;
            }
            catch
            {
                throw new CryptoProcessorException(ECryptoProcessorError.UnknownErrorDecryption, "Could not set expected mail address. No attachment layer!");
            }
        }
    }
}
