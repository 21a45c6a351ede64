/*
 * Pairs a key string with the way it was resolved, plus an optional GPG key. Equality compares
 * only Key and ResolvedBy and ignores GpgKey, so two infos naming the same key by the same route
 * are equal whatever key object they hold.
 */
using System;
using Belviren.GPG;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    public class KeyResolveInfo : IEquatable<KeyResolveInfo>
    {
        public string Key;
        public ResolvedRecipient.EResolvedBy ResolvedBy;
        public PrimaryPublicKey GpgKey;

        public KeyResolveInfo(string key, ResolvedRecipient.EResolvedBy resolvedBy)
        {
            Key = key;
            ResolvedBy = resolvedBy;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (GetType() != obj.GetType())
            {
                return false;
            }

            KeyResolveInfo other = (KeyResolveInfo) obj;
            return Equals(other);
        }

        public bool Equals(KeyResolveInfo other)
        {
            return this.ResolvedBy == other.ResolvedBy && this.Key == other.Key;
        }

        public string ToDebugString()
        {
            // The trailing newline lets several debug strings be joined one per line.
            return Key + "|" + ResolvedBy.ToString() + "\n";
        }
    }
}
