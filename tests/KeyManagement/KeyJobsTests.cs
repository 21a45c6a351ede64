/*
 * Runs the key manager's jobs against temporary homes, the way its dialogs call them. The jobs are
 * disabling and enabling a key, generating a curve key pair, certifying user ids, changing the
 * expiry, adding a user id, and creating and applying a revocation certificate. After each job,
 * ReloadKey looks the key up again, so the assertions see gpg's state after the change. The last
 * test needs no home; it checks how KeyGenerationTemplate turns an expiry date into a day count.
 */
using System;
using System.IO;
using System.Linq;
using Belviren.GPG;
using Belviren.KeyManagement;
using Tests.Gpg;
using Xunit;

namespace Tests.KeyManagement
{
    // The key manager's jobs as its dialogs call the GnuPG facade.
    [Collection("GnuPG configuration")]
    public class KeyJobsTests
    {
        /// <summary>
        /// Looks the key up by fingerprint over all key usages, passing false as the third
        /// argument, and casts the first hit. If no key is found, First throws.
        /// </summary>
        private static PrimaryPublicKey ReloadKey(string fingerprint)
        {
            return (PrimaryPublicKey)GnuPGKeyList.Instance().PublicKeys(fingerprint, GnuPGKeyCacheObject.EKeyUsage.AllKeys, false).First();
        }

        [Fact]
        public void DisableAndEnableKey_KeyMgmtLogic()
        {
            using (var home = new TempGpgHome())
            {
                string fpr = home.GenerateKey("Alice <alice@example.org>");
                TestGpgConfig.Use(home);

                // The remaining arguments are null here, and the job reports success as true.
                Assert.True(KeyMgmtLogic.DisableSelectedKeys(null, new[] { new ExtendedKey(ReloadKey(fpr)) }, null));
                // The key is reloaded so that the Disabled flag comes from the keyring after the
                // job.
                Assert.True(ReloadKey(fpr).Disabled);

                Assert.True(KeyMgmtLogic.EnableSelectedKeys(null, new[] { new ExtendedKey(ReloadKey(fpr)) }));
                Assert.False(ReloadKey(fpr).Disabled);
            }
        }

        [Fact]
        public void GenerateKeyPair_CurveTemplateOfNewKeyDialog()
        {
            using (var home = new TempGpgHome())
            {
                TestGpgConfig.Use(home);
                // as NewKeyDialog builds it for a curve key
                var template = new KeyGenerationTemplate
                {
                    Name = "Carol",
                    MailAddress = "carol@example.org",
                    Passphrase = "secret",
                    Comment = string.Empty,
                    Algorithm = Algorithm.ECDSA,
                    ECCAlgorithm = ECCAlgorithm.ECDSA,
                    KeyCurve = "NIST P-256"
                };
                // One ECDH subkey on the same curve, which the encryption check below relies on.
                template.Subkeys.Add(new KeyGenerationTemplate.SubkeyTemplate { Algorithm = Algorithm.ECDSA, ECCAlgorithm = ECCAlgorithm.ECDH, KeyCurve = "NIST P-256" });

                Assert.True(GnuPG.GenerateKeyPair(ref template));

                PrimaryKey secretKey = Assert.Single(GnuPGKeyList.Instance().SecretKeys("carol@example.org"));
                // The template is passed by ref, and GenerateKeyPair writes the new key's
                // fingerprint into BestKeyId.
                Assert.Equal(secretKey.Fingerprint, template.BestKeyId);
                Assert.True(ReloadKey(template.BestKeyId).CanBeUsedForEncryption);

                // gpg refuses a curve algorithm without its curve: false, as the dialog's failure branch expects
                var refused = new KeyGenerationTemplate { Name = "Dave", MailAddress = "dave@example.org", Passphrase = "secret", Algorithm = Algorithm.ECDSA };
                // An ECDSA primary without a KeyCurve, plus an RSA subkey: the call must return
                // false rather than throw.
                refused.Subkeys.Add(new KeyGenerationTemplate.SubkeyTemplate { Algorithm = Algorithm.RSA });
                Assert.False(GnuPG.GenerateKeyPair(ref refused));
            }
        }

