/*
 * Collects the outcome of an export: the number of mails saved and the details of each mail that
 * failed.
 */
using System.Collections.Generic;
using Belviren.OLKernel.ObjectLayer;

namespace Belviren.GPG4O.Main.Models;

public class MailExporterResultModel
{
    public Dictionary<IMailItemLayer, MailExporterErrorInfoModel> MailsExitedWithError { get; }

    public MailExporterResultModel()
    {
        // Created once and exposed without a setter, so callers add to this one dictionary and
        // never replace it.
        MailsExitedWithError = new Dictionary<IMailItemLayer, MailExporterErrorInfoModel>();
    }

    public int ExportedMails { get; set; }
}
