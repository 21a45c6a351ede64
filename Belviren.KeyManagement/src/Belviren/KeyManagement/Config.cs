/*
 * Holds the key-management settings as saveable property objects, reading them from
 * per-application registry paths with a fixed policies path passed alongside. Each setting getter
 * fetches its object through PropHandler, keyed by registry path plus value name; the lookup is
 * keyed on mPropList, which is shared by the whole instance. Some settings are built with hooks
 * that fill in, check or trim values. Creating the instance registers FillGnuPGConfig and
 * GetCommentCallForGpg with the static GnuPG callbacks, so the wrapper pulls its executable, home
 * folder, timeout and trust settings from here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;

using Belviren.Tools;

using Belviren.GPG;

namespace Belviren.KeyManagement
{
  /// <summary>
  /// One object serves the key-management, GnuPG-wrapper, property-access and GUI interfaces, and
  /// it is reached through the static Instance.
  /// </summary>
  public class Config : IConfigKeyMgmt, IConfigGnuPGWrapper, IPropAccessor, IGuiKeyMgmt
  {
    private static IConfigKeyMgmt mInstance = null;
    private static IGuiKeyMgmt mInstanceGui = null;

    /// <summary>
    /// Cache of property objects keyed by registry path joined directly to the value name, e.g.
    /// @"Software\App\Configuration" + "GnuPGHomeDir" gives
    /// "Software\App\ConfigurationGnuPGHomeDir".
    /// </summary>
    private Dictionary<string, ISaveableProperty> mPropList = new Dictionary<string, ISaveableProperty>();
    /// <summary>
    /// Negative means not yet set; GetCommentCallForGpg sets it to 67 on first use and never
    /// changes it after.
    /// </summary>
    private int mKeyServerNoteLength = -1;

    /// <summary>
    /// Only these lowercase codes pass the Language setter.
    /// </summary>
    internal static readonly string[] supportedLanguages = { "en", "de" };

    /// <summary>
    /// Read once, when Config's static fields are initialized, so AppName must be set before Config
    /// is first used; later renames change the registry paths but not the comment line.
    /// </summary>
    private static readonly string sCommentAppName = Config.AppNameSingleton.AppName;


    /// <summary>
    /// Holds the application name that all per-application registry paths are built from.
    /// </summary>
    public class AppNameSingleton
    {
      public static string AppName
      {
        get
        {
          return Instance.mAppName;
        }

        set
        {
          // Null or empty falls back to the same placeholder the constructor sets, so AppName is
          // never empty.
          if (string.IsNullOrEmpty(value))
            value = "Undefined";

          Instance.mAppName = value;
        }
      }

      public static AppNameSingleton Instance
      {
        get
        {
          if (sInstance == null)
            sInstance = new AppNameSingleton();

          return sInstance;
        }
      }


      private AppNameSingleton()
      {
        this.mAppName = "Undefined";
      }

      private string mAppName;
      private static AppNameSingleton sInstance = null;
    }


    #region RegPathTo... Properties

    /// <summary>
    /// Rebuilt on every call from the current AppName, e.g. "Tool" gives @"Software\Tool\".
    /// </summary>
    public string RegPathToCurrentConfig
    {
      get
      {
        return @"Software\" + Config.AppNameSingleton.AppName + @"\";
      }
    }

    public string RegPathToConfiguration
    {
      get
      {
        return RegPathToCurrentConfig + "Configuration";
      }
    }
    public string RegPathToAccounts
    {
      get
      {
        return RegPathToCurrentConfig + "Accounts";
      }
    }
    public string RegPathToKeyservers
    {
      get
      {
        return RegPathToCurrentConfig + "Keyservers";
      }
    }

    /// <summary>
    /// Unlike the per-application paths, the policies root is fixed and ignores AppName.
    /// </summary>
    public string RegPathToCurrentPolicies
    {
      get
      {
        return @"Software\Policies\gpg4o\";
      }
    }

    public string RegPathToConfigurationPolicies
    {
      get
      {
        return RegPathToCurrentPolicies + "Configuration";
      }
    }
    public string RegPathToAccountsPolicies
    {
      get
      {
        return RegPathToCurrentPolicies + "Accounts";
      }
    }
    public string RegPathToKeyserversPolicies
    {
      get
      {
        return RegPathToCurrentPolicies + "Keyservers";
      }
    }



    /// <summary>
    /// Protected so callers go through Instance; registering the callbacks here means a newly
    /// created or replaced instance is what the GnuPG wrapper calls back into.
    /// </summary>
    protected Config()
    {
      InitEncryptionCallbacks();
    }
    #endregion RegPathTo... Properties

    #region Propertys
    #region LowLevel(s) PropList... Methods
    public Dictionary<string, ISaveableProperty> PropList { get { return mPropList; } }

    /// <summary>
    /// Passes defVal through to PropHandler; the getters below first call with a null default and
    /// build their configured object only when that returns null.
    /// </summary>
    T GetPropertyObject<T>(string regKey, string idKey, T defVal) where T : class, ISaveableProperty
    {
      string regPathPreset = regKey + idKey;
      return PropHandler.GetPropertyObject<T>(mPropList, regPathPreset, defVal);
    }
    /// <summary>
    /// Ordinary settings live under Configuration, with the Configuration policies path given as
    /// the second source.
    /// </summary>
    T GetPropObj<T>(string defaultKey, object preset) where T : class, ISaveableProperty
    {
      return PropHandler.GetPropObj<T>(
        PropList,
        RegPathToConfiguration, RegPathToConfigurationPolicies,
        defaultKey, preset, false);
    }
    T GetPropObjKeyserver<T>(string defaultKey, object preset) where T : class, ISaveableProperty
    {
      return PropHandler.GetPropObj<T>(
        PropList,
        RegPathToKeyservers, RegPathToKeyserversPolicies,
        defaultKey, preset, false);
    }


    #endregion LowLevel(s) PropList... Methods

    public string UriToGpg4o { get { return UrlConstants.UrlProductMainPage((string)Language); } }

    #endregion Propertys

    #region IConfig Members
    public static IGuiKeyMgmt InstanceGui { get { return Instance as IGuiKeyMgmt; } }
    /// <summary>
    /// Created lazily on first read; the setter lets another implementation replace it, and
    /// InstanceGui then casts whatever is current.
    /// </summary>
    public static IConfigKeyMgmt Instance
    {
      get
      {
        if (mInstance == null)
        {
          mInstance = new Config();
          mInstanceGui = mInstance as IGuiKeyMgmt;
        }
        return mInstance;
      }
      set
      {
        mInstance = value;
        mInstanceGui = value as IGuiKeyMgmt;
      }
    }
    #endregion IConfig Members

    #region IConfigKeyMgmt Members

    #region KeyServerConfig
    public StringConfigProperty PreferedKeyServer
    {
      get
      {
        return GetPropObjKeyserver<StringConfigProperty>("KeyServerCollection", null);
      }
    }
    /// <summary>
    /// The value is not stored by the property itself: reads, writes and the read-only state are
    /// all delegated to the KeyServerCollection singleton.
    /// </summary>
    public CustomConfigProperty<string> KeyServerForAutoImport
    {
      get
      {
        string key = "AutoImport";
        var ret = GetPropertyObject<CustomConfigProperty<string>>(RegPathToKeyservers, key, null);
        if (ret == null)
          ret = GetPropertyObject<CustomConfigProperty<string>>(
            RegPathToKeyservers, key,
            new CustomConfigProperty<string>
            {
              FuncGetIsReadOnly = delegate
              {
                return KeyServerCollection.Instance.IsReadOnly;
              },
              FuncGetValue = () => KeyServerCollection.Instance.GetAutoImportServer(),
              FuncSetValue = (val) => KeyServerCollection.Instance.SetAutoImportServer(val, true)
            }
          );

        return ret;
      }
    }
    public CustomConfigProperty<string> KeyServerForAutoExport
    {
      get
      {
        string key = "AutoExport";
        CustomConfigProperty<string> ret = GetPropertyObject<CustomConfigProperty<string>>(RegPathToKeyservers, key, null);
        if (ret == null)
          ret = GetPropertyObject<CustomConfigProperty<string>>(
            RegPathToKeyservers, key,
            new CustomConfigProperty<string>
            {
              FuncGetIsReadOnly = () => KeyServerCollection.Instance.IsReadOnly,
              FuncGetValue = () => KeyServerCollection.Instance.GetAutoExportServer(),
              FuncSetValue = (val) => KeyServerCollection.Instance.SetAutoExportServer(val, true)
            }
          );

        return ret;
      }
    }
    #endregion KeyServerConfig

    public DialogResultConfigProperty ShowMissingKeyserversDialog
    {
      get
      {
        const string CRegKeyShowMissingKeyserversDialog = "ShowMissingKeyserversDialog";
        return GetPropObj<DialogResultConfigProperty>(CRegKeyShowMissingKeyserversDialog, null);
      }
    }

    public ColumnSettingsConfigProperty KeyManagementColumnState
    {
      get
      {
        const string CRegKeyKeyManagementColumnState = "KeyManagementColumnState";
        return GetPropObj<ColumnSettingsConfigProperty>(CRegKeyKeyManagementColumnState, null);
      }
    }

    /// <summary>
    /// When the stored path is empty, the getter hook looks for a GpgEX folder under the GpgWin key
    /// in the machine registry, first in the native view and then under Wow6432Node.
    /// </summary>
    public ExpandableStringConfigProperty OpenPGP_PathToExecutable
    {
      get
      {
        const string key = "OpenPGP_PathToExecutable";

        ExpandableStringConfigProperty ret = GetPropertyObject<ExpandableStringConfigProperty>(RegPathToConfiguration, key, null);
        if (ret == null)
        {
          ret = GetPropertyObject<ExpandableStringConfigProperty>(RegPathToConfiguration, key,
            new ExpandableStringConfigProperty(RegPathToConfiguration, RegPathToConfigurationPolicies, key, null, RegistryValueKind.ExpandString)
            {
              HandleGettedValue = (string exe) =>
              {
                if (string.IsNullOrEmpty(exe))
                {
                  exe = GupRegistry.GetLocalMachineKeyVal(Path.Combine(@"Software\GpgWin\", @"GpgEX"), "") as string;
                  if (string.IsNullOrEmpty(exe))
                  {
                    exe = GupRegistry.GetLocalMachineKeyVal(Path.Combine(@"Software\Wow6432Node\GpgWin\", @"GpgEX"), "") as string;
                  }

                  if (string.IsNullOrEmpty(exe))
                    return string.Empty;

                  // gpg2.exe is preferred over GPG.exe; if neither exists, exe keeps the folder
                  // path found in the registry.
                  string test = Path.Combine(exe, @"gpg2.exe");
                  if (File.Exists(test))
                  {
                    exe = test;
                  }
                  else
                  {
                    test = Path.Combine(exe, @"GPG.exe");
                    if (File.Exists(test))
                    {
                      exe = test;
                    }
                  }

                  if (string.IsNullOrEmpty(exe))
                    return string.Empty;

                  // The write-back happens only when the setting is not read-only, so a blocked
                  // setting is resolved again on every read.
                  if (!this.OpenPGP_PathToExecutable.IsReadOnly)
                    this.OpenPGP_PathToExecutable.Value = exe;//trage ihn auch in die Config-Registry ein
                } //ende if (string.IsNullOrEmpty)

                return exe;
              }
            }
          );
        }//ende if (null == ret)

        return ret;
      }
    }
    public ExpandableStringConfigProperty GnuPGHomeDir
    {
      get
      {
        const string key = "GnuPGHomeDir";
        ExpandableStringConfigProperty ret = GetPropertyObject<ExpandableStringConfigProperty>(RegPathToConfiguration, key, null);

        if (ret == null)
        {
          ret = GetPropertyObject<ExpandableStringConfigProperty>(RegPathToConfiguration, key,
            new ExpandableStringConfigProperty(RegPathToConfiguration, RegPathToConfigurationPolicies,
              key, null, RegistryValueKind.ExpandString)
            {
              HandleSettingValue = (string val) => val.TrimEnd('\\')
            }
          );
        }

        return ret;
      }
    }

    public IntConfigProperty GPGTimeout
    {
      get
      {
        const string key = "GPGTimeout";
        // Preset of 15000, handed to the wrapper as GpgTimeout by FillGnuPGConfig.
        return GetPropObj<IntConfigProperty>(key, 15000);
      }
    }
    public BoolConfigProperty OpenPGP_AlwaysTrustKeys
    {
      get
      {
        const string key = "OpenPGP_AlwaysTrustKeys";
        return GetPropObj<BoolConfigProperty>(key, true);
      }
    }
    public IntConfigProperty InternalPassphraseCachingTime
    {
      get
      {
        const string key = "InternalPassphraseCachingTime";
        // No preset is given, unlike AgentPassphraseCachingTime, whose preset is 5.
        return GetPropObj<IntConfigProperty>(key, null);
      }
    }
    public IntConfigProperty AgentPassphraseCachingTime
    {
      get
      {
        const string key = "AgentPassphraseCachingTime";
        return GetPropObj<IntConfigProperty>(key, 5);
      }
    }
    public BoolConfigProperty MD5KeypairCheckingActive
    {
      get
      {
        const string key = "MD5KeypairCheckingActive";
        return GetPropObj<BoolConfigProperty>(key, true);
      }
    }

    public BoolConfigProperty UseTimeoutExpirationKeyCache
    {
      get
      {
        const string key = "UseTimeoutExpirationKeyCache";
        return GetPropObj<BoolConfigProperty>(key, false);
      }
    }

    public StringConfigProperty Language
    {
      get
      {
        const string key = "Language";

        StringConfigProperty ret = GetPropertyObject<StringConfigProperty>(RegPathToConfiguration, key, null);
        if (ret == null)
        {//neues Language Objekt anlegen
          ret = GetPropertyObject<StringConfigProperty>(RegPathToConfiguration, key,
            new StringConfigProperty(RegPathToConfiguration, RegPathToConfigurationPolicies, key, null, RegistryValueKind.String)
            {
              HandleSettingValue = (string val) =>
              {
                // Matching ignores case and stores the lowercase form, so "DE" is saved as "de";
                // any code not in supportedLanguages throws and nothing is stored.
                string lw = val.ToLower();
                foreach (var lang in supportedLanguages)
                {
                  if (lang == lw)
                    return lw;
                }
                throw new NotSupportedException("language key invalid");
              }
            }
          );
        }

        return ret;
      }
    }
    #endregion IConfigKeyMgmt Members

    /// <summary>
    /// Always true; both the EncryptToMyself interface member and FillGnuPGConfig take their value
    /// from here.
    /// </summary>
    internal static bool ShouldEncryptToMyself()
    {
      return true;
    }

    /// <summary>
    /// Always returns an empty string, which is passed both as DefaultKey and as the wrapper's
    /// default key.
    /// </summary>
    internal static string GetDefaultKey()
    {
      return string.Empty;
    }

    #region IConfigGnuPGWrapper Members
    bool IConfigGnuPGWrapper.EncryptToMyself
    {
      get { return ShouldEncryptToMyself(); }
    }

    string IConfigGnuPGWrapper.DefaultKey
    {
      get { return GetDefaultKey(); }
    }
    #endregion IConfigGnuPGWrapper Members

    #region IGuiKeyMgmt Members
    /// <summary>
    /// This property and the two GPG properties below always return null, so callers must cope with
    /// a missing property object.
    /// </summary>
    public BoolConfigProperty UseThreadedWriting
    {
      get
      {
        return null;
      }
    }

    public BoolConfigProperty GpgInteruptAllowed
    {
      get
      {
        return null;
      }
    }

    public BoolConfigProperty GpgUseBlockingWait
    {
      get
      {
        return null;
      }
    }


    #endregion IGuiKeyMgmt Members



    #region ICallback Members

    public void InitEncryptionCallbacks()
    {
      GnuPG.ConfigDataCallBack = new Belviren.GPG.GnuPG.ConfigDelegate(FillGnuPGConfig);
      GnuPG.GetCommentCallBack = new GnuPG.GetCommentDelegate(GetCommentCallForGpg);
    }

    /// <summary>
    /// The executable file name is always set; every other field is written only when the wrapper's
    /// IsSettingAllowed permits it. For @"C:\Gpg\bin\gpg2.exe" this gives "gpg2.exe" and, if
    /// allowed, BinDirectory @"C:\Gpg\bin". Reading OpenPGP_PathToExecutable can run the registry
    /// lookup and write-back hook. Always returns true.
    /// </summary>
    internal bool FillGnuPGConfig(ref GnuPG.GnuPGWrapperConfig gpgConfig, List<Key> keysForDecryptionMetadataExport)
    {
      gpgConfig.GpgExecutable = Path.GetFileName((string)this.OpenPGP_PathToExecutable);

      if (gpgConfig.IsSettingAllowed(GnuPG.EConfigWrapperData.BinDirectory))
        gpgConfig.BinDirectory = Path.GetDirectoryName((string)this.OpenPGP_PathToExecutable);

      if (gpgConfig.IsSettingAllowed(GnuPG.EConfigWrapperData.EncryptToMyself))
        gpgConfig.EncryptToMyself = ShouldEncryptToMyself();

      if (gpgConfig.IsSettingAllowed(GnuPG.EConfigWrapperData.GpgTimeout))
        gpgConfig.GpgTimeout = (int)this.GPGTimeout;

      if (gpgConfig.IsSettingAllowed(GnuPG.EConfigWrapperData.GpgHomeDir))
        gpgConfig.GpgHomeDir = (string)this.GnuPGHomeDir;

      if (gpgConfig.IsSettingAllowed(GnuPG.EConfigWrapperData.DefaultKey))
        gpgConfig.DefaultKey = GetDefaultKey();

      if (gpgConfig.IsSettingAllowed(GnuPG.EConfigWrapperData.AlwaysTrustKeys))
        gpgConfig.AlwaysTrustKeys = (bool)this.OpenPGP_AlwaysTrustKeys;

      return true;
    }

    /// <summary>
    /// Tries shorter texts in turn and returns the first whose length plus the fixed overhead of 2
    /// + 7 fits the 67-character limit, so a candidate may have at most 58 characters: app name
    /// with URI, app name alone, warning caption with the newline text, warning caption alone, then
    /// an empty string.
    /// </summary>
    private string GetCommentCallForGpg()
    {
      if (this.mKeyServerNoteLength < 0)
      {
        this.mKeyServerNoteLength = 67;
      }

      string newline = @"\x0d";
      // Each space in the app name becomes the four characters of the verbatim newline text, so
      // "Key Tool" (8 characters) becomes an 11-character string.
      string str_withNbsp = sCommentAppName.Replace(" ", newline);

      string str_VersionLength = str_withNbsp + " " + UriToGpg4o;
      if ((2 + 7 + str_VersionLength.Length) <= this.mKeyServerNoteLength)
        return str_VersionLength;

      string retVal = str_withNbsp;
      if ((2 + 7 + retVal.Length) <= this.mKeyServerNoteLength)
        return retVal;

      retVal = UiResources.WarningCaption() + " " + newline;
      if ((2 + 7 + retVal.Length) <= this.mKeyServerNoteLength)
        return retVal;

      retVal = UiResources.WarningCaption();
      if ((2 + 7 + retVal.Length) <= this.mKeyServerNoteLength)
        return retVal;

      return string.Empty;
    }

    #endregion ICallback Members

    #region IConfigGnuPG Members

    /// <summary>
    /// Accepts every version.
    /// </summary>
    public bool GnuPGVersionUsable(Version version)
    {
      return true;
    }
    #endregion IConfigGnuPG Members
  }
}
