using System;

namespace Belviren.GPG
{
    public static class GnuPGVersionChecker
    {
        /// <summary>
        /// How usable a gpg version is; Current for a version the library works with.
        /// </summary>
        public enum EGnuPGVersionState
        {
            Unknown,
            NotUsable,
            Outdated,
            Deprecated,
            Current
        }
    }

    /// <summary>
    /// Judges gpg versions by what the library knows locally (no update server is asked).
    /// </summary>
    public class GnuPGVersionHelper
    {
        public enum LocateResult
        {
            Valid,
            NotFound,
            Invalid,
            Outdated,
            Deprecated,
            Unsupported
        }

        private static readonly GnuPGVersionHelper instance = new GnuPGVersionHelper();

        public static GnuPGVersionHelper Instance()
        {
            return instance;
        }

        /// <summary>
        /// No version (gpg missing or not runnable) is not usable; 1.4 and 2.0 are deprecated; 2.1 and later are current.
        /// </summary>
        public GnuPGVersionChecker.EGnuPGVersionState CheckVersion(Version version)
        {
            if (version == null)
                return GnuPGVersionChecker.EGnuPGVersionState.NotUsable;
            if (!GnuPG.Is21Version(version))
                return GnuPGVersionChecker.EGnuPGVersionState.Deprecated;
            return GnuPGVersionChecker.EGnuPGVersionState.Current;
        }

        public GnuPGVersionChecker.EGnuPGVersionState GetVersionState(Version version)
        {
            return CheckVersion(version);
        }

        /// <summary>
        /// Finds the gpg program at the path and judges its version (the GnuPG page).
        /// </summary>
        public LocateResult Locate(string path, out Version version, bool checkLatest)
        {
            version = null;
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
                return LocateResult.NotFound;
            version = GnuPG.GetVersion(path, null, true);
            switch (CheckVersion(version))
            {
                case GnuPGVersionChecker.EGnuPGVersionState.Current:
                    return LocateResult.Valid;
                case GnuPGVersionChecker.EGnuPGVersionState.Outdated:
                    return LocateResult.Outdated;
                case GnuPGVersionChecker.EGnuPGVersionState.Deprecated:
                    return LocateResult.Deprecated;
                default:
                    return LocateResult.Invalid;
            }
        }

        /// <summary>
        /// Whether a located gpg can be used.
        /// </summary>
        public static bool IsUsable(LocateResult result)
        {
            return result == LocateResult.Valid || result == LocateResult.Outdated;
        }

        /// <summary>
        /// The newest gpg version, its download and its changelog address come from the maker's
        /// version list, which is not asked (see above): none is known.
        /// </summary>
        public Version GetNewestVersion(Version installed, bool includeInstalled)
        {
            return null;
        }

        public string GetDownloadUrl(Version version)
        {
            return string.Empty;
        }

        public string GetChangelogUrl(Version version, string language)
        {
            return string.Empty;
        }
    }
}
