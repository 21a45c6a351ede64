/*
 * Drives the low-level GnuPG wrapper directly, without TestGpgConfig. Each wrapper gets the gpg
 * found on the PATH and the test's home dir through the Wrapper helper. The tests cover a string
 * round trip through encryption and decryption, verifying into a stream the caller owns, and
 * passing a file name as input. The class has no collection attribute and reads none of the shared
 * configuration.
 */
using System.IO;
using Belviren.GPGWrapper;
using Xunit;

namespace Tests.Gpg
{
    public class GpgWrapperTests
    {
        private static GnuPGWrapper21 Wrapper(TempGpgHome home, Commands command)
        {
            // The executable is split into its directory and file name as the wrapper expects.
            // SuppressTimeoutMsg keeps a slow gpg from producing a timeout message.
            return new GnuPGWrapper21(false)
            {
                BinDirectory = Path.GetDirectoryName(TempGpgHome.GpgPath),
                GPGExecutable = Path.GetFileName(TempGpgHome.GpgPath),
                HomeDir = home.Dir,
                Command = command,
                SuppressTimeoutMsg = true
            };
        }

        [Fact]
        public void EncryptToKeyThenDecrypt()
        {
            using (var home = new TempGpgHome())
            {
                string fpr = home.GenerateKey("Alice <alice@example.org>");

                string armored;
                using (var enc = Wrapper(home, Commands.Encrypt))
                {
                    enc.Recipients = new[] { fpr };
                    enc.AsciiArmor = true;
                    // The plain text goes in as a string, and the armored output comes back
                    // through the out parameter.
                    enc.Execute(out armored, 0, "Hello from the wrapper");
                }
                Assert.StartsWith("-----BEGIN PGP MESSAGE-----", armored);

                string plain;
                using (var dec = Wrapper(home, Commands.Decrypt))
                {
                    // Decryption needs no passphrase because the key was generated without one.
                    dec.Execute(out plain, 0, armored);
                }
                Assert.Equal("Hello from the wrapper", plain);
            }
        }

        [Fact]
        public void VerifyToCallerStream_StreamStaysReadable()
        {
            using (var home = new TempGpgHome())
            {
                home.GenerateKey("Alice <alice@example.org>");
                string dataFile = Path.Combine(home.Dir, "note.txt");
                File.WriteAllText(dataFile, "Signed by Alice\n");
                // The signed file is made with gpg itself, so only the verification goes through
                // the wrapper.
                home.Run("--batch --clearsign --output \"" + dataFile + ".asc\" \"" + dataFile + "\"");

                var output = new MemoryStream();
                using (var verify = Wrapper(home, Commands.Verify))
                using (var input = File.OpenRead(dataFile + ".asc"))
                {
                    verify.Execute(input, output);
                }
                // The wrapper must leave the caller's stream open after its using block. Setting
                // Position on a disposed MemoryStream would throw.
                output.Position = 0;
                Assert.Equal("Signed by Alice\n", new StreamReader(output).ReadToEnd());
            }
        }

        [Fact]
        public void ExecuteWithFileNameInput_ReleasesTheFile()
        {
            using (var home = new TempGpgHome())
            {
                string fpr = home.GenerateKey("Alice <alice@example.org>");
                string dataFile = Path.Combine(home.Dir, "plain.txt");
                File.WriteAllText(dataFile, "Hello from a file");

                string armored;
                using (var enc = Wrapper(home, Commands.Encrypt))
                {
                    enc.Recipients = new[] { fpr };
                    enc.AsciiArmor = true;
                    // This is the same call as the string test, but the input argument is a file
                    // path.
                    enc.Execute(out armored, 0, dataFile);
                }
                Assert.StartsWith("-----BEGIN PGP MESSAGE-----", armored);
                // Opening with FileShare.None throws while any handle to the file remains open.
                // This line therefore fails the test if the wrapper kept the file open.
                using (new FileStream(dataFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            }
        }
    }
}
