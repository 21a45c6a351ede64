using System;
using System.Collections.Generic;
using Belviren.Tools;

namespace Belviren.GPG
{
    public class KeyPair : Key
    {
        /// <summary>
        /// Initialisiert ein Schlüsselpaar mit Adresse, Name, Schlüssel-ID und Fingerprint.
        /// </summary>
        /// <param name="adresse"></param>
        /// <param name="name"></param>
        /// <param name="key"></param>
        /// <param name="fingerprint"></param>
        public KeyPair(string adresse, string name, string key, string fingerprint)
        {
            AdditionalUserIDs = new List<UserID>();
            this.SetMailAdress(adresse);
            this.UserID = new UserID(name, KeyTrustLevel.Ultimate); //bei allen private Keys ist der Trust bekanntlich je Ultimativ
            if (!string.IsNullOrEmpty(fingerprint))
            {
                this.SetKeyAll(fingerprint);
            }
            if (!string.IsNullOrEmpty(key))
            {
                this.SetKeyAll(key);
            }
        }
        
        /// <summary>
        /// Primary key algorithm, as a GPG Algorithm ID
        /// </summary>
        public virtual Algorithm Algorithm { get; set; }

        /// <summary>
        /// Primary elliptical curve key algorithm, as a GPG Algorithm ID
        /// </summary>
        public virtual ECCAlgorithm ECCAlgorithm { get; set; }

        /// <summary>
        /// Secondary key algorithm, as a GPG Algorithm ID
        /// </summary>
        public virtual Algorithm SubKeyAlgorithm { get; set; }

        /// <summary>
        /// Secondary elliptical curve key algorithm, as a GPG Algorithm ID
        /// </summary>
        public virtual ECCAlgorithm ECCSubKeyAlgorithm { get; set; }

        /// <summary>
        /// Primary key length
        /// </summary>
        public virtual int KeyLength { get; set; }

        /// <summary>
        /// Primary key curve
        /// </summary>
        public virtual string KeyCurve { get; set; }

        /// <summary>
        /// Secondary key length
        /// </summary>
        public virtual int SubKeyLength { get; set; }

        /// <summary>
        /// Secondary key curve
        /// </summary>
        public virtual string SubKeyCurve { get; set; }

        private string _mailAdress;

        public string MailAdress => _mailAdress;

        private void SetMailAdress(string adresse)
        {
            _mailAdress = adresse;
        }

        public override string QualifiedName
        {
            get
            {
                if ((this.UserID != null) && (!String.IsNullOrEmpty(this.UserID.Value)) && (String.IsNullOrEmpty(MailAdress)))
                    return "<" + this.UserID.Value + ">";
                else if (((this.UserID == null) || (String.IsNullOrEmpty(this.UserID.Value))) && (!String.IsNullOrEmpty(MailAdress)))
                    return MailAdress;
                else
                    return "<" + this.UserID.Value + " (" + MailAdress + ")>";
            }
        }

        public override string QualifiedNameAndKey
        {
            get
            {
                string qualifiedName = this.QualifiedName;
                if (this.ShortKeyID != null)
                    qualifiedName = qualifiedName + " [" + ShortKeyID + "]";
                return qualifiedName;
            }
        }
    }
}
