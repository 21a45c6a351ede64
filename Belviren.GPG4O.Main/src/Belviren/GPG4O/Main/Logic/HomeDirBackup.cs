/*
 * Backs up the GnuPG home directory by creating a DataBackup, starting it on a delay and showing a
 * notification when it completes successfully. Only one backup instance is held at a time: each
 * start first unsubscribes and disposes the previous one. Derived classes change the backup name,
 * the rule that decides whether a backup runs, how the backup is created and what happens on
 * completion; the constructor reads the virtual name to choose the destination. Callers must start
 * a backup before they register completion handlers or read the timer, because both use the
 * current instance.
 */
using System;
using System.IO;
using Belviren.GPG;
using static Belviren.GPG4O.Main.Environment;
using Belviren.OutlookCommon.Notifications;
using Belviren.Tools;
using Belviren.Tools.Logging;
using System.ComponentModel;
using System.Threading;

namespace Belviren.GPG4O.Main.Logic
{
    public class HomeDirBackup
    {
        /// <summary>
        /// Current backup, or null before the first successful start; it is replaced on every
        /// start.
        /// </summary>
        private DataBackup homeDirBackup;
        private string backupDestination;
        /// <summary>
        /// Name of the base backup; the constructor compares the virtual name against it to tell
        /// the base class apart from derived ones.
        /// </summary>
        static private string nameOfHomeDirBackup = @"GnuPG";

        public HomeDirBackup(string backupDestination, bool startBackup = false)
        {
            this.backupDestination = backupDestination;

            // This is a virtual call made from the constructor: the base class gets the configured
            // destination folder, while derived classes that return their own name keep the
            // caller's destination.
            if (NameOfHomeDirBackup == nameOfHomeDirBackup)
            {
                this.backupDestination = Environment.Config.HomeDirBackup_DestinationBaseFolder;
            }
            if (startBackup)
            {
                StartHomedirBackup();
            }
        }

        static HomeDirBackup()
        {
            // Runs once, before the first HomeDirBackup or derived instance is created, and turns
            // on GnuPG execute synchronisation when backups or GPG interruption are enabled in the
            // config.
            GnuPG.UseExecuteSynchronisation = Environment.Config.HomeDirBackup_Active || Environment.Config.GpgInteruptAllowed;
        }

        protected string BackupDestination
        {
            // Relative destinations end up under the application data folder; because Path.Combine
            // returns a rooted second argument unchanged, an absolute destination is used as
            // given.
            get { return Path.Combine(Tools.GetAppDataDirectory(), backupDestination); }
        }

        protected virtual string NameOfHomeDirBackup
        {
            get { return nameOfHomeDirBackup; }
        }

        public GupPersistentTimer DataBackupTimer
        {
            get { return homeDirBackup.BackupTimer; }
        }

        public void RegisterCompletedEvent(EventHandler<RunWorkerCompletedEventArgs> completedEventHandler)
        {
            if (homeDirBackup != null)
            {
                // Handlers attach only to the current instance, so anything registered before a
                // later start is lost when that start replaces the instance.
                homeDirBackup.BackupCompleted += completedEventHandler;
            }
        }

        public bool IsStarted
        {
            get { return homeDirBackup != null; }
        }

        public bool IsRunning
        {
            get { return IsStarted && homeDirBackup.IsRunning; }
        }

        public void StopBackup()
        {
            if (homeDirBackup != null)
            {
                homeDirBackup.Stop();
            }
        }

        protected virtual bool BackupActive()
        {
            return FeatureManager.Instance.CanUseGnuPG && Environment.Config.HomeDirBackup_Active;
        }

        protected virtual DataBackup CreateDataBackup()
        {
            DataBackup dataBackup = null;
            GupLogger.LogExpressionEX(() =>
            {
                // Construction runs inside the logging wrapper, so the method returns null
                // whenever the assignment does not happen.
                dataBackup = new DataBackupGnuPG(BackupDestination, NameOfHomeDirBackup, AppResources.ProductName(), Environment.Gpg4oVersion());
            });
            return dataBackup;
        }

        /// <summary>
        /// Backup homedir of gnupg in a seperate folder
        /// </summary>
        public bool StartHomedirBackup(int startBackupInMilliSec = 0)
        {
			// call createDataBackup because for each case a DataBackup needs another instance
			// especially if the settings are pretty different
            if (homeDirBackup != null)
            {
                // The old instance is unsubscribed before it is disposed, so a late completion
                // from it cannot raise a notification.
                homeDirBackup.BackupCompleted -= HomeDirBackupCompleted;
                homeDirBackup.Dispose();
                homeDirBackup = null;
            }

            if (BackupActive())
            {
                homeDirBackup = CreateDataBackup();
                if (homeDirBackup != null)
                {
                    // to make sure gnupghome environment variable is set before thread in databackup starts.
                    GnuPG.GetVersion();

                    homeDirBackup.BackupCompleted += HomeDirBackupCompleted;
                    homeDirBackup.Start(startBackupInMilliSec);

                    // To make sure the backup is started (and kind of parallel)
                    Thread.Sleep(100);

                    return true;
                }
            }

            // False when backups are disabled or no backup instance could be created;
            // homeDirBackup then stays null and IsStarted is false.
            return false;
        }

        /// <summary>
        /// Backup homedir of gnupg in a seperate folder
        /// </summary>
        public bool StartHomedirBackupToDirectory(string directory)
        {
            // The directory is used exactly as passed: unlike StartHomedirBackup, no application
            // data folder is prepended and BackupActive is not checked.
            string path = directory;

            if (homeDirBackup != null)
            {
                homeDirBackup.BackupCompleted -= HomeDirBackupCompleted;
                homeDirBackup.Dispose();
                homeDirBackup = null;
            }

            GupLogger.LogExpressionEX(() =>
            {
                homeDirBackup = new DataBackupGnuPG(path, NameOfHomeDirBackup, AppResources.ProductName(), Environment.Gpg4oVersion());
            });

            if (homeDirBackup != null)
            {
                // to make sure gnupghome environment variable is set before thread in databackup starts.
                GnuPG.GetVersion();

                homeDirBackup.BackupCompleted += HomeDirBackupCompleted;
                // Starts after a fixed 10 ms delay instead of a caller-supplied one.
                homeDirBackup.Start(10);

                // To make sure the backup is started (and kind of parallel)
                Thread.Sleep(100);

                return true;
            }

            return false;

        }

        protected virtual void HomeDirBackupCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DataBackup dataBackup = sender as DataBackup;
            if (dataBackup != null)
            {
                // The handler removes itself, so each backup instance is handled at most once.
                dataBackup.BackupCompleted -= HomeDirBackupCompleted;

                // The notification is shown only for runs that were not cancelled and produced a
                // non-null result.
                if (e != null && !e.Cancelled && e.Error == null && e.Result != null)
                {
                    ExplorerNotification.GeneralNotification notification = new ExplorerNotification.GeneralNotification(AppResources.HomedirBackupFinished(), null, null, string.Empty, true, ENotificationType.Info);
                    GUIProxy.Instance.NotficationController.Add(notification, NotificationAction.EActionType.Close);
                }
            }
        }
    }
}
