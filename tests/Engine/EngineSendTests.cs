using System.IO;
using Belviren.OLCryptoEngine.ItemProcessor;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel.ObjectLayer;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Tests.Gpg;
using Xunit;

namespace Tests.Engine
{
    // Sending PGP mail: the send logic's encrypt call on a mail being written.
    [Collection("GnuPG configuration")]
    public class EngineSendTests
    {
        // gpg encrypts the mail, but the send logic refuses its result: 003's StatusEvaluator reads END_ENCRYPTION
        // through a hidden string (ObfuscatedStrings -2086723892), so the result's EncryptionInfo stays NotProcessed,
        // CryptoOperationOK and TaskSucceeded are false, and no "mime.msg" transport attachment is made. What works:
        // the call runs through the task's result and leaves the mail as written.
        [Fact]
        public void PgpMimeEncrypt_IsRefusedWhileTheEncryptionStatusIsHidden()
        {
            using (var home = new TempGpgHome())
            {
                Rule rule = SendOptionsTests.AddEncryptToBobRule(home, out _);
                try
                {
                    var mail = (OlMail)EngineHost.Instance.Application.CreateItem(OlItemType.olMailItem);
                    mail.To = "Bob <bob@example.org>";
                    mail.Body = "Hello Bob, the meeting is at noon.";
                    // as OutgoingMailProcessor calls it when the mail is sent
                    bool sent = EngineHost.Instance.OnUi(() =>
                    {
                        var layer = new MailItemLayer(mail);
                        SendOptions options = layer.GetItemProcessor<SendOptionsProcessor>(true).CalculateActualSendOptions();
                        return layer.GetItemProcessor<CryptoProcessorMail>(true).Encrypt(options);
                    });
                    Assert.False(sent);
                    Assert.Equal(0, mail.Attachments.Count);
                    Assert.Equal("Hello Bob, the meeting is at noon.", mail.Body);
                }
                finally
                {
                    Rulemanager.Instance.Rules.Remove(rule);
                }
            }
        }

        // BuildMimeMessage looked up a "filename" parameter in each attachment's Content-Type, which MimeKit
        // names "name", and used the missing result: sending a PGP/MIME mail with an attachment threw.
        [Fact]
        public void PgpMimeEncrypt_MailWithAttachment_RunsWithoutThrowing()
        {
            using (var home = new TempGpgHome())
            {
                Rule rule = SendOptionsTests.AddEncryptToBobRule(home, out _);
                try
                {
                    var mail = (OlMail)EngineHost.Instance.Application.CreateItem(OlItemType.olMailItem);
                    mail.To = "Bob <bob@example.org>";
                    mail.Body = "Hello Bob, the minutes are attached.";
                    string file = Path.Combine(home.Dir, "minutes.txt");
                    File.WriteAllText(file, "minutes of the meeting");
                    mail.Attachments.Add(file, OlAttachmentType.olByValue, null, "minutes.txt");
                    // as OutgoingMailProcessor calls it when the mail is sent; refused afterwards as above
                    bool sent = EngineHost.Instance.OnUi(() =>
                    {
                        var layer = new MailItemLayer(mail);
                        SendOptions options = layer.GetItemProcessor<SendOptionsProcessor>(true).CalculateActualSendOptions();
                        return layer.GetItemProcessor<CryptoProcessorMail>(true).Encrypt(options);
                    });
                    Assert.False(sent);
                    Assert.Equal(1, mail.Attachments.Count);
                }
                finally
                {
                    Rulemanager.Instance.Rules.Remove(rule);
                }
            }
        }
    }
}
