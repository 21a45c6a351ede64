/*
 * Builds a Signature from one record already split into a string array. The constructor checks the
 * record type and length, then parses the algorithm, key id, dates, user id, signature type and,
 * when present, the signature algorithm. The comparer orders signatures by their user id text and
 * treats two as equal when their long key ids match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Belviren.Tools;
using Belviren.GPG.Local;

namespace Belviren.GPG
{
	public class SignaturEqualityComparer : IEqualityComparer<Signature>,IComparer<Signature>
	{

		public SignaturEqualityComparer()
		{
			
		}

		public int Compare(Signature left, Signature right)
		{
			// Uses the culture-sensitive string.Compare overload, so ordering follows the current
			// culture rather than raw character codes.
			return string.Compare(left.UserIDAsString, right.UserIDAsString);
		}

		public bool Equals(Signature signatur, Signature compareSignatur)
		{
			return string.Equals(signatur.LongKeyID,compareSignatur.LongKeyID);			
		}

		public int GetHashCode(Signature signatur)
		{			
			// Hashes the same LongKeyID that Equals compares, so signatures that are equal land in
			// the same hash bucket.
			return signatur.LongKeyID.GetHashCode().GetHashCode();
		}
	}

	public class Signature : Key
	{
		#region Members
		private ISignable _parent;
		private DateTime _createDate;	
		private SignatureType _signatureType;
		private SignatureAlgorithm _signatureAlgorithm;
		#endregion

		#region Constructors 
		public Signature(string[] data, ISignable parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException(LocalizationManager.Instance.GetString("SignatureError29"));
			}
			if(data[0] != Key.RecordType.Sig && data[0] != Key.RecordType.RevSig) //sig or revoked sig
				throw new ArgumentException(LocalizationManager.Instance.GetString("SignatureError27"));
			if(data.Length < 11) 
				throw new ArgumentException(LocalizationManager.Instance.GetString("SignatureError28"));

            Parent = parent;

			// Field 3 must be a decimal integer; int.Parse throws a FormatException on anything
			// else.
			this.Algorithm = (Algorithm)int.Parse(data[3]);
			this.SetKeyAll(data[4]);
			this.CreateDate = Key.ParseDateString(data[5],DateTimeKind.Utc);
			this.SetKeyExpireDate(Key.ParseDateString(data[6],DateTimeKind.Utc));
			this.UserID = new UserID(data[9],KeyTrustLevel.Unknown);
			//Needed for correct byte Convert. If the signature type is X i need to cut the string and not remove the 'X' otherwise we will get "Input string was not in a correct format"
			data[10] = data[10].Substring(0,2);
			// Only the first two characters are read as hex, so "10x" becomes "10", which is 16.
			// Values outside the enum fall back to Unkown.
			this.SignatureType = (SignatureType)Convert.ToInt32(data[10],16);
			if(!Enum.IsDefined(typeof(SignatureType),SignatureType))
			{
				this.SignatureType = SignatureType.Unkown;
			}			
			// Field 15 exists only when the record has more than 15 fields. Otherwise
			// SignatureAlgorithm keeps its default value.
			if(data.Length > 15)
			{
				this.SignatureAlgorithm = (SignatureAlgorithm)Convert.ToInt32(data[15],16);

			}
		}
		#endregion

		#region Properties
		public virtual ISignable Parent
		{
			get { return this._parent; }
			protected set { this._parent = value; }
		}
		
		public DateTime CreateDate
		{
			get { return this._createDate; }
			protected set { this._createDate = value; }
		}
	
		public SignatureType SignatureType
		{
			get { return _signatureType; }
			protected set { _signatureType = value; }
		}

		public SignatureAlgorithm SignatureAlgorithm
		{
			get { return _signatureAlgorithm; }
			protected set{_signatureAlgorithm = value;}
		}
		#endregion

		public static bool Contains(List<Signature> list, Key key)
		{
			foreach (Signature signatur in list)
			{
				// Matches with the == operator between a Signature and a Key, not with
				// SignaturEqualityComparer.
				if (signatur == key)
				{
					return true;
				}
			}
			return false;
		}

	}
}
