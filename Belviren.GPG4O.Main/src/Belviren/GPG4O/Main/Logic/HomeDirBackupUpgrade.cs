/*
 * Upgrade variant of the home directory backup: it runs only while general backups are allowed and
 * no backup folder exists yet, it skips retrieving key information, and after a successful run it
 * removes its destination folder.
 */
using System;
using System.IO;
using System.ComponentModel;
using Belviren.GPG;
using static Belviren.GPG4O.Main.Environment;
using Microsoft.Win32;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.Tools;
using Belviren.Tools.Logging;

namespace Belviren.GPG4O.Main.Logic
{
    /// <summary>
    /// A special homedir backup for upgrading. In contrast to the normal functionality is returns BackupActive false if BackupDestination exists and delets the destinationfolder if the backup succeeds.
    /// </summary>
    public class HomeDirBackupUpgrade : HomeDirBackup
    {
        public HomeDirBackupUpgrade(string backupDestination) : base(backupDestination)
        {
        }

        static string nameOfHomeDirBackupUpgrade = @"GPG4OUpgradeBackup";

        protected override string NameOfHomeDirBackup
        {
            get
            {
                return nameOfHomeDirBackupUpgrade;
            }
        }

        protected override bool BackupActive()
        {
            // An existing destination folder blocks the backup, so while that folder exists later
            // starts do nothing and return false.
            return !Environment.Config.NoGeneralBackup && !Directory.Exists(BackupDestination);
        }

        protected override DataBackup CreateDataBackup()
        {
            // Because of the as-cast, a null result from the base method passes through as null.
            DataBackupGnuPG gnuPGDataBackup = base.CreateDataBackup() as DataBackupGnuPG;
            if (gnuPGDataBackup != null)
            {
                gnuPGDataBackup.RetrieveKeyInfos = false;
            }

            return gnuPGDataBackup;
        }

        protected override void HomeDirBackupCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The base handler runs first, so it unsubscribes and shows the notification before
            // the instance is disposed here.
            base.HomeDirBackupCompleted(sender, e);

            DataBackup dataBackup = sender as DataBackup;
            if (dataBackup != null)
            {
                // The instance is disposed whatever the outcome; only the folder deletion depends
                // on success.
                dataBackup.Dispose();

                if (e != null && !e.Cancelled && e.Error == null && e.Result != null)
                {
                    //to prevent doing backups after doing an import delete the DataBackup destination direcotry because we only need that backup once.
                    GupFileDirectory.DeleteDirectory(BackupDestination);
                }
             }
        }
    }
}
