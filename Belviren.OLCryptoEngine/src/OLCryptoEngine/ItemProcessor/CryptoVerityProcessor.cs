/*
 * Checks whether a mail item matches its chosen PGP send options, and decides whether an
 * attachment is a signed key file. CryptoVerifyProcessor builds its own MailItemLayer over the
 * item of the layer passed in and releases it in Dispose. VerifyMail applies checks for the
 * selected PGP style and logs each failure as corruption. LicenseProcessorAttachment evaluates its
 * test once, caching both the parsed PGPFile and the result.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Office.Interop.Outlook;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.GPG;
using Belviren.OLCryptoEngine.EngineTools;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel.ItemProcessor;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using MimeKit;

namespace Belviren.OLCryptoEngine.ItemProcessor
{    
    internal partial class CryptoVerifyProcessor: IItemProcessor
    {
        /// <summary>
        /// Only a MailItemLayer is accepted, and null fails the same type test and throws. A new
        /// MailItemLayer is built from the item inside a GupComAutoRelease scope, and that new
        /// layer is the one Dispose releases.
        /// </summary>
        public CryptoVerifyProcessor(IMailItemLayer mailItem)
        {
            MailItemLayer mailItemLayer = mailItem as MailItemLayer;

            if (!(mailItem is MailItemLayer))
            {
                throw new ArgumentNullException("Item is null or not of type MailItemLayer");
            }

            using (GupComAutoRelease t = new GupComAutoRelease(mailItemLayer.Item, false))
            {
                _miLayer = new MailItemLayer((dynamic)t.Item);
            }
        }
        
        public void Dispose()
        {
            // Setting the field to null afterwards makes a second Dispose call do nothing.
            if (_miLayer != null)
            {
                _miLayer.Dispose();
                _miLayer = null;
            }
        }
        
        /// <summary>
        /// Testet, ob die eingestellten Optionen mit der Implementierung funktionieren
        /// </summary>
        public bool VerifyMail(SendOptions opts)
        {
            // Only the attachment loops change this flag. Every other failed check returns false
            // at once. If EncryptOpt is not Yes, or the style matches none of the three branches,
            // the method returns true without checking anything.
            bool currentOk = true;

            bool isPGP = opts.EncryptOpt == SendOptions.Encrypt.Yes;

            if (isPGP)
            {
                // The inline style needs a plain-text body that is itself PGP-encrypted, and every
                // attachment's data must be encrypted as well.
                if (opts.PgpStyleOpt == SendOptions.PgpStyle.PgpInline)
                {
                    if (_miLayer.BodyFormat != OlBodyFormat.olFormatPlain)
                    {
                        GupLogger.LogString("PGP inline: BodyFormat MUST bei PlainText", GupLogger.EGupLogType.Corruption);
                        return false;
                    }

                    if (! new PGPFile(_miLayer.Body).IsEncrypted)
                    {
                        GupLogger.LogString("PGP inline: Body must be encrypted!", GupLogger.EGupLogType.Corruption);
                        return false;
                    }

                    //Attachments testen
                    foreach (IAttachmentLayer att in _miLayer.Attachments)
                    {
                        // The first unencrypted attachment is logged and ends the loop, so the
                        // result is false.
                        if (!new PGPFile(att.Data).IsEncrypted)
                        {
                            GupLogger.LogString("PGP inline: Attachment " + att.FileName + " is not encrypted", GupLogger.EGupLogType.Corruption);
                            currentOk = false;
                            break;
                        }
                    }

                }
                else if (opts.PgpStyleOpt == SendOptions.PgpStyle.PgpMime)
                {
                    //Text ist leer
                    if (!string.IsNullOrEmpty(_miLayer.Body.Trim()))
                    {
                        GupLogger.LogString("PGP mime: body part must be empty", GupLogger.EGupLogType.Corruption);
                        return false;
                    }

                    // Exactly one attachment must be present, so zero or two both fail here. This
                    // guarantees that First() below finds one.
                    if (_miLayer.Attachments.Count() != 1)
                    {
                        GupLogger.LogString("PGP mime: only one attachment MUST be here!", GupLogger.EGupLogType.Corruption);
                        return false;
                    }

                    IAttachmentLayer pgpMimeAtt = _miLayer.Attachments.First();

                    // A null or empty name fails, as does any name that does not begin with the
                    // fixed prefix.
                    if (string.IsNullOrEmpty(pgpMimeAtt.FileName) || !pgpMimeAtt.FileName.StartsWith("GnuPGRenameHereFilename_du_Trottel_.mime"))
                    {
                        GupLogger.LogString("PGP mime: Unexpected attachment filename", GupLogger.EGupLogType.Corruption);
                        return false;
                    }


                    // The attachment data is parsed as a MIME message. It must have exactly two
                    // body parts and nothing MimeKit classifies as an attachment.
                    MimeMessage m = MimeMessage.Load(new MemoryStream(pgpMimeAtt.Data));
                    if (m.BodyParts.Count() != 2)
                    {
                        GupLogger.LogString("PGP mime: P7M-File has an unexpeced count of bodyparts (" + m.BodyParts.Count() + ")", GupLogger.EGupLogType.Corruption);
                        return false;
                    }

                    if (m.Attachments.Count() > 0)
                    {
                        GupLogger.LogString("PGP mime: P7M-File contains unexpeced attachments", GupLogger.EGupLogType.Corruption);
                        return false;
                    }

                    // This looks for a MimePart named encrypted.asc, ignoring case. FirstOrDefault
                    // yields null if no part matches.
                    MimeEntity enc = m.BodyParts.FirstOrDefault((r) => { return (r is MimePart) && "encrypted.asc".Equals((r as MimePart).FileName, StringComparison.CurrentCultureIgnoreCase); });

                    if (enc == null)
                    {
                        GupLogger.LogString("PGP mime: P7M-File has no suitable BodyPart", GupLogger.EGupLogType.Corruption);
                        return false;
                    }

                    using (TempFileHelper tmpBody = new TempFileHelper())
                    {
                        // WriteTo with contentOnly true writes only the part's content, without
                        // its headers, to the temporary file. PGPFile then examines that file, and
                        // the file's lifetime is bounded by the using block.
                        enc.WriteTo(tmpBody.Filename, true);
                        if (!new PGPFile(new FileInfo(tmpBody.Filename)).IsEncrypted)
                        {
                            GupLogger.LogString("PGP mime: Body must be encrypted!", GupLogger.EGupLogType.Corruption);
                            return false;
                        }
                    }

                }
                else if (opts.PgpStyleOpt == SendOptions.PgpStyle.PgpAttachmentsOnly)
                {
                    //Inlineanhänge müssen verschlüsselt sein, alle anderen nicht

                    foreach (IAttachmentLayer att in _miLayer.Attachments)
                    {
                        // In this style an encrypted inline attachment fails, and so does an
                        // unencrypted non-inline attachment. The first violation sets the result
                        // to false and stops the loop, with nothing logged.
                        PGPFile attTest = new PGPFile(att.Data);
                        if (att.IsInlineAttachment && attTest.IsEncrypted)
                        {
                            currentOk = false;
                            break;
                        }
                        else if ((!att.IsInlineAttachment) && (!attTest.IsEncrypted))
                        {
                            currentOk = false;
                            break;
                        }
                    }
                }

            }


            return currentOk;
        }

    }

    public class LicenseProcessorAttachment: IItemProcessor
    {     
        private IAttachmentLayer _current;
        private PGPFile _pgpFile;
        /// <summary>
        /// This stays null until IsLicenseAttachment is first read, then holds the computed answer
        /// for all later reads.
        /// </summary>
        private bool? _isLicenseAttachment;

        public LicenseProcessorAttachment(IAttachmentLayer attLayer)
        {            
            _current = attLayer;
        }

        /// <summary>
        /// The attachment data is parsed only once, and the PGPFile is reused afterwards.
        /// </summary>
        private PGPFile GetPgpFileInfo()
        {
            if (_pgpFile == null)
            {
                _pgpFile = new PGPFile(_current.Data);
            }

            return _pgpFile;
        }

        public bool IsLicenseAttachment
        {
            get
            {
                if (!_isLicenseAttachment.HasValue)
                {
                    // The && chain short-circuits, so the cheaper size and name checks run before
                    // the attachment data is parsed. For example, an attachment of size 60000 is
                    // rejected without parsing, and so is one whose name lacks the KeyFileSuffix
                    // ending.
                    _isLicenseAttachment = (_current.Size < 50000) &&
                            (_current.FileName != null) &&
                            (_current.FileName.EndsWith(CryptoTools.KeyFileSuffix, StringComparison.CurrentCultureIgnoreCase)) &&
                            (GetPgpFileInfo().IsSigned);
                }

                return _isLicenseAttachment.Value;

            }
        }

        /// <summary>
        /// There is nothing to release here, and the attachment layer passed to the constructor is
        /// not disposed.
        /// </summary>
        public void Dispose()
        {
            
        }
    }

}
