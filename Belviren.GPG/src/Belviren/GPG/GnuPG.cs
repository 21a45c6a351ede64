using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Belviren.GPGWrapper;
using Belviren.Tools;
using Belviren.Tools.Logging;

namespace Belviren.GPG
{
    /// <summary>
    /// Static facade over the gpg wrapper: picks the wrapper for the installed version, fills it from
    /// the configuration and runs the library's gpg jobs.
    /// </summary>
    public static partial class GnuPG
    {
        #region configuration

        /// <summary>
        /// Settings a <see cref="GnuPGWrapperConfig"/> asks the configuration for.
        /// </summary>
        [Flags]
        public enum EConfigWrapperData
        {
            BinDirectory = 1,
            EncryptToMyself = 2,
            GpgTimeout = 4,
            GpgHomeDir = 8,
            DefaultKey = 16,
            AlwaysTrustKeys = 32,
            BaseGnuPG = BinDirectory | GpgTimeout | GpgHomeDir | AlwaysTrustKeys
        }

        /// <summary>
        /// The wrapper settings of the configuration; the constructor has them filled by <see cref="ConfigDataCallBack"/>.
        /// </summary>
        public struct GnuPGWrapperConfig
        {
            private readonly EConfigWrapperData allowed;

            public GnuPGWrapperConfig(EConfigWrapperData allowed, List<Key> keys)
            {
                this.allowed = allowed;
                BinDirectory = string.Empty;
                GpgExecutable = string.Empty;
                EncryptToMyself = false;
                GpgTimeout = 15 * 1000;
                GpgHomeDir = string.Empty;
                DefaultKey = string.Empty;
                AlwaysTrustKeys = false;
                ConfigDataCallBack?.Invoke(ref this, keys);
            }

            public string BinDirectory { get; set; }
            public string GpgExecutable { get; set; }
            public bool EncryptToMyself { get; set; }
            public int GpgTimeout { get; set; }
            public string GpgHomeDir { get; set; }
            public string DefaultKey { get; set; }
            public bool AlwaysTrustKeys { get; set; }

            public bool IsSettingAllowed(EConfigWrapperData setting)
            {
                return (allowed & setting) == setting;
            }
        }

        public delegate bool ConfigDelegate(ref GnuPGWrapperConfig config, List<Key> keys);

        public delegate string GetCommentDelegate();

        /// <summary>
        /// Fills a <see cref="GnuPGWrapperConfig"/> from the application's settings.
        /// </summary>
        public static ConfigDelegate ConfigDataCallBack;

        /// <summary>
        /// Returns the comment written into armored output.
        /// </summary>
        public static GetCommentDelegate GetCommentCallBack;

        /// <summary>
        /// Called after a bad passphrase, so a cached passphrase is dropped.
        /// </summary>
        public static Action ResetPassPhraseCallBack = () => { };

        /// <summary>
        /// True if gpg runs are serialised (needed to block gpg during a home dir backup or to interrupt it).
        /// </summary>
        public static bool UseExecuteSynchronisation { get; set; } = true;

        private static string ConfiguredExecutable()
        {
            GnuPGWrapperConfig config = new GnuPGWrapperConfig(EConfigWrapperData.BinDirectory, null);
            if (string.IsNullOrEmpty(config.GpgExecutable))
                return string.Empty;
            return Path.Combine(config.BinDirectory ?? string.Empty, config.GpgExecutable);
        }

        #endregion

        #region wrapper

        /// <summary>
        /// Creates the wrapper for a gpg version (1.4, 2.0 or 2.1 and later), filled from the configuration.
        /// </summary>
        public static GnuPGWrapper GetGnuPGWrapper(Version version, bool usePinEntry)
        {
            GnuPGWrapper wrapper;
            if (Is21Version(version))
                wrapper = new GnuPGWrapper21(usePinEntry);
            else if (Is20Version(version))
                wrapper = new GnuPGWrapper20(usePinEntry);
            else
                wrapper = new GnuPGWrapper14();

            GnuPGWrapperConfig config = new GnuPGWrapperConfig(EConfigWrapperData.BaseGnuPG, null);
            wrapper.BinDirectory = config.BinDirectory;
            wrapper.GPGExecutable = config.GpgExecutable;
            wrapper.HomeDir = config.GpgHomeDir;
            wrapper.ProcessTimeOutMilliseconds = config.GpgTimeout;
            wrapper.AlwaysTrust = config.AlwaysTrustKeys;
            if (GetCommentCallBack != null)
                wrapper.Comment = GetCommentCallBack();
            wrapper.VersionInfo = GetVersionString();
            wrapper.LoggingMethod = GupLogger.LogString;
            wrapper.UseExecuteSynchronisation = UseExecuteSynchronisation;
            return wrapper;
        }

