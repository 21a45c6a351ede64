using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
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
            using (var searchHome = new TempGpgHome())
            {
                server.Start();
                TestGpgConfig.Instance.PreferedKeyServer.TemporaryValue = "hkp://127.0.0.1:" + port;
                string keyServer = TestGpgConfig.Instance.PreferedKeyServer;
                Assert.True(new Belviren.GPG.KeyServer(keyServer, false).IsOnline()); // an hkp server is probed, too
                string fpr = alice.GenerateKey("Alice <alice@example.org>");
                TestGpgConfig.Use(alice);
                string longKeyId = GnuPG.ListPublicKeys().Single().LongKeyID;

                // before the upload the server finds nothing: an empty result, as the search dialogs expect
                Assert.Empty(GnuPG.ListPublicKeysFormServer("alice@example.org", keyServer));

                // as KeyMgmtLogic.UploadKeysToKeyserver sends it
                Assert.True(GnuPG.ExportPublicKeysToServer(longKeyId, out string sent, keyServer));

                // the key manager's key server search: KeyFetcher finds the key and fetches it into a temporary home dir
                TestGpgConfig.Use(bob);
                var fetcher = new KeyFetcher();
                var finished = new ManualResetEvent(false);
                KeyListEventArgs result = null;
                fetcher.AddCompleted((sender, e) => { result = e; finished.Set(); });
                Assert.True(fetcher.StartFetch("alice@example.org", keyServer, searchHome.Dir));
                Assert.True(finished.WaitOne(60 * 1000));
                Assert.False(result.GetIsCancelled());
                Assert.Equal(1, result.GetProcessedCount()); // counted without a progress subscriber
                PrimaryKey found = Assert.Single(GnuPG.ListPublicKeys(searchHome.Dir));
                Assert.Equal(fpr, found.Fingerprint);

                // then imports it from the key server into the keyring
                GnuPG.ImportPublicKeysFromServer(found.BestKeyId, out string message, keyServer);
                Assert.Contains(GnuPG.ListPublicKeys(), k => k.Fingerprint == fpr);

                // a fetch whose import fails (its home dir is taken by a file) is not reported as completed
                string file = Path.GetTempFileName();
                finished.Reset();
                Assert.True(fetcher.StartFetch("alice@example.org", keyServer, file));
                Assert.True(finished.WaitOne(60 * 1000));
                File.Delete(file);
                Assert.True(result.GetIsCancelled());
            }
            Directory.Delete(keyFolder, true);
        }
    }
}
