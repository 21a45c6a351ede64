using System;
using System.Collections.Generic;

namespace Belviren.GPG
{
    /// <summary>
    /// An Object Model for OpenPGP public sub keys
    /// </summary>
    public class PublicSubKey : SubKey, ISignable
    {
        /// <summary>
        /// Constructor to initialize the public subkey object with serialized input data and primary key
        /// </summary>
        /// <param name="data"></param>
        /// <param name="primaryKey"></param>
        public PublicSubKey(string[] data, PrimaryPublicKey primaryKey)
        {
            Signatures = new List<Signature>();
            AdditionalUserIDs = new List<UserID>();
            if (primaryKey == null)
            {
                throw (new ArgumentNullException("primaryKey"));
            }
            if (data.Length < 10)
            {
                throw (new ArgumentException("Unexpected data for pub key."));
            }
            if (data[0] != "sub")
            {
                throw (new ArgumentException("Unexpected data for sub key."));
            }
            try
            {
                SetTrust((KeyTrustLevel) data[1][0]);
            }
            catch
            {
                throw (new FormatException("Unexpected trust level for sub key."));
            }
            KeyLength = short.Parse(data[2]);
            Algorithm = (Algorithm)int.Parse(data[3]);
            SetKeyAll(data[4]);
            CreateDate = ParseDateString(data[5], DateTimeKind.Utc);
            SetKeyExpireDate(ParseDateString(data[6], DateTimeKind.Utc));
            UserID = new UserID(data[9], Trust);
            KeyCapabilities = ParseCapabilities(data[11]);
            if (data.Length > 16)
            {
                KeyCurve = data[16];
            }
            if (Trust == KeyTrustLevel.Disabled)
            {
                SetDisabled(true);
            }
            PrimaryKey = primaryKey;
        }

        /// <summary>
        /// Property that returns the key's trust level applied by the GPG engine.
        /// </summary>
        public KeyTrustLevel Trust { get; private set; }

        /// <summary>
        /// Method to set the key's trust level
        /// </summary>
        /// <param name="keyTrustLevel"></param>
        private void SetTrust(KeyTrustLevel keyTrustLevel)
        {
            Trust = keyTrustLevel;
        }

        /// <summary>
        /// Property indicating whether the key has been revoked (cannot be used anymore)
        /// </summary>
        public bool Revoked
        {
            get { return Trust == KeyTrustLevel.Revoked; }
        }

        /// <summary>
        /// Property returns true only if the key is neither expired, revoked or disabled
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (!Revoked && !Disabled && ExpiresIn.Ticks >= 0);
            }
        }

        /// <summary>
        /// Property returns true if the key has been disabled (no further use possible)
        /// </summary>
        public bool Disabled { get; private set; }
        /// <summary>
        /// Method to set whether the key is disabled
        /// </summary>
        /// <param name="disabled"></param>
        private void SetDisabled(bool disabled)
        {
            Disabled = disabled;
        }

        /// <summary>
        /// Property encapsulating signatures applied to the public subkey
        /// </summary>
        public List<Signature> Signatures { get; protected set; }
        /// <summary>
        /// Method adds a signature to the collection of signatures applied to the subkey
        /// </summary>
        /// <param name="toAdd"></param>
        public void AddSignature(Signature toAdd)
        {
            Signatures.Add(toAdd);
        }
    }
}