        /// <summary>
        /// Blocks every gpg run for the given time or until the returned wrapper is disposed.
        /// </summary>
        public static GnuPGBlockingWrapper GetGnuPGBlockingWrapper(int millisecondsTimeout, IGnuPGBlocking blockingCallback)
        {
            GnuPGBlockingWrapper wrapper = new GnuPGBlockingWrapper();
            wrapper.UseExecuteSynchronisation = UseExecuteSynchronisation;
            wrapper.StartBlockingGnuPG(millisecondsTimeout, blockingCallback);
            return wrapper;
        }

        // a wrapper for one command of the library's own jobs, with a status file
        private static GnuPGWrapper CreateWrapper(Commands command, string homeDir = null)
        {
            GnuPGWrapper wrapper = GetGnuPGWrapper(null, false);
            wrapper.Command = command;
            if (!string.IsNullOrEmpty(homeDir))
                wrapper.HomeDir = homeDir;
            wrapper.StatusFile = GupFileDirectory.GetGpgp4oTempFilename();
            return wrapper;
        }

        // runs a command, the output is returned; with ignoreErrors the output of a failed run is returned too
        private static string Run(GnuPGWrapper wrapper, byte[] input, bool ignoreErrors = false)
        {
            string output;
            try
            {
                if (input == null)
                    wrapper.Execute(out output, 0);
                else
                    wrapper.Execute(out output, input, 0);
            }
            catch (GnuPGException)
            {
                if (!ignoreErrors)
                    throw;
                output = wrapper.Output;
            }
            return output;
        }

        #endregion

        #region version

        private static string versionExecutable;
        private static string versionString;

        /// <summary>
        /// The output of gpg --version for an executable (default: the configured one); cached for the configured one.
        /// </summary>
        public static string GetVersionString(string executable = null, string homeDir = null, bool refresh = false)
        {
            bool configured = string.IsNullOrEmpty(executable);
            if (configured)
                executable = ConfiguredExecutable();
            if (string.IsNullOrEmpty(executable) || !File.Exists(executable))
                return string.Empty;
            if (configured && !refresh && versionString != null && versionExecutable == executable)
                return versionString;

            string output = string.Empty;
            try
            {
                using (GnuPGWrapper wrapper = new GnuPGWrapper21(false))
                {
                    wrapper.BinDirectory = Path.GetDirectoryName(executable);
                    wrapper.GPGExecutable = Path.GetFileName(executable);
                    wrapper.HomeDir = homeDir;
                    wrapper.Command = Commands.Version;
                    wrapper.LoggingMethod = GupLogger.LogString;
                    wrapper.UseExecuteSynchronisation = UseExecuteSynchronisation;
                    wrapper.Execute(out output, 0);
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
                output = string.Empty;
            }
            if (configured)
            {
                versionExecutable = executable;
                versionString = output;
            }
            return output;
        }

        /// <summary>
        /// The version of gpg (default: the configured executable), null if it can't be run.
        /// </summary>
        public static Version GetVersion(string executable = null, string homeDir = null, bool refresh = false)
        {
            Match match = Regex.Match(GetVersionString(executable, homeDir, refresh), @"^gpg \(GnuPG[^)]*\) (\d+\.\d+(\.\d+)?)", RegexOptions.Multiline);
            return match.Success ? new Version(match.Groups[1].Value) : null;
        }

        public static void RefreshVersion()
        {
            GetVersion(null, null, true);
        }

        /// <summary>
        /// True if the configured gpg can be run.
        /// </summary>
        public static bool ReadyForUse
        {
            get { return GetVersion() != null; }
        }

        public static bool Is14Version(Version version = null, bool refresh = false)
        {
            version = version ?? GetVersion(null, null, refresh);
            return version != null && version.Major == 1;
        }

        public static bool Is20Version(Version version = null, bool refresh = false)
        {
            version = version ?? GetVersion(null, null, refresh);
            return version != null && version.Major == 2 && version.Minor == 0;
        }

        public static bool Is2xVersion(Version version = null, bool refresh = false)
        {
            version = version ?? GetVersion(null, null, refresh);
            return version != null && version.Major == 2;
        }

        public static bool Is21Version(Version version = null, bool refresh = false)
        {
            version = version ?? GetVersion(null, null, refresh);
            return version != null && version >= new Version(2, 1);
        }

        /// <summary>
        /// GnuPG 1.4 takes only passphrases of ASCII characters.
        /// </summary>
        public static bool PassphraseIsValidGpg14(string passphrase)
        {
            return !string.IsNullOrEmpty(passphrase) && passphrase.All(c => c < 128);
        }

        #endregion

        #region home dir

        /// <summary>
        /// gpg's own home dir (the "Home:" line of gpg --version), else the default below the application data folder.
        /// </summary>
        public static string GetGnuPGHomeDir()
        {
            Match match = Regex.Match(GetVersionString(), @"^Home: *(.+?)\s*$", RegexOptions.Multiline);
            return match.Success ? match.Groups[1].Value : GetDefaultHomeDirBelowAppData();
        }

        public static string GetDefaultHomeDirBelowAppData()
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "gnupg");
        }

