using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Belviren.GPGWrapper;
using Belviren.Tools;

namespace Belviren.GPG
{
    public static partial class GnuPG
    {
        #region pinentry

        /// <summary>
        /// True if gpg asks for passphrases itself through the agent's pinentry (GnuPG 2).
        /// </summary>
        public static bool UsePinEntry()
        {
            return Is2xVersion();
        }

        /// <summary>
        /// Throws if no pinentry can ask for the passphrases of the key jobs.
        /// </summary>
        public static void CheckPinEntryThrowsIfNotAvailable()
        {
            if (!UsePinEntry())
                throw new GnuPGPassphraseException("No pinentry available: GnuPG 2 is needed.");
        }

        #endregion

        #region key editing

        // a wrapper for a command whose questions gpg asks on the command fd (key edits, revocation): these run
        // without --batch (gpg skips or refuses their questions in batch mode); passphrases come from the pinentry
        private static GnuPGWrapper CreateEditWrapper(Commands command, string keyId, bool usePinEntry = true)
        {
            GnuPGWrapper wrapper = GetGnuPGWrapper(null, usePinEntry);
            wrapper.Command = command;
            wrapper.KeyFilter = keyId;
            wrapper.Batch = false;
            wrapper.StatusFile = GupFileDirectory.GetGpgp4oTempFilename();
            return wrapper;
        }

        // runs a key edit with the answers to gpg's questions (an empty answer is sent as an empty line);
        // a passphrase failure throws a passphrase exception
        private static string RunEdit(GnuPGWrapper wrapper, params string[] answers)
        {
            string output;
            try
            {
                wrapper.Execute(out output, 0, new[] { string.Empty }.Concat(answers.Select(a => string.IsNullOrEmpty(a) ? System.Environment.NewLine : a)).ToArray());
            }
            catch (GnuPGCommandException ex)
            {
                ThrowOnPassphraseError(wrapper.LastStatusString, ex.Message);
                throw;
            }
            finally
            {
                GnuPGKeyList.Instance().SetKeyListsAsDirty();
            }
            // gpg ends an edit with exit code 0 when only the passphrase was refused
            ThrowOnPassphraseError(wrapper.LastStatusString, wrapper.LastError);
            return output;
        }

        private static void ThrowOnPassphraseError(string status, string message)
        {
            if (string.IsNullOrEmpty(status))
                return;
            if (status.Contains("[GNUPG:] BAD_PASSPHRASE") || GnuPGError.CheckError(status, GnuPGError.EGnuPGErr.GPG_ERR_BAD_PASSPHRASE))
                throw new GnuPGWrongPassphraseException(message);
            if (status.Contains("[GNUPG:] MISSING_PASSPHRASE"))
                throw new GnuPGMissingPassphraseException(message);
        }

        /// <summary>
        /// Sets the owner trust of a key (the values of <see cref="ETrustLevel"/> are gpg's menu numbers).
        /// </summary>
        public static void TrustPublicKey(string keyId, ETrustLevel trustLevel)
        {
            using (GnuPGWrapper wrapper = CreateEditWrapper(Commands.TrustKey, keyId))
            {
                if (trustLevel == ETrustLevel.Ultimate)
                    RunEdit(wrapper, ((int)trustLevel).ToString(CultureInfo.InvariantCulture), "y", "quit");
                else
                    RunEdit(wrapper, ((int)trustLevel).ToString(CultureInfo.InvariantCulture), "quit");
            }
        }

        /// <summary>
        /// Certifies a key with the signer's key at a certification level, locally (not exportable) if asked.
        /// </summary>
        public static void SignPublicKey(string keyId, string signerKeyId, bool localOnly, ESignLevel signLevel)
        {
            using (GnuPGWrapper wrapper = CreateEditWrapper(localOnly ? Commands.LocalSignKey : Commands.SignKey, keyId))
            {
                wrapper.Originator = signerKeyId;
                // gpg first asks whether to sign all user ids if the key has several (for one user id the "y" is no
                // certification level, so gpg asks for the level again), then the level, then for the signature
                RunEdit(wrapper, "y", ((int)signLevel).ToString(CultureInfo.InvariantCulture), "y");
            }
        }

        public static void EnableKey(string keyId)
        {
            using (GnuPGWrapper wrapper = CreateEditWrapper(Commands.EnableKey, keyId))
            {
                RunEdit(wrapper, "quit");
            }
        }

        public static void DisableKey(string keyId)
        {
            using (GnuPGWrapper wrapper = CreateEditWrapper(Commands.DisableKey, keyId))
            {
                RunEdit(wrapper, "quit");
            }
        }

