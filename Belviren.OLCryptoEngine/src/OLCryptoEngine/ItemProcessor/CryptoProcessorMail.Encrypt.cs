/*
 * Performs the send side of mail processing. Encrypt chooses PGP inline, attachments-only or
 * PGP/MIME encryption, or inline or PGP/MIME signing, from SendOptions, and restores the message
 * class only after a successful step. Attachments go through two phases: EncryptSignAllAttachments
 * has each attachment's CryptoProcessorAttachment produce an encrypted or signed file, and
 * AddEncryptedSignedAttachments then attaches those files and, when encrypting, removes the plain
 * originals. Attachments replaced along the way are flagged with InternalMarkForDeletion and
 * removed later, so the flag is honoured between phases. SignOnlyPGPMime signs the body of a MIME
 * message built from the item and stores the signed multipart as a transport attachment, clearing
 * the item's own bodies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Belviren.GPG;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel;
using Belviren.OLKernel.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;
using MimeKit;
using MimePart = MimeKit.MimePart;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    public partial class CryptoProcessorMail : IItemRestoreProcessor, ICryptoProcessorMail
    {
        #region Crypto Processing Functions

        /// <summary>
        /// Encrypt an email using sendOptions
        /// </summary>
        public bool Encrypt(SendOptions sendOptions, bool silentSend = false)
        {
            using (new GupAutomaticLogger())
            {
                bool blnResult = false;
                // A null SendOptions, or options that neither encrypt nor sign, yield false.
                if (sendOptions != null)
                {
                    // Encryption takes precedence; the signing branch runs only when encryption is
                    // off.
                    if (sendOptions.IsEncrypt)
                    {
                        // Styles other than the three listed leave the result false.
                        switch (sendOptions.PgpStyleOpt.Val)
                        {
                            case SendOptions.PgpStyle.PgpInline:
                                blnResult = EncryptPGPPartioned(sendOptions);
                                break;
                            case SendOptions.PgpStyle.PgpAttachmentsOnly:
                                blnResult = EncryptAttachmentsOnly(sendOptions);
                                break;
                            case SendOptions.PgpStyle.PgpMime:
                            {
                                blnResult = EncryptPGPMime(sendOptions);
                                break;
                            }
                        }
                    }
                    else if (sendOptions.IsSign)
                    {
                        // Sign-only handles PGP/MIME and PGP inline; for any other style nothing
                        // is signed and false is returned.
                        if (sendOptions.PgpStyleOpt.Val == SendOptions.PgpStyle.PgpMime)
                        {
                            blnResult = SignOnlyPGPMime(sendOptions);
                        }
                        else if (sendOptions.PgpStyleOpt == SendOptions.PgpStyle.PgpInline)
                        {
                            blnResult = SignOnlyPGPPartioned(sendOptions);
                        }
                    }
                    else
                    {
                        blnResult = false;
                    }
                }

                // The message class is restored only after a successful operation.
                if (blnResult)
                {
                    RestoreMsgClass();
                }
                return blnResult;
            }
        }

        public bool EncryptAttachmentsOnly(SendOptions sendOptions)
        {
            using (new GupAutomaticLogger())
            {
                // Attachments are added only if every one was processed; a single failure aborts
                // before anything is attached.
                if (EncryptSignAllAttachments(sendOptions) == false)
                {
                    return false;
                }

                AddEncryptedSignedAttachments(sendOptions);
                return true;
            }
        }

        protected void DeleteMarkedAttachments()
        {
            // Removes each attachment whose deletion flag was set during processing.
            _miLayer.Attachments.RemoveAttachments(l => l.InternalMarkForDeletion);
        }


        /// <summary>
        /// Encrypt and or Sign all attachments.
        /// </summary>
        /// <param name="sendOptions">Style for Encryption information</param>
        protected bool EncryptSignAllAttachments(SendOptions sendOptions)
        {
            using (new GupAutomaticLogger())
            {
                // Duplicate names are renamed only when signing without encrypting.
                var isOnlySigning = sendOptions.IsSign && !sendOptions.IsEncrypt;
                var existingFilenames = new List<string>();

                // Count() is re-evaluated on each pass, so any attachment appended during the loop
                // is visited as well.
                for (var i = 0; i < _miLayer.Attachments.Count(); i++)
                {
                    var attachmentLayer = _miLayer.Attachments.ElementAt(i) as AttachmentLayer;
                    // In attachments-only mode, inline attachments are skipped entirely.
                    if (sendOptions.EncryptAttachmentsOnly && attachmentLayer.IsInlineAttachment)
                    {
                        continue;
                    }

                    //Get crypto layer
                    var processor =
                        attachmentLayer.GetItemProcessor<CryptoProcessorAttachment>();

                    
                    // Only the exact, case-sensitive file name Message.msg sets isMsg for the
                    // processor.
                    var isMsg = attachmentLayer.FileName == "Message.msg";

                    if (!attachmentLayer.IsInlineAttachment)
                    {
                        string currentAttachemntFileName = attachmentLayer.FileName.ToLower();
                        //Check if we have an attachment with multiple names. In this case change
                        //those attachments, because they contain hidden information.
                        if (isOnlySigning && attachmentLayer.IsInlineAttachment == false)
                        {
                            // Names are compared in lowercase. For example, "Report.PDF" after
                            // "report.pdf" gets count 2 and is re-added as "Report2.pdf", with the
                            // extension taken from the lowercased name, while the original is
                            // marked for deletion.
                            if (existingFilenames.Contains(currentAttachemntFileName))
                            {
                                int count = existingFilenames.Count(a => a == currentAttachemntFileName) + 1;
                                string name = Path.GetFileNameWithoutExtension(attachmentLayer.FileName) +
                                              count +
                                              Path.GetExtension(currentAttachemntFileName);

                                AddAttachment(EAttachmentTyp.eInsertedDecryptedData, name,
                                    attachmentLayer.Data, null);
                                attachmentLayer.InternalMarkForDeletion = true;
                            }

                            // Every non-inline name is recorded, duplicates included, so a third
                            // copy of the same name gets count 3.
                            existingFilenames.Add(currentAttachemntFileName);
                        }
                    }

                    //Execute the encryption
                    if (attachmentLayer.InternalMarkForDeletion == false &&
                        processor.EncryptSignAttachment(sendOptions, isMsg) == false)
                    {
                        // On the first failure, the encrypt result is validated if encrypting and
                        // a result exists, and processing stops with false; later attachments stay
                        // unprocessed.
                        if (sendOptions.IsEncrypt && processor.EncryptSignResult != null)
                        {
                            ValidateEncryptionResult(processor.EncryptSignResult.EncryptResult);
                        }

                        return false;
                    }
                }

                return true;
            }
        }

        protected void AddEncryptedSignedAttachments(SendOptions sendOptions)
        {
            using (new GupAutomaticLogger())
            {
                // Processors are collected first, so attachments added in the loop below are not
                // iterated.
                var processors = new List<CryptoProcessorAttachment>();
                for (var i = 0; i < _miLayer.Attachments.Count(); i++)
                {
                    var attachmentLayer = _miLayer.Attachments.ElementAt(i) as AttachmentLayer;
                    var processor =
                        attachmentLayer.GetItemProcessor<CryptoProcessorAttachment>();
                    // Attachments marked for deletion contribute no crypto file.
                    if (!attachmentLayer.InternalMarkForDeletion)
                    {
                        processors.Add(processor);
                    }
                }

                // With an HTML body that is signed but not encrypted, inline attachments are
                // re-added as plain copies next to their signed files, and the originals are
                // marked for deletion.
                bool insertDecryptedHtmlInlineAttachment = _miLayer.BodyFormat == OlBodyFormat.olFormatHTML &&
                                                           sendOptions.IsSign && !sendOptions.IsEncrypt;

                foreach (var processor in processors)
                {
                    if (sendOptions.EncryptAttachmentsOnly && processor.IsInlineAttachment)
                    {
                        continue;
                    }

                    // Every remaining processor must have produced a file in the first phase;
                    // otherwise this throws.
                    if (string.IsNullOrEmpty(processor.EncryptedSignedFile))
                    {
                        throw new System.Exception("No encrypted file set for an attachment!");
                    }

                    if (insertDecryptedHtmlInlineAttachment && processor.IsInlineAttachment)
                    {
                        var attachmentLayer = processor.AttachmentLayer;
                        AddAttachment(EAttachmentTyp.eInsertedDecryptedData, attachmentLayer.FileName,
                            attachmentLayer.Data, null);
                        attachmentLayer.InternalMarkForDeletion = true;
                    }

                    AddAttachment(EAttachmentTyp.eCryptoData,
                        processor.EncryptedSignedFile);
                }

                //when encrypting, remove all unencrypted attachments because they
                //are already included in the encrypted data
                if (sendOptions.IsEncrypt)
                {
                    // When encrypting, every attachment that is not crypto data is removed, except
                    // inline ones in attachments-only mode, which stay unencrypted.
                    Predicate<IAttachmentLayer> predicate = a =>
                    {
                        var cryptoProcessor = a.GetItemProcessor<CryptoProcessorAttachment>() as CryptoProcessorAttachment;
                        return (!sendOptions.EncryptAttachmentsOnly ||
                                !cryptoProcessor.IsInlineAttachment) &&
                               cryptoProcessor.IsCryptoData == false;
                    };
                    _miLayer.Attachments.RemoveAttachments(predicate);
                }
            }
        }

        public bool SignOnlyPGPMime(SendOptions sendOptions)
        {
            using (new GupAutomaticLogger())
            {
                MimeKit.MimePart enc = null;

                // Bodies that are not HTML are built as plain text.
                var plainText = _miLayer.BodyFormat != OlBodyFormat.olFormatHTML;
                var mime = BuildMimeMessage(Encoding.GetEncoding(_miLayer.InternetCodepage), plainText);
                foreach (MimePart b in mime.BodyParts)
                {
                    // Each body part is forced to base64, so the signed bytes are 7-bit safe and
                    // cannot be re-encoded in transit.
                    b.ContentTransferEncoding = ContentEncoding.Base64;
                }

                var body = mime.Body;

                // The item is switched to UTF-8 after the MIME is built, and the body is
                // serialised and signed in that encoding.
                _miLayer.InternetCodepage = Encoding.UTF8.CodePage;
                var encoding = Encoding.GetEncoding(_miLayer.InternetCodepage);
                {
                    var ms = new MemoryStream(encoding.GetBytes(body.ToString()));

                    // A failed signing task returns false before the item is changed; the task is
                    // disposed once its output file has been read.
                    dynamic obj = QTaskFactory.ExecQTask(sendOptions, ms, true, "CryptoProcessorMail message");
                    string signature;
                    using (obj)
                    {
                        if (!obj.TaskSucceeded)
                        {
                            return false;
                        }

                        signature = File.ReadAllText(obj.Filename);
                    }

                    // The hash algorithm is read from the signature, with SHA256 used when it is
                    // unknown, and is passed to CreateSignedMultipart with the body and the
                    // signature part.
                    var hashAlgorithm = new PGPFile(signature).HashAlgorithm;
                    if (hashAlgorithm == Belviren.GPG.SignatureAlgorithm.Unknown)
                    {
                        hashAlgorithm = Belviren.GPG.SignatureAlgorithm.SHA256;
                    }


                    // The signature becomes an application/pgp-signature part, attached under the
                    // name signature.asc.
                    enc = new MimeKit.MimePart("application/pgp-signature");
                    enc.ContentType.Name = "signature.asc";
                    enc.Headers["Content-Description"] = "OpenPGP digital signature";
                    enc.ContentDisposition =
                        new ContentDisposition("attachment");
                    enc.ContentDisposition.FileName = "signature.asc";

                    enc.Content = new MimeContent(new MemoryStream(encoding.GetBytes(signature)), ContentEncoding.Default);

                    var res = CreateSignedMultipart(body, enc, hashAlgorithm);

                    // The multipart is written to a temporary file, added as a transport
                    // attachment and tagged with the MIME MAPI properties.
                    using (var tempFileHelper = new TempFileHelper("mimeData"))
                    {
                        GupLogger.LogString("EncryptPGPMIME Writting file: " + tempFileHelper.Filename,
                                            GupLogger.EGupLogType.Info);
                        File.WriteAllText(tempFileHelper.Filename, res.ToString());

                        var transportAttachment = AddAttachment(EAttachmentTyp.eCryptoTransport, tempFileHelper.Filename);
                        transportAttachment.SetMapiProperty("AttachmentMimeTagProperty", OlTools.MimeOID);
                        transportAttachment.SetMapiProperty("AttachmentProperty", "AttachmentPropertyValue");

                        // Both bodies are cleared, so the signed MIME in the attachment is the
                        // only content left.
                        _miLayer.Body = string.Empty;
                        _miLayer.HTMLBody = string.Empty;

                        GupCSHook.CallMAPI(_miLayer.MAPIOBJECT,
                                           OlTools.ToLong("0x1000001E"));
                        GupCSHook.CallMAPI(_miLayer.MAPIOBJECT,
                                           OlTools.ToLong("0x10130102"));

                        //remove attachments marked for deletion
                        _miLayer.Attachments.RemoveAttachments(l => l.InternalMarkForDeletion);
                        // The GpgOl marker property is set only when that support is configured.
                        if (Environment.ConfigCryptoEngine.SupportGpgOl)
                        {
                            _miLayer.SetMapiProperty(Belviren.OLKernel.OlTools.CustomPropTagGpgOl("MessageContainsGpgData"),
                                "MessageContainsGpgData");
                        }

                        // The message class is set to IPM.Note.Signed as the last step before
                        // returning true.
                        _miLayer.MessageClass = "IPM.Note.Signed";

                        return true;
                    }
                }
            }
        }
        #endregion
    }
}
