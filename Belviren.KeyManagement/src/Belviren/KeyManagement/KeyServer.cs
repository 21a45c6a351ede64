/*
 * Wraps one keyserver URI and its two sets of access flags, stored as DWORD values under a
 * per-server registry key in HKCU. Entries that come from the policy key are read-only: every
 * setter and Delete throws for them, and their flags come from one semicolon-separated string
 * value instead of a per-server subkey. Each level is read lazily and cached in a nullable field;
 * every write stores the new flags to the registry and clears the cache, so the next read reloads
 * them. IsOnline separately probes the server with a short HTTP request.
 */
using System;
using System.IO;
using System.Net;
using Belviren.Tools.Logging;
using Microsoft.Win32;

namespace Belviren.KeyManagement
{
	/// <summary>
	/// A read-only representation of a keyserver and its access levels
	/// </summary>
	public class KeyServer
	{
		/// <summary>
		/// Flags, so Manual | Automatic (3) means both kinds of access, and None (0) means neither.
		/// </summary>
		[Flags]
		public enum AccessLevel
		{
			None = 0,
			Manual = 1,
			Automatic = 2,
		}

		/// <summary>
		/// Stored lowercased and trimmed; GetLocation also uses it as the registry subkey name.
		/// </summary>
		private string mServerUri;
		private bool mIsPolicy;
		/// <summary>
		/// Null means the level has not been read yet; the getters fill it in and the setters reset
		/// it to null.
		/// </summary>
		internal AccessLevel? mDownloadAccessLevel;
		internal AccessLevel? mUploadAccessLevel;

		/// <summary>
		/// Builds an entry without writing to the registry; the levels are loaded from the registry
		/// on first access.
		/// </summary>
		internal KeyServer(string serverUri, bool isPolicy)
		{
			SetServerUri(serverUri.ToLower());
			SetIsPolicy(isPolicy);
		}

		/// <summary>
		/// Used by KeyServerCollection.Add. It writes both levels at once, which creates the
		/// server's subkey under the HKCU keyserver path.
		/// </summary>
		internal KeyServer(string serverUri, AccessLevel downloadAccessLevel = AccessLevel.Manual,
		                   AccessLevel uploadAccessLevel = AccessLevel.Manual) : this(serverUri, false)
		{
			SetDownloadAccessLevel(uploadAccessLevel);
			SetUploadAccessLevel(downloadAccessLevel);
		}


		public string ServerUri
		{
			get { return mServerUri; }
		}

		private void SetServerUri(string newUri)
		{
			if (newUri == null)
			{
				throw new ArgumentNullException();
			}

			// The first call, from the constructor, only records the URI; later calls move the
			// registry entry to the new name.
			if (mServerUri == null)
			{
				mServerUri = newUri.Trim();
				return;
			}

			if (IsPolicy())
			{
				throw new InvalidOperationException(UiStrings.KeyservClassPolicyReadOnly);
			}

			// Both levels are read before the old subkey is deleted, because its values are
			// deleted with it, and then written back under the new name.
			AccessLevel downloadAccess = GetDownloadLevel();
			AccessLevel uploadAccess = GetUploadLevel();

			using (RegistryKey keyServerSubKeys = Registry.CurrentUser.OpenSubKey(Config.Instance.RegPathToKeyservers))
			{
				keyServerSubKeys.DeleteSubKey(mServerUri, true);
				mServerUri = newUri.Trim();

				using (keyServerSubKeys.CreateSubKey(mServerUri))
				{
					// Create blank keyserver to ensure it shows up
					// in newly added
				}
			}

			SetDownloadAccessLevel(downloadAccess);
			SetUploadAccessLevel(uploadAccess);
		}

		internal bool IsPolicy()
		{
			return mIsPolicy;
		}

		private void SetIsPolicy(bool isPolicy)
		{
			mIsPolicy = isPolicy;
		}

		private string GetLocation()
		{
			// Policy entries resolve under the policies path; all others resolve under the user
			// keyserver path.
			return Path.Combine(IsPolicy() ? Config.Instance.RegPathToKeyserversPolicies : Config.Instance.RegPathToKeyservers, ServerUri);
		}

		internal AccessLevel GetDownloadLevel()
		{
			// Check if we've already got a value
			if (mDownloadAccessLevel == null)
			{
				// A policy server with no usable policy value gets None; a user server with no
				// stored value gets Manual.
				if (IsPolicy())
				{
					AccessLevel? oDownload, oUpload;
					GetPolicyAccessValues(out oDownload, out oUpload);
					mDownloadAccessLevel = oUpload ?? AccessLevel.None;
				}
				else
				{
					mDownloadAccessLevel = GetAccessLevelFromRegistry(GetLocation(), "download") ?? AccessLevel.Manual;
				}
			}

			return mDownloadAccessLevel.Value;
		}

