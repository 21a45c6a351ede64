/*
 * Runs a scheduled backup of selected source files into a destination folder, either as one zip
 * archive or as a copied folder tree, on a BackgroundWorker. The constructor builds a
 * DataBackupSet with defaults and a persistent timer. Start arms that timer, and each timer tick
 * runs DoWork, which checks the paths, writes an ini info file, resolves the file list, creates
 * the backup and prunes old backups. Each finished backup is recorded in a history.xml list, which
 * CleanArchive uses to find missing or changed backups and to delete the oldest ones beyond
 * CountToKeep. RunWorkerCompleted schedules the next run, with a shorter retry after a first
 * failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Belviren.Tools;
using Belviren.Tools.Extensions;
using Belviren.Tools.Logging;

namespace Belviren.GPG {
    /// <summary>
    /// Owns one BackgroundWorker and one timer; Dispose stops both.
    /// </summary>
    public class  DataBackup : IDisposable {
        /// <summary>
        /// A single worker serves every run; the copy loops poll its CancellationPending, so Stop
        /// only takes effect between files.
        /// </summary>
        private BackgroundWorker m_bgWorkerBackup;

        /// <summary>
        /// Cache of destination directories already checked by ExistsPath, keyed by lower-cased
        /// path; the value is true when the folder exists and is writeable. Each backup creation
        /// starts with a fresh cache.
        /// </summary>
        private Dictionary<string, bool> m_hashPathReady;
        /// <summary>
        /// These are public delegate fields, not events. BackupStarted is invoked from DoWork, so
        /// it runs on the worker's thread, and it gets null event args.
        /// </summary>
        public EventHandler BackupStarted;
        public EventHandler<RunWorkerCompletedEventArgs> BackupCompleted;

        /*########################################################################################*/
        private bool m_isBackupFailed;
        private DataBackupSet m_set;
        /// <summary>
        /// Created in InitBackgroundBackup only when the set exists; Start returns false while it
        /// is null.
        /// </summary>
        private GupPersistentTimer m_backupTimer;

        /*########################################################################################*/
        internal DataBackup(string backupDestination, string backupName, string appName, Version appVersion) {
            // The set must exist before InitBackgroundBackup, which reads its Interval to size the
            // timer.
            InitBackupSet(backupDestination, backupName, appName, appVersion);

            InitBackgroundBackup(backupName);
        }

        /*########################################################################################*/
        private void OnBackupStarted() {
            if (BackupStarted != null) {
                GupLogger.LogString("OnBackupStarted",GupLogger.EGupLogType.TechInfo);
                BackupStarted(this, null);
            }
        }

        /*########################################################################################*/
        private void OnBackupCompleted(RunWorkerCompletedEventArgs e) {
            if (BackupCompleted != null) {
                GupLogger.LogString("OnBackupCompleted",GupLogger.EGupLogType.TechInfo);
                BackupCompleted(this, e);
            }
        }

        /*########################################################################################*/
        public DataBackupSet Set {
            get => m_set;
            set => m_set = value;
        }

        /*########################################################################################*/
        private void InitBackgroundBackup(string backupName) {
            using (var logger = new GupAutomaticLogger()) {
                m_bgWorkerBackup = new BackgroundWorker();
                m_bgWorkerBackup.DoWork += BgWorkerBackupBackup_DoWork;
                m_bgWorkerBackup.RunWorkerCompleted += BgWorkerBackupBackup_RunWorkerCompleted;
                // Cancellation is enabled so Stop can call CancelAsync; without it, CancelAsync
                // throws InvalidOperationException.
                m_bgWorkerBackup.WorkerSupportsCancellation = true;
                m_bgWorkerBackup.WorkerReportsProgress = false;
                if (Set != null) {
                    // The timer callback starts the worker. The period is the set's Interval made
                    // positive by Duration(); the default of one day gives 86,400,000 ms, which
                    // fits in an int.
                    SetBackupTimer(new GupPersistentTimer(Environment.GetAppPropAccessor(), backupName, BackgroundWorkerStartBackup,
                        (int)Set.Interval.Duration().TotalMilliseconds));
                }
            }
        }

        /*########################################################################################*/
        protected virtual void InitBackupSet(string backupDestination, string backupName, string appName, Version appVersion) {
            // Virtual so a subclass can supply other defaults; the set stays invalid until Start
            // marks it valid.
            Set = new DataBackupSet {
                AppName = appName,
                AppVersion = appVersion
            };
            Set.SetValid(false);

            // The backup name is stored as the set's app name. If it stays empty,
            // LocalBackupTempFolder is left unset, and that folder is where history.xml is read
            // and written.
            GupLogger.LogExpressionEX(() => Set.SetAppName(backupName));
            // Defaults are one backup per day, 60 backups kept, and zip output into the given
            // destination.
            Set.Interval = new TimeSpan(1,0,0,0);
            Set.CountToKeep = 60;
            Set.SetDestinationType(DataBackupSet.EDestinationType.Zip);
            Set.DestinationFolderPath = backupDestination;

            if (!string.IsNullOrEmpty(Set.GetAppName())) {
                Set.LocalBackupTempFolder = Path.Combine(backupDestination, Set.GetAppName());
            }
        }

        /*########################################################################################*/
        public GupPersistentTimer BackupTimer => m_backupTimer;

        /*########################################################################################*/
        private void SetBackupTimer(GupPersistentTimer value) => m_backupTimer = value;

        /*########################################################################################*/

        public bool Start(int startBackupInMilliSec=0) {
            Set.SetValid(true);
            if (Set == null || !Set.IsValid()) {
                return false; // no data to backup provided
            }
            if (BackupTimer == null) {
                return false;
            }
            // Polls every 20 ms until the worker is idle, blocking the caller meanwhile.
            while (m_bgWorkerBackup.IsBusy) {
                System.Threading.Thread.Sleep(20);
            }
            // Start(300000) calls Restart(300000) and fires in five minutes. Start() with the
            // default interval calls RestartRemaining(86400000).
            bool useStartTimer = (startBackupInMilliSec > 0);
            int timerValue = useStartTimer ? startBackupInMilliSec : (int)Set.Interval.TotalMilliseconds;
            if (useStartTimer) {
                BackupTimer.Restart(timerValue);
            }else { 
                BackupTimer.RestartRemaining(timerValue); // start timer after time not crossed, remaining time only
            }
            return true;
        }

        /*########################################################################################*/
        public void Stop() {
            // CancelAsync only sets CancellationPending. Work stops at the next CheckProcessCancel
            // poll, and RunWorkerCompleted reports Cancelled only because DoWork copies the flag
            // into e.Cancel.
            if (IsRunning) {
                m_bgWorkerBackup.CancelAsync();
            }
        }
        bool CheckProcessCancel() {
            return m_bgWorkerBackup.CancellationPending;
        }

        /*########################################################################################*/
        public bool IsRunning => m_bgWorkerBackup.IsBusy;

        /*########################################################################################*/
        private void BackgroundWorkerStartBackup(object sender, EventArgs e) {
            // Invoked by the timer on each tick.
            m_bgWorkerBackup.RunWorkerAsync();
        }

        /*########################################################################################*/
        private bool CheckSource() {
            // Both checks must pass before any file is touched; ExistsPath also creates the
            // destination folder when it is missing.
            if (!Directory.Exists(Set.SourceFolder)) {
                GupLogger.LogString("source Director doesnt exists ... can not back up...",GupLogger.EGupLogType.Warning);

                return false; // operation failed    
            }

            if (!ExistsPath(Set.DestinationFolderPath)) {
                GupLogger.LogString("destination Backup Does not exist or is not writeable ... can not back up...",GupLogger.EGupLogType.Warning);
                return false; // operation failed
            }

            return true;
        }

        /*########################################################################################*/
        private bool GetFilesToAddToArchive(out List<string> filesToArchive) {
            // Returns paths relative to SourceFolder for relative entries and absolute paths for
            // rooted entries; both backup writers tell them apart again with Path.IsPathRooted.
            filesToArchive = new List<string>();
            if (Set.FilesToBackup.Count == 0) {
                GupLogger.LogString("no files selected for backUp ... can not back up...",GupLogger.EGupLogType.Warning);
                return false;
            }
            GupLogger.LogString($"Exlicit Operation: Files pending:{Set.FilesToBackup.Count}", GupLogger.EGupLogType.TechInfo);
            foreach (var file in Set.FilesToBackup.Keys) {
                if (file.Contains("*")) // wild card file pattern not supported
                {
                    GupLogger.LogString("file pattern could not be resolved:\t" + file, GupLogger.EGupLogType.Warning);
                    continue;
                }
                bool fileIsAbsolute = Path.IsPathRooted(file);
                // Example: SourceFolder d:\gpg with entry Files\ gives exactFile d:\gpg\Files\,
                // dirSource d:\gpg\Files and an empty file name, so the pattern becomes * and
                // every file in that folder is taken.
                string exactFile = fileIsAbsolute ? file : Path.Combine(Set.SourceFolder, file);
                string dirSource = Path.GetDirectoryName(exactFile); // e.g. d:\gpg\   or Files\   or ""
                if (string.IsNullOrEmpty(dirSource)) { GupLogger.LogString("directory name invalid:\t" + exactFile, GupLogger.EGupLogType.Warning); continue; }
                if (!Directory.Exists(dirSource)) { GupLogger.LogString("directory name does not exist:\t" + dirSource, GupLogger.EGupLogType.TechInfo); continue; }

                // The dictionary value asks for subfolders too, but only relative entries honour
                // it; rooted entries are searched in their own folder only.
                var searchOption = Set.FilesToBackup[file] && !fileIsAbsolute ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                string filePattern = Path.GetFileName(exactFile);
                if (String.IsNullOrEmpty(filePattern)) { filePattern = "*"; }
                var resolvedFiles = Directory.GetFiles(dirSource, filePattern, searchOption).ToList();
                if (resolvedFiles.Count == 0) {
                    GupLogger.LogString("No Files found for source file path:\t" + exactFile, GupLogger.EGupLogType.TechInfo);
                    continue;
                }

                foreach (var resolvedFile in resolvedFiles) {
                    // Relative results drop the SourceFolder text and any leading separators, so
                    // d:\gpg\Files\a.txt becomes Files\a.txt.
                    var restoreFiles = fileIsAbsolute ? resolvedFile : resolvedFile.Replace(Set.SourceFolder, string.Empty).TrimStart('\\', Path.DirectorySeparatorChar);

                    filesToArchive.Add(restoreFiles);
                }

            }
            // Entries that resolve to nothing are skipped, so false here means no entry matched
            // any file.
            if (filesToArchive.Count == 0) {
                GupLogger.LogString("no files found for backUp ... can not back up...",GupLogger.EGupLogType.TechInfo);
                return false;
            }
            GupLogger.LogString($"Explicit Operation: Backup Adding (Up to) {filesToArchive.Count}", GupLogger.EGupLogType.TechInfo);

            return true;
        }
        /*########################################################################################*/
        bool DidBackupFail(BackUpLogData.EStatus stat) {
            // BackupAlreadyExists and other statuses do not count as failures, so a run whose
            // target already exists still reaches CleanArchive.
            return stat == BackUpLogData.EStatus.BackupCreationFailed ||
                   stat == BackUpLogData.EStatus.BackupCreationIncomplete;
        }
        /*########################################################################################*/
        private bool CreatebackupAsZip(List<string> filesToArchive, string targetFileName) {
            // An empty list counts as success here, not as a failure.
            if (filesToArchive.Count == 0) {
                GupLogger.LogString("no files found for backUp ... can not back up...",GupLogger.EGupLogType.Warning);
                return true;
            }
            m_hashPathReady = new Dictionary<string, bool>();
            var destZip = Path.Combine(Set.DestinationFolderPath,targetFileName)+".Zip";
            /* create zip and add all selected targets */
            BackUpLogData.EStatus backUpFailed = BackUpLogData.EStatus.BackupCreationSucceeded;
            // An existing zip of the same name is left untouched and only recorded as
            // BackupAlreadyExists.
            if (File.Exists(destZip)) { backUpFailed = BackUpLogData.EStatus.BackupAlreadyExists; }else 
            { 
            // The zip is built in a temp file and copied to the destination afterwards; the
            // finally block disposes the temp file whatever happens.
            var tmpFile = new TempFileHelper(targetFileName + ".Zip", true, false, true);
            GupFileZipper zipper = null;
            int filesInArchive;
            try {
                zipper = new GupFileZipper(tmpFile.Filename, 2047, true);
                foreach (var file in filesToArchive) {
                    // Cancelling returns false straight away, so no history entry is written for
                    // the partial run.
                    if (CheckProcessCancel()) { return false; }
                    bool fileIsAbsolute = Path.IsPathRooted(file);
                    string exactFile = fileIsAbsolute ? file : Path.Combine(Set.SourceFolder, file);
                    // Sets the folder inside the archive. For a relative path it is the directory
                    // part, so Files\a.txt goes under Files; rooted files such as the info file go
                    // to the archive root.
                    string restoreFiles = fileIsAbsolute ? string.Empty : Path.GetDirectoryName(file).TrimStart('\\');
                    zipper.CollectFiles(restoreFiles, exactFile, string.Empty, -1, true);

                }
                // Assigned before the lambda because C# does not count an assignment inside a
                // lambda as definite; it stays 0 if that assignment never happens.
                filesInArchive = 0;
                GupLogger.LogExpressionEX(() => filesInArchive = zipper.CreateZip(false));

                // allow the compression worker to proceed up to 5 times..which should be way enough, then break, assume failed
                for (int i = 0; i < 5 && File.Exists(tmpFile.Filename); i++) {
                    // File.Copy is called without overwrite. The loop stops as soon as the
                    // destination exists or the temp file is gone, after at most five tries with
                    // 300 ms pauses.
                    GupLogger.LogExpressionEX(() => File.Copy(tmpFile.Filename, destZip));
                    if (File.Exists(destZip)) { break; }
                    System.Threading.Thread.Sleep(300);
                }

                if (!File.Exists(destZip)) {
                    backUpFailed = BackUpLogData.EStatus.BackupCreationFailed;
                } else {
                    // Fewer zipped files than requested marks the run incomplete; 9 of 10 gives
                    // BackupCreationIncomplete, which DidBackupFail reports as a failure.
                    if (filesInArchive < filesToArchive.Count) { backUpFailed = BackUpLogData.EStatus.BackupCreationIncomplete; }
                    GupLogger.LogString($@"Zipped {filesInArchive} files into archive", GupLogger.EGupLogType.TechInfo);
                }
            }
            finally {
                tmpFile?.Dispose();
            }
            }
            // Runs for every outcome that reaches this point, including an already existing zip.
            CreateAndArchiveEntry(destZip, backUpFailed, DataBackupSet.EDestinationType.Zip);
            return !DidBackupFail(backUpFailed);
        }

        /*########################################################################################*/
        private bool CreateBackupInFolder(List<string> filesToBackUp, string backupName, bool forceIfExists) {
            if (filesToBackUp.Count == 0) {
                GupLogger.LogString("no files found for backUp ... can not back up...",GupLogger.EGupLogType.Warning);
                return true;
            }
            m_hashPathReady = new Dictionary<string, bool>();
            // Each run gets its own folder under the destination; if that folder already exists,
            // nothing is copied.
            var targetFolder = Path.Combine(Set.DestinationFolderPath, backupName);
            BackUpLogData.EStatus backUpFailed = BackUpLogData.EStatus.BackupCreationSucceeded;
            if (Directory.Exists(targetFolder)) { backUpFailed = BackUpLogData.EStatus.BackupAlreadyExists; } else {
                int copiedFiles = 0;
                foreach (var file in filesToBackUp) {
                    if(CheckProcessCancel()) { return false; }
                    var isFileAbsolute = Path.IsPathRooted(file);
                    var srcFileName = isFileAbsolute ? file : Path.Combine(Set.SourceFolder, file);
                    // Rooted files are flattened into the folder root by file name, while relative
                    // ones keep their subpath, so Files\a.txt goes to target\Files\a.txt.
                    var destFileName = isFileAbsolute ? Path.Combine(targetFolder, Path.GetFileName(file)) : Path.Combine(targetFolder, file);
                    var destinationPath = Path.GetDirectoryName(destFileName);
                    if (string.IsNullOrEmpty(destinationPath)) {
                        GupLogger.LogStringOnce("destination path could not be determined : "+ destinationPath,GupLogger.EGupLogType.Warning);
                        continue;
                    }
                    // ExistsPath creates missing subfolders. A folder it cannot create or write is
                    // cached as false, and its files are skipped without lowering the status.
                    if (!ExistsPath(destinationPath)) { continue; }
                    try {
                        // forceIfExists decides whether to overwrite. A failed copy marks the run
                        // incomplete, and the loop goes on with the next file.
                        File.Copy(srcFileName, destFileName, forceIfExists);
                        copiedFiles++;
                    }
                    catch (Exception exp) {
                        backUpFailed = BackUpLogData.EStatus.BackupCreationIncomplete;
                        GupLogger.LogException(exp);
                    }
                }
                GupLogger.LogString($@"copied {copiedFiles} files into folder archive", GupLogger.EGupLogType.TechInfo);
            }
            CreateAndArchiveEntry(targetFolder, backUpFailed, DataBackupSet.EDestinationType.Folder);
            return !DidBackupFail(backUpFailed);
        }

        /*########################################################################################*/
        protected virtual TempFileHelper WriteBackupInfo() {
            // Writes a temp ini file holding the source path, time and user under the app name
            // section. It is added to FilesToBackup as a non-recursive entry so
            // GetFilesToAddToArchive picks it up, and its rooted path puts it at the backup root.
            // On any error the temp file is disposed and null is returned, and the backup goes on
            // without it.
            TempFileHelper tmpInfoFile=null;
            try {
                //add some additional information in ini file format to the backup archive file
                tmpInfoFile = new TempFileHelper("BackupInfo.ini", true, false,
                    true);
                PrivateProfile.WriteIniFileKey(tmpInfoFile.Filename, Set.GetAppName(), "source path", Set.SourceFolder);
                PrivateProfile.WriteIniFileKey(tmpInfoFile.Filename, Set.GetAppName(), "archive time",
                    DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));
                PrivateProfile.WriteIniFileKey(tmpInfoFile.Filename, Set.GetAppName(), "user", System.Environment.UserName);
                // Dictionary.Add throws if the same path is already listed, and the catch below
                // turns that into a null result.
                Set.FilesToBackup.Add(tmpInfoFile.Filename, false);

            }
            catch (Exception exp) {
                if (tmpInfoFile != null) { tmpInfoFile.Dispose(); }
                tmpInfoFile = null;
                GupLogger.LogException(exp);
            }
            return tmpInfoFile;
        }

        /*########################################################################################*/
        protected virtual void BgWorkerBackupBackup_DoWork(object sender, DoWorkEventArgs e) {
            // Any non-null e.Result is a failure text for RunWorkerCompleted; leaving it null
            // means success.
            using (var ena = new GupAutomaticLogger()) {
                OnBackupStarted();
                List<string> filesToArchive;
                string fileOrFolderName = Set.GetSubFolderName();
                TempFileHelper tmpInfoFile = null;
                try {
                    // The paths are checked before the info file is written. The info file is
                    // added before the file list is resolved, so it becomes part of that list.
                    if (!CheckSource()) {
                        e.Result = "Backup source path or target path do not exist or not writeable";
                        return;
                    }
                    tmpInfoFile = WriteBackupInfo();

                    if (!GetFilesToAddToArchive(out filesToArchive)) {
                        e.Result = "no files specified for backup";
                        return;
                    }
                } catch (Exception exp) {
                    e.Result = exp.Message;
                    return;
                }
                finally {
                    // Copies a pending cancellation into e.Cancel even on an early return, so
                    // RunWorkerCompleted reports Cancelled and skips rescheduling.
                    e.Cancel = CheckProcessCancel();
                }
                if (e.Cancel) { return; }
                bool backUpAsZip = Set.GetDestinationType() == DataBackupSet.EDestinationType.Zip;
                bool backUpAsFolder = Set.GetDestinationType() == DataBackupSet.EDestinationType.Folder;
 
                try {
 
                    /* write all files into the archive */
                    if (backUpAsZip) { if (!CreatebackupAsZip(filesToArchive, fileOrFolderName)) { e.Result = "Failed to back up source files"; return; } }
                    if (backUpAsFolder) { if (!CreateBackupInFolder(filesToArchive, fileOrFolderName, false) ) { e.Result = "Failed to back up source files"; return; } }
                    // Reached only when creation did not fail, so old backups are pruned only
                    // after a successful or already existing backup.
                    CleanArchive();
                }
                catch (Exception exp) {
                    e.Result = exp.Message;
                }
                finally {
                    e.Cancel = CheckProcessCancel();
                    // Takes the info file back out of FilesToBackup so the set holds only its own
                    // entries for the next run, then deletes the temp file.
                    RemoveInfoFileReferenceAndObject(tmpInfoFile);
                }
            }
        }

        /*########################################################################################*/
        private void RemoveInfoFileReferenceAndObject(TempFileHelper tmpInfoFile) {
            if(tmpInfoFile == null) { return; }
            try {
                // remove from file archive list first
                Set.FilesToBackup.Remove(tmpInfoFile.Filename);
                tmpInfoFile.Dispose();
            }
            catch { }
        }

        private void BgWorkerBackupBackup_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Cancelled is tested first. When Cancelled or Error is set, reading e.Result throws,
            // and the short-circuit order here and below never reads it in those cases.
            var failed = !e.Cancelled && (e.Error != null || e.Result != null);
            if (failed) {
                if (e.Error != null || e.Result is Exception) {
                    GupLogger.LogException(e.Error ?? e.Result as Exception);
                } else {
                    GupLogger.LogString(e.Result.ToString(),GupLogger.EGupLogType.Warning);
                }
            }

            OnBackupCompleted(e);

            // A first failure sets the flag and retries in five minutes. A second failure finds
            // the flag set, clears it and waits the full interval. Three failures in a row
            // therefore give a 5-minute wait, then a full interval, then another 5-minute wait; a
            // cancelled run restarts no timer.
            if (failed && !m_isBackupFailed) {
                m_isBackupFailed = true;
                Start(5*60*1000); // don't wait the full time for next try
            } else if (!e.Cancelled) { // cancelled by Stop or Dispose: schedule no further backup
                m_isBackupFailed = false;
                Start();
            }
        }

        /*########################################################################################*/
        private Dictionary<string, bool> GetHashPathReady() {
            // Creates the cache on first use.
            return m_hashPathReady ?? (m_hashPathReady = new Dictionary<string, bool>());
        }

        private void SetHashPathReady(Dictionary<string, bool> dictPath) => m_hashPathReady = dictPath;
        /*########################################################################################*/
        private bool ExistsPath(string destinationPath) {
            // An empty DestinationFolderPath in CheckSource throws here, and DoWork's catch turns
            // the exception message into e.Result.
            if (string.IsNullOrEmpty(destinationPath)) {
                throw new ArgumentException("directory argument references an emptry string");
            }
            // Lower-casing makes the cache case-insensitive, so D:\Backup and d:\backup share one
            // entry. A cached answer, true or false, is returned without touching the disk again.
            var normalizePath = destinationPath.ToLower();

            if (GetHashPathReady().ContainsKey(normalizePath)) { return GetHashPathReady()[normalizePath]; }
            // Missing folders are created. Any error is handled by the expression wrapper and
            // shows up as a failed second existence check.
            if (!Directory.Exists(destinationPath)) { GupLogger.LogExpressionEX(() => { Directory.CreateDirectory(destinationPath); }); }

            if (!Directory.Exists(destinationPath)) {
                GetHashPathReady()[normalizePath] = false;
                GupLogger.LogString("assigned destination folder and failed to create it... backup can not continue...",GupLogger.EGupLogType.Warning);
                return false; // operation failed
            }

            if (!GupFileDirectory.IsDirectoryWriteable(destinationPath)) {
                GetHashPathReady()[normalizePath] = false;
                GupLogger.LogString("destination Folder is not writeable ... backup can not continue...",GupLogger.EGupLogType.Warning);
                return false;  // do noit throw. we have to stop and wait for further instructions.
            }
            GetHashPathReady()[normalizePath] = true;
            return true;
        }

        /*########################################################################################*/
        void CreateAndArchiveEntry(string destination, BackUpLogData.EStatus status,DataBackupSet.EDestinationType destType) {
            // Builds a history record for one run; Success is true only for
            // BackupCreationSucceeded.
            using (var logger = new GupAutomaticLogger()) {
                try {
                    var backupInstance = new BackUpLogData {
                        Success = status == BackUpLogData.EStatus.BackupCreationSucceeded,
                        Status = (int)status, BackupType = (int)destType,
                        Destination = destination
                    };
                    // Relies on enum order. Statuses below BackupCreationFailed get a timestamp
                    // and a hash and are written to history.xml under LocalBackupTempFolder, so
                    // CleanArchive can verify and prune them; failed runs are only logged.
                    if (status < BackUpLogData.EStatus.BackupCreationFailed) {
                        backupInstance.TimeStamp = DateTime.Now.Ticks;
                        if (destType == DataBackupSet.EDestinationType.Folder) {
                            backupInstance.MD5 = GupString.GetMD5DirHashAttributes(destination);
                        }else if(destType == DataBackupSet.EDestinationType.Zip) {
                            backupInstance.MD5 = GupString.GetMD5FileHashAttributes(destination);
                        }
                        var serializer = new GupListSerializer<BackUpLogData>($@"{Set.LocalBackupTempFolder}\history.xml");
                        serializer.SerializeObject(backupInstance, true);
                    }
                    // The log line is written for every status. Without a timestamp it shows new
                    // DateTime(0), printed as 0001-01-01 12:00:00.
                    AdditLogEntry(backupInstance);
                }
                catch (Exception exp) {
                    GupLogger.LogException(exp);
                }
            }

        }
        void AdditLogEntry(BackUpLogData logData) {
            try {
                // The hash column appears only when the set carries its own logger, and that
                // logger then receives the line instead of GupLogger.
                bool useSecLogger = Set.GetLogger() != null;
                int padding = 9;
                var delim = "|";
                // Labels are padded to fixed widths so the fields line up: Status to 10 characters
                // and the rest to 9, so Type: gets four trailing spaces.
                string logEntry = $"{"Status:".PadRight(padding+1,' ')}{(BackUpLogData.EStatus) logData.Status}{delim}" +
                                  $"{"Type:".PadRight(padding,' ')}{(DataBackupSet.EDestinationType) logData.BackupType}{delim}" +
                                  $"{"Time:".PadRight(padding,' ')}{new DateTime(logData.TimeStamp):yyyy-MM-dd hh:mm:ss}{delim}" +
                                  $"{(useSecLogger ? $"{"hash:".PadRight(padding, ' ')}{logData.MD5}{delim}" : string.Empty)}" +
                                  $"{"to:".PadRight(padding,' ')}{logData.Destination.ReplaceBetween("write(","at path:")}";
                if (useSecLogger) {
                    Set.GetLogger().LogString(logEntry,GupLogger.EGupLogType.Log);
                }
                else {
                    GupLogger.LogString( logEntry,GupLogger.EGupLogType.Log);
                }
            }
            catch {
                
            }
        }
        /// <summary>
        /// Sets the new status, logs the entry and removes it from the list when one is given. It
        /// always returns true, which CleanArchive uses as the sign that history changed.
        /// </summary>
        bool AdditionalLogEntry(BackUpLogData entry, BackUpLogData.EStatus status,List<BackUpLogData> entries) {
            entry.Status = (int) status;
            AdditLogEntry(entry);
            entries?.Remove(entry);
            return true;
        }
        /*########################################################################################*/
        private bool CleanArchive() {

            // CountToKeep -1 turns off both verification and pruning.
            bool keepHistory = Set.CountToKeep == -1; /* old backups remain, skip ":check archive" */
            if (keepHistory) { return true; }
            bool result = true;
            try {
                var serializer = new GupListSerializer<BackUpLogData>($@"{Set.LocalBackupTempFolder}\history.xml");
                try {
                    // keepHistory now means the history loaded. A load error deletes history.xml,
                    // so the next run starts a fresh list and this run skips cleanup.
                    keepHistory = serializer.DeserializeList();
                }
                catch (Exception exp) {
                    GupLogger.LogException(exp);
                    File.Delete($@"{Set.LocalBackupTempFolder}\history.xml");
                }
                if (keepHistory) {
                    bool success = false;
                    // Iterates a copy because AdditionalLogEntry removes entries from
                    // serializer.Objects. Missing backups are logged as BackupMissing and dropped
                    // from history.
                    foreach (var entry in new List<BackUpLogData>(serializer.Objects)) {
                        bool isBackUpFile = entry.BackupType == (int)DataBackupSet.EDestinationType.Zip;
                        bool isBackUpFolder = entry.BackupType == (int)DataBackupSet.EDestinationType.Folder;
                        if (isBackUpFile && !File.Exists(entry.Destination) || 
                            isBackUpFolder && !Directory.Exists(entry.Destination))
                            {
                            success = AdditionalLogEntry(entry, BackUpLogData.EStatus.BackupMissing,
                                serializer.Objects);
                            continue;
                        }
                        var md5 = isBackUpFile ? GupString.GetMD5FileHashAttributes(entry.Destination) : string.Empty;
                        md5 = isBackUpFolder ? GupString.GetMD5DirHashAttributes(entry.Destination) : md5;
                        // A hash that differs from the stored one marks the entry BackupChanged
                        // and drops it from history, leaving its files on disk and out of pruning.
                        if (md5 != entry.MD5.ToUpper()) {
                            success = AdditionalLogEntry(entry, BackUpLogData.EStatus.BackupChanged,serializer.Objects);
                        } 
                    }

                    var stackPtr = 0;
                    // Sorts oldest first by timestamp and deletes until the count fits
                    // CountToKeep. With CountToKeep 60 and 62 entries, the two oldest go. If the
                    // oldest cannot be deleted, it is logged as BackupDeleteError and stays
                    // listed, and the third oldest is deleted instead. stackPtr ends the loop once
                    // every candidate has been tried.
                    var dictStackInChrono = new List<BackUpLogData>(serializer.Objects.OrderBy(b => b.TimeStamp));
                    while (serializer.Objects.Count() > Set.CountToKeep && stackPtr < dictStackInChrono.Count) {
                        var obsolat = dictStackInChrono.ElementAt(stackPtr);
                        stackPtr++;
                        bool deleted = false;
                        var isBackUpFile = obsolat.BackupType == (int)DataBackupSet.EDestinationType.Zip;
                        var isBackUpFolder = obsolat.BackupType == (int)DataBackupSet.EDestinationType.Folder;
                        if (isBackUpFile) {
                            GupFileDirectory.DeleteFile(obsolat.Destination, false, false);
                            deleted = !File.Exists(obsolat.Destination);
                        }else if (isBackUpFolder) {
                            GupFileDirectory.DeleteDirectory(obsolat.Destination, false);
                            deleted = !Directory.Exists(obsolat.Destination);
                        }
                        if (!deleted) {
                            success = AdditionalLogEntry(obsolat, BackUpLogData.EStatus.BackupDeleteError, null);
                            continue;
                        }
                        success = AdditionalLogEntry(obsolat, BackUpLogData.EStatus.BackupDeleted, serializer.Objects);
 
                    }
                    // history.xml is rewritten only if some entry changed status.
                    if (success) { serializer.SerializeList(); }
                }
            }
            catch (Exception exp) {
                result = false;
                GupLogger.LogException(exp);
            }
            return result;
        }

        /*########################################################################################*/
        public void Dispose()
        {
            // Stops and disposes the timer first so no new run starts, then cancels a running
            // backup; nothing happens when no timer was created.
            if (BackupTimer != null) {
                BackupTimer.Stop();
                BackupTimer.Dispose();
                Stop();
            }
        }
    }
}
