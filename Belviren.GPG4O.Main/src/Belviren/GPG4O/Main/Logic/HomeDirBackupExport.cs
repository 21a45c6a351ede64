/*
 * Export variant of the home directory backup: it always runs, whatever the settings say, and
 * because its name differs from the base name, the constructor keeps the caller's destination.
 */
using Belviren.GPG;
using static Belviren.GPG4O.Main.Environment;

namespace Belviren.GPG4O.Main.Logic
{
    public class HomeDirBackupExport : HomeDirBackup
    {
        public HomeDirBackupExport(string backupDestination) : base(backupDestination)
        {
        }

        static string nameOfHomeDirBackupExport = @"GPG4OExportBackup";

        protected override string NameOfHomeDirBackup
        {
            get
            {
                return nameOfHomeDirBackupExport;
            }
        }

        protected override bool BackupActive()
        {
            return true;
        }
    }
}
