/*
 * Part of the Outlook host stand-in: turns an .eml file into a stand-in mail item as Outlook shows
 * a received mail (MimeKit reads the MIME): sender, recipients, subject, dates, the text or HTML
 * body, every other MIME part as an attachment with its MIME type, the transport headers and the
 * raw MIME (PR_INTERNET_CONTENT) for what reads them.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using MimeKit;
using OutlookStandIn;

namespace OutlookHost
{
    /// <summary>
    /// Only button and menu elements become items here; any other control type in a group, such as
    /// a toggle button, split button or gallery, is left out, while Office would show it.
    /// </summary>
    internal static class MailFile
    {
        private const string PropTag = "http://schemas.microsoft.com/mapi/proptag/";
        internal const string TransportHeaders = PropTag + "0x007D001F";
        internal const string InternetContent = PropTag + "0x66590102";

        public static OlMail Load(OlApplication application, string file)
        {
            MimeMessage message = MimeMessage.Load(file);
            var mail = (OlMail)application.CreateItem(OlItemType.olMailItem);
            mail.Subject = message.Subject;
            MailboxAddress from = message.From.Mailboxes.FirstOrDefault();
            mail.SenderEmailAddress = from?.Address ?? string.Empty;
            mail.SenderName = from?.Name ?? string.Empty;
            mail.To = string.Join("; ", message.To.Mailboxes.Select(m => m.ToString()));
            foreach (MailboxAddress cc in message.Cc.Mailboxes)
            {
                mail.Recipients.Add(cc.ToString()).Type = 2;
            }
            TextPart html = message.BodyParts.OfType<TextPart>().FirstOrDefault(p => p.IsHtml && !p.IsAttachment);
            TextPart text = message.BodyParts.OfType<TextPart>().FirstOrDefault(p => p.IsPlain && !p.IsAttachment);
            if (html != null)
            {
                mail.HTMLBody = html.Text;
            }
            else
            {
                mail.Body = text?.Text ?? string.Empty;
            }
            int number = 0;
            foreach (MimePart part in message.BodyParts.OfType<MimePart>().Where(p => p != html && p != text))
            {
                number++;
                string name = part.FileName ?? "ATT" + number.ToString("00000") + ".dat";
                string dir = Path.Combine(application.TempFolder, "eml", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                string path = Path.Combine(dir, Path.GetFileName(name));
                using (FileStream stream = File.Create(path))
                {
                    part.Content.DecodeTo(stream);
                }
                Attachment attachment = mail.Attachments.Add(path, OlAttachmentType.olByValue, null, name);
                attachment.PropertyAccessor.SetProperty(PropTag + "0x370E001E", part.ContentType.MimeType);
                attachment.PropertyAccessor.SetProperty(PropTag + "0x370E001F", part.ContentType.MimeType);
            }
            mail.PropertyAccessor.SetProperty(TransportHeaders, message.Headers.ToString());
            mail.PropertyAccessor.SetProperty(InternetContent, File.ReadAllBytes(file));
            DateTime date = message.Date == DateTimeOffset.MinValue ? File.GetLastWriteTime(file) : message.Date.LocalDateTime;
            mail.MarkReceived(date, date);
            return mail;
        }
    }
}
