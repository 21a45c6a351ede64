/*
 * Holds recipient entries as small value records in a list that always begins with one entry for
 * the current user, which the constructor seeds through Init. Every lookup scans from the front
 * and stops at the first match, so duplicate identities or key IDs resolve to the earliest entry.
 * The identity-based expiry check chains two lookups: identity to key ID, then key ID to position.
 */
using System;
using System.Collections.Generic;


namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    /// <summary>
    ///  Keyring is a list of entries that pairs a PGP UID with the corresponding long key ID.
    /// </summary>
    public class Keyring
    {
        public Keyring()
        {
            Init();
        }

        public static string currentUserLongKeyID = "0xFFFFffffFFFFffff";

        public static string currentUserPlaceHolder = "BMF4[P+!n+J~T1[7";


        public static string missingKeyPlaceHolder = "BMF4[P+!n+J~T1[8";

        public int GetSize()
        {
            return KeyringList.Count;
        }

        /// <summary>
        /// An index outside the list throws from the list indexer rather than returning false.
        /// </summary>
        public bool IsExpired(int Index)
        {
            return KeyringList[Index].Expired;
        }

        public bool IsExpired(string UserID)
        {

            // An unknown identity yields an empty key ID, which normally matches no entry, so
            // Index is -1 and the method reports not expired.
            string LongKeyId = GetLongKeyID(UserID);
            int Index = GetKeyIndex(LongKeyId);
            if (Index < 0) return false;
            return KeyringList[Index].Expired;
        }

        public void AddKey(string UserID, string LongKeyID, DateTime expireDate)
        {
            bool exp = false;
       
            // Expiry is fixed once, at insertion, against today's date at midnight: a key whose
            // expiry date is today counts as expired, and one expiring tomorrow does not.
            if (expireDate <= DateTime.Now.Date)
            {
                exp = true; // key expired            
            }

            KeyEntry ei;
            ei.UserID = UserID;
            ei.LongKeyID = LongKeyID;
            ei.Expired = exp;
            KeyringList.Add(ei);
           
        }

        /// <summary>
        /// This function searches the Keyring for a specific UID.
        /// If the UID isn't found, an empty string will be returned.
        /// </summary>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public string GetLongKeyID(string UserID)
        {
            for (int i = 0; i < KeyringList.Count; i++)
            {
                // The comparison is ordinal and case-sensitive, so identities that differ only in
                // letter case do not match.
                if (KeyringList[i].UserID == UserID) return KeyringList[i].LongKeyID;
            }

            return string.Empty;
        }

        public string GetLongKeyID(int Index)
        {
            return KeyringList[Index].LongKeyID;
        }

        /// <summary>
        /// This function searches the Keyring for a LongKeyID.
        /// If it is not found, an empty string is returned.
        /// </summary>
        public string GetUserID(string LongKeyID)
        {
            for (int i = 0; i < KeyringList.Count; i++)
            {
                if (((KeyringList[i]).LongKeyID) == LongKeyID) return ((KeyringList[i]).UserID);
            }

            return string.Empty;
        }

        /// <summary>
        /// This function returns the UserID stored at a specific index
        /// </summary>
        public string GetUserID(int Index)
        {
            return KeyringList[Index].UserID;
        }

        public int GetKeyIndex(string LongKeyID)
        {
            for (int i = 0; i < KeyringList.Count; i++)
            {
                if (LongKeyID == KeyringList[i].LongKeyID) return i;
            }
            return -1;
        }

        /// <summary>
        /// This function is used mostly in case where there's no PGP key for e-mail address. We have to modify ( substitute ) the UserIDs corresponding to this key.
        /// </summary>
        /// <param name="Index"></param>
        /// <param name="NewID"></param>
        public void SetUserID(int Index, string NewID)
        {
            // The list indexer returns a copy of the struct, so its fields cannot be changed in
            // place; a new entry keeps the old key ID and expiry flag and is written back at the
            // same position.
            KeyEntry li;
            li.UserID = NewID;        
            li.LongKeyID = KeyringList[Index].LongKeyID;
            li.Expired = KeyringList[Index].Expired;
            KeyringList[Index] = li;
        }

        public void Init()
        {
            // Replacing the list discards every earlier entry, so calling Init again resets the
            // keyring to just the current-user entry at index 0.
            KeyringList = new List<KeyEntry>();
            // DateTime.MaxValue is never on or before today, so this entry is never marked
            // expired.
            AddKey(currentUserPlaceHolder, currentUserLongKeyID, DateTime.MaxValue);
        }

        private struct KeyEntry
        {
            internal string UserID;
            internal string LongKeyID;
            internal bool Expired;
        }
            
        private List<KeyEntry> KeyringList;

     


    }
}
