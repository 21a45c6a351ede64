/*
 * Settings for exporting a whole folder: the items to walk, the target directory and switches for
 * unencrypted and S/MIME mails.
 */
using System.Collections;
using Microsoft.Office.Interop.Outlook;
namespace Belviren.GPG4O.Main.Models;
public class BulkMailExporterModel : MailExporterModel
{
    public IEnumerator OfficeItemsToExport { get; set; }

    public Folder OfficeFolderToExport
    {
        // Setting a folder replaces the enumerator with one over that folder's items.
        set => OfficeItemsToExport = value.Items.GetEnumerator();
    }

    public string PathForExport { get; set; }
    
    public bool IncludeNonEncryptedMails { get; set; }

    public bool IncludeSMimeMails { get; set; }
}
