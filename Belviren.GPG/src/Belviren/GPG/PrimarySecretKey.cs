/*
 * Builds a secret primary key from one colon-split record whose first field must be "sec", reading
 * length, algorithm, key ID, dates and capabilities from fixed field positions. A private
 * constructor lets the static factory create a stub with only a key ID and a user ID, without a
 * record.
 */
using System;
using System.Collections.Generic;

namespace Belviren.GPG
{
    /// <summary>
    /// An Object Model for OpenPGP primary secret keys
    /// </summary>
    public class PrimarySecretKey : PrimaryKey
    {

        /// <summary>
        /// Constructor to initialize the secrect primary key object with serialized data
        /// </summary>
        /// <param name="data"></param>
        public PrimarySecretKey(string[] data)
        {
            // The lists start empty so that later code can add user IDs and subkeys to them.
            AdditionalUserIDs = new List<UserID>();
            SubKeys = new List<SubKey>();
            if (data.Length < 10)
            {
                throw (new ArgumentException("Unexpected data for sec key."));
            }
            if (data[0] != "sec")
            {
                throw (new ArgumentException("Unexpected data for sec key."));
            }
            KeyLength = short.Parse(data[2]);
            Algorithm = (Algorithm)int.Parse(data[3]);
            SetKeyAll(data[4]);
            CreateDate = ParseDateString(data[5], DateTimeKind.Utc);
            // An empty expiry field means the key never expires, so DateTime.MaxValue is stored in
            // its place.
            if (String.IsNullOrEmpty(data[6]))
            {
                SetKeyExpireDate(DateTime.MaxValue);
            }
            else
            {
                SetKeyExpireDate(ParseDateString(data[6], DateTimeKind.Utc));
            }
            KeyCapabilities = ParseCapabilities(data[11]);
        }

        private PrimarySecretKey(string keyID, string userID)
        {
            SetKeyAll(keyID);
            // The stub's user ID gets Unknown trust because there is no record field to read a
            // trust level from.
            UserID = new UserID(userID, KeyTrustLevel.Unknown);
        }

        /// <summary>
        /// The same tag that the public constructor requires in the record's first field.
        /// </summary>
        protected override string KeyTyp => "sec";

        public static PrimarySecretKey CreateSecretKeyStub(string keyID, string userID)
        {
            return new PrimarySecretKey(keyID, userID);
        }
    }

}
