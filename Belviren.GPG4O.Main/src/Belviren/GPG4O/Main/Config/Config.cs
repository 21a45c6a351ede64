/*
 * Keeps one lazily built settings object that every crypto, GUI, queue and key-management library
 * receives at startup, and stores its values under a registry path chosen per profile. Plain
 * settings are typed property objects cached in a shared dictionary keyed by registry path plus
 * value name, each paired with a policy path and a default; some also wrap reads or writes in
 * delegates for checks, license gates or discovery. Per-account defaults are loaded once from the
 * Outlook accounts and stored subkeys into an in-memory collection, saved back per address, and
 * announced through an event. The path hangs on a static config name read when the instance is
 * built, so ResetConfig must come before the next Instance access for a new name to apply.
 */
namespace Belviren.GPG4O.Main.Config
{
	using global::Belviren.GPG;
	using global::Belviren.GPG4O.Main.Logic;
	using global::Belviren.GpgQueue;
	using global::Belviren.GUI;
	using global::Belviren.KeyManagement;
	using global::Belviren.OLCryptoEngine;
	using global::Belviren.OLCryptoEngine.ItemProcessor;
	using global::Belviren.OLCryptoEngine.SendOptionsProcessing;
	using global::Belviren.OLKernel;
	using global::Belviren.OutlookCommon;
	using global::Belviren.Tools;
	using global::Belviren.Tools.Logging;
	using global::Belviren.Tools.RegistryXML;
	using global::Microsoft.Win32;
	using global::System;
	using global::System.Collections.Generic;
	using global::System.Globalization;
	using global::System.IO;
	using global::System.Linq;
	using global::System.Reflection;
	using global::System.Threading;
	using global::System.Windows.Forms;
	using Environment = global::Belviren.GPG4O.Main.Environment;

	public partial class Config : global::Belviren.OLCryptoEngine.IConfigAccountSettings, global::Belviren.OLCryptoEngine.IConfigCryptoEngine, global::Belviren.Tools.IConfigCulture, global::Belviren.GPG.IConfigGnuPG, global::Belviren.GPG.IConfigGnuPGWrapper, global::Belviren.GPG.IConfigKeyMgmt, global::Belviren.Tools.IPropAccessor, global::Belviren.KeyManagement.IGuiKeyMgmt, global::Belviren.GPG.IConfigKeyRingBackup
	{
		/// <summary>
		/// Rebuilt from the current Language value on every read, so it follows a culture change;
		/// it also ends the longest candidate the GnuPG comment builder tries.
		/// </summary>
		public string UriToGpg4o =>
			UrlConstants.UrlProductMainPage((string)this.Language);

		public string UriToGnupgStatusList =>
			"https://lists.gnupg.org/mailman/listinfo/gnupg-users";

		/// <summary>
		/// The instance is stored before the libraries are initialised, so a library that calls
		/// back into Instance during its Init gets this same object instead of starting a second
		/// construction. Every library receives it before key management is started, and key
		/// management is given the same table string that serves as the fallback config name.
		/// </summary>
		public static Config Instance
		{
			get
			{
				if (Config.instance == null)
				{
					Config.instance = new Config();
					global::Belviren.GPG.Environment.Library.Init(new object[]
					{
						Config.instance
					});
					Environment.Library.InitCulture(Config.instance);
					global::Belviren.GPG.Environment.Library.InitCulture(Config.instance);
					global::Belviren.GUI.Environment.Library.InitCulture(Config.instance);
					global::Belviren.OLKernel.Environment.Library.InitCulture(Config.instance);
					global::Belviren.OLCryptoEngine.Environment.Library.InitCulture(Config.instance);
					global::Belviren.OutlookCommon.Environment.Library.InitCulture(Config.instance);
					global::Belviren.GpgQueue.Environment.Library.Init(new object[]
					{
						Config.instance
					});
					global::Belviren.GpgQueue.Environment.Library.InitCulture(Config.instance);
					KeyMngmt.KeyMgmtInit(StringTable.Get(951936049), Config.instance, false);
				}
				return Config.instance;
			}
		}

		public static global::Belviren.GPG.IConfigGnuPG InstanceKeyMgmt =>
			Config.Instance;

		/// <summary>
		/// Picks the config name and the registry root before any setting is read. An explicit name
		/// wins; otherwise a stored name is used; otherwise, when the different-user flag is 1, a
		/// per-profile name "alt.&lt;profile&gt;" is made and its key is seeded from a template.
		/// Any failure in these registry or Outlook calls is swallowed, and an empty result falls
		/// back to the default table name. Calling ResetConfig from the constructor is harmless
		/// because the new object is assigned to the static field only after construction returns.
		/// </summary>
		private static void InitializeSelectedConfigName(string providedConfig)
		{
			try
			{
				object curUserKeyVal = GupRegistry.GetCurUserKeyVal(StringTable.Get(951938704), StringTable.Get(951938631), RegistryValueOptions.None);
				// A value that is not an int throws on the cast, and the catch leaves the flag at
				// its previous value.
				Config.isDifferentUserFlagActivated = (curUserKeyVal != null && (int)curUserKeyVal == 1);
				if (string.IsNullOrEmpty(providedConfig))
				{
					providedConfig = (GupRegistry.GetCurUserKeyVal(StringTable.Get(951938704), StringTable.Get(951938640), RegistryValueOptions.None) as string);
				}
				if (string.IsNullOrEmpty(providedConfig) && Config.isDifferentUserFlagActivated)
				{
					// For a profile named "Outlook" this yields "alt.Outlook", which becomes both
					// the config name and the subkey under the alternate root.
					string text = "alt." + OlTools.Application.Session.CurrentProfileName;
					string text2 = StringTable.Get(951938687);
					string text3 = StringTable.Get(951938593) + text;
					// The template is copied only when the per-profile key is absent, so settings
					// already stored for that profile are never overwritten.
					if (!GupRegistry.UserKeyExists(text3, string.Empty))
					{
						GupRegistry.CopyCurUserRegistryKey(text2, text3, RegistryOptions.None);
					}
					providedConfig = text;
				}
			}
			catch
			{
			}
			if (string.IsNullOrEmpty(providedConfig))
			{
				providedConfig = StringTable.Get(951936049);
			}
			Config.ResetConfig(providedConfig);
		}

		/// <summary>
		/// Only clears the static slot; the next Instance access builds a fresh object with the new
		/// name, while references already held keep the old object and its cached properties.
		/// </summary>
		public static void ResetConfig(string configName)
		{
			Config.currentConfigName = configName;
			Config.instance = null;
		}

		/// <summary>
		/// When set to an address that has stored settings, GetAccountSettingsPrivate uses it in
		/// place of the active Outlook account; it is cleared there as soon as no settings exist
		/// for it.
		/// </summary>
		public string DifferentSenderEmail
		{
			get
			{
				return this.differentSenderEmail;
			}
			set
			{
				this.differentSenderEmail = value;
			}
		}

