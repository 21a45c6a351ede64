using System;
using System.Collections.Generic;
using System.Linq;

namespace Belviren.GPG
{
    /// <summary>
    /// Represents a PGP Primary public Key with Sub Keys that contains User IDs.
    /// </summary>
    public sealed class PrimaryPublicKey : PrimaryKey, ISignable, IPublicPrimaryKey
    {
        private KeyTrustLevel trust;

        private KeyValidity validity;

        private KeyTrustLevel ownerTrust;

        private readonly bool disabled;

        private bool isKeyserverDataSource;

        private List<Signature> signatures;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrimaryPublicKey"/> class.
        /// </summary>
        /// <param name="primaryUid">The primary uid.</param>
        /// <param name="userIds">The user ids.</param>
        /// <param name="subKeys">The sub keys.</param>
        /// <param name="signatures">The signatures.</param>
        /// <param name="trust">The trust.</param>
        /// <param name="keyLength">Length of the key.</param>
        /// <param name="algo">The algo.</param>
        /// <param name="keyId">The key identifier.</param>
        /// <param name="createDate">The create date.</param>
        /// <param name="expireDate">The expire date.</param>
        /// <param name="ownerTrust">The owner trust.</param>
        /// <param name="disabled">if set to <c>true</c> [disabled].</param>
        /// <param name="validity">The validity.</param>
        public PrimaryPublicKey(UserID primaryUid, List<UserID> userIds,
                List<SubKey> subKeys, List<Signature> signatures, KeyTrustLevel trust, short keyLength, Algorithm algo, string keyId,
                DateTime createDate, DateTime expireDate, KeyTrustLevel ownerTrust, bool disabled, KeyValidity validity)
        {
            this.UserID = primaryUid;
            this.AdditionalUserIDs = userIds;
            this.SubKeys = subKeys;
            this.signatures = signatures;
            Trust = trust;
            KeyLength = keyLength;
            this.Algorithm = algo;
            SetKeyAll(keyId);
            CreateDate = createDate;
            SetKeyExpireDate(expireDate);
            OwnerTrust = ownerTrust;
            this.disabled = disabled;
            Validity = validity;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrimaryPublicKey"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="isKeyserverDataSource">if set to <c>true</c> [is keyserver data source].</param>
        /// <exception cref="System.ArgumentException">
        /// data - Not enough Data 
        /// or
        /// data - First (col) value must be 'pub' to get a valid primary unkown key
        /// </exception>
        /// <exception cref="FormatException">
        /// Bad ID
        /// or
        /// Bad trust
        /// or
        /// Bad OwnerTrust
        /// </exception>
        public PrimaryPublicKey(string[] data, bool isKeyserverDataSource = false)
        {
            IsKeyserverDataSource = isKeyserverDataSource;
            AdditionalUserIDs = new List<UserID>();
            SubKeys = new List<SubKey>();

            if (data.Length < 12 && !IsKeyserverDataSource)
            {
                throw new ArgumentException("data - Not enough Data");
            }
            if (data.Length < 7 && IsKeyserverDataSource)
            {
                throw new ArgumentException("data - Not enough Data");
            }
            if (data[0] != KeyTyp)
            {
                throw new ArgumentException("data - First (col) value must be 'pub' to get a valid primary unkown key");
            }

            int i = IsKeyserverDataSource ? 6 : 1;
            try
            {
                string t = data[i];
                if (string.IsNullOrEmpty(t))    // no keyserver..
                    Trust = KeyTrustLevel.Undefined;
                else
                    Trust = (KeyTrustLevel)t[0];

                switch (Trust)
                {
                    case KeyTrustLevel.Disabled:
                    case KeyTrustLevel.Expired:
                    case KeyTrustLevel.Revoked:
                        Validity = KeyValidity.Invalid;
                        break;
                    case KeyTrustLevel.FullTrust:
                    case KeyTrustLevel.Ultimate:
                        Validity = KeyValidity.Valid;
                        break;
                    default:
                        Validity = KeyValidity.Unknown;
                        break;
                }
            }
            catch { throw new FormatException("Bad trust"); }

            i = IsKeyserverDataSource ? 3 : 2;
            KeyLength = short.Parse(data[i]);
            if (!IsKeyserverDataSource)
                this.Algorithm = (Algorithm)int.Parse(data[3]);

            i = IsKeyserverDataSource ? 1 : 4;
            string id = data[i];
            if (id.Length < 8 || !IsKeyserverDataSource && id.Length < 16)
                throw new FormatException("Bad ID");
            SetKeyAll(id);

            i = IsKeyserverDataSource ? 4 : 5;
            CreateDate = Key.ParseDateString(data[i], DateTimeKind.Utc);

            i = IsKeyserverDataSource ? 5 : 6;
            if (string.IsNullOrEmpty(data[i]))  // no keyserver..
            {
                SetKeyExpireDate(DateTime.MaxValue);
            }
            else
            {
                SetKeyExpireDate(Key.ParseDateString(data[i], DateTimeKind.Utc));
            }

            
            if (!IsKeyserverDataSource)
            {
                try
                {
                    OwnerTrust = (KeyTrustLevel)data[8][0];
                }
                catch
                {
                    throw new FormatException("Bad OwnerTrust");
                }

                if (data[11].Contains(KeyDisabledString))
                    disabled = true;

                // Is disabled?
                if (Trust == KeyTrustLevel.Disabled || OwnerTrust == KeyTrustLevel.Disabled)
                {
                    disabled = true;
                }

                if (disabled)
                    Validity = KeyValidity.Invalid;

                if (data.Length > 16)
                    KeyCurve = data[16];

                KeyCapabilities = ParseCapabilities(data[11]);
            }
        }

        /// <summary>
        /// How trustworthy the key is
        /// </summary>
        public KeyTrustLevel Trust
        {
            get { return trust; }
            private set { trust = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this key is valid overall or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public KeyValidity Validity
        {
            get { return validity; }
            private set { validity = value; }
        }

        /// <summary>
        /// How trustworthy the key is, according to the owner
        /// </summary>
        public KeyTrustLevel OwnerTrust
        {
            get { return ownerTrust; }
            private set { ownerTrust = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is disabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disabled; otherwise, <c>false</c>.
        /// </value>
        public bool Disabled
        {
            get { return disabled; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is revoked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is revoked; otherwise, <c>false</c>.
        /// </value>
        public bool Revoked
        {
            get { return Trust == KeyTrustLevel.Revoked; }
        }

        /// <summary>
        /// True if the local secret keyring holds the secret part of this key.
        /// </summary>
        public bool HaveSecretKey
        {
            get { return GnuPGKeyList.Instance().SecretKeys(Fingerprint, GnuPGKeyCacheObject.EKeyUsage.AllKeys, false).Count > 0; }
        }

        /// <summary>
        /// Gets a value indicating whether this key is expired.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is expired; otherwise, <c>false</c>.
        /// </value>
        public bool Expired
        {
            get { return ExpiresIn.Ticks <= 0; }
        }

        /// <summary>
        /// Gets a value indicating whether this key is valid.
        /// Valid means: Not Revoked and not disabled and not expired
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            get { return !Revoked && !Disabled && !Expired; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is keyserver data source.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is keyserver data source; otherwise, <c>false</c>.
        /// </value>
        private bool IsKeyserverDataSource
        {
            get
            {
                return isKeyserverDataSource;
            }
            set
            {
                isKeyserverDataSource = value;
            }
        }

        /// <summary>
        /// Gets the signatures list.
        /// With signatures from the primary key only.
        /// </summary>
        /// <value>
        /// The signatures.
        /// </value>
        public List<Signature> Signatures
        {
            get { return signatures ?? (signatures = new List<Signature>()); }
        }

        /// <summary>
        /// Adds a signatures to primary key signatures list.
        /// </summary>
        /// <param name="toAdd">The signature to add.</param>
        public void AddSignature(Signature toAdd)
        {
            Signatures.Add(toAdd);
        }

        /// <summary>
        /// Gets all signatures (for all uids).
        /// </summary>
        /// <value>
        /// The signatures (for all uids).
        /// </value>
        public List<Signature> UidSignatures
        {
            get
            {
                var result = new List<Signature>();
                result.AddRange(UserID.Signatures);
                foreach (var item in AdditionalUserIDs)
                {
                    result.AddRange(item.Signatures);
                }
                return result.Distinct(new SignaturEqualityComparer()).ToList();
            }
        }

        /// <summary>
        /// Gets the sub keys.
        /// </summary>
        /// <value>
        /// The sub keys.
        /// </value>
        public IEnumerable<IPureKey> PureSubKeys
        {
            get
            {
                return SubKeys.Cast<IPureKey>();
            }
        }

        /// <summary>
        /// Gets the user ids of thy primary key.
        /// </summary>
        /// <value>
        /// The user ids.
        /// </value>
        public List<IPureUserID> PureUserIds
        {
            get
            {
                var result = new List<UserID>
                {
                    UserID
                };
                result.AddRange(AdditionalUserIDs);
                return result.ConvertAll(a => (IPureUserID)a);
            }
        }

        /// <summary>
        /// Gets the combined key capabilities.
        /// </summary>
        /// <value>
        /// The combined key capabilities.
        /// </value>
        public KeyCapabilities CombinedKeyCapabilities
        {
            get
            {
                KeyCapabilities res = KeyCapabilities;
                foreach (SubKey sk in SubKeys)
                {
                    PublicSubKey pub = sk as PublicSubKey;
                    if (pub != null && pub.IsValid)
                    {
                        res |= sk.KeyCapabilities;
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be used for encryption.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be used for encryption; otherwise, <c>false</c>.
        /// </value>
        public bool CanBeUsedForEncryption
        {
            get
            {
                if (!IsValid)
                    return false;
                return IsKeyserverDataSource || (CombinedKeyCapabilities & KeyCapabilities.Encrypt) == KeyCapabilities.Encrypt;
            }
        }
    }
}