        /// <summary>
        /// True if the home dir exists (it is created when missing) and gpg can work in it.
        /// </summary>
        public static bool CheckHomeDir(string homeDir, Version version)
        {
            if (string.IsNullOrEmpty(homeDir) || version == null)
                return false;
            try
            {
                Directory.CreateDirectory(homeDir);
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
            }
            return Directory.Exists(homeDir) && GupFileDirectory.IsDirectoryWriteable(homeDir);
        }

        #endregion

        #region agent

        // runs gpgconf (beside the gpg executable) with the given arguments, true on exit code 0
        private static bool RunGpgConf(string executable, string homeDir, string arguments)
        {
            if (string.IsNullOrEmpty(executable))
                executable = ConfiguredExecutable();
            if (string.IsNullOrEmpty(homeDir))
                homeDir = new GnuPGWrapperConfig(EConfigWrapperData.GpgHomeDir, null).GpgHomeDir;
            string gpgConf = Path.Combine(Path.GetDirectoryName(executable) ?? string.Empty, "gpgconf" + Path.GetExtension(executable));
            if (!File.Exists(gpgConf))
                return false;
            if (!string.IsNullOrEmpty(homeDir))
                arguments = "--homedir \"" + homeDir + "\" " + arguments;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(gpgConf, arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (Process process = Process.Start(startInfo))
                {
                    return process.WaitForExit(15 * 1000) && process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Starts the gpg-agent of a gpg installation (default: the configured one), restarting a running agent if asked.
        /// </summary>
        public static bool StartGpgAgent(bool restart, string executable, string homeDir = null)
        {
            if (restart)
                RunGpgConf(executable, homeDir, "--kill gpg-agent");
            return RunGpgConf(executable, homeDir, "--launch gpg-agent");
        }

        /// <summary>
        /// Makes the running gpg-agent reread its configuration and forget cached passphrases.
        /// </summary>
        public static bool ReloadAgent()
        {
            return RunGpgConf(null, null, "--reload gpg-agent");
        }

        /// <summary>
        /// Writes the agent's debug level and log file into gpg-agent.conf of the home dir; level 0 leaves it as it is.
        /// </summary>
        public static void InitAgentLogging(int level, string logDirectory)
        {
            if (level <= 0 || string.IsNullOrEmpty(logDirectory))
                return;
            try
            {
                string homeDir = new GnuPGWrapperConfig(EConfigWrapperData.GpgHomeDir, null).GpgHomeDir;
                if (string.IsNullOrEmpty(homeDir))
                    homeDir = GetGnuPGHomeDir();
                Directory.CreateDirectory(homeDir);
                Directory.CreateDirectory(logDirectory);
                string confFile = Path.Combine(homeDir, "gpg-agent.conf");
                List<string> lines = File.Exists(confFile) ? File.ReadAllLines(confFile).ToList() : new List<string>();
                lines.RemoveAll(l => l.StartsWith("debug-level") || l.StartsWith("log-file"));
                lines.Add("debug-level " + level);
                lines.Add("log-file " + Path.Combine(logDirectory, "gpg-agent.log"));
                File.WriteAllLines(confFile, lines);
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
            }
        }

        #endregion
    }
}
