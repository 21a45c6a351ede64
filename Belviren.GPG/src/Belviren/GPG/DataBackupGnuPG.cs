/*
 * Configures a backup set for the GnuPG home directory from the application config and backs up
 * its keyring, trust and configuration files. Each background run first resets the public and
 * secret key lists, and fills them when RetrieveKeyInfos is set. It then runs the base backup
 * while GnuPG is blocked through this object's IGnuPGBlocking callbacks. WriteBackupInfo later
 * reads those same lists to add key entries to the info file the base class writes, and a blocking
 * timeout stops the backup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;

using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.GPGWrapper;

namespace Belviren.GPG
{
	/// <summary>
	/// BackupDataItem for GnuPG keyring data.
	/// </summary>
	public class DataBackupGnuPG : DataBackup, IGnuPGBlocking
	{
		/// <summary>
		/// Filled by BgWorkerBackupBackup_DoWork and read by WriteBackupInfo; null means no list
		/// was taken for the current run, and the matching key entries are then left out of the
		/// info file.
		/// </summary>
		private List<PrimaryKey> keysPublic = null;
		private List<PrimaryKey> keysSecret = null;
		private bool keyInfosWillBeRetrieved = true;

		public DataBackupGnuPG(string backupDestination,
			string backupName,
			string appName,
			Version appVersion)
			:
			base(backupDestination, backupName, appName, appVersion)
		{
		}

		/// <summary>
		/// If set, public and secret keys will be retrieved
		/// to be written to the backup info file.
		/// </summary>
		public bool RetrieveKeyInfos
		{
			get { return keyInfosWillBeRetrieved; }
			set { keyInfosWillBeRetrieved = value; }
		}

		protected override void InitBackupSet(
			string backupDestination,
			string name,
			string appName,
			Version appVersion
			)
		{
			base.InitBackupSet(backupDestination, name, appName, appVersion);

			// This is TimeSpan(hours, minutes, seconds), so the configured value is in minutes: 90
			// gives an interval of 1 h 30 min.
			Set.Interval = new TimeSpan(0, Environment.ConfigData.HomeDirBackup_Interval, 0);

			// Count to keep
			Set.CountToKeep = Environment.ConfigData.HomeDirBackup_CountToKeep;

			// Type
			if (Enum.IsDefined(typeof(DataBackupSet.EDestinationType), Environment.ConfigData.HomeDirBackup_Type.Value))
			{
				// Only reached for a defined value (0 for Folder, 1 for Zip); any other configured
				// number leaves the set's destination type unchanged.
				Set.SetDestinationType((DataBackupSet.EDestinationType)Environment.ConfigData.HomeDirBackup_Type.Value);
			}

			// GnuPG home-dir
			GnuPG.GnuPGWrapperConfig wrapperConfig = new GnuPG.GnuPGWrapperConfig(GnuPG.EConfigWrapperData.BaseGnuPG, null);

			// A home directory from the wrapper config takes precedence; GnuPG's own home
			// directory is used only when that one is null or empty.
			if (!string.IsNullOrEmpty(wrapperConfig.GpgHomeDir))
			{
				Set.SourceFolder = wrapperConfig.GpgHomeDir;
			}
			else
			{
				Set.SourceFolder = GnuPG.GetGnuPGHomeDir();
			}

			// files to backup
			Set.FilesToBackup.Add("pubring" + GnuPG.GPG_KEY_RING_FILE_EXTENSION, false);
			// Every entry is added with false, so none is marked as encrypted; Dictionary.Add
			// throws if the same name is added twice.
			Set.FilesToBackup.Add("secring" + GnuPG.GPG_KEY_RING_FILE_EXTENSION, false);
			Set.FilesToBackup.Add("pubring.kbx", false);
			Set.FilesToBackup.Add("private-keys-v1.d" + System.IO.Path.DirectorySeparatorChar, false);
			Set.FilesToBackup.Add("trustdb.gpg", false);
			Set.FilesToBackup.Add("options", false);
			Set.FilesToBackup.Add("gpg.conf", false);
			Set.FilesToBackup.Add("gpg-agent.conf", false);
		}

		protected override TempFileHelper WriteBackupInfo()
		{
			TempFileHelper backupInfoFile = base.WriteBackupInfo();

			try
			{
				if (backupInfoFile != null)
				{
					// The key-section label combines the AppName field with a localized text,
					// while the INI section comes from GetAppName(), which is a separately stored
					// value.
					string keySection = string.Format("{0} " + Strings.StrGnuPG_Keys, Set.AppName);
					PrivateProfile.WriteIniFileKey(backupInfoFile.Filename, Set.GetAppName(), keySection, Set.AppVersion.ToString());

					// Version
					Version version = GnuPG.GetVersion(null, null, false);
					PrivateProfile.WriteIniFileKey(backupInfoFile.Filename, Set.GetAppName(), Strings.BackupInfoGpgV, version == null ? Strings.StrUnknown : version.ToString());

					if (keysPublic != null)
					{
						// Public keys
						PrivateProfile.WriteIniFileKey(backupInfoFile.Filename, Set.GetAppName(), Strings.BackupInfoPublicKeysHeader, keysPublic.Count.ToString());

						foreach (PrimaryKey key in keysPublic)
						{
							PrivateProfile.WriteIniFileKey(backupInfoFile.Filename, Strings.BackupInfoPublicKeys, key.LongKeyID, key.UserIDAsString);
						}
					}

					if (keysSecret != null)
					{
						// Secret keys
						PrivateProfile.WriteIniFileKey(backupInfoFile.Filename, Set.GetAppName(), Strings.BackupInfoSecretKeysHeader, keysSecret.Count.ToString());

						PrimaryPublicKey publicKey;
						foreach (PrimaryKey key in keysSecret)
						{
							// Each secret key is written under the long ID of its matching public
							// key, with user ID, separator, comma-joined subkey IDs and suffix as
							// the value; a secret key without a match is skipped but still counted
							// in the header above.
							publicKey = GnuPGKeyList.Instance().MatchingPublicKey(key, keysPublic);

							if (publicKey != null)
							{
								PrivateProfile.WriteIniFileKey(backupInfoFile.Filename, Strings.BackupInfoSecretKeys, publicKey.LongKeyID,
								publicKey.UserIDAsString
								+ Strings.BackupInfoSecretKeySeparator
								+ string.Join(Strings.Comma, publicKey.SubKeys.Select(x => x.LongKeyID).ToArray())
								+ Strings.BackupInfoSecretKeysSuffix);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex);
			}

			// Returned even when writing key entries failed, because the exception is only logged;
			// the file may then hold only part of the key data.
			return backupInfoFile;
		}

		//
		// Methods for GnuPG Backup
		//

		protected override void BgWorkerBackupBackup_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				// Cleared on every run so that lists from an earlier run are never written after
				// RetrieveKeyInfos has been turned off.
				keysPublic = null;
				keysSecret = null;

				if (RetrieveKeyInfos)
				{
					keysPublic = GnuPG.ListPublicKeys();
					keysSecret = GnuPG.ListSecretKeys();
				}

				//
				// blocking access for backup
				//
				using (GnuPG.GetGnuPGBlockingWrapper(2500 * 200, this))	// may take a while (allow 500sec)
				{
					// The base backup runs inside the using block, so GnuPG stays blocked for the
					// whole copy and is released when the wrapper is disposed, even if the base
					// call throws.
					base.BgWorkerBackupBackup_DoWork(sender, e);
				}
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex);
			}
		}

		#region IGnuPGBlocking Member

		/// <summary>
		/// IGnuPGBlocking execution
		/// </summary>
		public void BlockingStarted()
		{
			GupLogger.LogString(Strings.LGnuPGAccessBlocked, GupLogger.EGupLogType.Debug, false);
		}

		/// <summary>
		/// IGnuPGBlocking execution
		/// </summary>
		public void BlockingStoppedTimeout()
		{
			GupLogger.LogString(Strings.LGnuPGAccessBlocking, GupLogger.EGupLogType.Debug, false);

			// stop the backup, GnuPG is needed at any point of the process
			Stop();

			GupLogger.LogString(Strings.LGnuPGBackupError_TO, GupLogger.EGupLogType.Error, false);	// TO = timeout
		}

		/// <summary>
		/// IGnuPGBlocking execution
		/// </summary>
		public void BlockingStoppedNormal()
		{
			GupLogger.LogString(Strings.LGnuPGAccessFreed, GupLogger.EGupLogType.Debug, false);

			GupLogger.LogString(Strings.LGnuPGBackupComplete, GupLogger.EGupLogType.Debug, false);
		}

		#endregion
	}
}
