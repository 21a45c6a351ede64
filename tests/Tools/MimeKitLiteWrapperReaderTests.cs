/*
 * Tests that header fields inside a marked MIME part are read in place of the outer message
 * headers, even when the inner sender is a bare address.
 */
using System.Text;
using Belviren.Tools;
using Xunit;

namespace Tests.Tools
{
    public class MimeKitLiteWrapperReaderTests
    {
        [Fact]
        public void MetadataSenderWithoutAngleBracketsIsRead()
        {
            // The outer Subject differs from the inner one, so the expected subject shows which
            // set of headers was used.
            string mime =
                "From: Sam Sender <sam@example.org>\r\n" +
                "To: Rita Reader <rita@example.org>\r\n" +
                "Subject: ...\r\n" +
                "MIME-Version: 1.0\r\n" +
                "Content-Type: multipart/mixed; boundary=\"outer\"\r\n" +
                "\r\n" +
                "--outer\r\n" +
                "Content-Type: text/plain; charset=utf-8\r\n" +
                "x-metadata: apsp\r\n" +
                "from: sam@example.org\r\n" +
                "to: Rita Reader <rita@example.org>\r\n" +
                "subject: Meeting notes\r\n" +
                "\r\n" +
                "Hello Rita\r\n" +
                "--outer--\r\n";

            var reader = new MimeKitLiteWrapperReader(Encoding.UTF8.GetBytes(mime));

            Assert.True(reader.FoundEncryptedMetaData);
            Assert.Equal("sam@example.org", reader.From);
            // Only the address is expected, so the inner display name must be dropped.
            Assert.Equal(new[] { "rita@example.org" }, reader.To);
            Assert.Equal("Meeting notes", reader.Subject);
        }
    }
}
