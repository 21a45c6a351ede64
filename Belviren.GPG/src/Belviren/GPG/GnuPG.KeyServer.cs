using System.Collections.Generic;
using System.Linq;
using Belviren.GPGWrapper;
using Belviren.Tools.Logging;

namespace Belviren.GPG
{
    public static partial class GnuPG
    {
        #region key servers

        /// <summary>
        /// The keys a key server finds for a search text (mail address, name or key id).
        /// </summary>
        public static List<PrimaryKey> ListPublicKeysFormServer(string search, string keyServer)
        {
            List<PrimaryKey> keys = new List<PrimaryKey>();
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.SearchKeys))
            {
                wrapper.KeyServer = keyServer;
                wrapper.KeyFilter = search;
                string output;
                try
                {
                    // the search lists the keys found (gpg's --with-colons form of the server's index), then asks which to import: none
                    wrapper.Execute(out output, 0, string.Empty, "q");
                }
                catch (GnuPGException ex)
                {
                    // nothing found (or the server not reached)
                    GupLogger.LogException(ex);
                    return keys;
                }
                PrimaryPublicKey current = null;
                foreach (string line in output.Split('\n'))
                {
                    string[] fields = line.TrimEnd('\r').Split(':');
                    try
                    {
                        if (fields[0] == "pub")
                        {
                            current = new PrimaryPublicKey(fields, true);
                            keys.Add(current);
                        }
                        else if (fields[0] == "uid" && current != null && fields.Length > 1)
                        {
                            current.AddUserID(UserID.DecodeUserID(fields[1], KeyTrustLevel.Unknown, true));
                        }
                    }
                    catch (System.Exception ex)
                    {
                        GupLogger.LogString("GnuPG: key server line not understood: " + line, GupLogger.EGupLogType.Warning);
                        GupLogger.LogException(ex);
                        current = null;
                    }
                }
            }
            return keys;
        }

        /// <summary>
        /// Receives keys (space separated ids or fingerprints) from a key server into the configured home dir;
        /// message tells what happened, true if a key was imported or updated.
        /// </summary>
        public static bool ImportPublicKeysFromServer(string keyIds, out string message, string keyServer)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ReceiveKeys))
            {
                wrapper.KeyServer = keyServer;
                wrapper.KeyFilter = keyIds;
                try
                {
                    Run(wrapper, null);
                }
                catch (GnuPGException ex)
                {
                    GupLogger.LogException(ex);
                    message = ex.Message;
                    return false;
                }
                finally
                {
                    GnuPGKeyList.Instance().SetKeyListsAsDirty();
                }
                message = StatusEvaluator.GetEvaluatedStringAfterImport(StatusEvaluator.EvalStatusInfoImport(wrapper.LastStatusString), out bool imported);
                return imported;
            }
        }

        /// <summary>
        /// Receives a key from a key server into a home dir; returns the keys of that home dir matching the id.
        /// </summary>
        public static List<PrimaryKey> ImportPublicKeysFromServer(string keyId, string keyServer, string homeDir)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ReceiveKeys, homeDir))
            {
                wrapper.KeyServer = keyServer;
                wrapper.KeyFilter = keyId;
                Run(wrapper, null);
            }
            GnuPGKeyList.RemoveCachedObject(homeDir);
            return ListPublicKeys(homeDir).Where(k => k.IsMatchingSearch(keyId)).ToList();
        }

        /// <summary>
        /// Sends a key to a key server; message is gpg's report.
        /// </summary>
        public static bool ExportPublicKeysToServer(string keyId, out string message, string keyServer)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.SendKeys))
            {
                wrapper.KeyServer = keyServer;
                wrapper.KeyFilter = keyId;
                try
                {
                    message = Run(wrapper, null);
                    return true;
                }
                catch (GnuPGException ex)
                {
                    GupLogger.LogException(ex);
                    message = ex.Message;
                    return false;
                }
            }
        }

        #endregion
    }
}
