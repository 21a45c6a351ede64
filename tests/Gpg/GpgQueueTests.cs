/*
 * Runs the queue tasks end to end against a temporary home. The cases are: encrypting and signing
 * text then decrypting and verifying it, encrypting and decrypting a file, and making and checking
 * a detached signature. Each encrypt or sign task runs directly, and its output is read or copied
 * inside its using block, before disposal. That output then feeds a decrypt or verify task, whose
 * evaluator model expects the generated key's mail address. One key serves as both recipient and
 * signer, so a single home holds everything both directions need.
 */
using System.IO;
using System.Text;
using Belviren.GPG;
using Belviren.GpgQueue;
using Xunit;

namespace Tests.Gpg
{
    // The queue tasks as the crypto engine (006) builds and runs them.
    [Collection("GnuPG configuration")]
    public class GpgQueueTests
    {
        private const string Alice = "alice@example.org";

        /// <summary>
        /// Each call builds a fresh model, so no evaluation state carries over between tasks.
        /// </summary>
        private static StatusEvaluatorModel Model() => new StatusEvaluatorModel { ExpectedEmailAddress = Alice };

        [Fact]
        public void EncryptAndSignText_ThenDecryptAndVerify()
        {
            using (var home = new TempGpgHome())
            {
                string fpr = home.GenerateKey("Alice <" + Alice + ">");
                TestGpgConfig.Use(home);

                string armored;
                using (var encrypt = new QTaskEncryptSign(new[] { fpr }, Encoding.UTF8.GetBytes("Hello Bob")))
                {
                    // The first two flags are encryption and signing, both on here. The file tests
                    // below turn one of them off, and each passes true as the third flag.
                    encrypt.SetEncryptSignCommand(true, true, false);
                    encrypt.AsciiArmor = true;
                    // The originator is the recipient key itself, so the decrypt step can verify
                    // the signature with the same home's public key.
                    encrypt.Originator = fpr;
                    encrypt.ExecuteTask();
                    Assert.Equal(QTaskResultStatus.Ok, encrypt.Result.Status);
                    armored = new StreamReader(encrypt.Result.OutputData).ReadToEnd();
                }

                var decrypt = new QTaskDecryptVerify(armored, Encoding.UTF8, Model());
                // MDC errors are not ignored here, so an integrity failure would count against the
                // operation.
                decrypt.SetIgnoreMdcError(false);
                // The result is checked only if Start returned true, because && short-circuits.
                Assert.True(decrypt.Start() && decrypt.Result.CryptoOperationOK);
                Assert.Equal("Hello Bob", new StreamReader(decrypt.Result.OutputData, Encoding.UTF8).ReadToEnd());
                Assert.Equal(GnuPG.SignInfo.SignOK, decrypt.Result.DecryptionResult.VerifyResult.SignatureStatus);
            }
        }

        [Fact]
        public void EncryptFile_ThenDecryptFile()
        {
            using (var home = new TempGpgHome())
            {
                string fpr = home.GenerateKey("Alice <" + Alice + ">");
                TestGpgConfig.Use(home);
                // A zero byte and bytes above 127 show that the file path keeps binary data
                // unchanged.
                byte[] content = { 0, 1, 2, 250, 251, 252 };

                string encryptedFile;
                // The signer is an empty string, so nothing is signed, and the data arrives as a
                // stream. The last two arguments name the input and output files.
                using (var encrypt = new QTaskEncryptSignFile(new[] { fpr }, string.Empty, new MemoryStream(content), "report.bin", "report.bin.gpg"))
                {
                    encrypt.SetEncryptSignCommand(true, false, true);
                    encrypt.ExecuteTask();
                    // The result file is copied out while the task is still undisposed, inside its
                    // using block.
                    encryptedFile = Path.Combine(home.Dir, "report.bin.gpg");
                    File.Copy(encrypt.Result.Filename, encryptedFile);
                }

                using (var decrypt = new QTaskDecryptVerifyFile(Model()))
                {
                    decrypt.OutputFilename = "report.bin";
                    decrypt.PreferRealFileName = true;
                    // The ciphertext is handed over as an in-memory copy of the file's bytes.
                    decrypt.InputData = new MemoryStream(File.ReadAllBytes(encryptedFile));
                    decrypt.Start();
                    Assert.True(decrypt.Result.CryptoOperationOK);
                    // The decrypted file must equal the original six bytes exactly.
                    Assert.Equal(content, File.ReadAllBytes(decrypt.Result.Filename));
                }
            }
        }

        [Fact]
        public void VerifyDetachedSignature_GoodThenTampered()
        {
            using (var home = new TempGpgHome())
            {
                string fpr = home.GenerateKey("Alice <" + Alice + ">");
                TestGpgConfig.Use(home);
                string dataFile = Path.Combine(home.Dir, "contract.txt");
                File.WriteAllText(dataFile, "I agree.");

                string signatureFile = Path.Combine(home.Dir, "contract.txt.sig");
                // Null recipients plus a signer key means sign only. This time the data is passed
                // as a byte array.
                using (var sign = new QTaskEncryptSignFile(null, fpr, File.ReadAllBytes(dataFile), "contract.txt", "contract.txt.sig"))
                {
                    sign.SetEncryptSignCommand(false, true, true);
                    sign.ExecuteTask();
                    File.Copy(sign.Result.Filename, signatureFile);
                }

                Assert.Equal(GnuPG.SignInfo.SignOK, VerifyDetached(dataFile, signatureFile));
                // Changing the data after signing must turn the same signature into a bad one.
                File.WriteAllText(dataFile, "I disagree.");
                Assert.Equal(GnuPG.SignInfo.SignBad, VerifyDetached(dataFile, signatureFile));
            }
        }

        /// <summary>
        /// Verifies a data file against its detached signature and returns only the signature
        /// status. The task is disposed in finally even if Start throws.
        /// </summary>
        private static GnuPG.SignInfo VerifyDetached(string dataFile, string signatureFile)
        {
            var model = new StatusEvaluatorDetachedFileOperationModel { FileName = dataFile, FileNameSignature = signatureFile, ExpectedEmailAddress = Alice };
            QTaskVerifyDetachedFile task = new QTaskVerifyDetachedFile(model);
            try
            {
                task.Start();
                return task.Result.VerifyResult.SignatureStatus;
            }
            finally
            {
                task.Dispose();
            }
        }
    }
}
