/*
 * The add-in's licence state. A licence counts only when its file's signature verifies against the
 * maker's licence key, which this project does not have, so no licence file is ever accepted: the
 * add-in runs as the demo version. No licence feature is active, the trial date check fails and
 * nothing expires, because nothing was licensed. No key, trial start, setting or date changes that.
 * The coded members (bls, bng, ...) are the names the callers use for the same questions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Belviren.Tools.Logging;

public sealed class LicenseManager
{
    public enum E_LicenseFeature
    {
        AutoExportAllowed,
        AutoHomedirBackupAllowed,
        AutoImportAllowed,
        GnuPGUpdateAllowed,
        InsertAdvertisementInMail,
        SendingrulesAllowed,
        UsageExpires
    }

    public enum LicenseType
    {
        LicenseNone,
        LicenseTrial
    }

    /// <summary>
    /// The licence of the logged-in user: none was verified, so it is the same unlicensed state for
    /// every caller.
    /// </summary>
    private static readonly LicenseManager unlicensed = new LicenseManager();

    private LicenseManager()
    {
    }

    #region Licence of the user

    public static LicenseManager LogedInUserLicense(string licensePath, bool reload, bool silent)
    {
        return unlicensed;
    }

    public static LicenseManager bls(string licensePath, bool reload, bool silent) => LogedInUserLicense(licensePath, reload, silent);

    public static LicenseManager GetLicense(string licensePath, bool reload, bool silent) => LogedInUserLicense(licensePath, reload, silent);

    public static LicenseManager IdWithPath(string licensePath, bool reload, bool silent) => LogedInUserLicense(licensePath, reload, silent);

    public static LicenseManager GetUpdateManager(string licensePath, bool reload, bool silent) => LogedInUserLicense(licensePath, reload, silent);

    public bool IsValidLicense() => false;

    public bool LicenseIsValid() => IsValidLicense();

    public LicenseType GetLicenseType() => LicenseType.LicenseNone;

    /// <summary>
    /// A verified licence would name its features; none is verified, so none is active.
    /// </summary>
    public bool AreFeaturesActive(E_LicenseFeature feature) => false;

    public bool bng(E_LicenseFeature feature) => AreFeaturesActive(feature);

    /// <summary>
    /// End of the licensed period; without a licence there is none, so it lies in the past.
    /// </summary>
    public DateTime ExpireDate() => DateTime.MinValue;

    public DateTime blh() => ExpireDate();

    public bool IsExpirationDateInTheFuture(DateTime date) => IsValidLicense() && ExpireDate() > date;

    /// <summary>
    /// Whether a licensed usage period has run out; nothing was licensed, so nothing ran out.
    /// </summary>
    public bool IsExpired() => IsValidLicense() && ExpireDate() < DateTime.Now;

    public bool bnc() => IsExpired();

    public bool bnc(DateTime date) => IsValidLicense() && ExpireDate() < date;

    /// <summary>
    /// Whether the licence covers updates released after the given start time.
    /// </summary>
    public bool bmf(DateTime start) => IsValidLicense() && ExpireDate() > start;

    public bool IsUpdateNeeded(DateTime start) => bmf(start);

    /// <summary>
    /// Name of the licence type; empty without a licence.
    /// </summary>
    public string bmc() => string.Empty;

    public string LicenseAsString() => string.Empty;

    public string NameEmail() => string.Empty;

    public string UniqueID() => string.Empty;

    public List<string> LicensePaths() => new List<string>();

    public int NumberOfAllKeys() => 0;

    #endregion

    #region Static questions

    public static bool IsFeatureEnabled(E_LicenseFeature feature) => unlicensed.AreFeaturesActive(feature);

    public static bool IsFeatureActive(E_LicenseFeature feature) => IsFeatureEnabled(feature);

    public static bool IsFeatureAvailable(E_LicenseFeature feature) => IsFeatureEnabled(feature);

    public static bool FeatureIsAllowed(E_LicenseFeature feature) => IsFeatureEnabled(feature);

    public static bool bni(E_LicenseFeature feature) => IsFeatureEnabled(feature);

    public static bool IsDemoVersion() => !unlicensed.IsValidLicense();

    public static bool IsFullVersion() => unlicensed.IsValidLicense();

    public static bool bmh(bool silent) => IsFullVersion();

    /// <summary>
    /// Activation is asked for only by a licence that requires it; the demo version needs none.
    /// </summary>
    public static bool NeedActivation(bool showDialog) => false;

    /// <summary>
    /// The trial date check: a trial is never started, so no date is within it.
    /// </summary>
    public static bool IsValidDateForUse(DateTime date) => false;

    /// <summary>
    /// Whether the trial has expired; the out value tells whether a trial was ever used.
    /// </summary>
    public static bool bnb(out bool wasTrialUsed, string licensePath, bool silent)
    {
        wasTrialUsed = false;
        return false;
    }

    public static bool bnb() => bnb(out _, null, false);

    /// <summary>
    /// Days of free usage left after the licence ended; none.
    /// </summary>
    public static bool bnd(DateTime date, out int freeUsageDaysLeft)
    {
        freeUsageDaysLeft = 0;
        return false;
    }

    /// <summary>
    /// Days left in the licensed period.
    /// </summary>
    public static int bml() => 0;

    public static bool Expired() => unlicensed.IsExpired();

    public static bool IsBlocked() => false;

    /// <summary>
    /// Whether the installed GnuPG is older than the licence requires; no licence, no requirement.
    /// </summary>
    public static bool GpgVersion_TooOld() => false;

    public static string GetPromotion() => string.Empty;

    public static void ExpireDate(out DateTime from, out DateTime to, bool reset)
    {
        from = DateTime.MinValue;
        to = unlicensed.ExpireDate();
    }

    public static bool PathIsExpired(DateTime date) => unlicensed.bnc(date);

    public static bool PathExist() => File.Exists(LicensePath());

    public static string PathWithoutFilename() => Path.GetDirectoryName(LicensePath());

    private static string LicensePath() => (string)Belviren.GPG4O.Main.Config.Config.Instance.LicensePath();

    /// <summary>
    /// A licence file is taken only when its signature verifies against the maker's licence key,
    /// which the project does not have: every file is refused, and unless silent the user is told.
    /// </summary>
    public static bool ChangeActiveToKeyfile(string keyFile, bool silent)
    {
        GupLogger.LogString("Licence file refused, its signature cannot be verified: " + keyFile, GupLogger.EGupLogType.Info);
        if (!silent)
            System.Windows.Forms.MessageBox.Show(AppResources.LicenseInvalid, AppResources.AppName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
        return false;
    }

    /// <summary>
    /// A signed key blacklist is loaded only when its signature verifies against the maker's key:
    /// refused like a licence file.
    /// </summary>
    public static bool LoadKeyBlacklist(string file, bool verify)
    {
        GupLogger.LogString("Key blacklist refused, its signature cannot be verified: " + file, GupLogger.EGupLogType.Info);
        return false;
    }

    #endregion
}
