using System;
using System.Collections.Generic;

namespace Belviren.GPG
{
    /// <summary>
    /// An Object Model for OpenPGP secret subkeys
    /// </summary>
    public class SecretSubKey : SubKey
    {
        /// <summary>
        /// Constructor to initialize the secret subkey object with serialized input data and primary key
        /// </summary>
        /// <param name="data"></param>
        /// <param name="primaryKey"></param>
        public SecretSubKey(string[] data, PrimarySecretKey primaryKey)
        {
            AdditionalUserIDs = new List<UserID>();
            if (primaryKey == null)
            {
                throw (new ArgumentNullException("primaryKey"));
            }
            if (data.Length < 10)
            {
                throw (new ArgumentException("Unexpected data for sec key."));
            }
            if (data[0] != "ssb")
            {
                throw (new ArgumentException("Unexpected data for sub key."));
            }
            KeyLength = short.Parse(data[2]);
            Algorithm = (Algorithm)int.Parse(data[3]);
            SetKeyAll(data[4]);
            CreateDate = ParseDateString(data[5], DateTimeKind.Utc);
            SetKeyExpireDate(ParseDateString(data[6], DateTimeKind.Utc));
            UserID = new UserID(data[9], KeyTrustLevel.Ultimate);
            PrimaryKey = primaryKey;
            KeyCapabilities = ParseCapabilities(data[11]);
        }
    }
}
