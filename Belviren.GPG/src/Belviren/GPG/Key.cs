using System;
using System.Collections.Generic;
using Belviren.Tools;
using Belviren.GPG.Properties;

namespace Belviren.GPG {
    /// <summary>
    /// Key represents a single key on the key-ring.
    ///
    /// <para>
    ///     This class is a non-sealed class, and is the base-implementation for all keys. Subclasses can override whatever they
    ///     want to and add properties, but the properties defined in there will be available to any subclass.
    /// </para>
    /// 
    /// <para>
    ///     This class represents an immutable property of a key, which is to say that it represents the properties which
    ///     are on the Public-part of the key. It can be used to neatly represent the subset as defined as the needed "output".
    /// </para>
    /// 
    /// <para>
    ///     The property properties/fields in this class are to be accessed using the standard public properties, a effort has
    ///     been taken to minimize the exposure of internal fields. Additionally, properties with a "protected set" accessors 
    ///     are able to be modified by subclasses.
    /// </para>
    /// </summary>
    public class Key : IKey, IPureKey {

        /// <summary>
        /// Entscheidungsdelegat um entscheiden zu können ob ein Schlüssel in die Liste eingetragen wird.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public delegate bool KeyCondition(Key key);

        /// <summary>
        /// Delegat um im Listview einer Schlüsselliste den Schlüssel für Passphrasenänderungen
        /// zu markieren.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public delegate string KeyMarkString(Key key);

        /// <summary>
        /// Initializes a new, empty instance of the key. This constructor is only for 
        /// internal use.
        /// </summary>
        protected Key() { }

        /// <summary>
        /// Initializes a new instance of key based on the key properties given at input.
        /// </summary>
        /// <param name="keyId">One out of Fingerprint, Long- or Shortkeyid</param>
        /// <exception cref="FormatException">The key-id string of the shortkeyid is {0}.</exception>
        public Key(string keyId) {
            this.SetKeyAll(keyId);
        }

        /// <summary>
        /// Creation date (UTC)
        /// </summary>
        public DateTime CreateDate { get { return _creationDate; } protected set { _creationDate = value; } }
        private DateTime _creationDate;


        /// <summary>
        /// Expiration date
        /// </summary>
        public DateTime ExpireDate { get { return _expireDate; } }
        private DateTime _expireDate;

        internal void SetKeyExpireDate(DateTime date) {
            _expireDate = date;
        }

        /// <summary>
        /// Record types of gpg's --with-colons listing.
        /// </summary>
        public static class RecordType {
            public const string Sig = "sig";
            public const string RevSig = "rev";
        }

        /// <summary>
        /// Capability letter of a disabled key in gpg's --with-colons listing.
        /// </summary>
        protected const string KeyDisabledString = "D";

        /// <summary>
        /// Remaining time until the expiration date.
        /// </summary>
        public TimeSpan ExpiresIn {
            get {
                return this.ExpireDate.Date - DateTime.Now.Date; 
            }
        }

        /// <summary>
        /// Qualified name + Id in short form in the following pattern:
        /// Qualified - Name &lt;someone@domain&gt; - [ID(SHORT)]
        /// </summary>
        public virtual string QualifiedNameAndKey {
            get {
                string qualifiedName = this.QualifiedName;
                if (this.ShortKeyID != null && !this.ShortKeyID.StartsWith("0x")) {
                    qualifiedName = qualifiedName + " [" + ShortKeyID + "]";
                }
                return qualifiedName;
            }
        }

        /// <summary>
        /// Readable Name / e-mail identification
        /// </summary>
        public virtual string QualifiedName {
            get {
                return this.UserID.Value;
            }
        }

        /// <summary>
        /// Ermittelt die beste UserID anhand des gegebenen Suchstrings.
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public virtual string GetQualifiedNameWithSubString(string search) {
            if (!string.IsNullOrEmpty(search)) {
                // nach altem name suchen
                if (UserID.Value.IndexOf(search, System.StringComparison.CurrentCultureIgnoreCase) >= 0) {
                    return UserID.Value;
                }
                // nach neuen namen suchen
                foreach (UserID subUserId in AdditionalUserIDs) {
                    if (subUserId.Value.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0) {
                        return subUserId.Value;
                    }
                }
            }
            return UserID.Value;
        }

        /// <summary>
        /// Available user-ids
        /// </summary>
        public virtual UserID UserID { get; protected set; }

