/*
 * Holds the add-in's static environment: a lazily created shared add-in object, access to the
 * configuration singleton, version and build information, product paths, and the library host
 * whose handlers start and stop the add-in. The init handler creates directories and starts
 * logging first, then hands the host application and configuration objects to the crypto engine,
 * and finally starts the shared add-in object. The free handler stops the updater and the crypto
 * engine, clears tracked event wrappers, and stops the shared add-in object last.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.OutlookCommon;
using Belviren.OLCryptoEngine;
using Belviren.OLKernel.EventWrapper;
using Belviren.GPG4O.Main.GUI;
using Belviren.GPG4O.Main.Logic;
using Belviren.GPG4O.Main.Config;
using Belviren.GPG4O.Main.ConfigDialog;
using Belviren.GPG4O.Main.Update;

namespace Belviren.GPG4O.Main
{
    public static partial class Environment
    {
        #region Member

        /// <summary>
        /// Created on the first read of GlobalAddin and never cleared in this code.
        /// </summary>
        static AddInGlobal m_GlobalGuiAddIn = null;

        #endregion

        #region Constants
        /// <summary>
        /// Folder and file names relative to the product root. The backup folder and the licence
        /// file are combined with it below.
        /// </summary>
        public const string PATH_LOGFILES = "LogFiles";
        public const string PATH_BACKUP = "Backup";
        public const string PATH_GIEPAKEYS = "BelviRenKeys";
        public const string LICENSE_FILE = "LicenseInformation.lic";
        public const string PST_FILENAME = "gpg4oTemp.pst"; // The name for the PST file we automatically create for export/import function

        public const string REGPATH_BELVIREN = "Software\\Ellevex & Partner GmbH";
        public const string REGPATH_GPG4O = "Software\\Ellevex & Partner GmbH\\gpg4o";
        public const string REGPKEY_EXPIREKEY = "expTick";
        
        public const string REGKEY_OFFICE2010_PlainWrapLen = "PlainWrapLen";

        #endregion

        #region Properties

        /// <summary>
        /// Creates the shared add-in object on first access, and every later read returns the same
        /// instance.
        /// </summary>
        public static AddInGlobal GlobalAddin
        {
            get
            {
                if (m_GlobalGuiAddIn == null)
                {
                    m_GlobalGuiAddIn = new AddInGlobal();
                }

                return m_GlobalGuiAddIn;
            }
        }

        /// <summary>
        /// Forwards to the configuration singleton, so this class and the crypto engine it
        /// initialises share one configuration object.
        /// </summary>
        public static Belviren.GPG4O.Main.Config.Config Config
        {
            get { return Belviren.GPG4O.Main.Config.Config.Instance; }
        }

        #endregion

        #region GetBuildInfo
        public static Version Gpg4oVersion()
        {
            Version v = null;
            try
            {

                var assembly = System.Reflection.Assembly.GetAssembly(typeof(Environment));

                if (assembly != null)
                {
                    v = assembly.GetName().Version;
                }

            }
            catch
            {
            }

            if (v == null)
                v = new Version(0, 0, 0, 0);

            return v;

        }

        /// <summary>
        /// Product folder under the application data path, on which the backup and licence paths
        /// below are built.
        /// </summary>
        public static string GetProductRootPath()
        {
            return Path.Combine(GupFileDirectory.GetAppDataPath(), Constants.PRODUCT_NAME);
        }

        public static string GetProductBackupPath()
        {
            return Path.Combine(GetProductRootPath(), PATH_BACKUP);
        }

        public static string GetLocalLicensePath()
        {
            return Path.Combine(GetProductRootPath(), LICENSE_FILE);
        }

        #region GetAssemblyBuildTagAttribute

        /// <summary>
        /// Both build-info helpers read an attribute from GUIProxy's assembly. They return whether
        /// it was found and deliver the value through the ref argument.
        /// </summary>
        public static bool GetAssemblyBuildTagAttribute(ref string returnVal)
        {
            return Belviren.Tools.AssemblyBuildHelper.GetAssemblyBuildTagAttribute<Belviren.GPG4O.Main.GUIProxy>(ref returnVal);
        }
        #endregion // GetAssemblyBuildTagAttribute

        #region GetAssemblyBuildDateAttribute

        public static bool GetAssemblyBuildDateAttribute(ref DateTime returnVal)
        {
            return Belviren.Tools.AssemblyBuildHelper.GetAssemblyBuildDateAttribute<Belviren.GPG4O.Main.GUIProxy>(ref returnVal);
        }
        #endregion //GetAssemblyBuildDateAttribute
        #endregion // GetBuildInfo

        #region InitializeLogging
        /// <summary>
        /// Starts the logger and passes its settings on to ModuleLog. Every exception is swallowed,
        /// so a logging failure never stops the init handler that calls this.
        /// </summary>
        internal static void InitializeLogging()
        {
            try
            {
                Version version = Gpg4oVersion();
                string logPathMask = Path.Combine(Path.Combine(GetProductRootPath(), StringTable.jp(951935315)), AppResources.are().Replace(' ', '_')) + StringTable.jp(951932527)
                                     + StringTable.jp(951932535) + version.ToString().Replace('.', '_') + StringTable.jp(951932541);

                GupLogger.EGupLogType logLevel;
                // The configured level is matched to a logger level by its name, and a name the
                // enum lacks falls back to Debug.
                if (!Enum.TryParse(Config.LogLevel.ToString(), out logLevel))
                {
                    logLevel = GupLogger.EGupLogType.Debug;
                }

                GupLogger.SetLogLevel(logLevel);
                // The logger gets the mask formatted with an empty argument, while ModuleLog keeps
                // the unformatted mask.
                GupLogger.StartLogging(String.Format(logPathMask, String.Empty));

                ModuleLog.RegPath = Config.RegPathToConfiguration;
                ModuleLog.LoggingPathMask = logPathMask;

                GupLogger.LogString(String.Format(StringTable.jp(951932418), logLevel), GupLogger.EGupLogType.Info, false, false, null);
            }
            catch
            {
            }
        }
        #endregion // InitializeLogging

        /// <summary>
        /// Handlers the host calls to load and unload the library and to switch its language.
        /// </summary>
        public static LibraryHost Library = new LibraryHost(Constants.ModuleName)
        {
            InitHandler = (args) =>
            {
                try
                {
                    LibraryHost.CheckArg(1, args);

                    #region Init Product & Start Logging

                    // Runs before InitializeLogging, which builds its log path under the product
                    // root.
                    Tools.CreateRequiredDirectories();

                    InitializeLogging();

                    GupLogger.LogString(AppResources.ard() + " started", GupLogger.EGupLogType.Debug);

                    #endregion

                    #region Init Product

                    OldAppDataFileMoveService.Run();

                    // The first argument must be the host add-in object. Null or any other type
                    // aborts initialisation with ArgumentNullException, which the catch below
                    // reports.
                    ThisAddinBase = args[0] as Belviren.OutlookCommon.IThisAddin;

                    if (ThisAddinBase == null)
                    {
                        throw new ArgumentNullException("INVALID_INITIALIZE");
                    }

                    // 1. Outlook App
                    // 2. Configuration Interface
                    // 3. Logging Configuraion
                    // 4. GPG 4 Outlook Feature Manager
                    // 5. KeyData Notification
                    OLCryptoEngine.Environment.Library.Init(new object[] { ThisAddinBase.Application, GUIProxy.Instance, Config, FeatureManager.Instance, KeyDataNotificationAdapter.Instance });

                    // Started only after the crypto engine has received the host application and
                    // the configuration objects.
                    GlobalAddin.StartupGPG4O(null, null);

                    #endregion
                }
                catch (Exception ex)
                {
                    // Show the first exception's MessageBox.
                    GupLogger.LogException(ex);
                    // Shows the exception type, message and stack trace, and then a second box for
                    // the inner exception if there is one. The bare rethrow keeps the original
                    // stack, so the host still sees initialisation fail.
                    System.Windows.Forms.MessageBox.Show(new ParentWin32Window(), ex.GetType() + ":" + ex.Message + "\n" + ex.StackTrace,
                                                         "Error in " + AppResources.ard(),
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);

                    // If there is an innerException, show that too.
                    var innerEx = ex.InnerException;

                    if (innerEx != null)
                    {
                        System.Windows.Forms.MessageBox.Show(new ParentWin32Window(), innerEx.GetType() + ":" + innerEx.Message + "\n" + innerEx.StackTrace,
                                                             "Error in " + AppResources.ard() + " inner exception",
                                                             System.Windows.Forms.MessageBoxButtons.OK,
                                                             System.Windows.Forms.MessageBoxIcon.Error);
                    }

                    throw;
                }
            },
            FreeHandler = () =>
            {
                #region Update
                // The updater is stopped before the crypto engine is freed.
                Updater.Instance.Shutdown();
                #endregion

                #region OL CryptoEngine (Base)
                OLCryptoEngine.Environment.Library.Free();
                #endregion

                #region Object Leaks
                // Logs the count kept under that name, then drops processed mail items and every
                // registered event wrapper.
                OLCryptoEngine.Environment.LogCounter("MimeRepresentation");
                OLKernel.EventWrapper.EventFactory.RemoveProccessedMailItems();
                OLKernel.EventWrapper.EventFactory.RemoveAllEvents("__ALL_");
                #endregion

                #region Inter-Process Communication Server Host
                // The shared add-in object stops last, after the crypto engine has been freed.
                Environment.GlobalAddin.ShutdownGPG4O(null, null);
                #endregion
            },
            LanguageChangedHandler = (sender, args) => { AppResources.SetCultureInfo(args.CultureInfo); }
        };
    }
}
