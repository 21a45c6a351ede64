/*
 * Settings for exporting one PGP mail: the mail layer, both target paths and whether errors are
 * thrown.
 */
using System.IO;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools;
namespace Belviren.GPG4O.Main.Models;
public class SingleMailExporterModel : MailExporterModel
{
    public IMailItemLayer MiLayer { get; set; }

    /// <summary>
    /// Unless it is overwritten, the encrypted path points to a fixed file name in the temporary
    /// folder.
    /// </summary>
    public string FullFilePathEncryptedFile { get; set; } =
        Path.Combine(GupFileDirectory.GetGpg4oTempPath(false), "something.MSG.pgp.PDF");

    public string FullFilePathDecryptedFile { get; set; }

    public bool ThrowException { get; set; }
}