        [Fact]
        public void SignPublicKey_CertifiesAtChosenLevel()
        {
            using (var home = new TempGpgHome())
            {
                string signer = home.GenerateKey("Alice <alice@example.org>");
                string signee = home.GenerateKey("Bob <bob@example.org>");
                // A second user id on the signee, so the loop below checks that the certification
                // covers every user id, not only the primary one.
                home.Run("--batch --quick-add-uid " + signee + " \"Bob Work <bob@work.example.org>\"");
                TestGpgConfig.Use(home);

                // as the key signing page calls it
                GnuPG.SignPublicKey(signee, signer, false, ESignLevel.NormalChecked);

                // Listing signatures for just the signee must return exactly that key.
                PrimaryPublicKey signed = (PrimaryPublicKey)Assert.Single(GnuPG.ListSignatures(new[] { signee }));
                foreach (UserID userId in new[] { signed.UserID }.Concat(signed.AdditionalUserIDs))
                {
                    // Signatures carry long key ids, which are suffixes of the signer's
                    // fingerprint. The match is therefore by suffix, and each user id must hold
                    // exactly one such signature.
                    Signature certification = Assert.Single(userId.Signatures, s => signer.EndsWith(s.LongKeyID));
                    // The NormalChecked level must come out as a casual certification.
                    Assert.Equal(SignatureType.CertCasual, certification.SignatureType);
                }
            }
        }

        [Fact]
        public void SetExpireDate_AddUserID()
        {
            using (var home = new TempGpgHome())
            {
                string fpr = home.GenerateKey("Alice <alice@example.org>");
                TestGpgConfig.Use(home);
                // DateTime.Today plus 100 days is midnight of that day, so the reloaded expiry
                // only has to match on its date.
                DateTime expiry = DateTime.Today.AddDays(100);

                GnuPG.SetExpireDate(ReloadKey(fpr), expiry);
                GnuPG.AddUserID(fpr, "Alice Work", "alice@work.example.org", null);

                PrimaryPublicKey key = ReloadKey(fpr);
                // The expiry is converted to local time before its date is taken, so it matches
                // the chosen local day.
                Assert.Equal(expiry, key.ExpireDate.ToLocalTime().Date);
                // gpg lists the newest user id first
                Assert.Contains(new[] { key.UserID }.Concat(key.AdditionalUserIDs), u => u.MailAddress == "alice@work.example.org");
                // Exactly one user id beside the primary one, so AddUserID added a single id.
                Assert.Single(key.AdditionalUserIDs);
            }
        }

        [Fact]
        public void RevocationCertificate_CreateAndApply()
        {
            using (var home = new TempGpgHome())
            {
                string fpr = home.GenerateKey("Alice <alice@example.org>");
                TestGpgConfig.Use(home);

                // as RevocationCertificateForm creates it (reason index 3: no longer used) and the key manager applies it
                string certFile = GnuPG.CreateRevocationCertificate(ReloadKey(fpr), "retired", 3);
                // The certificate file is parsed back to check its key and reason before it is
                // applied.
                RevokeCert cert = RevokeCert.GetRevokeCert(certFile);
                Assert.NotNull(cert);
                Assert.Equal(ReloadKey(fpr).LongKeyID, cert.LongKeyID);
                Assert.Equal(ERevoReasonCategory.KeyNoLongerUsed, cert.ReasonCategory);
                // Creating the certificate alone must not revoke the key.
                Assert.False(ReloadKey(fpr).Revoked);

                // Importing the certificate is the step that revokes the key.
                GnuPG.ImportRevCert(cert.PathToCert, out string message);

                Assert.True(ReloadKey(fpr).Revoked);
            }
        }

        /// <summary>
        /// GetExpireDate returns a day count as a string. Today at midnight gives 1, and 365 days
        /// ahead at noon gives 365, so the result is not the raw difference from today's date (0
        /// and 365.5).
        /// </summary>
        [Fact]
        public void KeyGenerationTemplate_ExpiryInDays()
        {
            // an expiry date today gives one day, not "0", which gpg reads as never expiring
            Assert.Equal("1", new KeyGenerationTemplate { ExpireDate = DateTime.Now.Date }.GetExpireDate());
            // the new-key dialog's date (with its time of day) a year ahead expires on that day
            Assert.Equal("365", new KeyGenerationTemplate { ExpireDate = DateTime.Now.Date.AddDays(365).AddHours(12) }.GetExpireDate());
        }
    }
}
