using System;
using System.Collections.Generic;
using System.Linq;

namespace Belviren.GPG
{
    /// <summary>
    /// The key lists of one home dir, read from gpg when first asked for or after being marked dirty.
    /// </summary>
    public class GnuPGKeyCacheObject
    {
        /// <summary>
        /// Which keys a query wants; AllKeys for every key, a capability flag for keys with any of the flagged capabilities.
        /// </summary>
        [Flags]
        public enum EKeyUsage
        {
            AllKeys = 0,
            ValidPublicKeysForVerification = 0x01,
            Encryption = 0x02,
            Sign = 0x04,
            Certify = 0x08,
            Authentication = 0x10,
            SCEA = Sign | Certify | Encryption | Authentication,
            // the names the key manager (001) uses
            All = AllKeys,
            ANY = AllKeys,
            AllKeyTypes = AllKeys,
            AllKeyUsages = AllKeys,
            Usable = ValidPublicKeysForVerification,
            Encrypting = Encryption,
            Signing = Sign
        }

        private readonly object lockObject = new object();
        private List<PrimaryKey> publicKeys;
        private List<PrimaryKey> secretKeys;

        public GnuPGKeyCacheObject(string homeDir)
        {
            HomeDir = homeDir;
        }

        public string HomeDir { get; private set; }

        public List<PrimaryKey> PublicKeys(bool refresh)
        {
            lock (lockObject)
            {
                if (refresh || publicKeys == null)
                    publicKeys = GnuPG.ListPublicKeys(HomeDir);
                return publicKeys;
            }
        }

        public List<PrimaryKey> SecretKeys(bool refresh)
        {
            lock (lockObject)
            {
                if (refresh || secretKeys == null)
                    secretKeys = GnuPG.ListSecretKeys(HomeDir);
                return secretKeys;
            }
        }

        public void SetPublicKeysDirty()
        {
            lock (lockObject)
                publicKeys = null;
        }

        public void SetSecretKeysDirty()
        {
            lock (lockObject)
                secretKeys = null;
        }

        // true if a key is wanted for the usage
        internal static bool Matches(PrimaryKey key, EKeyUsage usage)
        {
            if ((usage & EKeyUsage.SCEA) != 0)
            {
                KeyCapabilities wanted = 0;
                if ((usage & EKeyUsage.Encryption) != 0) wanted |= KeyCapabilities.Encrypt;
                if ((usage & EKeyUsage.Sign) != 0) wanted |= KeyCapabilities.Sign;
                if ((usage & EKeyUsage.Certify) != 0) wanted |= KeyCapabilities.Certify;
                if ((usage & EKeyUsage.Authentication) != 0) wanted |= KeyCapabilities.Authenticate;
                if ((key.KeyCapabilities & wanted) == 0)
                    return false;
            }
            if ((usage & EKeyUsage.ValidPublicKeysForVerification) == EKeyUsage.ValidPublicKeysForVerification)
            {
                PrimaryPublicKey publicKey = key as PrimaryPublicKey;
                return publicKey != null && !publicKey.Revoked && !publicKey.Disabled;
            }
            return true;
        }
    }

    /// <summary>
    /// The cached key lists of the configured home dir.
    /// </summary>
    public class GnuPGKeyList
    {
        private static GnuPGKeyList instance;
        private static readonly object instanceLock = new object();
        private static readonly Dictionary<string, GnuPGKeyCacheObject> cache = new Dictionary<string, GnuPGKeyCacheObject>();

        private GnuPGKeyList()
        {
        }

        public static GnuPGKeyList Instance()
        {
            lock (instanceLock)
            {
                return instance ?? (instance = new GnuPGKeyList());
            }
        }

        /// <summary>
        /// Drops the singleton and every cached key list.
        /// </summary>
        public static void ResetSingleton()
        {
            lock (instanceLock)
            {
                instance = null;
                cache.Clear();
            }
        }

