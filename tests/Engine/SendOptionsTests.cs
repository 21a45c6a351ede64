using System.Collections.Generic;
using System.Diagnostics;
using Belviren.GPG;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OLKernel.ObjectLayer;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Tests.Gpg;
using Xunit;

namespace Tests.Engine
{
    // The send options of a mail being written, as the engine computes them when it is sent.
    [Collection("GnuPG configuration")]
    public class SendOptionsTests
    {
        [Fact]
        public void RuleForOneRecipient_EncryptsToItsKey_AndTheRecipientWithoutKeyIsMissing()
        {
            using (var home = new TempGpgHome())
            {
                home.GenerateKey("Rita Reader <rita@example.org>");
                string bob = home.GenerateKey("Bob <bob@example.org>");
                TestGpgConfig.Use(home);
                string bobKeyId = bob.Substring(bob.Length - 16);
                var rule = new Rule
                {
                    Name = "encrypt to Bob",
                    Encrypt = SendOptions.Encrypt.Yes,
                    Sign = SendOptions.Sign.No,
                    PGPStyle = SendOptions.PgpStyle.PgpMime,
                    Conditions = { new Condition(Condition.ConditionField.To, Condition.ConditionLike.Equals, "bob@example.org") },
                    LongKeyIDs = { bobKeyId }
                };
                Rulemanager.Instance.Rules.Add(rule);
                try
                {
                    var mail = (OlMail)EngineHost.Instance.Application.CreateItem(OlItemType.olMailItem);
                    mail.To = "Bob <bob@example.org>; Carol <carol@example.org>";
                    // as the send logic asks for them when the mail is sent
                    SendOptions options = EngineHost.Instance.OnUi(() => new MailItemLayer(mail).GetItemProcessor<SendOptionsProcessor>(true).CalculateActualSendOptions());

                    Assert.Equal(SendOptions.Encrypt.Yes, options.EncryptOpt.Val);
                    Assert.Equal(SendOptions.PgpStyle.PgpMime, options.PgpStyleOpt.Val);
                    Assert.Equal("encrypt to Bob", options.UsedRuleNames);
                    Assert.Equal(SendOptions.KeyStatus.KeysMissing, options.KeyStatusOpt.Val);
                    Assert.Equal(1, options.MissingOrAmbiguousKeyCount);
                    Assert.EndsWith(Assert.Single(options.EncryptionKeys), bob);
                }
                finally
                {
                    Rulemanager.Instance.Rules.Remove(rule);
                }
            }
        }
    }
}
