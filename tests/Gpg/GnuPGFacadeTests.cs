/*
 * Exercises the GnuPG facade against temporary gpg homes: key listing, export and import between
 * homes, armor parsing, and the data backup timer. The collection definition here turns off
 * parallel runs for every class tagged with its name. Those classes all set the one shared home
 * dir through TestGpgConfig. Each test generates keys in its own TempGpgHome before pointing the
 * configuration at it.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Belviren.GPG;
using Xunit;

namespace Tests.Gpg
{
    [CollectionDefinition("GnuPG configuration", DisableParallelization = true)]
    public class GnuPGConfigurationCollection
    {
    }

    // The GnuPG facade of 003 as the other parts call it.
    [Collection("GnuPG configuration")]
    public class GnuPGFacadeTests
    {
        [Fact]
        public void ListKeysOfGeneratedKeyPair()
        {
            using (var home = new TempGpgHome())
            {
                string fpr = home.GenerateKey("Alice <alice@example.org>");
                TestGpgConfig.Use(home);

                // A fresh home holds only the generated key, so exactly one public key is
                // expected. Because the pair was made here, its secret part is present too.
                PrimaryPublicKey publicKey = Assert.IsType<PrimaryPublicKey>(Assert.Single(GnuPG.ListPublicKeys()));
                Assert.Equal(fpr, publicKey.Fingerprint);
                Assert.Equal("alice@example.org", publicKey.MailAddress);
                Assert.True(publicKey.CanBeUsedForEncryption);
                Assert.True(publicKey.HaveSecretKey);

                PrimaryKey secretKey = Assert.Single(GnuPG.ListSecretKeys());
                Assert.Equal(fpr, secretKey.Fingerprint);
                // Default key generation adds one subkey beside the primary key.
                Assert.Single(secretKey.SubKeys);
            }
        }

        [Fact]
        public void ExportPublicKey_ImportIntoOtherHomeDir()
        {
            using (var alice = new TempGpgHome())
            using (var bob = new TempGpgHome())
            {
                string fpr = alice.GenerateKey("Alice <alice@example.org>");
                bob.GenerateKey("Bob <bob@example.org>");
                TestGpgConfig.Use(bob);

                // The export names the first home explicitly, while the import goes into the
                // configured second home. ExportPublicKey returns a file path, which is read back
                // as bytes.
                string exported = GnuPG.ExportPublicKey(fpr, alice.Dir);
                GnuPG.ImportPublicKey(File.ReadAllBytes(exported), out string message);

                Assert.Contains(GnuPG.ListPublicKeys(), k => k.Fingerprint == fpr);
                // The imported key must also be found through the key list's lookup by mail
                // address, not only through the raw listing.
                Assert.Contains(GnuPGKeyList.Instance().PublicKeys("alice@example.org"), k => k.Fingerprint == fpr);
            }
        }

        [Fact]
        public void ParseArmoredBlock_KeepsArmorHeader()
        {
            var block = new PGPWhitespaceFixer.PgpBlock();
            string armored = "-----BEGIN PGP MESSAGE-----\r\nVersion: Test 1\r\n\r\nAQID\r\n=Z2GT\r\n-----END PGP MESSAGE-----\r\n";
            Assert.True(new PGPWhitespaceFixer.PgpParserComplicated().Parse(armored, block));
            // The parser must keep the Version armor header in the block's text rather than drop
            // it.
            Assert.Contains("Version: Test 1", block.ToString());
        }

        [Fact]
        public void DisposeWhileBackupRuns_SchedulesNoFurtherBackup()
        {
            // Reading Instance runs TestGpgConfig's static constructor, which initialises the
            // libraries. The value itself is not used.
            Assert.NotNull(TestGpgConfig.Instance); // initialises the library the backup timer reads its settings from
            var backup = new DataBackup(Path.GetTempPath(), "DisposeWhileBackupRuns", "Tests", new System.Version(1, 0));
            backup.Set.SourceFolder = Path.GetTempPath();
            backup.Set.FilesToBackup.Add("DisposeWhileBackupRuns.txt", false);
            var completed = new ManualResetEvent(false);
            // Disposing from the BackupStarted handler makes disposal happen while a backup is
            // running, which is the case under test.
            backup.BackupStarted += (sender, e) => backup.Dispose();
            backup.BackupCompleted += (sender, e) => completed.Set();
            Assert.True(backup.Start(10));
            Assert.True(completed.WaitOne(10 * 1000));
            Thread.Sleep(500); // the completion handler goes on after raising BackupCompleted
            // Once disposed, the backup's timer must stay stopped, so no later run gets scheduled.
            Assert.False(backup.BackupTimer.Enabled);
        }
    }
}
