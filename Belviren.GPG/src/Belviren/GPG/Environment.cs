/*
 * Holds the GnuPG module's configuration and hands it on to each gpg wrapper. The library host
 * calls LibraryOnInit with the application's config object. That object is stored under two
 * interfaces, and AppConfigDataCallback is installed as GnuPG's configuration callback. The
 * callback reads the stored data, so init must run before any wrapper is configured. A language
 * change updates the resource cultures and gpg's language.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.GPGWrapper;


namespace Belviren.GPG
{
	public static class Environment
	{
		/// <summary>
		/// The library object for the GnuPG module.
		/// </summary>
		public static Belviren.Tools.LibraryHost Library = new LibraryHost("GnuPG")
		{
			InitHandler = LibraryOnInit,
			LanguageChangedHandler = LangSelResourceOnLanguageChanged
		};

		#region privates


		/// <summary>
		/// Both come from the same init argument; one stays null when that object lacks the
		/// interface.
		/// </summary>
		private static IConfigGnuPG gpgConfigData;
		private static IConfigKeyRingBackup config;


		#endregion privates

		internal static void SetData(IConfigGnuPG gpgConfigData)
		{
			Environment.gpgConfigData = gpgConfigData;
		}

		internal static IConfigGnuPG Data
		{
			get { return gpgConfigData; }
		}

		internal static IPropAccessor GetAppPropAccessor()
		{
			return gpgConfigData;
		}

		internal static IConfigKeyRingBackup ConfigData
		{
			get { return config; }
		}

		internal static void SetData(IConfigKeyRingBackup config)
		{
			Environment.config = config;
		}

		/// <summary>
		/// Copies each setting only where the wrapper config allows it. The executable path is
		/// split: for example, C:\gpg\bin\gpg.exe gives directory C:\gpg\bin and file gpg.exe, and
		/// a path the split rejects leaves that value empty. Always returns true.
		/// </summary>
		private static bool AppConfigDataCallback(ref GnuPG.GnuPGWrapperConfig config, List<Key> keySelection)
		{
			if (config.IsSettingAllowed(GnuPG.EConfigWrapperData.BinDirectory))
			{
				try
				{
					config.BinDirectory = System.IO.Path.GetDirectoryName(Data.OpenPGP_PathToExecutable);
				}
				catch (Exception)
				{
					config.BinDirectory = string.Empty;
				}
				try
				{
					config.GpgExecutable = System.IO.Path.GetFileName(Data.OpenPGP_PathToExecutable);
				}
				catch (Exception)
				{
					config.GpgExecutable = string.Empty;
				}
			}

			if (config.IsSettingAllowed(GnuPG.EConfigWrapperData.EncryptToMyself))
			{
				config.EncryptToMyself = Data.EncryptToMyself;
			}
			if (config.IsSettingAllowed(GnuPG.EConfigWrapperData.GpgTimeout))
			{
				config.GpgTimeout = Data.GPGTimeout;
			}
			if (config.IsSettingAllowed(GnuPG.EConfigWrapperData.GpgHomeDir))
			{
				config.GpgHomeDir = Data.GnuPGHomeDir;
			}
			if (config.IsSettingAllowed(GnuPG.EConfigWrapperData.DefaultKey))
			{
				config.DefaultKey = Data.DefaultKey;
			}

			if (config.IsSettingAllowed(GnuPG.EConfigWrapperData.AlwaysTrustKeys))
			{
				config.AlwaysTrustKeys = Data.OpenPGP_AlwaysTrustKeys;
			}

			return true;
		}

		#region Resources Changed Handlers

		private static void LibraryOnInit(params object[] args)
		{
			LibraryHost.CheckArg(1, args);
			SetData(args[0] as IConfigGnuPG);
			SetData(args[0] as IConfigKeyRingBackup);
			// Installed after the data is stored, since the callback reads Data.
			GnuPG.ConfigDataCallBack = AppConfigDataCallback;

			PGPFile.UseInternalPacketParser = Data.UseInternalPacketParser;

		}

		private static void LangSelResourceOnLanguageChanged(object sender, LanguageArgs e)
		{
			Properties.Resources.Culture = e.CultureInfo;
			GnuPG.InitResources(true);
			StatusEvaluator.InitResources(true);
			GnuPGWrapper.GpgLanguage = e.Language;
			LibrarySwitches.SetLibCulture(e.CultureInfo);
		}

		#endregion

	}
}
