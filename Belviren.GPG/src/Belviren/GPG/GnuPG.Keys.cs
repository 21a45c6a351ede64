using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Belviren.GPGWrapper;
using Belviren.Tools;
using Belviren.Tools.Logging;

namespace Belviren.GPG
{
    public static partial class GnuPG
    {
        /// <summary>
        /// Extension of the keyring files of GnuPG 1.4 and 2.0 (pubring, secring).
        /// </summary>
        public const string GPG_KEY_RING_FILE_EXTENSION = ".gpg";

        /// <summary>
        /// Pseudo key id of a group member that stands for "do not encrypt".
        /// </summary>
        public const string NO_ENCRYPTION = "NO_ENCRYPTION";

        // file names of ExportKeyringData / ImportKeyringData
        private const string KeyringPublicKeysFile = "pubring" + GPG_KEY_RING_FILE_EXTENSION;
        private const string KeyringSecretKeysFile = "secring" + GPG_KEY_RING_FILE_EXTENSION;
        private const string KeyringSecretKeysArmoredFile = "all.asc";
        private const string KeyringOwnertrustFile = "ownertrust.txt";

        /// <summary>
        /// A key of a key file split by <see cref="SplitKeyFile"/>: the file holding it and the key's data.
        /// </summary>
        public class SplittedKeyFileInfo : PrimaryKey
        {
            public SplittedKeyFileInfo(string filename, PrimaryKey key)
            {
                Filename = filename;
                SetKeyAll(key.Fingerprint);
                UserID = key.UserID;
                AdditionalUserIDs = key.AdditionalUserIDs;
                SubKeys = key.SubKeys;
                Algorithm = key.Algorithm;
                KeyLength = key.KeyLength;
                CreateDate = key.CreateDate;
                SetKeyExpireDate(key.ExpireDate);
            }

            /// <summary>
            /// Name of the file (in the output folder) holding this key.
            /// </summary>
            public string Filename { get; private set; }
        }

        #region key listing