        /// <summary>
        /// 
        /// Per Klick aus der Form ausgelagert
        /// 
        /// </summary>
        public virtual string UserIDAsString {
            get {
                if (UserID == null || UserID.Value == null) { return string.Empty; }
                return UserID.Value;
            }
        }

        /// <summary>
        /// Other user-ids
        /// </summary>
        public virtual List<UserID> AdditionalUserIDs { get; protected set; }

        /// <summary>
        /// Returns the fingerprint if present and only if needed so. Otherwise the
        /// long-key is returned, or short-key is returned in this specific order. This
        /// property is mostly used for creating list of keys and place "something"
        /// of unique identification on the screen not a filler such as "0x0000 0x000" which
        /// is plain useless cryptograpthically scoped.
        /// </summary>
        public string BestKeyId { get { return this.MaxKeyId(IsV3Fingerprint ? MaxKeyIdType.FingerPrint : MaxKeyIdType.ShortID); } }

        /// <summary>
        /// Returns the highest possible Keyid of this key. <seealso cref="MaxKeyIdType"/>
        /// </summary>
        /// <param name="maxKeyIdType"></param>
        /// <returns></returns>
        public string MaxKeyId(MaxKeyIdType maxKeyIdType) {
            switch (maxKeyIdType) {
                case MaxKeyIdType.FingerPrint:
                    if (!string.IsNullOrEmpty(Fingerprint)) { return Fingerprint; }
                    else if (!string.IsNullOrEmpty(LongKeyID)) { return LongKeyID; }
                    break;
                case MaxKeyIdType.LongID:
                    if (!string.IsNullOrEmpty(LongKeyID)) { return LongKeyID; }
                    break;
            }
            return ShortKeyID; // default=shortkey or nullvalue if none is available
        }

        private bool IsV3Fingerprint; // = false;
        private string _keyId = string.Empty;

        /// <summary>
        /// Fingerprint
        /// </summary>
        public virtual string Fingerprint {
            get {
                return this._keyId;
            } set {
                if (value == null || (value.Length != 40 && value.Length != 32)) {
                    throw new ArgumentException(value);
                }
                this._keyId = value;
                this.IsV3Fingerprint = this._keyId.Length == 32;
                if (!this.IsV3Fingerprint && string.IsNullOrEmpty(LongKeyID)) {
                    LongKeyID = value.Substring(24, 16);
                }
            }
        }

        /// <summary>
        /// Returns the fingerprint with a blank after every 4th character.
        /// </summary>
        public virtual string SpacedFingerprint {
            get {
                return GupString.SplitToBlocks(Fingerprint, 4, " ");
            }
        }

        /// <summary>
        /// Returns the long keyvalue with a blank after every 8th character.
        /// </summary>
        public virtual string SpacedLongKey {
            get {
                return GupString.SplitToBlocks(LongKeyID, 8, " ");
            }
        }

        private string _longKeyId = string.Empty;

        /// <summary>
        /// 16 Character long KeyId
        /// </summary>
        public virtual string LongKeyID {
            get {
                return this._longKeyId;
            }
            protected set {
                if (value == null || value.Length != 16) {
                    throw new ArgumentException(value);
                }
                this._longKeyId = value;
                if (string.IsNullOrEmpty(ShortKeyID)) {
                    ShortKeyID = value.Substring(8, 8);
                }
            }
        }

        private string _shortKeyId;

        /// <summary>
        /// 8 Character short KeyId
        /// </summary>
        public virtual string ShortKeyID {
            get {
                return this._shortKeyId;
            }
            protected set {
                this._shortKeyId = value;
            }
        }

        /// <summary>
        /// Generates the correct KeyID.
        /// LongID --> 16 chars
        /// ShortID --> 8 chars
        /// FPR --> 40 chars
        /// </summary>
        /// <param name="keyOrFingerPrint"></param>
        public void SetKeyAll(string keyOrFingerPrint) {
            //Trennung nach Länge des KeyID-strings

            if (keyOrFingerPrint.Length > 16) {
                this.Fingerprint = keyOrFingerPrint;
                return;
            }
            if (keyOrFingerPrint.Length == 16) {
                this.LongKeyID = keyOrFingerPrint;
                return;
            }
            if (keyOrFingerPrint.Length == 8) {
                this.ShortKeyID = keyOrFingerPrint;
                return;
            }
            throw new FormatException("The key-id string of the shortkeyid is " + keyOrFingerPrint.Length + " long but typical is 8, 16 or 40 characters.");
        }

