/*
 * Handles the "send again" case for a compose mail. It finds the open item the mail was made from
 * by comparing its data with the mail items in every open inspector. It decrypts that parent
 * unless the item processor has already changed it, copies the parent's body into the compose
 * mail, and sends with send-mode processing switched off. After sending, the compose mail adopts
 * the parent's send options.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel;
using Belviren.OLKernel.ObjectLayer;

namespace Belviren.OLCryptoEngine.EventLogic
{
    public static class SendAgainHandler
    {
        private static Func<object, bool, IMailItemLayer> FindIMailItemLayerFromOlItem;
        private static Action<IMailItemLayer, IMailItemLayer> SendOptionsHeritageAdoptFromParent;

        /// <summary>
        /// Binds the layer lookup and the send-option inheritance delegates once, before any
        /// handler call uses them.
        /// </summary>
        static SendAgainHandler()
        {
            FindIMailItemLayerFromOlItem = OlAbstractLayer.Find<IMailItemLayer>;
            SendOptionsHeritageAdoptFromParent = SendOptionsHeritage.AdoptSendOptionsFromParent;
        }

        public static void HandleCaseSendAgainButton(IMailItemLayer composeMail)
        {
            // The parent search runs before the compose check. A missing parent or a non-compose
            // mail ends the handler with nothing changed.
            var parenLayer = GetParent(composeMail);
            if (parenLayer == null || !composeMail.IsComposeMail) return;

            composeMail.ReplyForwardParenLayer = parenLayer; // set data for text insert processor

            if (!parenLayer.IsChangedByItemProcessor) // Parent could be detected by async event check
            {
                if (!parenLayer.Saved)
                {
                    parenLayer.Save(true);
                }

                // An unsaved parent is saved before its crypto processor is fetched, and the
                // decrypt result is read together with the parent's changed flag afterwards.
                var processor = parenLayer.GetItemProcessor<CryptoProcessorMail>(true) as ICryptoProcessorMail;
                var decryptSuccess = processor != null && processor.Decrypt(false, false, false, true, false);
                var isChangedbyDecrparent = parenLayer.IsChangedByItemProcessor;

                // If decryption fails or leaves the parent unchanged, the parent reference is
                // cleared again so the text insert processor gets none; the body below is still
                // copied either way.
                if (!(decryptSuccess && isChangedbyDecrparent))
                {
                    composeMail.ReplyForwardParenLayer = null;
                }
            }

            composeMail.Body = parenLayer.Body;
            composeMail.HTMLBody = parenLayer.HTMLBody;
            composeMail.BodyFormat = parenLayer.BodyFormat;

            // The flags are set before DoSend so they are already in place when the processor
            // sends.
            DisableSendModeProcessing(composeMail);
            composeMail.GetItemProcessor<CryptoProcessorMail>(true).DoSend();

            SendOptionsHeritageAdoptFromParent(parenLayer, composeMail);
        }

        private static IMailItemLayer GetParent(IMailItemLayer mail)
        {
            // Takes the first mail item in an open inspector whose layer is not the compose mail
            // itself and whose comparison data equals the compose mail's, or returns null if there
            // is no match.
            foreach (Inspector inspector in OlTools.Application.Inspectors)
            {
                if (inspector.CurrentItem is MailItem)
                {
                    IMailItemLayer mailItemLayer = FindIMailItemLayerFromOlItem(inspector.CurrentItem, false);

                    if (mailItemLayer != null && mailItemLayer != mail && HasSameData(mail as MailItemLayer, mailItemLayer as MailItemLayer))
                        return mailItemLayer;
                }
            }

            return null;
        }

        private static void DisableSendModeProcessing(IMailItemLayer mail)
        {
            mail.CanProcessMail = false;
            mail.IsSendAgain = true;
        }

        private static bool HasSameData(MailItemLayer first, MailItemLayer second)
        {
            // Equality comes from DataToCompare's Equals, not from reference identity of the
            // layers.
            return first.DataToCompare.Equals(second.DataToCompare);
        }
    }
}
