/*
 * Encrypts the outgoing mail item with GPG before it is sent, in one of two ways. EncryptPGPMime
 * writes the whole message through BuildMimeMessage into a memory stream and hands it to the GPG
 * queue. It then replaces the item's bodies and plain attachments with one crypto-transport
 * attachment that holds the encrypted MIME result. EncryptPGPPartioned encrypts only the
 * plain-text body, keeps any HTML body as an extra attachment, encrypts and signs the attachments
 * separately, and writes the armoured text back as a plain body. Both set the item's internet code
 * page to UTF-8 first, and both return false without touching the body when the queue result is
 * null or reports failure.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

using Belviren.GPG;
using Belviren.GpgQueue;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.OutlookCommon;
using Belviren.OLCryptoEngine.GPGDetails;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel;


using MimeKit;
namespace Belviren.OLCryptoEngine.ItemProcessor
{
    #region CryptoProcessorMail
    public partial class CryptoProcessorMail : IItemRestoreProcessor, ICryptoProcessorMail
    {
        #region EncryptPGPMime
        public bool EncryptPGPMime(SendOptions sendOptions)
        {
            using (GupAutomaticLogger logger = new GupAutomaticLogger())
            {

                #region GPGQueue
                // Set before the MIME message is built, because the encoding handed to
                // BuildMimeMessage is read back from this property.
                _miLayer.InternetCodepage = System.Text.Encoding.UTF8.CodePage;
                using (var stream = new System.IO.MemoryStream())
                {

                    // Any format other than HTML makes BuildMimeMessage leave out the HTML body
                    // and add inline images as ordinary attachments rather than linked resources.
                    bool plainText = _miLayer.BodyFormat != Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML;

                    var mimeMsg = BuildMimeMessage(System.Text.Encoding.GetEncoding(_miLayer.InternetCodepage), plainText);
                    mimeMsg.WriteTo(stream);

                    // The result is dynamic, so TaskSucceeded, GetException and GetMimeMessage are
                    // resolved at run time.
                    dynamic patch = QTaskFactory.ExecQTask(sendOptions, stream, true, null);

                    using (patch)
                    {
                        // Returning here leaves the item unchanged except for the code page set
                        // above.
                        if (patch == null)
                            return false;
                        if (!patch.TaskSucceeded)
                        {
                            // The failure is passed to the shared GPG error handler, and the
                            // original body and attachments stay in place.
                            GpgException.HandleException(patch.GetException(), true);
                            return false;
                        }
                        using (var tempFile = new TempFileHelper("mime.msg", true, false, false))
                        {
                            // The encrypted MIME message goes to a temporary file so that it can
                            // be added as an attachment from disk while the helper is still alive.
                            patch.GetMimeMessage().WriteTo(tempFile.Filename);

                            var at= AddAttachment(EAttachmentTyp.eCryptoTransport, tempFile.Filename);
                            // These two MAPI properties mark the new attachment as the carrier of
                            // the encrypted MIME message.
                            at.SetMapiProperty(OlTools.MimeOID, OlTools.MimeOID);
                            at.SetMapiProperty(OlTools.MimeTagAttach, "mime.msg");

                            // Both bodies are cleared so that no readable text stays next to the
                            // encrypted transport part.
                            _miLayer.Body = string.Empty;
                            _miLayer.HTMLBody = string.Empty;


                            _miLayer.SetProperty(typeof(GupCSHook), _miLayer.MAPIOBJECT, OlTools.ToLong(OlTools.MimeOID),"");
                            _miLayer.SetProperty(typeof(GupCSHook), _miLayer.MAPIOBJECT, OlTools.ToLong(OlTools.MimeFlag), "");
                           
                            _miLayer.BodyFormat = OlBodyFormat.olFormatPlain;

                            //attachments  has to be removed, after setting the mime-mail.
                            _miLayer.Attachments.RemoveAttachments(a => !((AttachmentLayer)a).IsEncryptedAttachment);
                            
                            if (Environment.ConfigCryptoEngine.SupportGpgOl)
                            {
                                _miLayer.SetMapiProperty(OlTools.CustomPropTagGpgOl("PR_GPGOL_ENCRYPTION"), "PR_GPGOL_ENCRYPTION");
                            }
                            // The message class is reset to the standard Outlook class after the
                            // MIME marker properties are set.
                            _miLayer.MessageClass = Constants.OutlookStandardMessageClass;
                        }
                        return true;
                    }
                }
                #endregion
            }
        }

        #endregion
        #region EncryptPGPPartioned
        public bool EncryptPGPPartioned(SendOptions sendOptions)
        {
            using (GupAutomaticLogger logger = new GupAutomaticLogger())
            {

                #region GPGQueue
                _miLayer.InternetCodepage = System.Text.Encoding.UTF8.CodePage;
                // Only the plain-text body is encrypted; for HTML items the HTML source is
                // captured here so that it can travel as an encrypted attachment.
                var data = _miLayer.Body;
                var htmlJunk = _miLayer.BodyFormat == OlBodyFormat.olFormatHTML ? _miLayer.HTMLBody : string.Empty;


                // The body goes to the queue as UTF-8 bytes, matching the code page set above and
                // the UTF-8 decoding of the result below.
                dynamic patch = QTaskFactory.ExecQTask(sendOptions, Encoding.UTF8.GetBytes(data), true, null);

                string body;
                using (patch)
                {
                    if (patch == null)
                        return false;
                    if (!patch.TaskSucceeded)
                    {
                        GpgException.HandleException(patch.GetException(), true);
                        return false;
                    }
                    // The armoured text is read inside the using block, before the task result is
                    // disposed.
                    body = patch.ToString(Encoding.UTF8);
                }

                #region putting htmlJunk as extra encrypted attachment
                if (!string.IsNullOrEmpty(htmlJunk))
                {
                    // A persistent file is used because the attachment made from it is only
                    // encrypted later by EncryptSignAllAttachments, after this block ends.
                    var name = TempFileHelper.GetPersistentFileName("htmlBody.html", true, true);
                    File.WriteAllText(name, htmlJunk);

                    AddAttachment(EAttachmentTyp.eUnknown, name);
                }
                #endregion

                // The plain body is replaced only when every attachment was encrypted and signed;
                // on false the HTML attachment added above remains on the item.
                if (EncryptSignAllAttachments(sendOptions))
                {
                    AddEncryptedSignedAttachments(sendOptions);
                    _miLayer.BodyFormat = OlBodyFormat.olFormatPlain;
                    _miLayer.Body = body;
                    DeleteMarkedAttachments();
                    return true;

                }
                return false;
                #endregion
            }
        }
        #endregion
    }
    #endregion
}
