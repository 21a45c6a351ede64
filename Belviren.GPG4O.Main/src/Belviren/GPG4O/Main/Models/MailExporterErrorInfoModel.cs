/*
 * Details of one failed mail for the error list; fields that could not be read keep their
 * defaults.
 */
using System;

namespace Belviren.GPG4O.Main.Models;

public struct MailExporterErrorInfoModel
{
    public DateTime DateTime { get; set; }
    public string Sender { get; set; }
    public string Subject { get; set; }
    public string Information { get; set; }
    public bool SMimeAccessError { get; set; }
}
