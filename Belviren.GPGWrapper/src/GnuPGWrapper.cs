using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Threading;

using Belviren.GPGWrapper.Properties;


// Suppress CA1707: Remove the underscores from member name. 
// The UpperCamelCase is used only for readability purposes.
#pragma warning disable 1707   

namespace Belviren.GPGWrapper
{
    // GnuPGWrapper is a wrapper class for the cmdline tool gpg.exe
    public class GnuPGWrapper : IDisposable
    {
        // Delegate for setting a logging method (implmentation optional)
        public delegate void LoggingDelegate(string debugString, int logLevel, int options = 0);

        // Delegates for starting and stopping the gpgAgent.
        // When using commands which triggers the GpgAgent to ask for a passphrase, 
        // the GpgAgent will never close (maybe a bug but ...). 
        // Therefore we have to kill it by calling the StopAgentDelegate method.
        // It is recommended to kill the agent of the correct GNU gpg version.
        // When the PinentryWrapperWindow is still open, you may pass it as an argument.
        public delegate System.Diagnostics.Process DelegateStartAgent(string homeDir);
        public delegate bool DelegateStopAgent(string homeDir, System.Diagnostics.Process pinEntryProc);

        // delegates for blocking p/invoke
        private delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);

        #region Fields and Properties

        // checking for recursive calls
        private static int _recursiveWrapperCnt = 0;
        private static GnuPGWrapper _currentExecutionWrapper = null;

        // the executed gnupg process 
        private Process _process = null;

        // the object for outputhread
        private dynamic _outputThread = null;

        // the object for errorthread 
        private dynamic _errorThread = null;

        // the object for inputthread 
        private dynamic _inputThread = null;

        // used encoding
        private Encoding _usedEncoding = null;

        // the object for inputfile 
        private Stream _inputFileStream = null;

        // the object for inputfile 
        private string[] _inputStrings = null;

        // using blocking waithandles
        public bool UseBlockingkWait = false;

        // using Threadwriting in case of sendkeys and editkey
        public bool UseThreadedWriting = false;

        // suppress process timeout message (for Unittests)
        public bool SuppressTimeoutMsg = false;

        // output buffers
        private string _output;
        private Stream _outputStream;
        private Stream _outputStreamIntern;

        // passphrase for the signing key
        private string _passphrase;

        // pinentry is used for passphrase input
        public bool UsePinEntry;

        // version of the used gpg executable
        protected Version VersionUsed;

        // always private bool to handle a recursive blocking call correctly
        public bool BlockingGnuPG { get; private set; } = false;

        // true if aborted by user
        public bool UserInterrupted { get; private set; } = false;

        // returns true if a blocking wait is active
        public static bool InterruptExecute()
        {
            lock (_lockObjectCurrentExecutionWrapper)
            {
                if (_currentExecutionWrapper == null || !_currentExecutionWrapper.BlockingGnuPG)
                    return false;
                InterruptWrapperSem.Set();
                return true;
            }
        }

        // delegates for starting the gpgAgent, used to start with optional PinentryWrapperWindow options
        public DelegateStartAgent StartAgentDelegate { private get; set; }

        // delegates for killing the gpgAgent if it run in passphrasecashmode. A timed out process on going may be passed
        public DelegateStopAgent StopAgentDelegate { private get; set; }

        [DefaultValue("")]
        public static string GpgLanguage { private get; set; }

        // Last Error
        public string LastError { get; private set; } = null;

        // Gets the output of the GPG process.
        public string Output
        {
            get
            {
                if (!string.IsNullOrEmpty(_output))
                    return _output;

                if (HaveOutputStream)
                {
                    using (StreamReader reader = new StreamReader(OutputStream, _usedEncoding, true, 1024, true)) // leave the stream open: it may be the caller's
                    {
                        _output = reader.ReadToEnd();
                    }
                }
                return (_output ?? string.Empty);
            }
            private set { _output = value; }
        }

        public Stream SignedData { get; set; }

        // Gets the output stream of the GPG process.
        public Stream OutputStream
        {
            get
            {
                Stream s = _outputStream ?? _outputStreamIntern;
                try
                {
                    if (s != null)
                        s.Position = 0;
                    return s;
                }
                catch { InitOutputStream(); }
                return null;
            }
        }
        public bool HaveOutputStream { get { return (_outputStream != null) || (_outputStreamIntern != null); } }
        private void InitOutputStream(Stream outStream = null)
        {
            _output = string.Empty;
            _outputStream = outStream;
            if (_outputStreamIntern != null)
            {
                _outputStreamIntern.Dispose();
                _outputStreamIntern = null;
            }
        }
        // Gets the current status string.
        public string LastStatusString
        {
            get
            {
                if (!File.Exists(StatusFile))
                    return null;
                return File.ReadAllText(StatusFile);
            }
        }
        public string StatusFile { private get; set; }

        // When specified, the gpg command should be executed.
        [DefaultValue(Belviren.GPGWrapper.Commands.SignAndEncrypt)]
        public Commands Command { private get; set; }

        // true if öutput must be ascii armored
        public bool AsciiArmor { private get; set; }

        // possible recipients
        public IEnumerable<string> Recipients { private get; set; }

        // for signing the gpg originator must be set 
        public string Originator { private get; set; }

        // optionally specified an additional encrypto to (originator)
        public string EncryptTo { private get; set; }

        // Specifies whether it is OK to encrypt the data even if the key is not sure to belong to recipient.
        public bool AlwaysTrust { private get; set; }

        // prevents gpg from asking for user input
        public bool Batch { private get; set; }

        // prevents gpg from including the version number in ASCII armored output
        public bool HideGnuPGVersion { private get; set; }

        // Inform GnuPG about the original filename (used when encrypting small files)
        public string SetFileName { get; set; }

        // The passphrase for the signing key. Only the first line of this string is used.
        public string Passphrase
        {
            private get { return _passphrase; }
            set
            {
                _passphrase = value;
                PassphraseFileDescriptor = string.IsNullOrEmpty(_passphrase) ? null : "0";
            }
        }
        // The directory where the gpg executable is located.If not specified, the PATH will be used.
        public string BinDirectory { private get; set; }
        // The name of the GPG executable. If not specified, the default is gpg.exe
        public string GPGExecutable { private get; set; }

        // The file-descriptor number of the passphrase file to use during command processing. When set to 0, the first line on stdin is used. There also is a '-' version which leaves out the trailing newline.
        public string PassphraseFileDescriptor { private get; set; }

        public string KeyServer { private get; set; }

