/*
 * Names inside a migration archive and its working directory: the working directory under the
 * temporary folder, the add-in's exported configuration, the keyring folder and the key-server
 * file, and the backup folder that is not copied.
 */
namespace Belviren.GPG4O.Main.Logic
{
    public enum eMigrationFile
    {
        KeysToBeIgnoredInEncryptionForUser,
        GPGKeyServers
    }

    public static class GpgAdditionalData
    {
        public const string GPG4OTempDirectory = Constants.PRODUCT_NAME + "Migration";

        /// <summary>
        /// The configuration export; the configuration folder's own copy of that name is not
        /// archived.
        /// </summary>
        public const string GPG4OConfigName = "gpg4o.conf";

        public const string GnuPGDataBackupDirName = Environment.PATH_BACKUP;

        /// <summary>
        /// Indexed by eMigrationFile.
        /// </summary>
        public static readonly string[] NamesOfMigrationFiles = { "KeyRing", "Keyserver.xml" };
    }
}