		private void SetDownloadAccessLevel(AccessLevel accessLevel)
		{
			if (IsPolicy())
			{
				throw new InvalidOperationException(UiStrings.KeyservClassPolicyReadOnly);
			}

			SetAccessLevelToRegistry(GetLocation(), "download", accessLevel);
			// Clearing the cache makes the next getter reread exactly what was just written.
			mDownloadAccessLevel = null;
		}

		internal AccessLevel GetUploadLevel()
		{
			if (mUploadAccessLevel == null)
			{
				if (IsPolicy())
				{
					AccessLevel? oDownload, oUpload;
					GetPolicyAccessValues(out oDownload, out oUpload);
					mUploadAccessLevel = oDownload ?? AccessLevel.None;
				}
				else
				{
					mUploadAccessLevel = GetAccessLevelFromRegistry(GetLocation(), "upload") ?? AccessLevel.Manual;
				}
			}

			return mUploadAccessLevel.Value;
		}

		private void SetUploadAccessLevel(AccessLevel accessLevel)
		{
			if (IsPolicy())
			{
				throw new InvalidOperationException(UiStrings.KeyservClassPolicyReadOnly);
			}

			SetAccessLevelToRegistry(GetLocation(), "upload", accessLevel);
			mUploadAccessLevel = null;
		}

		/// <summary>
		/// Each setter reads the current flags, sets or masks out one bit and writes the whole
		/// value back. For example, Manual (1) with Automatic set gives 3, and clearing Manual from
		/// 3 gives 2.
		/// </summary>
		public bool CanUploadAutomatically
		{
			get { return (GetDownloadLevel() & AccessLevel.Automatic) == AccessLevel.Automatic; }
			set
			{
				if (value)
				{
					SetDownloadAccessLevel(GetDownloadLevel() | AccessLevel.Automatic);
				}
				else
				{
					SetDownloadAccessLevel(GetDownloadLevel() & ~AccessLevel.Automatic);
				}
			}
		}

		/// <summary>
		/// Uses the same read, change one bit and write pattern as the property above, on the same
		/// stored level but for the Manual bit.
		/// </summary>
		public bool CanUploadManually
		{
			get { return (GetDownloadLevel() & AccessLevel.Manual) == AccessLevel.Manual; }
			set
			{
				if (value)
				{
					SetDownloadAccessLevel(GetDownloadLevel() | AccessLevel.Manual);
				}
				else
				{
					SetDownloadAccessLevel(GetDownloadLevel() & ~AccessLevel.Manual);
				}
			}
		}

		/// <summary>
		/// Works on the other stored level, the one GetUploadLevel returns, using the same bit
		/// pattern.
		/// </summary>
		public bool CanDownloadAutomatically
		{
			get { return (GetUploadLevel() & AccessLevel.Automatic) == AccessLevel.Automatic; }
			set
			{
				if (value)
				{
					SetUploadAccessLevel(GetUploadLevel() | AccessLevel.Automatic);
				}
				else
				{
					SetUploadAccessLevel(GetUploadLevel() & ~AccessLevel.Automatic);
				}
			}
		}

		public bool CanDownloadManually
		{
			get { return (GetUploadLevel() & AccessLevel.Manual) == AccessLevel.Manual; }
			set
			{
				if (value)
				{
					SetUploadAccessLevel(GetUploadLevel() | AccessLevel.Manual);
				}
				else
				{
					SetUploadAccessLevel(GetUploadLevel() & ~AccessLevel.Manual);
				}
			}
		}

		internal void Delete()
		{
			if (IsPolicy())
			{
				throw new InvalidOperationException(UiStrings.KeyservClassPolicyReadOnly);
			}

			// Removes the server's whole subkey; the false argument means a subkey that is already
			// missing is not an error.
			Registry.CurrentUser.DeleteSubKeyTree(GetLocation(), false);
		}

