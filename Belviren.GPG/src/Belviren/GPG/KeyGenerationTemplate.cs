using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Belviren.GPGWrapper;

namespace Belviren.GPG {
    public class KeyGenerationTemplate {

        /// <summary>
        /// Initializes the key generation template with an empty subkey list and the default key length.
        /// </summary>
        public KeyGenerationTemplate() {
            this.Subkeys = new List<SubkeyTemplate>();
            this.KeyLength = 4096;
        }

        /// <summary>
        /// Algorithmus des Schlüssels
        /// </summary>
        public Algorithm Algorithm { get; set; }

        /// <summary>
        /// Elliptical curve algorithmus des Schlüssels
        /// </summary>
        public ECCAlgorithm ECCAlgorithm { get; set; }

        /// <summary>
        /// Schlüssellänge.
        /// </summary>
        public int KeyLength { get; set; }

        /// <summary>
        /// Curve, zum Beispiel nistp256
        /// </summary>
        public string KeyCurve { get; set; }

        /// <summary>
        /// Additional Subkeys with at least one subkey (if Algorithm is set)
        /// </summary>
        public List<SubkeyTemplate> Subkeys { get; set; }

        /// <summary>
        /// real name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// E-mail Address
        /// </summary>
        public string MailAddress { get; set; }

        /// <summary>
        /// Comment (optional part of the UID)
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Passphrase for generation and protection.
        /// </summary>
        public string Passphrase { get; set; }

        /// <summary>
        /// Expiration date of the key, or unset for no expiration date
        /// </summary>
        public DateTime? ExpireDate { get; set; }

        /// <summary>
        /// Foreign search result of GPG Properties.
        /// </summary>
        public string BestKeyId { get; internal set; }

        /// <summary>
        /// Liefert die Zeichenkette für den TemplateGenerator aus 
        /// den vorhandene Einstellungen.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            if (Subkeys == null || Subkeys.Count < 1) {
                throw new Exception("No subkeys defined for key generation.");
            }
            StringBuilder builder = new StringBuilder();

            if (!string.IsNullOrEmpty(KeyCurve)) {
                builder.AppendFormat("Key-Type: {0}\n", ECCAlgorithm);
                builder.AppendFormat("Key-Curve: {0}\n", GnuPGWrapper.GnuPG_Keygen_KeyCurves[KeyCurve]);
                builder.AppendFormat("{0}", string.Empty);                
            } else {
                builder.AppendFormat("Key-Type: {0}\n", Algorithm);
                builder.AppendFormat("Key-Length: {0}\n", KeyLength);
                builder.AppendFormat("{0}", string.Empty);
            }

            if (Subkeys.Count > 0) {
                SubkeyTemplate subkey = Subkeys[0];
                if (!string.IsNullOrEmpty(subkey.KeyCurve)) {
                    builder.AppendFormat("{0}: {1}\n", "Subkey-Type", subkey.ECCAlgorithm);
                    builder.AppendFormat("{0}: {1}\n", "Subkey-Curve", GnuPGWrapper.GnuPG_AddKey_KeyCurves[subkey.KeyCurve]);
                    builder.AppendFormat("{0}", "Subkey-Usage: encrypt\n");
                } else {
                    builder.AppendFormat("{0}: {1}\n", "Subkey-Type", subkey.Algorithm == Algorithm.RSA ? "RSA" : "ELG-E");
                    builder.AppendFormat("{0}: {1}\n", "Subkey-Length", subkey.KeyLength);
                    builder.AppendFormat("{0}", "Subkey-Usage: encrypt\n");
                }
            }

            if (!string.IsNullOrEmpty(this.Passphrase)) {
                builder.AppendFormat("{0}: {1}\n", "Passphrase", this.Passphrase);
            }

            builder.AppendFormat("Name-Real: {0}\n", this.Name);
            if (!string.IsNullOrEmpty(this.Comment)) {
                builder.AppendFormat("Name-Comment: {0}\n", this.Comment);
            }
            builder.AppendFormat("Name-Email: {0}\n", this.MailAddress);
            builder.AppendFormat("Expire-Date: {0}\n", this.GetExpireDate());

            return builder.ToString();
        }

        internal string GetExpireDate() {
            if (!this.ExpireDate.HasValue) {
                return "0";
            } else {
                DateTime dtNow = DateTime.Now.Date;
                TimeSpan timeSpanExpire = this.ExpireDate.Value - dtNow;
                int days = timeSpanExpire.Days;
                if (days == 0) {
                    days = 1;
                }
                return days.ToString(CultureInfo.InvariantCulture);
            }
        }

        public class SubkeyTemplate {
            public SubkeyTemplate() {
                this.KeyLength = 4096;
            }

            /// <summary>
            /// Subkey-Algorithmus des Schlüssels
            /// </summary>
            public Algorithm Algorithm { get; set; }

            /// <summary>
            /// Subkey Elliptical curve-Algorithmus des Schlüssels
            /// </summary>
            public ECCAlgorithm ECCAlgorithm { get; set; }

            /// <summary>
            /// Schlüssellänge des Subkeys
            /// </summary>
            public int KeyLength { get; set; }

            /// <summary>
            /// Schlüsselcurve des Subkeys, zum Beispiel nistp256
            /// </summary>
            public string KeyCurve { get; set; }
        }
    }
}