        private bool HaveLdapKeyServer { get { return !string.IsNullOrEmpty(KeyServer) && KeyServer.ToLower().StartsWith("ldap://"); } }
        private bool IsHexCodedString(string str) { return str.All(c => "0123456789abcdefABCDEF".Contains(c)); }
        private string ShortenKeys(string keysToShorten, int maxLen = 16)
        {
            if (!string.IsNullOrEmpty(keysToShorten))
            {
                var keys = keysToShorten.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                List<string> keysShortened = new List<string>();
                foreach (var k in keys)
                {
                    if (!string.IsNullOrEmpty(k))
                    {
                        bool doShorten = k.Length > maxLen && IsHexCodedString(k);
                        keysShortened.Add(doShorten ? k.Substring(k.Length - maxLen) : k);
                    }
                }
                return string.Join(" ", keysShortened);
            }
            return keysToShorten;
        }
        // Message signed with this signing key 
        private string _keyFilter = "";
        public string KeyFilter
        {
            private get
            {
                if (!string.IsNullOrEmpty(_keyFilter) && HaveLdapKeyServer)
                    return ShortenKeys(_keyFilter);
                return _keyFilter;
            }
            set { _keyFilter = value; }
        }
        public List<string> KeyFilterIDs { private get; set; }

        // Index of userIDs (for SetPrimaryUserId) 
        public int UserIDIndex { private get; set; }

        // Specifies the file which contains the data to sign/encrypt, or the signed file to decrypt/verify.
        public string FileName { private get; set; }

        // Specifies the file which contains the signature when verifying a signed detached file
        public string SecondFileName { private get; set; }

        // The exit code of GPG.exe after it completes execution.
        public int Exitcode { get; private set; }

        // true if ignore MdcError
        public bool IgnoreMdcError { private get; set; }

        // verbosity of the gpg output
        [DefaultValue(VerboseLevel.NoVerbose)]
        public VerboseLevel Verbose { private get; set; }

        // The Process timeout in milliseconds. 
        [DefaultValue(15 * 1000)]
        public int ProcessTimeOutMilliseconds { private get; set; }

        // Specifies a comment to be included in the cleartext signer or armored output.
        public string Comment { private get; set; }

        // Specifies the output file, when omitted stdout is used.
        public string OutputFile { private get; set; }

        // Specifies a home directory to be used
        public string HomeDir { private get; set; }

        protected bool PassphraseIsRequiredByCommand { get; private set; }

        public string VersionInfo { private get; set; }
        public bool CopyGpgConfToNewHomeDirIsActive { private get; set; } = false;
        private string _copiedGpgConfFilename = string.Empty;
        public bool NoAutoKeyLocate { private get; set; }
        public bool NoAutoKeyRetrieve { private get; set; }

        public bool EncryptWithMdc { private get; set; }

        // Specifies a charset to be used
        public string Charset { get; set; } = "utf-8";

        public bool UseExecuteSynchronisation = true;

        #endregion Fields

        #region Logging
        // Method to set a logging method (implmentation optional)
        public LoggingDelegate LoggingMethod { private get { return _loggingMethod ?? LoggingDummyMethod; } set { _loggingMethod = value; } }

        // Dummy method if none is set
        private static void LoggingDummyMethod(string s, int logLevel, int options) { }

        // logging constants
        private const int cLogLevelLogStack = 7;
        private const int cLogLevelLogFunc = 6;
        private const int cLogLevelInfo = 5;
        private const int cLogLevelDebug = 4;
        private const int cLogLevelError = 3;
        private const int cLogLevelFatal = 2;
        private const int cLogLevelAlways = 1;

        // Logging delegate 
        private LoggingDelegate _loggingMethod;
        #endregion

        #region utilities
        // Win32 API calls to discover opened pinentry windows
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern Int32 GetWindowText(IntPtr hWnd, StringBuilder lpString, Int32 nMaxCount);

