/*
 * Walks an enumerator of Outlook items, wraps each one in a mail layer and saves it to the export
 * folder according to its kind: S/MIME mails as HTML, PGP-encrypted mails through ExporterPgpMail,
 * and all others as message files. Each pass checks for cancellation first. A failure is logged
 * and stored in the result model's error dictionary, keyed by the mail layer. Changes on the layer
 * are always discarded and the COM item always released. The include switches, target folder,
 * overwrite flag and result counters all come from the BulkMailExporterModel that is passed in.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Belviren.GPG4O.Main.Forms;
using Belviren.GPG4O.Main.Models;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
namespace Belviren.GPG4O.Main;
public static class MailBulkExporter
{
    private enum ExportMode
    {
        Pgp = 0,
        SMime = 1,
        Unencrypted = 2
    }

    /// <summary>
    /// Points the layer factory at CreateMailItemLayer; this is the only place the get-only
    /// property is assigned.
    /// </summary>
    static MailBulkExporter()
    {
        GetMailItemLayer = CreateMailItemLayer;
    }

    public static void Export(BulkMailExporterModel mailExporterModel, CancellationToken cancel)
    {
        while (mailExporterModel.OfficeItemsToExport.MoveNext())
        {
            // Checked before each item is touched, so a cancelled export stops between mails and
            // never in the middle of one.
            cancel.ThrowIfCancellationRequested();
            var objItemToExportAutoRelease = new GupComAutoRelease(mailExporterModel.OfficeItemsToExport.Current, false);
            try
            {
                // Runs outside the inner try, so an item that is not a mail throws out of Export
                // and ends the whole export instead of being recorded as a per-mail error.
                IMailItemLayer mailItemLayer = GetMailItemLayer(objItemToExportAutoRelease.Item);

                try
                {
                    ExportMail(mailItemLayer, mailExporterModel);
                }
                catch (Exception exc)
                {
                    GupLogger.LogException(exc);

                    // Gathers date, sender and subject for the error list; reading these can fail
                    // too, and that failure sets the S/MIME access flag.
                    var mailExporterErrorInfo = GetMailExporterErrorInfoModel(mailItemLayer);

                    //if IncludeSMimeMails is off, it doesnt matter, whether the exception was caused by the SMimeAccessError, so the error will be ignored 
                    if (!mailExporterModel.IncludeSMimeMails && mailExporterErrorInfo.SMimeAccessError)
                        continue;

                    // Each layer can be recorded only once, because Dictionary.Add throws on a
                    // duplicate key, and a throw from inside this catch leaves the loop.
                    mailExporterModel.ResultModel.MailsExitedWithError.Add(mailItemLayer, mailExporterErrorInfo);
                }
                finally
                {
                    // Runs after success, failure and the continue above, so no export leaves the
                    // mail layer changed and the next use recalculates its crypto state.
                    mailItemLayer.DiscardChanges(false);
                    mailItemLayer.CryptoResultNeedsRecalculation = true;
                }
            }
            finally
            {
                // Releases the COM item even when the layer could not be created or the loop is
                // left by an exception.
                objItemToExportAutoRelease.Dispose();
            }
        }
    }

    private static void ExportMail(IMailItemLayer mil, BulkMailExporterModel bulkMailExporterModel)
    {
        // Every enum value has a case, so the default branch is reached only if ExportMode gains a
        // value without a matching case.
        switch (GetExportMode(mil))
        {
            case ExportMode.SMime:
                HandleInvalidOrUnencryptedSMimeMails(mil, bulkMailExporterModel);
                return;
            case ExportMode.Unencrypted:
                HandleInvalidOrUnencryptedPgpMails(mil, bulkMailExporterModel);
                return;
            case ExportMode.Pgp:
                HandlePgpMails(mil, bulkMailExporterModel);
                return;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private static ExportMode GetExportMode(IMailItemLayer mil)
    {
        // S/MIME is tested first, so the PGP processor is never asked about an S/MIME mail.
        if (mil.SMimeEncryptState)
            return ExportMode.SMime;
        ICryptoProcessorMail cryptoProcessor = mil.GetItemProcessor<CryptoProcessorMail>(true);
        if (cryptoProcessor.MailInfo.EncSigInfo.IsEncrypted)
            return ExportMode.Pgp;
        return ExportMode.Unencrypted;
    }

    private static void HandleInvalidOrUnencryptedSMimeMails(IMailItemLayer mil, BulkMailExporterModel bulkMailExporterModel)
    {
        if (!bulkMailExporterModel.IncludeSMimeMails)
            return;
        SaveAsDecryptedSMime(mil, bulkMailExporterModel);
        // Counted only after SaveAs returns; a skipped or failed mail does not raise the count.
        bulkMailExporterModel.ResultModel.ExportedMails++;
    }

    private static void HandleInvalidOrUnencryptedPgpMails(IMailItemLayer mil, BulkMailExporterModel bulkMailExporterModel)
    {
        if (!bulkMailExporterModel.IncludeNonEncryptedMails)
            return;
        SaveMail(mil, bulkMailExporterModel);
        bulkMailExporterModel.ResultModel.ExportedMails++;
    }

    private static void HandlePgpMails(IMailItemLayer mil, BulkMailExporterModel bulkMailExporterModel)
    {
        // PGP mails have no include switch, so every encrypted PGP mail is handed to the exporter
        // and counted once it returns.
        var e = new SingleMailExporterModel
        {
            ExportPgpMailsAsDecryptedFiles = bulkMailExporterModel.ExportPgpMailsAsDecryptedFiles,
            ExportPgpMailsAsEncryptedFiles = bulkMailExporterModel.ExportPgpMailsAsEncryptedFiles,
            OverrideExisting = bulkMailExporterModel.OverrideExisting,
            MiLayer = mil,
            FullFilePathEncryptedFile = GenerateFullFilePath(bulkMailExporterModel.PathForExport, mil,
                FileFormats.MsgFileExtension + FileFormats.PgpFileExtension, FileFormats.MsgFileExtension),
            FullFilePathDecryptedFile = GenerateFullFilePath(bulkMailExporterModel.PathForExport, mil,
                string.Empty, FileFormats.MsgFileExtension),
            IgnoreMdcError = bulkMailExporterModel.IgnoreMdcError,
            ThrowException = true,
        };
        ExporterPgpMail.Export(e);
        bulkMailExporterModel.ResultModel.ExportedMails++;
    }

    private static void SaveAsDecryptedSMime(IMailItemLayer mil, BulkMailExporterModel bulkMailExporterModel)
    {
        var fullFile = GenerateFullFilePath(bulkMailExporterModel.PathForExport, mil, string.Empty,
            FileFormats.HtmlFileExtension);
        mil.SaveAs(
            fullFile,
            bulkMailExporterModel.OverrideExisting,
            OlSaveAsType.olHTML);
    }

    private static void SaveMail(IMailItemLayer mil, BulkMailExporterModel bulkMailExporterModel)
    {
        var fullFile = GenerateFullFilePath(bulkMailExporterModel.PathForExport, mil, string.Empty,
            FileFormats.MsgFileExtension);
        mil.SaveAs(
            fullFile,
            bulkMailExporterModel.OverrideExisting,
            OlSaveAsType.olMSG);
    }

    /// <summary>
    ///     generates a complete valid file path name
    /// </summary>
    private static string GenerateFullFilePath(string path, IMailItemLayer mailItem, string? infixstring, string suffixString)
    {
        infixstring ??= string.Empty;
        // The infix is passed into the suggested name and appended again when the name is
        // shortened, so a trimmed name keeps its extensions.
        var fileName = ExporterPgpMail.CreateSuggestedFileName(mailItem, infixstring);
        var fullFilePathName = GupFileDirectory.NormalizeCompleteFileName(path + GupFileDirectory.PathSign + fileName + suffixString);
        var pathError = GupFileDirectory.FilePathIsXTooLong(fullFilePathName);
        // A positive value is the number of characters too many. Example: a 270-character name
        // with a 4-character suffix, an empty infix and an excess of 10 keeps its first 270-10-0-5
        // = 255 characters, then gets the shortened-name marker and the suffix appended.
        if (pathError > 0) //shorten the file name
            fullFilePathName = fullFilePathName.Remove(fullFilePathName.Length - pathError - infixstring.Length - (suffixString.Length + 1))
                               + FileFormats.ShortenedFilenameInfix + infixstring + suffixString;
        // Turns the normalized name into an absolute path.
        return Path.GetFullPath(fullFilePathName);
    }

    private static Func<object, IMailItemLayer?> GetMailItemLayer { get; }

    /// <summary>
    /// Accepts only Outlook MailItem objects whose layer is the concrete MailItemLayer; any other
    /// item throws ArgumentException.
    /// </summary>
    private static IMailItemLayer? CreateMailItemLayer(object mailitem)
    {
        var mi = mailitem as MailItem;
        if (!(mailitem is MailItem))
            throw new ArgumentException("something wrong with cast MailItem");
        if (OlAbstractLayer.FindCreate<IMailItemLayer, MailItemLayer>(mi, false) is not MailItemLayer cLayer)
            throw new ArgumentException("Mail does not support the interface IMailItemLayer ");
        return cLayer;
    }

    private static MailExporterErrorInfoModel GetMailExporterErrorInfoModel(IMailItemLayer mil)
    {
        var mailExporterErrorInfoModel = new MailExporterErrorInfoModel();
        try
        {
            // The fields are read one at a time, so those read before an exception keep their
            // values and the rest stay at their defaults.
            mailExporterErrorInfoModel.DateTime = mil.ReceivedTime;
            mailExporterErrorInfoModel.Sender = mil.SenderMailAddress;
            mailExporterErrorInfoModel.Subject = mil.Subject;
        }
        catch (Exception exc)
        {
            GupLogger.LogException(exc);
            // This exception type is the only thing that marks an S/MIME access error, and Export
            // uses that flag to drop the error when S/MIME mails are not included.
            if (exc is TargetInvocationException)
                mailExporterErrorInfoModel.SMimeAccessError = true;
            mailExporterErrorInfoModel.Information = AppResources.ErrorWhileExportingMails();
        }

        return mailExporterErrorInfoModel;
    }
}
