/*
 * Keeps the process-wide list of keyservers, keyed by lowercased URI, and mirrors changes to the
 * registry through each KeyServer. Loading prefers policy: if the policy key holds keyserver
 * values, those servers are loaded read-only and the user list is never read. Otherwise the user's
 * HKCU subkeys are read, and if there are none the built-in defaults are added and written
 * out. Add, Remove and Clear change both the dictionary and the registry, while the generic
 * IDictionary add and set are blocked. The auto import and export helpers treat the first server
 * carrying the Automatic flag as the one in use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Belviren.Tools.Logging;
using Microsoft.Win32;

namespace Belviren.KeyManagement
{
	/// <summary>
	/// Represents the key servers in the registry. This class is a singleton.
	/// </summary>
	public class KeyServerCollection : IDictionary<string, KeyServer>
	{
		/// <summary>
		/// Set by Reload according to whether policy keyserver values exist; while it is true,
		/// SaveKeyServers does nothing.
		/// </summary>
		private bool mReadOnly;

		private readonly Dictionary<string, KeyServer> mServerList =
			new Dictionary<string, KeyServer>(StringComparer.Create(CultureInfo.InvariantCulture, true));

		/// <summary>
		/// Initializes the collection and reads the keyservers from the registry. This class is a singleton.
		/// </summary>
		private KeyServerCollection()
		{
			Reload();
		}

		/// <summary>
		/// Built once during type initialization, which runs Reload and so reads the registry
		/// before the instance is first used.
		/// </summary>
		private static readonly KeyServerCollection sInstance = new KeyServerCollection();

		/// <summary>
		/// Gets the collection instance.
		/// </summary>
		public static KeyServerCollection Instance
		{
			get { return sInstance; }
		}

		/// <summary>
		/// Gets the number of keyservers in the collection.
		/// </summary>
		public int Count
		{
			get { return mServerList.Count; }
		}

		/// <summary>
		/// Gets a collection of keyserver URIs.
		/// </summary>
		public ICollection<string> KeyServerUris
		{
			get { return mServerList.Keys; }
		}

		/// <summary>
		/// Gets an enumerable list of keyservers that support downloading manually.
		/// </summary>
		public IEnumerable<string> KeyServerUrisForDownloadManually
		{
			get
			{
				var oKeyServers = new List<string>();
				// Returns a new list on each access, so the result does not change as the
				// collection does.
				foreach (KeyServer keyServer in KeyServers)
				{
					if (keyServer.CanDownloadManually)
					{
						oKeyServers.Add(keyServer.ServerUri);
					}
				}
				return oKeyServers;
			}
		}

		/// <summary>
		/// Gets a collection of keyservers.
		/// </summary>
		public ICollection<KeyServer> KeyServers
		{
			get { return mServerList.Values; }
		}

		/// <summary>
		/// Gets a specific server by its URI.
		/// </summary>
		public KeyServer this[string serverUri]
		{
			// A URI that is not in the list throws KeyNotFoundException; TryGetValue is the lookup
			// that does not throw.
			get { return mServerList[serverUri.ToLower()]; }
		}

		/// <summary>
		/// Determines if the list of keyservers is read only, as determined by the HKCU keyserver policies key.
		/// </summary>
		public bool IsReadOnly
		{
			get { return mReadOnly; }
		}

		private void SetIsReadOnly(bool readOnly)
		{
			mReadOnly = readOnly;
		}

		/// <summary>
		/// Reloads keyservers from the registry.
		/// </summary>
		public void Reload()
		{
			// Policy is checked first; when it applies, the user list and the defaults are skipped
			// entirely.
			SetIsReadOnly(ReadKeyServersFromPolicy(Config.Instance.RegPathToKeyserversPolicies));

			if (IsReadOnly)
			{
				return;
			}

			// Only if we havent read from policies do we want this
			if (ReadKeyServersFromHkcu(Config.Instance.RegPathToKeyservers))
			{
				return;
			}

			// Reached only when the user key is missing or has no subkeys. Clear deletes the
			// registry keys of any current entries before the defaults are written back through
			// Add.
			Clear();
			SetDefaultKeyServers();
		}

		private void SetDefaultKeyServers()
		{
			// Each Add creates a KeyServer that writes both levels, so the defaults also become
			// HKCU subkeys and are found by the next Reload.
			Add("hkp://keys.gnupg.net", KeyServer.AccessLevel.Manual, KeyServer.AccessLevel.Manual);
			Add("hkp://pool.sks-keyservers.net", KeyServer.AccessLevel.Manual, KeyServer.AccessLevel.Manual);
			Add("hkps://keys.mailvelope.com", KeyServer.AccessLevel.Manual, KeyServer.AccessLevel.Manual);
			Add("hkps://keys.openpgp.org", KeyServer.AccessLevel.Manual, KeyServer.AccessLevel.Manual);
		}

		// This way we check if the user did go through and explicitly add keyservers
		private bool ReadKeyServersFromHkcu(string path)
		{
			// Each subkey name under the user path is taken as a server URI.
			using (RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(path))
			{
				if (baseKey == null)
				{
					return false;
				}
				string[] subKeyNames = baseKey.GetSubKeyNames();
				ReadKeyServers(subKeyNames, false);
				return subKeyNames.Length > 0;
			}
		}

		private bool ReadKeyServersFromPolicy(string path)
		{
			using (RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(path))
			{
			if (baseKey == null)
			{
				return false;
			}

			// Only the values subkey matters here: its value names are the server URIs. Finding
			// the subkey at all makes the list read-only, even when it holds no values.
			using (var keyservers = baseKey.OpenSubKey(Config.Instance.RegKeyservervaluesSubpath))
			{
				if (keyservers == null)
				{
					return false;
				}
				ReadKeyServers(keyservers.GetValueNames(), true);
				return true;
			}
			}
		}

		// Removes a KeyServer and deletes its registry entry.
		public bool Remove(string keyServerUri)
		{
			KeyServer value;
			if (!TryGetValue(keyServerUri.ToLower(), out value))
			{
				return false;
			}
			// The registry entry is deleted first; for a policy entry Delete throws, so the entry
			// stays in the list.
			value.Delete();
			return mServerList.Remove(keyServerUri.ToLower());
		}

		public void Clear()
		{
			foreach (var val in mServerList.Values)
			{
				val.Delete();
			}
			mServerList.Clear();
		}

		public void Add(string serverUri, KeyServer.AccessLevel downloadAccessLevel = KeyServer.AccessLevel.Manual,
		                KeyServer.AccessLevel uploadAccessLevel = KeyServer.AccessLevel.Manual)
		{
			var compareUri = serverUri.ToLower();
			// A URI already present in any letter case is rejected with ArgumentException rather
			// than replaced.
			if (mServerList.ContainsKey(compareUri))
			{
				throw new ArgumentException();
			}
			mServerList.Add(compareUri, new KeyServer(compareUri, downloadAccessLevel, uploadAccessLevel));
		}

		/// <summary>
		/// Adds the given keyservers to the collection.
		/// </summary>
		/// <param name="subKeyNames">The list of subkeys to read.</param>
		/// <param name="isPolicy">If these keyservers are a policy value.</param>
		/// <returns></returns>
		private bool ReadKeyServers(string[] subKeyNames, bool isPolicy)
		{
			bool anyAdded = false;
			// Returns true only if at least one new URI was added; an empty array, or one made up
			// entirely of known URIs, gives false.
			if (subKeyNames.Length == 0)
			{
				return false;
			}

			foreach (string subKeyName in subKeyNames)
			{
				// Entries created here write nothing to the registry; their levels are read when
				// first needed.
				var server = new KeyServer(subKeyName.ToLower(), isPolicy);
				if (!mServerList.ContainsKey(server.ServerUri))
				{
					mServerList.Add(server.ServerUri, server);
					anyAdded = true;
				}
			}

			return anyAdded;
		}

		public bool TryGetValue(string keyServerUri, out KeyServer server)
		{
			return mServerList.TryGetValue(keyServerUri.ToLower(), out server);
		}

		#region IDictionary interface implementation

		/// <summary>
		/// Adding a prebuilt KeyServer through the interface throws, so every entry goes through
		/// the public Add, which creates its registry state.
		/// </summary>
		void IDictionary<string, KeyServer>.Add(string key, KeyServer value)
		{
			throw new NotSupportedException();
		}

		void ICollection<KeyValuePair<string, KeyServer>>.Add(KeyValuePair<string, KeyServer> item)
		{
			throw new NotSupportedException();
		}

		ICollection<string> IDictionary<string, KeyServer>.Keys
		{
			get { return KeyServerUris; }
		}

		ICollection<KeyServer> IDictionary<string, KeyServer>.Values
		{
			get { return KeyServers; }
		}

		bool ICollection<KeyValuePair<string, KeyServer>>.IsReadOnly
		{
			get { return IsReadOnly; }
		}

		bool IDictionary<string, KeyServer>.ContainsKey(string keyServerUri)
		{
			return mServerList.ContainsKey(keyServerUri.ToLower());
		}

		KeyServer IDictionary<string, KeyServer>.this[string key]
		{
			get { return this[key.ToLower()]; }
			// Assigning through the interface indexer throws; entries change only through Add,
			// Remove and Clear.
			set { throw new NotSupportedException(); }
		}

		bool ICollection<KeyValuePair<string, KeyServer>>.Contains(KeyValuePair<string, KeyServer> item)
		{
			return ((ICollection<KeyValuePair<string, KeyServer>>) mServerList).Contains(item);
		}

		void ICollection<KeyValuePair<string, KeyServer>>.CopyTo(KeyValuePair<string, KeyServer>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<string, KeyServer>>) mServerList).CopyTo(array, arrayIndex);
		}

		bool ICollection<KeyValuePair<string, KeyServer>>.Remove(KeyValuePair<string, KeyServer> item)
		{
			// Removes by key, which also deletes the registry entry, only when that exact key and
			// value pair is present; otherwise it throws ArgumentException.
			if (((ICollection<KeyValuePair<string, KeyServer>>) this).Contains(item))
			{
				return Remove(item.Key);
			}
			throw new ArgumentException("item", "item does not match the key/value pair within this collection.");
		}

		IEnumerator<KeyValuePair<string, KeyServer>> IEnumerable<KeyValuePair<string, KeyServer>>.GetEnumerator()
		{
			return mServerList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mServerList.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Save key servers to the registry.
		/// </summary>
		/// <param name="newKeyServerList">The list of keyservers.</param>
		public void SaveKeyServers(List<string> newKeyServerList)
		{
			// While policy is in force, the saved list is left untouched.
			if (IsReadOnly)
			{
				return;
			}
			// A null or empty list resets the collection to the built-in defaults instead of
			// leaving it with no servers.
			if (newKeyServerList == null || newKeyServerList.Count == 0)
			{
				Clear();
				SetDefaultKeyServers();
				return;
			}

			// Every current entry is deleted from the registry first, then each URI is added with
			// Manual rights. A duplicate URI in the list makes Add throw after the earlier URIs
			// have already been saved.
			Clear();
			foreach (var uri in newKeyServerList)
			{
				Add(uri);
			}
		}

		/// <summary>
		/// Gets the auto import server uri, if there is one. Null if there is not.
		/// </summary>
		/// <returns></returns>
		public string GetAutoImportServer()
		{
			// Returns the first match in dictionary enumeration order, or null when no server
			// reports CanDownloadAutomatically.
			foreach (KeyServer server in KeyServers)
			{
				if (server.CanDownloadAutomatically)
				{
					return server.ServerUri;
				}
			}
			return null;
		}

		private void RemoveAllAutoImportServers()
		{
			foreach (KeyServer server in KeyServers)
			{
				if (server.CanDownloadAutomatically)
				{
					server.CanDownloadAutomatically = false;
				}
			}
		}

		/// <summary>
		/// Sets the auto import server to a certian key server. 
		/// It will update the key server if its in the list already, or
		/// add a new entry to the key server list if not.
		/// </summary>
		/// <param name="keyServerUri"></param>
		/// <param name="clearAutoServers"></param>
		public void SetAutoImportServer(string keyServerUri, bool clearAutoServers = false)
		{
			// Clearing happens before the null check, so passing null with clearAutoServers true
			// simply turns automatic import off everywhere.
			if (clearAutoServers)
			{
				RemoveAllAutoImportServers(); // We only have one
			}

			if (string.IsNullOrEmpty(keyServerUri))
			{
				return;
			}

			KeyServer keyServer;
			// An existing server keeps its other flags and gains Automatic; an unknown URI is
			// added as a new entry and written to the registry.
			if (TryGetValue(keyServerUri, out keyServer))
			{
				keyServer.CanDownloadAutomatically = true;
			}
			else
			{
				// Add a new entry
				Add(keyServerUri, KeyServer.AccessLevel.Automatic, KeyServer.AccessLevel.None);
			}
		}

		/// <summary>
		/// Gets the automatic export server string, if there is one. Null if there's not.
		/// </summary>
		/// <returns></returns>
		public string GetAutoExportServer()
		{
			// Returns the first match in enumeration order, or null when no server reports
			// CanUploadAutomatically.
			foreach (KeyServer server in KeyServers)
			{
				if (server.CanUploadAutomatically)
				{
					return server.ServerUri;
				}
			}
			return null;
		}

		/// <summary>
		/// Removes all auto export servers.
		/// </summary>
		public void ClearAutoExportServers()
		{
			foreach (KeyServer server in KeyServers)
			{
				if (server.CanUploadAutomatically)
				{
					server.CanUploadAutomatically = false;
				}
			}
		}

		/// <summary>
		/// Sets a server in the key server list to be the auto export server. If there's not server,
		/// it will add one.
		/// </summary>
		/// <param name="keyServerUri"></param>
		/// <param name="clearAutoServers"></param>
		public void SetAutoExportServer(string keyServerUri, bool clearAutoServers = false)
		{
			// Follows the same pattern as SetAutoImportServer, using the CanUploadAutomatically
			// flag; null or empty input still clears when asked to.
			if (clearAutoServers)
			{
				ClearAutoExportServers(); // We only have one
			}

			if (string.IsNullOrEmpty(keyServerUri))
			{
				return;
			}

			KeyServer keyServer;
			// An existing entry only gains the Automatic bit; an unknown URI is added and saved to
			// the registry.
			if (TryGetValue(keyServerUri, out keyServer))
			{
				keyServer.CanUploadAutomatically = true;
			}
			else
			{
				// Add a new entry
				Add(keyServerUri, KeyServer.AccessLevel.None, KeyServer.AccessLevel.Automatic);
			}
		}
	}
}
