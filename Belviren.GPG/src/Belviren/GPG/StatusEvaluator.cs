/*
 * Turns the text status output of a GnuPG run into typed result objects, then into user-facing
 * summary strings. Each operation has a pair of methods. An EvalStatusInfo method scans the raw
 * status text for marker strings and fills a result class for encryption, signing, decryption, key
 * import or revocation-certificate import. A GetEvaluatedStringAfter method maps that result to
 * localized resource texts and appends the raw status data. Signing and decryption results share
 * the passphrase interface, so one set of passphrase helpers serves both. The text tables are
 * static and loaded lazily by InitResources, which every string builder except the revocation one
 * calls first.
 */
using Belviren.Tools;
using Belviren.Tools.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Belviren.GPG
{
	public static partial class StatusEvaluator
	{
		/// <summary>
		/// Whether a secret key was available for the operation; None means no evaluator branch
		/// decided it, which is the value both result constructors start with.
		/// </summary>
		public enum ESecretKeyStatus
		{
			None,
			KeyIsPresent,
			KeyIsMissing
		}

		/// <summary>
		/// Shared by SignResult and DecryptionResult so that CheckPasswords, HandleBadPassphrase,
		/// IsPassphraseError and AddPassphraseResult can read and write the passphrase state of
		/// either kind of result.
		/// </summary>
		public interface IPassphraseContainingResult
		{
			StatusEvaluator.ESecretKeyStatus SecretKeyStatus { get; set; }
			bool PassphraseEntered { get; set; }
			bool BadPassphrase { get; set; }
			/// <summary>
			/// Implementations delegate to StatusEvaluator.IsPassphraseError, so the rule is
			/// defined in one place.
			/// </summary>
			bool IsPassphraseError { get; }
		}

		/// <summary>
		/// Produced by EvalStatusInfoRevCertImport; NoImport is returned for empty data or when the
		/// summary marker is absent.
		/// </summary>
		public enum RevCertImportResult
		{
			NoImport,
			ImportSuccessful,
			AlreadyImported
		}

		/// <summary>
		/// Bit flags parsed straight from a status line's numeric field, so several can be set at
		/// once, e.g. 5 = ImportedNewKey | ImportedNewSignatures. Per-key values are merged with
		/// bitwise OR when a key appears on several lines.
		/// </summary>
		[Flags]
		public enum ImportAffectionType
		{
			NoChanges = 0,
			ImportedNewKey = 1,
			ImportedNewUserIDs = 2,
			ImportedNewSignatures = 4,
			ImportedNewSubKeys = 8,
			ContainsPrivateKey = 16
		}

		/// <summary>
		/// Values are cast directly from the parsed reason number of an invalid-recipient line, and
		/// GetEvaluatedStringAfterEncrypt uses the same number as an index into its reason-text
		/// table, so member order must match both.
		/// </summary>
		public enum InvalidRecipientReason
		{
			NoSpecificReason,
			NotFound,
			AmbiguousSpecification,
			WrongKeyUsage,
			KeyRevoked,
			KeyExpired,
			NoCRLKnown,
			CRLTooOld,
			PolicyMismatch,
			NotASecretKey,
			KeyNotTrusted,
			MissingCertificate,
			MissingIssuerCertificate,
			/// <summary>
			/// DisabledKey is 13, one past the thirteen texts loaded into fInvalidRecipientReasons,
			/// so its message falls back to entry 0.
			/// </summary>
			DisabledKey
		}

		/// <summary>
		/// Outcome of signature verification. Decryption embeds one, which
		/// EvalStatusInfoAfterDecrypt replaces with the result from StatusEvaluatorVerification.
		/// </summary>
		public class VerifyResult
		{
			/// <summary>
			/// Holds the unparsed status text the result was built from; the string builders append
			/// it verbatim to their summaries.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public string RawStatusData;

			private GnuPG.SignInfo fSignatureStatus;

			private GnuPG.VerificationInfo fVerificationInfo;

			private bool fIgnoredNonPgpParts;

			private PrimaryKey fSignatureCreatedByKey;

			private string fSignatureCreatedByLongKeyId;

			private KeyTrustLevel fCalculatedTrust;

			public GnuPG.SignInfo SignatureStatus
			{
				get
				{
					return this.fSignatureStatus;
				}
				set
				{
					this.fSignatureStatus = value;
				}
			}

			public GnuPG.VerificationInfo VerificationInfo
			{
				get
				{
					return this.fVerificationInfo;
				}
				set
				{
					this.fVerificationInfo = value;
				}
			}

			public bool IgnoredNonPgpParts
			{
				get
				{
					return this.fIgnoredNonPgpParts;
				}
				set
				{
					this.fIgnoredNonPgpParts = value;
				}
			}

			public PrimaryKey SignatureCreatedByKey
			{
				get
				{
					return this.fSignatureCreatedByKey;
				}
				set
				{
					this.fSignatureCreatedByKey = value;
				}
			}

			public string SignatureCreatedByLongKeyId
			{
				get
				{
					return this.fSignatureCreatedByLongKeyId;
				}
				set
				{
					this.fSignatureCreatedByLongKeyId = value;
				}
			}

			public KeyTrustLevel CalculatedTrust
			{
				get
				{
					return this.fCalculatedTrust;
				}
				set
				{
					this.fCalculatedTrust = value;
				}
			}

			public VerifyResult()
			{
				// Starts as "not processed" with no signer and unknown trust, so a result that no
				// verification touched is distinguishable from a failed check.
				this.SignatureStatus = GnuPG.SignInfo.NotProccessed;
				this.SignatureCreatedByKey = null;
				this.SignatureCreatedByLongKeyId = null;
				this.CalculatedTrust = KeyTrustLevel.Unknown;
			}
		}

		/// <summary>
		/// Outcome of an encryption run, including the signing part evaluated from the same status
		/// text.
		/// </summary>
		public class EncryptionResult
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			public string RawStatusData;

			private GnuPG.EncryptionInfo fEncryptionInfo;

			private bool fEncryptionSucceeded;

			/// <summary>
			/// Maps a recipient identifier (a qualified key name when a matching public key was
			/// found, otherwise the raw fingerprint or e-mail) to the reason it was rejected.
			/// </summary>
			private Dictionary<string, StatusEvaluator.InvalidRecipientReason> fInvalidRecipients;

			private SignResult fSignResult;

			private bool fMDCMissingOrWrong;

			public GnuPG.EncryptionInfo EncryptionInfo
			{
				get
				{
					return this.fEncryptionInfo;
				}
				set
				{
					this.fEncryptionInfo = value;
				}
			}

			public bool EncryptionSucceeded
			{
				get
				{
					return this.fEncryptionSucceeded;
				}
				set
				{
					this.fEncryptionSucceeded = value;
				}
			}

			/// <summary>
			/// Only the reference is read-only; EvalStatusInfoAfterEncrypt adds entries to this
			/// dictionary directly.
			/// </summary>
			public Dictionary<string, StatusEvaluator.InvalidRecipientReason> InvalidRecipients
			{
				get
				{
					return this.fInvalidRecipients;
				}
			}

			/// <summary>
			/// Created empty in the constructor and filled in place by PostProcessSuccessfullSign,
			/// so it is never replaced after construction.
			/// </summary>
			public SignResult SignResult
			{
				get
				{
					return this.fSignResult;
				}
			}

			/// <summary>
			/// Any entry means at least one recipient was rejected. EvalStatusInfoAfterEncrypt then
			/// skips its success check and leaves the result marked as failed.
			/// </summary>
			public bool HaveInvalidRecipients
			{
				get
				{
					return this.InvalidRecipients.Count > 0;
				}
			}

			public bool MdcMissingOrWrong
			{
				get
				{
					return this.fMDCMissingOrWrong;
				}
				set
				{
					this.fMDCMissingOrWrong = value;
				}
			}

			public EncryptionResult()
			{
				// Defaults describe "not processed, not succeeded". EvalStatusInfoAfterEncrypt
				// leaves them unchanged when neither the invalid-recipient marker nor the
				// completion marker appears.
				this.EncryptionInfo = GnuPG.EncryptionInfo.NotProcessed;
				this.EncryptionSucceeded = false;
				this.setInvalidRecipients(new Dictionary<string, StatusEvaluator.InvalidRecipientReason>());
				this.setSignResult(new SignResult());
				this.MdcMissingOrWrong = false;
			}

			private void setInvalidRecipients(Dictionary<string, StatusEvaluator.InvalidRecipientReason> invalidRecipients)
			{
				this.fInvalidRecipients = invalidRecipients;
			}

			private void setSignResult(SignResult signResult)
			{
				this.fSignResult = signResult;
			}
		}

		/// <summary>
		/// Outcome of a signing run; also embedded in EncryptionResult for sign-and-encrypt.
		/// </summary>
		public class SignResult : StatusEvaluator.IPassphraseContainingResult
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			public string RawStatusData;

			private GnuPG.SignInfo fSignInfo;

			private StatusEvaluator.ESecretKeyStatus fSecretKeyStatus;

			private bool fSignatureCreationSuccessfull;

			private bool fPassphraseEntered;

			private bool fBadPassphrase;

			public GnuPG.SignInfo SignInfo
			{
				get
				{
					return this.fSignInfo;
				}
				set
				{
					this.fSignInfo = value;
				}
			}

			public StatusEvaluator.ESecretKeyStatus SecretKeyStatus
			{
				get
				{
					return this.fSecretKeyStatus;
				}
				set
				{
					this.fSecretKeyStatus = value;
				}
			}

			public bool SignatureCreationSuccessfull
			{
				get
				{
					return this.fSignatureCreationSuccessfull;
				}
				set
				{
					this.fSignatureCreationSuccessfull = value;
				}
			}

			public bool PassphraseEntered
			{
				get
				{
					return this.fPassphraseEntered;
				}
				set
				{
					this.fPassphraseEntered = value;
				}
			}

			public bool BadPassphrase
			{
				get
				{
					return this.fBadPassphrase;
				}
				set
				{
					this.fBadPassphrase = value;
				}
			}

			/// <summary>
			/// True when the passphrase was missing while the key was present, or when it was
			/// wrong.
			/// </summary>
			public bool IsPassphraseError
			{
				get
				{
					return StatusEvaluator.IsPassphraseError(this);
				}
			}

			public SignResult()
			{
				this.SignInfo = GnuPG.SignInfo.NotProccessed;
				this.SecretKeyStatus = StatusEvaluator.ESecretKeyStatus.None;
				this.SignatureCreationSuccessfull = false;
				this.PassphraseEntered = false;
				this.BadPassphrase = false;
			}
		}

		/// <summary>
		/// Outcome of a decryption run, including passphrase state, integrity flag, key and
		/// file-name details and the embedded verification result.
		/// </summary>
		public class DecryptionResult : StatusEvaluator.IPassphraseContainingResult
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			public string RawStatusData;

			private GnuPG.EncryptionInfo fEncryptionInfo;

			private StatusEvaluator.VerifyResult fVerifyResult;

			private bool fEncryptedContentAvailable;

			private StatusEvaluator.ESecretKeyStatus fSecretKeyStatus;

			private bool fMdcMissingOrWrong;

			private bool fPassphraseEntered;

			private bool fBadPassphrase;

			/// <summary>
			/// Set from field 2 of the first line that carries the key marker in
			/// EvalStatusInfoAfterDecrypt; stays null if the marker is absent.
			/// </summary>
			private string fDecryptionKey;

			private bool fPinEntryLaunched;

			/// <summary>
			/// When set on a successful result, AddPassphraseResult reports the partial-processing
			/// message (fDecryptResults[5]) instead of plain success.
			/// </summary>
			private bool fSuppressIncompletePgpBodyError;

			private string fRealFilename = string.Empty;

			public GnuPG.EncryptionInfo EncryptionInfo
			{
				get
				{
					return this.fEncryptionInfo;
				}
				set
				{
					this.fEncryptionInfo = value;
				}
			}

			public StatusEvaluator.VerifyResult VerifyResult
			{
				get
				{
					return this.fVerifyResult;
				}
				set
				{
					this.fVerifyResult = value;
				}
			}

			public bool EncryptedContentAvailable
			{
				get
				{
					return this.fEncryptedContentAvailable;
				}
				set
				{
					this.fEncryptedContentAvailable = value;
				}
			}

			public StatusEvaluator.ESecretKeyStatus SecretKeyStatus
			{
				get
				{
					return this.fSecretKeyStatus;
				}
				set
				{
					this.fSecretKeyStatus = value;
				}
			}

			public bool MdcMissingOrWrong
			{
				get
				{
					return this.fMdcMissingOrWrong;
				}
				set
				{
					this.fMdcMissingOrWrong = value;
				}
			}

			public bool PassphraseEntered
			{
				get
				{
					return this.fPassphraseEntered;
				}
				set
				{
					this.fPassphraseEntered = value;
				}
			}

			public bool BadPassphrase
			{
				get
				{
					return this.fBadPassphrase;
				}
				set
				{
					this.fBadPassphrase = value;
				}
			}

			public string DecryptionKey
			{
				get
				{
					return this.fDecryptionKey;
				}
				set
				{
					this.fDecryptionKey = value;
				}
			}

			public bool PinEntryLaunched
			{
				get
				{
					return this.fPinEntryLaunched;
				}
				set
				{
					this.fPinEntryLaunched = value;
				}
			}

			public bool SuppressedIncompletePgpBodyError
			{
				get
				{
					return this.fSuppressIncompletePgpBodyError;
				}
				set
				{
					this.fSuppressIncompletePgpBodyError = value;
				}
			}

			/// <summary>
			/// All three conditions must hold. For example, content available with a passphrase
			/// entered but flagged bad yields false.
			/// </summary>
			public bool DecryptionSuccessfully
			{
				get
				{
					return this.EncryptedContentAvailable && this.PassphraseEntered && !this.BadPassphrase;
				}
			}

			public string RealFilename
			{
				get
				{
					return this.fRealFilename;
				}
				set
				{
					// The value is URL-unescaped first and then normalized, with '_' passed as the
					// replacement character, so only a cleaned name is stored.
					this.fRealFilename = Uri.UnescapeDataString(value);
					this.fRealFilename = GupFileDirectory.NormalizeFileOrPathName(this.fRealFilename, '_', false);
				}
			}

			public bool IsPassphraseError
			{
				get
				{
					return StatusEvaluator.IsPassphraseError(this);
				}
			}

			public DecryptionResult()
			{
				this.EncryptionInfo = GnuPG.EncryptionInfo.NotProcessed;
				this.EncryptedContentAvailable = false;
				this.PassphraseEntered = false;
				this.BadPassphrase = false;
				this.SecretKeyStatus = StatusEvaluator.ESecretKeyStatus.None;
				this.MdcMissingOrWrong = false;
				// A fresh VerifyResult keeps VerifyResult non-null even before the decryption
				// evaluator assigns the verification outcome.
				this.VerifyResult = new StatusEvaluator.VerifyResult();
			}
		}

		/// <summary>
		/// Outcome of a key import: which keys were touched and how, plus a count read from the
		/// summary line.
		/// </summary>
		public class ImportResult
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			public string RawStatusData;

			/// <summary>
			/// Read from token 16 of the import summary line; stays 0 when that line has 16 or
			/// fewer tokens.
			/// </summary>
			public int SkippedV3Keys;

			private Dictionary<Key, StatusEvaluator.ImportAffectionType> fAffectedKeys;

			public Dictionary<Key, StatusEvaluator.ImportAffectionType> AffectedKeys
			{
				get
				{
					return this.fAffectedKeys;
				}
			}

			public ImportResult()
			{
				this.setAffectedKeys(new Dictionary<Key, StatusEvaluator.ImportAffectionType>());
			}

			private void setAffectedKeys(Dictionary<Key, StatusEvaluator.ImportAffectionType> affectedKeys)
			{
				this.fAffectedKeys = affectedKeys;
			}

			/// <summary>
			/// True only when at least one key was recorded; the null check guards the dictionary
			/// before counting.
			/// </summary>
			public bool HasAffectedKeys()
			{
				return this.AffectedKeys != null && this.AffectedKeys.Count > 0;
			}
		}

		/// <summary>
		/// Guards InitResources so the text tables are built once unless a reload is forced.
		/// </summary>
		private static bool fResourcesLoaded;

		/// <summary>
		/// Localized decrypt outcomes. Indices used elsewhere: 0 success, 1 wrong passphrase, 2 no
		/// passphrase, 3 missing key, 4 integrity problem, 5 partial processing, 6 body only.
		/// </summary>
		private static string[] fDecryptResults;

		/// <summary>
		/// Sign outcomes, indexed like the first four decrypt entries: 0 success, 1 wrong
		/// passphrase, 2 no passphrase, 3 missing key.
		/// </summary>
		private static string[] fSignResults;

		private static string[] fSignRequests;

		private static string[] fEncryptRequests;

		/// <summary>
		/// Indexed by InvalidRecipientReason value; entry 0 is also the fallback for out-of-range
		/// values.
		/// </summary>
		private static string[] fInvalidRecipientReasons;

		private static Dictionary<GnuPG.VerificationInfo, string> DecryptResToDescrMap;

		/// <summary>
		/// Returns true when searchStr occurs and its line's fields 2–4 do not rule out a problem.
		/// If the line yields no text, the mere presence of the marker counts as true. Each
		/// positive result is logged as a warning.
		/// </summary>
		public static bool CheckMdcIsMissingOrWrong(string data, string searchStr)
		{
			bool flag = data.Contains(searchStr);
			if (flag)
			{
				string text = StatusEvaluator.GetInternalLineInfo(data, searchStr, new int[]
				{
					2,
					3,
					4
				});
				if (!string.IsNullOrEmpty(text))
				{
					string[] array = text.Split(new char[]
					{
						' '
					}, StringSplitOptions.RemoveEmptyEntries);
					int num;
					// Tokens that are absent or not integers become -1 so that the condition below
					// treats them like zero or negative values.
					if (array.Count<string>() < 1 || !int.TryParse(array[0], out num))
					{
						num = -1;
					}
					int num2;
					if (array.Count<string>() < 2 || !int.TryParse(array[1], out num2))
					{
						num2 = -1;
					}
					int num3;
					if (array.Count<string>() < 3 || !int.TryParse(array[2], out num3))
					{
						num3 = -1;
					}
					// Worked cases with tokens (a b c): "2 0 0" gives c<=0 and b<=0, so true. "0 1
					// 0" gives b>0 but a<=0 and b>=0, so true. "2 1 0" gives b>0 and a>0, so
					// false. Any c>0 gives false.
					flag = (num3 <= 0 && (num2 <= 0 || (num <= 0 && num2 >= 0)));
				}
			}
			if (flag)
			{
				// Logging failures are swallowed so that the integrity verdict is still returned.
				try
				{
					GupLogger.LogString(GupString.GetLine(data, data.IndexOf(searchStr, StringComparison.Ordinal)), GupLogger.EGupLogType.WARN, false, false, null);
				}
				catch
				{
				}
			}
			return flag;
		}

		/// <summary>
		/// Locates the first summary-marker line and reads one numeric field from it. A value below
		/// 1 means nothing new was imported, so the certificate was already present; otherwise the
		/// import succeeded. For example, "0" gives AlreadyImported.
		/// </summary>
		public static StatusEvaluator.RevCertImportResult EvalStatusInfoRevCertImport(string data)
		{
			StatusEvaluator.RevCertImportResult result = StatusEvaluator.RevCertImportResult.NoImport;
			if (string.IsNullOrEmpty(data))
			{
				return result;
			}
			int num = data.IndexOf(ObfuscatedStrings.Get(-2086721086), 0, StringComparison.Ordinal);
			if (num > -1)
			{
				result = ((int.Parse(GupString.GetLineInfoSplited(GupString.GetLine(data, num), new char[]
				{
					' '
				}, 10, 1)) < 1) ? StatusEvaluator.RevCertImportResult.AlreadyImported : StatusEvaluator.RevCertImportResult.ImportSuccessful);
			}
			return result;
		}

		/// <summary>
		/// Returns null for empty input. Otherwise it walks every per-key import line and ORs its
		/// flags into AffectedKeys under the first public key matching the line's key field, then
		/// reads the skipped-key count from the summary line.
		/// </summary>
		public static StatusEvaluator.ImportResult EvalStatusInfoImport(string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return null;
			}
			StatusEvaluator.ImportResult result = new StatusEvaluator.ImportResult();
			result.RawStatusData = data;
			// After each match the index is advanced by one, so the next IndexOf starts just past
			// this occurrence and every line is visited exactly once.
			for (int num = 0; (num = data.IndexOf(ObfuscatedStrings.Get(-2086724468), num, StringComparison.Ordinal)) > -1; num++)
			{
				string line = GupString.GetLine(data, num);
				string lineInfoSplited = GupString.GetLineInfoSplited(line, new char[]
				{
					' '
				}, 2, 1);
				// Field 2 is the numeric flag value, cast straight to the flag enum; e.g. "17"
				// becomes ImportedNewKey | ContainsPrivateKey.
				StatusEvaluator.ImportAffectionType importAffectionType = (StatusEvaluator.ImportAffectionType)int.Parse(lineInfoSplited);
				lineInfoSplited = GupString.GetLineInfoSplited(line, new char[]
				{
					' '
				}, 3, 1);
				List<PrimaryKey> list = GnuPGKeyList.Instance().PublicKeys(lineInfoSplited, GnuPGKeyCacheObject.EKeyUsage.AllKeys, false);
				// Lines whose key cannot be found among public keys are skipped, so they
				// contribute nothing to AffectedKeys.
				if (list.Count > 0)
				{
					PrimaryKey primaryKey = list[0];
					if (result.AffectedKeys.ContainsKey(primaryKey))
					{
						// A key reported on several lines accumulates all its flags rather than
						// keeping only the last.
						result.AffectedKeys[primaryKey] |= importAffectionType;
					}
					else
					{
						result.AffectedKeys.Add(primaryKey, importAffectionType);
					}
				}
			}
			int num2 = data.IndexOf(ObfuscatedStrings.Get(-2086721086), StringComparison.Ordinal);
			string[] lineInfoObjects = GupString.GetLineInfoObjects(GupString.GetLine(data, num2), new char[]
			{
				' '
			}, true, StringSplitOptions.RemoveEmptyEntries);
			if (lineInfoObjects.Length > 16)
			{
				result.SkippedV3Keys = int.Parse(lineInfoObjects[16]);
			}
			return result;
		}

		/// <summary>
		/// Returns null for empty input. Each invalid-recipient line marks the result failed and
		/// records the reason under the recipient's identifier. Success is decided only when no
		/// recipient was rejected, and the signing part is then evaluated from the same data.
		/// </summary>
		public static StatusEvaluator.EncryptionResult EvalStatusInfoAfterEncrypt(string data)
		{
			StatusEvaluator.EncryptionResult result;
			if (string.IsNullOrEmpty(data))
			{
				result = null;
			}
			else
			{
				result = new StatusEvaluator.EncryptionResult();
				result.RawStatusData = data;
				for (int num = 0; (num = data.IndexOf(ObfuscatedStrings.Get(-2086723868), num, StringComparison.Ordinal)) > -1; num++)
				{
					result.EncryptionInfo = GnuPG.EncryptionInfo.EncryptionFailed;
					result.EncryptionSucceeded = false;
					string line = GupString.GetLine(data, num);
					string invalidRecipientReason = GupString.GetLineInfoSplited(line, new char[]
					{
						' '
					}, 2, 1);
					string fingerPrintOrEMail = GupString.GetLineInfoSplited(line, new char[]
					{
						' '
					}, 3, 1);
					// A non-e-mail identifier is matched against all public keys and, if one
					// compares equal, replaced by its qualified name and key so the message is
					// readable.
					if (!string.IsNullOrEmpty(fingerPrintOrEMail) && !GupString.IsValidEmail(fingerPrintOrEMail))
					{
						GupLogger.LogExpressionEX(delegate
						{
							PrimaryKey primaryKey = GnuPGKeyList.Instance().PublicKeys(string.Empty, GnuPGKeyCacheObject.EKeyUsage.AllKeys, false).Find((PrimaryKey k) => k == fingerPrintOrEMail);
							if (primaryKey != null)
							{
								fingerPrintOrEMail = primaryKey.QualifiedNameAndKey;
							}
						});
					}
					if (!string.IsNullOrEmpty(fingerPrintOrEMail))
					{
						GupLogger.LogExpressionEX(delegate
						{
							int reasonValue = int.Parse(invalidRecipientReason);
							// Indexer assignment, so a recipient reported twice keeps the reason
							// from its last line.
							result.InvalidRecipients[fingerPrintOrEMail] = (StatusEvaluator.InvalidRecipientReason)reasonValue;
						});
					}
				}
				// Only with no rejected recipients and the completion marker present is success
				// decided, by a second marker. Otherwise the earlier failure or the NotProcessed
				// default stands.
				if (!result.HaveInvalidRecipients && data.Contains(ObfuscatedStrings.Get(-2086723892)))
				{
					bool encryptionSucceeded = result.EncryptionSucceeded = data.Contains(ObfuscatedStrings.Get(-2086724052));
					result.EncryptionInfo = (encryptionSucceeded ? GnuPG.EncryptionInfo.EncryptionOK : GnuPG.EncryptionInfo.EncryptionFailed);
				}
				// Passing true allows a bad passphrase found in the encrypt output to trigger the
				// passphrase-reset callback.
				StatusEvaluator.PostProcessSuccessfullSign(data, result.SignResult, true);
			}
			return result;
		}

		/// <summary>
		/// Returns null only for empty data, since PostProcessSuccessfullSign returns false in that
		/// case alone.
		/// </summary>
		public static StatusEvaluator.SignResult EvalStatusInfoAfterSign(string data, bool canResetPassphrase = true)
		{
			StatusEvaluator.SignResult result = new StatusEvaluator.SignResult();
			if (!StatusEvaluator.PostProcessSuccessfullSign(data, result, canResetPassphrase))
			{
				return null;
			}
			return result;
		}

		/// <summary>
		/// Fills resultObj from status text in priority order. The success marker wins. Otherwise
		/// the missing-key marker wins. Otherwise passphrase state decides between a failed attempt
		/// with the key present and "not signed".
		/// </summary>
		private static bool PostProcessSuccessfullSign(string data, StatusEvaluator.SignResult resultObj, bool canResetPassphrase)
		{
			if (string.IsNullOrEmpty(data))
			{
				return false;
			}
			resultObj.RawStatusData = data;
			if (data.Contains(ObfuscatedStrings.Get(-2086723981)))
			{
				resultObj.SignInfo = GnuPG.SignInfo.SignOK;
				resultObj.SignatureCreationSuccessfull = true;
				resultObj.SecretKeyStatus = StatusEvaluator.ESecretKeyStatus.KeyIsPresent;
				resultObj.PassphraseEntered = true;
				resultObj.BadPassphrase = false;
			}
			else if (data.Contains(ObfuscatedStrings.Get(-2086721240)))
			{
				resultObj.SignInfo = GnuPG.SignInfo.SignBad;
				resultObj.SignatureCreationSuccessfull = false;
				resultObj.SecretKeyStatus = StatusEvaluator.ESecretKeyStatus.KeyIsMissing;
				// BadPassphrase is not touched here and keeps whatever value resultObj already
				// had.
				resultObj.PassphraseEntered = false;
			}
			else
			{
				StatusEvaluator.CheckPasswords(data, resultObj, canResetPassphrase);
				// Any passphrase activity, entered or bad, means the key was present but signing
				// still failed.
				if (resultObj.PassphraseEntered || resultObj.BadPassphrase)
				{
					resultObj.SignInfo = GnuPG.SignInfo.SignBad;
					resultObj.SecretKeyStatus = StatusEvaluator.ESecretKeyStatus.KeyIsPresent;
					resultObj.SignatureCreationSuccessfull = false;
				}
				else
				{
					resultObj.SignInfo = GnuPG.SignInfo.NotSigned;
					resultObj.SignatureCreationSuccessfull = false;
				}
			}
			return true;
		}

		/// <summary>
		/// Builds a DecryptionResult by applying checks in sequence. Later checks overwrite earlier
		/// ones: success or failure markers, missing key, integrity, pin entry, decryption key,
		/// error codes and the embedded file name. Verification is evaluated last. Returns null for
		/// a null model or empty status data.
		/// </summary>
		public static StatusEvaluator.DecryptionResult EvalStatusInfoAfterDecrypt(StatusEvaluatorModel statusEvaluatorModel)
		{
			if (statusEvaluatorModel == null || string.IsNullOrEmpty(statusEvaluatorModel.RawStatusData))
			{
				return null;
			}
			string rawStatusData = statusEvaluatorModel.RawStatusData;
			StatusEvaluator.DecryptionResult decryptionResult = new StatusEvaluator.DecryptionResult();
			decryptionResult.RawStatusData = rawStatusData;
			if (rawStatusData.Contains(ObfuscatedStrings.Get(-2086723759)))
			{
				decryptionResult.EncryptionInfo = GnuPG.EncryptionInfo.EncryptionOK;
				decryptionResult.EncryptedContentAvailable = true;
				decryptionResult.SecretKeyStatus = StatusEvaluator.ESecretKeyStatus.KeyIsPresent;
				decryptionResult.BadPassphrase = false;
				decryptionResult.PassphraseEntered = true;
			}
			else if (rawStatusData.Contains(ObfuscatedStrings.Get(-2086723920)))
			{
				decryptionResult.EncryptionInfo = GnuPG.EncryptionInfo.EncryptionFailed;
				decryptionResult.EncryptedContentAvailable = true;
				decryptionResult.SecretKeyStatus = StatusEvaluator.ESecretKeyStatus.KeyIsPresent;
				StatusEvaluator.CheckPasswords(rawStatusData, decryptionResult, true);
			}
			// A failure is blamed on a missing key only when the key-related marker appears and
			// neither of the two passphrase-prompt markers does, since a prompt implies the key
			// was present.
			if (decryptionResult.EncryptionInfo == GnuPG.EncryptionInfo.EncryptionFailed && rawStatusData.Contains(ObfuscatedStrings.Get(-2086723951)) && !rawStatusData.Contains(ObfuscatedStrings.Get(-2086721264)) && !rawStatusData.Contains(ObfuscatedStrings.Get(-2086721161)))
			{
				decryptionResult.SecretKeyStatus = StatusEvaluator.ESecretKeyStatus.KeyIsMissing;
			}
			if (rawStatusData.Contains(ObfuscatedStrings.Get(-2086721196)))
			{
				// This marker forces the passphrase to count as accepted, even if CheckPasswords
				// flagged it bad earlier, and then triggers the integrity check on its line.
				decryptionResult.BadPassphrase = false;
				decryptionResult.PassphraseEntered = true;
				decryptionResult.MdcMissingOrWrong = StatusEvaluator.CheckMdcIsMissingOrWrong(rawStatusData, ObfuscatedStrings.Get(-2086721196));
			}
			decryptionResult.PinEntryLaunched = rawStatusData.Contains(ObfuscatedStrings.Get(-2086721161));
			if (rawStatusData.Contains(ObfuscatedStrings.Get(-2086721353)))
			{
				decryptionResult.DecryptionKey = StatusEvaluator.GetInternalLineInfo(rawStatusData, ObfuscatedStrings.Get(-2086721353), new int[]
				{
					2
				});
			}
			string internalLineInfo = StatusEvaluator.GetInternalLineInfo(rawStatusData, ObfuscatedStrings.Get(-2086724010), new int[]
			{
				2
			});
			if (!string.IsNullOrEmpty(internalLineInfo))
			{
				int num;
				// Unparsable values and values above 4 are treated as 0. Any value below 4 then
				// marks failure: "3" fails, "7" becomes 0 and fails, "4" leaves the earlier state
				// unchanged.
				if (!int.TryParse(internalLineInfo, out num) || num > 4)
				{
					num = 0;
				}
				if (num < 4)
				{
					decryptionResult.EncryptionInfo = GnuPG.EncryptionInfo.EncryptionFailed;
					decryptionResult.EncryptedContentAvailable = false;
				}
			}
			else if (!string.IsNullOrEmpty(StatusEvaluator.GetInternalLineInfo(rawStatusData, ObfuscatedStrings.Get(-2086724032), new int[]
			{
				1
			})) || !string.IsNullOrEmpty(StatusEvaluator.GetInternalLineInfo(rawStatusData, ObfuscatedStrings.Get(-2086724186), new int[]
			{
				1
			})))
			{
				decryptionResult.EncryptionInfo = GnuPG.EncryptionInfo.EncryptionFailed;
				decryptionResult.EncryptedContentAvailable = false;
			}
			if (rawStatusData.Contains(ObfuscatedStrings.Get(-2086721383)))
			{
				// Field 4 of the marker line goes through the RealFilename setter, which unescapes
				// and normalizes it.
				decryptionResult.RealFilename = StatusEvaluator.GetInternalLineInfo(rawStatusData, ObfuscatedStrings.Get(-2086721383), new int[]
				{
					4
				});
			}
			decryptionResult.VerifyResult = StatusEvaluatorVerification.EvalStatusInfoAfterVerify(statusEvaluatorModel);
			return decryptionResult;
		}

		/// <summary>
		/// When either passphrase-prompt marker is present, a passphrase counts as entered unless a
		/// marker or the NO_PASSPHRASE/CANCELED errors say otherwise, and as bad if not entered or
		/// a bad-passphrase marker or error appears. Without a prompt both flags are cleared.
		/// </summary>
		private static void CheckPasswords(string data, StatusEvaluator.IPassphraseContainingResult resultObj, bool canResetPassphrase)
		{
			if (data.Contains(ObfuscatedStrings.Get(-2086721282)) || data.Contains(ObfuscatedStrings.Get(-2086721161)))
			{
				resultObj.PassphraseEntered = (!data.Contains(ObfuscatedStrings.Get(-2086724426)) && !GnuPGError.CheckError(data, new GnuPGError.EGnuPGErr[]
				{
					GnuPGError.EGnuPGErr.GPG_ERR_NO_PASSPHRASE,
					GnuPGError.EGnuPGErr.GPG_ERR_CANCELED
				}));
				// Not entering a passphrase also sets BadPassphrase, so a cancelled prompt reports
				// both "not entered" and "bad".
				resultObj.BadPassphrase = (!resultObj.PassphraseEntered || data.Contains(ObfuscatedStrings.Get(-2086724268)) || GnuPGError.CheckError(data, new GnuPGError.EGnuPGErr[]
				{
					GnuPGError.EGnuPGErr.GPG_ERR_BAD_PASSPHRASE,
					GnuPGError.EGnuPGErr.GPG_ERR_INV_PASSPHRASE,
					GnuPGError.EGnuPGErr.GPG_ERR_INV_VALUE
				}));
				// Non-short-circuit & on two bools gives the same result as &&; the reset runs
				// only when the passphrase is bad and resetting is allowed.
				if (resultObj.BadPassphrase & canResetPassphrase)
				{
					GnuPG.ResetPassPhraseCallBack.Invoke();
				}
			}
			else
			{
				resultObj.PassphraseEntered = (resultObj.BadPassphrase = false);
			}
		}

		/// <summary>
		/// Resets the cached passphrase only when one was entered and rejected. It then throws the
		/// missing-passphrase exception if none was entered while the key was present, else the
		/// wrong-passphrase exception if the passphrase was bad. The missing case is checked first,
		/// so it takes precedence.
		/// </summary>
		public static void HandleBadPassphrase(StatusEvaluator.IPassphraseContainingResult result, string ret, bool resetPassphrase = true)
		{
			if (resetPassphrase && result.PassphraseEntered && result.BadPassphrase)
			{
				GnuPG.ResetPassPhraseCallBack.Invoke();
			}
			if (!result.PassphraseEntered && result.SecretKeyStatus == StatusEvaluator.ESecretKeyStatus.KeyIsPresent)
			{
				throw new Belviren.GPGWrapper.GnuPGMissingPassphraseException(ret);
			}
			if (result.BadPassphrase)
			{
				throw new Belviren.GPGWrapper.GnuPGWrongPassphraseException(ret);
			}
		}

		public static bool IsPassphraseError(StatusEvaluator.IPassphraseContainingResult result)
		{
			return (!result.PassphraseEntered && result.SecretKeyStatus == StatusEvaluator.ESecretKeyStatus.KeyIsPresent) || result.BadPassphrase;
		}

		/// <summary>
		/// Only the first occurrence of searchStr is examined; returns an empty string when it is
		/// absent, which callers test with IsNullOrEmpty.
		/// </summary>
		internal static string GetInternalLineInfo(string data, string searchStr, int[] indicesToShow)
		{
			int num = data.IndexOf(searchStr, StringComparison.Ordinal);
			if (num <= -1)
			{
				return string.Empty;
			}
			return GupString.GetLineInfoSplited(GupString.GetLine(data, num), new char[]
				{
					' '
				}, indicesToShow);
		}

		/// <summary>
		/// Rebuilds every text table when forced or on first use. Array order is relied on by the
		/// fixed indices in the string builders, so entries must not be reordered.
		/// </summary>
		public static void InitResources(bool forceReload = false)
		{
			if (forceReload || !StatusEvaluator.fResourcesLoaded)
			{
				StatusEvaluator.fDecryptResults = new string[]
				{
					Properties.Resources.Decrypt_Successfull,
					Properties.Resources.Decrypt_WrongPassphrase,
					Properties.Resources.Decrypt_NoPassphrase,
					Properties.Resources.Decrypt_MissingKey,
					Properties.Resources.Decrypt_MdcMissingOrWrong,
					Properties.Resources.Decrypt_PartialMailProcessingSuccessfull,
					Properties.Resources.Decrypt_SuccessfullOnlyBody
				};
				StatusEvaluator.fSignResults = new string[]
				{
					Properties.Resources.Sign_Successfull,
					Properties.Resources.Sign_WrongPassphrase,
					Properties.Resources.Sign_NoPassphrase,
					Properties.Resources.Sign_MissingKey
				};
				StatusEvaluator.fSignRequests = new string[]
				{
					Properties.Resources.STR_SIG_REQUEST_1,
					Properties.Resources.STR_SIG_REQUEST_2,
					Properties.Resources.STR_SIG_REQUEST_3,
					Properties.Resources.STR_SIG_REQUEST_4
				};
				StatusEvaluator.fEncryptRequests = new string[]
				{
					Properties.Resources.STR_ENC_REQUEST_1,
					Properties.Resources.STR_ENC_REQUEST_2,
					Properties.Resources.STR_ENC_REQUEST_3,
					Properties.Resources.STR_ENC_REQUEST_4,
					Properties.Resources.STR_ENC_REQUEST_5
				};
				StatusEvaluator.fInvalidRecipientReasons = new string[]
				{
					Properties.Resources.STR_INVALID_RECP_REASON_0,
					Properties.Resources.STR_INVALID_RECP_REASON_1,
					Properties.Resources.STR_INVALID_RECP_REASON_2,
					Properties.Resources.STR_INVALID_RECP_REASON_3,
					Properties.Resources.STR_INVALID_RECP_REASON_4,
					Properties.Resources.STR_INVALID_RECP_REASON_5,
					Properties.Resources.STR_INVALID_RECP_REASON_6,
					Properties.Resources.STR_INVALID_RECP_REASON_7,
					Properties.Resources.STR_INVALID_RECP_REASON_8,
					Properties.Resources.STR_INVALID_RECP_REASON_9,
					Properties.Resources.STR_INVALID_RECP_REASON_10,
					Properties.Resources.STR_INVALID_RECP_REASON_11,
					Properties.Resources.STR_INVALID_RECP_REASON_12
				};
				StatusEvaluator.fResourcesLoaded = true;
			}
		}

		/// <summary>
		/// Returns the default text for a null result. Otherwise it reports success together with
		/// the sign summary, or failure with one line per rejected recipient. A separator line and
		/// the raw status data always follow.
		/// </summary>
		public static string GetEvaluatedStringAfterEncrypt(StatusEvaluator.EncryptionResult result)
		{
			StatusEvaluator.InitResources(false);
			string result2 = string.Empty;
			if (result == null)
			{
				return Properties.Resources.STR_DEFAULT_EVALSTATUSINFO_RETURN_STR;
			}
			if (result.EncryptionSucceeded)
			{
				GupString.AddLine(ref result2, StatusEvaluator.fEncryptRequests[2], false);
				// false suppresses passphrase exceptions here, so a sign problem inside an
				// encryption only adds text.
				string evaluatedStringAfterSign = StatusEvaluator.GetEvaluatedStringAfterSign(result.SignResult, false);
				if (!string.IsNullOrEmpty(evaluatedStringAfterSign))
				{
					GupString.AddLine(ref result2, evaluatedStringAfterSign, false);
				}
			}
			else
			{
				GupString.AddLine(ref result2, StatusEvaluator.fEncryptRequests[3], false);
				using (Dictionary<string, StatusEvaluator.InvalidRecipientReason>.Enumerator enumerator = result.InvalidRecipients.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KeyValuePair<string, StatusEvaluator.InvalidRecipientReason> current = enumerator.Current;
						int reasonIndex = (int)current.Value;
						// Values outside the table, such as DisabledKey (13), fall back to the
						// generic reason at index 0 instead of throwing.
						string reasonText = (reasonIndex >= 0 && reasonIndex < StatusEvaluator.fInvalidRecipientReasons.Length) ? StatusEvaluator.fInvalidRecipientReasons[reasonIndex] : StatusEvaluator.fInvalidRecipientReasons[0];
						GupString.AddLine(ref result2, reasonText + ObfuscatedStrings.Get(-2086723849) + current.Key, false);
					}
				}
			}
			GupString.AddLine(ref result2, ObfuscatedStrings.Get(-2086724210), false);
			GupString.AddLine(ref result2, result.RawStatusData, true);
			return result2;
		}

		/// <summary>
		/// Adds a header for SignBad or SignOK; other states such as NotSigned get none. It then
		/// adds a missing-key or passphrase line, falls back to the default text if nothing was
		/// added, and appends the separator and raw data.
		/// </summary>
		public static string GetEvaluatedStringAfterSign(StatusEvaluator.SignResult result, bool forcePasswordException = false)
		{
			StatusEvaluator.InitResources(false);
			string result2 = string.Empty;
			if (result == null)
			{
				return Properties.Resources.STR_DEFAULT_EVALSTATUSINFO_RETURN_STR;
			}
			GnuPG.SignInfo signInfo = result.SignInfo;
			if (signInfo != GnuPG.SignInfo.SignBad)
			{
				if (signInfo == GnuPG.SignInfo.SignOK)
				{
					GupString.AddLine(ref result2, StatusEvaluator.fSignRequests[2], false);
				}
			}
			else
			{
				GupString.AddLine(ref result2, StatusEvaluator.fSignRequests[3], false);
			}
			if (result.SecretKeyStatus == StatusEvaluator.ESecretKeyStatus.KeyIsMissing)
			{
				GupString.AddLine(ref result2, StatusEvaluator.fSignResults[3], false);
			}
			else
			{
				StatusEvaluator.AddPassphraseResult(result, ref result2, StatusEvaluator.EResultType.Sign);
			}
			if (string.IsNullOrEmpty(result2))
			{
				GupString.AddLine(ref result2, Properties.Resources.STR_DEFAULT_EVALSTATUSINFO_RETURN_STR, false);
			}
			GupString.AddLine(ref result2, ObfuscatedStrings.Get(-2086724210), false);
			GupString.AddLine(ref result2, result.RawStatusData, true);
			// Runs after the text is built, so when it throws, the summary is discarded.
			if (forcePasswordException)
			{
				StatusEvaluator.HandleBadPassphrase(result, result.RawStatusData, true);
			}
			return result2;
		}

		/// <summary>
		/// Two early returns skip the raw data entirely: a failure with no content gives only the
		/// default text, and an integrity problem gives only fDecryptResults[4]. Otherwise it adds
		/// missing-key, body-only or passphrase lines, then the verification text, separator and
		/// raw data.
		/// </summary>
		public static string GetEvaluatedStringAfterDecrypt(StatusEvaluator.DecryptionResult result, bool forcePasswordException = false)
		{
			StatusEvaluator.InitResources(false);
			string result2 = string.Empty;
			if (result == null)
			{
				return Properties.Resources.STR_DEFAULT_EVALSTATUSINFO_RETURN_STR;
			}
			if (result.EncryptionInfo == GnuPG.EncryptionInfo.EncryptionFailed)
			{
				if (!result.EncryptedContentAvailable)
				{
					return Properties.Resources.STR_DEFAULT_EVALSTATUSINFO_RETURN_STR;
				}
				if (result.MdcMissingOrWrong)
				{
					return StatusEvaluator.fDecryptResults[4];
				}
				// On failure any key status other than KeyIsPresent, including None, is reported
				// as a missing key.
				if (result.SecretKeyStatus != StatusEvaluator.ESecretKeyStatus.KeyIsPresent)
				{
					GupString.AddLine(ref result2, StatusEvaluator.fDecryptResults[3], false);
				}
			}
			if (result.SecretKeyStatus == StatusEvaluator.ESecretKeyStatus.KeyIsPresent)
			{
				if (result.EncryptionInfo == GnuPG.EncryptionInfo.EncryptionOKOnlyBody)
				{
					GupString.AddLine(ref result2, StatusEvaluator.fDecryptResults[6], false);
				}
				else
				{
					StatusEvaluator.AddPassphraseResult(result, ref result2, StatusEvaluator.EResultType.Decrypt);
				}
			}
			StatusEvaluatorVerification.RawGetEvaluatedStringAfterVerify(result.VerifyResult, ref result2);
			if (string.IsNullOrEmpty(result2))
			{
				GupString.AddLine(ref result2, Properties.Resources.STR_DEFAULT_EVALSTATUSINFO_RETURN_STR, false);
			}
			GupString.AddLine(ref result2, ObfuscatedStrings.Get(-2086724210), false);
			GupString.AddLine(ref result2, result.RawStatusData, true);
			if (forcePasswordException)
			{
				StatusEvaluator.HandleBadPassphrase(result, result.RawStatusData, true);
			}
			return result2;
		}

		/// <summary>
		/// Chooses the decrypt or sign table and adds one line: index 2 when no passphrase was
		/// entered, 1 when it was bad, and 0 on success. A decryption with a suppressed
		/// incomplete-body error gets fDecryptResults[5] instead of 0.
		/// </summary>
		private static void AddPassphraseResult(StatusEvaluator.IPassphraseContainingResult result, ref string resultStr, StatusEvaluator.EResultType ert)
		{
			string[] array = (ert == StatusEvaluator.EResultType.Decrypt) ? StatusEvaluator.fDecryptResults : StatusEvaluator.fSignResults;
			if (!result.PassphraseEntered)
			{
				GupString.AddLine(ref resultStr, array[2], false);
				return;
			}
			if (!result.BadPassphrase)
			{
				StatusEvaluator.DecryptionResult decryptionResult = result as StatusEvaluator.DecryptionResult;
				if (decryptionResult != null && decryptionResult.SuppressedIncompletePgpBodyError)
				{
					GupString.AddLine(ref resultStr, StatusEvaluator.fDecryptResults[5], false);
					return;
				}
				GupString.AddLine(ref resultStr, array[0], false);
				return;
			}
			else
			{
				GupString.AddLine(ref resultStr, array[1], false);
			}
		}

		/// <summary>
		/// Builds one line per affected key and sets commandResult when any key changed. Keys
		/// reported unchanged also make commandResult true, but only after the "no change" line has
		/// been added, so that line still appears for them.
		/// </summary>
		public static string GetEvaluatedStringAfterImport(StatusEvaluator.ImportResult result, out bool commandResult)
		{
			StatusEvaluator.InitResources(false);
			string text = string.Empty;
			commandResult = false;
			bool flag = false;
			if (result == null)
			{
				return Properties.Resources.STR_DEFAULT_EVALSTATUSINFO_RETURN_STR;
			}
			foreach (KeyValuePair<Key, StatusEvaluator.ImportAffectionType> current in result.AffectedKeys)
			{
				string text2 = string.Empty;
				if (current.Value == StatusEvaluator.ImportAffectionType.NoChanges)
				{
					text2 = Properties.Resources.STR_KEY_IMPORT_UNCHANGED;
					flag = true;
				}
				else if ((current.Value & StatusEvaluator.ImportAffectionType.ImportedNewKey) == StatusEvaluator.ImportAffectionType.ImportedNewKey)
				{
					// A new key takes precedence over other flags; e.g. 17 (new key plus private
					// key) reports the new public-and-private text.
					text2 = (((current.Value & StatusEvaluator.ImportAffectionType.ContainsPrivateKey) == StatusEvaluator.ImportAffectionType.ContainsPrivateKey) ? Properties.Resources.STR_KEY_IMPORT_NEW_PUBLIC_AND_PRIVATE : Properties.Resources.STR_KEY_IMPORT_NEW_PUBLIC);
					commandResult = true;
				}
				else if ((current.Value & (StatusEvaluator.ImportAffectionType.ImportedNewSignatures | StatusEvaluator.ImportAffectionType.ImportedNewSubKeys | StatusEvaluator.ImportAffectionType.ImportedNewUserIDs)) != StatusEvaluator.ImportAffectionType.NoChanges)
				{
					text2 = (((current.Value & StatusEvaluator.ImportAffectionType.ContainsPrivateKey) == StatusEvaluator.ImportAffectionType.ContainsPrivateKey) ? Properties.Resources.STR_KEY_IMPORT_UPDATED_PUBLIC_AND_PRIVATE : Properties.Resources.STR_KEY_IMPORT_UPDATED_PUBLIC);
					commandResult = true;
				}
				else if ((current.Value & StatusEvaluator.ImportAffectionType.ContainsPrivateKey) == StatusEvaluator.ImportAffectionType.ContainsPrivateKey)
				{
					text2 = Properties.Resources.STR_KEY_IMPORT_NEW_PRIVATE;
					commandResult = true;
				}
				// The resource text contains a placeholder that is replaced by the key's qualified
				// name and key.
				text2 = text2.Replace(ObfuscatedStrings.Get(-2086721311), current.Key.QualifiedNameAndKey);
				GupString.AddLine(ref text, text2, false);
			}
			// Also reached when AffectedKeys is empty, in which case this is the only line and
			// commandResult stays false.
			if (!commandResult)
			{
				GupString.AddLine(ref text, Properties.Resources.STR_KEY_IMPORT_4, false);
			}
			if (flag)
			{
				commandResult = true;
			}
			return text;
		}

		/// <summary>
		/// Needs no text tables, so InitResources is not called. NoImport yields an empty string
		/// and commandResult false.
		/// </summary>
		public static string GetEvaluatedStringAfterRevCertImport(StatusEvaluator.RevCertImportResult result, out bool commandResult)
		{
			switch (result)
			{
			case StatusEvaluator.RevCertImportResult.ImportSuccessful:
				commandResult = true;
				return Properties.Resources.STR_REV_CERT_SUCCESS;
			case StatusEvaluator.RevCertImportResult.AlreadyImported:
				commandResult = true;
				return Properties.Resources.STR_REV_CERT_ALREDY_REVOKED;
			default:
				commandResult = false;
				return string.Empty;
			}
		}
	}
}
