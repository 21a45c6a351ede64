using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Belviren.GPG
{
	/// <summary>
	/// Class for representation of the 20 octets fingerprint and the keyID
	/// of the last 8 octets of an OpenPGP version 3 key (2.4.2.1 Algo 16, version 3 keys only)
	/// </summary>
	public class Fingerprint : IKeyID, IFingerprint
	{
		byte[] fingerprint = null;

		/// <summary>
		/// Ctor, ddd-version
		/// </summary>
		/// <param name="value">The string representation of hexdeciamla numbers,ddd version</param>
		public Fingerprint(string value)
		{
			if (value == null)
			{
				throw new ArgumentException("Invalid parameter is given.", "value");
			}
			// 2.4.2.1 Algo 16, version 3 keys only --> last 8 octets
			if (value.Length != 40)
			{
				throw new ArgumentException("Length of GPG version 3 Fingerprints must be 40 octets long.", "value");
			}

			List<byte> list = new List<byte>();
			for (int i = 0; i < 40; i += 2)
			{
				list.Add(Convert.ToByte(value.Substring(i, 2), 16));
			}
			fingerprint = list.ToArray();
		}

		/// <summary>
		/// ctor
		/// </summary>
		public Fingerprint(byte[] value)
		{
			if (value == null)
			{
				throw new ArgumentException("Invalid parameter is given.", "value");
			}
			// 2.4.2.1 Algo 16, version 3 keys only --> last 8 octets
			if (value.Length != 20)
			{
				throw new ArgumentException("Length of GPG version 3 Fingerprints must be 20 octets long.", "value");
			}

			fingerprint = value;
		}

		/// <summary>
		/// KeyID representation as a string
		/// </summary>
		public string StringKeyID
		{
			get
			{
				// 2.4.2.1 Algo 16, version 3 keys only --> last 8 octets
				Byte[] temp = (Byte[])fingerprint.Clone();
				byte[] keyIdBytes = System.Linq.Enumerable.Take(
					System.Linq.Enumerable.Skip(
					System.Linq.Enumerable.ToArray(temp),
					fingerprint.Length - 8)
					, 8)
					.ToArray();

				// Build text\hex representation
				StringBuilder stringBuilder = new StringBuilder(keyIdBytes.Length * 2);
				foreach (byte b in keyIdBytes)
				{
					stringBuilder.Append(b.ToString("X").PadLeft(2, '0'));
				}

				return stringBuilder.ToString();
			}
		}

		/// <summary>
		/// KeyID represntation as a byte array
		/// </summary>
		public byte[] ByteKeyID
		{
			get
			{
				Byte[] temp = (Byte[])fingerprint.Clone();
				// 2.4.2.1 Algo 16, version 3 keys only --> last 8 octets
				byte[] keyIdBytes = System.Linq.Enumerable.Take(
					System.Linq.Enumerable.Skip(
					System.Linq.Enumerable.ToArray(temp),
					fingerprint.Length - 8)
					, 8)
					.ToArray();

				return keyIdBytes;
			}
		}
		/// <summary>
		/// Fingerprint representation as a string
		/// </summary>
		public string StringFingerprint
		{
			get
			{
				// Build text\hex representation
				StringBuilder stringBuilder = new StringBuilder(fingerprint.Length * 2);
				foreach (byte b in fingerprint)
				{
					stringBuilder.Append(b.ToString("X").PadLeft(2, '0'));
				}

				return stringBuilder.ToString();
			}
		}
		/// <summary>
		/// Fingerprint representation as a byte array
		/// </summary>
		public byte[] ByteFingerprint
		{
			get
			{
				return fingerprint;
			}
		}

	}

	/// <summary>
	/// Class for representation of the 16 octets fingerprint and the keyID
	/// of the last 8 octets of an OpenPGP version 3 key (2.4.2.1 Algo 1, version 3 keys only)
	/// </summary>
	public class FingerprintV3 : IKeyID, IFingerprint
	{

		byte[] fingerprint = null;
		byte[] keyId = null;

		/// <summary>
		/// Ctor, ddd-version
		/// </summary>
		/// <param name="fingerprint">The string representation of hexdeciamla numbers,ddd version</param>
		/// <param name="keyId">The string representation of hexdeciamla numbers,ddd version</param>
		public FingerprintV3(string fingerprint, string keyId)
		{
			if (fingerprint == null)
			{
				throw new ArgumentException("Invalid parameter is given.", "fingerprint");
			}
			// 2.4.2.1 Algo 16, version 3 keys only --> last 8 octets
			if (fingerprint.Length != 32)
			{
				throw new ArgumentException("Length of GPG version 3 Fingerprints must be 32 octets long.", "fingerprint");
			}
			if (keyId == null)
			{
				throw new ArgumentException("Invalid parameter is given.", "keyId");
			}
			// 2.4.2.1 Algo 1, version 3 keys only --> 8 octets hex
			if (keyId.Length != 16)
			{
				throw new ArgumentException("Length of GPG Key IDs must be 16 octets long.", "keyId");
			}

			List<byte> fingerprintBytes = new List<byte>();
			List<byte> keyIdBytes = new List<byte>();
			for (int i = 0; i < 32; i += 2)
			{
				fingerprintBytes.Add(Convert.ToByte(fingerprint.Substring(i, 2), 16));
			}
			for (int i = 0; i < 16; i += 2)
			{
				keyIdBytes.Add(Convert.ToByte(keyId.Substring(i, 2), 16));
			}
			this.fingerprint = fingerprintBytes.ToArray();
			this.keyId = keyIdBytes.ToArray();
		}

		/// <summary>
		/// ctor
		/// </summary>
		public FingerprintV3(byte[] fingerprint, byte[] keyId)
		{
			if (fingerprint == null)
			{
				throw new ArgumentException("Invalid parameter is given.", "value");
			}
			// 2.4.2.1 Algo 16, version 3 keys only --> last 8 octets
			if (fingerprint.Length != 16)
			{
				throw new ArgumentException("Length of GPG version 3 Fingerprints must be 16 octets long.", "value");
			}
			this.fingerprint = fingerprint;
			this.keyId = keyId;
		}

		/// <summary>
		/// KeyID representation as a string
		/// </summary>
		public string StringKeyID
		{
			get
			{
				// Build text\hex representation
				StringBuilder stringBuilder = new StringBuilder(keyId.Length * 2);
				foreach (byte b in keyId)
				{
					stringBuilder.Append(b.ToString("X").PadLeft(2, '0'));
				}

				return stringBuilder.ToString();
			}
		}

		/// <summary>
		/// KeyID represntation as a byte array
		/// </summary>
		public byte[] ByteKeyID
		{
			get
			{
				return keyId;
			}
		}

		/// <summary>
		/// Fingerprint representation as a string
		/// </summary>
		public string StringFingerprint
		{
			get
			{
				// Build text\hex representation
				StringBuilder stringBuilder = new StringBuilder(fingerprint.Length * 2);
				foreach (byte b in fingerprint)
				{
					stringBuilder.Append(b.ToString("X").PadLeft(2, '0'));
				}

				return stringBuilder.ToString();
			}
		}
		/// <summary>
		/// Fingerprint representation as a byte array
		/// </summary>
		public byte[] ByteFingerprint
		{
			get
			{
				return fingerprint;
			}
		}

	}

}
