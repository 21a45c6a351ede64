/*
 * Unpacks a WiX bundle with the WiX Unbinder and, for each MSI named in a dictionary, edits the
 * MSI database and copies its files into a target folder without running a normal install.
 * RunInstall drives the main path: it unbinds into a random temp folder, calls InstallPackage once
 * per MSI, and finally deletes the temp folder. InstallPackage redirects APPLICATIONFOLDER to the
 * target, sets feature levels, opens a silent session and extracts the files of level-1 features.
 * Two public helpers instead move whole MSI files out of an unbound bundle. Progress and Unbinder
 * messages are written to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Package;
using Microsoft.Tools.WindowsInstallerXml;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using FileAttributes = System.IO.FileAttributes;

namespace Wix.Win8SetupBootstrapper
{
    class MsiFileExtractor
    {
        /// <summary>
        /// Read once in the constructor from the engine variable WixBundleOriginalSource;
        /// RunInstall unbinds this path.
        /// </summary>
        private readonly string _bundlePath;
        private readonly string _targetFolder;
        /// <summary>
        /// Keys are MSI paths relative to the unbound AttachedContainer folder; values are the
        /// feature names to install, and an empty list leaves the authored feature levels
        /// unchanged.
        /// </summary>
        private readonly Dictionary<string, List<string>> _msiAndFeaturesToInstall;
        private readonly BootstrapperApplication _bootstrapperApplication;

        public MsiFileExtractor(string targetFolder, Dictionary<string, List<string>> msiAndFeaturesToInstall, BootstrapperApplication bootstrapperApplication)
        {
            _bootstrapperApplication = bootstrapperApplication;
            // The engine must already define WixBundleOriginalSource, because the bundle path is
            // captured here rather than when RunInstall runs.
            _bundlePath = _bootstrapperApplication.Engine.StringVariables["WixBundleOriginalSource"];

            _targetFolder = targetFolder;
            _msiAndFeaturesToInstall = msiAndFeaturesToInstall;
            _bootstrapperApplication.Engine.Log(LogLevel.Verbose, "MsiFileExtractor instantiated");
        }

        public void RunInstall()
        {
            // The folder is created by Unbind, not here.
            var tmpFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            try
            {
                ExtractComponentInstallersFromBundle(_bundlePath, tmpFolder);

                foreach (var msi in _msiAndFeaturesToInstall.Keys)
                {
                    var features = _msiAndFeaturesToInstall[msi];
                    InstallPackage(tmpFolder, msi, features);
                }
            }
            finally
            {
                // The existence check covers an Unbind that fails before creating the folder; the
                // cleanup also runs when an install step throws.
                if (Directory.Exists(tmpFolder))
                {
                    var di = new DirectoryInfo(tmpFolder);
                    // A recursive Directory.Delete fails on read-only entries, so flags are
                    // cleared first.
                    ClearReadOnly(di);
                    Directory.Delete(tmpFolder, recursive: true);
                }
            }
        }

        /// <summary>
        /// Walks the tree depth-first, clearing the read-only flag on the directory itself, each
        /// file in it and then each subdirectory.
        /// </summary>
        void ClearReadOnly(DirectoryInfo directory)
        {
            directory.Attributes &= ~FileAttributes.ReadOnly;

            foreach (var file in directory.GetFiles())
                file.Attributes &= ~FileAttributes.ReadOnly;

            foreach (var subDirectory in directory.GetDirectories())
                ClearReadOnly(subDirectory);
        }

        private void InstallPackage(string workingDir, string msiName, List<string> featuresToInclude)
        {
            // For example, the key "app.msi" with tmp folder T resolves to
            // T\AttachedContainer\app.msi.
            var tmpInstallerPath = Path.Combine(Path.Combine(workingDir, "AttachedContainer"), msiName);

            Console.WriteLine("Extracting package: {0}", msiName);
            using (var msiPackage = new InstallPackage(tmpInstallerPath, DatabaseOpenMode.Transact)
            {
                WorkingDirectory = _targetFolder
            })// set installation folder HERE to avoid having extracted files in Program Files folder
            {
                // Both table edits commit before the session opens, so the session and the level
                // query in ExtractPackageFiles see the new directory and feature levels.
                UpdateMSIDirectoryTableToUseNewApplicationFolder(msiPackage);
                UpdateMSIFeatureTableToSetInstallableFeatures(msiPackage, featuresToInclude);

                // prevent console windows popping up
                var previousUI = Installer.SetInternalUI(InstallUIOptions.Silent);

                try
                {
                    // The second argument makes the session ignore the machine's installed state,
                    // so features and components come from the package alone.
                    using (var session = Installer.OpenPackage(msiPackage, true))
                    {
                        SetEngineVarsInSession(session); //set properties on package
                        ExtractPackageFiles(session, msiPackage);
                    }
                }
                finally
                {
                    // Restoring in finally keeps the silent UI setting from outliving this
                    // package, even when extraction throws.
                    Installer.SetInternalUI(previousUI);
                }
                msiPackage.Close();
            }
        }

        // extracts injected files using ALL selected features
        private void ExtractPackageFiles(Session session, InstallPackage msiPackage)
        {
            // The set accumulates across features, so each ExtractFiles call below passes the
            // files of every level-1 feature seen so far.
            var cabFilesToExtract = new HashSet<string>();
            foreach (var fi in session.Features)
            {
                // The Level comes from the database's Feature table, which holds the 1 or 100
                // written by UpdateMSIFeatureTableToSetInstallableFeatures. A feature still at 100
                // is skipped.
                using (var featureRecord = new Record(fi.Name))
                if (msiPackage
                        .ExecuteIntegerQuery(
                            "SELECT `Level` FROM `Feature` WHERE `Feature` = ?",
                            featureRecord).First() == 1)
                {
                    var featureComponents = msiPackage.ExecuteStringQuery(
                        "SELECT `Component_` FROM `FeatureComponents` WHERE `Feature_` = ?",
                            featureRecord);

                    // Only session components that also appear in the feature's FeatureComponents
                    // rows are used, and their File keys are collected.
                    foreach (var component in session.Components.Where(cp => featureComponents.Contains(cp.Name)))
                    {
                        using (var componentRecord = new Record(component.Name))
                        foreach (var file in msiPackage.ExecuteStringQuery(
                                        @"SELECT `File` FROM `File` WHERE `Component_` = ?",
                                            componentRecord))
                        {
                            cabFilesToExtract.Add(file);
                        }
                    }

                    msiPackage.ExtractFiles(cabFilesToExtract);
                }
            }

            // A leftover WITEMP folder under the target is removed once all features are
            // processed, with read-only flags cleared first so the recursive delete can succeed.
            var tmpDir = Path.Combine(_targetFolder, "WITEMP");

            if (Directory.Exists(tmpDir))
            {
                ClearReadOnly(new DirectoryInfo(tmpDir));
                Directory.Delete(tmpDir, recursive: true);
            }
        }

        /// <summary>
        /// MSI database has "Directory" table that assigns a directory in MSI to a folder name to use when the package is installed
        /// The DefaultDir column has the name of the directory (with separately possible paths included i.e. APPLICATIONFOLDER or Program Files|Company|Product)
        /// </summary>
        /// <param name="msiPackage"></param>
        private void UpdateMSIDirectoryTableToUseNewApplicationFolder(InstallPackage msiPackage)
        {
            msiPackage.WorkingDirectory = _targetFolder; //set msiPackage working directory
            // Only a Directory row with exactly this key is changed; a package without it keeps
            // its authored DefaultDir values.
            var keyColumn = "APPLICATIONFOLDER";
            
            if (msiPackage.Directories.ContainsKey(keyColumn))
            {
                using (var record = new Record(new object[] {
                      "." /* DefaultDir: use msiPackage.WorkingDirectory*/,
                      keyColumn }))
                {
                    msiPackage.Execute("UPDATE `Directory` SET `DefaultDir` = ? WHERE `Directory` = ?", record);
                }
            }

            // ensures that directories specified in `File` and`Component` tables in CAB files reside in the temp folder 
            msiPackage.UpdateDirectories();
            // The package was opened in Transact mode, so the update is not persisted until this
            // commit.
            msiPackage.Commit();
        }

        /// <summary>
        /// Example: with featuresToInstall {"Core"} and MSI features Core and Docs, Core gets level
        /// 1 and Docs gets 100, so only Core's files are extracted later.
        /// </summary>
        private void UpdateMSIFeatureTableToSetInstallableFeatures(InstallPackage database, List<string> featuresToInstall)
        {
            // Returning early also skips the Feature table check, so an empty list never throws.
            if (!featuresToInstall.Any()) return; //no features to modify

            var allMSIFeatures = new List<string>();

            //checks if 'FEATURE' table exists to set the 'INSTALLATIONLEVEL'-s in the Feature table to the specified level
            if (database.Tables.Contains("Feature"))
            {
                //retrieves all features in msi database
                allMSIFeatures.AddRange(database.ExecuteStringQuery("SELECT `Feature` FROM `Feature`"));

                foreach (var msiFeature in allMSIFeatures)
                {
                    var newLevel = featuresToInstall.Contains(msiFeature) ? 1 : 100; //1:INSTALL 100:DOT_NOT_INSTALL
                    Console.WriteLine("Setting feature {0} to install level {1}", msiFeature, newLevel);

                    using (var record = new Record(new object[] { newLevel, msiFeature }))
                    {
                        database.Execute("UPDATE `Feature` SET `Level` = ? WHERE `Feature` = ?", record);
                    }
                }
            }
            else
            {
                // The exception propagates out of RunInstall, whose finally block still deletes
                // the temp folder.
                throw new Exception("Feature table not found");
            }

            database.Commit();
        }

        private void SetEngineVarsInSession(Session session)
        {
            // Only these two engine variables are copied, each under the same name as a session
            // property.
            var PROP_VARS = new string[] { "PROP1", "PROP2" };

            foreach (var v in PROP_VARS)
            {
                string val = _bootstrapperApplication.Engine.StringVariables[v];
                session[v] = val;
            }
        }

        private void ExtractComponentInstallersFromBundle(string bundlePath, string tmpFolder)
        {
            Unbinder unbinder = null;

            try
            {
                unbinder = new Unbinder();
                // Routes Unbinder messages to the console through MessageEventHandlerMethod.
                unbinder.Message += new MessageEventHandler(this.MessageEventHandlerMethod);

                //extract to temp
                unbinder.Unbind(bundlePath, OutputType.Bundle, tmpFolder);
            }
            finally
            {
                if (unbinder != null)
                {
                    // Unbinder does not delete temp files during checked builds, intentionally leaking.
                    unbinder.DeleteTempFiles();
                }
            }
        }

        /// <summary>
        /// Moves one MSI from the unbound bundle's AttachedContainer\Packages folder into
        /// extractFolder, then deletes the temp unbind folder.
        /// </summary>
        public void ExtractComponentInstallersFromBundleTo(string bundlePath, string msiFileName, string extractFolder)
        {
            Unbinder unbinder = null;

            try
            {
                var tmpFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

                unbinder = new Unbinder();
                unbinder.Message += new MessageEventHandler(this.MessageEventHandlerMethod);

                //extract to temp
                unbinder.Unbind(bundlePath, OutputType.Bundle, tmpFolder);

                var fromPath = tmpFolder + @"\AttachedContainer\Packages\" + msiFileName;
                var fromFile = new FileInfo(fromPath);

                var toPath = Path.Combine(extractFolder, msiFileName); ;
                var toFile = new FileInfo(toPath);

                // A missing source is ignored silently, and an existing file at the destination is
                // left in place and not overwritten.
                if(fromFile.Exists && !toFile.Exists)
                {
                    File.Move(fromPath, toPath);
                }

                // delete temp folder
                ClearReadOnly(new DirectoryInfo(tmpFolder));
                // This deletion runs only when the steps above succeed; it is not in the finally
                // block.
                Directory.Delete(tmpFolder, recursive: true);
            }
            finally
            {
                if (unbinder != null)
                {
                    // Unbinder does not delete temp files during checked builds, intentionally leaking.
                    unbinder.DeleteTempFiles();
                }
            }
        }

        /// <summary>
        /// Looks for matching files in three fixed folders of the unbound bundle: its root,
        /// AttachedContainer and AttachedContainer\Packages. Directory.GetFiles throws if any of
        /// them is missing.
        /// </summary>
        public void ExtractMSIFilesFromBundleTo(string bundlePath, string[] msiFileNameWildCards, string extractFolder)
        {
            Unbinder unbinder = null;

            try
            {
                var tmpFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

                unbinder = new Unbinder();
                unbinder.Message += new MessageEventHandler(this.MessageEventHandlerMethod);
                
                //extract to temp
                unbinder.Unbind(bundlePath, OutputType.Bundle, tmpFolder);
                ExtractMSIFilesFromTo(tmpFolder, msiFileNameWildCards, extractFolder);
                ExtractMSIFilesFromTo(tmpFolder + @"\AttachedContainer", msiFileNameWildCards, extractFolder);
                ExtractMSIFilesFromTo(tmpFolder + @"\AttachedContainer\Packages", msiFileNameWildCards, extractFolder);

                // delete temp folder
                ClearReadOnly(new DirectoryInfo(tmpFolder));
                Directory.Delete(tmpFolder, recursive:true);
            }
            finally
            {
                if (unbinder != null)
                {
                    // Unbinder does not delete temp files during checked builds, intentionally leaking.
                    unbinder.DeleteTempFiles();
                }
            }
        }

        /// <summary>
        /// Matching is a case-insensitive substring test, not a glob: "setup" matches
        /// "MySetup.msi", while "*.msi" matches only names that literally contain an asterisk.
        /// </summary>
        private void ExtractMSIFilesFromTo(string fromFolder, string[] msiFileNameWildCards, string extractFolder)
        {
            var files = Directory.GetFiles(fromFolder);

            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);

                foreach (var wildCard in msiFileNameWildCards)
                {
                    if (fileName.ToUpper().Contains(wildCard.ToUpper()))
                    {
                        var fromPath = Path.Combine(fromFolder, fileName);
                        var fromFile = new FileInfo(fromPath);

                        var toPath = Path.Combine(extractFolder, fileName); ;
                        var toFile = new FileInfo(toPath);

                        // When several wildcards match one file, the first moves it and later
                        // matches find the source gone and do nothing. An existing destination
                        // file is never replaced.
                        if (fromFile.Exists && !toFile.Exists)
                        {
                            File.Move(fromPath, toPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// add a MessageEventHandler for detailed logging via Unbinder
        /// </summary>
        /// <param name="sender">Object that fired the event</param>
        /// <param name="e">MessageEventArgs containing extracted Message Info</param>
        private void MessageEventHandlerMethod(object sender, MessageEventArgs e)
        {
            // Prints the message id, level, resource name and source line info for each Unbinder
            // message.
            Console.WriteLine("MESSAGE: ID: {0}, LEVEL: {1}, RESOURCE: {2}, LINES: {3}", e.Id, e.Level, e.ResourceName, e.SourceLineNumbers);
        }
    }

}
