/*
 * Manages the attachments and body of a processed mail, in both directions. It hides crypto
 * transport and crypto data attachments, or rebuilds selected attachments from their bytes with
 * their detected role. It writes decrypted or fallback bodies into the item. Restore copies the
 * subject, body and attachment state back from the layer's CachedCopy and reports the mail as not
 * processed. Hiding and unhiding work by adding or swapping the attachment ContentId, with
 * PrepareAttachment doing both depending on its flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belviren.GPG;
using static Belviren.GPG.GnuPG;
using Belviren.GpgQueue;
using Belviren.OLKernel.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public partial class CryptoProcessorMail : IItemRestoreProcessor, ICryptoProcessorMail
    {
        /// <summary>
        /// Acts only when sending, or when the attachment has a cached copy; otherwise it returns
        /// false and changes nothing. When unhiding, an existing ContentId is replaced by the
        /// cached copy's. When hiding, an attachment without a ContentId gets the prefix as its
        /// ContentId.
        /// </summary>
        private bool PrepareAttachment(AttachmentLayer attachment, bool unhideHidden, bool sendMessage)
        {
            if (sendMessage || attachment.CachedCopy != null)
            {
                var attachmentContentId = false;
                var cid = attachment.ContentId;
                var hasCidBeforeChange = !string.IsNullOrEmpty(cid);
                // When hiding, an attachment that already has a ContentId falls through unchanged
                // and is written back as it was.
                if (unhideHidden && hasCidBeforeChange)
                {
                    if (attachment.CachedCopy != null)
                    {
                        // Records whether the current id carries the prefix. In that case the
                        // cached copy's id is written back even if it is empty, which clears the
                        // prefix.
                        attachmentContentId = cid.StartsWith(EncodedStringLookup.ee(1212686660));
                        cid = (attachment.CachedCopy as AttachmentLayer).ContentId;
                    }
                }
                else if(!unhideHidden && !hasCidBeforeChange)
                {
                    cid = EncodedStringLookup.ee(1212686660) + cid;
                    GupLogger.LogString($"Hide from outlook attachment: {Path.GetExtension((string) attachment.DisplayName)}");
                }

                if (attachmentContentId || !string.IsNullOrEmpty(cid))
                {
                    attachment.ContentId = cid;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// An attachment is hidden if it is either crypto transport or crypto data.
        /// </summary>
        public void HideCryptoTransportAttachments()
        {
            HideAttachments(attachment =>
                attachment.IsCryptoTransport || attachment.IsCryptoData);
        }

        public void HideAttachments(Predicate<CryptoProcessorAttachment> predicateToHide)
        {
            // Loops over a snapshot of the collection, so changes made to the item's attachments
            // during processing do not disturb the iteration.
            var list = new List<IAttachmentLayer>(_miLayer.Attachments.ToList());
            foreach (var attachmentLayer in list)
            {
                ProcessAttachment((AttachmentLayer) attachmentLayer, predicateToHide, false);
            }
        }

        /// <summary>
        /// Replaces every attachment that matches the predicate with a fresh copy made from its
        /// file name and bytes, re-added under its detected type.
        /// </summary>
        public void RefreshAttachments(Predicate<CryptoProcessorAttachment> predicate)
        {
            TempFileHelper helper;
            
            // Entries are keyed by AttachmentId, so a repeated id keeps only the last name, data
            // and type.
            var containers = new Dictionary<string, (string, byte[], EAttachmentTyp)>();
            foreach (var attachment in _miLayer.Attachments)
            {
                var processor =  attachment.GetItemProcessor<CryptoProcessorAttachment>();
                if (predicate(processor))
                {
                    var containerTyp = GetAttachmentType(processor);
                    containers[attachment.AttachmentId] = (attachment.FileName, attachment.Data, containerTyp);
                    // Marking first and removing afterwards avoids changing the collection while
                    // it is being enumerated. The single RemoveAttachments call removes every
                    // marked attachment, including any marked before this method ran.
                    attachment.InternalMarkForDeletion = true;
                }
            }
            _miLayer.Attachments.RemoveAttachments(x=>x.InternalMarkForDeletion);
            foreach (var pair in containers)
            {
                // Each attachment's bytes are written to a temporary file under its original name
                // and added from there. The helper is disposed once AddAttachment returns.
                helper = new TempFileHelper(pair.Value.Item1,true);
                using (helper)
                {
                    File.WriteAllBytes(helper.Filename,pair.Value.Item2);
                    AddAttachment(pair.Value.Item3, helper.Filename);
                }
            }
        }

        /// <summary>
        /// The checks run in a fixed precedence. For example, an attachment that is both crypto
        /// transport and crypto data maps to eCryptoTransport. One that matches none maps to
        /// eUnknown.
        /// </summary>
        private EAttachmentTyp GetAttachmentType(CryptoProcessorAttachment attachment)
        {
            if (attachment.IsInsertDecryptedData)
            {
                return EAttachmentTyp.eInsertedDecryptedData;
            }

            if (attachment.IsCryptoTransport)
            {
                return EAttachmentTyp.eCryptoTransport;
            }

            if (attachment.IsOwnPublicKey)
            {
                return EAttachmentTyp.eOwnPublicKey;
            }

            if (attachment.IsCryptoData)
            {
                return EAttachmentTyp.eCryptoData;
            }


            return EAttachmentTyp.eUnknown;
        }
        
        /// <summary>
        /// Removes decrypted data that the engine inserted, then unhides the remaining attachments.
        /// Because sendMessage is false, only attachments with a cached copy have their ContentId
        /// restored. Any exception is logged and reported as false.
        /// </summary>
        public bool RestoreAttachments()
        {
            try
            {
                _miLayer.Attachments.RemoveAttachments(x =>
                    x.GetItemProcessor<CryptoProcessorAttachment>().IsUnknownCryptoData);
                var list = new List<IAttachmentLayer>(_miLayer.Attachments.ToList());
                for (int i = 0; i < list.Count; i++)
                {
                    PrepareAttachment((AttachmentLayer)list[i], true, false);
                }

                return true;
            }
            catch (System.Exception e)
            {
                GupLogger.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// Does nothing to the item unless the item processor changed it. Either way, a
        /// NotProcessed decryption result is reported afterwards.
        /// </summary>
        public bool Restore()
        {
            if (this._miLayer.IsChangedByItemProcessor)
            {
                try
                {
                    ((OlAbstractLayer)this._miLayer).BypassWriteProtection = true;
                    // Subject, body format and then body come from the cached copy. The HTML body
                    // is used only when the copy's format is HTML; every other format uses the
                    // plain Body.
                    var cloneLayer = (((OlAbstractLayer)(this._miLayer as MailItemLayer))
                        ?.CachedCopy as MailItemLayer);
                    if (cloneLayer != null)
                    {
                        this._miLayer.Subject = cloneLayer.Subject;
                        this._miLayer.BodyFormat = cloneLayer.BodyFormat;
                        if (cloneLayer.BodyFormat == OlBodyFormat.olFormatHTML)
                        {
                            this._miLayer.HTMLBody = cloneLayer.HTMLBody;
                        }
                        else
                        {
                            this._miLayer.Body = cloneLayer.Body;
                        }

                        // The message class is restored and the clone disposed only if the
                        // attachments were restored without an exception. Otherwise the clone is
                        // left as it is.
                        if (RestoreAttachments())
                        {
                            RestoreMsgClass();
                            cloneLayer.Dispose();
                            cloneLayer = null;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    GupLogger.LogException(e);
                }
                finally
                {
                    ((OlAbstractLayer)this._miLayer).BypassWriteProtection = false;
                }
            }

            ReportDecryptionResult(string.Empty, EncryptionInfo.NotProcessed, SignInfo.NotProccessed, string.Empty);
            // Returns true when the layer no longer reports itself as changed by the item
            // processor after the steps above.
            return (_miLayer.IsChangedByItemProcessor == false);
        }

        private StatusEvaluatorModel CreateStatusEvaluator()
        {
            // Expects the signature to belong to the mail's sender address, and asks for that
            // address to be validated.
            var expected = new StatusEvaluatorModel()
            {
                ExpectedEmailAddress = _miLayer.SenderMailAddress,
                ValidateEmailAddress = true
            };
            return expected;
        }

        /// <summary>
        /// Returns false and leaves the item untouched when there is no decrypted body.
        /// </summary>
        private bool ApplyDecryptedBody()
        {
            var cryptoProcessor = ConstructFromCryptoProc;
            if (!string.IsNullOrEmpty(cryptoProcessor.DecryptedBody))
            {
                var currentBody = string.Empty;
                // The body passed to InsertDecryptedAttachments is chosen as follows. When ready,
                // it is the decrypted body. When not ready and the mail is HTML, it is the current
                // HTMLBody. Otherwise it is empty.
                if (this.isReady)
                {
                    currentBody = cryptoProcessor.DecryptedBody;
                }
                else if (_miLayer.IsBodyFormatHtml)
                {
                    currentBody = _miLayer.HTMLBody;
                }

                InsertDecryptedAttachments(currentBody);
                // Only when ready is the decrypted body written into the item: as plain text if
                // IsPlainTextMode, otherwise as HTML.
                if(isReady)
                {
                    if (IsPlainTextMode())
                    {
                        _miLayer.BodyFormat = OlBodyFormat.olFormatPlain;
                        _miLayer.Body = cryptoProcessor.DecryptedBody;
                    }
                    else
                    {
                        _miLayer.BodyFormat = OlBodyFormat.olFormatHTML;
                        _miLayer.HTMLBody = cryptoProcessor.DecryptedBody;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts the decrypted attachments with an empty body and always reports success.
        /// </summary>
        private bool ClearDecryptedBody()
        {
            InsertDecryptedAttachments(string.Empty);
            return true;
        }

        /// <summary>
        /// Always returns true. When not ready, only the decrypted attachments are inserted and the
        /// body is left alone.
        /// </summary>
        private bool ApplyFallbackBody()
        {
            var cryptoProcessor = ConstructFromCryptoProc;
            InsertDecryptedAttachments(string.Empty);
            if (!isReady)
            {
                return true;
            }

            var decryptResult = (FinalCryptoResult as QTaskResultDecryptVerify);
            // A result that is not a decrypt-verify result yields null here, so the comparison
            // fails and processing continues. A signature status of EncryptedInInput keeps the
            // current body.
            if (decryptResult?.VerifyResult.SignatureStatus == SignInfo.EncryptedInInput)
            {
                return true;
            }

            // The decrypted body is written as HTML only when it is HTML and plain-text mode is
            // off. Every other combination writes it through the plain Body.
            if (cryptoProcessor.DecryptedBodyFormat == OlBodyFormat.olFormatHTML && !IsPlainTextMode())
            {
                _miLayer.HTMLBody = cryptoProcessor.DecryptedBody;
            }
            else
            {
                if (ConstructFromCryptoProc.MailInfo.EncSigInfo.IsEncrypted == false)
                {
                    if (IsPlainTextMode())
                    {
                        _miLayer.MessageClass = _miLayer.MessageClass ?? string.Empty;
                    }
                    else
                    {
                        _miLayer.BodyFormat = OlBodyFormat.olFormatHTML;
                        _miLayer.BodyFormat = OlBodyFormat.olFormatPlain;
                    }
                }

                _miLayer.Body = cryptoProcessor.DecryptedBody;
            }

            return true;
        }
    }
}