		/// <summary>
		/// Lock-free subscription: the compare-exchange loop retries whenever another thread
		/// changed the delegate between the read and the swap, so no handler is lost.
		/// </summary>
		public event EventHandler AccountSettingsChanged
		{
			add
			{
				EventHandler eventHandler = this.accountSettingChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.accountSettingChanged, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this.accountSettingChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.accountSettingChanged, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Looks the address up lower-cased first, then as given, because the collection holds keys
		/// in both forms. An unknown address yields options with nothing filled in. GnuPG not being
		/// ready outranks everything, and the license is checked only for an active account. Every
		/// option is tagged as coming from the GnuPG defaults provider.
		/// </summary>
		public SendOptions GetAccountSendOptions(string accountEmailaddress)
		{
			SendOptions sendOptions = new SendOptions();
			AccountSettings item;
			if (this.GetAccountSettingsCollection().TryGetValue(accountEmailaddress.ToLower(), out item) || this.GetAccountSettingsCollection().TryGetValue(accountEmailaddress, out item))
			{
				SendOptions.AccountState value = (item.IsGnupgActive ? SendOptions.AccountState.Active : SendOptions.AccountState.Inactive);
				if (!GnuPG.ReadyForUse)
				{
					value = SendOptions.AccountState.InactiveGpgNotFound;
				}
				else if (value == SendOptions.AccountState.Active && !FeatureManager.Instance.CanEncryptSign)
				{
					value = SendOptions.AccountState.InvalidLicence;
				}
				sendOptions.AccountStateOpt = new SendOptions.Option<SendOptions.AccountState>(value, SendOptions.SendOptionsProvider.GpgDefaults);
				sendOptions.EncryptOpt = new SendOptions.Option<SendOptions.Encrypt>(item.EncryptByDefault ? SendOptions.Encrypt.Enabled : SendOptions.Encrypt.Disabled, SendOptions.SendOptionsProvider.GpgDefaults);
				sendOptions.SignOpt = new SendOptions.Option<SendOptions.Sign>(item.SignByDefault ? SendOptions.Sign.Enabled : SendOptions.Sign.Disabled, SendOptions.SendOptionsProvider.GpgDefaults);
				sendOptions.PgpStyleOpt = new SendOptions.Option<SendOptions.PgpStyle>(item.PreferredPGPStyle, SendOptions.SendOptionsProvider.GpgDefaults);
				sendOptions.EncryptToMySelfOpt = new SendOptions.Option<SendOptions.EncryptToMySelf>(item.EncryptToMyself ? SendOptions.EncryptToMySelf.Enabled : SendOptions.EncryptToMySelf.Disabled, SendOptions.SendOptionsProvider.GpgDefaults);
				sendOptions.SMimeIntegrationOpt = new SendOptions.Option<SendOptions.SMimeIntegration>(item.SMimeIntegration ? SendOptions.SMimeIntegration.Active : SendOptions.SMimeIntegration.Inactive, SendOptions.SendOptionsProvider.GpgDefaults);
				// The first secret key matching the stored default key becomes the sender key;
				// when none matches, the sender key stays unset and only a debug line is logged.
				List<PrimaryKey> list = GnuPGKeyList.Instance().SecretKeys(item.DefaultKey, GnuPGKeyCacheObject.EKeyUsage.All, false);
				if (list.Count > 0)
				{
					sendOptions.SendFromPrimaryKey = list.First<PrimaryKey>();
				}
				else
				{
					GupLogger.LogString("No Default key set for account {0}", GupLogger.EGupLogType.Debug, false, false, null);
				}
			}
			return new SendOptions(sendOptions);
		}

		public void AssertAccountExists(string accountEmailaddress, string displayName)
		{
			this.CreateVirtualAccount(accountEmailaddress, displayName);
		}

		/// <summary>
		/// Resolves the account in this order: the folder of the item in an active inspector, the
		/// single account owning an explorer's current folder, the account matching the session's
		/// current user entry ID, then the first account in the session. Any exception is logged
		/// and turns into null. The caller owns the returned COM object and must release it.
		/// </summary>
		public global::Microsoft.Office.Interop.Outlook.Account ActualUsedAccount
		{
			get
			{
				using (new GupAutomaticLogger())
				{
					try
					{
						global::Microsoft.Office.Interop.Outlook.Account account = null;
						global::Microsoft.Office.Interop.Outlook.MAPIFolder mapifolder = null;
						dynamic activeWindow = null;
						dynamic obj = null;
						try
						{
							activeWindow = OlTools.Application.ActiveWindow();
							if (activeWindow is global::Microsoft.Office.Interop.Outlook.Inspector)
							{
								obj = (activeWindow as global::Microsoft.Office.Interop.Outlook.Inspector).CurrentItem;
								// Both values are dynamic, so the Parent access is bound at
								// runtime and fails with an exception, caught below, if the
								// current item has no such member.
								mapifolder = obj.Parent;
								account = GupAccountsHelper.GetAccountForFolder(mapifolder);
							}
							else if (activeWindow is global::Microsoft.Office.Interop.Outlook.Explorer)
							{
								mapifolder = (activeWindow as global::Microsoft.Office.Interop.Outlook.Explorer).CurrentFolder;
								global::Microsoft.Office.Interop.Outlook.Account uniqueAccountForFolder = GupAccountsHelper.GetUniqueAccountForFolder(mapifolder);
								if (uniqueAccountForFolder != null)
								{
									return uniqueAccountForFolder;
								}
							}
						}
						finally
						{
							// The finally runs on the early return above as well, so the window,
							// folder and item are released on every path; only the account itself
							// is handed out.
							GupCom.ReleaseComObject(mapifolder);
							GupCom.ReleaseComObject(activeWindow);
							GupCom.ReleaseComObject(obj);
						}
						if (account != null)
						{
							return account;
						}
						global::Microsoft.Office.Interop.Outlook.NameSpace session = null;
						global::Microsoft.Office.Interop.Outlook.Recipient currentUser = null;
						global::Microsoft.Office.Interop.Outlook.Accounts accounts = null;
						try
						{
							session = OlTools.Application.Session;
							currentUser = session.CurrentUser;
							if (currentUser != null)
							{
								string entryID = currentUser.EntryID;
								if (!string.IsNullOrEmpty(entryID))
								{
									account = GupAccountsHelper.FindAccountForEntryID(entryID);
								}
								if (account != null)
								{
									return account;
								}
							}
							accounts = session.Accounts;
							if (accounts.Count > 0)
							{
								// Outlook COM collections start at 1, so this is the first
								// configured account.
								return accounts[1];
							}
						}
						finally
						{
							GupCom.ReleaseComObject(session);
							GupCom.ReleaseComObject(currentUser);
							GupCom.ReleaseComObject(accounts);
						}
						return null;
					}
					catch (Exception ex)
					{
						GupLogger.LogException(ex, true, false);
						return null;
					}
				}
			}
		}

		/// <summary>
		/// Built once and cached until SetPersonalKeyRing replaces it; ReloadAccountSettings does
		/// not clear it. Only accounts that are active and have a default key add entries, taken
		/// from the public keys usable for encrypting and signing. The duplicate check looks only
		/// at the first key of each lookup, but the whole list is appended.
		/// </summary>
		internal List<PrimaryKey> GetPersonalKeyRing()
		{
			if (this.personalKeys == null)
			{
				Dictionary<string, AccountSettings> accountSettingsCollection = Config.Instance.GetAccountSettingsCollection();
				this.personalKeys = new List<PrimaryKey>();
				foreach (KeyValuePair<string, AccountSettings> keyValuePair in accountSettingsCollection)
				{
					if (keyValuePair.Value.DefaultKey != null && keyValuePair.Value.IsGnupgActive)
					{
						List<PrimaryKey> list = GnuPGKeyList.Instance().PublicKeys(keyValuePair.Value.DefaultKey, GnuPGKeyCacheObject.EKeyUsage.Encryption | GnuPGKeyCacheObject.EKeyUsage.Sign, false);
						if (list != null && list.Count > 0 && !this.personalKeys.Contains(list[0]))
						{
							this.personalKeys.AddRange(list);
						}
					}
				}
			}
			return this.personalKeys;
		}

		internal void SetPersonalKeyRing(List<PrimaryKey> keysRing)
		{
			this.personalKeys = keysRing;
		}

		/// <summary>
		/// Decides which address to use. A sender override with no stored settings is cleared
		/// first. The override is used only when it is set and either an account was passed or
		/// fallback is off; otherwise the passed account, or the active one when none was passed,
		/// supplies the address. With a null account and fallback on, the active account therefore
		/// always wins, and null comes back when none can be found.
		/// </summary>
		private global::Belviren.OLCryptoEngine.AccountSettingsMapper GetAccountSettingsPrivate(global::Microsoft.Office.Interop.Outlook.Account account, bool useActiveAccountFallback)
		{
			AccountSettingsMapper accountSettings;
			using (GupAutomaticLogger gupAutomaticLogger = new GupAutomaticLogger("Config.GetAccountSettings()"))
			{
				bool releaseAccount = false;
				try
				{
					string text = this.DifferentSenderEmail;
					if (!string.IsNullOrEmpty(text) && this.GetAccountSettings(text) == null)
					{
						this.DifferentSenderEmail = string.Empty;
					}
					if (string.IsNullOrEmpty(this.DifferentSenderEmail) || (account == null && useActiveAccountFallback))
					{
						if (account == null)
						{
							releaseAccount = true;
							account = this.ActualUsedAccount;
						}
						if (account == null)
						{
							return null;
						}
						text = GupAccountsHelper.GetEmailFromAccount(account);
					}
					accountSettings = this.GetAccountSettings(text);
				}
				finally
				{
					// Only an account this method fetched itself is released; one passed in stays
					// owned by the caller.
					if (releaseAccount)
					{
						GupCom.ReleaseComObject(account);
					}
				}
			}
			return accountSettings;
		}

		/// <summary>
		/// Returns a new mapper around the stored settings object, trying the lower-cased key first
		/// and then the exact one; an empty or unknown address gives null.
		/// </summary>
		public AccountSettingsMapper GetAccountSettings(string accountEmailAddress)
		{
			using (new GupAutomaticLogger(StringTable.Get(951938903)))
			{
				if (string.IsNullOrEmpty(accountEmailAddress))
				{
					return null;
				}
				AccountSettingsMapper result = new AccountSettingsMapper();
				if (this.GetAccountSettingsCollection().TryGetValue(accountEmailAddress.ToLower(), out result.Settings))
				{
					return result;
				}
				if (this.GetAccountSettingsCollection().TryGetValue(accountEmailAddress, out result.Settings))
				{
					return result;
				}
			}
			return null;
		}

		internal void SetAccountSettingsCollection(Dictionary<string, AccountSettings> coll)
		{
			this.accountSettings = coll;
		}

		/// <summary>
		/// Dropping the cache makes the next GetAccountSettingsCollection call rebuild it from
		/// Outlook and the registry, so unsaved changes held in memory are lost.
		/// </summary>
		public void ReloadAccountSettings()
		{
			this.SetAccountSettingsCollection(null);
		}

		/// <summary>
		/// Replaces every entry whose stored address matches case-insensitively, which covers both
		/// the address key and the display-name key that point to one account. Keys are gathered
		/// first because assigning through the dictionary while enumerating it throws. Nothing is
		/// written to the registry here.
		/// </summary>
		public void UpdateAccount(string emailAddr, AccountSettings acc)
		{
			emailAddr = emailAddr.ToLower();
			List<string> list = new List<string>();
			foreach (KeyValuePair<string, AccountSettings> keyValuePair in this.GetAccountSettingsCollection())
			{
				string text = keyValuePair.Value.AccountEmailAddress.ToLower();
				if (emailAddr == text)
				{
					list.Add(keyValuePair.Key);
				}
			}
			foreach (string key in list)
			{
				this.GetAccountSettingsCollection()[key] = acc;
			}
		}

		/// <summary>
		/// Saving comes before the optional reload; reversed, the cache would be rebuilt from the
		/// registry and the edits would be lost. Handlers receive null event arguments.
		/// </summary>
		internal void NotifyOnAccountSettingsChanged(bool reloadAccountSettings)
		{
			this.SaveAccountSettingsCollection();
			if (reloadAccountSettings)
			{
				this.ReloadAccountSettings();
			}
			// Copying the delegate to a local keeps a concurrent unsubscribe from leaving it null
			// between the check and the call.
			EventHandler eventHandler = this.accountSettingChanged;
			if (eventHandler != null)
			{
				eventHandler(this, null);
			}
		}

		/// <summary>
		/// Matches when either id ends with the other, ignoring case, so a short id matches a full
		/// fingerprint: "0123456789ABCDEF" matches a stored "89abcdef". The first match in
		/// dictionary order wins; an empty id gives null.
		/// </summary>
		public AccountSettings FindAccountSettingsByKey(string keyId, bool onlyActiveAcc = false)
		{
			if (!string.IsNullOrEmpty(keyId))
			{
				foreach (KeyValuePair<string, AccountSettings> keyValuePair in this.GetAccountSettingsCollection())
				{
					AccountSettings value = keyValuePair.Value;
					if (value != null && (!onlyActiveAcc || value.IsGnupgActive))
					{
						if (!string.IsNullOrEmpty(value.DefaultKey))
						{
							if (keyId.ToLower().EndsWith(value.DefaultKey.ToLower()) || value.DefaultKey.ToLower().EndsWith(keyId.ToLower()))
							{
								return value;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Like the other one-line properties below, this resolves through GetPropObj against the
		/// Settings path and its policy path, passing the second argument as the default value.
		/// </summary>
		public BoolConfigProperty ExSignatureCheck =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951938915), true) as BoolConfigProperty;

		public BoolConfigProperty SupportGpgOl =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951938940), true) as BoolConfigProperty;

		/// <summary>
		/// The resource key is a table format string filled with the enum member name, looked up in
		/// the configured language. A bad culture name or lookup failure is swallowed, and a
		/// missing text is logged and returned as null or empty.
		/// </summary>
		public string GetCryptoErrorString(ECryptoProcessorError cryptoError)
		{
			string text = null;
			string key = string.Format(StringTable.Get(951938825), cryptoError.ToString());
			try
			{
				CultureInfo culture = CultureInfo.CreateSpecificCulture(this.Language.Value);
				text = AppResources.GetResourceManager().GetString(key, culture);
			}
			catch
			{
			}
			if (string.IsNullOrEmpty(text))
			{
				Environment.Library.LogGroup(string.Format("Could not get error-description for error {0}", key));
			}
			return text;
		}

		public event LanguageChangedHandler LanguageChanged
		{
			add
			{
				LanguageChangedHandler languageChangedHandler = this.languageChanged;
				LanguageChangedHandler languageChangedHandler2;
				do
				{
					languageChangedHandler2 = languageChangedHandler;
					LanguageChangedHandler value2 = (LanguageChangedHandler)Delegate.Combine(languageChangedHandler2, value);
					languageChangedHandler = Interlocked.CompareExchange<LanguageChangedHandler>(ref this.languageChanged, value2, languageChangedHandler2);
				}
				while ((object)languageChangedHandler != languageChangedHandler2);
			}
			remove
			{
				LanguageChangedHandler languageChangedHandler = this.languageChanged;
				LanguageChangedHandler languageChangedHandler2;
				do
				{
					languageChangedHandler2 = languageChangedHandler;
					LanguageChangedHandler value2 = (LanguageChangedHandler)Delegate.Remove(languageChangedHandler2, value);
					languageChangedHandler = Interlocked.CompareExchange<LanguageChangedHandler>(ref this.languageChanged, value2, languageChangedHandler2);
				}
				while ((object)languageChangedHandler != languageChangedHandler2);
			}
		}

		/// <summary>
		/// Probes the cache with no default first; only on a miss does it build the property with
		/// its delegates and register it by calling GetPropObj again with that object. The setter
		/// stores the SupportedLanguages entry that matches the value regardless of case and
		/// rejects any other value with NotSupportedException, and the getter passes the stored
		/// value through CorrectConfigLanguage.
		/// </summary>
		public StringConfigProperty Language
		{
			get
			{
				string name = "LanguageIsoCode";
				StringConfigProperty stringConfigProperty = this.GetPropObj<StringConfigProperty>(this.RegPathToConfiguration, name, null) as StringConfigProperty;
				if (stringConfigProperty == null)
				{
					StringConfigProperty defaultProp = new StringConfigProperty(this.RegPathToConfiguration, this.RegPathToConfigurationPolicies, name, null, Microsoft.Win32.RegistryValueKind.String)
					{
						HandleSettingValue = delegate (string a)
						{
							foreach (string supportedLanguage in Config.SupportedLanguages)
							{
								if (string.Equals(supportedLanguage, a, StringComparison.OrdinalIgnoreCase))
								{
									return supportedLanguage;
								}
							}
							throw new NotSupportedException(StringTable.Get(951938404));
						},
						HandleGettedValue = new Func<string, string>(this.CorrectConfigLanguage)
					};
					stringConfigProperty = (this.GetPropObj<StringConfigProperty>(this.RegPathToConfiguration, name, defaultProp) as StringConfigProperty);
				}
				return stringConfigProperty;
			}
		}

		/// <summary>
		/// Tries the requested name first, then each supported language in turn. An empty name or
		/// "system" means the installed UI culture, and a name CultureInfo rejects is skipped by
		/// the catch. A culture is accepted when its name equals a supported entry, and the ref
		/// argument is set to that entry. For "fr-FR" the first pass finds no match, the next tries
		/// "en-US" and returns it. When nothing matches, the first supported language is written
		/// back and null returned.
		/// </summary>
		private CultureInfo GetCurrentCulture(ref string language)
		{
			string[] supportedLanguages = Config.SupportedLanguages;
			string name = language;
			for (int i = 0; i <= supportedLanguages.Length; i++)
			{
				try
				{
					CultureInfo cultureInfo = null;
					if (string.IsNullOrEmpty(name) || name.ToLower() == "system")
					{
						cultureInfo = CultureInfo.InstalledUICulture;
					}
					if (cultureInfo == null)
					{
						cultureInfo = new CultureInfo(name);
					}
					for (int j = 0; j < supportedLanguages.Length; j++)
					{
						if (supportedLanguages[j] == cultureInfo.Name || supportedLanguages[j] == cultureInfo.TwoLetterISOLanguageName.ToLower())
						{
							language = supportedLanguages[j];
							return cultureInfo;
						}
					}
				}
				catch
				{
				}
				// Stops after the last candidate so the next line never indexes past the end of
				// the array.
				if (i >= supportedLanguages.Length)
				{
					break;
				}
				name = supportedLanguages[i];
			}
			language = supportedLanguages[0];
			return null;
		}

		/// <summary>
		/// Defaults to the stored language, normalises it, and writes it back only when it differs.
		/// The new culture is applied to the calling thread and the shared resources before
		/// listeners are told. It returns false when no culture resolves or a step throws, and then
		/// neither the thread nor the setting changes.
		/// </summary>
		public bool ChangeCulture(string language = null)
		{
			string storedLanguage = (string)Config.Instance.Language;
			if (string.IsNullOrEmpty(language))
			{
				language = storedLanguage;
			}
			try
			{
				CultureInfo currentCulture = this.GetCurrentCulture(ref language);
				if (currentCulture != null)
				{
					if (storedLanguage == null || storedLanguage != language)
					{
						Config.Instance.Language.Value = language;
					}
					Thread.CurrentThread.CurrentCulture = currentCulture;
					Thread.CurrentThread.CurrentUICulture = currentCulture;
					AppResources.ApplyCulture(currentCulture);
					LanguageChangedHandler languageChangedHandler = this.languageChanged;
					if (languageChangedHandler != null)
					{
						languageChangedHandler(this, new LanguageArgs(currentCulture, language));
					}
					return true;
				}
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex, true, false);
			}
			return false;
		}

		/// <summary>
		/// Only an exact "de-DE" selects the German text; every other value, including null, gives
		/// the English one.
		/// </summary>
		public string AutoLanguage(string enStr, string deStr)
		{
			if ((string)this.Language == "de-DE")
			{
				return deStr;
			}
			return enStr;
		}

		/// <summary>
		/// A missing registry value becomes -1.
		/// </summary>
		internal int loadVisibleInfoNum()
		{
			int? num = (int?)GupRegistry.GetCurUserKeyVal(this.RegPathToConfiguration, StringTable.Get(951937245), RegistryValueOptions.None);
			if (num == null)
			{
				num = new int?(-1);
			}
			return num.Value;
		}

		/// <summary>
		/// Only entries keyed by a valid e-mail address are written, which skips the duplicate
		/// display-name keys. Each is saved under the lower-cased address stored in the settings,
		/// not under its dictionary key.
		/// </summary>
		internal void SaveAccountSettingsCollection()
		{
			using (new GupAutomaticLogger("Config.SaveAccountSettingsCollection()"))
			{
				foreach (KeyValuePair<string, AccountSettings> keyValuePair in this.GetAccountSettingsCollection())
				{
					if (GupString.IsValidEmail(keyValuePair.Key))
					{
						string text = keyValuePair.Value.AccountEmailAddress.ToLower();
						AccountSettings accSet = keyValuePair.Value;
						this.SaveAccountSettings(text, accSet);
					}
				}
			}
		}

		/// <summary>
		/// Overwrites an existing key; an empty key or null settings insert nothing and return
		/// false, which callers use to skip the display-name insert.
		/// </summary>
		private bool AccCollInsertProperty(Dictionary<string, AccountSettings> accCollection, string accountEmailAddress, AccountSettings accountSettings)
		{
			if (!string.IsNullOrEmpty(accountEmailAddress) && accountSettings != null)
			{
				accCollection[accountEmailAddress] = accountSettings;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Lazily loaded and kept until SetAccountSettingsCollection or ReloadAccountSettings sets
		/// it back to null.
		/// </summary>
		internal Dictionary<string, AccountSettings> GetAccountSettingsCollection()
		{
			if (this.accountSettings == null)
			{
				this.accountSettings = this.LoadAccountSettingsCollection();
			}
			return this.accountSettings;
		}

		/// <summary>
		/// First writes a settings subkey for every send-from address in the profile, then lists
		/// the stored subkeys. Each Outlook account is loaded and inserted under its address and
		/// its display name, and its subkey is struck from the list. Leftover subkeys that still
		/// match a send-from address are loaded without an account. Failures are logged per item or
		/// overall, and a partial but never null dictionary is returned.
		/// </summary>
		private Dictionary<string, AccountSettings> LoadAccountSettingsCollection()
		{
			Dictionary<string, AccountSettings> result;
			using (new GupAutomaticLogger("Config.LoadAccountSettingsCollection()"))
			{
				global::Microsoft.Office.Interop.Outlook.NameSpace session = null;
				global::Microsoft.Office.Interop.Outlook.Accounts accounts = null;
				Dictionary<string, AccountSettings> dictionary = new Dictionary<string, AccountSettings>();
				try
				{
					session = OlTools.Application.Session;
					// Maps each send-from address to the display name used for it, as the calls
					// below show.
					Dictionary<string, string> dictionary2 = GupProfileHelper.GetSendFromEmails(session.CurrentProfileName);
					foreach (KeyValuePair<string, string> keyValuePair in dictionary2)
					{
						try
						{
							this.AssertAccountExists(keyValuePair.Key.ToLower(), keyValuePair.Value);
						}
						catch (Exception aEx)
						{
							GupLogger.LogString("AccountEmailAddress: " + keyValuePair.Key, GupLogger.EGupLogType.Debug, false, false, null);
							GupLogger.LogException(aEx, true, false);
						}
					}
					List<string> list = new List<string>();
					try
					{
						RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this.RegPathToAccounts, false);
						if (registryKey != null)
						{
							list = new List<string>(registryKey.GetSubKeyNames());
						}
					}
					catch (Exception aEx2)
					{
						GupLogger.LogException(aEx2, true, false);
					}
					accounts = session.Accounts;
					// The index starts at 1 because Outlook collections are 1-based; each account
					// is released in the finally even when loading it throws.
					for (int i = 1; i <= accounts.Count; i++)
					{
						global::Microsoft.Office.Interop.Outlook.Account account = null;
						try
						{
							account = accounts[i];
							string emailFromAccount = GupAccountsHelper.GetEmailFromAccount(account);
							if (!string.IsNullOrEmpty(emailFromAccount))
							{
								AccountSettings val = this.LoadAccountSettingsOfOutlookAccount(account);
								if (this.AccCollInsertProperty(dictionary, emailFromAccount, val))
								{
									this.AccCollInsertProperty(dictionary, val.DisplayName, val);
									list.Remove(emailFromAccount);
								}
							}
						}
						catch (Exception aEx3)
						{
							GupLogger.LogException(aEx3, true, false);
						}
						finally
						{
							GupCom.ReleaseComObject(account);
						}
					}
					foreach (string text2 in list)
					{
						try
						{
							// A stored subkey with no matching send-from address is left out, so
							// accounts removed from the profile do not reappear.
							if (dictionary2.ContainsKey(text2))
							{
								AccountSettings val2 = this.LoadAccountSettingsOfOutlookAccount(text2, null);
								this.AccCollInsertProperty(dictionary, text2, val2);
								this.AccCollInsertProperty(dictionary, dictionary2[text2], val2);
							}
						}
						catch (Exception aEx4)
						{
							GupLogger.LogException(aEx4, true, false);
						}
					}
				}
				catch (Exception aEx5)
				{
					GupLogger.LogException(aEx5, true, false);
				}
				finally
				{
					GupCom.ReleaseComObject(accounts);
					GupCom.ReleaseComObject(session);
				}
				result = dictionary;
			}
			return result;
		}

		/// <summary>
		/// Opens the account's subkey below RegPathToAccounts, creating it only when write access
		/// is asked for. An empty key or any registry error gives null.
		/// </summary>
		private RegistryKey OpenKeyForAccSettings(string key, bool writable)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}
			try
			{
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(Path.Combine(this.RegPathToAccounts, key), writable);
				if (registryKey == null & writable)
				{
					registryKey = Registry.CurrentUser.CreateSubKey(Path.Combine(this.RegPathToAccounts, key));
				}
				return registryKey;
			}
			catch
			{
			}
			return null;
		}

		private AccountSettings LoadAccountSettingsOfOutlookAccount(global::Microsoft.Office.Interop.Outlook.Account account)
		{
			string emailFromAccount = GupAccountsHelper.GetEmailFromAccount(account);
			return this.LoadAccountSettingsOfOutlookAccount(emailFromAccount, account);
		}

		/// <summary>
		/// With no stored subkey the account gets fresh settings and no default key. The Outlook
		/// account is used only for logging, with the address masked by CryptString.
		/// </summary>
		private AccountSettings LoadAccountSettingsOfOutlookAccount(string accountEmail, global::Microsoft.Office.Interop.Outlook.Account account)
		{
			RegistryKey registryKey = this.OpenKeyForAccSettings(accountEmail, false);
			if (registryKey == null)
			{
				return new AccountSettings(accountEmail, null);
			}
			string defaultKey = this.LoadDefaultKey(registryKey);
			AccountSettings accountSettings = new AccountSettings(accountEmail, defaultKey);
			this.LoadPropsToAccSettings(registryKey, accountSettings);
			GupLogger.LogString("Registry settings loaded for " + GupString.CryptString(accountEmail, 3, '*') + ":\r\n" + accountSettings + "\r\n-----END-----", GupLogger.EGupLogType.Debug, false, false, null);
			if (account == null)
			{
				GupLogger.LogString(string.Format("No Account for Email-Address {0} found!", GupString.CryptString(accountEmail, 3, '*')), GupLogger.EGupLogType.Debug, false, false, null);
			}
			else
			{
				GupLogger.LogString(string.Format("Found corresponding account for email address {0}:\r\n" + "Account-Type: {1}\r\n" + "AutoDiscoverConnectionMode: {2}\r\n" + "ExchangeConnectionMode: {3}\r\n" + "ExchangeMailboxServerVersion: {4}", new object[]
				{
					GupString.CryptString(accountEmail, 3, '*'),
					account.AccountType,
					account.AutoDiscoverConnectionMode,
					account.ExchangeConnectionMode,
					account.ExchangeMailboxServerVersion
				}), GupLogger.EGupLogType.Debug, false, false, null);
			}
			return accountSettings;
		}

		/// <summary>
		/// Each value sits in its own try so one value of the wrong type cannot block the rest.
		/// Missing values mean inactive, encrypt-to-self on, encrypt off and sign off; encrypt
		/// counts any non-zero value, while active, encrypt-to-self and sign need exactly 1. An
		/// effective root policy flag overrides the stored S/MIME choice with its inverse, and any
		/// failure there means off.
		/// </summary>
		private void LoadPropsToAccSettings(RegistryKey accSettingsKey, AccountSettings accSettings)
		{
			try
			{
				bool isGnupgActive = (int)accSettingsKey.GetValue(StringTable.Get(951937511), 0) == 1;
				accSettings.IsGnupgActive = isGnupgActive;
			}
			catch
			{
			}
			try
			{
				bool encryptToMyself = (int)accSettingsKey.GetValue(StringTable.Get(951937514), 1) == 1;
				accSettings.EncryptToMyself = encryptToMyself;
			}
			catch
			{
			}
			try
			{
				int num = (int)accSettingsKey.GetValue(StringTable.Get(951937412), 0);
				accSettings.EncryptByDefault = (num != 0);
			}
			catch
			{
			}
			try
			{
				bool signByDefault = (int)accSettingsKey.GetValue(StringTable.Get(951937437), 0) == 1;
				accSettings.SignByDefault = signByDefault;
			}
			catch
			{
			}
			try
			{
				if (PolicyConfig.GetEffectiveRootPolicyFlag().HasValue())
				{
					accSettings.SMimeIntegration = !(bool)PolicyConfig.GetEffectiveRootPolicyFlag();
				}
				else
				{
					accSettings.SMimeIntegration = ((int)accSettingsKey.GetValue(StringTable.Get(951937449), 0) == 1);
				}
			}
			catch
			{
				accSettings.SMimeIntegration = false;
			}
			try
			{
				int num2 = (int)accSettingsKey.GetValue(StringTable.Get(951937346), -1);
				// Only the listed numbers are taken as a style. Otherwise the older value decides:
				// missing gives PGP/MIME, 0 gives inline, anything else PGP/MIME. A stored 7 with
				// an older value of 0 ends as inline.
				if (num2 == 2 || num2 == 20 || num2 == 40 || num2 == 10 || num2 == 60)
				{
					accSettings.PreferredPGPStyle = (SendOptions.PgpStyle)num2;
				}
				else
				{
					int num3 = (int)accSettingsKey.GetValue(StringTable.Get(951937370), -1);
					if (num3 == -1)
					{
						accSettings.PreferredPGPStyle = SendOptions.PgpStyle.PGP_MIME;
					}
					else
					{
						accSettings.PreferredPGPStyle = ((num3 != 0) ? SendOptions.PgpStyle.PGP_MIME : SendOptions.PgpStyle.PGP_InLine);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Opens the subkey for writing, creating it if needed, then writes the default key and
		/// each flag as a DWORD of 0 or 1. The style is written as its enum number, so
		/// LoadPropsToAccSettings reads it back through its list of accepted values.
		/// </summary>
		private void SaveAccountSettings(string emailAdress, AccountSettings accSet)
		{
			if (accSet == null)
			{
				throw new ArgumentNullException("accountSettings");
			}
			RegistryKey registryKey = this.OpenKeyForAccSettings(emailAdress, true);
			this.SaveDefaultKey(registryKey, accSet.DefaultKey);
			registryKey.SetValue(StringTable.Get(951937511), accSet.IsGnupgActive ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			registryKey.SetValue(StringTable.Get(951937514), accSet.EncryptToMyself ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			registryKey.SetValue(StringTable.Get(951937412), accSet.EncryptByDefault ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			registryKey.SetValue(StringTable.Get(951937437), accSet.SignByDefault ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			registryKey.SetValue(StringTable.Get(951937346), (int)accSet.PreferredPGPStyle, Microsoft.Win32.RegistryValueKind.DWord);
			registryKey.SetValue(StringTable.Get(951937449), accSet.SMimeIntegration ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			GupLogger.LogString(string.Concat(new string[]
			{
				"Saved account settings for ",
				GupString.CryptString(emailAdress, 3, '*'),
				":\r\n",
				(string)accSet,
				"\r\n-----END-----"
			}), GupLogger.EGupLogType.Debug, false, false, null);
		}

		/// <summary>
		/// A missing file raises FileNotFoundException before any parsing; the loader's result is
		/// returned.
		/// </summary>
		internal bool ImportSettingsFromXmlRegFile(string path)
		{
			if (!System.IO.File.Exists(path))
			{
				throw new FileNotFoundException();
			}
			return new xmlRegistry().loadAsXml(new xmlReader(), path);
		}

		/// <summary>
		/// Exports the fixed root key named below, not RegPathToCurrentConfig, wrapped in a
		/// REGEDIT4 element; a missing key raises an exception before the file is opened.
		/// </summary>
		internal void ExportSettingsToXmlRegFile(string path)
		{
			string text = "HKEY_CURRENT_USER\\Software\\Belviren\\gpg4o";
			if (!xmlRegistry.keyExists(text))
			{
				throw new Exception("Registry not found");
			}
			xmlWriter xmlWriter = new xmlWriter();
			xmlRegistry registry = new xmlRegistry();
			xmlWriter.open(path);
			xmlElement regeditElement = new xmlElement("REGEDIT4");
			regeditElement.write(xmlWriter, 1, false, true);
			registry.saveAsXml(xmlWriter, false, text, string.Empty);
			regeditElement.writeClosingTag(xmlWriter, -1, false, true);
			xmlWriter.close();
		}

		/// <summary>
		/// Starts from defaults, overlays whatever is already stored for the address, then writes
		/// the full set back. Existing values therefore survive, and missing ones are filled with
		/// the defaults LoadPropsToAccSettings applies. The subkey is created when it does not
		/// exist.
		/// </summary>
		public void CreateVirtualAccount(string sendFrom, string displayName)
		{
			AccountSettings accountSettings = new AccountSettings(sendFrom, string.Empty, displayName);
			RegistryKey registryKey = this.OpenKeyForAccSettings(sendFrom, false);
			if (registryKey != null)
			{
				this.LoadPropsToAccSettings(registryKey, accountSettings);
				accountSettings.DefaultKey = this.LoadDefaultKey(registryKey);
			}
			this.SaveAccountSettings(sendFrom, accountSettings);
		}

		/// <summary>
		/// Prefers the full value written by SaveDefaultKey and falls back to the short one; empty
		/// strings become null.
		/// </summary>
		private string LoadDefaultKey(RegistryKey key)
		{
			string text = key.GetValue(StringTable.Get(951937784)) as string;
			if (string.IsNullOrEmpty(text))
			{
				text = (key.GetValue(StringTable.Get(951937685)) as string);
			}
			if (string.IsNullOrEmpty(text))
			{
				text = null;
			}
			return text;
		}

		/// <summary>
		/// Stores the last eight characters in one value and the full id in the other:
		/// "0123456789ABCDEF" stores "89ABCDEF" and the full string. An empty id clears both, which
		/// LoadDefaultKey reads back as null.
		/// </summary>
		private void SaveDefaultKey(RegistryKey key, string fingerprintOrKeyID)
		{
			if (!string.IsNullOrEmpty(fingerprintOrKeyID))
			{
				key.SetValue(StringTable.Get(951937685), (fingerprintOrKeyID.Length > 8) ? fingerprintOrKeyID.Substring(fingerprintOrKeyID.Length - 8) : fingerprintOrKeyID);
				key.SetValue(StringTable.Get(951937784), fingerprintOrKeyID);
				return;
			}
			key.SetValue(StringTable.Get(951937685), string.Empty);
			key.SetValue(StringTable.Get(951937784), string.Empty);
		}

		public string GnuPGComment
		{
			get
			{
				return this.GetXmlGnuPGCommentOrSubset();
			}
		}

		[Obsolete]
		public BoolConfigProperty UseInternalPacketParser =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951937700), true) as BoolConfigProperty;

		public BoolConfigProperty UseGPGFileExtension =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951937606), null) as BoolConfigProperty;

		public BoolConfigProperty HideAttachmentFileName =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951937628), true) as BoolConfigProperty;

		public BoolConfigProperty OpenPGP_HideGnuPGHeaders =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951937663), null) as BoolConfigProperty;

		public BoolConfigProperty ShutdownGnuPGAgentWithgpg4o =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951937552), null) as BoolConfigProperty;

		public IntConfigProperty AgentDebugLevel =>
			this.GetPropObj<IntConfigProperty>(StringTable.Get(951937598), 0) as IntConfigProperty;

		public BoolConfigProperty CopyGpgConfFile =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951937992), true) as BoolConfigProperty;