        /// <summary>
        /// Primary key algorithm, as a GPG Algorithm ID
        /// </summary>
        public virtual Algorithm Algorithm { get; protected set; }

        /// <summary>
        /// Primary key length
        /// </summary>
        public virtual short KeyLength { get; protected set; }

        /// <summary>
        /// Primary ECC key algorithm, as a GPG Algorithm ID, ECDSA or EDDSA
        /// </summary>
        public virtual Algorithm ECCAlgorithm { get; protected set; }

        /// <summary>
        /// Primary key curve, for example nistp256
        /// </summary>
        public virtual string KeyCurve { get; protected set; }

        /// <summary>
        /// Key capabilities, converts the Capabilities string into KeyCapabilities flags
        /// </summary>
        public virtual KeyCapabilities KeyCapabilities { get; protected set; }

        private string _keygrip;

        /// <summary>
        /// Keygrip
        /// </summary>
        public virtual string KeyGrip {
            get {
                return this._keygrip;
            }
            set {
                this._keygrip = value;
            }
        }

        /// <summary>
        /// Returns a fingerprint of the key.
        /// </summary>
        public IFingerprint IFingerprint {
            get {
                if (IsV3Fingerprint) {
                    return new FingerprintV3(Fingerprint, this.LongKeyID);
                } else {
                    return new Fingerprint(Fingerprint);
                }
            }
        }

        private string _mailAddress = string.Empty;
        /// <summary>
        /// Gets the primary mail address by an already parsed UserId. Alternatively you
        /// can try the Secret-Key-Blob, but this information is not Present after parsing the key-data.
        /// </summary>
        public virtual string MailAddress {
            get {
                if (string.IsNullOrEmpty(this._mailAddress)) {
                    this._mailAddress = this.UserID.MailAddress;
                }
                return this._mailAddress;
            }
        }

        /// <summary>
        /// Erfragt den Schlüsselort.
        /// </summary>
        public virtual KeyLocation KeyLocation { get; set; }

        /// <summary>
        /// Wandelt eine Datumsangabe (yyyyMMddTHHmmss oder Sekunden seit 1970) in ein Datum um.
        /// </summary>
        internal static DateTime ParseDateString(string @field, DateTimeKind kind) {
            if (string.IsNullOrEmpty(@field)) { return DateTime.MaxValue; }
            DateTime ret;
            try {
                if (@field.Contains("T")) {
                    var year = int.Parse(@field.Substring(0, 4));   // yyyymmddThhmmss
                    var month = int.Parse(@field.Substring(4, 2));
                    var day = int.Parse(@field.Substring(6, 2));
                    var hour = int.Parse(@field.Substring(9, 2));   // ignore the T at position 8
                    var min = int.Parse(@field.Substring(11, 2));
                    var sec = int.Parse(@field.Substring(13, 2));

                    ret = new DateTime(year, month, day, hour, min, sec, kind);
                } else {
                    ret = new DateTime(1970, 1, 1, 0, 0, 0, kind); // default... 1970->0 sec
                    ret = ret.AddSeconds(double.Parse(@field));
                }
            }
            catch (ArgumentOutOfRangeException) {
                ret = DateTime.MaxValue;
            }
            catch {
                throw new ArgumentException("DateFormat unexpected.");
            }
            return ret;
        }

        /// <summary>
        /// Name des Schlüsseltyps (für Massendatengenerierung und visuelle Verarbeitung).
        /// </summary>
        protected virtual string KeyTyp {
            get {
                return "public_key";
            }
        }

        /// <summary>
        /// Erfragt den Vertauenslevel.
        /// 
        /// </summary>
        /// <returns></returns>
        public static string TrustLevelToString(KeyTrustLevel trust) {
            switch (trust) {
                case KeyTrustLevel.Disabled:
                    return Resources.STR_TRUSTLVL_DISABLED;
                case KeyTrustLevel.Expired:
                    return Resources.STR_TRUSTLVL_EXPIRED;
                case KeyTrustLevel.FullTrust:
                    return Resources.STR_TRUSTLVL_FULL;
                case KeyTrustLevel.Marginal:
                    return Resources.STR_TRUSTLVL_MARGINAL;
                case KeyTrustLevel.NoTrust:
                    return Resources.STR_TRUSTLVL_NO_TRUST;
                case KeyTrustLevel.Revoked:
                    return Resources.STR_TRUSTLVL_REVOKED;
                case KeyTrustLevel.Ultimate:
                    return Resources.STR_TRUSTLVL_ULTIMATE;
                case KeyTrustLevel.Undefined:
                    return Resources.STR_TRUSTLVL_UNDEFINED;
                case KeyTrustLevel.Unknown:
                    return Resources.STR_TRUSTLVL_UNKNOWN;
                case KeyTrustLevel.UnknownOwnerTrust:
                    return Resources.STR_TRUSTLVL_UNKNOWN_OWNER_TRUST;
            }
            return null;
        }