        /// <summary>
        /// The public keys of a home dir (default: the configured one).
        /// </summary>
        public static List<PrimaryKey> ListPublicKeys(string homeDir = null)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ListPublicKeys, homeDir))
            {
                return ParseKeyListing(Run(wrapper, null));
            }
        }

        /// <summary>
        /// The secret keys of a home dir (default: the configured one).
        /// </summary>
        public static List<PrimaryKey> ListSecretKeys(string homeDir = null)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ListSecretKeys, homeDir))
            {
                return ParseKeyListing(Run(wrapper, null));
            }
        }

        // builds the keys of a --with-colons listing
        private static List<PrimaryKey> ParseKeyListing(string listing)
        {
            List<PrimaryKey> keys = new List<PrimaryKey>();
            PrimaryKey primary = null;
            Key current = null;
            ISignable signable = null;
            foreach (string line in (listing ?? string.Empty).Split('\n'))
            {
                string[] fields = line.TrimEnd('\r').Split(':');
                try
                {
                    switch (fields[0])
                    {
                        case "pub":
                            PrimaryPublicKey publicKey = new PrimaryPublicKey(fields);
                            primary = publicKey;
                            current = publicKey;
                            signable = publicKey;
                            keys.Add(publicKey);
                            break;
                        case "sec":
                            primary = new PrimarySecretKey(fields);
                            current = primary;
                            signable = null;
                            keys.Add(primary);
                            break;
                        case "sub":
                            PublicSubKey publicSubKey = new PublicSubKey(fields, (PrimaryPublicKey)primary);
                            primary.AddSubKey(publicSubKey);
                            current = publicSubKey;
                            signable = publicSubKey;
                            break;
                        case "ssb":
                            SecretSubKey secretSubKey = new SecretSubKey(fields, (PrimarySecretKey)primary);
                            primary.AddSubKey(secretSubKey);
                            current = secretSubKey;
                            signable = null;
                            break;
                        case "fpr":
                            if (current != null && string.IsNullOrEmpty(current.Fingerprint))
                                current.Fingerprint = fields[9];
                            break;
                        case "grp":
                            if (current != null)
                                current.KeyGrip = fields[9];
                            break;
                        case "uid":
                            KeyTrustLevel trust = string.IsNullOrEmpty(fields[1]) ? KeyTrustLevel.Unknown : (KeyTrustLevel)fields[1][0];
                            UserID userId = UserID.DecodeUserID(fields[9], trust, false);
                            primary.AddUserID(userId);
                            signable = userId;
                            break;
                        case Key.RecordType.Sig:
                        case Key.RecordType.RevSig:
                            if (signable != null)
                                signable.AddSignature(new Signature(fields, signable));
                            break;
                    }
                }
                catch (Exception ex)
                {
                    GupLogger.LogString("GnuPG: key listing line not understood: " + line, GupLogger.EGupLogType.Warning);
                    GupLogger.LogException(ex);
                }
            }
            return keys;
        }

        /// <summary>
        /// Trust of the best key for a mail address: 0 no key or unknown, 1 none, 2 marginal, 3 full, 4 ultimate.
        /// </summary>
        public static int EvalTrustInfo(string email)
        {
            int best = 0;
            if (string.IsNullOrEmpty(email))
                return best;
            foreach (PrimaryPublicKey key in GnuPGKeyList.Instance().PublicKeys(email).OfType<PrimaryPublicKey>().Where(k => k.IsValid && k.FindEmailAddress(email.Trim())))
            {
                foreach (UserID userId in new[] { key.UserID }.Concat(key.AdditionalUserIDs).Where(u => u.MailAddress == email.Trim().ToLower()))
                {
                    switch (userId.Trust)
                    {
                        case KeyTrustLevel.Ultimate: best = Math.Max(best, 4); break;
                        case KeyTrustLevel.FullTrust: best = Math.Max(best, 3); break;
                        case KeyTrustLevel.Marginal: best = Math.Max(best, 2); break;
                        case KeyTrustLevel.NoTrust: best = Math.Max(best, 1); break;
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// gpg's --list-packets output for data; listOnly does not decrypt, ignoreErrors returns the output of a failed run.
        /// </summary>
        public static string ListPackets(byte[] data, bool listOnly, bool ignoreErrors)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(listOnly ? Commands.ListPacketsOnly : Commands.ListPackets))
            {
                return Run(wrapper, data, ignoreErrors);
            }
        }

        /// <summary>
        /// The groups of gpg.conf (group name = key ids).
        /// </summary>
        public static Dictionary<string, List<string>> GetConfiguredGroups()
        {
            Dictionary<string, List<string>> groups = new Dictionary<string, List<string>>();
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ListConfig))
            {
                foreach (string line in Run(wrapper, null, true).Split('\n'))
                {
                    string[] fields = line.TrimEnd('\r').Split(':');
                    if (fields.Length > 3 && fields[0] == "cfg" && fields[1] == "group")
                        groups[Uri.UnescapeDataString(fields[2])] = fields[3].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
            }
            return groups;
        }

        #endregion

        #region import and export

        /// <summary>
        /// Imports keys into the configured home dir; message tells what happened, true if a key was imported or updated.
        /// </summary>
        public static bool ImportPublicKey(byte[] data, out string message)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ImportKeyFile))
            {
                try
                {
                    Run(wrapper, data);
                }
                finally
                {
                    GnuPGKeyList.Instance().SetKeyListsAsDirty();
                }
                StatusEvaluator.ImportResult result = StatusEvaluator.EvalStatusInfoImport(wrapper.LastStatusString);
                message = StatusEvaluator.GetEvaluatedStringAfterImport(result, out bool imported);
                return imported;
            }
        }

        /// <summary>
        /// Imports keys into the configured home dir; imported is true if a key was imported or updated. Returns the keys concerned.
        /// </summary>
        public static List<PrimaryKey> ImportPublicKey(byte[] data, out bool imported)
        {
            StatusEvaluator.ImportResult result = ImportPublicKeyRaw(data);
            StatusEvaluator.GetEvaluatedStringAfterImport(result, out imported);
            return result == null ? new List<PrimaryKey>() : result.AffectedKeys.Keys.OfType<PrimaryKey>().ToList();
        }

        /// <summary>
        /// Imports keys (public or secret) into the configured home dir and returns gpg's import result.
        /// </summary>
        public static StatusEvaluator.ImportResult ImportPublicKeyRaw(byte[] data)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ImportKeyFile))
            {
                try
                {
                    Run(wrapper, data, true);
                }
                finally
                {
                    GnuPGKeyList.Instance().SetKeyListsAsDirty();
                }
                return StatusEvaluator.EvalStatusInfoImport(wrapper.LastStatusString);
            }
        }

        /// <summary>
        /// Exports a public key (ASCII armored) of a home dir (default: the configured one) to a temporary file and returns its path.
        /// </summary>
        public static string ExportPublicKey(Key key, string homeDir = null)
        {
            string file = Path.Combine(GupFileDirectory.GetGpg4oTempPath(true), "0x" + key.MaxKeyId(MaxKeyIdType.LongID) + ".asc");
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ExportPublicKey, homeDir))
            {
                wrapper.AsciiArmor = true;
                wrapper.KeyFilter = key.MaxKeyId(MaxKeyIdType.FingerPrint);
                wrapper.OutputFile = file;
                Run(wrapper, null);
            }
            return File.Exists(file) ? file : null;
        }

        /// <summary>
        /// Writes the public keys, the secret keys and the owner trust (all keys, or the given ones if selected) into a folder.
        /// </summary>
        public static void ExportKeyringData(string directory, bool selected, List<string> keyIds)
        {
            Directory.CreateDirectory(directory);
            List<string> filter = selected ? (keyIds ?? new List<string>()) : null;
            ExportToFile(Commands.ExportPublicKey, Path.Combine(directory, KeyringPublicKeysFile), false, filter);
            if (Is21Version())
                ExportToFile(Commands.ExportSecretKey, Path.Combine(directory, KeyringSecretKeysArmoredFile), true, filter);
            else
                ExportToFile(Commands.ExportSecretKey, Path.Combine(directory, KeyringSecretKeysFile), false, filter);
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ExportOwnertrust))
            {
                // gpg writes the owner trust to stdout only
                File.WriteAllText(Path.Combine(directory, KeyringOwnertrustFile), Run(wrapper, null));
            }
        }

        private static void ExportToFile(Commands command, string file, bool armor, List<string> keyIds)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(command))
            {
                wrapper.AsciiArmor = armor;
                wrapper.KeyFilterIDs = keyIds;
                wrapper.OutputFile = file;
                Run(wrapper, null);
            }
        }

        /// <summary>
        /// Imports every key file of a folder written by <see cref="ExportKeyringData"/> (or split by <see cref="SplitKeyFile"/>), then the owner trust.
        /// </summary>
        public static void ImportKeyringData(string directory)
        {
            try
            {
                foreach (string file in Directory.GetFiles(directory).Where(f => Path.GetFileName(f) != KeyringOwnertrustFile).OrderBy(f => f))
                {
                    using (GnuPGWrapper wrapper = CreateWrapper(Commands.ImportKeyFile))
                    {
                        Run(wrapper, File.ReadAllBytes(file), true);
                    }
                }
                string ownertrust = Path.Combine(directory, KeyringOwnertrustFile);
                if (File.Exists(ownertrust))
                {
                    using (GnuPGWrapper wrapper = CreateWrapper(Commands.ImportOwnertrust))
                    {
                        Run(wrapper, File.ReadAllBytes(ownertrust));
                    }
                }
            }
            finally
            {
                GnuPGKeyList.Instance().SetKeyListsAsDirty();
            }
        }

        /// <summary>
        /// Splits a file of several keys into one file per key in a folder; the result is keyed by fingerprint.
        /// </summary>
        public static Dictionary<string, SplittedKeyFileInfo> SplitKeyFile(string keyFile, string outputDirectory)
        {
            Dictionary<string, SplittedKeyFileInfo> result = new Dictionary<string, SplittedKeyFileInfo>();
            byte[] data = File.ReadAllBytes(keyFile);
            if (data.Length > 0 && (data[0] & 0x80) == 0)
                data = Dearmor(Encoding.ASCII.GetString(data));
            Directory.CreateDirectory(outputDirectory);
            foreach (byte[] keyData in SplitKeyPackets(data))
            {
                // the key's data is read by importing it alone into an empty home dir
                string homeDir = Path.Combine(GupFileDirectory.GetGpg4oTempPath(true), Guid.NewGuid().ToString("N").Substring(0, 8));
                try
                {
                    using (GnuPGWrapper wrapper = CreateWrapper(Commands.ImportKeyFile, homeDir))
                    {
                        Run(wrapper, keyData, true);
                    }
                    PrimaryKey key = ListPublicKeys(homeDir).FirstOrDefault();
                    if (key == null)
                        continue;
                    string name = key.Fingerprint + ".gpg";
                    File.WriteAllBytes(Path.Combine(outputDirectory, name), keyData);
                    result[key.Fingerprint] = new SplittedKeyFileInfo(name, key);
                }
                finally
                {
                    RunGpgConf(null, homeDir, "--kill all");
                    GupFileDirectory.DeleteDirectory(homeDir, false);
                }
            }
            return result;
        }

        // the binary data of the ASCII armored blocks of a text
        private static byte[] Dearmor(string text)
        {
            List<byte> data = new List<byte>();
            StringBuilder block = null;
            bool inBody = false;
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.StartsWith(PGPConstStrings.BeginHeader))
                {
                    block = new StringBuilder();
                    inBody = false;
                }
                else if (block != null && (line.StartsWith(PGPConstStrings.EndHeader) || (inBody && line.StartsWith("="))))
                {
                    data.AddRange(Convert.FromBase64String(block.ToString()));
                    block = null;
                }
                else if (block != null && !inBody)
                    inBody = line.Length == 0;
                else if (block != null)
                    block.Append(line);
            }
            return data.ToArray();
        }

        // cuts OpenPGP packets into pieces that each start with a primary key packet (secret or public key)
        private static List<byte[]> SplitKeyPackets(byte[] data)
        {
            List<int> starts = new List<int>();
            int pos = 0;
            while (pos + 1 < data.Length && (data[pos] & 0x80) != 0)
            {
                int tag, header, length;
                byte first = data[pos];
                if ((first & 0x40) != 0)
                {
                    tag = first & 0x3f;
                    int l1 = data[pos + 1];
                    if (l1 < 192) { header = 2; length = l1; }
                    else if (l1 < 224) { header = 3; length = ((l1 - 192) << 8) + data[pos + 2] + 192; }
                    else if (l1 == 255) { header = 6; length = (data[pos + 2] << 24) | (data[pos + 3] << 16) | (data[pos + 4] << 8) | data[pos + 5]; }
                    else break;
                }
                else
                {
                    tag = (first >> 2) & 0x0f;
                    switch (first & 3)
                    {
                        case 0: header = 2; length = data[pos + 1]; break;
                        case 1: header = 3; length = (data[pos + 1] << 8) | data[pos + 2]; break;
                        case 2: header = 5; length = (data[pos + 1] << 24) | (data[pos + 2] << 16) | (data[pos + 3] << 8) | data[pos + 4]; break;
                        default: header = 0; length = -1; break;
                    }
                    if (length < 0)
                        break;
                }
                if (tag == (int)PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_SECRET_KEY || tag == (int)PGPWhitespaceFixer.PgpPacketData.EPacketType.PKT_PUBLIC_KEY)
                    starts.Add(pos);
                pos += header + length;
            }
            List<byte[]> pieces = new List<byte[]>();
            for (int i = 0; i < starts.Count; i++)
            {
                int end = i + 1 < starts.Count ? starts[i + 1] : Math.Min(pos, data.Length);
                pieces.Add(data.Skip(starts[i]).Take(end - starts[i]).ToArray());
            }
            return pieces;
        }

        #endregion
    }
}