		public BoolConfigProperty RefreshLocalKeys =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951938018), false) as BoolConfigProperty;

		public BoolConfigProperty AutoImportKeyForVerification
		{
			get
			{
				string name = "AutoImportKeyForVerification";
				BoolConfigProperty boolConfigProperty = this.GetPropObj<BoolConfigProperty>(this.RegPathToConfiguration, name, null) as BoolConfigProperty;
				if (boolConfigProperty == null)
				{
					BoolConfigProperty defaultProp = new BoolConfigProperty(this.RegPathToConfiguration, this.RegPathToConfigurationPolicies, name, false)
					{
						HandleGettedValue = ((bool a) => a)
					};
					boolConfigProperty = (this.GetPropObj<BoolConfigProperty>(this.RegPathToConfiguration, name, defaultProp) as BoolConfigProperty);
				}
				return boolConfigProperty;
			}
		}

		public IntConfigProperty AgentPassphraseCachingTime =>
			this.GetPropObj<IntConfigProperty>(StringTable.Get(951937944), 300) as IntConfigProperty;

		public BoolConfigProperty UseTimeoutExpirationKeyCache =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951937858), false) as BoolConfigProperty;

		public BoolConfigProperty UseAsyncronDecryption =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951937903), true) as BoolConfigProperty;

		/// <summary>
		/// The length limit comes from an Office mail setting, read once per instance; a missing
		/// value or one below -1 becomes 67. Candidates shrink in turn: base text with version and
		/// product link, base text alone, product name with version, product name, then empty. Each
		/// candidate plus the nine-character literal below must fit, so with a limit of 67 a
		/// 58-character candidate passes and a 59-character one does not. A stored -1 fits nothing,
		/// gives an empty result and is read again on every call.
		/// </summary>
		private string GetXmlGnuPGCommentOrSubset()
		{
			if (this.gnupgCommentLen < 0)
			{
				int? curUserKeyVal = GupRegistry.GetCurUserKeyVal(GupOutlookCommon.RegPath_Office_Common_MailSettings, "EmailEncryption1HeaderProperties.Size", RegistryValueOptions.None) as int?;
				if (!curUserKeyVal.HasValue || curUserKeyVal.Value < -1)
				{
					curUserKeyVal = 67;
				}
				this.gnupgCommentLen = curUserKeyVal.Value;
			}
			string text = Environment.Gpg4oVersion().ToString();
			// The placeholder taken from the string table is replaced by the running version.
			string text2 = Config.GpgCommentBaseString.Replace(StringTable.Get(951937808), text);
			string text3 = text2 + StringTable.Get(951937824) + this.UriToGpg4o;
			if ("(): gpg4o".Length + text3.Length <= this.gnupgCommentLen)
			{
				return text3;
			}
			text3 = text2;
			if ("(): gpg4o".Length + text3.Length <= this.gnupgCommentLen)
			{
				return text3;
			}
			text3 = AppResources.GetProductName() + StringTable.Get(951937846) + text;
			if ("(): gpg4o".Length + text3.Length <= this.gnupgCommentLen)
			{
				return text3;
			}
			text3 = AppResources.GetProductName();
			if ("(): gpg4o".Length + text3.Length <= this.gnupgCommentLen)
			{
				return text3;
			}
			return string.Empty;
		}

		/// <summary>
		/// Follows the active account, since the lookup passes no account and allows the fallback;
		/// it is true when no account settings are found.
		/// </summary>
		public bool EncryptToMyself
		{
			get
			{
				AccountSettingsMapper accountSettings = this.GetAccountSettingsPrivate(null, true);
				if (accountSettings == null)
				{
					return true;
				}
				return accountSettings.EncryptToMyself;
			}
		}

		/// <summary>
		/// Null when no active account or settings can be found.
		/// </summary>
		public string DefaultKey
		{
			get
			{
				AccountSettingsMapper accountSettings = this.GetAccountSettingsPrivate(null, true);
				if (accountSettings == null)
				{
					return null;
				}
				return accountSettings.DefaultKey;
			}
		}

		/// <summary>
		/// Trailing backslashes are stripped on write, so "C:\Keys\\" is stored as "C:\Keys".
		/// </summary>
		public ExpandableStringConfigProperty GnuPGHomeDir
		{
			get
			{
				string name = "GnuPGHomeDir";
				ExpandableStringConfigProperty expandableStringConfigProperty = this.GetPropObj<ExpandableStringConfigProperty>(this.RegPathToConfiguration, name, null) as ExpandableStringConfigProperty;
				if (expandableStringConfigProperty == null)
				{
					ExpandableStringConfigProperty defaultProp = new ExpandableStringConfigProperty(this.RegPathToConfiguration, this.RegPathToConfigurationPolicies, name, null, Microsoft.Win32.RegistryValueKind.ExpandString)
					{
						HandleSettingValue = ((string a) => a.TrimEnd(new char[]
						{
							'\\'
						}))
					};
					expandableStringConfigProperty = (this.GetPropObj<ExpandableStringConfigProperty>(this.RegPathToConfiguration, name, defaultProp) as ExpandableStringConfigProperty);
				}
				return expandableStringConfigProperty;
			}
		}

		/// <summary>
		/// When nothing is stored, the getter looks for an install folder in a fixed series of
		/// current-user and local-machine registry values, including the WOW6432Node ones. In that
		/// folder it tries gpg2.exe, then gpg.exe, then both again under bin. With only bin\gpg.exe
		/// under C:\GnuPG the result is C:\GnuPG\bin\gpg.exe. A hit is saved unless the property is
		/// read-only, so later reads skip the search; no hit gives an empty string.
		/// </summary>
		public ExpandableStringConfigProperty OpenPGP_PathToExecutable
		{
			get
			{
				string name = "OpenPGP_PathToExecutable";
				ExpandableStringConfigProperty expandableStringConfigProperty = this.GetPropObj<ExpandableStringConfigProperty>(this.RegPathToConfiguration, name, null) as ExpandableStringConfigProperty;
				if (expandableStringConfigProperty == null)
				{
					ExpandableStringConfigProperty defaultProp = new ExpandableStringConfigProperty(this.RegPathToConfiguration, this.RegPathToConfigurationPolicies, name, null, Microsoft.Win32.RegistryValueKind.ExpandString)
					{
						HandleGettedValue = delegate (string a)
						{
							if (string.IsNullOrEmpty(a))
							{
								a = GupRegistry.GetCurUserKeyVal(StringTable.Get(951940034), StringTable.Get(951940080), RegistryValueOptions.None) as string;
								if (string.IsNullOrEmpty(a))
								{
									a = (GupRegistry.GetLocalMachineKeyVal(StringTable.Get(951939978), StringTable.Get(951940000)) as string);
								}
								if (string.IsNullOrEmpty(a))
								{
									a = (GupRegistry.GetLocalMachineKeyVal(StringTable.Get(951940024), StringTable.Get(951940000)) as string);
								}
								if (string.IsNullOrEmpty(a))
								{
									a = (GupRegistry.GetLocalMachineKeyVal("SOFTWARE\\WOW6432Node\\GnuPG", StringTable.Get(951940000)) as string);
									if (string.IsNullOrEmpty(a))
									{
										a = (GupRegistry.GetLocalMachineKeyVal(StringTable.Get(951939964), StringTable.Get(951940000)) as string);
									}
								}
								if (string.IsNullOrEmpty(a))
								{
									a = (GupRegistry.GetCurUserKeyVal("SOFTWARE\\WOW6432Node\\GnuPG", StringTable.Get(951940000), RegistryValueOptions.None) as string);
								}
								if (string.IsNullOrEmpty(a))
								{
									return string.Empty;
								}
								string text2 = Path.Combine(a, "gpg2.exe");
								if (File.Exists(text2))
								{
									a = text2;
								}
								else
								{
									text2 = Path.Combine(a, "gpg.exe");
									if (File.Exists(text2))
									{
										a = text2;
									}
									else
									{
										a = Path.Combine(a, "bin\\");
										text2 = Path.Combine(a, "gpg2.exe");
										if (File.Exists(text2))
										{
											a = text2;
										}
										else
										{
											text2 = Path.Combine(a, "gpg.exe");
											if (File.Exists(text2))
											{
												a = text2;
											}
											else
											{
												a = null;
											}
										}
									}
								}
								if (string.IsNullOrEmpty(a))
								{
									return string.Empty;
								}
								// Reading the property here returns the object already registered
								// in the cache, so the found path is written through that same
								// object.
								if (!this.OpenPGP_PathToExecutable.IsReadOnly)
								{
									this.OpenPGP_PathToExecutable.Value = a;
								}
							}
							return a;
						}
					};
					expandableStringConfigProperty = (this.GetPropObj<ExpandableStringConfigProperty>(this.RegPathToConfiguration, name, defaultProp) as ExpandableStringConfigProperty);
				}
				return expandableStringConfigProperty;
			}
		}

		public BoolConfigProperty OpenPGP_AlwaysTrustKeys =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940338), true) as BoolConfigProperty;

		public IntConfigProperty GPGTimeout =>
			this.GetPropObj<IntConfigProperty>(StringTable.Get(951940244), 15000) as IntConfigProperty;

		public BoolConfigProperty UseThreadedWriting =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940279), true) as BoolConfigProperty;

		public BoolConfigProperty GpgInteruptAllowed =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940174), true) as BoolConfigProperty;

		public BoolConfigProperty GpgUseBlockingWait =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940197), false) as BoolConfigProperty;

		public StringConfigProperty VersionChangelogWasShown =>
			this.GetPropObj<StringConfigProperty>(StringTable.Get(951940220), string.Empty) as StringConfigProperty;

		public BoolConfigProperty DetectSoonExpiringKeypairs =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940125), true) as BoolConfigProperty;

		internal BoolConfigProperty AttachmentEncryptionWillNotWorkDisplayed()
		{
			return this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940156), null) as BoolConfigProperty;
		}

		public BoolConfigProperty ShowBuildInRibbon =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940581), null) as BoolConfigProperty;

		public IntConfigProperty SendOptionsLastViewstate =>
			this.GetPropObj<IntConfigProperty>(StringTable.Get(951940605), null) as IntConfigProperty;

		public BoolConfigProperty SendOptionsHiddenWhenAccountInactive =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940510), null) as BoolConfigProperty;

		internal BoolConfigProperty ShowImapWarningNew()
		{
			return this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940419), true) as BoolConfigProperty;
		}

		public BoolConfigProperty AllowSettingDpiContext =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940454), true) as BoolConfigProperty;

		internal BoolConfigProperty AlwaysScanForSMimeMessagesOnReadingPane()
		{
			return this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940473), true) as BoolConfigProperty;
		}

		internal BoolConfigProperty ShowWarningNameReuseIfSelfToEncryptAlsoSelected()
		{
			return this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940380), true) as BoolConfigProperty;
		}

		internal BoolConfigProperty SupportMessageLevelEncryption()
		{
			return this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940411), true) as BoolConfigProperty;
		}

		internal BoolConfigProperty ShowBuildInRibbonChangedNoticeCount()
		{
			return this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940823), false) as BoolConfigProperty;
		}

		internal StringConfigProperty SecurePdf_EncryptionAlgorithmn()
		{
			return this.GetPropObj<StringConfigProperty>(StringTable.Get(951940845), "AES") as StringConfigProperty;
		}

		internal StringConfigProperty SecurePdf_EncryptionKeyLength()
		{
			return this.GetPropObj<StringConfigProperty>(StringTable.Get(951940765), "128") as StringConfigProperty;
		}

		internal ExpandableStringConfigProperty LicensePath()
		{
			return this.GetPropObj<ExpandableStringConfigProperty>(StringTable.Get(951940673), Environment.GetLocalLicensePath()) as ExpandableStringConfigProperty;
		}

		internal BoolConfigProperty ShowPreviewModeWarnings()
		{
			return this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940697), true) as BoolConfigProperty;
		}

		public BoolConfigProperty PreviewModeActive =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940720), true) as BoolConfigProperty;

		public BoolConfigProperty MD5KeypairCheckingActive =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940616), true) as BoolConfigProperty;

		internal DialogResultConfigProperty ShowDialogWhenConvertingRfc822Header()
		{
			return this.GetPropObj<DialogResultConfigProperty>(StringTable.Get(951940649), null) as DialogResultConfigProperty;
		}

		public DialogResultConfigProperty ShowMissingPrivateKeyDialog =>
			this.GetPropObj<DialogResultConfigProperty>(StringTable.Get(951941068), null) as DialogResultConfigProperty;

		internal IntConfigProperty PieProgressTimeout()
		{
			return this.GetPropObj<IntConfigProperty>(StringTable.Get(951941098), 240) as IntConfigProperty;
		}

		internal BoolConfigProperty ShowMoreInfoForVersionCheck()
		{
			return this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940994), false) as BoolConfigProperty;
		}

		/// <summary>
		/// Stored under the key-server path and its policy path rather than the general Settings
		/// path.
		/// </summary>
		public StringConfigProperty PreferedKeyServer
		{
			get
			{
				return this.GetPropKsObj<StringConfigProperty>(StringTable.Get(951941028), null) as StringConfigProperty;
			}
		}

		/// <summary>
		/// Keeps no value of its own: reads, writes and the read-only state are all delegated to
		/// the key-server collection. The read gives an empty string when the license lacks
		/// automatic import. It is registered under the key-server path so it shows up in PropList
		/// like the stored properties.
		/// </summary>
		public CustomConfigProperty<string> KeyServerForAutoImport
		{
			get
			{
				string name = "KeyServerForAutoImport";
				CustomConfigProperty<string> customConfigProperty = this.GetPropObj<CustomConfigProperty<string>>(this.RegPathToKeyservers, name, null) as CustomConfigProperty<string>;
				if (customConfigProperty == null)
				{
					customConfigProperty = (this.GetPropObj<CustomConfigProperty<string>>(this.RegPathToKeyservers, name, new CustomConfigProperty<string>
					{
						FuncGetIsReadOnly = (() => KeyServerCollection.Instance.IsReadOnly),
						FuncGetValue = delegate ()
						{
							if (!LicenseManager.IsFeatureEnabled(LicenseManager.E_LicenseFeature.AutoImportAllowed))
							{
								return string.Empty;
							}
							return KeyServerCollection.Instance.GetAutoImportServer();
						},
						FuncSetValue = delegate (string a)
						{
							KeyServerCollection.Instance.SetAutoImportServer(a, true);
						}
					}) as CustomConfigProperty<string>);
				}
				return customConfigProperty;
			}
		}

		/// <summary>
		/// Same pattern as the import server, gated by the automatic export license feature.
		/// </summary>
		public CustomConfigProperty<string> KeyServerForAutoExport
		{
			get
			{
				string name = "KeyServerForAutoExport";
				CustomConfigProperty<string> customConfigProperty = this.GetPropObj<CustomConfigProperty<string>>(this.RegPathToKeyservers, name, null) as CustomConfigProperty<string>;
				if (customConfigProperty == null)
				{
					customConfigProperty = (this.GetPropObj<CustomConfigProperty<string>>(this.RegPathToKeyservers, name, new CustomConfigProperty<string>
					{
						FuncGetIsReadOnly = (() => KeyServerCollection.Instance.IsReadOnly),
						FuncGetValue = delegate ()
						{
							if (!LicenseManager.IsFeatureEnabled(LicenseManager.E_LicenseFeature.AutoExportAllowed))
							{
								return string.Empty;
							}
							return KeyServerCollection.Instance.GetAutoExportServer();
						},
						FuncSetValue = delegate (string a)
						{
							KeyServerCollection.Instance.SetAutoExportServer(a, true);
						}
					}) as CustomConfigProperty<string>);
				}
				return customConfigProperty;
			}
		}

		public DialogResultConfigProperty ShowMissingKeyserversDialog =>
			this.GetPropObj<DialogResultConfigProperty>(StringTable.Get(951940978), null) as DialogResultConfigProperty;

		public ColumnSettingsConfigProperty KeyManagementColumnState =>
			this.GetPropObj<ColumnSettingsConfigProperty>(StringTable.Get(951940880), null) as ColumnSettingsConfigProperty;

		/// <summary>
		/// Only a Deprecated state counts as unusable; with no version given, the installed GnuPG
		/// is asked for its version.
		/// </summary>
		public bool GnuPGVersionUsable(Version version = null)
		{
			return GnuPGVersionHelper.Instance().CheckVersion(version ?? GnuPG.GetVersion(null, null, false)) != GnuPGVersionChecker.EGnuPGVersionState.Deprecated;
		}

		public BoolConfigProperty HomeDirBackup_ShowActivationQuestion =>
			this.GetPropObj<BoolConfigProperty>(StringTable.Get(951940913), true) as BoolConfigProperty;

		/// <summary>
		/// The effective value is on only when it is stored as on, the license allows automatic
		/// home-folder backup, and the second root policy flag is not set.
		/// </summary>
		public BoolConfigProperty HomeDirBackup_Active
		{
			get
			{
				string name = "HomeDirBackup_Active";
				BoolConfigProperty boolConfigProperty = this.GetPropObj<BoolConfigProperty>(this.RegPathToConfiguration, name, null) as BoolConfigProperty;
				if (boolConfigProperty == null)
				{
					BoolConfigProperty defaultProp = new BoolConfigProperty(this.RegPathToConfiguration, this.RegPathToConfigurationPolicies, name, false)
					{
						HandleGettedValue = ((bool a) => a && LicenseManager.IsFeatureEnabled(LicenseManager.E_LicenseFeature.AutoHomedirBackupAllowed) && !(bool)PolicyConfig.GetRootPolicyFlagTwo())
					};
					boolConfigProperty = (this.GetPropObj<BoolConfigProperty>(this.RegPathToConfiguration, name, defaultProp) as BoolConfigProperty);
				}
				return boolConfigProperty;
			}
		}

		public IntConfigProperty HomeDirBackup_CountToKeep =>
			this.GetPropObj<IntConfigProperty>(StringTable.Get(951939323), 60) as IntConfigProperty;

		public IntConfigProperty HomeDirBackup_Interval =>
			this.GetPropObj<IntConfigProperty>(StringTable.Get(951939227), 1440) as IntConfigProperty;

		/// <summary>
		/// Defaults to the product backup path; trailing backslashes are stripped on write.
		/// </summary>
		public ExpandableStringConfigProperty HomeDirBackup_DestinationBaseFolder
		{
			get
			{
				string name = "HomeDirBackup_DestinationBaseFolder";
				ExpandableStringConfigProperty expandableStringConfigProperty = this.GetPropObj<ExpandableStringConfigProperty>(this.RegPathToConfiguration, name, null) as ExpandableStringConfigProperty;
				if (expandableStringConfigProperty == null)
				{
					ExpandableStringConfigProperty defaultProp = new ExpandableStringConfigProperty(this.RegPathToConfiguration, this.RegPathToConfigurationPolicies, name, Environment.GetProductBackupPath(), Microsoft.Win32.RegistryValueKind.ExpandString)
					{
						HandleSettingValue = ((string a) => a.TrimEnd(new char[]
						{
							'\\'
						}))
					};
					expandableStringConfigProperty = (this.GetPropObj<ExpandableStringConfigProperty>(this.RegPathToConfiguration, name, defaultProp) as ExpandableStringConfigProperty);
				}
				return expandableStringConfigProperty;
			}
		}

		public IntConfigProperty HomeDirBackup_Type =>
			this.GetPropObj<IntConfigProperty>(StringTable.Get(951939172), 1) as IntConfigProperty;

		/// <summary>
		/// Returns 7 for any of the four listed build tags, compared after lower-casing, and 6
		/// otherwise or when reading the tag fails.
		/// </summary>
		private static int CorrectUpdateChannelLogLevel()
		{
			try
			{
				string text = string.Empty;
				if (Environment.GetAssemblyBuildTagAttribute(ref text))
				{
					text = text.ToLower();
					if (text == StringTable.Get(951939195) || text == StringTable.Get(951939072) || text == StringTable.Get(951939094) || text == StringTable.Get(951939098))
					{
						return 7;
					}
				}
			}
			catch
			{
			}
			return 6;
		}

		internal IntConfigProperty CertificatesUploadStatsEventInDays()
		{
			return this.GetPropObj<IntConfigProperty>(StringTable.Get(951939119), 30) as IntConfigProperty;
		}

		public IntConfigProperty LogLevel
		{
			get
			{
				return this.GetPropObj<IntConfigProperty>(StringTable.Get(951939129), Config.CorrectUpdateChannelLogLevel()) as IntConfigProperty;
			}
		}

		internal BoolConfigProperty RegistryImportHasRun()
		{
			return this.GetPropObj<BoolConfigProperty>(StringTable.Get(951939528), false) as BoolConfigProperty;
		}

		/// <summary>
		/// The root depends on the different-user flag, using the same alternate root that
		/// InitializeSelectedConfigName seeds, followed by the static config name and a fixed
		/// suffix. Being built from static fields, every derived path below changes for all callers
		/// once those fields change.
		/// </summary>
		public string RegPathToCurrentConfig
		{
			get
			{
				return (Config.isDifferentUserFlagActivated ? StringTable.Get(951938593) : StringTable.Get(951938704)) + Config.currentConfigName + StringTable.Get(951939544);
			}
		}

		/// <summary>
		/// Independent of the config name, so every config shares one policy location.
		/// </summary>
		public string RegPathToCurrentPolicies
		{
			get
			{
				return StringTable.Get(951939552);
			}
		}

		public string RegPathToConfiguration
		{
			get
			{
				return this.RegPathToCurrentConfig + "\\Settings";
			}
		}

		public string RegPathToConfigurationPolicies
		{
			get
			{
				return this.RegPathToCurrentPolicies + "\\Settings";
			}
		}

		public string RegPathToAccounts
		{
			get
			{
				return this.RegPathToCurrentConfig + "\\AccountsSettings";
			}
		}

		public string RegPathToKeyservers
		{
			get
			{
				return this.RegPathToCurrentConfig + "\\Keyserver";
			}
		}

		public string RegPathToKeyserversPolicies
		{
			get
			{
				return this.RegPathToCurrentPolicies + "\\Keyserver";
			}
		}

		public Dictionary<string, ISaveableProperty> PropList
		{
			get
			{
				return this.propList;
			}
		}

		/// <summary>
		/// Compares full type names as strings.
		/// </summary>
		private static bool FilterInterfaceByName(Type objectType, object filterCriteria)
		{
			return objectType.ToString() == filterCriteria.ToString();
		}

		/// <summary>
		/// Reads every public property whose type implements the interface, matched by full name,
		/// so each one creates and registers its property object in PropList. Accessors written as
		/// methods are not properties and are listed only if called earlier. The flag is set before
		/// the loop, so a failure part-way is logged and never retried.
		/// </summary>
		private void CreatePropListIfNotExist()
		{
			try
			{
				if (this.initializedPropList)
				{
					return;
				}
				this.initializedPropList = true;
				PropertyInfo[] properties = typeof(Config).GetProperties();
				TypeFilter filter = new TypeFilter(Config.FilterInterfaceByName);
				foreach (PropertyInfo propertyInfo in properties)
				{
					if (propertyInfo.CanRead)
					{
						Type[] array = propertyInfo.PropertyType.FindInterfaces(filter, "Belviren.Tools.ISaveableProperty");
						if (array != null && array.Length != 0)
						{
							propertyInfo.GetValue(this, null);
						}
					}
				}
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex, true, false);
			}
		}

		/// <summary>
		/// Counts the dialog answers that are set to something other than None, iterating a
		/// snapshot of the keys.
		/// </summary>
		public int DialogResultProperties_Count()
		{
			int num = 0;
			this.CreatePropListIfNotExist();
			foreach (string key in this.PropList.Keys.ToList<string>())
			{
				DialogResultConfigProperty dialogResultConfigProperty = this.PropList[key] as DialogResultConfigProperty;
				if (dialogResultConfigProperty != null && dialogResultConfigProperty.Value != DialogResult.None)
				{
					num++;
				}
			}
			return num;
		}

		/// <summary>
		/// Sets every registered dialog-answer property back to None.
		/// </summary>
		public void DialogResultProperties_Reset()
		{
			this.CreatePropListIfNotExist();
			foreach (string key in this.PropList.Keys.ToList<string>())
			{
				DialogResultConfigProperty dialogResultConfigProperty = this.PropList[key] as DialogResultConfigProperty;
				if (dialogResultConfigProperty != null)
				{
					dialogResultConfigProperty.Value = DialogResult.None;
				}
			}
		}

		/// <summary>
		/// Logs in order of the combined path-and-name key and passes the inverse of logAll to each
		/// property.
		/// </summary>
		public void LogProperties(bool logAll = false)
		{
			this.CreatePropListIfNotExist();
			List<string> list = this.PropList.Keys.ToList<string>();
			list.Sort();
			foreach (string key in list)
			{
				this.PropList[key].LogProperty(!logAll);
			}
		}

		/// <summary>
		/// The cache key is the path and the name joined with no separator, so the same name under
		/// the Settings path and the key-server path gives two distinct entries.
		/// </summary>
		private T GetPropObj<T>(string aBasicRegPath, string name, T defaultProp) where T : class, ISaveableProperty
		{
			string key = aBasicRegPath + name;
			return PropHandler.GetPropertyObject<T>(this.PropList, key, defaultProp);
		}

		private T GetPropObj<T>(string name, object defaultValue) where T : class, ISaveableProperty
		{
			return PropHandler.GetPropObj<T>(this.PropList, this.RegPathToConfiguration, this.RegPathToConfigurationPolicies, name, defaultValue, false);
		}

		private T GetPropKsObj<T>(string name, object defaultValue) where T : class, ISaveableProperty
		{
			return PropHandler.GetPropObj<T>(this.PropList, this.RegPathToKeyservers, this.RegPathToKeyserversPolicies, name, defaultValue, false);
		}

		/// <summary>
		/// Built once; UpdateTag below checks only membership, and the rank numbers are not read in
		/// this class.
		/// </summary>
		private Dictionary<string, int> GetAcceptedTags()
		{
			if (this.acceptedTags == null)
			{
				this.acceptedTags = new Dictionary<string, int>();
				this.acceptedTags.Add("INTERN", int.MaxValue);
				this.acceptedTags.Add(StringTable.Get(951939195), 1);
				this.acceptedTags.Add(StringTable.Get(951939072), 2);
				this.acceptedTags.Add(StringTable.Get(951939094), 3);
				this.acceptedTags.Add(StringTable.Get(951939098), 4);
				this.acceptedTags.Add(StringTable.Get(951939332), 5);
				this.acceptedTags.Add(StringTable.Get(951939339), 6);
			}
			return this.acceptedTags;
		}

		/// <summary>
		/// An accepted build tag is returned as is, compared case-sensitively; any other tag, or
		/// none, yields the tag ranked 6.
		/// </summary>
		public string UpdateTag
		{
			get
			{
				string updateTag = string.Empty;
				Environment.GetAssemblyBuildTagAttribute(ref updateTag);
				if (this.GetAcceptedTags().ContainsKey(updateTag))
				{
					return updateTag;
				}
				return StringTable.Get(951939339);
			}
		}

		/// <summary>
		/// The non-short-circuit &amp; evaluates all three terms, so the license and update-manager
		/// checks run even when the stored value is false; the result is true only when all three
		/// are.
		/// </summary>
		public BoolConfigProperty CheckGnuPGUpdate
		{
			get
			{
				string name = "CheckGnuPGUpdate";
				BoolConfigProperty boolConfigProperty = this.GetPropObj<BoolConfigProperty>(this.RegPathToConfiguration, name, null) as BoolConfigProperty;
				if (boolConfigProperty == null)
				{
					BoolConfigProperty defaultProp = new BoolConfigProperty(this.RegPathToConfiguration, this.RegPathToConfigurationPolicies, name, true)
					{
						HandleGettedValue = delegate (bool a)
						{
							return a & LicenseManager.IsFeatureEnabled(LicenseManager.E_LicenseFeature.GnuPGUpdateAllowed) & LicenseManager.GetUpdateManager(null, false, true).IsUpdateNeeded(MainTools.GetStartTime());
						}
					};
					boolConfigProperty = (this.GetPropObj<BoolConfigProperty>(this.RegPathToConfiguration, name, defaultProp) as BoolConfigProperty);
				}
				return boolConfigProperty;
			}
		}

		public IntConfigProperty NotificationUpdateCount =>
			this.GetPropObj<IntConfigProperty>(StringTable.Get(951939382), 1) as IntConfigProperty;

		internal DateTimeConfigProperty SupressErrorBoxLastDateTime()
		{
			return this.GetPropObj<DateTimeConfigProperty>(StringTable.Get(951939784), DateTime.MinValue) as DateTimeConfigProperty;
		}

		internal BackupRecord SupressErrorBoxLastInvolvedData()
		{
			return this.GetPropObj<BackupRecord>(StringTable.Get(951939822), null) as BackupRecord;
		}

		internal IntConfigProperty SupressErrorBoxMinutes()
		{
			return this.GetPropObj<IntConfigProperty>(StringTable.Get(951939837), 20) as IntConfigProperty;
		}

		internal StringConfigProperty SupressErrorBoxVersion()
		{
			return this.GetPropObj<StringConfigProperty>(StringTable.Get(951939734), string.Empty) as StringConfigProperty;
		}

		public StringConfigProperty GpgReachingEolHintDate
		{
			get
			{
				return this.GetPropObj<StringConfigProperty>(StringTable.Get(951939754), string.Empty) as StringConfigProperty;
			}
		}

		internal DialogResultConfigProperty ShowNoGpgAgentConfFoundDialog()
		{
			return this.GetPropObj<DialogResultConfigProperty>(StringTable.Get(951939661), null) as DialogResultConfigProperty;
		}

		internal BoolConfigProperty AutomaticallyCleanupGpgKeys()
		{
			return this.GetPropObj<BoolConfigProperty>(StringTable.Get(951939695), false) as BoolConfigProperty;
		}

		internal BoolConfigProperty AdditionalBoolSetting()
		{
			return this.GetPropObj<BoolConfigProperty>(StringTable.Get(951939597), false) as BoolConfigProperty;
		}

		internal DialogResultConfigProperty ShowGpgStillRunningAtExitDialog()
		{
			return this.GetPropObj<DialogResultConfigProperty>(StringTable.Get(951939626), null) as DialogResultConfigProperty;
		}

		/// <summary>
		/// Normalises a stored language to a supported entry; an unsupported one comes back as the
		/// first supported language.
		/// </summary>
		private string CorrectConfigLanguage(string aLanguageIso)
		{
			this.GetCurrentCulture(ref aLanguageIso);
			return aLanguageIso;
		}

		/// <summary>
		/// The config name and path must be settled before AgentDebugLevel is read, because that
		/// property resolves against RegPathToConfiguration; agent logs go to a folder under the
		/// product root.
		/// </summary>
		private Config()
		{
			Config.InitializeSelectedConfigName(Config.currentConfigName);
			GnuPG.InitAgentLogging((int)this.AgentDebugLevel, Path.Combine(Environment.GetProductRootPath(), "gpgAgentLogs"));
		}

		private static Config instance;

		/// <summary>
		/// Null until set; InitializeSelectedConfigName then falls back to the stored name or the
		/// default table string.
		/// </summary>
		private static string currentConfigName;

		/// <summary>
		/// Static, so the root chosen at construction also applies to any later instance until the
		/// flag is read again.
		/// </summary>
		private static bool isDifferentUserFlagActivated;

		internal static readonly Uri uriToGpg4oDe = new Uri(UrlConstants.UrlProductMainPage("de-DE"));

		internal static readonly Uri uriToGpg4oEn = new Uri(UrlConstants.UrlProductMainPage("en-US"));

		/// <summary>
		/// The first entry is the fallback GetCurrentCulture uses when nothing else matches.
		/// </summary>
		public static readonly string[] SupportedLanguages = new string[]
		{
			"en-US",
			"de-DE"
		};

		private string differentSenderEmail;

		private EventHandler accountSettingChanged;

		/// <summary>
		/// Shared by every property getter and filled on first access, keyed by registry path plus
		/// value name.
		/// </summary>
		private Dictionary<string, ISaveableProperty> propList = new Dictionary<string, ISaveableProperty>();

		/// <summary>
		/// Null means not built yet; GetPersonalKeyRing fills it.
		/// </summary>
		private List<PrimaryKey> personalKeys;

		/// <summary>
		/// Holds each account under its address, sometimes not lower-cased, and under its display
		/// name, both pointing to one settings object; null means load on next access.
		/// </summary>
		private Dictionary<string, AccountSettings> accountSettings;

		private LanguageChangedHandler languageChanged;

		/// <summary>
		/// Contains a placeholder that GetXmlGnuPGCommentOrSubset replaces with the running
		/// version.
		/// </summary>
		private static readonly string GpgCommentBaseString = string.Concat(StringTable.Get(951938340), AppResources.GetProductName(), StringTable.Get(951938359));

		/// <summary>
		/// Below zero means the limit has not been read yet.
		/// </summary>
		private int gnupgCommentLen = -1;

		private bool initializedPropList;

		private Dictionary<string, int> acceptedTags;
	}
}
