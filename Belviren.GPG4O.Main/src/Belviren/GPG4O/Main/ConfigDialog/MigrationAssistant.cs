/*
 * Packs the add-in's configuration folder, a saved settings file and exported keyring data into
 * one zip archive through a shared temp folder, and unpacks them again on import. Import runs a
 * fixed chain of separate try blocks, and each one raises its own event through
 * InvokeStepReported, so a failing step does not stop the later ones. The order matters: the path
 * check sets isGPG, which the key import, executable restore and keyring recreation steps read,
 * and the key-server step reads a settings file that the unpack step must already have placed.
 * Export and import both clear and rebuild the same temp folder and delete it when they finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.KeyManagement;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.Tools;
using Belviren.Tools.Logging;

namespace Belviren.GPG4O.Main.ConfigDialog
{
    public class MigrationAssistant
    {
        /// <summary>
        /// Subfolder name inside the temp folder and so inside the archive; export writes it and
        /// import reads it, so both sides depend on the same value.
        /// </summary>
        private const string Gpg4oBackupFolderName = "Gpg4oConfig";
        /// <summary>
        /// Settings file that export saves at the archive root and that import passes to
        /// AddKeyservers.
        /// </summary>
        private const string ConfigFileName = "Gpg4Outlook_Version_3_1_26293";
        /// <summary>
        /// Only checked for existence: if the newer settings file is missing but this one was
        /// unpacked, the key-server step ignores the FileNotFoundException.
        /// </summary>
        private const string LegacyConfigFileName = "Gpg4Outlook_Version_3_1_14999";
        private const string KeyringDataFileName = "GnuPGData";
        private const string TutorialListFileName = "TutorialList.xml";
        private const string MailListFileName = "MailList.xml";
        /// <summary>
        /// Subfolders with this exact, case-sensitive name are skipped at every level of a copy,
        /// but the source folder itself is never checked.
        /// </summary>
        private const string ConflictFolderName = "Conflicts";

        /// <summary>
        /// One event per import step. The EventArgs are empty, so handlers read LastStepSucceeded
        /// to learn the result.
        /// </summary>
        internal event EventHandler StepReported;
        internal event EventHandler PathImported;
        internal event EventHandler ZipFileOpened;
        internal event EventHandler GPG4OConfigCopied;
        internal event EventHandler KeyringConsistent;
        internal event EventHandler GPGConfigCopied;
        internal event EventHandler GPGUserHandlers;

        /// <summary>
        /// Set only by the path check. If that check throws, the field keeps its earlier value,
        /// which is false on a new instance.
        /// </summary>
        private bool isGPG;
        /// <summary>
        /// Starts true and is only ever ANDed, never reset, so on a reused instance a failure from
        /// an earlier import stays in the result.
        /// </summary>
        private bool overallSuccess = true;
        /// <summary>
        /// Executable path captured before the archive's settings are applied, so it can be written
        /// back afterwards.
        /// </summary>
        private string pathToExecutable = string.Empty;

        internal bool LastStepSucceeded { get; set; }

        internal void InvokeStepReported(EventHandler handler, bool success)
        {
            // Set before the handler runs so that handlers see this step's result. Example: the
            // results true, false, true leave LastStepSucceeded true and overallSuccess false.
            this.LastStepSucceeded = success;
            this.overallSuccess &= success;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Importing the config
        /// </summary>
        /// <param name="gpg4oConfigPath">Path to where the config is to be imported</param>
        /// <param name="migrationFile">file to read the config from</param>
        /// <returns>true if every step succeeded</returns>
        public bool ImportConfiguration(string gpg4oConfigPath, string migrationFile)
        {
            // Declared outside the try so that every later step and the final cleanup can use
            // these paths.
            string tempDir = string.Empty, gpg4oBackupFolder = string.Empty, gnupgBackupFolder = string.Empty;
            try
            {
                //Try to create a temporary folder
                tempDir = Path.Combine(Path.GetTempPath(), "Gpg4Outlook");
                gpg4oBackupFolder = Path.Combine(tempDir, Gpg4oBackupFolderName);
                gnupgBackupFolder = Path.Combine(tempDir, "GnuPGConfig");
                // Clears leftovers from an earlier run so that stale files are not mixed with the
                // newly unpacked ones.
                GupFileDirectory.DeleteDirectory(tempDir, false);
                Directory.CreateDirectory(tempDir);
                Directory.CreateDirectory(gpg4oBackupFolder);
                Directory.CreateDirectory(gnupgBackupFolder);
                this.InvokeStepReported(this.StepReported, true);
            }
            catch (Exception ex)
            {
                this.InvokeStepReported(this.StepReported, false);
                GupLogger.LogException(ex);
            }


            try
            {
                //Try to import the OpenPGP path
                if (!File.Exists((string)Environment.Config.OpenPGP_PathToExecutable))
                {
                    this.InvokeStepReported(this.PathImported, false);
                    GupLogger.LogString("Backup-Datei konnte nicht importiert werden, da der angegebene GPG-Dateipfad insatlliert und vorhanden war.", GupLogger.EGupLogType.Error);

                    this.isGPG = false;
                }
                else
                {
                    this.isGPG = true;
                    // The unexpanded form is kept so that the same form is written back in the
                    // key-server step.
                    this.pathToExecutable = Environment.Config.OpenPGP_PathToExecutable.UnexpandedValue;
                    this.InvokeStepReported(this.PathImported, true);
                }
                

            }
            catch(Exception ex)
            {
                this.InvokeStepReported(this.PathImported, false);
                GupLogger.LogException(ex);
            }

            try
            {
                //Unpack zip file - important for extraction
                GupFileDirectory.UnpackZip(migrationFile, tempDir);
                this.InvokeStepReported(this.ZipFileOpened, true);
            }
            catch (Exception ex)
            {
                this.InvokeStepReported(this.ZipFileOpened, false);
                GupLogger.LogException(ex);
            }


            try
            {
                //Restore GPG4O Config
                CopyFilesRecursively(gpg4oBackupFolder, gpg4oConfigPath, true, true, null);
                this.InvokeStepReported(this.GPG4OConfigCopied, true);

            }
            catch (Exception ex)
            {
                this.InvokeStepReported(this.GPG4OConfigCopied, false);
                GupLogger.LogException(ex);
            }

            try
            {
                //Import the GnuPG keyring data
                if (this.isGPG)
                {
                    bool continueImport = true;
                    // On 2.1 versions, all.asc is split into one file per key, and the user
                    // chooses which of these files to keep.
                    if (GnuPG.Is21Version(GnuPG.GetVersion()))
                    {
                        BackupImportKeypairSelection selectKeypairsForm =
                            new BackupImportKeypairSelection(new List<Belviren.GPG.GnuPG.SplittedKeyFileInfo>(GnuPG.SplitKeyFile(Path.Combine(gnupgBackupFolder, "all.asc"), gnupgBackupFolder).Values));
                        if (selectKeypairsForm.ShowDialog() != DialogResult.OK)
                        {
                            // Cancelling fails only this step. isGPG stays true, so the later
                            // steps still run.
                            this.InvokeStepReported(this.GPGConfigCopied, false);
                            continueImport = false;
                        }
                        else
                        {
                            // Deletes every file except the two ring files and the chosen key
                            // files, so that ImportKeyringData sees only the chosen keys. Example:
                            // the folder holds pubring.gpg, all.asc, A and B, and the user picks
                            // A; then all.asc and B are deleted.
                            foreach (FileInfo file in new DirectoryInfo(gnupgBackupFolder).GetFiles())
                            {
                                if (file.Name == "pubring.gpg" ||
                                    file.Name == "secring.gpg" ||
                                    selectKeypairsForm.SelectedKeys
                                    .Exists(k => k.Filename == file.Name))
                                    continue;

                                file.Delete();
                            }
                        }
                    }
                    if (continueImport)
                    {
                        // Imports whatever files remain in the GnuPG backup folder.
                        GnuPG.ImportKeyringData(gnupgBackupFolder);
                        this.InvokeStepReported(this.GPGConfigCopied, true);
                    }
                }
                else
                    this.InvokeStepReported(this.GPGConfigCopied, false);


            }
            catch (Exception ex)
            {
                this.InvokeStepReported(this.GPGConfigCopied, false);
                GupLogger.LogException(ex);

            }


            try
            {
                // The current home directory is saved and written back after the key servers are
                // added, so the local value is kept.
                string oldGnuPGHomeDir = (string)Environment.Config.GnuPGHomeDir;
                try
                {
                    // The key-server collection is reloaded only when AddKeyservers returns true.
                    if (Environment.Config.AddKeyservers(Path.Combine(tempDir, ConfigFileName)))
                    {
                        KeyServerCollection.Instance.Reload();
                    }
                }
                catch (FileNotFoundException)
                {
                    // Backups that hold only the legacy settings file are accepted; the exception
                    // is rethrown only when neither file exists.
                    if (!File.Exists(Path.Combine(tempDir, LegacyConfigFileName)))
                    {
                        throw;
                    }
                }

                Environment.Config.GnuPGHomeDir.Value = oldGnuPGHomeDir;
                // Skipped when no executable was found or the setting is read-only.
                if (this.isGPG && !Environment.Config.OpenPGP_PathToExecutable.IsReadOnly)
                {
                    Environment.Config.OpenPGP_PathToExecutable.Value = this.pathToExecutable;
                }
                Rulemanager rules = Rulemanager.Instance;
                // Rules are loaded first so that the keys below are added to the current rule set.
                rules.LoadRules(Tools.GetRulesFile());

                // Every public key now in the keyring is sorted with Key.Compare and registered
                // with its user ID, long key ID and expiry date.
                List<PrimaryKey> keys = GnuPGKeyList.Instance().PublicKeys(string.Empty);
                keys.Sort(GPG.Key.Compare);

                GupLogger.LogString("Adding keys from imported GnuPG.", GupLogger.EGupLogType.Error);
                foreach (PrimaryKey key in keys)
                {
                    rules.gpgKeys.AddKey(key.UserIDAsString, key.LongKeyID, key.ExpireDate);
                }
                this.InvokeStepReported(this.GPGUserHandlers, true);
            }
            catch(Exception ex)
            {
                this.InvokeStepReported(this.GPGUserHandlers, false);
                GupLogger.LogException(ex);
            }
            // Recreate Keyring -> only if GPG was Imported correctly.
            try
            {
                if (!this.isGPG)
                {
                    this.InvokeStepReported(this.KeyringConsistent, false);
                }
                else
                {
                    string keyringDataPath = Path.Combine(gpg4oBackupFolder, KeyringDataFileName);
                    // When the keyring data file is absent or recreation is disabled, no event is
                    // raised at all for this step.
                    if (File.Exists(keyringDataPath) && !(bool)KeyringOptions.DisableKeyringRecreation())
                    {
                        if (KeyManager.RecreateKeyring(keyringDataPath, true))
                        {
                            this.InvokeStepReported(this.KeyringConsistent, true);
                        }
                        else
                        {
                            // The data file is removed from the temp folder after a failed
                            // recreation. The whole folder is deleted below in any case.
                            File.Delete(keyringDataPath);
                            this.InvokeStepReported(this.KeyringConsistent, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.InvokeStepReported(this.KeyringConsistent, false);
                GupLogger.LogException(ex);
            }

            // Runs outside any try, so an error while deleting reaches the caller.
            GupFileDirectory.DeleteDirectory(tempDir, false);

            return this.overallSuccess;
        }


        /// <summary>
        /// Exports the configuration
        /// </summary>
        /// <param name="gpg4oConfigPath">Path to where the config is located</param>
        /// <param name="outputPath">output path for export</param>
        /// <returns>false if the key selection was cancelled, otherwise true</returns>
        public bool ExportConfiguration(string gpg4oConfigPath, string outputPath)
        {
            // The same temp path as import, so running both at once would clash on the same
            // folder.
            string tempDir = Path.Combine(Path.GetTempPath(), "Gpg4Outlook");
            string gpg4oBackupFolder = Path.Combine(tempDir, Gpg4oBackupFolderName);
            string gnupgBackupFolder = Path.Combine(tempDir, "GnuPGConfig");

            try
            {
                GupFileDirectory.DeleteDirectory(tempDir, false);
                Directory.CreateDirectory(tempDir);
                Directory.CreateDirectory(gpg4oBackupFolder);
                Directory.CreateDirectory(gnupgBackupFolder);

                // These names are passed only to the top-level copy. The recursive calls pass
                // null, so files of the same name in subfolders are still copied.
                List<string> exceptFiles = new List<string>();
                exceptFiles.Add(TutorialListFileName);
                exceptFiles.Add(MailListFileName);
                CopyFilesRecursively(gpg4oConfigPath, gpg4oBackupFolder, true, true, exceptFiles);

                try
                {
                    bool selectAll = true;
                    List<string> selectedKeys = null;

                    // On 2.1 versions, the user chooses which secret keys to export.
                    if (GnuPG.Is21Version(null))
                    {

                        BackupExportKeypairSelection selectKeypairsForm =
                            new BackupExportKeypairSelection(GnuPGKeyList.Instance().SecretKeys(string.Empty));
                        // On cancel, the finally block still deletes the temp folder and no
                        // archive is written.
                        if (selectKeypairsForm.ShowDialog() != DialogResult.OK)
                            return false;
                        // selectAll becomes true only when at least one key was picked, and then
                        // selectedKeys holds each key's BestKeyId. If none was picked, false and
                        // null are passed.
                        selectAll = selectKeypairsForm.SelectedKeys != null
                                    && selectKeypairsForm.SelectedKeys.Count > 0;

                        if (selectAll)
                        {
                            selectedKeys =
                                selectKeypairsForm.SelectedKeys.ConvertAll(delegate(PrimaryKey k)
                                                                              {
                                                                                  return k.BestKeyId;
                                                                              });

                        }
                    }

                    GnuPG.ExportKeyringData(gnupgBackupFolder, selectAll, selectedKeys);
                }
                catch (Exception ex)
                {
                    GupLogger.LogException(ex);
                    throw;
                }

                // Saved at the archive root under the name that import reads.
                Environment.Config.Save(Path.Combine(tempDir, ConfigFileName));
                GupFileDirectory.CreateZip(outputPath, tempDir, true, true);

            }
            finally
            {
                // Also runs on cancel and on exceptions. Errors from the configuration copy, Save
                // or CreateZip still reach the caller.
                GupFileDirectory.DeleteDirectory(tempDir, false);
            }


            return true;
        }

        /// <summary>
        /// Copies all files of a folder to another one. does so recursively, if necessary
        /// </summary>
        /// <param name="sourcePath">path the files are located at</param>
        /// <param name="destPath">destination path to write the files to</param>
        /// <param name="recursive">traverse recursively?</param>
        /// <param name="overwrite">Overwrite existing files?</param>
        /// <param name="excludedFiles">files to exclude</param>
        private static void CopyFilesRecursively(string sourcePath, string destPath, bool recursive, bool overwrite, List<string> excludedFiles)
        {


            DirectoryInfo dir = new DirectoryInfo(sourcePath);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("GnuPG Ordner wurde nicht gefunden im folgenden Verzeichniss: " + sourcePath);
            }
            if (!Directory.Exists(destPath))
            {
                Directory.CreateDirectory(destPath);
            }
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                // Matches the bare file name, ignoring case.
                if (excludedFiles != null && excludedFiles.FindIndex(delegate(string name) { return name.Equals(file.Name, StringComparison.OrdinalIgnoreCase); }) != -1) //Skip files that are in the list of excluded files.
                    continue;
                string temppath = Path.Combine(destPath, file.Name);
                // With overwrite false, copying onto an existing file raises an IOException.
                file.CopyTo(temppath, overwrite);
            }

            if (!recursive)
                return;

            // Each subfolder is copied into a folder of the same name under destPath, and the
            // recursion goes as deep as the source.
            foreach (DirectoryInfo subdir in dirs)
            {
                if (subdir.Name == ConflictFolderName)
                    continue;
                string temppath = Path.Combine(destPath, subdir.Name);
                CopyFilesRecursively(subdir.FullName, temppath, recursive, overwrite, null);
            }
        }
    }
}
