/*
 * Turns raw GnuPG status text into a VerifyResult, then into a localized message for the user.
 * EvalStatusInfoAfterVerify scans the text for status codes and sets signature status, trust and
 * verification flags from them. It then looks up the signing key in the local key list and, if
 * asked, checks the key's addresses against the expected one. GetEvaluatedStringAfterVerify
 * renders a result through RawGetEvaluatedStringAfterVerify, GetStringStatus and
 * GetVerifyInfoString, and appends the raw status text. Resources are initialized before any
 * resource string is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Belviren.GPGWrapper;
using Belviren.Tools;
using Belviren.Tools.Logging;
using RESOURCES = Belviren.GPG.Properties.Resources;

namespace Belviren.GPG
{
    public static class StatusEvaluatorVerification
    {
        /// <summary>
        /// Later checks override earlier ones: a GOODSIG or VALIDSIG gives SignOK, a BADSIG or
        /// INVALIDSIG then replaces that, and any expiry, revocation or missing-key code forces
        /// SignBad. The position of the last code found picks the status line that supplies the
        /// signer's key id.
        /// </summary>
        public static StatusEvaluator.VerifyResult EvalStatusInfoAfterVerify(
            StatusEvaluatorModel statusEvaluatorModel)
        {
            var retVal = new StatusEvaluator.VerifyResult();
            // Null or empty input gives a default result with no raw data attached.
            if (statusEvaluatorModel?.RawStatusData == null || string.IsNullOrEmpty(statusEvaluatorModel.RawStatusData))
            {
                return retVal;
            }

            var rawData = statusEvaluatorModel.RawStatusData;
            if (rawData == null)
            {
                return retVal;
            }

            retVal.RawStatusData = rawData;

            // An ERRSIG line takes its own branch, which does no key lookup and no address check.
            // Unparsable field values, and values above 4, are treated as 0, and only 4 marks the
            // signature bad.
            var ret = StatusEvaluator.GetStatusLineValue(rawData, GpgStatusCodes.ERRSIG, 2);
            if (!string.IsNullOrEmpty(ret))
            {
                if (!int.TryParse(ret, out int errsigID) || errsigID > 4)
                {
                    errsigID = 0;
                }

                if (errsigID == 4)
                {
                    retVal.SignatureStatus = GnuPG.SignInfo.SignBad;
                }
            }
            else
            {
                int lineIdx = -1;

                // Searches are ordinal over the whole text and find the first occurrence; VALIDSIG
                // is looked for only when there is no GOODSIG.
                int idx = rawData.IndexOf(GpgStatusCodes.GOODSIG, StringComparison.Ordinal);
                if (idx <= -1)
                {
                    idx = rawData.IndexOf(GpgStatusCodes.VALIDSIG, StringComparison.Ordinal);
                }

                if (idx > -1)
                {
                    retVal.SignatureStatus = GnuPG.SignInfo.SignOK;
                    retVal.CalculatedTrust = GetUnderlyingTrustFromGpgInTextResult(rawData);

                    lineIdx = idx;
                }

                // This runs after the good-signature check, so a text holding both GOODSIG and
                // BADSIG ends as SignBad or SignUnknown.
                idx = rawData.IndexOf(GpgStatusCodes.BADSIG, StringComparison.Ordinal);
                if (idx <= -1)
                {
                    idx = rawData.IndexOf(GpgStatusCodes.INVALIDSIG, StringComparison.Ordinal);
                }

                if (idx > -1)
                {
                    // GetBadSigStatus decides whether the bad signature counts as broken or only
                    // as unknown.
                    var signStatus = GetBadSigStatus(rawData);
                    retVal.SignatureStatus = signStatus ? GnuPG.SignInfo.SignBad : GnuPG.SignInfo.SignUnknown;

                    lineIdx = idx;
                }

                var additionalVerifyKeyInfos = new Dictionary<string, GnuPG.VerificationInfo>
                {
                    { GpgStatusCodes.NO_PUBKEY, GnuPG.VerificationInfo.SignatureCompletelyInvalid },
                    { GpgStatusCodes.EXPSIG, GnuPG.VerificationInfo.SignatureExpired },
                    { GpgStatusCodes.EXPKEYSIG, GnuPG.VerificationInfo.SignerKeyExpired },
                    { GpgStatusCodes.REVKEYSIG, GnuPG.VerificationInfo.SignerKeyRevoked },
                };

                // The Where lambda assigns idx as a side effect. Where is evaluated lazily, so
                // inside the loop idx holds the match position of the current item. Example:
                // GOODSIG plus EXPKEYSIG gives SignBad, adds the SignerKeyExpired flag, and points
                // lineIdx at the EXPKEYSIG line.
                foreach (var item in additionalVerifyKeyInfos.Where(
                             x => (idx = rawData.IndexOf(x.Key, StringComparison.Ordinal)) > -1))
                {
                    retVal.SignatureStatus = GnuPG.SignInfo.SignBad;
                    retVal.VerificationInfo |= item.Value;
                    lineIdx = idx;
                }
                
                // No recognized code at all means the data carried no signature.
                if (lineIdx == -1)
                {
                    retVal.SignatureStatus = GnuPG.SignInfo.NotSigned;
                    return retVal;
                }

                // The key id is a space-separated field of the chosen line. It is looked up only
                // in the local key list, with refresh off; when the key is not found,
                // SignatureCreatedByKey stays null.
                var signingKey = GupString.GetLine(rawData, lineIdx);
                retVal.SignatureCreatedByLongKeyId = GupString.GetLineInfoSplited(signingKey, new[] { ' ' }, 2, 1);
                var signatureCreatedByKey =
                    GnuPGKeyList.Instance()
                        .PublicKeys(retVal.SignatureCreatedByLongKeyId,
                            GnuPGKeyCacheObject.EKeyUsage.AllKeys, false);
                if (signatureCreatedByKey != null && signatureCreatedByKey.Count > 0)
                {
                    retVal.SignatureCreatedByKey = signatureCreatedByKey[0]; //do not refresh, take from local cach
                }

                if ((retVal.VerificationInfo & GnuPG.VerificationInfo.ProtectedHeaderError) ==
                    GnuPG.VerificationInfo.ProtectedHeaderError)
                    retVal.SignatureStatus = GnuPG.SignInfo.SignBad;

                // Bad and unknown signatures are returned before any address check.
                if (retVal.SignatureStatus == GnuPG.SignInfo.SignBad ||
                    retVal.SignatureStatus == GnuPG.SignInfo.SignUnknown)
                {
                    return retVal;
                }

                if (!statusEvaluatorModel.ValidateEmailAddress)
                {
                    return retVal;
                }

                // With no expected address, or no local key for the signer, a good signature
                // cannot be tied to the sender and becomes SignElse.
                if (string.IsNullOrEmpty(statusEvaluatorModel.ExpectedEmailAddress) ||
                    retVal.SignatureCreatedByKey == null)
                {
                    retVal.SignatureStatus = GnuPG.SignInfo.SignElse;
                    return retVal;
                }

                // The expected address is trimmed before matching; a key without that address
                // gives SignElse.
                if (!retVal.SignatureCreatedByKey.FindEmailAddress(statusEvaluatorModel.ExpectedEmailAddress.Trim()))
                {
                    retVal.SignatureStatus = GnuPG.SignInfo.SignElse;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns true, meaning a broken signature, as soon as a match has no capture group, a
        /// non-integer group, or a value other than 9. No matches at all, or every match equal to
        /// 9, returns false, which the caller maps to SignUnknown.
        /// </summary>
        private static bool GetBadSigStatus(string rawData)
        {
            var r = new Regex(GpgStatusCodes.BADSIG + " " + GpgStatusCodes.IGNORE_BADSIG, RegexOptions.None);
            var colIgnoreBadsig = r.Matches(rawData);

            var hasINVALIDSIGCode = false;

            for (int idx = 0; idx < colIgnoreBadsig.Count && !hasINVALIDSIGCode; idx++)
            {
                var match = colIgnoreBadsig[idx];
                if (match.Groups.Count < 2)
                {
                    hasINVALIDSIGCode = true;
                    break;
                }

                if (!int.TryParse(match.Groups[1].Value, out int value))
                {
                    hasINVALIDSIGCode = true;
                    break;
                }

                hasINVALIDSIGCode = value != 9;
            }

            return hasINVALIDSIGCode;
        }

        /// <summary>
        /// The trust markers are tested in a fixed order and the first one contained in the text
        /// wins; if none is found the result is Unknown.
        /// </summary>
        private static KeyTrustLevel GetUnderlyingTrustFromGpgInTextResult(string rawData)
        {
            var trust = KeyTrustLevel.Unknown;

            if (rawData.Contains(GnuPG.TrustInfo.Undefined))
            {
                trust = KeyTrustLevel.Undefined;
            }
            else if (rawData.Contains(GnuPG.TrustInfo.NotTrusted))
            {
                trust = KeyTrustLevel.NoTrust;
            }
            else if (rawData.Contains(GnuPG.TrustInfo.Marginal))
            {
                trust = KeyTrustLevel.Marginal;
            }
            else if (rawData.Contains(GnuPG.TrustInfo.Full))
            {
                trust = KeyTrustLevel.FullTrust;
            }
            else if (rawData.Contains(GnuPG.TrustInfo.UltimateTrust))
            {
                trust = KeyTrustLevel.Ultimate;
            }

            return trust;
        }

        /// <summary>
        /// Appends lines to ret and leaves it unchanged for statuses at or below NotSigned, so it
        /// depends on the enum's ordering. The status text is formatted with the user ID of the
        /// local key, or with the bare long key id when no key is known.
        /// </summary>
        public static void RawGetEvaluatedStringAfterVerify(StatusEvaluator.VerifyResult result,
            ref string ret)
        {
            if (result.SignatureStatus <= GnuPG.SignInfo.NotSigned)
            {
                return;
            }

            if (result.SignatureCreatedByKey == null)
            {
                GupString.AddLine(ref ret,
                    string.Format(GetStringStatus(result), result.SignatureCreatedByLongKeyId), false);
                GupString.AddLine(ref ret, GetVerifyInfoString(result.VerificationInfo), false);
                return;
            }

            // Trust is read from this user ID, not from the CalculatedTrust parsed from the status
            // text.
            UserID usedUserId = result.SignatureCreatedByKey.UserID;

            GupString.AddLine(ref ret, string.Format(GetStringStatus(result), usedUserId.Value),
                false);
            GupString.AddLine(ref ret, GetVerifyInfoString(result.VerificationInfo), false);

            // When the wrapper is set to always trust keys, the untrusted warning is left out.
            var cWrapperConfig = new GnuPG.GnuPGWrapperConfig(GnuPG.EConfigWrapperData.AlwaysTrustKeys, null);
            if (cWrapperConfig.AlwaysTrustKeys)
            {
                return;
            }

            // Any trust below full, including Unknown and Marginal, adds the untrusted warning.
            if (usedUserId.Trust != KeyTrustLevel.FullTrust && usedUserId.Trust != KeyTrustLevel.Ultimate)
            {
                GupString.AddLine(ref ret, RESOURCES.Verify_SignatureUntrusted, false);
            }
        }

        /// <summary>
        /// A null result returns only the default text, without raw data. Otherwise the text falls
        /// back to the default when nothing was rendered, followed by a blank line and the raw
        /// status output.
        /// </summary>
        public static string GetEvaluatedStringAfterVerify(StatusEvaluator.VerifyResult result)
        {
            StatusEvaluator.InitResources(false);
            string retval = string.Empty;

            if (result == null)
            {
                return RESOURCES.STR_DEFAULT_EVALSTATUSINFO_RETURN_STR;
            }

            RawGetEvaluatedStringAfterVerify(result, ref retval);

            if (string.IsNullOrEmpty(retval))
            {
                GupString.AddLine(ref retval, RESOURCES.STR_DEFAULT_EVALSTATUSINFO_RETURN_STR, false);
            }

            GupString.AddLine(ref retval, "\r\n", false);
            GupString.AddLine(ref retval, result.RawStatusData, true);

            return retval;
        }

        private static string GetStringStatus(StatusEvaluator.VerifyResult result)
        {
            // NotSigned has a named local function while the other cases use lambdas; both return
            // a resource string.
            string UndefinedCase()
            {
                return RESOURCES.Verify_NotSigned;
            }

            var sigStatus = result.SignatureStatus;

            // This is checked first, so a SignOK result with ignored non-PGP parts never reaches
            // the map.
            if (result.IgnoredNonPgpParts && sigStatus == GnuPG.SignInfo.SignOK)
            {
                return RESOURCES.Verify_SignatureOkayIgnoredNonPgpParts;
            }

            Dictionary<GnuPG.SignInfo, Func<string>> switchCases =
                new Dictionary<GnuPG.SignInfo, Func<string>>
                {
                    { GnuPG.SignInfo.NotSigned, UndefinedCase },
                    {
                        GnuPG.SignInfo.SignBad,
                        () => RESOURCES.Verify_SignatureBroken
                    },
                    {
                        GnuPG.SignInfo.SignUnknown,
                        () => RESOURCES.Verify_SignatureUnknown
                    },
                    {
                        GnuPG.SignInfo.SignOK,
                        () => RESOURCES.Verify_SignatureOkay
                    },
                    {
                        GnuPG.SignInfo.SignOkOnlyBody,
                        () => RESOURCES.Verify_SignatureOkOnlyBody
                    },
                    {
                        GnuPG.SignInfo.SignElse,
                        () => RESOURCES.Verify_AlienSignature
                    }
                };

            // Statuses missing from the map, such as any not listed here, give the unknown-error
            // text.
            if (!switchCases.ContainsKey(sigStatus))
            {
                return RESOURCES.Verify_unknownError;
            }

            return switchCases[sigStatus]();
        }

        /// <summary>
        /// Joins the text of every flag set in verificationInfo. The first entry gets the
        /// detailed-information prefix and the rest are separated by ", ". With no flags set the
        /// result is an empty string. Example: SignerKeyRevoked plus SignerKeyExpired gives prefix
        /// + revoked text + ", " + expired text, in dictionary enumeration order.
        /// </summary>
        private static string GetVerifyInfoString(GnuPG.VerificationInfo verificationInfo)
        {
            var infos =
                new Dictionary<GnuPG.VerificationInfo, Func<string>>
                {
                    {
                        GnuPG.VerificationInfo.SignerKeyRevoked,
                        () => RESOURCES.Verify_SignerKeyRevoked
                    },
                    {
                        GnuPG.VerificationInfo.SignatureCompletelyInvalid,
                        () => RESOURCES.Verify_signatureInvalid
                    },
                    {
                        GnuPG.VerificationInfo.SignatureExpired,
                        () => RESOURCES.Verify_SignatureExpired
                    },
                    {
                        GnuPG.VerificationInfo.SignerKeyExpired,
                        () => RESOURCES.Verify_SignerKeyExpired
                    },
                    {
                        GnuPG.VerificationInfo.ProtectedHeaderError,
                        () => RESOURCES.Verify_ProtectedHeaderError
                    }
                };

            var foundMatches = infos.Where(kvp => verificationInfo.HasFlag(kvp.Key));

            var ret = string.Empty;

            foreach (var match in foundMatches)
            {
                if (ret.Equals(string.Empty))
                {
                    ret += RESOURCES.Verify_detailedInformation + match.Value();
                    continue;
                }

                ret += ", " + match.Value();
            }

            return ret;
        }
    }
}
