using System.IO;
using Belviren.GPGWrapper;
using Xunit;

namespace Tests.Gpg
{
    public class GpgWrapperTests
    {
        private static GnuPGWrapper21 Wrapper(TempGpgHome home, Commands command)
        {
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
                    enc.Execute(out armored, 0, "Hello from the wrapper");
                }
                Assert.StartsWith("-----BEGIN PGP MESSAGE-----", armored);

                string plain;
                using (var dec = Wrapper(home, Commands.Decrypt))
                {
                    dec.Execute(out plain, 0, armored);
                }
                Assert.Equal("Hello from the wrapper", plain);
            }
        }
    }
}