        /// <summary>
        /// Sets the expiry date of a primary key; DateTime.MaxValue for none.
        /// </summary>
        public static void SetExpireDate(Key key, DateTime expireDate)
        {
            using (GnuPGWrapper wrapper = CreateEditWrapper(Commands.SetExpireDate, key.Fingerprint))
            {
                RunEdit(wrapper, expireDate == DateTime.MaxValue ? "0" : expireDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), "save");
            }
        }

        /// <summary>
        /// Adds a user id (name, mail address, optional comment) to a key.
        /// </summary>
        public static void AddUserID(string keyId, string name, string email, string comment)
        {
            using (GnuPGWrapper wrapper = CreateEditWrapper(Commands.AddUserId, keyId))
            {
                RunEdit(wrapper, name ?? string.Empty, email ?? string.Empty, comment ?? string.Empty, "save");
            }
        }

        /// <summary>
        /// Makes a user id (gpg's number, 1 for the first) the primary one.
        /// </summary>
        public static bool SetPrimaryUserID(string keyId, int uid)
        {
            using (GnuPGWrapper wrapper = CreateEditWrapper(Commands.SetPrimaryUserId, keyId))
            {
                wrapper.UserIDIndex = uid;
                RunEdit(wrapper, "save");
                return true;
            }
        }

        /// <summary>
        /// Deletes a user id (gpg's number) from a key.
        /// </summary>
        public static bool DeleteUserID(string keyId, int uid)
        {
            using (GnuPGWrapper wrapper = CreateEditWrapper(Commands.EditKey, keyId))
            {
                RunEdit(wrapper, "uid " + uid, "deluid", "y", "save");
                return true;
            }
        }

        /// <summary>
        /// Revokes a user id (gpg's number) of a key, with the reason "user id is no longer valid".
        /// </summary>
        public static bool RevokeUserID(string keyId, int uid)
        {
            using (GnuPGWrapper wrapper = CreateEditWrapper(Commands.EditKey, keyId))
            {
                RunEdit(wrapper, "uid " + uid, "revuid", "y", "4", string.Empty, "y", "save");
                return true;
            }
        }

        /// <summary>
        /// Changes the passphrase of a secret key; with empty passphrases the pinentry asks for both.
        /// </summary>
        public static void ChangePassphrase(string keyId, string oldPassphrase, string newPassphrase)
        {
            bool usePinEntry = string.IsNullOrEmpty(oldPassphrase) && string.IsNullOrEmpty(newPassphrase);
            using (GnuPGWrapper wrapper = CreateEditWrapper(Commands.ChangePassphrase, keyId, usePinEntry))
            {
                List<string> answers = new List<string>();
                if (!string.IsNullOrEmpty(oldPassphrase))
                    answers.Add(oldPassphrase);
                if (!usePinEntry)
                    answers.Add(newPassphrase);
                answers.Add("save");
                RunEdit(wrapper, answers.ToArray());
            }
        }

