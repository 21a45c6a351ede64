/*
 * Export switches shared by bulk and single exports, with a fresh result model per instance.
 */
using Belviren.Tools;
namespace Belviren.GPG4O.Main.Models;
public class MailExporterModel
{
    public MailExporterResultModel ResultModel { get; set; } = new MailExporterResultModel();

    public bool ExportPgpMailsAsEncryptedFiles { get; set; } //save the mail as is

    /// <summary>
    /// Decrypted export and overwriting are on by default; encrypted export and ignoring MDC errors
    /// are off.
    /// </summary>
    public bool ExportPgpMailsAsDecryptedFiles { get; set; } = true; //save the mail as decrypted file

    public bool OverrideExisting { get; set; } = true;

    public bool IgnoreMdcError { get; set; }
}
