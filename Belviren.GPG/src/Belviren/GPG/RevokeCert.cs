using System;
using System.Globalization;
using System.IO;
using Belviren.Tools;
using Belviren.Tools.Logging;

namespace Belviren.GPG
{
    /// <summary> 
    /// An Object Model to support OpenPGP certificate revocations
    /// </summary>
    public class RevokeCert : Key
    {

        /// <summary>
        /// Constructor with pre-initialization
        /// </summary>
        /// <param name="data"></param>
        /// <param name="path"></param>
        public RevokeCert(string data, string path)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw (new ArgumentException("Unexpected or empty data for revoke certificate."));
            }
            // gpg --list-packets: the key revocation signature (class 0x20)
            if (!data.Contains("sigclass 0x20"))
            {
                throw (new ArgumentException("Unexpected data for revoke certificate."));
            }
            if (!data.Contains(":signature packet:"))
            {
                throw (new ArgumentException("Unexpected data for signature packet in revoke certificate."));
            }
            SetPathToCert(path);
            data = data.Replace(":revocation certificate packet:", string.Empty);
			char[] separators = new char[] { '\n' };
			foreach (var linedata in GupString.GetLineInfoObjects(data, separators, true, StringSplitOptions.RemoveEmptyEntries))
			{
				string line = linedata.Trim();
				if (line.StartsWith(":signature packet: algo ") && line.Contains(", keyid "))
				{
					var algo = line.Substring(line.IndexOf("algo "), line.IndexOf(',') - line.IndexOf("algo "));
					Algorithm = (Algorithm)int.Parse(algo.Replace("algo ", string.Empty).Trim());
					var certId = line.Substring(line.IndexOf(", keyid "));
					LongKeyID = certId.Replace(", keyid ", string.Empty).Trim();
					continue;
				}

				if (line.Contains("(revocation reason "))
				{
					int startOfReason = line.IndexOf("(revocation reason ") + 19;
					int endOfReasonCategory = line.IndexOf(" ", startOfReason);
					int endOfDescription = line.LastIndexOf("))");
					uint reasonCategory;
					uint.TryParse(line.Trim().Substring(startOfReason, endOfReasonCategory - startOfReason).Trim().Replace("0x", string.Empty), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out reasonCategory);
					ReasonCategory = (ERevoReasonCategory)(byte)reasonCategory;
					Reason = line.Substring(endOfReasonCategory + 2, endOfDescription - (endOfReasonCategory + 2));
					continue;
				}

				if (line.Contains("issuer key ID "))
				{
					int startIssuer = line.IndexOf("issuer key ID ") + 13;
					int endIssuer = line.IndexOf(")", startIssuer);
					IssuerLongKeyID = line.Substring(startIssuer, endIssuer - startIssuer).Trim();
					IssuerShortKeyID = IssuerLongKeyID.Substring(IssuerLongKeyID.Length - 8);
					continue;
				}

				if (line.StartsWith("version ") && line.Contains("created "))
				{
					int dateStart = line.IndexOf("created ") + 8;
					int dateEnd = line.IndexOf(",", dateStart);
					string dateAndTime = line.Substring(dateStart, dateEnd - dateStart).Trim();
					CreateDate = DateTimeOffset.FromUnixTimeSeconds(long.Parse(dateAndTime)).LocalDateTime;
				}
			}
		}

		/// <summary>
		/// Property returns the longID of the issuing key
		/// </summary>
		public virtual string IssuerLongKeyID { get; protected set; }


        /// <summary>
        /// Property returns the shortID of the issuing key
        /// </summary>
		public virtual string IssuerShortKeyID { get; protected set; }


        /// <summary>
        /// Property returns the key's creation date
        /// </summary>
		public DateTime CreateDate { get; protected set; }


        /// <summary>
        /// Property returns the revocation reason 
        /// </summary>
		public string Reason { get; protected set; }

		/// <summary>
        /// Property returns the revocation reason category
        /// </summary>
        public ERevoReasonCategory ReasonCategory { get; protected set; }

		/// <summary>
        /// Property returns the path to the revocation certificate
        /// </summary>
        public string PathToCert { get; private set; }
        /// <summary>
        /// Method to set the path to the revocation certificate
        /// </summary>
        /// <param name="path"></param>
        private void SetPathToCert(string path)
        {
            PathToCert = path;
        }

		/// <summary>
        /// Method to retrieve a localized string that describes the revocation cause
        /// </summary>
        /// <param name="reason"></param>
        /// <returns></returns>
        public static string GetLocalizedRevokeReason(ERevoReasonCategory reason)
        {
            switch (reason)
            {
                case ERevoReasonCategory.KeySuperseded:
                    return Properties.Resources.STR_REV_CERT_KEYSUPERSEDED;
                case ERevoReasonCategory.KeyNoLongerUsed:
                    return Properties.Resources.STR_REV_CERT_KEYNOLONGERUSED;
                case ERevoReasonCategory.KeyCompromised:
                    return Properties.Resources.STR_REV_CERT_KEYCOMPROMISED;
                default:
                    return Properties.Resources.STR_REV_CERT_NOREASON;
            }
        }

		/// <summary>
        /// A method to return a revocation certificate from a particular filesystem path
        /// </summary>
        /// <param name="pathToRevoCert"></param>
        /// <returns></returns>
        public static RevokeCert GetRevokeCert(string pathToRevoCert)
        {
            try
            {
                return
                    new RevokeCert(
                        GnuPG.ListPackets(File.ReadAllBytes(pathToRevoCert), true, true),
                        pathToRevoCert);
            }
            catch (Exception e)
            {
                GupLogger.LogException(e, true, false);
            }

            return null;
        }
    }
}
