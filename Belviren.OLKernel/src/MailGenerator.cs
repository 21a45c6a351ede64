/*
 * Creates mail item layers, either from a named template through OlTools.ImportTemplate or as a
 * new mail item filled from the arguments. In the second form, an empty subject or body leaves the
 * item's value unchanged and a null recipient or attachment list is skipped. Any failure while
 * filling the item is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using Belviren.Tools.Logging;
using Belviren.OLKernel.ObjectLayer;

namespace Belviren.OLKernel
{
   public static class MailGenerator
    {
        public static IMailItemLayer CreateMail(string tmplateName)
        {
            return OlTools.ImportTemplate<IMailItemLayer>(tmplateName);
        }

        public static IMailItemLayer CreateMail(
            string subject,
            string body,
            IEnumerable<string> mailRecipients,
            IEnumerable<string> mailAttachments = null
        )
        {
            using (GupAutomaticLogger logger = new GupAutomaticLogger())
            {
                IMailItemLayer m = OlTools.CreateOutlookItem<IMailItemLayer>(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
                try
                {
                    if (!string.IsNullOrEmpty(subject))
                    {
                        m.Subject = subject;
                    }
                    if (!string.IsNullOrEmpty(body))
                    {
                        m.Body = body;
                    }
                    if (mailRecipients != null)
                    {
                        // Each string is passed to AddRecipient on its own, in enumeration order.
                        foreach (string r in mailRecipients)
                        {
                            m.Recipients.AddRecipient(r);
                        }
                    }
                    if (mailAttachments != null)
                    {
                        foreach (string attachment in mailAttachments)
                        {
                            m.Attachments.AddAttachment(attachment);
                        }
                    }
                }
                catch (Exception e)
                {
                    GupLogger.LogException(e);
                    // A bare throw keeps the original stack trace, and the caller receives no
                    // item.
                    throw;
                }
                return m;
            }
        }
    }
}
