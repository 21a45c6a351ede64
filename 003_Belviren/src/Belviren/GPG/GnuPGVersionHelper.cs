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
    }
}
