/*
 * Describes one key server and stores its upload and download rights as DWORD flag values under
 * the current user's registry. Those values live either in the user's key-server key or, for
 * policy-managed servers, in the policy key, where they can only be read. The level getters load
 * lazily into nullable caches. Every write goes through a CheckedSet method, which refuses
 * policy-managed servers, writes the registry value and then drops the cache so the next read
 * reloads it. The four Can properties are read-modify-write wrappers over those getters and
 * setters, and IsOnline separately probes the server over HTTP with a short timeout.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using Belviren.Tools.Logging;
using Microsoft.Win32;

namespace Belviren.GPG
{
    /// <summary>
    /// Represents a keyserver.
    /// </summary>
    public class KeyServer
    {
        /// <summary>
        /// Defines how the key server can be used by Gpg4win.
        /// </summary>
        [Flags]
        public enum AccessLevel
        {
            /// <summary>
            /// No Access
            /// </summary>
            None = 0x00,

            /// <summary>
            /// Manual up-/downloading via UI possbile.
            /// </summary>
            Manual = 0x01,

            /// <summary>
            /// Automatic up-/downloading via UI possible.
            /// </summary>
            Automatic = 0x02,
        }

        #region Basic Properties

        /// <summary>
        /// Stored trimmed and set once by the constructor; it also serves as the registry subkey
        /// name and as the value name looked up in the policy "manage" key.
        /// </summary>
        private string m_ServerUri;
        private bool m_IsReadOnly;
        /// <summary>
        /// Null means the level has not been read yet. A loaded value is kept until a setter resets
        /// it to null, so registry changes made elsewhere are not seen while it is cached.
        /// </summary>
        internal AccessLevel? uploadLevelCache;
        internal AccessLevel? downloadLevelCache;

        /// <summary>
        /// Creates a <c>KeyServer</c> instance with the stated location.
        /// </summary>
        /// <param name="serverUri">Location of the key server.</param>
        /// <param name="isReadOnly">States that the key server should be loaded
        /// from an policy configuration (<c>true</c>).</param>
        internal KeyServer(string serverUri, bool isReadOnly)
        {
            // On its first assignment SetServerUri only trims and stores the URI, so the policy
            // flag can safely be set afterwards. RegistryPath needs both values before any read or
            // write.
            SetServerUri(serverUri);
            SetPolicyManaged(isReadOnly);
        }

        /// <summary>
        /// Creates a <c>KeyServer</c> instance with the stated location.
        /// </summary>
        /// <param name="serverUri">Location of the key server.</param>
        /// <param name="downloadAccessLevel">Sets the level of access that are
        /// required for downloads from the key server.</param>
        /// <param name="uploadAccessLevel">Sets the level of access that are
        /// required for uploads to the key server.</param>
        internal KeyServer(string serverUri,
                           AccessLevel downloadAccessLevel = AccessLevel.Manual,
                           AccessLevel uploadAccessLevel = AccessLevel.Manual)
            : this(serverUri, false)
        {
            // Unlike the two-argument constructor, this one writes both levels to the user
            // registry at once, creating the server's subkey if it is missing. Upload is written
            // before download.
            CheckedSetUploadAccessLevel(uploadAccessLevel);
            CheckedSetDownloadAccessLevel(downloadAccessLevel);
        }

        /// <summary>
        /// Gets the location of the key server.
        /// </summary>
        public string ServerUri
        {
            get { return m_ServerUri; }
        }

        /// <summary>
        /// Renames the server in the user registry while keeping its levels. Only the first
        /// assignment skips the registry work.
        /// </summary>
        private void SetServerUri(string value)
        {
            // A null URI is rejected before any state changes.
            if (value == null)
            {
                throw new ArgumentNullException();
            }
            // First assignment during construction: no registry key exists yet to rename.
            if (m_ServerUri == null)
            {
                m_ServerUri = value.Trim();
                return;
            }

            // Policy-managed servers cannot be renamed.
            if (this.IsPolicyManaged())
            {
                throw new InvalidOperationException(Strings.KeyServerReadOnly);
            }

            // The levels are read before the old subkey is deleted. Read afterwards, the registry
            // would hold nothing, and a user server would fall back to Manual.
            AccessLevel originalUp = GetUploadLevel();
            AccessLevel originalDown = GetDownloadLevel();

            using (var key = Registry.CurrentUser.OpenSubKey(((IConfigKeyMgmt)Belviren.Tools.Environment.Platform).RegPathToKeyservers))
            {
                // Throws if the old subkey is missing. An empty subkey is then created under the
                // new trimmed name.
                key.DeleteSubKey(m_ServerUri, true);
                m_ServerUri = value.Trim();
                using (key.CreateSubKey(m_ServerUri)) { }
            }

            // Rewrites the saved levels under the new name; this also clears both caches.
            CheckedSetUploadAccessLevel(originalUp);
            CheckedSetDownloadAccessLevel(originalDown);
        }

        internal bool IsPolicyManaged()
        {
            return m_IsReadOnly;
        }

        private void SetPolicyManaged(bool value)
        {
            m_IsReadOnly = value;
        }

        #endregion

        #region Access Control

        /// <summary>
        /// The policy root or the user root, combined with the server URI, which forms the last
        /// path segment.
        /// </summary>
        private string RegistryPath
        {
            get
            {
                return Path.Combine(IsPolicyManaged()
                                        ? ((IConfigKeyMgmt)Belviren.Tools.Environment.Platform).RegPathToKeyserversPolicies
                                        : ((IConfigKeyMgmt)Belviren.Tools.Environment.Platform).RegPathToKeyservers, ServerUri);
            }
        }

        /// <summary>
        /// A policy-managed server with no entry, or an unparsable one, gets None. A user server
        /// with no DWORD value gets Manual. Example: the policy value "3;0" gives download
        /// Manual|Automatic.
        /// </summary>
        internal AccessLevel GetDownloadLevel()
        {
            if (downloadLevelCache == null)
            {
                if (IsPolicyManaged())
                {
                    AccessLevel? tempUploadAccessLevel;
                    AccessLevel? tempDownloadAccessLevel;
                    // Both levels are parsed from the same policy value, but only the download
                    // level is kept here.
                    this.CheckedReadPolicyKeyServerConfiguration(out tempDownloadAccessLevel, out tempUploadAccessLevel);
                    downloadLevelCache = tempDownloadAccessLevel ?? AccessLevel.None;
                }
                else
                {
                    downloadLevelCache = this.GivenOrDefaultDownloadAccessLevel() ?? AccessLevel.Manual;
                }
            }
            return downloadLevelCache.Value;
        }

        private void CheckedSetDownloadAccessLevel(AccessLevel value)
        {
            if (this.IsPolicyManaged())
            {
                throw new InvalidOperationException(Strings.KeyServerReadOnly);
            }
            CommonWrite(this.RegistryPath, "DOWNLOAD", value);
            // Forces the next GetDownloadLevel to read the value just written rather than the old
            // one.
            downloadLevelCache = null; // need to be resetted
        }

        /// <summary>
        /// Same fallback rules as GetDownloadLevel: None for policy servers without an upload part,
        /// Manual for user servers without a value.
        /// </summary>
        internal AccessLevel GetUploadLevel()
        {
            if (uploadLevelCache == null)
            {
                if (IsPolicyManaged())
                {
                    AccessLevel? tempUploadAccessLevel;
                    AccessLevel? tempDownloadAccessLevel;
                    CheckedReadPolicyKeyServerConfiguration(out tempDownloadAccessLevel, out tempUploadAccessLevel);
                    // A single-number policy value leaves the upload level null, so such servers
                    // get None for uploads.
                    uploadLevelCache = tempUploadAccessLevel ?? AccessLevel.None;
                }
                else
                {
                    uploadLevelCache = GivenOrDefaultUploadAccessLevel() ?? AccessLevel.Manual;
                }
            }
            return uploadLevelCache.Value;
        }

        private void CheckedSetUploadAccessLevel(
            AccessLevel value)
        {
            if (this.IsPolicyManaged())
            {
                throw new InvalidOperationException(Strings.KeyServerReadOnly);
            }

            CommonWrite(RegistryPath, "UPLOAD", value);
            uploadLevelCache = null; // need to be resetted
        }

        /// <summary>
        /// Gets or sets a value indicating whether automatic uploads to the key server are allowed.
        /// </summary>
        public bool CanUploadAutomatically
        {
            // True when the Automatic bit is set, whatever the Manual bit holds.
            get { return (GetUploadLevel() & AccessLevel.Automatic) == AccessLevel.Automatic; }
            set
            {
                if (value)
                {
                    // Example: the current upload level is Manual (1), so 1|2 = 3 is written.
                    // Clearing the flag instead writes 3 & ~2 = 1. Policy-managed servers throw
                    // here.
                    CheckedSetUploadAccessLevel(GetUploadLevel() | AccessLevel.Automatic);
                    return;
                }
                CheckedSetUploadAccessLevel(GetUploadLevel() & ~AccessLevel.Automatic);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether manual uploads to the key server are allowed.
        /// </summary>
        public bool CanUploadManually
        {
            // True when the Manual bit is set.
            get { return (GetUploadLevel() & AccessLevel.Manual) == AccessLevel.Manual; }
            set
            {
                if (value)
                {
                    CheckedSetUploadAccessLevel(GetUploadLevel() | AccessLevel.Manual);
                    return;
                }
                CheckedSetUploadAccessLevel(GetUploadLevel() & ~AccessLevel.Manual);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether automatic downloads from the key server are allowed.
        /// </summary>
        public bool CanDownloadAutomatically
        {
            // Used by the collection to find and clear the auto-import server.
            get { return (GetDownloadLevel() & AccessLevel.Automatic) == AccessLevel.Automatic; }
            set
            {
                if (value)
                {
                    CheckedSetDownloadAccessLevel(GetDownloadLevel() | AccessLevel.Automatic);
                    return;
                }
                CheckedSetDownloadAccessLevel(GetDownloadLevel() & ~AccessLevel.Automatic);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether manual downloads from the key server are allowed.
        /// </summary>
        public bool CanDownloadManually
        {
            get { return (GetDownloadLevel() & AccessLevel.Manual) == AccessLevel.Manual; }
            set
            {
                if (value)
                {
                    // Each setter reads the current level first, so the other bit is preserved.
                    CheckedSetDownloadAccessLevel(GetDownloadLevel() | AccessLevel.Manual);
                    return;
                }
                CheckedSetDownloadAccessLevel(GetDownloadLevel() & ~AccessLevel.Manual);
            }
        }

        /// <summary>
        /// Removes the server's whole user subkey, including its values. Policy entries are never
        /// touched, because that case throws.
        /// </summary>
        internal void DeleteRegistryKey()
        {
            if (this.IsPolicyManaged())
            {
                throw new InvalidOperationException(Strings.KeyServerReadOnly);
            }

            // Passing false means a subkey that is already missing causes no exception.
            Registry.CurrentUser.DeleteSubKeyTree(this.RegistryPath, false);
        }

        /// <summary>
        /// Parses the policy value named after the server URI. The form "down;up" sets both levels,
        /// a single integer sets only the download level, and anything else leaves both null.
        /// </summary>
        private void CheckedReadPolicyKeyServerConfiguration(out AccessLevel? downLevel, out AccessLevel? upLevel)
        {
            upLevel = null;
            downLevel = null;
            var policyRegisty = Path.Combine(((IConfigKeyMgmt)Belviren.Tools.Environment.Platform).RegPathToKeyserversPolicies, "manage");
            using (var serverListConfig = Registry.CurrentUser.OpenSubKey(policyRegisty))
            {
                if (serverListConfig == null)
                {
                    return;
                }
                var value = serverListConfig.GetValue(this.ServerUri) as string;
                // No manage key, no value, or a non-string value all leave both levels null.
                if (String.IsNullOrEmpty(value))
                {
                    return;
                }
                if (value.Contains(";"))
                {
                    var splittedValue = value.Split(new[] { ';' });
                    // Example: "1;2;3" splits into three parts and is ignored entirely.
                    if (splittedValue.Length != 2)
                    {
                        return;
                    }
                    int downValue;
                    int upValue;
                    // Both parts must parse, or neither level is set. Example: "3;x" gives
                    // nothing.
                    if (!Int32.TryParse(splittedValue[0], out downValue) || !Int32.TryParse(splittedValue[1], out upValue))
                    {
                        return;
                    }
                    // Any integer is cast without a range check, so bits beyond Manual and
                    // Automatic are kept as they are.
                    downLevel = (AccessLevel)downValue;
                    upLevel = (AccessLevel)upValue;
                    return;
                }
                int level;
                if (!Int32.TryParse(value, out level))
                {
                    return;
                }
                // Example: "1" gives download Manual and leaves upload null.
                downLevel = (AccessLevel)level;
                return;
            }
        }

        private AccessLevel? GivenOrDefaultDownloadAccessLevel()
        {
            return CommonRead(RegistryPath, "DOWNLOAD");
        }

        private AccessLevel? GivenOrDefaultUploadAccessLevel()
        {
            return CommonRead(RegistryPath, "UPLOAD");
        }

        /// <summary>
        /// Returns null when the subkey is missing or the value is not stored as an integer
        /// (DWORD). The callers then apply their Manual fallback.
        /// </summary>
        private AccessLevel? CommonRead(string regpath, string preferenceName)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(regpath))
            {
                if (key == null)
                {
                    return null;
                }
                object value = key.GetValue(preferenceName);
                if (value is int)
                {
                    return (AccessLevel)(int)value;
                }
            }
            return null;
        }

        private void CommonWrite(string regpath, string preferenceName, AccessLevel value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(regpath))
            {
                if (key == null)
                {
                    throw new ArgumentException(Strings.KeyServerKeyUnavailable, "key");
                }
                // Always stored as a DWORD, which is the only value type CommonRead accepts back.
                key.SetValue(preferenceName, (int)value, RegistryValueKind.DWord);
            }
        }

        #endregion

        #region Service Actions

        /// <summary>
        /// Determines the online state of the key server.
        /// </summary>
        /// <returns>Returns a value indicatin the online state.</returns>
        public bool IsOnline()
        {
            // The logger scope wraps the whole probe, including the exception handler.
            using (new GupAutomaticLogger())
            {
                try
                {
                    string serverUri = this.ServerUri;
                    if (String.IsNullOrEmpty(serverUri))
                    {
                        return false;
                    }
                    Uri uri = new Uri(serverUri);
                    // Only the hkp, hkps, http and https schemes are probed. Any other scheme
                    // returns false without a request.
                    if ((uri.Scheme != "hkps") && (uri.Scheme != "https") && (uri.Scheme != "hkp") && (uri.Scheme != "http"))
                    {
                        return false;
                    }
                    // hkps :-P
                    if (serverUri.StartsWith("hkps:", true, CultureInfo.InvariantCulture))
                    {
                        serverUri = serverUri.ToLower().Replace("hkps:", "https:");
                    }
                    // hkp :-) 
                    else if (serverUri.StartsWith("hkp:", true, CultureInfo.InvariantCulture))
                    {
                        serverUri = serverUri.ToLower().Replace("hkp:", "http:");
                    }
                    if ((uri.Port == -1) && serverUri.StartsWith("http:", true, CultureInfo.InvariantCulture))
                    {
                        // use Port 80 as a default port
                        uri = new Uri(serverUri + ":80");
                    }
                    else
                    {
                        uri = new Uri(serverUri);
                    }
                    // NOTE: At least in March 2006 the online status of the key server was checked using pings
                    //       but found while wireshark'ing that gpg uses tcp ip so the ping approach is not suitable
                    //       to determine the availability of the key server for gpg and thus needs to be refactored. 
                    var request = (HttpWebRequest)WebRequest.Create(uri.OriginalString);
                    request.AllowAutoRedirect = true;
                    // With no proxy, the request goes straight to the server.
                    request.Proxy = null; // Don't use GlobalProxySelection.GetEmptyWebProxy() as it has a Timeout of 1 sec. which is too short!
                    // 500 ms timeout; a slower answer raises an exception, which is logged and
                    // treated as offline.
                    request.Timeout = 500;
                    request.Accept = "text/plain";
                    request.UserAgent = "federation Browser";
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        // Any other success status leaves the method returning false.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure (a bad URI, the timeout, or an error status raised by
                    // GetResponse) is logged and reported as offline.
                    GupLogger.LogException(ex, true, false);
                }
            }
            return false;
        }

        #endregion
    }
}
