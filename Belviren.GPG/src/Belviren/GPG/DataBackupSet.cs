/*
 * Holds the settings of one backup run: source folder, destination folder, files to copy,
 * retention count, interval, destination type, and application name and version. SetValid(true)
 * checks that the name, source, destination and file list are present, and logs each one that is
 * missing. DestinationFolderPath creates its folder on assignment and clears itself when the
 * folder does not exist afterwards, so a bad destination shows up as a validity failure.
 * GetSubFolderName builds a per-run folder name from the application name, user and current time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Belviren.Tools;
using Belviren.Tools.Logging;

namespace Belviren.GPG
{
	/// <summary>
	/// BakupSet Info.
	/// </summary>
	public class DataBackupSet
	{
		/// <summary>
		/// Destination type
		/// </summary>
		public enum EDestinationType
		{
			/// <summary>
			/// 0
			/// </summary>
			Folder = 0,
			/// <summary>
			/// 1
			/// </summary>
			Zip = 1
		}


		private bool valid = false;
		private string destinationFolderPath;
		private string localBackupTempFolder;
		/// <summary>
		/// Folder holding the files to back up.
		/// </summary>
		public string SourceFolder;

		private EDestinationType destinationType;
		private string appName = string.Empty;
		/// <summary>
		/// This field is separate from appName: SetAppName and GetAppName touch only the private
		/// field, never this one.
		/// </summary>
		internal string AppName = string.Empty;
		private Version appVersion = new Version();
		internal int CountToKeep;
		internal TimeSpan Interval;
		internal Dictionary<string, bool> FilesToBackup = new Dictionary<string, bool>();	// true if the file is encrypted

		public DataBackupSet()
		{
		}

		internal bool IsValid()
		{
			return valid;
		}

		internal void SetValid(bool value)
		{
			// Passing false clears validity without any checks or logging.
			if (!value)
			{
				valid = false;
				return;
			}

			// All four checks are computed before they are combined, so every missing item gets
			// its own log entry.
			bool checkAppName = !string.IsNullOrEmpty(GetAppName());
			bool checkSourceFolder = !string.IsNullOrEmpty(SourceFolder);
			bool checkDestFolder = !string.IsNullOrEmpty(DestinationFolderPath);
			bool checkFilesToBackup = FilesToBackup.Count > 0;

			valid = checkAppName
				&& checkSourceFolder
				&& checkDestFolder
				&& checkFilesToBackup
				;

			if (!valid)
			{
				if (!checkAppName)
				{
					GupLogger.LogString(Strings.StrNoDestPathSpecified, GupLogger.EGupLogType.Error, false);
				}
				if (!checkSourceFolder)
				{
					GupLogger.LogString(Strings.StrNoSourcePathSpecified, GupLogger.EGupLogType.Error, false);
				}
				if (!checkDestFolder)
				{
					GupLogger.LogString(Strings.StrNoTempPathSpecified, GupLogger.EGupLogType.Error, false);
				}
				if (!checkFilesToBackup)
				{
					GupLogger.LogString(Strings.StrNoFiles, GupLogger.EGupLogType.Error, false);
				}
			}
		}

		internal string GetAppName()
		{
			return appName;
		}

		internal void SetAppName(string name)
		{
			// A null name throws NullReferenceException here, while an empty name passes both
			// checks.
			if (name.IndexOfAny(Path.GetInvalidPathChars()) > -1)
			{
				throw new Exception("The name of the application contains invalid characters for a path.");
			}
			if (name.IndexOfAny(Path.GetInvalidFileNameChars()) > -1)
			{
				throw new Exception("The name of the application contains invalid characters for a file name.");
			}

			appName = name;
		}

		internal string GetSubFolderName()
		{
			string userName = System.Environment.UserName;

			// A user name that is empty or not usable in a file name is dropped. For example, app
			// name App and user X at 14:05 give App_user-X_GnuPG-, then the date as yyyy-MM-dd,
			// then _14-05; two calls in the same minute give the same name.
			if (string.IsNullOrEmpty(userName) || userName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
			{
				userName = string.Empty;
			}
			else
			{
				userName = "_user-" + userName + "_";
			}

			return GetAppName() + userName + "GnuPG-" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm");
		}

		internal string DestinationFolderPath
		{
			get { return destinationFolderPath; }
			set
			{
				destinationFolderPath = value;

				if (!string.IsNullOrEmpty(destinationFolderPath))
				{
					// A failure to create the folder is swallowed, and the existence check below
					// decides instead: a missing folder turns the path into an empty string, which
					// SetValid then reports.
					try
					{
						GupFileDirectory.MakeDir(destinationFolderPath);
					}
					catch
					{
					}

					if (!Directory.Exists(destinationFolderPath))
					{
						destinationFolderPath = string.Empty;
					}
				}
			}
		}

		internal GupFastLogger GetLogger()
		{
			return null;
		}

		internal string LocalBackupTempFolder
		{
			get { return localBackupTempFolder; }
			set { localBackupTempFolder = value; }
		}

		internal DataBackupSet.EDestinationType GetDestinationType()
		{
			return destinationType;
		}

		internal void SetDestinationType(DataBackupSet.EDestinationType value)
		{
			destinationType = value;
		}

		internal Version AppVersion
		{
			get { return appVersion; }
			set { appVersion = value; }
		}
	}
}
