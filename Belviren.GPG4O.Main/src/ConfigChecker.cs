/*
 * Validates the encryption setup on a one-minute Windows Forms timer and reports problems as
 * InvalidConfigReason flags. RunChecks checks the executable, the home directory and its access,
 * and, when asked, whether any account is active. Only if those pass does it check the version and
 * each account's default key. Reasons already reported to subscribers accumulate in
 * _configCheckReason, and checks whose flag is recorded there are skipped. A one-shot
 * PendingHandler set by ShowConfigError takes the next report instead of the subscribers and is
 * cleared after every run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Belviren.GPG;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.OLCryptoEngine;
using Belviren.OutlookCommon;
using Belviren.GPG4O.Main.Config;
using Belviren.GPG4O.Main.ConfigDialog;
using Timer = System.Windows.Forms.Timer;
using Environment = Belviren.GPG4O.Main.Environment;

internal static class ConfigChecker
{
    /// <summary>
    /// Set by PauseChecks. While it is true, RunChecks does not restart the timer, so periodic
    /// checks stay off until ResumeChecks.
    /// </summary>
    private static Boolean _pause;
    /// <summary>
    /// this contains a cached list of all Email Addresses of the configured accounts
    /// </summary>
    private static List<String> _configuredAccounts;
    /// <summary>
    /// Multicast subscriber list. The timer tick runs checks only when it is non-null, and it is
    /// replaced lock-free by AddReportHandler and RemoveReportHandler.
    /// </summary>
    private static EventHandler<InvalidConfigEventArgs> _invalidConfigReasonHandler;
    /// <summary>
    /// When set, the next report goes only to this handler and not to the subscribers. It is
    /// cleared after that report and at the end of every RunChecks.
    /// </summary>
    internal static EventHandler<InvalidConfigEventArgs> PendingHandler;
    /// <summary>
    /// Collects the reasons already reported by previous configuration checks
    /// </summary>
    private static InvalidConfigReason _configCheckReason { get; set; }
    /// <summary>
    /// This timer is periodically checking the Gupconfiguration status to find out if the user fixed itself
    /// </summary>
    private static Timer _configurationCheckTimer;

    /// <summary>
    /// Records no reasons and starts the timer on first use of the class. As a Windows Forms timer
    /// it ticks on the creating thread, which must run a message loop.
    /// </summary>
    static ConfigChecker()
    {
        _configCheckReason = InvalidConfigReason.None;

        _configurationCheckTimer = new Timer();
        _configurationCheckTimer.Interval = 60000; // 1 minute
        _configurationCheckTimer.Tick += (s, e) =>
        {
            if (_invalidConfigReasonHandler != null)
            {
                // Periodic runs pass false, so the no-account-activated check happens only when a
                // caller asks for it.
                RunChecks(false);
            }
        };
        _configurationCheckTimer.Start();
    }

    // Allow other classes to subscribe for config errors
    internal static void AddReportHandler(EventHandler<InvalidConfigEventArgs> handler)
    {
        // Compare-and-swap loop: it builds a combined delegate from the current value and stores
        // it only if no other thread replaced the field meanwhile. Otherwise it retries with the
        // value CompareExchange returned. Delegates are immutable, so the old list is never
        // changed.
        EventHandler<InvalidConfigEventArgs> tmp = _invalidConfigReasonHandler;
        EventHandler<InvalidConfigEventArgs> comparand;

        do
        {
            comparand = tmp;
            EventHandler<InvalidConfigEventArgs> value = (EventHandler<InvalidConfigEventArgs>)Delegate.Combine(comparand, handler);
            tmp = Interlocked.CompareExchange(ref _invalidConfigReasonHandler, value, comparand);
        } while (tmp != comparand);
    }

    // Allow other classes to unsubscribe from config errors
    internal static void RemoveReportHandler(EventHandler<InvalidConfigEventArgs> handler)
    {
        // Same retry loop as AddReportHandler, using Delegate.Remove. Removing a handler that is
        // not subscribed leaves the list unchanged.
        EventHandler<InvalidConfigEventArgs> tmp = _invalidConfigReasonHandler;
        EventHandler<InvalidConfigEventArgs> comparand;

        do
        {
            comparand = tmp;
            EventHandler<InvalidConfigEventArgs> value = (EventHandler<InvalidConfigEventArgs>)Delegate.Remove(comparand, handler);
            tmp = Interlocked.CompareExchange(ref _invalidConfigReasonHandler, value, comparand);
        } while (tmp != comparand);
    }

    /// <summary>
    /// Routes a report either to PendingHandler alone, which is then dropped, or to all
    /// subscribers. Only the subscriber path records the reasons in _configCheckReason, so a
    /// problem taken by PendingHandler can be reported again by the next run.
    /// </summary>
    private static void OnIncorrectConfiguration(InvalidConfigEventArgs e)
    {
        if (PendingHandler != null)
        {
            PendingHandler(null, e);
                PendingHandler = null;
        }
        else if (_invalidConfigReasonHandler != null)
        {
            _invalidConfigReasonHandler(null, e);
            if (e.GetCombinedReason() != InvalidConfigReason.None)
            {
                _configCheckReason = _configCheckReason | e.GetCombinedReason();
                
            }
        }
    }

    // Periodically check the configuration (called after init and every minute)
    internal static void RunChecks(Boolean checkForAccountErrors)
    {
        // Stopped first so that no tick fires while handlers show modal dialogs, which pump
        // messages. The finally block restarts the timer unless checks are paused.
        _configurationCheckTimer.Stop();

        try
        {
            // When HasOutlookWindow returns false, nothing is checked or reported.
            if (Tools.HasOutlookWindow())
            {
                // Collects the reasons found in this run only; recorded reasons stay in
                // _configCheckReason.
                InvalidConfigReason retSt = new InvalidConfigReason();

                // Check Gnupg binary if not already signaled
                if (((_configCheckReason & InvalidConfigReason.MissingGnuPG) != InvalidConfigReason.MissingGnuPG) && !IsGnuPGFound())
                    retSt |= InvalidConfigReason.MissingGnuPG;

                // Check homedir if not already signaled
                if (((_configCheckReason & InvalidConfigReason.HomeDirectoryNotFound) != InvalidConfigReason.HomeDirectoryNotFound) && !IsHomedirFound())
                    retSt |= InvalidConfigReason.HomeDirectoryNotFound;

                // Check if homedir is accessible
                if (((_configCheckReason & InvalidConfigReason.HomeDirectoryNotAccessible) != InvalidConfigReason.HomeDirectoryNotAccessible) && !IsHomeDirAccessible())
                    retSt |= InvalidConfigReason.HomeDirectoryNotAccessible;

                // Fetched once and shared by the activation test and AccountSettingsSeemsFine.
                List<AccountSettingsMapper> accountSettingsMappers = GetAccountSettingsMappers();

                // check if there is an Account activated

                if (checkForAccountErrors)
                {
                    // An empty account list also counts as no account activated, because Any
                    // returns false.
                    if (!accountSettingsMappers.Any(settings => settings.IsGnuPGActive))
                    {
                        retSt = retSt | InvalidConfigReason.NoOutlookAccountActivated;
                    }
                }

                // The version and default-key checks run only when the basic checks found nothing.
                // For example, a missing executable suppresses both in that run.
                if (retSt == InvalidConfigReason.None)
                {
                    // Check if gnupg version is usable and if we should check for updates
                    if (((_configCheckReason & InvalidConfigReason.VersionUnusable) != InvalidConfigReason.VersionUnusable)
                        && ((_configCheckReason & InvalidConfigReason.VersionObsolete) != InvalidConfigReason.VersionObsolete)
                        && ((_configCheckReason & InvalidConfigReason.VersionUnknown) != InvalidConfigReason.VersionUnknown))
                    {
                        // Reached only when none of the three version flags is recorded yet;
                        // whatever IsGpgMEVersionCorrect returns is added as is.
                        retSt |= IsGpgMEVersionCorrect();
                    }
                    // Check if account settings are correct
                    if (((_configCheckReason & InvalidConfigReason.InvalidAccountSettings) != InvalidConfigReason.InvalidAccountSettings)
                        && !AccountSettingsSeemsFine(ref retSt, accountSettingsMappers))
                    {
                        // AccountSettingsSeemsFine has already added the specific default-key flag
                        // through the ref parameter, so a failure yields that flag plus
                        // InvalidAccountSettings.
                        retSt |= InvalidConfigReason.InvalidAccountSettings;
                    }
                }
                if (retSt != InvalidConfigReason.None)
                {
                    // Handlers are called only when this run found something.
                    OnIncorrectConfiguration(new InvalidConfigEventArgs(retSt));
                }
            }
        }
        catch (Exception e)
        {
            // Exceptions from any check are logged and swallowed, so the finally block still
            // restarts the timer.
            GupLogger.LogException(e, true, false);
        }
        finally
        {
            // Cleared even when nothing was reported, so a handler set by ShowConfigError lives
            // for at most one run.
            PendingHandler = null;
            if (!_pause)
            {
                _configurationCheckTimer.Start();
            }
        }
    }

    // Stop periodical configuration check
    internal static void PauseChecks()
    {
        // Stopping the timer alone is not enough, because a running RunChecks would restart it in
        // its finally block unless _pause is set.
        _configurationCheckTimer.Stop();
        _pause = true;
    }

    // Resume periodical configuration check
    internal static void ResumeChecks()
    {
        // Clears the pause first so that RunChecks' finally block restarts the timer. The check
        // runs now rather than a minute later.
        _pause = false;
        RunChecks(false);
        PendingHandler = null;
    }


    /// <summary>
    /// A null or empty path makes File.Exists return false, which reports MissingGnuPG.
    /// </summary>
    private static Boolean IsGnuPGFound()
    {
        return File.Exists((string)Environment.Config.OpenPGP_PathToExecutable);
    }

    /// <summary>
    /// Maps the version state to at most one flag. NotUsable is always reported, while Outdated and
    /// Unknown are reported only when the license allows updates. Any other state returns None.
    /// </summary>
    private static InvalidConfigReason IsGpgMEVersionCorrect()
    {
        InvalidConfigReason setState = InvalidConfigReason.None;

        Boolean wantsUpdates = LicenseManager.FeatureIsAllowed(LicenseManager.E_LicenseFeature.GnuPGUpdateAllowed);

        Version gpge2Version = GnuPG.GetVersion();
        switch (GnuPGVersionHelper.Instance().GetVersionState(gpge2Version))
        {
            case GnuPGVersionChecker.EGnuPGVersionState.NotUsable:
                setState |= InvalidConfigReason.VersionUnusable;
                break;
            case GnuPGVersionChecker.EGnuPGVersionState.Outdated:
                if (wantsUpdates)
                {
                    setState |= InvalidConfigReason.VersionObsolete;
                }

                break;
            case GnuPGVersionChecker.EGnuPGVersionState.Unknown:
                if (wantsUpdates)
                {
                    setState |= InvalidConfigReason.VersionUnknown;
                }

                break;
        }

        return setState;
    }

    /// <summary>
    /// An empty setting counts as found, so only a configured path that does not exist fails.
    /// </summary>
    private static Boolean IsHomedirFound()
    {
        return (String.IsNullOrEmpty((string)Environment.Config.GnuPGHomeDir) || System.IO.Directory.Exists((string)Environment.Config.GnuPGHomeDir));
    }

    /// <summary>
    /// Falls back to the engine's own home directory when none is configured, then checks it
    /// against the installed version.
    /// </summary>
    private static Boolean IsHomeDirAccessible()
    {
        String homeDir = (string)Environment.Config.GnuPGHomeDir;
        if (string.IsNullOrEmpty(homeDir)) homeDir = GnuPG.GetGnuPGHomeDir();
        return GnuPG.CheckHomeDir(homeDir, GnuPG.GetVersion());
    }

    /// <summary>
    /// Stops at the first account whose default key fails, so later accounts are neither checked
    /// nor blanked in this run. An empty list returns true.
    /// </summary>
    private static Boolean AccountSettingsSeemsFine(ref InvalidConfigReason invalidConfigReason, List<AccountSettingsMapper> accountSettingsMappers)
    {
        var result = true;
        foreach (var accountSettings in accountSettingsMappers)
        {
            result = CheckDefaultKey(ref invalidConfigReason, accountSettings);
            if (result == false)
            {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Builds the distinct address list once and caches it for the process, so later changes to the
    /// set of accounts are not picked up. Each call still fetches current settings for every cached
    /// address.
    /// </summary>
    private static List<AccountSettingsMapper> GetAccountSettingsMappers()
    {
        var accountSettingsMappers = new List<AccountSettingsMapper>();
        string accountEmailAddress;
        if (_configuredAccounts == null)
        {
            _configuredAccounts = new List<string>();

            foreach (var accountSettings in Environment.Config.GetAccountSettingsCollection())
            {
              accountEmailAddress = accountSettings.Value.AccountEmailAddress;
              // Empty addresses and duplicates are skipped, so two accounts with the same address
              // yield one mapper.
              if (!String.IsNullOrEmpty(accountEmailAddress) && !_configuredAccounts.Contains(accountEmailAddress))
                {
                    _configuredAccounts.Add(accountEmailAddress);
                }
            }
        }
        foreach (var emailAddress in _configuredAccounts)
        {
            accountSettingsMappers.Add(Environment.Config.GetAccountSettings(emailAddress));
        }
        return accountSettingsMappers;
    }

    /// <summary>
    /// For callers that need only pass or fail. The collected reason is discarded, but a bad key is
    /// still blanked.
    /// </summary>
    internal static Boolean CheckDefaultKey(AccountSettingsMapper accountSettingsMapper)
    {
        var invalidConfigReason = InvalidConfigReason.None;

        return CheckDefaultKey(ref invalidConfigReason, accountSettingsMapper);
    }

    /// <summary>
    /// Checks in this order. Missing settings or an inactive account pass. These fail: an unset
    /// key, no secret match, more than one secret or public match, a first public match that is not
    /// a PrimaryPublicKey, then disabled, revoked or expired. Every failure except the unset key
    /// also clears Settings.DefaultKey.
    /// </summary>
    internal static Boolean CheckDefaultKey(ref InvalidConfigReason invalidConfigReason, AccountSettingsMapper accountSettingsMapper)
    {
        var result = true;
        if (accountSettingsMapper.Settings == null)
        {
            // Don't die here. work normally
            return true;
        }
        if (!accountSettingsMapper.IsGnuPGActive)
        {
            // GnuPG is not active for this account. work normally
            return true;
        }
        if (String.IsNullOrEmpty(accountSettingsMapper.DefaultKey))
        {
            invalidConfigReason |= InvalidConfigReason.DefaultKeyNotSet;

            return false;
        }
        var secretKeys = GnuPGKeyList.Instance().SecretKeys(accountSettingsMapper.DefaultKey,
            GnuPGKeyCacheObject.EKeyUsage.Encryption | GnuPGKeyCacheObject.EKeyUsage.Sign);
        // Check for number of found secret keys
        if (secretKeys.Count == 0)
        {
            invalidConfigReason |= InvalidConfigReason.DefaultKeyMissing;

            // Blank out the configured key
            accountSettingsMapper.Settings.DefaultKey = null;

            return false;
        }

        // An ambiguous lookup, for example two secret keys for one id, is treated like a missing
        // key: DefaultKeyMissing is flagged and the key is blanked.
        var publicKeys = GnuPGKeyList.Instance().PublicKeys(accountSettingsMapper.DefaultKey,
            GnuPGKeyCacheObject.EKeyUsage.Encryption | GnuPGKeyCacheObject.EKeyUsage.Sign);
        // Check for number of found public keys
        if (secretKeys.Count > 1 || publicKeys.Count > 1)
        {
            invalidConfigReason |= InvalidConfigReason.DefaultKeyMissing;

            // Blank out the configured key
            accountSettingsMapper.Settings.DefaultKey = null;

            return false;
        }
        // A match of another key type makes the cast yield null, which is handled as a missing
        // key.
        var keyWithEmail = publicKeys.FirstOrDefault() as PrimaryPublicKey;

        if (keyWithEmail == null)
        {
            invalidConfigReason |= InvalidConfigReason.DefaultKeyMissing;

            // Blank out the configured key
            accountSettingsMapper.Settings.DefaultKey = null;

            return false;
        }
        // Only the first applicable state is flagged, so a key that is both disabled and expired
        // reports just DefaultKeyDisabled.
        if (keyWithEmail.Disabled)
        {
            invalidConfigReason |= InvalidConfigReason.DefaultKeyDisabled;

            // Blank out the configured key
            accountSettingsMapper.Settings.DefaultKey = null;

            result = false;
        }
        else if (keyWithEmail.Trust == KeyTrustLevel.Revoked)
        {
            invalidConfigReason |= InvalidConfigReason.DefaultKeyRevoked;

            // Blank out the configured key
            accountSettingsMapper.Settings.DefaultKey = null;

            result = false;
        }
        else if (keyWithEmail.ExpireDate < DateTime.Now)
        {
            invalidConfigReason |= InvalidConfigReason.DefaultKeyExpired;

            // Blank out the configured key
            accountSettingsMapper.Settings.DefaultKey = null;

            result = false;
        }
        return result;
    }

    /// <summary>
    /// Shows nothing itself. It arms PendingHandler so that the next report goes to one handler. If
    /// the report's primary reason holds the expected flag, that handler logs it, shows a message
    /// and opens the configuration dialog on the General tab. The first true argument wins, and if
    /// all are false nothing changes.
    /// </summary>
    public static void ShowConfigError(IWin32Window winwnd, Boolean incorrectKey, Boolean revoked, Boolean disabled)
    {
        if (incorrectKey)
        {
            PendingHandler = (s, e) =>
            {
                // Returning early still uses up the pending handler, because
                // OnIncorrectConfiguration clears it after the call.
                if ((e.GetPrimaryReason() & InvalidConfigReason.DefaultKeyMissing) != InvalidConfigReason.DefaultKeyMissing) return;

                GupLogger.LogString(StringTable.Get(951936954) + e.GetPrimaryReason(), GupLogger.EGupLogType.Config);
                MessageBox.Show(winwnd, AppResources.BecauseDefaultKeyWrong, AppResources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                using (GupAutomaticLogger logger = new GupAutomaticLogger(StringTable.Get(951936930)))
                {
                    // Applies the owner window's DPI context to this thread before the dialog is
                    // created. This happens only when the configuration allows it and the Outlook
                    // version test passes.
                    if ((bool)Environment.Config.AllowSettingDpiContext && GupOutlookCommon.IsOL2016_OR_2019)
                    {
                        GupDpiHelper.SetThreadDPIContexWnd(winwnd.Handle);
                    }
                    using (GupConfig configWindow = new GupConfig(AppResources.ConfigTabGeneral))
                    if (configWindow.ShowDialog(winwnd) == DialogResult.OK)
                    {
                        MergeReasons(e.GetSecondaryReason(), InvalidConfigReason.DefaultKeyMissing);
                    }
                }
            };
        }
        else if (revoked)
        {
            PendingHandler = (s, e) =>
            {
                if ((e.GetPrimaryReason() & InvalidConfigReason.DefaultKeyRevoked) != InvalidConfigReason.DefaultKeyRevoked) return;
                GupLogger.LogString(StringTable.Get(951936954) + e.GetPrimaryReason(), GupLogger.EGupLogType.Config);
                MessageBox.Show(winwnd, AppResources.BecauseDefaultKeyRevoked, AppResources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                using (GupAutomaticLogger logger = new GupAutomaticLogger(StringTable.Get(951936930)))
                {
                    if ((bool)Environment.Config.AllowSettingDpiContext && GupOutlookCommon.IsOL2016_OR_2019)
                    {
                        GupDpiHelper.SetThreadDPIContexWnd(winwnd.Handle);
                    }
                    using (GupConfig configWindow = new GupConfig(AppResources.ConfigTabGeneral))
                    if (configWindow.ShowDialog(winwnd) == DialogResult.OK)
                    {
                        MergeReasons(e.GetSecondaryReason(), InvalidConfigReason.DefaultKeyRevoked);
                    }
                }
            };
        }
        else if (disabled)
        {
            PendingHandler = (s, e) =>
            {
                if ((e.GetPrimaryReason() & InvalidConfigReason.DefaultKeyDisabled) != InvalidConfigReason.DefaultKeyDisabled) return;
                GupLogger.LogString(StringTable.Get(951936954) + e.GetPrimaryReason(), GupLogger.EGupLogType.Config);
                MessageBox.Show(winwnd, AppResources.BecauseDefaultKeyDisabled, AppResources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                using (GupAutomaticLogger logger = new GupAutomaticLogger(StringTable.Get(951936930)))
                {
                    if ((bool)Environment.Config.AllowSettingDpiContext && GupOutlookCommon.IsOL2016_OR_2019)
                    {
                        GupDpiHelper.SetThreadDPIContexWnd(winwnd.Handle);
                    }
                    using (GupConfig configWindow = new GupConfig(AppResources.ConfigTabGeneral))
                    if (configWindow.ShowDialog(winwnd) == DialogResult.OK)
                    {
                        MergeReasons(e.GetSecondaryReason(), InvalidConfigReason.DefaultKeyDisabled);
                    }
                }
            };
        }
    }

    /// <summary>
    /// Adds flags. Any default-key flag also pulls in InvalidAccountSettings, so merging
    /// DefaultKeyRevoked into None gives DefaultKeyRevoked | InvalidAccountSettings. Passing
    /// InvalidAccountSettings directly throws NotSupportedException.
    /// </summary>
    internal static InvalidConfigReason MergeReasons(this InvalidConfigReason reason, InvalidConfigReason setState)
    {
        if ((setState & InvalidConfigReason.InvalidAccountSettings) == InvalidConfigReason.InvalidAccountSettings)
        {
            throw new NotSupportedException();
        }

        if ((setState & InvalidConfigReason.DefaultKeyMissing) == InvalidConfigReason.DefaultKeyMissing
            || (setState & InvalidConfigReason.DefaultKeyRevoked) == InvalidConfigReason.DefaultKeyRevoked
            || (setState & InvalidConfigReason.DefaultKeyExpired) == InvalidConfigReason.DefaultKeyExpired
            || (setState & InvalidConfigReason.DefaultKeyDisabled) == InvalidConfigReason.DefaultKeyDisabled)
        {
            setState |= InvalidConfigReason.InvalidAccountSettings;
        }
        return reason | setState;
    }

    /// <summary>
    /// Clearing InvalidAccountSettings also clears all four default-key flags, so removing it from
    /// DefaultKeyExpired | InvalidAccountSettings | MissingGnuPG leaves MissingGnuPG. Clearing a
    /// single key flag leaves InvalidAccountSettings set.
    /// </summary>
    internal static InvalidConfigReason RemoveReasons(this InvalidConfigReason reason, InvalidConfigReason clearState)
    {
        if ((clearState & InvalidConfigReason.InvalidAccountSettings) == InvalidConfigReason.InvalidAccountSettings)
        {
            // no explicit reason given - clear all default key reasons
            clearState |= InvalidConfigReason.DefaultKeyDisabled
                | InvalidConfigReason.DefaultKeyExpired
                | InvalidConfigReason.DefaultKeyMissing
                | InvalidConfigReason.DefaultKeyRevoked;
        }

        return reason & ~clearState;
    }
}
