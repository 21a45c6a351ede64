/*
 * The add-in's shared object, created by Environment.GlobalAddin. StartupGPG4O runs once the crypto
 * engine has the host application: it loads the sending rules from the product folder, then starts
 * the first-run wizard when the configuration asks for it, the configuration checker with its report
 * handler and first check, the automatic update check, the home-directory backup with its
 * activation prompt, the policy warning and the licence hint.
 * Each step is logged and a failing one does not stop the others. ShutdownGPG4O stops what
 * StartupGPG4O started.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Belviren.GPG4O.Main.Config;
using Belviren.GPG4O.Main.ConfigDialog;
using Belviren.GPG4O.Main.Licensing;
using Belviren.GPG4O.Main.Logic;
using Belviren.GPG4O.Main.Update;
using Belviren.OLCryptoEngine;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OutlookCommon;
using Belviren.Tools.Logging;

namespace Belviren.GPG4O.Main.GUI
{
    public class AddInGlobal
    {
        private bool startupCompleted;

        private HomeDirBackup homeDirBackup;

        /// <summary>
        /// True once StartupGPG4O has run its steps (a failing step is logged); until then the
        /// ribbon stays hidden and the crypto engine treats the add-in as disabled.
        /// </summary>
        public bool AddInInitialized { get; private set; }

        /// <summary>
        /// Set while an inspector runs modally (the crypto engine then holds back its own dialogs).
        /// </summary>
        public bool ModalInspectorStarted { get; set; }

        /// <summary>
        /// True once StartupGPG4O has ended.
        /// </summary>
        public bool StartupCompleted()
        {
            return startupCompleted;
        }

        /// <summary>
        /// Creates the objects the add-in keeps for its whole run, if not done yet. The ribbon may
        /// call this before start-up has run.
        /// </summary>
        public void EnsureAddinGlobals()
        {
            if (homeDirBackup == null)
            {
                homeDirBackup = new HomeDirBackup(Environment.PATH_BACKUP);
            }
        }

        /// <summary>
        /// The home-directory backup of the GnuPG key store.
        /// </summary>
        internal HomeDirBackup GetHomeDirBackup()
        {
            EnsureAddinGlobals();
            return homeDirBackup;
        }

        public void StartupGPG4O(object sender, EventArgs e)
        {
            using (new GupAutomaticLogger())
            {
                EnsureAddinGlobals();
                Run(() => Rulemanager.Instance.LoadRules(Tools.GetAppDataDirectory()));
                Run(RunFirstStartWizard);
                Run(() =>
                {
                    ConfigChecker.AddReportHandler(OnInvalidConfiguration);
                    ConfigChecker.RunChecks(true);
                });
                Run(() => Updater.Instance.Start());
                Run(HomeDirBackupNotification.ShowActivationPrompt);
                Run(() =>
                {
                    if (Environment.ConfigRestriction.RestrictGPG4OMisconfiguration(true))
                    {
                        PolicyWarningNotification.ShowWarningNotification();
                    }
                });
                Run(() => LicenseInformationFacade.DoHintLicenseType());

                AddInInitialized = true;
                startupCompleted = true;
            }
        }

        public void ShutdownGPG4O(object sender, EventArgs e)
        {
            using (new GupAutomaticLogger())
            {
                AddInInitialized = false;
                Run(() =>
                {
                    ConfigChecker.RemoveReportHandler(OnInvalidConfiguration);
                    ConfigChecker.PauseChecks();
                });
                Run(() => homeDirBackup?.StopBackup());
            }
        }

        private static void Run(Action step)
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Shows the first-run wizard while the configuration asks for it (first start, or the
        /// wizard's own show-at-start box); a language change in the wizard restarts it.
        /// </summary>
        private static void RunFirstStartWizard()
        {
            if (!Environment.Config.ShowConfigWizard() && !Environment.Config.ShowConfigWizardAtStart())
            {
                return;
            }

            bool restart;
            do
            {
                using (ConfigWizard wizard = new ConfigWizard())
                {
                    Dictionary<string, AccountSettings> accounts = new Dictionary<string, AccountSettings>();
                    foreach (AccountSettings settings in Environment.Config.GetAccountSettingsCollection().Values)
                    {
                        accounts[settings.AccountEmailAddress.ToLower()] = settings;
                    }
                    wizard.SetMailAccounts(accounts);
                    wizard.ShowDialog(new ParentWin32Window());
                    restart = wizard.RestartByLanguageChange;
                }
            }
            while (restart);
        }

        /// <summary>
        /// Reports a configuration problem found by the periodic check and opens the options on
        /// their general page, so the user can mend it.
        /// </summary>
        private static void OnInvalidConfiguration(object sender, InvalidConfigEventArgs e)
        {
            GupLogger.LogString("Configuration problem: " + e.GetCombinedReason(), GupLogger.EGupLogType.Config);
            using (GupConfig configWindow = new GupConfig(AppResources.ConfigTabGeneral))
            {
                configWindow.ShowDialog(new ParentWin32Window());
            }
        }
    }
}
