/*
 * Supplies the IConfigGnuPG settings that the GnuPG and queue libraries read. Values are fixed in
 * code or kept as temporary values. The static constructor sets the gpg path and hands the one
 * Instance to both libraries' Init, so initialisation happens once, the first time the class is
 * touched. Tests then call Use to switch the home dir before using the libraries. Because that
 * home dir lives in this one shared instance, every test that uses it belongs to the non-parallel
 * GnuPG configuration collection.
 */
using System;
using System.Collections.Generic;
using Belviren.GPG;
using Belviren.Tools;

namespace Tests.Gpg
{
    // The GnuPG settings the libraries read (the add-in's Config in the program), pointed at a test's gpg and home dir.
    // Initialises the GnuPG and queue libraries once; each test then sets its home dir.
    internal sealed partial class TestGpgConfig : IConfigGnuPG
    {
        private const string KeyPath = @"Software\SecurityTests";
        private const string PolicyPath = @"Software\Policies\SecurityTests";

        public static readonly TestGpgConfig Instance = new TestGpgConfig();

        static TestGpgConfig()
        {
            // The gpg path is set before either library receives the instance.
            Instance.OpenPGP_PathToExecutable.TemporaryValue = TempGpgHome.GpgPath;
            Belviren.GPG.Environment.Library.Init(new object[] { Instance });
            Belviren.GpgQueue.Environment.Library.Init(new object[] { Instance });
        }

        // points the libraries at a home dir
        public static void Use(TempGpgHome home)
        {
            // This overwrites the previous test's home and nothing resets it. A test must
            // therefore call Use before it relies on the libraries' home.
            Instance.GnuPGHomeDir.TemporaryValue = home.Dir;
        }

        /// <summary>
        /// Both helpers bind a property to the test key path and policy path under the given name.
        /// A bool defaults to false unless a value is given.
        /// </summary>
        private static BoolConfigProperty Bool(string name, bool value = false) => new BoolConfigProperty(KeyPath, PolicyPath, name, value);
        private static IntConfigProperty Int(string name, int value) => new IntConfigProperty(KeyPath, PolicyPath, name, value);

        public ExpandableStringConfigProperty GnuPGHomeDir { get; } = new ExpandableStringConfigProperty(KeyPath, PolicyPath, "GnuPGHomeDir");
        public ExpandableStringConfigProperty OpenPGP_PathToExecutable { get; } = new ExpandableStringConfigProperty(KeyPath, PolicyPath, "OpenPGP_PathToExecutable");
        public BoolConfigProperty OpenPGP_AlwaysTrustKeys { get; } = Bool("OpenPGP_AlwaysTrustKeys");
        public bool EncryptToMyself => false;
        public string DefaultKey => string.Empty;
        /// <summary>
        /// 30 * 1000 gives a default of 30000.
        /// </summary>
        public IntConfigProperty GPGTimeout { get; } = Int("GPGTimeout", 30 * 1000);
        public BoolConfigProperty UseThreadedWriting { get; } = Bool("UseThreadedWriting");
        public BoolConfigProperty GpgInteruptAllowed { get; } = Bool("GpgInteruptAllowed");
        public BoolConfigProperty GpgUseBlockingWait { get; } = Bool("GpgUseBlockingWait");

        public string GnuPGComment => string.Empty;
        /// <summary>
        /// This and UseAsyncronDecryption are the only bool settings here that default to true.
        /// </summary>
        public BoolConfigProperty UseInternalPacketParser { get; } = Bool("UseInternalPacketParser", true);
        public BoolConfigProperty UseGPGFileExtension { get; } = Bool("UseGPGFileExtension");
        public BoolConfigProperty HideAttachmentFileName { get; } = Bool("HideAttachmentFileName");
        public BoolConfigProperty OpenPGP_HideGnuPGHeaders { get; } = Bool("OpenPGP_HideGnuPGHeaders");
        public BoolConfigProperty RefreshLocalKeys { get; } = Bool("RefreshLocalKeys");
        public BoolConfigProperty AutoImportKeyForVerification { get; } = Bool("AutoImportKeyForVerification");
        public BoolConfigProperty ShutdownGnuPGAgentWithgpg4o { get; } = Bool("ShutdownGnuPGAgentWithgpg4o");
        public IntConfigProperty AgentDebugLevel { get; } = Int("AgentDebugLevel", 0);
        public IntConfigProperty AgentPassphraseCachingTime { get; } = Int("AgentPassphraseCachingTime", 0);
        public BoolConfigProperty CopyGpgConfFile { get; } = Bool("CopyGpgConfFile");
        public BoolConfigProperty UseTimeoutExpirationKeyCache { get; } = Bool("UseTimeoutExpirationKeyCache");
        public BoolConfigProperty UseAsyncronDecryption { get; } = Bool("UseAsyncronDecryption", true);

        public string RegPathToKeyservers => KeyPath + @"\Keyservers";
        public string RegPathToKeyserversPolicies => PolicyPath + @"\Keyservers";
        public StringConfigProperty PreferedKeyServer { get; } = new StringConfigProperty(KeyPath, PolicyPath, "PreferedKeyServer");
        /// <summary>
        /// These two properties take no registry paths, unlike the others.
        /// </summary>
        public CustomConfigProperty<string> KeyServerForAutoImport { get; } = new CustomConfigProperty<string>();
        public CustomConfigProperty<string> KeyServerForAutoExport { get; } = new CustomConfigProperty<string>();
        public DialogResultConfigProperty ShowMissingKeyserversDialog { get; } = new DialogResultConfigProperty(KeyPath, PolicyPath, "ShowMissingKeyserversDialog");
        public StringConfigProperty Language { get; } = new StringConfigProperty(KeyPath, PolicyPath, "Language", "en-US");
        public string UriToGpg4o => string.Empty;
        /// <summary>
        /// Any known version counts as usable: the given one, or the installed gpg's version when
        /// none is given. Only a null result fails.
        /// </summary>
        public bool GnuPGVersionUsable(Version version = null) => (version ?? GnuPG.GetVersion()) != null;

        public Dictionary<string, ISaveableProperty> PropList { get; } = new Dictionary<string, ISaveableProperty>();
        /// <summary>
        /// All four configuration paths point at the same two test paths.
        /// </summary>
        public string RegPathToConfiguration => KeyPath;
        public string RegPathToConfigurationPolicies => PolicyPath;
        public string RegPathToCurrentConfig => KeyPath;
        public string RegPathToCurrentPolicies => PolicyPath;
    }
}
