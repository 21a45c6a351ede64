/*
 * Holds the single process-wide set of key servers. They are keyed by lower-cased URI in a
 * case-insensitive dictionary, and additions and removals are mirrored into the current user's
 * registry through KeyServer. Reload chooses the source: policy entries if any exist, which also
 * makes the collection read-only; otherwise the user's key-server subkeys; otherwise the built-in
 * defaults, which are then written to the registry. The IDictionary members allow lookup but
 * reject direct insertion and assignment. Changes go through Add, Remove, Clear, SaveKeyServers
 * and the auto-import and auto-export helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
using Belviren.Tools;

namespace Belviren.GPG
{
    /// <summary>
    /// Collection of known keyservers.
    /// </summary>
    public class KeyServerCollection : IDictionary<string, KeyServer>
    {
        // Implements a read-only wrapper if read-only keys in registry are detected.
        private bool m_IsReadOnly;
        /// <summary>
        /// Lookups are case-insensitive through the comparer. Keys are also lower-cased on every
        /// entry path, so stored keys match KeyServer.ServerUri.
        /// </summary>
        private readonly Dictionary<string, KeyServer> m_KeyServers = new Dictionary<string, KeyServer>(StringComparer.Create(CultureInfo.InvariantCulture, true));

        private KeyServerCollection()
        {
            Reload();
        }

        /// <summary>
        /// Built during type initialization, so the registry is first read when the class is first
        /// used.
        /// </summary>
        private static readonly KeyServerCollection m_MyKeyServers = new KeyServerCollection();

        /// <summary>
        /// Gets the instance of the collection.
        /// </summary>
        public static KeyServerCollection Instance
        {
            get { return m_MyKeyServers; }
        }

        /// <summary>
        /// Gets the count of all collected key servers.
        /// </summary>
        public int Count
        {
            get { return m_KeyServers.Count; }
        }

        /// <summary>
        /// Gets all collected key server locations.
        /// </summary>
        public ICollection<string> KeyServerUris
        {
            get { return m_KeyServers.Keys; }
        }
        /// <summary>
        /// Get all available key servers allowed to download manually.
        /// </summary>
        /// <value>Returns a collection of server locations.</value>
        public IEnumerable<string> KeyServerUrisForDownloadManually
        {
            get
            {
                List<string> result = new List<string>();
                // Each server's download level is read from the registry the first time it is
                // needed and cached after that.
                foreach (KeyServer server in this.KeyServers)
                {
                    if (server.CanDownloadManually)
                    {
                        result.Add(server.ServerUri);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets all collected key servers.
        /// </summary>
        public ICollection<KeyServer> KeyServers
        {
            get { return m_KeyServers.Values; }
        }

        /// <summary>
        /// Gets the key server given by its location.
        /// </summary>
        /// <param name="serverUri">Location of the key server.</param>
        /// <returns>Returns corresponding key server.</returns>
        public KeyServer this[string serverUri]
        {
            // Throws when the URI is unknown, as the dictionary indexer does; there is no
            // fallback.
            get { return m_KeyServers[serverUri.ToLower()]; }
        }

        /// <summary>
        /// Returns a value indicating whether the key server
        /// collection is read-only.
        /// </summary>
        /// <value>Contains a value indicating the read-only
        /// state.</value>
        public bool IsReadOnly
        {
            get { return m_IsReadOnly; }
        }

        private void SetReadOnly(bool value)
        {
            m_IsReadOnly = value;
        }

        /// <summary>
        /// Reloads all key servers from the Registry.
        /// </summary>
        public void Reload()
        {
            // Clears only memory. The registry keeps whatever the chosen source holds.
            m_KeyServers.Clear();

            // Policy wins: if at least one policy entry exists, user settings are never loaded and
            // the collection becomes read-only.
            if (LoadFromKeyServersPolicy(((IConfigKeyMgmt)Belviren.Tools.Environment.Platform).RegPathToKeyserversPolicies))
            {
                return;
            }
            if (LoadFromKeyServers(((IConfigKeyMgmt)Belviren.Tools.Environment.Platform).RegPathToKeyservers))
            {
                return;
            }
            // Neither source had an entry, so the defaults are added. Each one is written to the
            // user registry with Manual download and upload.
            Clear();
            AddDefault();
        }

        private void AddDefault()
        {
            // Add some default key servers
            Add("hkps://keys.openpgp.org", KeyServer.AccessLevel.Manual, KeyServer.AccessLevel.Manual);
            Add("hkps://pgp.uni-mainz.de", KeyServer.AccessLevel.Manual, KeyServer.AccessLevel.Manual);
            Add("hkps://hkps.pool.sks-keyservers.net", KeyServer.AccessLevel.Manual, KeyServer.AccessLevel.Manual);
            Add("hkps://pgp.mit.edu", KeyServer.AccessLevel.Manual, KeyServer.AccessLevel.Manual);
        }

        /// <summary>
        /// Each subkey name under the user key is taken as a server URI. Returns false when the key
        /// is missing or has no usable names.
        /// </summary>
        private bool LoadFromKeyServers(string keyServersKey)
        {
            string[] serverNameList = null;
            using (RegistryKey keyServers = Registry.CurrentUser.OpenSubKey(keyServersKey))
            {
                if (keyServers != null)
                {
                    serverNameList = keyServers.GetSubKeyNames();
                }
            }
            return Fill(serverNameList, false);
        }

        /// <summary>
        /// Servers come from the value names of the policy "manage" subkey rather than from
        /// subkeys. Each value holds that server's levels, which KeyServer parses.
        /// </summary>
        private bool LoadFromKeyServersPolicy(string keyServersPolicyKey)
        {
            string[] serverNameList = null;
            using (RegistryKey keyServersPolicy = Registry.CurrentUser.OpenSubKey(keyServersPolicyKey))
            {
                if (keyServersPolicy != null)
                {
                    using (RegistryKey keyServersPolicyEx = keyServersPolicy.OpenSubKey("manage"))
                    {
                        if (keyServersPolicyEx != null)
                        {
                            serverNameList = keyServersPolicyEx.GetValueNames();
                        }
                    }
                }
            }
            // The read-only flag is reset on every Reload, so it is true only while policy entries
            // exist.
            this.SetReadOnly(Fill(serverNameList, true));
            return this.IsReadOnly;
        }

        #region IDictionary<string,KeyServer> Members

        /// <summary>
        /// Callers must use the public Add, which takes access levels and writes to the registry.
        /// </summary>
        void IDictionary<string, KeyServer>.Add(string key, KeyServer value)
        {
            throw new NotSupportedException();
        }

        bool IDictionary<string, KeyServer>.ContainsKey(string key)
        {
            return m_KeyServers.ContainsKey(key.ToLower());
        }

        ICollection<string> IDictionary<string, KeyServer>.Keys
        {
            get { return this.KeyServerUris; }
        }

        /// <summary>
        /// Removes a key server from the collection and the registry.
        /// </summary>
        /// <param name="keyServerUri">Location of the key server.</param>
        /// <returns>Returns a value indicating the success of the
        /// action.</returns>
        public bool Remove(string keyServerUri)
        {
            KeyServer value;
            // TryGetValue lower-cases the URI again; the comparer ignores case anyway.
            if (!TryGetValue(keyServerUri.ToLower(), out value))
            {
                return false;
            }
            // The registry key is deleted first. For a policy-managed server this throws, so the
            // entry stays in the collection.
            value.DeleteRegistryKey();
            return m_KeyServers.Remove(keyServerUri.ToLower());
        }

        /// <summary>
        /// Tries to get a <c>KeyServer</c> from the collection.
        /// </summary>
        /// <param name="keyServerUri">Locates the key server of</param>
        /// <param name="server">Gets assigned the match if there is one
        /// in the key server collection.</param>
        /// <returns>Returns a value indicating the success of the operation.</returns>
        public bool TryGetValue(string keyServerUri, out KeyServer server)
        {
            return m_KeyServers.TryGetValue(keyServerUri.ToLower(), out server);
        }

        ICollection<KeyServer> IDictionary<string, KeyServer>.Values
        {
            get { return this.KeyServers; }
        }

        KeyServer IDictionary<string, KeyServer>.this[string key]
        {
            get { return this[key.ToLower()]; }
            // Replacing a server through the indexer is not supported.
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region ICollection<KeyValuePair<string,KeyServer>> Members

        void ICollection<KeyValuePair<string, KeyServer>>.Add(KeyValuePair<string, KeyServer> item)
        {
            throw new NotSupportedException();
        }

        bool ICollection<KeyValuePair<string, KeyServer>>.Contains(KeyValuePair<string, KeyServer> item)
        {
            return ((ICollection<KeyValuePair<string, KeyServer>>)m_KeyServers).Contains(item);
        }

        void ICollection<KeyValuePair<string, KeyServer>>.CopyTo(KeyValuePair<string, KeyServer>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, KeyServer>>)m_KeyServers).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Same as IsReadOnly, so it is true while policy entries make the collection read-only.
        /// </summary>
        bool ICollection<KeyValuePair<string, KeyServer>>.IsReadOnly
        {
            get { return this.IsReadOnly; }
        }

        /// <summary>
        /// Removes all key servers from the collection and registry.
        /// </summary>
        public void Clear()
        {
            // Deletes every server's registry subkey before emptying memory. For policy-managed
            // servers the first deletion throws, and nothing is cleared.
            foreach (KeyServer server in m_KeyServers.Values)
            {
                server.DeleteRegistryKey();
            }
            m_KeyServers.Clear();
        }

        bool ICollection<KeyValuePair<string, KeyServer>>.Remove(KeyValuePair<string, KeyServer> item)
        {
            if (((ICollection<KeyValuePair<string, KeyServer>>)this).Contains(item))
            {
                // Removal goes by key only, after checking that the exact key and server pair is
                // present.
                return this.Remove(item.Key);
            }
            // Unlike the dictionary's own Remove, a missing pair throws rather than returning
            // false.
            throw new ArgumentException(Strings.KeyServerUnknown, "item");
        }

        #endregion

        #region IEnumerable<KeyValuePair<string,KeyServer>> Members

        IEnumerator<KeyValuePair<string, KeyServer>> IEnumerable<KeyValuePair<string, KeyServer>>.GetEnumerator()
        {
            return m_KeyServers.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_KeyServers.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Adds a key server to the collection and the registry.
        /// </summary>
        /// <param name="serverUri">Location of the key server.</param>
        /// <param name="downloadAccessLevel">Specifies access levels for downloads
        /// from the key server.</param>
        /// <param name="uploadAccessLevel">Specifies access levels for uploads
        /// to the key server.</param>
        public void Add(string serverUri, KeyServer.AccessLevel downloadAccessLevel = KeyServer.AccessLevel.Manual, KeyServer.AccessLevel uploadAccessLevel = KeyServer.AccessLevel.Manual)
        {
            KeyServer server;
            // A null URI fails here. An existing entry with the same lower-cased URI is replaced,
            // and its registry values are overwritten.
            string key = serverUri.ToLower();
            server = new KeyServer(key, downloadAccessLevel, uploadAccessLevel);
            m_KeyServers[key] = server;
        }

        /// <summary>
        /// Creates one KeyServer per non-empty name without writing to the registry. A later name
        /// that matches an earlier one after lower-casing replaces it but is still counted.
        /// </summary>
        private bool Fill(string[] serverList, bool isReadOnly)
        {
            int colCount = 0;
            if (serverList != null)
            {
                foreach (string serverName in serverList)
                {
                    if (string.IsNullOrEmpty(serverName))
                    {
                        continue;
                    }
                    colCount++;
                    KeyServer value = new KeyServer(serverName.ToLower(), isReadOnly);
                    m_KeyServers[value.ServerUri] = value;
                }
            }
            // True when at least one non-empty name was seen. Reload uses this to decide whether
            // the source applies.
            return colCount > 0;
        }

        /// <summary>
        /// Saves the modified key server container back to registry with all removals or additions.
        /// </summary>
        /// <param name="newKeyServerList"></param>
        public void SaveKeyServers(List<string> newKeyServerList)
        {
            // Read-only collections silently ignore the save.
            if (this.IsReadOnly)
            {
                return;
            }

            // An empty or null list deletes all user entries and restores the defaults, so the
            // collection is never left empty.
            if (newKeyServerList == null || newKeyServerList.Count == 0) // removes everything!
            {
                this.Clear();
                AddDefault();
                return;
            }

            // Every entry is re-created with Manual download and upload, so earlier Automatic
            // flags are lost unless they are set again afterwards.
            this.Clear();
            foreach (var server in newKeyServerList)
            {
                this.Add(server);
            }
        }

        /// <summary>
        /// Gets the server being set for automatic download.
        /// </summary>
        /// <returns>Returns the server's uri. If multiple keyservers are allowed for auto-download, the first matching one will be returned.</returns>
        public string GetAutoImportServer()
        {
            // Returns the first match in the dictionary's enumeration order, or null when none is
            // set.
            foreach (KeyServer server in this.KeyServers)
            {
                if (server.CanDownloadAutomatically)
                {
                    return server.ServerUri;
                }
            }

            return null;
        }

        private void ClearAutoImportServers()
        {
            foreach (KeyServer server in this.KeyServers)
            {
                // Only the Automatic bit is cleared, so manual download rights stay.
                if (server.CanDownloadAutomatically)
                {
                    server.CanDownloadAutomatically = false;
                }
            }
        }

        /// <summary>
        /// Marks a keyserver for auto-download.
        /// </summary>
        /// <param name="keyServerUri">The server's uri.</param>
        /// <param name="clearAutoServers">Indicates wether or not all other keyservers shall be demarked from auto-download right before this method call.</param>
        public void SetAutoImportServer(string keyServerUri, bool clearAutoServers = false)
        {
            // Without clearing first, several servers may be marked for auto-download at once.
            if (clearAutoServers)
            {
                this.ClearAutoImportServers();
            }

            if (!string.IsNullOrEmpty(keyServerUri))
            {
                KeyServer server;
                if (this.TryGetValue(keyServerUri, out server))
                {
                    server.CanDownloadAutomatically = true;
                }
                else
                {
                    // An unknown server is added with download Automatic only and upload None, so
                    // it gets no manual rights.
                    this.Add(keyServerUri, KeyServer.AccessLevel.Automatic, KeyServer.AccessLevel.None);
                }
            }
        }

        /// <summary>
        /// Gets the server being set for automatic upload.
        /// </summary>
        /// <returns>Returns the server's uri. If multiple keyservers are allowed for auto-upload, the first matching one will be returned.</returns>
        public string GetAutoExportServer()
        {
            foreach (KeyServer server in this.KeyServers)
            {
                // Returns the first match in enumeration order, or null.
                if (server.CanUploadAutomatically)
                {
                    return server.ServerUri;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes all keyservres from their automatic upload status.
        /// </summary>
        public void ClearAutoExportServers()
        {
            // Throws on the first policy-managed server that has the Automatic upload bit set.
            foreach (KeyServer server in this.KeyServers)
            {
                if (server.CanUploadAutomatically)
                {
                    server.CanUploadAutomatically = false;
                }
            }
        }

        /// <summary>
        /// Marks a keyserver for auto-upload.
        /// </summary>
        /// <param name="keyServerUri">The server's uri.</param>
        /// <param name="clearAutoServers">Indicates wether or not all other keyservers shall be demarked from auto-upload right before this method call.</param>
        public void SetAutoExportServer(string keyServerUri, bool clearAutoServers = false)
        {
            if (clearAutoServers)
            {
                this.ClearAutoExportServers();
            }

            if (!string.IsNullOrEmpty(keyServerUri))
            {
                KeyServer server;
                if (this.TryGetValue(keyServerUri, out server))
                {
                    server.CanUploadAutomatically = true;
                }
                else
                {
                    // An unknown server is added with upload Automatic only and download None.
                    this.Add(keyServerUri, KeyServer.AccessLevel.None, KeyServer.AccessLevel.Automatic);
                }
            }
        }
    }
}
