/*
 * Exercises reading PGP mail end to end. Each test makes a throwaway GnuPG home, generates a
 * recipient key and a sender key there, and points the test configuration at it. It then builds
 * armored data with the gpg command line and either places it in the shared EngineHost inbox and
 * selects it, or calls the engine's attachment or export code on the UI thread. The xUnit
 * collection attribute keeps these tests from running in parallel with other classes in the "GnuPG
 * configuration" collection, since Keys switches the shared TestGpgConfig to each test's home.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Belviren.GPG;
using Belviren.GPG4O.Main;
using Belviren.GPG4O.Main.Models;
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
        /// <summary>
        /// Runs gpg on input written to in.txt and returns the armored out.asc. Batch mode,
        /// loopback pinentry with an empty passphrase and --trust-model always let the fresh keys
        /// be used with no prompt or trust setup.
        /// </summary>
        private static string Gpg(TempGpgHome home, string input, string args)
        {
            string inFile = Path.Combine(home.Dir, "in.txt"), outFile = Path.Combine(home.Dir, "out.asc");
            File.WriteAllText(inFile, input);
            // Removing the previous output first means a gpg run that writes nothing makes
            // ReadAllText throw, rather than return an earlier call's result.
            File.Delete(outFile);
            home.Run("--batch --yes --pinentry-mode loopback --passphrase \"\" --trust-model always --armor --output \"" + outFile + "\" " + args + " \"" + inFile + "\"");
            return File.ReadAllText(outFile).Replace("\n", "\r\n"); // mail lines end in CRLF
        }

        /// <summary>
        /// Both keys go into the same home before TestGpgConfig.Use points the engine at it, so the
        /// engine can decrypt for the recipient and find the sender's key to verify. The returned
        /// strings are what Gpg passes after -r and -u.
        /// </summary>
        private static (string Rita, string Sam) Keys(TempGpgHome home)
        {
            string rita = home.GenerateKey("Rita Reader <rita@example.org>");
            string sam = home.GenerateKey("Sam Sender <sam@example.org>");
            TestGpgConfig.Use(home);
            return (rita, sam);
        }

        // A PGP/MIME mail encrypted to Rita and signed by Sam, as Outlook shows it.
        private static OlMail ReceivePgpMime(TempGpgHome home, (string Rita, string Sam) keys)
        {
            string inner = "Content-Type: text/plain; charset=utf-8\r\n\r\nHello Rita, the meeting is at noon.\r\n";
            string encrypted = Gpg(home, inner, "-r " + keys.Rita + " -u " + keys.Sam + " --sign --encrypt");
            // A PGP/MIME envelope with boundary b: a control part carrying Version: 1, then the
            // ciphertext as encrypted.asc. The attachments mirror these two parts, with the
            // unnamed control part named ATT00001.dat as MailFile names a first part that has no
            // file name.
            string raw = "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=\"b\"\r\n\r\n"
                + "--b\r\nContent-Type: application/pgp-encrypted\r\n\r\nVersion: 1\r\n\r\n"
                + "--b\r\nContent-Type: application/octet-stream; name=\"encrypted.asc\"\r\n\r\n" + encrypted + "\r\n--b--\r\n";
            return EngineHost.Instance.Receive("PGP/MIME", string.Empty, raw,
                ("ATT00001.dat", "application/pgp-encrypted", Encoding.ASCII.GetBytes("Version: 1\r\n")),
                ("encrypted.asc", "application/octet-stream", Encoding.ASCII.GetBytes(encrypted)));
        }

        // The decryption's result stays NotProcessed: 003 reads DECRYPTION_OKAY through a hidden string
        // (ObfuscatedStrings -2086723759), so the decrypted view is not built; the decrypted MIME and the
        // signature's result are on the mail's processor.
        [Fact]
        public void PgpMimeMail_EncryptedAndSigned_IsDecryptedAndVerified()
        {
            using (var home = new TempGpgHome())
            {
                OlMail mail = ReceivePgpMime(home, Keys(home));

                CryptoProcessorMail processor = EngineHost.Instance.Read(mail);

                Assert.Equal(GnuPG.PgpMailType.MIME, processor.MailInfo.MailType);
                var result = Assert.IsAssignableFrom<IQTaskResultDecryptVerifyFile>(processor.FinalCryptoResult);
                Assert.Contains("Hello Rita, the meeting is at noon.", File.ReadAllText(result.Filename));
                Assert.Equal(GnuPG.SignInfo.SignOK, result.VerifyResult.SignatureStatus);
            }
        }

        [Fact]
        public void InlineSignedMail_VerifiesOnItsReadingPane_ATamperedOneDoesNot()
        {
            using (var home = new TempGpgHome())
            {
                var keys = Keys(home);
                // --clearsign leaves the text readable, so one armored block serves both as the
                // shown body and as the raw MIME.
                string signed = Gpg(home, "Hello Rita\r\n", "-u " + keys.Sam + " --clearsign");

                OlMail good = EngineHost.Instance.Receive("signed", signed, signed);
                CryptoProcessorMail processor = EngineHost.Instance.Read(good);
                Assert.Equal(GnuPG.SignInfo.SignOK, ((IQTaskResultDecryptVerify)processor.FinalCryptoResult).VerifyResult.SignatureStatus);
                Assert.True(processor.IsProcessed);
                // The body held the armor lines before reading, so this checks that the engine
                // rewrote the shown body.
                Assert.DoesNotContain("BEGIN PGP", good.Body);
                // A configuration under a unique name keeps the pane off the shared one. The
                // finally block deletes that configuration's registry tree (false means no error
                // if it was never written) and resets even when an assertion fails.
                Belviren.GPG4O.Main.Config.Config.ResetConfig("Test" + System.Guid.NewGuid().ToString("N"));
                try
                {
                    EngineHost.Instance.OnUi(() =>
                    {
                        // the strip as the engine has the add-in's GUIProxy place it over the read mail, then fed the verification's result
                        using (var pane = new Belviren.GPG4O.Main.Forms.GPG_ReadingPane(OlAbstractLayer.Find<IMailItemLayer>(good, false)))
                        {
                            var result = (IQTaskResultDecryptVerify)processor.FinalCryptoResult;
                            pane.Notify(processor, new EventArgsCryptoResult(GnuPG.EncryptionInfo.NotProcessed, result.VerifyResult.SignatureStatus, string.Empty, result));
                            Assert.Equal(AppResources.Text_ReadingPaneBaseText(), pane.Text);
                        }
                    });
                }
                finally
                {
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(Belviren.GPG4O.Main.Config.Config.Instance.RegPathToCurrentConfig, false);
                    Belviren.GPG4O.Main.Config.Config.ResetConfig(null);
                }

                // "Hello Rita" and "Hello Eve!" are both ten characters, so only the signed text
                // changes and the signature block stays intact; verification must then give
                // SignBad.
                string tampered = signed.Replace("Hello Rita", "Hello Eve!");
                OlMail bad = EngineHost.Instance.Receive("tampered", tampered, tampered);
                processor = EngineHost.Instance.Read(bad);
                Assert.Equal(GnuPG.SignInfo.SignBad, ((IQTaskResultDecryptVerify)processor.FinalCryptoResult).VerifyResult.SignatureStatus);
            }
        }

        // The ribbon's folder decryption as its dialog runs it: a mail whose decrypted copy is not written counts
        // among the failed ones (here the encrypted mail, as decryption success is a hidden string).
        [Fact]
        public void DecryptFolderExport_CountsMatchTheFilesWritten()
        {
            using (var home = new TempGpgHome())
            {
                OlMail encrypted = ReceivePgpMime(home, Keys(home));
                OlMail plain = EngineHost.Instance.Receive("plain", "Hello Rita", string.Empty);
                var folder = new OlFolder((OlStore)EngineHost.Instance.Inbox.Store, "Export");
                folder.Add(encrypted);
                folder.Add(plain);
                string dir = Path.Combine(home.Dir, "export");
                Directory.CreateDirectory(dir);
                // IncludeNonEncryptedMails lets the plain mail be written. With two mails in the
                // folder, the expected outcome is one file and one exported mail, while the
                // encrypted mail lands in MailsExitedWithError.
                var model = new BulkMailExporterModel { OfficeFolderToExport = folder, PathForExport = dir, IncludeNonEncryptedMails = true };

                EngineHost.Instance.OnUi(() => MailBulkExporter.Export(model, CancellationToken.None));

                Assert.Equal(Directory.GetFiles(dir).Length, model.ResultModel.ExportedMails);
                Assert.Equal(1, model.ResultModel.ExportedMails);
                Assert.Single(model.ResultModel.MailsExitedWithError);
            }
        }

        [Fact]
        public void EncryptedAttachment_DecryptsToItsFile()
        {
            using (var home = new TempGpgHome())
            {
                var keys = Keys(home);
                // Encrypted to the recipient only and not signed; neither the body nor the empty
                // raw MIME carries PGP, so only the attachment path is exercised.
                string encrypted = Gpg(home, "minutes of the meeting", "-r " + keys.Rita + " --encrypt");
                OlMail mail = EngineHost.Instance.Receive("attachment", "see the attached file", string.Empty,
                    ("notes.txt.asc", "application/octet-stream", Encoding.ASCII.GetBytes(encrypted)));

                // as the ribbon's "save decrypted attachment" reaches it; DecryptedFile keeps the file only when
                // the decryption's result is EncryptionOK, which depends on a hidden string (see above)
                EngineHost.Instance.OnUi(() =>
                {
                    // Outlook's Attachments collection starts at 1, so this is the mail's only
                    // attachment.
                    using (var attachment = new AttachmentLayer(mail.Attachments[1]))
                    {
                        var processor = attachment.GetItemProcessor<CryptoProcessorAttachment>();
                        Assert.True(processor.IsPgpEncrypted);
                        processor.DecryptAttachment();
                        // The input had no line break, so the CRLF rewrite in Gpg cannot alter it,
                        // and the decrypted file must match it exactly.
                        Assert.Equal("minutes of the meeting", File.ReadAllText(processor.CryptoResult.Filename));
                    }
                });
            }
        }
    }
}
