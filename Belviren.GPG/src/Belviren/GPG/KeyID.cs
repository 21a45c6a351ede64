using System;
using System.Collections.Generic;
using System.Text;

namespace Belviren.GPG {
    /// <summary>
    /// Represents a KeyID.
    /// </summary>
    public class KeyID : IKeyID {
        /// <summary>
        /// An 8 Byte Key ID
        /// </summary>
        protected byte[] _value;

        /// <summary>
        /// Initialisiert eine Instanz von KeyId.
        /// </summary>
        /// <param name="value"></param>
        public KeyID(string value) {
            //falschen Ausdruck abfangen
            if (value == null) {
                throw new ArgumentException("Value is null", "value");
            }
            //Falsche Schlüssellänge abfangen
            if (value.Length != 16) {
                throw new ArgumentException("Either key is " + value.Length + " chars long, or not a GPG Long key ID", "value");
            }
            //Hexstring rekonstruieren
            List<Byte> _tmpKeyid = new List<Byte>();
            for (int indexPosition = 0; indexPosition < 16; indexPosition += 2) {
                _tmpKeyid.Add(Convert.ToByte(value.Substring(indexPosition, 2), 16));
            }
            this._value = _tmpKeyid.ToArray();
        }

        /// <summary>
        /// Initialisiert eine Instanz von KeyId.
        /// </summary>
        /// <param name="value"></param>
        public KeyID(byte[] value) {
            //Falschen Ausdruck abfangen
            if (value == null) {
                throw new ArgumentException("Value is null", "Bytevalue");
            }
            //Falsche Länge abfangen
            if (value.Length != 8) {
                throw new ArgumentException("Either value is " + value.Length + " chars long, or not a GPG Long Key ID", "Bytevalue");
            }
            this._value = value;
        }

        /// <summary>
        /// KeyId als HexString.
        /// </summary>
        public string StringKeyID {
            get {
                StringBuilder buildKeyid = new StringBuilder(this._value.Length * 2);
                foreach (Byte thisByte in this._value) {
                    buildKeyid.Append(thisByte.ToString("X").PadLeft(2, '0'));
                }
                return buildKeyid.ToString();
            }
        }

        /// <summary>
        /// KeyId als Bytefeld.
        /// </summary>
        public byte[] ByteKeyID {
            get { return this._value; }
        }
    }
}
