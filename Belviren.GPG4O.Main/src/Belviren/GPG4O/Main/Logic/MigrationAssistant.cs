/*
 * Moves the add-in configuration and GnuPG key material between machines by way of a zip archive.
 * Export copies the configuration folder into a temporary working directory, runs an export home
 * directory backup there, exports the keyring data, writes the add-in config and zips the result.
 * Import unpacks such an archive into the same temporary directory and then runs a fixed sequence
 * of steps. Each step has its own try/catch, so one failing step does not stop the later ones.
 * Each step reports through RaiseStepResult, which raises that step's event and ANDs the outcome
 * into the overall result returned to the caller.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Belviren.GPG;
using Belviren.GPG4O.Main.ConfigDialog;
using static Belviren.GPG4O.Main.Environment;
using Belviren.GPG4O.Main.Logic;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.Tools;
using Belviren.Tools.Logging;
using System.Collections.Generic;

namespace Belviren.GPG4O.Main.Logic
{
    public class MigrationAssistant
    {
        private const string HomeDirFolderName = "GnuPG";

        /// <summary>
        /// The step events are private and only reachable through the internal Add/Remove methods
        /// below; each one fires once per step, after the step's result has been stored.
        /// </summary>
        private event EventHandler preparationDone;
        private event EventHandler executableChecked;
        private event EventHandler archiveUnpacked;
        private event EventHandler settingsMigrated;
        private event EventHandler verificationDone;
        private event EventHandler keyringImported;
        private event EventHandler keysRegistered;

        /// <summary>
        /// Outcome of the most recent step, read by event handlers through HasSucceeded while the
        /// event is being raised.
        /// </summary>
        private bool stepSucceeded;
        /// <summary>
        /// Set by the executable check during import; the keyring, key registration and blacklist
        /// steps are run or skipped based on it.
        /// </summary>
        private bool isOpenPGPExecutableFound;
        /// <summary>
        /// Starts true and is only ever ANDed, so a single failed step makes the result false for
        /// this instance from then on.
        /// </summary>
        private bool isSuccesslfull = true;
        /// <summary>
        /// Holds the executable path as it was before the imported settings were applied, so the
        /// key server step can write it back.
        /// </summary>
        private string backupPathToExecutable = string.Empty;

        public MigrationAssistant()
        {
        }

        internal void AddPreparationHandler(EventHandler handler)
        {
            preparationDone += handler;
        }

        internal void RemovePreparationHandler(EventHandler handler)
        {
            preparationDone -= handler;
        }

        internal void AddExecutableCheckedHandler(EventHandler handler)
        {
            executableChecked += handler;
        }

        internal void RemoveExecutableCheckedHandler(EventHandler handler)
        {
            executableChecked -= handler;
        }

        internal void AddArchiveUnpackedHandler(EventHandler handler)
        {
            archiveUnpacked += handler;
        }

        internal void RemoveArchiveUnpackedHandler(EventHandler handler)
        {
            archiveUnpacked -= handler;
        }

        internal void AddSettingsMigratedHandler(EventHandler handler)
        {
            settingsMigrated += handler;
        }

        internal void RemoveSettingsMigratedHandler(EventHandler handler)
        {
            settingsMigrated -= handler;
        }

        internal void AddVerificationHandler(EventHandler handler)
        {
            verificationDone += handler;
        }

        internal void RemoveVerificationHandler(EventHandler handler)
        {
            verificationDone -= handler;
        }

        internal void AddKeyringImportedHandler(EventHandler handler)
        {
            keyringImported += handler;
        }

        internal void RemoveKeyringImportedHandler(EventHandler handler)
        {
            keyringImported -= handler;
        }

        internal void AddKeysRegisteredHandler(EventHandler handler)
        {
            keysRegistered += handler;
        }

        internal void RemoveKeysRegisteredHandler(EventHandler handler)
        {
            keysRegistered -= handler;
        }

        /// <summary>
        /// Sets the result of the last migration step.
        /// </summary>
        internal void SetSucceeded(bool succeeded)
        {
            stepSucceeded = succeeded;
        }

        /// <summary>
        /// Result of the last migration step.
        /// </summary>
        internal bool HasSucceeded()
        {
            return stepSucceeded;
        }

        /// <summary>
        /// Stores the result of a step and sends the progress information.
        /// </summary>
        internal void RaiseStepResult(EventHandler handler, bool succeeded)
        {
            SetSucceeded(succeeded);
            // The state is updated before the handler runs, so a handler that calls HasSucceeded
            // sees the result of this step.
            isSuccesslfull &= succeeded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public bool ImportConfiguration(string gpg4oConfigPath, string migrationFile)
        {
            string WorkingDir = string.Empty;
            string bkpHomeDir = string.Empty;
            string bkpKeyRing = string.Empty;

            // --------------------------
            // Create working directories
            // --------------------------
            try
            {
                WorkingDir = Path.Combine(Path.GetTempPath(), GpgAdditionalData.GPG4OTempDirectory);
                bkpHomeDir = Path.Combine(WorkingDir, HomeDirFolderName);
                // The folder named by this migration file entry holds the exported keyring data,
                // matching the layout that ExportConfiguration writes.
                bkpKeyRing = Path.Combine(WorkingDir, GpgAdditionalData.NamesOfMigrationFiles[(int)eMigrationFile.KeysToBeIgnoredInEncryptionForUser]);

                // Any leftover working directory from an earlier run is removed first, so files
                // from an old archive cannot mix with the new one.
                GupFileDirectory.DeleteDirectory(WorkingDir);
                Directory.CreateDirectory(WorkingDir);
                Directory.CreateDirectory(bkpHomeDir);
                Directory.CreateDirectory(bkpKeyRing);

                // send progress information
                RaiseStepResult(preparationDone, true);
            }
            catch (Exception exWD)
            {
                RaiseStepResult(preparationDone, false);
                GupLogger.LogException(exWD);
            }

            // -------------------------------
            // Check for OpenPGP executable
            // -------------------------------
            try
            {
                // A missing executable is not fatal here, but it makes the keyring import, the key
                // registration and the blacklist step report failure later on.
                if (!File.Exists((string)Environment.Config.OpenPGP_PathToExecutable))
                {
                    RaiseStepResult(executableChecked, false);
                    GupLogger.LogString("Could NOT find path to OpenPGP executable. ", GupLogger.EGupLogType.DEBUG);
                
                    isOpenPGPExecutableFound = false;
                }
                else
                {
                    isOpenPGPExecutableFound = true;
                    // The unexpanded form is saved so that placeholders in the path survive being
                    // written back after the settings import.
                    backupPathToExecutable = Environment.Config.OpenPGP_PathToExecutable.UnexpandedValue;
                    RaiseStepResult(executableChecked, true);
                }

                
            }
            catch (Exception exWD)
            {
                RaiseStepResult(executableChecked, false);
                GupLogger.LogException(exWD);
            }

            // ------------------------------
            // Unzip migration file
            // ------------------------------
            try
            {
                // The archive is expected to contain the GnuPG folder, the keyring folder and the
                // add-in config file that ExportConfiguration puts into the working directory.
                GupFileDirectory.UnpackZip(migrationFile, WorkingDir);

                // send progress information
                RaiseStepResult(archiveUnpacked, true);
            }
            catch (Exception exUZM)
            {
                RaiseStepResult(archiveUnpacked, false);
                GupLogger.LogException(exUZM);
            }

            // -------------------------------------------
            // Import Key material from GPG4O export
            // -------------------------------------------
            try
            {
                // Copies the exported configuration folder, subfolders included, over the local
                // one and overwrites files that already exist.
                CopyDirectory(bkpHomeDir, gpg4oConfigPath, true, true, null);

                // send progress information
                RaiseStepResult(settingsMigrated, true);
            }
            catch (Exception exIM)
            {
                RaiseStepResult(settingsMigrated, false);
                GupLogger.LogException(exIM);
            }

            // -------------------------------------------------------
            // Restore required key material from original Gpg4o dir.
            // -------------------------------------------------------
            try
            {
                if (isOpenPGPExecutableFound)
                {
                    Dictionary<string, GnuPG.SplittedKeyFileInfo> splittedKeyFileInfo;
                    bool keyImport = true;

                    // Only 2.1 versions split the private key file into one file per key and let
                    // the user choose; on other versions, or when splitting yields nothing, all
                    // keyring data is imported.
                    if (GnuPG.Is21Version(GnuPG.GetVersion()))
                    {
                        string pathPrivateKeyInfoFile = Path.Combine(bkpKeyRing, KeyRing.NamesOfKeyRingData[(int)eKeyRingData.privateKeys]);
                        splittedKeyFileInfo = GnuPG.SplitKeyFile(pathPrivateKeyInfoFile, bkpKeyRing);
                        if (splittedKeyFileInfo != null && splittedKeyFileInfo.Count > 0)
                        {
                            BackupImportKeypairSelection selectKeyPairDlg = new BackupImportKeypairSelection(new List<GnuPG.SplittedKeyFileInfo>(splittedKeyFileInfo.Values));
                            if (selectKeyPairDlg.ShowDialog() == DialogResult.OK)
                            {
                                //remove all key files that were not selected
                                FileInfo[] allFiles = new DirectoryInfo(bkpKeyRing).GetFiles();
                                for (int i = 0; i < allFiles.Length; i++)
                                {
                                    FileInfo file = allFiles[i];
                                    // The two private key data files and the selected key files
                                    // are kept; every other file in the keyring folder is deleted
                                    // before the import.
                                    if (file.Name == KeyRing.NamesOfKeyRingData[(int)eKeyRingData.privateKeyArmored]
                                        || file.Name == KeyRing.NamesOfKeyRingData[(int)eKeyRingData.privateKeys]
                                        || selectKeyPairDlg.SelectedKeys.Exists(keyInfo => keyInfo.Filename == file.Name))
                                    {
                                        continue;
                                    }

                                    file.Delete();
                                }
                            }
                            else
                            {
                                // Cancelling the dialog marks this step as failed and skips the
                                // import.
                                RaiseStepResult(keyringImported, false);
                                keyImport = false;
                            }
                        }
                    }

                    if (keyImport)
                    {
                        GnuPG.ImportKeyringData(bkpKeyRing);
                        RaiseStepResult(keyringImported, true);
                    }
                }
                else
                {
                    RaiseStepResult(keyringImported, false);
                }
            }
            catch (Exception exUZM)
            {
                RaiseStepResult(keyringImported, false);
                GupLogger.LogException(exUZM);
            }

            // ------------------------
            // Init the GPG Servers
            // ------------------------
            try
            {
                // The home directory setting is saved before the imported settings are applied and
                // restored right after, so the migration does not change where the local GnuPG
                // home is.
                string pt2HdBu = (string)Environment.Config.GnuPGHomeDir;

                try
                {
                    if (Environment.Config.ImportSettingsFromXmlRegFile(Path.Combine(WorkingDir, GpgAdditionalData.GPG4OConfigName)))
                        KeyServerCollection.Instance.Reload();
                }
                catch (FileNotFoundException)
                {
                    // A missing file is tolerated only when the key server file exists in the
                    // working directory; otherwise the exception is rethrown and this step fails.
                    if (!File.Exists(Path.Combine(WorkingDir, GpgAdditionalData.NamesOfMigrationFiles[(int)eMigrationFile.GPGKeyServers])))
                        throw;
                }

                Environment.Config.GnuPGHomeDir.Value = pt2HdBu;

                if (isOpenPGPExecutableFound == true)
                {
                    // Read-only settings keep their current value; only writable ones get the
                    // saved executable path back.
                    if (!Environment.Config.OpenPGP_PathToExecutable.IsReadOnly)
                    {
                        Environment.Config.OpenPGP_PathToExecutable.Value = backupPathToExecutable;
                    }
                }

                Rulemanager tmpRuleManager = Rulemanager.Instance;
                tmpRuleManager.LoadRules(Tools.GetAppDataDirectory());

                // Every public key is registered in the rule set in the order given by
                // Key.Compare, which keeps the debug log of migrated keys ordered.
                List<PrimaryKey> lstPuKeyDbKeyStore = GnuPGKeyList.Instance().PublicKeys(string.Empty, GnuPGKeyCacheObject.EKeyUsage.AllKeys);
                lstPuKeyDbKeyStore.Sort(Key.Compare);

                GupLogger.LogString("Keys migrated into ruleset:", GupLogger.EGupLogType.DEBUG);
                foreach (PrimaryKey key in lstPuKeyDbKeyStore)
                {
                    tmpRuleManager.gpgKeys.AddKey(key.UserIDAsString, key.LongKeyID, key.ExpireDate);
                }

                //send progress information
                RaiseStepResult(keysRegistered, true);
            }
            catch (Exception exBL)
            {

                RaiseStepResult(keysRegistered, false);
                GupLogger.LogException(exBL);
            }

            // --------------------------------
            // Restore Key blacklist key
            // --------------------------------
            try
            {
                if (isOpenPGPExecutableFound == false)
                {
                    RaiseStepResult(verificationDone, false);
                }
                else
                {
                    // The blacklist is read from the unpacked home directory copy, not from the
                    // live configuration folder.
                    string keyblacklistFile = Path.Combine(bkpHomeDir, "keys_to_be_ignored_in_encrypt.cfg");

                    // If the file is missing, or the policy flag is set, no event is raised and
                    // the overall result stays as it is.
                    if (File.Exists(keyblacklistFile) && !PolicyConfig.GetTertiaryPolicyFlagOne())
                    {
                        if (LicenseManager.LoadKeyBlacklist(keyblacklistFile, true))
                        {
                            RaiseStepResult(verificationDone, true);
                        }
                        else
                        {
                            // A blacklist that fails to load is deleted from the working copy
                            // before the step reports failure.
                            File.Delete(keyblacklistFile);
                            RaiseStepResult(verificationDone, false);
                        }
                    }
                }
            }
            catch (Exception exBL)
            {

                RaiseStepResult(verificationDone, false);
                GupLogger.LogException(exBL);
            }

            // Runs only after every step, so all steps can read from the working directory; an
            // exception here would reach the caller.
            GupFileDirectory.DeleteDirectory(WorkingDir);

            return isSuccesslfull;
        }

        public bool ExportConfiguration(string gpg4oConfigPath, string outputPath)
        {
            // Uses the same temporary directory as import, so an import and an export that run at
            // the same time would overwrite each other's working files.
            string workingDir = Path.Combine(Path.GetTempPath(), GpgAdditionalData.GPG4OTempDirectory);
            string pathExportHomeDir = Path.Combine(workingDir, HomeDirFolderName);
            string pathExportKeyRings = Path.Combine(workingDir, GpgAdditionalData.NamesOfMigrationFiles[(int)eMigrationFile.KeysToBeIgnoredInEncryptionForUser]);
            string exportKeyring = Path.Combine(workingDir, "PublicKeyRingExport");

            try
            {
                GupFileDirectory.DeleteDirectory(workingDir);
                Directory.CreateDirectory(workingDir);
                Directory.CreateDirectory(pathExportHomeDir);
                Directory.CreateDirectory(pathExportKeyRings);
                Directory.CreateDirectory(exportKeyring);

                // These names are skipped only at the top level of the configuration folder,
                // because CopyDirectory passes null to its recursive calls.
                List<string> lstFilenameNotToBeBackuped = new List<string>() { "gpg4o.conf", "gpg4o_legacy.conf" };
                CopyDirectory(gpg4oConfigPath, pathExportHomeDir, true, true, lstFilenameNotToBeBackuped);

                HomeDirBackupExport homedirBckupExp = null;
                try
                {
                    // exportKeyring is an absolute path, so the backup is written into the working
                    // directory and becomes part of the archive.
                    homedirBckupExp = new HomeDirBackupExport(exportKeyring);
                    homedirBckupExp.StartHomedirBackup(10);

                    int iTimeout = 0;
                    // Stays true on versions other than 2.1, where no dialog is shown and the
                    // selection list stays null.
                    bool selectPublicKeyRing = true;
                    List<string> lstSelectedPublicKeyRing = null;

                    if (GnuPG.Is21Version())
                    {
                        BackupExportKeypairSelection selectKeyPairDlg = new BackupExportKeypairSelection(GnuPGKeyList.Instance().SecretKeys(string.Empty, GnuPGKeyCacheObject.EKeyUsage.AllKeys));
                        if (selectKeyPairDlg.ShowDialog() == DialogResult.OK)
                        {
                            // Pressing OK with no key selected turns public keyring selection off
                            // and leaves the list null.
                            selectPublicKeyRing = selectKeyPairDlg.SelectedKeys != null && selectKeyPairDlg.SelectedKeys.Count > 0;
                            if (selectPublicKeyRing)
                            {
                                lstSelectedPublicKeyRing = selectKeyPairDlg.SelectedKeys.ConvertAll(key => key.BestKeyId);
                            }
                        }
                        else
                        {
                            // Cancelling ends the export without an archive; the finally block
                            // still deletes the working directory.
                            return false;
                        }
                    }

                    // Waits for the backup in 100 ms steps for at most 299 sleeps (29.9 s), then
                    // exports the keyring whether or not the backup has finished.
                    while (homedirBckupExp.IsRunning && iTimeout < 29900)
                    {
                        System.Threading.Thread.Sleep(100);
                        iTimeout += 100;
                    }
                    GnuPG.ExportKeyringData(pathExportKeyRings, selectPublicKeyRing, lstSelectedPublicKeyRing);
                }
                catch
                {
                    // Any failure in the backup, the dialog or the keyring export returns false,
                    // whereas exceptions from writing the config or the zip below propagate to the
                    // caller.
                    return false;
                }

                Environment.Config.ExportSettingsToXmlRegFile(Path.Combine(workingDir, GpgAdditionalData.GPG4OConfigName));
                GupFileDirectory.CreateZip(outputPath, workingDir);
            }
            finally
            {
                // The working directory is removed on every path out of the method, including the
                // early returns.
                GupFileDirectory.DeleteDirectory(workingDir);
            }
            return true;
        }

        /// <summary>
        /// Recursive copy: the exclusion list is compared case-insensitively and applies only at
        /// the level where it is passed, while subfolders named like the data backup folder are
        /// skipped at every level.
        /// </summary>
        private static void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs, bool overwrite, List<string> notToBeCopiedFiles)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                // A missing source makes the import step that called it fail through its catch
                // block.
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            for (int i = 0; i < files.Length; i++)
            {
                FileInfo file = files[i];
                if (notToBeCopiedFiles != null && notToBeCopiedFiles.FindIndex(name => name.Equals(file.Name, StringComparison.OrdinalIgnoreCase)) != -1)
                {
                    continue;
                }
                string tempPath = Path.Combine(destDirName, file.Name);
                // With overwrite false, an existing destination file makes CopyTo throw and ends
                // the copy.
                file.CopyTo(tempPath, overwrite);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (!copySubDirs)
            {
                return;
            }

            foreach (DirectoryInfo subdir in dirs)
            {
                if (subdir.Name == GpgAdditionalData.GnuPGDataBackupDirName)
                {
                    // do not copy backup files
                    continue;
                }
                string temppath = Path.Combine(destDirName, subdir.Name);
                // Passing null here means the exclusion list does not reach subfolders.
                CopyDirectory(subdir.FullName, temppath, copySubDirs, overwrite, null);
            }
        }
    }
}
