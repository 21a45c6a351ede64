/*
 * Wraps one Belviren.GPG.PrimaryKey so a key list can bind to flat values that tolerate a missing
 * key. Every getter reads the wrapped key when there is one, and otherwise returns an empty
 * string, -1, a boundary date or an Unknown level. Trust, disabled, expiry and validity come from
 * the key only when it is a PrimaryPublicKey. The private state getters feed both the text
 * summaries and the status icons, and GupImageHelper merges those icons into one bitmap. The
 * secret-key check asks the GnuPGKeyList singleton once and keeps the answer for the object's
 * lifetime. ToString joins most displayed values so MatchesFilter can search them, and the static
 * ConvertKeys methods wrap whole lists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Belviren.GUI;
using Belviren.GPG;
using System.Globalization;
using Belviren.Tools;

namespace Belviren.KeyManagement
{
    /// <summary>
    ///     Generates evaluated informations from given key
    /// </summary>
    public class ExtendedKey
    {

        /// <summary>
        /// May be null, and most getters return a fallback value in that case. MatchesFilter and
        /// the implicit conversion use it directly, so they need a non-null key and a non-null
        /// wrapper.
        /// </summary>
        private Belviren.GPG.PrimaryKey key;
        /// <summary>
        /// Caches the secret-key lookup. Null means the lookup has not run yet. Once set, it is
        /// never cleared, so a secret key added or removed later is not reflected by this wrapper.
        /// </summary>
        private bool? isSecretKeyBuffered;

        /// <summary>
        ///     Encapsulates a GPG key
        /// </summary>
        /// <param name="key"></param>
        public ExtendedKey(Belviren.GPG.PrimaryKey key)
        {
            this.key = key;
            // Starting at null delays the key-list query until IsSecretKey is first read.
            isSecretKeyBuffered = null;
        }

        /// <summary>
        ///     Returns the passed extended keys native object
        /// </summary>
        /// <param name="extendedKey"></param>
        /// <returns></returns>
        public static implicit operator Belviren.GPG.PrimaryKey(ExtendedKey extendedKey)
        {
            // Lets an ExtendedKey be passed wherever a PrimaryKey is expected. The wrapped
            // reference itself is returned, so the result can be null.
            return extendedKey.key;
        }

        /// <summary>
        ///     For search functions
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Joins the values with no separators. The date and length parts use the current
            // culture's formatting. Reading StrKeyType here can trigger the one-time secret-key
            // lookup, and StrStatus_Total adds the status words so a filter can match them too.
            return this._UserID + CreateDate.ToString() + ExpireDate.ToString() + Fingerprint + KeyLength.ToString() +
                LongKeyID + MailAddress + QualifiedNameAndKey + ShortKeyID + StrKeyType + StrOwnerTrust + StrStatus_Total;
        }

        /// <summary>
        ///     If key is a primary public key this method returns the key or null.
        /// </summary>
        public PrimaryPublicKey PrimPubKey
        {
            // The as-cast yields null both when no key is wrapped and when the key is some other
            // PrimaryKey type. Trust, validity, expiry and disabled therefore fall back to
            // defaults for such keys.
            get { return this.key as PrimaryPublicKey; }
        }

        /// <summary>
        ///     Returns the user id's of the key as string
        /// </summary>
        public string _UserID
        {
            get
            {
                // Same pattern as the other identity getters: delegate to the key, or return an
                // empty string when there is none.
                if (this.key != null)
                {
                    return this.key.UserIDAsString;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///     Returns the mail address extracted from the UserId
        /// </summary>
        public string MailAddress
        {
            get
            {
                if (this.key != null)
                {
                    return this.key.MailAddress;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///     Returns the 8 digit key id
        /// </summary>
        public string ShortKeyID
        {
            get
            {
                if (this.key != null)
                {
                    return this.key.ShortKeyID;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///     Returns the fingerprint of the key
        /// </summary>
        public string Fingerprint
        {
            get
            {
                if (this.key != null)
                {
                    return this.key.Fingerprint;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///     Returns the fingerprint as space groupped string (4 digits then space)
        /// </summary>
        public string SpacedFingerprint
        {
            get
            {
                // Fingerprint already returns an empty string for a missing key, so the length
                // check covers that case and returns the empty string unchanged.
                string spacedKey = this.Fingerprint;
                if (spacedKey.Length < 4)
                {
                    return spacedKey;
                }

                // Integer division sets the group count. A 40-character fingerprint gives 10
                // groups taken at offsets 0, 4, ..., 36, joined by 9 spaces into 49 characters.
                string[] keyParts = new string[spacedKey.Length / 4];
                for (int i = 0; i < keyParts.Length; i++)
                {
                    keyParts[i] = spacedKey.Substring(i * 4, 4);
                }

                return string.Join(" ", keyParts);
            }
        }

        /// <summary>
        ///     Returns the 16 digit key id without spaces
        /// </summary>
        public string LongKeyID
        {
            get
            {
                if (this.key != null)
                {
                    return this.key.LongKeyID;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///     Returns the 16 digit key id with spaces
        /// </summary>
        public string SpacedLongKeyID
        {
            get
            {
                if (this.key != null)
                {
                    return this.key.SpacedLongKey;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///     returns the best key id of the key.
        /// </summary>
        public string BestKeyId
        {
            get
            {
                if (this.key != null)
                {
                    return this.key.BestKeyId;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///     returns the maximal key id of the key for the specified type
        /// </summary>
        public string MaxKeyId(MaxKeyIdType maxKeyIdType)
        {
            // Delegates the choice of id to the key for the given type, and returns an empty
            // string without a key.
            if (this.key != null)
            {
                return this.key.MaxKeyId(maxKeyIdType);
            }
            return string.Empty;
        }

        /// <summary>
        ///     Returns true if the search string is in this object
        /// </summary>
        /// <param name="filterText"></param>
        /// <returns></returns>
        public bool MatchesFilter(string filterText)
        {
            // Returns true as soon as the key's own IsMatchingSearch succeeds. The ToString
            // concatenation, which may run the key-list query, is built only when that search
            // fails. String.Contains is an ordinal, case-sensitive test, so this second step is
            // exact-case.
            return this.key.IsMatchingSearch(filterText, false, true) || ToString().Contains(filterText);
        }

        /// <summary>
        ///     Returns the key length of the key (e.g. 2048) or -1 if there is no key
        /// </summary>
        public short KeyLength
        {
            get
            {
                if (this.key == null)
                {
                    // -1 is returned instead of reading from a null key.
                    return -1;
                }
                return this.key.KeyLength;
            }
        }

        /// <summary>
        ///     Returns the qualified name and mail address together with the key id
        /// </summary>
        public string QualifiedNameAndKey
        {
            get
            {
                if (this.key != null)
                {
                    return this.key.QualifiedNameAndKey;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///     Returns the create date
        /// </summary>
        public DateTime CreateDate
        {
            get
            {
                if (this.key != null)
                {
                    return this.key.CreateDate;
                }
                // MinValue for a missing key makes StrCreateDate format the earliest representable
                // date rather than fail.
                return DateTime.MinValue;
            }
        }

        /// <summary>
        ///     Returns the create date as short date string
        /// </summary>
        public string StrCreateDate
        {
            get
            {
                // Uses the current culture's short date pattern, so the text differs between
                // locales.
                return this.CreateDate.ToShortDateString();
            }
        }

        /// <summary>
        ///     Returns the expire date
        /// </summary>
        public DateTime ExpireDate
        {
            get
            {
                if (this.key != null)
                {
                    return this.key.ExpireDate;
                }
                // MaxValue is returned for a missing key. StrExpireDate and the Expired fallback
                // both treat MaxValue as having no expiry.
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        ///     Returns the expire date as short date string
        /// </summary>
        public string StrExpireDate
        {
            get
            {
                // Any key whose ExpireDate equals DateTime.MaxValue, including a missing key,
                // shows the ResourceText129 text instead of a date.
                if (this.ExpireDate != DateTime.MaxValue)
                {
                    return this.ExpireDate.ToShortDateString();
                }
                else
                {
                    return UiResources.ResourceText129();
                }
            }
        }

        /// <summary>
        ///     Returns the owner trust level
        /// </summary>
        private KeyTrustLevel OwnerTrust
        {
            get
            {
                // Only ImgOwnerTrust reads this. Keys that are not primary public keys report
                // Unknown.
                PrimaryPublicKey pubKey = PrimPubKey;
                if (pubKey != null)
                {
                    return pubKey.OwnerTrust;
                }

                return KeyTrustLevel.Unknown;
            }
        }

        /// <summary>
        ///     Returns the trust level
        /// </summary>
        public KeyTrustLevel Trust
        {
            get
            {
                // Trust, not OwnerTrust, drives TrustIsRevoked, the revoked texts and icons, and
                // the trusted bit in StrStatusTotal_Number.
                PrimaryPublicKey pubKey = PrimPubKey;
                if (pubKey != null)
                {
                    return pubKey.Trust;
                }
                
                return KeyTrustLevel.Unknown;
            }
        }

        /// <summary>
        ///     Returns true, when is key is disabled
        /// </summary>
        public bool Disabled
        {
            get
            {
                PrimaryPublicKey pubKey = PrimPubKey;
                // A missing or non-public key counts as disabled. It gets the disabled text, the
                // disabled icons and the 8 in StrStatusTotal_Number.
                if (pubKey == null)
                {
                    return true;
                }
                return pubKey.Disabled;
            }
        }

        /// <summary>
        ///     Returns true, when is key is secret
        /// </summary>
        public bool IsSecretKey
        {
            get
            {
                if (this.key == null)
                {
                    // A missing key returns false without filling the cache.
                    return false;
                }
                if (!this.isSecretKeyBuffered.HasValue)
                {
                    // Any non-empty result for this key's BestKeyId counts as secret. The stored
                    // answer spares later reads of StrKeyType, ImgKeyType and ToString from
                    // repeating the query.
                    this.isSecretKeyBuffered = GnuPGKeyList.Instance().SecretKeys(this.key.BestKeyId, GnuPGKeyCacheObject.EKeyUsage.AllKeyUsages, false).Count > 0;
                }
                return this.isSecretKeyBuffered.Value;
            }
        }

        /// <summary>
        ///     Returns true, when the key trust is revoked
        /// </summary>
        private bool TrustIsRevoked
        {
            get
            {
                // The revoked text, both revoked icons and the 2 in StrStatusTotal_Number all
                // depend on this comparison.
                return this.Trust == KeyTrustLevel.Revoked;
            }
        }

        /// <summary>
        ///     Returns true, when current day is greater than key expire date.
        /// </summary>
        private bool Expired
        {
            get
            {
                PrimaryPublicKey pubKey = PrimPubKey;
                if (pubKey == null)
                {
                    // Compares today's date at midnight with ExpireDate, and only a strictly later
                    // day counts as expired. A key whose ExpireDate is today at midnight or later
                    // is therefore not expired, and a missing key with ExpireDate MaxValue never
                    // is.
                    return DateTime.Today.CompareTo(this.ExpireDate) > 0;
                }
                return pubKey.Expired;
            }
        }

        /// <summary>
        ///     Returns the key validiy
        /// </summary>
        private KeyValidity Validity
        {
            get
            {
                PrimaryPublicKey pubKey = PrimPubKey;
                if (pubKey == null)
                {
                    // Unknown for missing or non-public keys. ImgValidity_Status shows it with the
                    // same icon as unlisted validity values.
                    return KeyValidity.Unknown;
                }
                return pubKey.Validity;
            }
        }


        /// <summary>
        ///     Returns the owner trust level as readable string
        /// </summary>
        public string StrOwnerTrust
        {
            get
            {
                PrimaryPublicKey pubKey = PrimPubKey;
                if (pubKey != null)
                {
                    // Falls back first to the text for Unknown and then to an empty string, so a
                    // public key never yields null. A non-public key gives an empty string, not
                    // the Unknown text.
                    return Belviren.GPG.Key.TrustLevelToString(pubKey.OwnerTrust) ?? Belviren.GPG.Key.TrustLevelToString(KeyTrustLevel.Unknown) ?? string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///     Returns the owner trust level as integer
        /// </summary>
        public int IntOwnerTrust
        {
            get
            {
                PrimaryPublicKey pubKey = PrimPubKey;
                if (pubKey != null)
                {
                    // The numeric form comes from Belviren.GPG.Key. -1 marks a key that is not a
                    // primary public key.
                    return Belviren.GPG.Key.OwnerTrustLevelToInt(pubKey.OwnerTrust);
                }
                return -1;
            }
        }

        /// <summary>
        ///     Returns the trust level as readable string
        /// </summary>
        public string StrTrust
        {
            get
            {
                PrimaryPublicKey pubKey = PrimPubKey;
                if (pubKey != null)
                {
                    return Belviren.GPG.Key.TrustLevelToString(pubKey.Trust) ?? Belviren.GPG.Key.TrustLevelToString(KeyTrustLevel.Unknown) ?? string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///     Returns the key type (public|Secret) as readable string.
        /// </summary>
        public string StrKeyType
        {
            get
            {
                // The first use may run the key-list query through IsSecretKey.
                if (IsSecretKey)
                {
                    return UiResources.ResourceText134();
                }
                return UiResources.ResourceText135();
            }
        }

        /// <summary>
        ///     Returns the key trust revocation state as readable string
        /// </summary>
        private string StrOwnerTrustText
        {
            get
            {
                // Starts with the non-revoked text and swaps it only when Trust is Revoked.
                // StrDisabledText and StrExpiredText follow the same default-then-override
                // pattern.
                string text = UiResources.ResourceText123();
                if (TrustIsRevoked)
                {
                    text = UiResources.ResourceText124();
                }
                return text;
            }
        }

        /// <summary>
        ///     Returns the disable state as readable string
        /// </summary>
        private string StrDisabledText
        {
            get
            {
                string displayString = UiResources.ResourceText120();
                if (Disabled)
                {
                    displayString = UiResources.ResourceText119();
                }
                return displayString;
            }
        }

        /// <summary>
        ///     Returns the validity state as readable string
        /// </summary>
        private string StrValidityText
        {
            get
            {
                // Unlike the other state texts, this one comes straight from Belviren.GPG.Key, and
                // it is based on Unknown for non-public keys.
                return Belviren.GPG.Key.ValidityToString(Validity);
            }
        }

        /// <summary>
        ///     Returns the expire state as readable string
        /// </summary>
        private string StrExpiredText
        {
            get
            {
                string displayString = UiResources.ResourceText122();
                if (Expired)
                {
                    displayString = UiResources.ResourceText121();
                }
                return displayString;
            }
        }
        /// <summary>
        ///     Returns the  state as readable string
        ///     example: revoked, disabled, expired, not valid
        /// </summary>
        public string StrStatus_Total
        {
            get
            {
                // Always four parts in the order disabled, expired, revocation, validity, joined
                // by single spaces, whatever each state is. ToString includes this text, so status
                // words are searchable.
                return StrDisabledText + " " + StrExpiredText + " " + StrOwnerTrustText + " " + StrValidityText;
            }
        }
        /// <summary>
        ///     Returns the key status as readable string
        ///     example: revoked, expired
        /// </summary>
        public string StrStatus_Total_KeyServer
        {
            get
            {
                // Leaves out the disabled and validity parts and keeps only expiry and revocation.
                return StrExpiredText + " " + StrOwnerTrustText;
            }
        }

        /// <summary>
        ///     Returns the key type as an image
        /// </summary>
        public System.Drawing.Image ImgKeyType
        {
            get
            {
                if (IsSecretKey)
                {
                    return UiResources.ResourceImage26();
                }
                return UiResources.ResourceImage27();
            }
        }

        /// <summary>
        ///     Returns key disabled state as an image
        /// </summary>
        private System.Drawing.Image ImgDisabled
        {
            get
            {
                // Uses different images from ImgDisabled_Status. This one goes into ImgTotal, and
                // the other goes into ImgTotal_Status.
                System.Drawing.Image img = UiResources.ResourceImage38();
                if (Disabled)
                {
                    img = UiResources.ResourceImage37();
                }
                return img;
            }
        }

        /// <summary>
        ///     Returns the trust level as an image
        /// </summary>
        public System.Drawing.Image ImgOwnerTrust
        {
            get
            {
                // ResourceImage5 is the default for every level not listed below, including the
                // Unknown that OwnerTrust returns for non-public keys.
                System.Drawing.Image img = UiResources.ResourceImage5();
                switch (OwnerTrust)
                {
                    case KeyTrustLevel.FullTrust:
                        img = UiResources.ResourceImage3();

                        break;
                    case KeyTrustLevel.Marginal:
                        img = UiResources.ResourceImage7();

                        break;
                    case KeyTrustLevel.NoTrust:
                        img = UiResources.ResourceImage6();

                        break;
                    case KeyTrustLevel.Ultimate:
                        img = UiResources.ResourceImage4();

                        break;
                }
                return img;
            }
        }

        /// <summary>
        ///     Returns key trust revocation state as an image
        /// </summary>
        private System.Drawing.Image ImgRevoked
        {
            get
            {
                System.Drawing.Image img = UiResources.ResourceImage35();
                if (TrustIsRevoked)
                {
                    img = UiResources.ResourceImage22();
                }
                return img;
            }
        }

        /// <summary>
        ///     Returns the key status total as readable image
        ///     example: revoked, disabled, expired, not valid
        /// </summary>
        public System.Drawing.Image ImgTotal
        {
            get
            {
                // Calls GupImageHelper again on every read, with the images in the order key type,
                // owner trust, disabled, revocation. The remaining arguments are passed through
                // unchanged. Reading ImgKeyType here can trigger the secret-key lookup if it has
                // not run yet.
                return GupImageHelper.GetSingleBitmapFromImageList(new List<System.Drawing.Image>() { this.ImgKeyType, this.ImgOwnerTrust, this.ImgDisabled, this.ImgRevoked }, 2, -1, LeftRightAlignment.Right);
            }
        }

        /// <summary>
        ///     Returns the disabled state as readable image
        /// </summary>
        private System.Drawing.Image ImgDisabled_Status
        {
            get
            {
                if (Disabled)
                {
                    return UiResources.ResourceImage8();
                }
                return UiResources.ResourceImage9();
            }
        }

        /// <summary>
        ///     Returns the expired state as readable image
        /// </summary>
        private System.Drawing.Image ImgExpires_Status
        {
            get
            {
                if (Expired)
                {
                    return UiResources.ResourceImage10();
                }
                return UiResources.ResourceImage11();
            }
        }

        /// <summary>
        ///     Returns the key trust revocation state as readable image
        /// </summary>
        private System.Drawing.Image ImgValid_Status
        {
            get
            {
                if (TrustIsRevoked)
                {
                    return UiResources.ResourceImage1();
                }
                return UiResources.ResourceImage2();
            }
        }

        /// <summary>
        ///     Returns the key validity as readable image
        /// </summary>
        public System.Drawing.Image ImgValidity_Status
        {
            get
            {
                // Unknown and any unlisted value both map to ResourceImage23, so only Full and
                // Marginal get their own icons.
                switch (Validity)
                {
                    case KeyValidity.Unknown:
                        {
                            return UiResources.ResourceImage23();
                        }
                    case KeyValidity.Full:
                        {
                            return UiResources.ResourceImage25();
                        }
                    case KeyValidity.Marginal:
                        {
                            return UiResources.ResourceImage24();
                        }
                    default:
                        {
                            return UiResources.ResourceImage23();
                        }
                }
            }
        }

        /// <summary>
        ///     Returns the key status total as readable image
        ///     example: revoked, disabled, expired, not valid
        /// </summary>
        public System.Drawing.Image ImgTotal_Status
        {
            get
            {
                // Built the same way as ImgTotal, but from the status icons in the order disabled,
                // expiry, revocation, validity.
                return GupImageHelper.GetSingleBitmapFromImageList(new List<System.Drawing.Image>() { this.ImgDisabled_Status, this.ImgExpires_Status, this.ImgValid_Status, this.ImgValidity_Status }, 2, -1, LeftRightAlignment.Right);
            }
        }

        /// <summary>
        ///     Returns the key status total as readable image
        ///     example: revoked, expired
        /// </summary>
        public System.Drawing.Image ImgTotal_StatusServer
        {
            get
            {
                // The key-server variant uses only expiry and revocation, matching
                // StrStatus_Total_KeyServer.
                return GupImageHelper.GetSingleBitmapFromImageList(new List<System.Drawing.Image>() { this.ImgExpires_Status, this.ImgValid_Status }, 2, -1, LeftRightAlignment.Right);
            }
        }

        /// <summary>
        ///     Returns the key status as evaluated number
        ///     Number = + disabled  (8)
        ///              + Expired   (4)
        ///              + Revoked   (2)
        ///              + Trusted   (1)
        /// </summary>
        public string StrStatusTotal_Number
        {
            get
            {
                // Adds up the flag values. A disabled, expired key with Full trust gives 8 + 4 + 1
                // = 13. The revoked and trusted checks both test Trust, so 2 and 1 never occur
                // together: results range from 0 to 14, and 3, 7, 11 and 15 cannot occur.
                int value = 0;
                if (this.Disabled)
                {
                    value = value + 8;
                }
                if (Expired)
                {
                    value = value + 4;
                }
                if (this.TrustIsRevoked)
                {
                    value = value + 2;
                }
                if (this.Trust == KeyTrustLevel.FullTrust || this.Trust == KeyTrustLevel.Ultimate)
                {
                    value = value + 1;
                }
                // The invariant culture keeps the digits the same in every user locale.
                return value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        ///     Converts the List of Belviren.GPG.PrimaryKey to a List of ExtendedKeys
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        internal static List<ExtendedKey> ConvertKeys(List<PrimaryKey> keys)
        {
            // Builds one wrapper per element, in the same order. Each wrapper has its own empty
            // secret-key cache, and a null entry becomes a wrapper around a null key.
            return keys.ConvertAll<ExtendedKey>(delegate (PrimaryKey key) { return new ExtendedKey(key); });
        }

        /// <summary>
        ///     Converts the List of Belviren.GPG.PrimaryPublicKey to a List of ExtendedKeys
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        internal static List<ExtendedKey> ConvertKeys(List<PrimaryPublicKey> keys)
        {
            // This overload is needed because a List of PrimaryPublicKey does not convert to a
            // List of PrimaryKey.
            return keys.ConvertAll<ExtendedKey>(delegate (PrimaryPublicKey key) { return new ExtendedKey(key); });
        }
    }
}
