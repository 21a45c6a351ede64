/*
 * Maps string keys to resolved recipient trees and compares two such maps by content.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    public class ResolvedRecipientDict : Dictionary<string, ResolvedRecipient>
    {
        #region ctor
        /// <summary>
        /// dummy ctor, nothing to do.
        /// </summary>
        public ResolvedRecipientDict() { }

        #endregion

        #region operators
        /// <summary>
        /// Equal when both maps have the same count and every key of a is found in b with a value
        /// equal under the == of ResolvedRecipient; equal counts plus every key found mean the key
        /// sets match.
        /// </summary>
        public static bool operator == (ResolvedRecipientDict a, ResolvedRecipientDict b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            bool same = false;
            if (a.Count == b.Count)
            {
                same = true;
                foreach (KeyValuePair<string, ResolvedRecipient> kv in a)
                {
                    ResolvedRecipient rr;
                    if (b.TryGetValue(kv.Key, out rr))
                    {
                        if (rr != kv.Value)
                        {
                            same = false;
                            break;
                        }
                    }
                    else
                    {
                        same = false;
                        break;
                    }
                }
            }
            return same;
        }

        public static bool operator !=(ResolvedRecipientDict a, ResolvedRecipientDict b)
        {
            return !(a == b);
        }
        #endregion

        /// <summary>
        /// Writes each entry as its key, then "&lt;", then the top node's keys from
        /// KeysToDebugString, with entries separated by semicolons.
        /// </summary>
        public string ToDebugString()
        {
            string ret = String.Empty;
            foreach (KeyValuePair<string, ResolvedRecipient> kv in this)
            {
                if (!String.IsNullOrEmpty(ret))
                {
                    ret += ";";
                }

                ret = ret + kv.Key + "<";

                ret += kv.Value.KeysToDebugString();
            }
            return ret;
        }
    }
}
