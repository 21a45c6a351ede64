using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Belviren.GPG;
using Tests.Gpg;
using Xunit;

namespace Tests.KeyManagement
{
    // Upload, search and download against the key server stand-in, which the key server setting points at.
    [Collection("GnuPG configuration")]
    public class KeyServerJobsTests
    {
        [Fact]
        public void UploadKey_SearchAndReceiveInOtherHomeDir()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string keyFolder = Path.Combine(Path.GetTempPath(), "hkpkeys" + port);
            using (var server = new KeyServer.HkpServer(port, keyFolder))
            using (var alice = new TempGpgHome())
            using (var bob = new TempGpgHome())
            {
                server.Start();
                TestGpgConfig.Instance.PreferedKeyServer.TemporaryValue = "hkp://127.0.0.1:" + port;
                string keyServer = TestGpgConfig.Instance.PreferedKeyServer;
                string fpr = alice.GenerateKey("Alice <alice@example.org>");
                TestGpgConfig.Use(alice);
                string longKeyId = GnuPG.ListPublicKeys().Single().LongKeyID;

                // as KeyMgmtLogic.UploadKeysToKeyserver sends it
                Assert.True(GnuPG.ExportPublicKeysToServer(longKeyId, out string sent, keyServer));

                // as the key manager's key server search (KeyFetcher) finds and fetches it into another home dir
                TestGpgConfig.Use(bob);
                PrimaryKey found = Assert.Single(GnuPG.ListPublicKeysFormServer("alice@example.org", keyServer));
                Assert.Equal(fpr, found.Fingerprint);
                Assert.Equal("alice@example.org", found.MailAddress);
                PrimaryKey received = Assert.Single(GnuPG.ImportPublicKeysFromServer(found.BestKeyId, keyServer, bob.Dir));
                Assert.Equal(fpr, received.Fingerprint);
                Assert.Contains(GnuPG.ListPublicKeys(bob.Dir), k => k.Fingerprint == fpr);
            }
            Directory.Delete(keyFolder, true);
        }
    }
}