        /// <summary>
        /// Deletes a key (with its secret key) from the keyring.
        /// </summary>
        public static void DeletePublicKey(string fingerprint)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.DeleteKey))
            {
                wrapper.KeyFilter = fingerprint;
                try
                {
                    Run(wrapper, null);
                }
                finally
                {
                    GnuPGKeyList.Instance().SetKeyListsAsDirty();
                }
            }
        }

        /// <summary>
        /// The keys with their signatures (key ids or fingerprints).
        /// </summary>
        public static List<PrimaryKey> ListSignatures(string[] keyIds)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ListSignatures))
            {
                wrapper.KeyFilterIDs = keyIds.ToList();
                return ParseKeyListing(Run(wrapper, null));
            }
        }

        /// <summary>
        /// The display name of a curve gpg lists (e.g. "NIST P-256" for nistp256); the curve itself if unknown.
        /// </summary>
        public static string GetDisplayNameForKeyCurve(string curve)
        {
            foreach (KeyValuePair<string, string> pair in GnuPGWrapper.GnuPG_Keygen_KeyCurves.Concat(GnuPGWrapper.GnuPG_AddKey_KeyCurves))
            {
                if (string.Equals(pair.Value, curve, StringComparison.OrdinalIgnoreCase))
                    return pair.Key;
            }
            return curve;
        }

        #endregion

        #region key generation, secret key export

        /// <summary>
        /// Generates a key pair from the template (gpg's batch parameters); sets the template's BestKeyId to the new key's fingerprint.
        /// False when gpg fails (e.g. no passphrase could be entered), as the key dialogs expect.
        /// </summary>
        public static bool GenerateKeyPair(ref KeyGenerationTemplate template)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.GenerateKey))
            {
                try
                {
                    Run(wrapper, Encoding.UTF8.GetBytes(template.ToString()));
                }
                catch (GnuPGException ex)
                {
                    Belviren.Tools.Logging.GupLogger.LogException(ex, ExceptionIsNonCritical: true);
                    return false;
                }
                finally
                {
                    GnuPGKeyList.Instance().SetKeyListsAsDirty();
                }
                string fingerprint = StatusEvaluator.GetStatusLineValue(wrapper.LastStatusString ?? string.Empty, "KEY_CREATED", 3);
                template.BestKeyId = fingerprint;
                return !string.IsNullOrEmpty(fingerprint);
            }
        }

        /// <summary>
        /// Generates a key pair as the first-run wizard describes it: the pair's algorithms, name and
        /// mail address, the passphrase, and the expiry in days (argument, "0" for none); additional
        /// is the comment. The pair gets the new key's fingerprint.
        /// </summary>
        public static bool GenerateKeyPair(ref KeyPair keyPair, string passphrase, string argument = "0", string additional = "")
        {
            KeyGenerationTemplate template = new KeyGenerationTemplate
            {
                Algorithm = keyPair.Algorithm,
                Name = keyPair.UserID != null ? keyPair.UserID.Value : string.Empty,
                MailAddress = keyPair.MailAdress,
                Comment = additional,
                Passphrase = passphrase
            };
            if (keyPair.KeyLength > 0)
                template.KeyLength = keyPair.KeyLength;
            template.Subkeys.Add(new KeyGenerationTemplate.SubkeyTemplate { Algorithm = keyPair.SubKeyAlgorithm });
            int days;
            if (int.TryParse(argument, out days) && days > 0)
                template.ExpireDate = DateTime.Now.Date.AddDays(days);
            bool generated = GenerateKeyPair(ref template);
            if (generated)
                keyPair.SetKeyAll(template.BestKeyId);
            return generated;
        }

        public static string ExportSecretKey(PrimaryKey key)
        {
            return ExportSecretKey(key.Fingerprint);
        }

        /// <summary>
        /// Exports a secret key (ASCII armored) to a temporary file and returns its path; the pinentry asks for the passphrase.
        /// </summary>
        public static string ExportSecretKey(string keyId)
        {
            string file = Path.Combine(GupFileDirectory.GetGpg4oTempPath(true), "0x" + keyId + "_SECRET.asc");
            using (GnuPGWrapper wrapper = CreateEditWrapper(Commands.ExportSecretKey, keyId))
            {
                wrapper.AsciiArmor = true;
                wrapper.OutputFile = file;
                Run(wrapper, null);
            }
            return File.Exists(file) ? file : null;
        }

        #endregion

        #region revocation

        public static string CreateRevocationCertificate(string keyId, string comment)
        {
            return CreateRevocationCertificate(keyId, comment, (int)ERevoReasonCategory.NoReason);
        }

        public static string CreateRevocationCertificate(PrimaryKey key, string comment, int reasonIndex)
        {
            return CreateRevocationCertificate(key.Fingerprint, comment, reasonIndex);
        }

        // writes a revocation certificate (reason: gpg's number, see ERevoReasonCategory) to a temporary file and returns its path
        private static string CreateRevocationCertificate(string keyId, string comment, int reason)
        {
            string file = Path.Combine(GupFileDirectory.GetGpg4oTempPath(true), "0x" + keyId + "_revoke.asc");
            using (GnuPGWrapper wrapper = CreateEditWrapper(Commands.CreateRevocationCertificate, keyId))
            {
                wrapper.AsciiArmor = true;
                wrapper.OutputFile = file;
                List<string> answers = new List<string> { "y", reason.ToString(CultureInfo.InvariantCulture) };
                answers.AddRange((comment ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
                answers.Add(string.Empty);
                answers.Add("y");
                RunEdit(wrapper, answers.ToArray());
            }
            return File.Exists(file) ? file : null;
        }

        /// <summary>
        /// Imports a revocation certificate file; message tells what happened, true if the key is revoked by it.
        /// </summary>
        public static bool ImportRevCert(string fileName, out string message)
        {
            using (GnuPGWrapper wrapper = CreateWrapper(Commands.ImportRevocationCertificate))
            {
                try
                {
                    Run(wrapper, File.ReadAllBytes(fileName));
                }
                finally
                {
                    GnuPGKeyList.Instance().SetKeyListsAsDirty();
                }
                message = StatusEvaluator.GetEvaluatedStringAfterRevCertImport(StatusEvaluator.EvalStatusInfoRevCertImport(wrapper.LastStatusString), out bool imported);
                return imported;
            }
        }

        #endregion
    }
}
