using System.IO;
using System.Linq;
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

                PrimaryPublicKey publicKey = Assert.IsType<PrimaryPublicKey>(Assert.Single(GnuPG.ListPublicKeys()));
                Assert.Equal(fpr, publicKey.Fingerprint);
                Assert.Equal("alice@example.org", publicKey.MailAddress);
                Assert.True(publicKey.CanBeUsedForEncryption);
                Assert.True(publicKey.HaveSecretKey);

                PrimaryKey secretKey = Assert.Single(GnuPG.ListSecretKeys());
                Assert.Equal(fpr, secretKey.Fingerprint);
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

                string exported = GnuPG.ExportPublicKey(fpr, alice.Dir);
                GnuPG.ImportPublicKey(File.ReadAllBytes(exported), out string message);

                Assert.Contains(GnuPG.ListPublicKeys(), k => k.Fingerprint == fpr);
                Assert.Contains(GnuPGKeyList.Instance().PublicKeys("alice@example.org"), k => k.Fingerprint == fpr);
            }
        }
    }
}
