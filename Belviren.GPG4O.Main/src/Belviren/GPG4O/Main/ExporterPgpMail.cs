/*
 * Saves one PGP mail for an export: as it is (encrypted), decrypted, or both, as the model asks.
 * File names are built from the mail's receive time and subject. A decrypted copy that could not
 * be written is a failure.
 */
using System;
using System.IO;
using System.Linq;
using Belviren.GPG4O.Main.Models;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace Belviren.GPG4O.Main
{
    public static class ExporterPgpMail
    {
        public static void Export(SingleMailExporterModel model)
        {
            try
            {
                if (model.ExportPgpMailsAsEncryptedFiles)
                {
                    model.MiLayer.SaveAs(model.FullFilePathEncryptedFile, model.OverrideExisting, OlSaveAsType.olMSG);
                }
                if (model.ExportPgpMailsAsDecryptedFiles)
                {
                    ICryptoProcessorMail cryptoProcessor = model.MiLayer.GetItemProcessor<CryptoProcessorMail>(true);
                    if (cryptoProcessor.SaveAsDecryptedIncludingNonPgpParts(model.FullFilePathDecryptedFile, model.OverrideExisting, OlSaveAsType.olMSG, model.IgnoreMdcError) == null)
                        throw new IOException("The decrypted mail was not written: " + model.FullFilePathDecryptedFile);
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
                if (model.ThrowException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// "yyyy-MM-dd_HHmmss_subject" followed by the infix, with characters a file name can't
        /// hold replaced by '_'.
        /// </summary>
        public static string CreateSuggestedFileName(IMailItemLayer mailItem, string infix)
        {
            string name = mailItem.ReceivedTime.ToString("yyyy-MM-dd_HHmmss") + "_" + mailItem.Subject;
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray()) + infix;
        }
    }
}