        public static int OwnerTrustLevelToInt(KeyTrustLevel trust) {
            switch (trust) {
                case KeyTrustLevel.FullTrust:
                    return 1;//full
                case KeyTrustLevel.Marginal:
                    return 2;//marginal
                case KeyTrustLevel.NoTrust:
                    return 3;//none
                case KeyTrustLevel.Ultimate:
                    return 0;//ultimate
                case KeyTrustLevel.Undefined:
                    return 4;//undefined
                case KeyTrustLevel.UnknownOwnerTrust:
                    return 5;//unknown
            }
            return -1;
        }

        /// <summary>
        /// Erfragt die Gültigkeit.
        /// </summary>
        /// <returns></returns>
        public static string ValidityToString(KeyValidity validity) {
            switch (validity) {
                case KeyValidity.Unknown: return Resources.STR_VALIDITY_UNKNOWN;
                case KeyValidity.Invalid: return Resources.STR_VALIDITY_INVALID;
                case KeyValidity.Valid: return Resources.STR_VALIDITY_VALID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Erfragt die Schlüsselcapabilities welches auf dem Wirt gesichert ist.
        /// </summary>
        /// <returns></returns>
        public static KeyCapabilities ParseCapabilities(string field) {
            //alle unterstützten Methoden ausgeben
            KeyCapabilities capabilities = 0;
            if (field.IndexOf("E", System.StringComparison.Ordinal) != -1) {
                capabilities |= KeyCapabilities.Encrypt;
            }
            if (field.IndexOf("S", System.StringComparison.Ordinal) != -1) {
                capabilities |= KeyCapabilities.Sign;
            }
            if (field.IndexOf("C", System.StringComparison.Ordinal) != -1) {
                capabilities |= KeyCapabilities.Certify;
            }
            if (field.IndexOf("A", System.StringComparison.Ordinal) != -1) {
                capabilities |= KeyCapabilities.Authenticate;
            }

            return capabilities;
        }

        /// <summary>
        /// Fügt einen Benutzer hinzu.
        /// </summary>
        /// <param name="uid">Die Benutzer-ID welche hinzugefügt werden soll.</param>
        /// <returns></returns>
        public void AddUserID(UserID uid) {
            if (this.UserID == null) {
                this.UserID = uid;
            } else {
                if (this.AdditionalUserIDs == null) { this.AdditionalUserIDs = new List<UserID>(); }
                this.AdditionalUserIDs.Add(uid);
            }
        }

        /// <summary>
        /// Erfragt alle e-mailadressen. Dazu zählt die Primäre e-mailadresse und auch die
        /// weiteren angegebenen e-mailadressen. 
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllEmailAddresses() {
            List<string> retEmailAddresses = new List<string>();

            //prüfen ob eine haupt emailadresse vorhanden ist.
            if (!string.IsNullOrEmpty(this.MailAddress)) {
                //email in die liste wandern lassen.
                retEmailAddresses.Add(this.MailAddress);
            }

            //existieren weitere benutzer?
            if (AdditionalUserIDs != null) {
                //alle verfügbaren user ids durchgehen - uids sind die Benutzer die im Schlüssel mit einen = verknüpft wurden.
                foreach (UserID userId in AdditionalUserIDs) {
                    string uidMailAddress = userId.MailAddress;
                    if (!string.IsNullOrEmpty(uidMailAddress)) { retEmailAddresses.Add(uidMailAddress); }
                }
            }
            return retEmailAddresses;
        }

        /// <summary>
        /// Erfragt alle e-mailadressen. 
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAllEmailsFromList(IEnumerable<Key> keys) {
            List<string> retMailAddresses = new List<string>();
            foreach (Key key in keys) {
                retMailAddresses.AddRange(key.GetAllEmailAddresses());
            }
            return retMailAddresses;
        }

        /// <summary>
        /// Prüft anhand eines Keys ob die entsprechende E-Mailadresse existiert.
        /// </summary>
        /// <param name="emailAddressToFind"></param>
        /// <returns></returns>
        public bool FindEmailAddress(string emailAddressToFind) {
            List<string> keyMailAddresses = this.GetAllEmailAddresses();
            if ((keyMailAddresses != null) && (keyMailAddresses.Count > 0)) {
                emailAddressToFind = emailAddressToFind.ToLower();
                foreach (string keyMailAddress in keyMailAddresses) {
                    //prüfen ob Primäre-EmailAdresse passend zur Suche
                    if (keyMailAddress == emailAddressToFind) {
                        //email adresse entspricht der im key hinterlegten
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Prüft ob die Suche dem Schlüssel selbst entspricht.
        /// </summary>
        /// <param name="search"></param>
        /// <param name="allowIncompleteKeyID">Ermöglicht es auch unvollständige keyids anzugeben</param>
        /// <returns>true wenn der Suchstring zum Schlüssel gefunden wurde, ansonsten false.</returns>
        protected bool KeySearch(string search, bool allowIncompleteKeyID = false) {
            bool mute;
            return this.KeySearch(search, allowIncompleteKeyID, out mute);
        }

        /// <summary>
        /// Prüft ob die Suche dem Schlüssel selbst entspricht.
        /// </summary>
        /// <param name="search"></param>
        /// <param name="searchOnly">Die Suche wurde als nur-suche deklariert. Die Statements ^ am Anfang und $ am Ende werden entfernt,
        /// falls diese beim Regex-Suchmuster vorhanden sind.</param>
        /// <returns>true wenn der Suchstring zum Schlüssel gefunden wurde, ansonsten false.</returns>
        protected bool KeySearch(string search, bool allowIncompleteKeyID, out bool searchOnly) {
            //Prüfen ob nur der schlüssel selbst gesucht werden soll
            searchOnly = search.StartsWith("2:", System.StringComparison.InvariantCultureIgnoreCase);
            if (searchOnly) {
                //search only kennung entfernen.
                search = search.Substring(2);
            }

            if (allowIncompleteKeyID) {
                if (searchOnly) {
                    return this.Fingerprint.StartsWith(search, StringComparison.CurrentCultureIgnoreCase);
                } else {
                    return this.Fingerprint.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) > -1;
                }
            }

            // nach keyid prüfen
            if (search.Length == 8) {
                //prüfen der shortkeyid
                if (!string.IsNullOrEmpty(ShortKeyID) && ShortKeyID.Equals(search, StringComparison.CurrentCultureIgnoreCase)) {
                    return true;
                }
            } else if (search.Length == 16) {
                //prüfen der longkeyid
                if (!string.IsNullOrEmpty(LongKeyID) && LongKeyID.Equals(search, StringComparison.CurrentCultureIgnoreCase)) {
                    return true;
                }
            }
            //kompletter fingerprint || 16er || 8er || 32er (da das enigmail mist versaut hat...)
            if (!string.IsNullOrEmpty(Fingerprint)) {
                if (search.Length == 40 || search.Length == 16 || search.Length == 8 || search.Length == 32) {
                    if (this.Fingerprint.EndsWith(search, StringComparison.CurrentCultureIgnoreCase)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Prüft ob die Suche dieser entspricht.
        /// </summary>
        /// <param name="search"></param>
        /// <param name="isRegExp"></param>
        /// <returns></returns>
        public virtual bool IsMatchingSearch(string search, bool isRegExp = false, bool allowIncompleteKeyID = false) {
            if (isRegExp) {
                System.Text.RegularExpressions.Regex regExp = new System.Text.RegularExpressions.Regex(search, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (regExp.IsMatch(this.QualifiedNameAndKey)) {
                    return true;
                } else {
                    foreach (UserID userId in this.AdditionalUserIDs) {
                        if (regExp.IsMatch(userId.Value)) {
                            return true;
                        }
                    }
                }
            } else {
                if(KeySearch(search, allowIncompleteKeyID, out bool searchOnly)) {
                    return true;
                } else {
                    if (!searchOnly) {
                        if (this.QualifiedName.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0) {
                            return true;
                        }

                        foreach (UserID subUserId in this.AdditionalUserIDs) {
                            if (subUserId.Value.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0) {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Vergleicht Schlüssel nach qualifiedName.
        /// </summary>
        /// <param name="key1"></param>
        /// <param name="key2"></param>
        /// <returns></returns>
        public static int Compare(Key key1, Key key2) {
            return string.Compare(key1.UserIDAsString, key2.UserIDAsString);
        }

        /// <summary>
        /// Prüft auf gleichheit zwischen zwei Key-Instanzen.
        /// </summary>
        /// <param name="k1"></param>
        /// <param name="k2"></param>
        /// <returns></returns>
        public static bool operator ==(Key k1, Key k2) {
            try {
                //prüfen ob schlüsselinstanzen gegeben sind.
                //da null==null wahr ist wird hier erst ein Test durchgeführt.
                if ((k1 as object == null) && (k2 as object == null)) return true; //beide nichts = true
                if ((k1 as object == null) || (k2 as object == null)) return false; //einer ist nichts = false
                //beide sind tatsächlich instanzen im abarbeitungsfluss.

                //gibt es einen FPR?
                if (!string.IsNullOrEmpty(k1.Fingerprint) && !string.IsNullOrEmpty(k2.Fingerprint)) {
                    return (k1.Fingerprint.ToUpper() == k2.Fingerprint.ToUpper());
                }
                //Long check
                else if (!string.IsNullOrEmpty(k1.LongKeyID) && !string.IsNullOrEmpty(k2.LongKeyID)) {
                    return k1.LongKeyID.ToUpper() == k2.LongKeyID.ToUpper();
                }
                //oder short check
                else if (!string.IsNullOrEmpty(k1.ShortKeyID) && !string.IsNullOrEmpty(k2.ShortKeyID)) {
                    return (k1.ShortKeyID.ToUpper() == k2.ShortKeyID.ToUpper());
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Prüft auf ungleichheit zweier Keyinstanzen.
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static bool operator !=(Key data1, Key data2) {
            if (data1 == data2) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stringzuweisung.
        /// </summary>
        /// <param name="keyId">Kann ein Fingerprint, lange keyid oder kurze keyid sein.</param>
        /// <returns></returns>
        public static implicit operator Key(string keyId) {
            return new Key(keyId);
        }

        /// <summary>
        /// Prüft auf Gleichheit.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj) {
            if (obj == null) { return false; }
            if (obj is Key) { return this == (obj as Key); }
            return this == (Key)(obj.ToString());
        }

        /// <summary>
        /// Prüft die BestKeyId zweier Schlüssel auf Gleichheit, null ist erlaubt.
        /// </summary>
        /// <param name="key1"></param>
        /// <param name="key2"></param>
        /// <returns></returns>
        public static bool BestKeyIdEquals_NullAllowed(Key key1, Key key2) {
            //prüfen ob schlüsselinstanzen nichts sind ---> gleicht
            if (key1 as object == null && key2 as object == null) return true;

            //prüfen ob einer von den beiden nichts ist ---> Inkompatibel
            if ((key1 as object == null) ^ (key2 as object == null)) return false;

            //prüfen ob beide keine KeyID's haben
            if (key1.BestKeyId == null && key2.BestKeyId == null) return true;
            if (key1.BestKeyId == null ^ key2.BestKeyId == null) return false;

            // Prüfe indivuell nach allen möglichen Schlüsselkennungen.
            return key1.BestKeyId == key2.BestKeyId;
        }

        /// <summary>
        /// Liefert den HashCode für den gegebenen Schlüssel.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            return (ShortKeyID ?? string.Empty).ToUpper().GetHashCode();
        }

        /// <summary>
        /// Liefert die Schlüsselinformationen. Der Aufruf ist zu vergleichen mit der Konsolenausgabe.
        /// </summary>
        public string KeyInfo {
            get {
                return
                    this.KeyTyp + " " + this.KeyLength.ToString() + "/" + this.ShortKeyID + " " +
                    "created: " + this.CreateDate.ToShortDateString() + " " +
                    "expires: " + this.ExpireDate.ToShortDateString() + " ";
            }
        }
        /// <summary>
        /// Formatiert die Schlüsselinformation.
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="delMarkString"></param>
        /// <returns></returns>
        public virtual string FormatKeyInfo(KeyCondition condition, KeyMarkString delMarkString) {
            bool isSelect = delMarkString != null;
            string strKeyInfo = string.Empty;
            try {
                if (condition == null) { condition = delegate { return true; }; }
                if (condition(this) || isSelect) {
                    strKeyInfo = KeyInfo;
                    if (isSelect) {
                        strKeyInfo = strKeyInfo + " " + delMarkString(this);
                    }
                }

            }
            catch { }
            return strKeyInfo;
        }
    }
}
