using System.IO;
using System.Linq;
using System.Text;
using Belviren.GPG;
using Belviren.GpgQueue;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLKernel.ObjectLayer;
using OutlookStandIn;
using Tests.Gpg;
using Xunit;

namespace Tests.Engine
{
    // Reading PGP mail: the engine decrypts and verifies what the host shows, as Outlook triggers it.
    [Collection("GnuPG configuration")]
    public class EngineReadTests
    {
        private static string Gpg(TempGpgHome home, string input, string args)
        {
            string inFile = Path.Combine(home.Dir, "in.txt"), outFile = Path.Combine(home.Dir, "out.asc");
            File.WriteAllText(inFile, input);
            File.Delete(outFile);
            home.Run("--batch --yes --pinentry-mode loopback --passphrase \"\" --trust-model always --armor --output \"" + outFile + "\" " + args + " \"" + inFile + "\"");
            return File.ReadAllText(outFile).Replace("\n", "\r\n"); // mail lines end in CRLF
        }

        private static (string Rita, string Sam) Keys(TempGpgHome home)
        {
            string rita = home.GenerateKey("Rita Reader <rita@example.org>");
            string sam = home.GenerateKey("Sam Sender <sam@example.org>");
            TestGpgConfig.Use(home);
            return (rita, sam);
        }

        // The decryption's result stays NotProcessed: 003 reads DECRYPTION_OKAY through a hidden string
        // (ObfuscatedStrings -2086723759), so the decrypted view is not built; the decrypted MIME and the
        // signature's result are on the mail's processor.
        [Fact]
        public void PgpMimeMail_EncryptedAndSigned_IsDecryptedAndVerified()
        {
            using (var home = new TempGpgHome())
            {
                var keys = Keys(home);
                string inner = "Content-Type: text/plain; charset=utf-8\r\n\r\nHello Rita, the meeting is at noon.\r\n";
                string encrypted = Gpg(home, inner, "-r " + keys.Rita + " -u " + keys.Sam + " --sign --encrypt");
                string raw = "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=\"b\"\r\n\r\n"
                    + "--b\r\nContent-Type: application/pgp-encrypted\r\n\r\nVersion: 1\r\n\r\n"
                    + "--b\r\nContent-Type: application/octet-stream; name=\"encrypted.asc\"\r\n\r\n" + encrypted + "\r\n--b--\r\n";
                OlMail mail = EngineHost.Instance.Receive("PGP/MIME", string.Empty, raw,
                    ("ATT00001.dat", "application/pgp-encrypted", Encoding.ASCII.GetBytes("Version: 1\r\n")),
                    ("encrypted.asc", "application/octet-stream", Encoding.ASCII.GetBytes(encrypted)));

                CryptoProcessorMail processor = EngineHost.Instance.Read(mail);

                Assert.Equal(GnuPG.PgpMailType.MIME, processor.MailInfo.MailType);
                var result = Assert.IsAssignableFrom<IQTaskResultDecryptVerifyFile>(processor.FinalCryptoResult);
                Assert.Contains("Hello Rita, the meeting is at noon.", File.ReadAllText(result.Filename));
                Assert.Equal(GnuPG.SignInfo.SignOK, result.VerifyResult.SignatureStatus);
            }
        }

        [Fact]
        public void InlineSignedMail_VerifiesAndATamperedOneDoesNot()
        {
            using (var home = new TempGpgHome())
            {
                var keys = Keys(home);
                string signed = Gpg(home, "Hello Rita\r\n", "-u " + keys.Sam + " --clearsign");

                OlMail good = EngineHost.Instance.Receive("signed", signed, signed);
                CryptoProcessorMail processor = EngineHost.Instance.Read(good);
                Assert.Equal(GnuPG.SignInfo.SignOK, ((IQTaskResultDecryptVerify)processor.FinalCryptoResult).VerifyResult.SignatureStatus);
                Assert.True(processor.IsProcessed);
                Assert.DoesNotContain("BEGIN PGP", good.Body);

                string tampered = signed.Replace("Hello Rita", "Hello Eve!");
                OlMail bad = EngineHost.Instance.Receive("tampered", tampered, tampered);
                processor = EngineHost.Instance.Read(bad);
                Assert.Equal(GnuPG.SignInfo.SignBad, ((IQTaskResultDecryptVerify)processor.FinalCryptoResult).VerifyResult.SignatureStatus);
            }
        }

        [Fact]
        public void EncryptedAttachment_DecryptsToItsFile()
        {
            using (var home = new TempGpgHome())
            {
                var keys = Keys(home);
                string encrypted = Gpg(home, "minutes of the meeting", "-r " + keys.Rita + " --encrypt");
                OlMail mail = EngineHost.Instance.Receive("attachment", "see the attached file", string.Empty,
                    ("notes.txt.asc", "application/octet-stream", Encoding.ASCII.GetBytes(encrypted)));

                // as the ribbon's "save decrypted attachment" reaches it; DecryptedFile keeps the file only when
                // the decryption's result is EncryptionOK, which depends on a hidden string (see above)
                EngineHost.Instance.OnUi(() =>
                {
                    using (var attachment = new AttachmentLayer(mail.Attachments[1]))
                    {
                        var processor = attachment.GetItemProcessor<CryptoProcessorAttachment>();
                        Assert.True(processor.IsPgpEncrypted);
                        processor.DecryptAttachment();
                        Assert.Equal("minutes of the meeting", File.ReadAllText(processor.CryptoResult.Filename));
                    }
                });
            }
        }
    }
}