        [DllImport("user32.dll")]
        private static extern bool EnumThreadWindows(int dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

        // is only used for a recursive blocking call
        protected static GnuPGWrapper CurrentExecutionWrapper
        {
            set
            {
                lock (_lockObjectCurrentExecutionWrapper)
                {
                    if (value == null)
                    {
                        if (_recursiveWrapperCnt > 0)
                            _recursiveWrapperCnt--;
                    }
                    else
                        _recursiveWrapperCnt++;

                    if (_recursiveWrapperCnt > 1)
                        return;

                    if (_currentExecutionWrapper != null)
                    {
                        _currentExecutionWrapper.BlockingGnuPG = false;
                    }

                    _currentExecutionWrapper = value;

                    if (_currentExecutionWrapper != null)
                    {
                        _currentExecutionWrapper.BlockingGnuPG = true;
                        InterruptWrapperSem.Reset();
                    }
                }
            }
        }

        // values for gpg key creation
        // changed different keytpes based on :https://infosec.mozilla.org/ compliance
        public static readonly Dictionary<string, string> GnuPG_Keygen_KeyCurves = new Dictionary<string, string> {
            { "Curve 25519" , "Ed25519" },              // Edwards-curve Digital Signature Algorithm (EdDSA)
            { "Brainpool P-512" , "brainpoolP512r1" },  // single-point scalar multiple
            { "Brainpool P-384" , "brainpoolP384r1" },  // single-point scalar multiple
            { "Brainpool P-256" , "brainpoolP256r1" },  // single-point scalar multiple
            { "NIST P-521" , "nistp521" },              // "secp521r1"
            { "NIST P-384" , "nistp384" },              // "secp384r1"
            { "NIST P-256" , "nistp256" },              // "secp256r1"
        };

        public static readonly Dictionary<string, string> GnuPG_AddKey_KeyCurves = new Dictionary<string, string> {
            { "Curve 25519" , "Curve25519" },              // Edwards-curve Digital Signature Algorithm (EdDSA)
            { "Brainpool P-512" , "brainpoolP512r1" },  // single-point scalar multiple
            { "Brainpool P-384" , "brainpoolP384r1" },  // single-point scalar multiple
            { "Brainpool P-256" , "brainpoolP256r1" },  // single-point scalar multiple
            { "NIST P-521" , "NIST P-521" },              // "secp521r1"
            { "NIST P-384" , "NIST P-384" },              // "secp384r1"
            { "NIST P-256" , "NIST P-256" },              // "secp256r1"
        };
        #endregion

        static object _lockObjectData = new object();

        // wait handle for user interrupt
        protected static readonly ManualResetEvent InterruptWrapperSem = new ManualResetEvent(false);
        static object _lockObjectCurrentExecutionWrapper = new object();
        protected static readonly object LockObjectExec = new object();

        #region constructor/destructor/dispose
        // ctor 
        protected GnuPGWrapper()
        {
            OutputFile = null;
            ProcessTimeOutMilliseconds = (15 * 1000); // 15 sec
            Command = Commands.SignAndEncrypt;
            Batch = true;
            UsePinEntry = true;
            PassphraseIsRequiredByCommand = false;
            _copiedGpgConfFilename = String.Empty;
            StartAgentDelegate = null;
            StopAgentDelegate = null;

            _inputFileStream = null;
        }

        // dtor
        ~GnuPGWrapper()
        {
            Dispose();
        }

        // deletes a file, errors are ignored
        private static void DeleteFile(string fileToDelete)
        {
            if (string.IsNullOrEmpty(fileToDelete) || !File.Exists(fileToDelete))
                return;
            try
            {
                File.Delete(fileToDelete);
            }
            catch { }
        }

        // dispose 
        virtual public void Dispose()
        {
            if (Command != Commands.AddSubKey)
            {
                DeleteFile(StatusFile);
                StatusFile = "";
            }
            DeleteFile(_copiedGpgConfFilename);
            _copiedGpgConfFilename = "";
        }
        #endregion

        #region HomeDir
        // method to extract home from versioninfo
        private string GetHomeDirFromVersionInfo()
        {
            string s = string.Empty;
            try
            {
                s = Regex.Match(VersionInfo, @"^home: (.*?)$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Groups[1].Value;
                if (!string.IsNullOrEmpty(s))
                {
                    s = s.Trim(new char[] { ' ', '\r', '\n', '\t' });
                    s = s.Replace("/", @"\");
                }
            }
            catch { }
            return s;
        }

        // method to copy gpg config file from user to new homedir
        private void CopyGpgConfToHomeDir(string newHomeDir)
        {
            try
            {
                if (!CopyGpgConfToNewHomeDirIsActive)
                    return;
                if (string.IsNullOrEmpty(newHomeDir))
                    return;
                if (!Directory.Exists(newHomeDir))
                    return;
                string gpgConfFile = Path.Combine(newHomeDir, "gpg.conf");
                if (File.Exists(gpgConfFile))
                    return;

                string oldHomeDir = GetHomeDirFromVersionInfo();
                if (string.IsNullOrEmpty(oldHomeDir))
                {
                    LoggingMethod("GnuPG: No HomeDir !!!", cLogLevelDebug);
                    return;
                }
                oldHomeDir = Path.Combine(oldHomeDir, "gpg.conf");
                if (!File.Exists(oldHomeDir))
                    return;

                try
                {
                    File.Copy(oldHomeDir, gpgConfFile);
                    _copiedGpgConfFilename = gpgConfFile;
                }
                catch { LoggingMethod("GnuPG: gpg.conf not copied to new homedir !!!", cLogLevelDebug); }
            }
            catch (Exception ex)
            {
                LoggingMethod("GnuPG: CopyConfFile Exception:: \r\n" + ex.Message, cLogLevelDebug);
            }
        }

        #endregion

        // builds the options string, the command specific options and the command parameters.
        protected virtual void BuildOptions(StringBuilder options)
        {
            options.Append("--yes "); // assume yes when overwriting

            if (!string.IsNullOrEmpty(HomeDir) && Command != Commands.Version)
            {
                // copy the gpg-home dir from the user, when a fresh home dir is created, 
                // this is mandatory when opengpgkey.list must be searched in other directory
                Directory.CreateDirectory(HomeDir);
                options.AppendFormat("--homedir {0} ", QuoteArgument(HomeDir));
                CopyGpgConfToHomeDir(HomeDir);
            }

            if (!string.IsNullOrEmpty(StatusFile))
            {
                // instruct GPG to output status information to a file. 
                options.AppendFormat("--status-file {0} ", QuoteArgument(StatusFile));
            }
            if (!string.IsNullOrEmpty(KeyServer))
            {
                // preferred keyserver URL
                options.AppendFormat("--keyserver {0} ", QuoteArguments(KeyServer));
            }
            if (Batch)
            {
                // use batch mode. NEVER use this option for interactive functions like --gen-key or --edit-key.
                options.Append("--batch ");
            }
            else
            {
                // interactive functions take their answers from --command-fd only: there is no terminal to ask on
                options.Append("--no-tty ");
            }
            if (!string.IsNullOrEmpty(Charset))
            {
                // specify charset
                options.AppendFormat("--charset {0} ", QuoteArguments(Charset));
            }
            if (AlwaysTrust)
            {
                // skip key validation and assume that used keys are always fully trusted
                options.Append("--always-trust ");
            }
            if (IgnoreMdcError)
            {
                // ignore errors in message authentication code
                options.Append("--ignore-mdc-error ");
            }
            if (EncryptWithMdc)
            {
                // Force the use of encryption with a modification detection code.
                options.Append("--force-mdc ");
            }
            if (!string.IsNullOrEmpty(SetFileName))
            {
                // set the name of a file to be able to verify the signature when encrypting small data
                options.AppendFormat("--utf8-strings --set-filename {0} ", QuoteArgument(SetFileName));
            }
            if (Command == Commands.ListPublicKeys || Command == Commands.ListSecretKeys
                || Command == Commands.ListSignatures || Command == Commands.SearchKeys)
            {
                // Usage with scripts. Use two --fingerprint to also list the fingerprints of subkeys.
                options.Append("--with-colons --fixed-list-mode ");
            }
            else if (Command == Commands.EncryptFile || Command == Commands.SignFileDetached || Command == Commands.SignAndEncryptFile)
            {
                options.Append("--no-utf8-strings ");
            }

            if (AsciiArmor)
            {
                // used Base64 encoded ascii text instead of binary
                options.Append("--armor ");

                if (!HideGnuPGVersion && !string.IsNullOrEmpty(Comment))
                {
                    // Elicits a comment will be attached to ascii armored data
                    options.AppendFormat("--comment {0} ", QuoteArgument(Comment.Replace("\r", "").Replace("\n", "")));
                }
            }
            if (!string.IsNullOrWhiteSpace(Originator))
            {
                // default key for signing
                string tmp = Command == Commands.SignKey ? "-u" : "--default-key";
                options.AppendFormat("{0} {1} ", tmp, QuoteArguments(Originator));
            }
            if (!string.IsNullOrWhiteSpace(OutputFile))
            {
                options.AppendFormat("--output {0} ", QuoteArgument(OutputFile));
            }

            //  Add logging output
            switch (Verbose)
            {
                case VerboseLevel.NoVerbose:
                    {
                        options.Append("--no-verbose ");
                        break;
                    }
                case VerboseLevel.Verbose:
                    {
                        options.Append("--verbose ");
                        break;
                    }
                case VerboseLevel.VerboseVerbose:
                    {
                        options.Append("--verbose --verbose ");
                        break;
                    }
            }
            if (!HideGnuPGVersion)
            {
                // include version string
                options.Append("--emit-version  ");
            }
            if (!string.IsNullOrEmpty(EncryptTo))
            {
                // specify alternate key encrypt to
                options.AppendFormat("--encrypt-to {0} ", QuoteArguments(EncryptTo));
            }
            if (Recipients != null && Recipients.Any())
            {
                // Encrypt the data to the private key with specific id. This option may be given multiple times
                foreach (string item in Recipients)
                {
                    options.AppendFormat("--recipient {0} ", QuoteArguments(item));
                }
            }

            // use passphrase-file for reading the passphrase for symmetric and private key encryption. 
            // PassphraseFileDescriptor ist used instead of filename
            if (!string.IsNullOrEmpty(PassphraseFileDescriptor))
            {
                // Read the passphrase from file descriptor n. Only the first line will be read from file descriptor n.
                // If the n is 0, the passphrase is read from stdin before any data.
                options.AppendFormat("--passphrase-fd {0} ", PassphraseFileDescriptor);
            }

            if (NoAutoKeyLocate)
            {
                // Disable GPG's feature to try the default keyserver when retrieving keys. This is a safer defaults when you need end-to-end encryption.
                options.Append("--no-auto-key-locate ");
            }
            if (NoAutoKeyRetrieve)
            {
                // Disable GPG's feature to try to retrieve keys based on signature packet's included URLs. This is a safer defaults when you need end-to-end encryption.
                options.Append("--no-auto-key-retrieve ");
            }
        }

        #region build command and parameters
        // quotes a single command line argument for the gpg executable
        private static string QuoteArgument(string value)
        {
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\') { backslashes++; continue; }
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            return sb.Append('"').ToString();
        }

        // quotes each whitespace separated part of a value as its own argument
        private static string QuoteArguments(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            return string.Join(" ", value.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(QuoteArgument));
        }

        protected void AddFilterToCommand(StringBuilder commandAndParams)
        {
            if (!string.IsNullOrEmpty(KeyFilter))
            {
                commandAndParams.AppendFormat(" {0} ", QuoteArgument(KeyFilter));
            }
            else if (KeyFilterIDs != null && KeyFilterIDs.Count > 0)
            {
                commandAndParams.AppendFormat(" {0} ", string.Join(" ", KeyFilterIDs.Select(QuoteArguments)));
            }
        }
        protected void AddFilesToCommand(StringBuilder commandAndParams, string fileName, string secondFileName = "")
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                commandAndParams.AppendFormat("{0} ", QuoteArgument(fileName));
            }
            if (!string.IsNullOrEmpty(secondFileName))
            {
                commandAndParams.AppendFormat("{0} ", QuoteArgument(secondFileName));
            }
        }
        protected void AddFilesToCommand(StringBuilder commandAndParams)
        {
            AddFilesToCommand(commandAndParams, FileName, SecondFileName);
        }

        // Builds the command and parameters for the GPG executable.
        protected virtual void BuildCommand(StringBuilder commandAndParams, StringBuilder options)
        {
            // Only for encryption the recipients are needed, for all other operations it's not necessary
            bool encryptionCommand = false;

            switch (Command)
            {
                case Commands.Sign:  // signs a message, allows the recipient to read the message.
                    commandAndParams.Append("--clearsign ");
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.SignFileDetached:  // creates a signature file for another file
                    commandAndParams.Append("--detach-sign ");
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.Encrypt:   // Encrypts files to with the recipients public key
                    commandAndParams.Append("--encrypt ");
                    encryptionCommand = true;
                    break;

                case Commands.EncryptFile:    // Encrypts file to file with the recipients public key
                    commandAndParams.Append("--encrypt ");
                    encryptionCommand = true;
                    break;

                case Commands.SignAndEncrypt: // Signs and encrypts a message to a specific recipient.
                    commandAndParams.Append("--sign --encrypt ");
                    encryptionCommand = true;
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.SignAndEncryptFile: // Signs and encrypts a file to a specific recipient.
                    commandAndParams.Append("--sign --encrypt ");
                    encryptionCommand = true;
                    break;

                case Commands.Decrypt:  // Decrypts a message by using the application's private key.
                    commandAndParams.Append("--decrypt ");
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.DecryptFile: // Decrypts a file by using the application's private key.
                    commandAndParams.Append("--decrypt ");
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.Verify: // Verify a signed message by using the public key.
                    commandAndParams.Append("--output - --verify ");
                    AddFilesToCommand(commandAndParams, FileName, "");
                    commandAndParams.Append(" - ");
                    break;

                case Commands.VerifyFile: // Verify a signed file by using the public key.
                    commandAndParams.AppendFormat("--verify ");
                    AddFilesToCommand(commandAndParams);
                    break;

                case Commands.GenerateKey: // Generate key
                    commandAndParams.Append("--gen-key ");
                    break;

                case Commands.ExportPublicKey: // Export public key
                    commandAndParams.Append("--export ");
                    AddFilterToCommand(commandAndParams);
                    Batch &= !(this is GnuPGWrapper21); // Version 2.1 does not accept --batch --export-secret-keys :-/
                    break;

                case Commands.ExportSecretKey: // Export secret key
                    commandAndParams.Append("--export-secret-keys ");
                    AddFilterToCommand(commandAndParams);
                    PassphraseIsRequiredByCommand = true;
                    Batch &= !(this is GnuPGWrapper21); // Version 2.1 does not accept --batch --export-secret-keys :-/
                    break;

                case Commands.ImportKeyFile:    // Import (or merge) keys
                    commandAndParams.AppendFormat("--import ");
                    AddFilesToCommand(commandAndParams);
                    if (Passphrase != null)
                        PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.DeleteKey:    // Delete key
                    commandAndParams.AppendFormat("--delete-secret-and-public-key ");
                    AddFilterToCommand(commandAndParams);
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.ListPackets: // list packages
                    commandAndParams.Append("--list-packets ");
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.ListEncryptionKeys: // list the keys whether the file is encrypted
                    options.Append("--list-only ");
                    commandAndParams.Append("--decrypt ");
                    break;

                case Commands.ListPacketsOnly: // list packages
                    options.Append("--list-only ");
                    commandAndParams.Append("--list-packets ");
                    break;

                case Commands.ListPublicKeys: // list public keys
                    options.Append("--fingerprint --fingerprint ");
                    commandAndParams.Append("--list-public-keys ");
                    AddFilterToCommand(commandAndParams);
                    break;

                case Commands.ListSecretKeys: // list private keys
                    options.Append("--fingerprint --fingerprint ");
                    commandAndParams.Append("--list-secret-keys ");
                    AddFilterToCommand(commandAndParams);
                    break;

                case Commands.ListSignatures: // list keys and signatures
                    options.Append("--fingerprint --fingerprint ");
                    commandAndParams.Append("--list-sigs ");
                    AddFilterToCommand(commandAndParams);
                    break;

                case Commands.Version: // show version
                    commandAndParams.Append("--version ");
                    break;

                case Commands.SignKey:   // Sign a key/userid
                    options.Append("--command-fd 0 --ask-cert-level ");
                    commandAndParams.AppendFormat("--sign-key {0} ", QuoteArgument(KeyFilter));
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.LocalSignKey:   // local Sign a key/userid
                    options.Append("--command-fd 0 --ask-cert-level ");
                    commandAndParams.AppendFormat("--lsign-key {0} ", QuoteArgument(KeyFilter));
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.TrustKey:    // sets key trust database
                    options.Append("--command-fd 0 ");
                    commandAndParams.AppendFormat("--edit-key {0} trust ", QuoteArguments(KeyFilter));
                    Batch &= !(this is GnuPGWrapper21); // Version 2.1 does not accept --batch -e ... :-/
                    break;

                case Commands.EnableKey:    // Set key as enabled (usable)
                    options.Append("--command-fd 0 ");
                    commandAndParams.AppendFormat("--edit-key {0} enable ", QuoteArguments(KeyFilter));
                    Batch &= !(this is GnuPGWrapper21); // Version 2.1 does not accept --batch -e ... :-/
                    break;

                case Commands.DisableKey:    // Set key as disabled (not usable)
                    options.Append("--command-fd 0 ");
                    commandAndParams.AppendFormat("--edit-key {0} disable ", QuoteArguments(KeyFilter));
                    Batch &= !(this is GnuPGWrapper21); // Version 2.1 does not accept --batch -e ... :-/
                    break;

                case Commands.ChangePassphrase:
                    options.Append("--command-fd 0 ");
                    commandAndParams.AppendFormat("--edit-key {0} passwd ", QuoteArguments(KeyFilter));
                    Batch &= !(this is GnuPGWrapper21); // Version 2.1 does not accept --batch -e ... :-/
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.SetExpireDate:
                    options.Append("--command-fd 0 ");
                    commandAndParams.AppendFormat("--edit-key {0} expire", QuoteArguments(KeyFilter));
                    Batch &= !(this is GnuPGWrapper21); // Version 2.1 does not accept --batch -e ... :-/
                    break;

                case Commands.EditKey:
                    options.Append("--command-fd 0 ");
                    commandAndParams.AppendFormat("--edit-key {0} ", QuoteArguments(KeyFilter));
                    Batch &= !(this is GnuPGWrapper21); // Version 2.1 does not accept --batch -e ... :-/
                    break;

                case Commands.AddUserId:
                    options.Append("--command-fd 0 ");
                    options.Append("--allow-freeform-uid ");
                    commandAndParams.AppendFormat("--edit-key {0} adduid", QuoteArguments(KeyFilter));
                    Batch &= !(this is GnuPGWrapper21); // Version 2.1 does not accept --batch -e ... :-/
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.SetPrimaryUserId:
                    options.Append("--command-fd 0 ");
                    commandAndParams.AppendFormat("--edit-key {0} \"uid {1}\" primary", QuoteArguments(KeyFilter), UserIDIndex);
                    Batch &= !(this is GnuPGWrapper21); // Version 2.1 does not accept --batch -e ... :-/
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.SearchKeys: // Search keys on the specified key servers.
                    options.Append("--command-fd 0 ");
                    commandAndParams.AppendFormat("--search-keys {0} ", QuoteArguments(KeyFilter));
                    break;

                case Commands.ReceiveKeys:    // Import/Update public keys from the keyserver
                    commandAndParams.AppendFormat("--recv-keys {0} ", QuoteArguments(KeyFilter));
                    break;

                case Commands.SendKeys:    // Exports public key to key-server
                    commandAndParams.AppendFormat("--send-keys {0} ", QuoteArguments(KeyFilter));
                    break;

                case Commands.CreateRevocationCertificate:   // Revoke a key
                    options.Append("--command-fd 0 ");
                    commandAndParams.AppendFormat("--gen-revoke {0} ", QuoteArguments(KeyFilter));
                    PassphraseIsRequiredByCommand = true;
                    break;

                case Commands.ImportOwnertrust:    // Import/update trustdb
                    commandAndParams.Append("--import-ownertrust ");
                    break;

                case Commands.ExportOwnertrust:    // Export trustdb
                    commandAndParams.Append("--export-ownertrust ");
                    break;

                case Commands.ImportRevocationCertificate:   // Import/apply a revocation certificate
                    commandAndParams.Append("--import ");
                    break;

                case Commands.ListConfig: // list gpg engine configuration
                    options.Append("--with-colons ");
                    commandAndParams.Append("--list-config ");
                    break;

                case Commands.ReSignWeakSignedKey: // re sign with strong encryption specified in gpg.conf
                    options.Append("--command-fd 0 ");
                    options.Append("--allow-weak-digest ");
                    options.Append("--cert-digest-algo SHA512 ");
                    commandAndParams.AppendFormat("--edit-key {0} expire", QuoteArguments(KeyFilter));
                    break;

                case Commands.AddSubKey: // add new subkey
                    options.Append("--expert ");
                    options.Append("--command-fd 0 ");
                    commandAndParams.AppendFormat("--edit-key {0} addkey", QuoteArguments(KeyFilter));
                    break;

                default:
                    throw new GnuPGException("This command isn't implemented");
            }

            if (encryptionCommand)
            {
                // is there at least a recipient set for encryption-commands ?
                if (Recipients == null || !Recipients.Any())
                    throw new GnuPGException("Cannot encrypt with empty Recipients");
            }
        }
        #endregion

        #region Build arguments
        private string BuildArguments()
        {
            var sbOptions = new StringBuilder(255);
            var sbCommandOptions = new StringBuilder(255);
            var sbCommandAndParams = new StringBuilder(30);
            this.BuildCommand(sbCommandAndParams, sbCommandOptions);
            this.BuildOptions(sbOptions);
            sbOptions.Append(sbCommandOptions);
            return (sbOptions.ToString().Trim() + " " + sbCommandAndParams.ToString().Trim());
        }
        #endregion

        #region execute
        // Encoding by Charset and keep Charset up to date
        private Encoding GetEncodingAndUpdateCharsetProperty(int codepage)
        {
            Encoding encoding = Encoding.UTF8;
            if (codepage == 0)
                Charset = String.Empty;
            else
            {
                if (codepage == Encoding.UTF8.CodePage)
                    encoding = new UTF8Encoding(false, throwOnInvalidBytes: false); // no BOM
                else
                    encoding = Encoding.GetEncoding(codepage);
                Charset = encoding.WebName;
            }
            return encoding;
        }
        // Simple version with file or string content
        // Executes gpg with the options provided.
        public virtual void Execute(out string outputString, int codepage = 0, params string[] inputStrings)
        {
            Stream inStream = null;
            if (inputStrings.Length != 0)
            {
                if (inputStrings[0] == null) inputStrings[0] = String.Empty;
                if (File.Exists(inputStrings[0]))
                {
                    inStream = new FileStream(inputStrings[0], FileMode.Open, FileAccess.Read);
                }
                else
                {
                    inStream = new MemoryStream(GetEncodingAndUpdateCharsetProperty(codepage).GetBytes(inputStrings[0]));
                }
            }
            using (inStream)
                Execute(out outputString, inStream, codepage, inputStrings);
        }

        public virtual void Execute(out string outputString, byte[] fileContent, int codepage = 0, params string[] inputStrings)
        {
            Execute(out outputString, new MemoryStream(fileContent), codepage, inputStrings);
        }

        public virtual void Execute(Stream inputStream, Stream outStream = null, int codepage = 0, params string[] inputStrings)
        {
            if (UseExecuteSynchronisation)
                Monitor.Enter(LockObjectExec);
            try
            {
                ProcessExecute(inputStream, outStream, codepage, inputStrings);
            }
            catch (GnuPGAgentException)
            {
                // process should be restarted again
                if (inputStream != null)
                    inputStream.Position = 0;
                if (outStream != null)
                    outStream.Position = 0;
                ProcessExecute(inputStream, outStream, codepage, inputStrings);
            }
            finally
            {
                if (UseExecuteSynchronisation)
                    Monitor.Exit(LockObjectExec);
            }
        }

        public virtual void Execute(out string outputString, Stream fileContent, int codepage = 0, params string[] inputStrings)
        {
            if (UseExecuteSynchronisation)
                Monitor.Enter(LockObjectExec);
            try
            {
                ProcessExecute(out outputString, fileContent, codepage, inputStrings);
            }
            catch (GnuPGAgentException)
            {
                // process should be restarted again
                if (fileContent != null)
                    fileContent.Position = 0;
                ProcessExecute(out outputString, fileContent, codepage, inputStrings);
            }
            finally
            {
                if (UseExecuteSynchronisation)
                    Monitor.Exit(LockObjectExec);
            }
        }
        private void ProcessExecute(out string outputString, Stream fileContent, int codepage = 0, params string[] inputStrings)
        {
            outputString = String.Empty;
            try
            {
                // GPG requires password on first line, then remainder of input
                ProcessExecute((fileContent), null, codepage, inputStrings);
                outputString = Output;
            }
            catch
            {
                outputString = Output;
                throw;
            }
        }
        // Executes gpg with the options provided.
        private void ProcessExecute(Stream inputStream = null, Stream outputStream = null, int codepage = 0, params string[] inputStrings)
        {
            long startTicks = Environment.TickCount;

            string executablePath = Path.Combine(BinDirectory, GPGExecutable);
            FileInfo fileExe = new FileInfo(executablePath);
            if (!fileExe.Exists)
                throw new GnuPGException("GPGExecutable not found!");

            _usedEncoding = GetEncodingAndUpdateCharsetProperty(codepage);

            string arguments = this.BuildArguments();

            LoggingMethod("GnuPG: %GPGPATH%\\" + GPGExecutable + " " + arguments, cLogLevelDebug, cLogLevelError);

            _process = new Process()
            {
                StartInfo = {
                    Arguments = arguments,
                    FileName = executablePath,
                    WorkingDirectory = BinDirectory,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            string envvar = "lang";
            if (this is GnuPGWrapper14) envvar = "language";
            StringDictionary evDict = _process.StartInfo.EnvironmentVariables;
            evDict.Remove("LC_ALL");
            evDict.Remove("LC_LANG");
            evDict.Remove(envvar);
            evDict.Add(envvar, GpgLanguage);

            // ready to output set the output
            InitOutputStream(outputStream);

            _process.Start();

            _outputThread = !UseBlockingkWait ? new Thread(this.ReadStandardOutput) : (object)new BlockingThread(this.ReadStandardOutput);
            _outputThread.Start();

            _errorThread = !UseBlockingkWait ? new Thread(this.ReadStandardError) : (object)new BlockingThread(this.ReadStandardError);
            _errorThread.Start();

            _inputFileStream = inputStream;
            _inputStrings = inputStrings;
            this.WriteStandardInput();

            Exitcode = WaitForProcessExit();

            long endTicks = Environment.TickCount;
            if (Exitcode == 0)
            {
                LoggingMethod("GnuPG: Exit Code: " + Exitcode + " (" + (endTicks - startTicks) + "ms)", cLogLevelDebug);
                if (Command == Commands.Verify) // call done for verify
                {
                    SignedData = new MemoryStream();
                    OutputStream.CopyTo(SignedData);
                }
                if (Command == Commands.SendKeys || Command == Commands.Verify)
                {
                    // --send-key and --verify uses stderr for messages :-/ 
                    if ((!HaveOutputStream || Output.Length == 0) && !string.IsNullOrEmpty(LastError))
                    {
                        Output = LastError;
                    }
                }
            }
            else
             {
                if (string.IsNullOrEmpty(LastError))
                    LastError = "Unknown GnuPG-Error with exitcode " + Exitcode.ToString();
                LastError = LastError.EndsWith("\r\n") ? LastError.Substring(0, LastError.Length - 2) : LastError;

                string error = LastError;
                if ((Command == Commands.ListPackets || Command == Commands.ListPacketsOnly) && error.Length > 500)
                    error = error.Substring(0, 499) + " ...";
                LoggingMethod("GnuPG: Exit Code: " + Exitcode + " (" + (endTicks - startTicks) + "ms) / " + error, cLogLevelDebug);
                throw new GnuPGCommandException(LastError);
            }
        }
        #endregion

        #region copy
        private void CopyDataToStream(Stream input, Stream output)
        {
            if (input != null)
            {
                byte[] buffer = new byte[4096];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) != 0)
                {
                    output.Write(buffer, 0, read);
                }
                output.Flush();
            }
        }

        private void CopyDataToStream(byte[] data, Stream output)
        {
            CopyDataToStream(new MemoryStream(data), output);
        }
        #endregion

        #region input/output
        private bool HaveDataForStdInput()
        {
            return
                !string.IsNullOrEmpty(Passphrase) ||
                _inputFileStream != null ||
                (_inputStrings != null && _inputStrings.Length > 1);
        }
        private bool IamTheInputThread()
        {
            Thread nativeThread = BlockingThread.GetNativeThread(_inputThread);
            return nativeThread != null && nativeThread.IsAlive && nativeThread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId;
        }
        // Writes standard input to the GPG process.
        private void WriteStandardInput()
        {
            if (UseThreadedWriting && HaveDataForStdInput() && !IamTheInputThread())
            {
                _inputThread = !UseBlockingkWait ? new Thread(this.WriteStandardInput) : (object)new BlockingThread(this.WriteStandardInput);
                _inputThread.Start();
            }
            else
            {
                try
                {
                    // Writes passphrase to stdin.
                    if (!string.IsNullOrEmpty(Passphrase))
                    {
                        _process.StandardInput.WriteLine(Passphrase);
                        _process.StandardInput.Flush();
                    }

                    // Copies a file to stdin.
                    if (_inputFileStream != null)
                       CopyDataToStream(_inputFileStream, _process.StandardInput.BaseStream);

                    if (_inputStrings != null && _inputStrings.Length > 1)
                    {
                        Encoding enc = Encoding.Default.CodePage == Encoding.UTF8.CodePage ? new UTF8Encoding(false) : Encoding.Default; // no BOM before gpg's input
                        using (StreamWriter sw = new StreamWriter(_process.StandardInput.BaseStream, enc))
                        {
                            sw.AutoFlush = _process.StandardInput.AutoFlush;
                            sw.NewLine = _process.StandardInput.NewLine;
                            for (int i = 1; i < _inputStrings.Length; i++)
                            {
                                if (!string.IsNullOrEmpty(_inputStrings[i]))
                                {
                                    // handle quoted values that end on newline
                                    string s = _inputStrings[i];
                                    if (String.Equals(Environment.NewLine, s))
                                        sw.WriteLine();
                                    else if (s.EndsWith(Environment.NewLine))
                                        sw.Write(s);
                                    else
                                        sw.WriteLine(_inputStrings[i]);
                                    sw.Flush();
                                }
                            }
                            sw.Close();
                        }
                    }
                    else
                        _process.StandardInput.Close();
                }
                catch (ThreadAbortException ex)
                {
                    lock (_lockObjectData)
                    {
                        if (ex.ExceptionState != null)
                            LastError += "GnuPG-Error: (WriteStandardInput) " + ex.ExceptionState?.ToString() + "\r\n";
                    }
                }
                catch
                {
                    lock (_lockObjectData)
                    {
                        LastError += "GnuPG-Error: (WriteStandardInput) FATAL_ERROR\r\n";
                    }
                }
            }
        }

        // Reads the standard output from the GPG process.
        private void ReadStandardOutput()
        {
            // Read the stream as a string, and write the string to the console.
            try
            {
                lock (_lockObjectData)
                {
                    if (!HaveOutputStream)
                        _outputStreamIntern = new MemoryStream();
                    _process.StandardOutput.BaseStream.CopyTo(OutputStream);
                }
            }
            catch (ThreadAbortException ex)
            {
                lock (_lockObjectData) ///// danger ///
                {
                    if (ex.ExceptionState != null)
                        Output = "GnuPG-Error: (ReadStandardOutput) " + ex.ExceptionState?.ToString();
                }
            }
            catch (Exception ex)
            {
                lock (_lockObjectData)
                {
                    Output = "GnuPG-Error: (ReadStandardOutput) FATAL_ERROR\r\n" + ex.Message;
                }
            }
        }
        // Reads the standard error from the GPG process.
        private void ReadStandardError()
        {
            // Read the stream as a string, and write the string to the console.
            try
            {
                string lastErrorLocal = _process.StandardError.ReadToEnd();
                lock (_lockObjectData)
                {
                    LastError = lastErrorLocal;
                }
            }
            catch (ThreadAbortException ex)
            {
                lock (_lockObjectData)   ///// danger ///
                {
                    if (ex.ExceptionState != null)
                        LastError += "GnuPG-Error: (ReadStandardError) " + ex.ExceptionState?.ToString() + "\r\n";
                }
            }
            catch
            {
                lock (_lockObjectData)
                {
                    LastError += "GnuPG-Error: (ReadStandardError) FATAL_ERROR\r\n";
                }
            }
        }
        #endregion

        #region waits
        // WaitForProcessExit ...
        private int WaitForProcessExit()
        {            // Waits until the GPG process exits or Timeout occurs.

            bool waitforInputThread = true;
            while (waitforInputThread)
            {
                if (WaitProcEnd(_process, ProcessTimeOutMilliseconds, UseExecuteSynchronisation))
                {
                    waitforInputThread = false;
                    // process exited successfully
                    JoinAndAbortThread(_inputThread, ProcessTimeOutMilliseconds, true, "_inputThread timeout");
                    JoinAndAbortThread(_outputThread, ProcessTimeOutMilliseconds / 2, true, "_outputThread timeout");
                    JoinAndAbortThread(_errorThread, ProcessTimeOutMilliseconds / 2, true, "_errorThread timeout");
                }
                else
                {
                    // additional cashmode handling. When GnuPGPinentryWrapper is running, there is no timeout problem -> Continue waiting :-)            
                    bool bIsVisable;
                    var pinentry_proc = CheckForPinentry(out bIsVisable);
                    bool bIsCashmodeActive = pinentry_proc != null;
                    if (!(bIsCashmodeActive && bIsVisable))
                    {
                        // don't proceed while pinentry is open (but not our on simple password testWindow) !! 
                        // A ask dialog will open, if result is Yes, the process should be aborted.
                        bool bShowDialog4ProcessTimeout = !UserInterrupted && !bIsCashmodeActive && !bIsVisable && !SuppressTimeoutMsg;
                        bool bAbortAndremove4Retry = false;
                        if (bShowDialog4ProcessTimeout)
                        {
                            bAbortAndremove4Retry = (System.Windows.Forms.MessageBox.Show(Resources.STR_PROCCESSTIMEOUT, Resources.STR_ERROR, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No);
                            if (!bAbortAndremove4Retry)
                            {
                                // user have decided a longer waiting time, or maybe editing the GPG.exe.config 
                                continue;
                            }
                        }
                        // try to restart agent
                        bool bAgentRestarted = ResetGPGProcesses(_process, pinentry_proc, bAbortAndremove4Retry);

                        // need to reset current readthreads
                        ThreadAbortSave(_inputThread, "_inputThread timeout");
                        ThreadAbortSave(_errorThread, "_errorThread timeout");
                        ThreadAbortSave(_outputThread, "_outputThread timeout");
                        InitOutputStream();

                        LastError = string.Empty;
                        if (UserInterrupted)
                            LastError = "Process execution aborted by user!\r\n";
                        else
                            LastError = "Process timed out after " + ProcessTimeOutMilliseconds.ToString(CultureInfo.InvariantCulture) + " milliseconds\r\n";
                        // needed to restart gpg-agent
                        if (bAgentRestarted)
                        {
                            LoggingMethod("After agent restart force a second try for the last GnuPG command!", cLogLevelInfo);
                            throw new GnuPGAgentException("gpg-agent restarted. GnuPG command will be executed again!");
                        }
                        break;
                    }
                }
            }
            return _process.ExitCode;
        }
        #endregion

        #region waits helpers
        // decide if the calling GpgWrapper instance must be blocked
        private bool WaitProcEnd(Process process, int timeout, bool isInterruptable)
        {
            try
            {
                if (isInterruptable)
                {
                    CurrentExecutionWrapper = this; // set reference for the WaitProcEnd process, it have to block because this instance process may be not done
                }
                return WaitProcEndInterruptable(process, timeout, isInterruptable);
            }
            finally
            {
                if (isInterruptable)
                    CurrentExecutionWrapper = null;
            }
        }
        // blocking version with interrupt handling and wait handles for the process and the interrupt reset event
        // needed for a recursive call handling
        private bool WaitProcEndInterruptable(Process process, int timeout, bool handleInterrupt)
        {
            WaitHelper processWaitHandle = null; ;
            WaitHelper interruptWaitHandle = null;
            if (UseBlockingkWait)
            {
                try { processWaitHandle = new WaitHelper(process); } catch { }
                try { interruptWaitHandle = ((handleInterrupt) ? new WaitHelper(InterruptWrapperSem) : null); } catch { }
            }
            bool useExitTime = (timeout > -1) && (timeout != int.MaxValue); // check if we have an timeout cycle or an infinite loop
            DateTime exitTime = DateTime.Now;
            if (useExitTime) exitTime = exitTime.AddMilliseconds(timeout);
            do
            {
                if (processWaitHandle != null)
                {
                    if (processWaitHandle.Wait(20))
                        return true;
                }
                else if (process.WaitForExit(20))
                    return true;
                if (handleInterrupt)
                {
                    if (interruptWaitHandle != null)
                        UserInterrupted = interruptWaitHandle.Wait(1);
                    else
                        UserInterrupted = InterruptWrapperSem.WaitOne(1);
                    if (UserInterrupted)
                        break;
                }
            } while (!useExitTime || (exitTime >= DateTime.Now));
            return false;
        }

        private bool JoinAndAbortThread(dynamic thread, int timeout, bool doAbort = false, string infoAbort = "")
        {
            bool ready = false;
            try
            {
                ready = ((thread == null) || thread.Join(timeout));
            }
            catch { }
            if ((!ready) && doAbort)
            {
                Thread t = BlockingThread.GetNativeThread(thread);
                ThreadAbortSave(t, infoAbort);
            }
            return ready;
        }

        // Thread abort is obsolete but used for timeout scenarios
        private void ThreadAbortSave(Thread thread, string info)
        {
            try
            {
                if (thread != null && thread.IsAlive)
                {
                    thread.Abort(info);
                }
            }
            catch { }
        }

        // All necessary handles will closed
        private bool ResetGPGProcesses(Process gpgWorker, Process gpgPinentry, bool restartAgent)
        {
            try
            {
                bool workerAlreadyEnded = true;
                if (gpgWorker != null && !gpgWorker.HasExited)
                {
                    // close GPGWorker if not already closed
                    try
                    {
                        workerAlreadyEnded = false;
                        gpgWorker.Kill();
                    }
                    catch { }
                }
                // Abort or gpgWorker failed internal
                if (UserInterrupted | workerAlreadyEnded)
                    return false; // force error message

                if (!restartAgent)
                    return false;

                // not the GpgWrapper worker process, only PinEntryWrappers must be closed
                bool bAgentDown = false;
                if (StopAgentDelegate != null)
                    bAgentDown = StopAgentDelegate(HomeDir, gpgPinentry);
                if (StartAgentDelegate != null & bAgentDown)
                    return (StartAgentDelegate(HomeDir) != null);
            }
            catch { }
            return false;
        }

        // needed to handle interactive cashmode:: test, open, close ...
        private Process CheckForPinentry(out bool isPinentryVisible)
        {
            isPinentryVisible = false;
            Process[] processes = Process.GetProcesses();
            foreach (Process proc in processes)
            {
                // Whether simple ssh OR complicated gpg-based 'pinentry' in name
                if (proc != null && !String.IsNullOrEmpty(proc.ProcessName) && proc.ProcessName.StartsWith("pinentry", StringComparison.InvariantCultureIgnoreCase))
                {
                    IntPtr pinentryWindow = FindWindow(proc.Id, "pinentry");
                    if (pinentryWindow != IntPtr.Zero)
                    {
                        isPinentryVisible = IsWindowVisible(pinentryWindow);
                        return proc;
                    }
                }
            }
            return null;
        }

        // Blocking code with p/invoke to find a "pinentry" Window
        private static bool IsPinEntryWindow(IntPtr hWnd, string captionStartsWith)
        {
            if (hWnd != IntPtr.Zero)
            {
                StringBuilder windowTitle = new StringBuilder(257);
                if (GetWindowText(hWnd, windowTitle, windowTitle.Capacity) > 0)
                {
                    return windowTitle.ToString().StartsWith(captionStartsWith, StringComparison.InvariantCultureIgnoreCase);
                }
            }
            return false;
        }

        private static IntPtr FindWindow(int processId, string captionStartsWith)
        {
            List<IntPtr> handles = new List<IntPtr>();
            var process = Process.GetProcessById(processId);
            foreach (ProcessThread thread in process.Threads)
                EnumThreadWindows((int)thread.Id, (hWnd, lParam) => { handles.Add(hWnd); return true; }, IntPtr.Zero);

            foreach (IntPtr item in handles)
            {
                if (IsPinEntryWindow(item, captionStartsWith)) // use characteristic properties of pinentry
                    return item;
            }
            return IntPtr.Zero;
        }
        #endregion
    }
}