		/// <summary>
		/// Gets access level values from a policy
		/// </summary>
		/// <param name="accessLevel">The first access value of the policy entry</param>
		/// <param name="uploadAccessLevel">The second access value of the policy entry</param>
		private void GetPolicyAccessValues(out AccessLevel? accessLevel, out AccessLevel? uploadAccessLevel)
		{
			// Both outputs stay null unless the policy value parses, and the callers turn null
			// into None.
			accessLevel = null;
			uploadAccessLevel = accessLevel = accessLevel;
			// Policy rights are stored as string values named after each server URI under the
			// policies values subkey, not in per-server subkeys.
			string policyKeyPath = Path.Combine(Config.Instance.RegPathToKeyserversPolicies, Config.Instance.RegKeyservervaluesSubpath);
			using (RegistryKey policyKeyServerValues = Registry.CurrentUser.OpenSubKey(policyKeyPath))
			{
				if (policyKeyServerValues == null)
				{
					return;
				}

				string policyKeyValue = policyKeyServerValues.GetValue(ServerUri) as string;
				if (String.IsNullOrEmpty(policyKeyValue))
				{
					return;
				}

				int downloadVal;
				// Detect if we're using download;upload format
				if (policyKeyValue.Contains(Config.Instance.KeyseryvalsSeparator))
				{
					// Expects exactly two integers. For example, "3;1" gives 3 for the first
					// output and 1 for the second, while "3;1;2" or "x;1" leaves both outputs
					// null.
					string[] downUp = policyKeyValue.Split(new[] {';'});
					if (downUp.Length != 2)
					{
						return;
					}

					int uploadVal;

					if (!Int32.TryParse(downUp[0], out downloadVal) ||
					    !Int32.TryParse(downUp[1], out uploadVal))
					{
						return;
					}

					accessLevel = (AccessLevel) downloadVal;
					uploadAccessLevel = (AccessLevel) uploadVal;
				}
				else if (Int32.TryParse(policyKeyValue, out downloadVal))
				{
					// A lone integer such as "2" sets only the first output; the second stays
					// null.
					accessLevel = (AccessLevel) downloadVal;
				}
			}
		}

		/// <summary>
		/// Read a specific control value for a key server.
		/// </summary>
		/// <param name="keyServerPath">The path to the keyserver.</param>
		/// <param name="accessLevel">The access level value to retrieve.</param>
		/// <returns></returns>
		private AccessLevel? GetAccessLevelFromRegistry(string keyServerPath, string accessLevel)
		{
			using (RegistryKey keyServer = Registry.CurrentUser.OpenSubKey(keyServerPath))
			{
				if (keyServer == null)
				{
					return null;
				}

				object registryValue = keyServer.GetValue(accessLevel);
				// Only a DWORD value counts. A missing value, or one of another registry type,
				// yields null and the caller's default applies.
				if (registryValue is int)
				{
					return (AccessLevel) (int) registryValue;
				}
			}

			return null;
		}

		private void SetAccessLevelToRegistry(string keyServerPath, string accessLevel, AccessLevel updatedLevel)
		{
			using (RegistryKey keyServer = Registry.CurrentUser.CreateSubKey(keyServerPath))
			{
				if (keyServer == null)
				{
					throw new ArgumentException("Unable to create the key server registry key.", "keyServerPath");
				}
				// Stored as a DWORD holding the flag bits, which is the form
				// GetAccessLevelFromRegistry reads back.
				keyServer.SetValue(accessLevel, (int) updatedLevel, RegistryValueKind.DWord);
			}
		}

		/// <summary>
		/// Determines if the key server is online
		/// </summary>
		/// <returns>True if the key server is online, false otherwise</returns>
		public bool IsOnline()
		{
			using (new GupAutomaticLogger())
			{
				try
				{
					string uriString = ServerUri;
					if (String.IsNullOrEmpty(uriString))
					{
						return false;
					}

					Uri keyServerAddressBuilder = new Uri(uriString);
					if (keyServerAddressBuilder.Scheme != Uri.UriSchemeHttp && keyServerAddressBuilder.Scheme != Uri.UriSchemeHttps)
					{
						return false;
					}

					// There's some inconsistency between GPG and .NET support for URI schemes, as well as the default HKP port, so...
					if (uriString.StartsWith("hkp://", StringComparison.InvariantCultureIgnoreCase))
					{
						uriString = uriString.ToLower().Replace("hkp://", "http://");
					}
					else if (uriString.StartsWith("hkps://", StringComparison.InvariantCultureIgnoreCase))
					{
						uriString = uriString.ToLower().Replace("hkps://", "https://");
					}
					if (keyServerAddressBuilder.Port == -1)
					{ 
						// No port preset
						keyServerAddressBuilder = new Uri(uriString + ":11371");
					}
					else
					{
						keyServerAddressBuilder = new Uri(uriString);
					}

					// The 500 ms timeout and the disabled proxy keep the check short. Any failure,
					// including a timeout or an error status that GetResponse throws as
					// WebException, is logged and gives false, and only an exact 200 OK gives
					// true.
					HttpWebRequest ping = (HttpWebRequest) WebRequest.Create(keyServerAddressBuilder.OriginalString);
					ping.AllowAutoRedirect = true;
					ping.Proxy = null;
					ping.Timeout = 500;
					ping.Accept = "text/plain"; // We're expecting plaintext
					ping.UserAgent = "Belviren Utility Pack";
					using (HttpWebResponse response = (HttpWebResponse)ping.GetResponse())
					{
						if (response.StatusCode == HttpStatusCode.OK)
						{
							return true;
						}
					}
				}
				catch (Exception ex)
				{
					GupLogger.LogException(ex);
				}
			}
			return false;
		}
	}
}
