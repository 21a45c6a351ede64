using System.Collections.Generic;
using System.Linq;
using Belviren.GPGWrapper;

namespace Belviren.GPG
{
    public static partial class GnuPG
    {
        /// <summary>
        /// The public keys a key server finds for a search text (mail address or key id).
        /// </summary>
        public static List<PrimaryKey> ListPublicKeysFormServer(string search, string keyServer)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.SearchKeys))
            {
                wrapper.KeyServer = keyServer;
                wrapper.KeyFilter = search;
                var keys = new List<PrimaryKey>();
                foreach (string line in Run(wrapper, null, true).Split('\n'))
                {
                    string[] fields = line.TrimEnd('\r').Split(':');
                    if (fields[0] == "pub" && fields.Length >= 7)
                        keys.Add(new PrimaryPublicKey(fields, true));
                    else if (fields[0] == "uid" && fields.Length > 1 && keys.Count > 0)
                        keys.Last().AddUserID(UserID.DecodeUserID(System.Uri.UnescapeDataString(fields[1]), KeyTrustLevel.Unknown, false));
                }
                return keys;
            }
        }

        /// <summary>
        /// Imports a public key from a key server into a home dir (default: the configured one) and
        /// returns the keys of that home dir with this id.
        /// </summary>
        public static List<PrimaryKey> ImportPublicKeysFromServer(string keyId, string keyServer, string homeDir)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ReceiveKeys, homeDir))
            {
                wrapper.KeyServer = keyServer;
                wrapper.KeyFilter = keyId;
                try
                {
                    Run(wrapper, null);
                }
                finally
                {
                    GnuPGKeyList.Instance().SetKeyListsAsDirty();
                }
            }
            return ListPublicKeys(homeDir).Where(k => k == keyId || (k.Fingerprint ?? string.Empty).EndsWith(keyId.ToUpperInvariant())).ToList();
        }
    }
}