        // the cache object of the configured home dir
        private static GnuPGKeyCacheObject Current()
        {
            string homeDir = new GnuPG.GnuPGWrapperConfig(GnuPG.EConfigWrapperData.GpgHomeDir, null).GpgHomeDir ?? string.Empty;
            lock (instanceLock)
            {
                if (!cache.TryGetValue(homeDir, out GnuPGKeyCacheObject cacheObject))
                    cache[homeDir] = cacheObject = new GnuPGKeyCacheObject(homeDir);
                return cacheObject;
            }
        }

        private static List<PrimaryKey> Filter(List<PrimaryKey> keys, string filter, GnuPGKeyCacheObject.EKeyUsage usage)
        {
            return keys.Where(k => (string.IsNullOrEmpty(filter) || k.IsMatchingSearch(filter)) && GnuPGKeyCacheObject.Matches(k, usage)).ToList();
        }

        /// <summary>
        /// The public keys matching a filter (key id, fingerprint or a part of a user id; empty for all).
        /// </summary>
        public List<PrimaryKey> PublicKeys(string filter, GnuPGKeyCacheObject.EKeyUsage usage = GnuPGKeyCacheObject.EKeyUsage.AllKeys, bool refresh = false)
        {
            return Filter(Current().PublicKeys(refresh), filter, usage);
        }

        /// <summary>
        /// The secret keys matching a filter (key id, fingerprint or a part of a user id; empty for all).
        /// </summary>
        public List<PrimaryKey> SecretKeys(string filter, GnuPGKeyCacheObject.EKeyUsage usage = GnuPGKeyCacheObject.EKeyUsage.AllKeys, bool refresh = false)
        {
            return Filter(Current().SecretKeys(refresh), filter, usage);
        }

        /// <summary>
        /// The public key (from the given list, else from the cache) that belongs to a key, null if none.
        /// </summary>
        public PrimaryPublicKey MatchingPublicKey(PrimaryKey key, List<PrimaryKey> publicKeys)
        {
            if (key == null)
                return null;
            return (publicKeys ?? Current().PublicKeys(false)).OfType<PrimaryPublicKey>().FirstOrDefault(k => k == key);
        }

        /// <summary>
        /// The public keys carrying exactly this mail address.
        /// </summary>
        public List<PrimaryKey> PublicKeysForOneEmail(string email, GnuPGKeyCacheObject.EKeyUsage usage)
        {
            return PublicKeys(email, usage).Where(k => k.FindEmailAddress(email.Trim())).ToList();
        }

        /// <summary>
        /// The public keys of several mail addresses or key ids; true if each of them has a key.
        /// </summary>
        public bool PublicKeysForEmails(List<string> recipients, out List<PrimaryKey> keys)
        {
            List<PrimaryKey> result = new List<PrimaryKey>();
            bool allFound = true;
            foreach (string recipient in recipients ?? new List<string>())
            {
                List<PrimaryKey> found = recipient.Contains("@") ? PublicKeysForOneEmail(recipient, GnuPGKeyCacheObject.EKeyUsage.AllKeys) : PublicKeys(recipient);
                allFound &= found.Count > 0;
                result.AddRange(found.Where(k => !result.Contains(k)).ToList());
            }
            keys = result;
            return allFound;
        }

        public void SetKeyListsAsDirty()
        {
            Current().SetPublicKeysDirty();
            Current().SetSecretKeysDirty();
        }

        /// <summary>
        /// Marks the public key list dirty; with reload it is read again at once.
        /// </summary>
        public void SetPublicKeyListAsDirty(bool reload)
        {
            Current().SetPublicKeysDirty();
            if (reload)
                Current().PublicKeys(true);
        }

        /// <summary>
        /// Drops the cached key lists of a home dir.
        /// </summary>
        public static void RemoveCachedObject(string homeDir)
        {
            lock (instanceLock)
                cache.Remove(homeDir ?? string.Empty);
        }

        /// <summary>
        /// The public keys with the given fingerprints (those in the keyring).
        /// </summary>
        public void PublicKeys(List<string> fingerprints, out List<PrimaryKey> keys)
        {
            keys = Current().PublicKeys(false).Where(k => fingerprints.Any(f => string.Equals(f, k.Fingerprint, StringComparison.OrdinalIgnoreCase))).ToList();
        }
    }
}
