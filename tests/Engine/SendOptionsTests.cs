/*
 * Checks the send options the engine calculates for a mail being written. Each test builds a GnuPG
 * home with real keys, adds an encryption rule to the shared rule manager, and asks the mail's
 * send options processor for its result on the UI thread. AddEncryptToBobRule is also used by the
 * engine send tests. Every caller removes the returned rule in a finally block, because the rule
 * manager outlives each test and a leftover rule would change what later tests see.
 */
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
        // keys for Rita (the account) and Bob in the home, and a rule: mails to bob@example.org are encrypted to Bob's key as PGP/MIME
        internal static Rule AddEncryptToBobRule(TempGpgHome home, out string bobFingerprint)
        {
            home.GenerateKey("Rita Reader <rita@example.org>");
            bobFingerprint = home.GenerateKey("Bob <bob@example.org>");
            // Both keys live in one home, and this call makes the GnuPG libraries read that home
            // from now on.
            TestGpgConfig.Use(home);
            // The rule names its key by the long key id, which is the last 16 characters of the
            // fingerprint. For a 40-character fingerprint, the substring starts at index 24.
            var rule = new Rule
            {
                Name = "encrypt to Bob",
                Encrypt = SendOptions.Encrypt.Yes,
                Sign = SendOptions.Sign.No,
                PGPStyle = SendOptions.PgpStyle.PgpMime,
                Conditions = { new Condition(Condition.ConditionField.To, Condition.ConditionLike.Equals, "bob@example.org") },
                LongKeyIDs = { bobFingerprint.Substring(bobFingerprint.Length - 16) }
            };
            Rulemanager.Instance.Rules.Add(rule);
            return rule;
        }

        [Fact]
        public void RuleForOneRecipient_EncryptsToItsKey_AndTheRecipientWithoutKeyIsMissing()
        {
            using (var home = new TempGpgHome())
            {
                Rule rule = AddEncryptToBobRule(home, out string bob);
                try
                {
                    var mail = (OlMail)EngineHost.Instance.Application.CreateItem(OlItemType.olMailItem);
                    // Only the first address matches the rule's condition, and the home holds no
                    // key for the second. The options should therefore report encryption with one
                    // missing key.
                    mail.To = "Bob <bob@example.org>; Carol <carol@example.org>";
                    // as the send logic asks for them when the mail is sent
                    SendOptions options = EngineHost.Instance.OnUi(() => new MailItemLayer(mail).GetItemProcessor<SendOptionsProcessor>(true).CalculateActualSendOptions());

                    Assert.Equal(SendOptions.Encrypt.Yes, options.EncryptOpt.Val);
                    Assert.Equal(SendOptions.PgpStyle.PgpMime, options.PgpStyleOpt.Val);
                    Assert.Equal("encrypt to Bob", options.UsedRuleNames);
                    Assert.Equal(SendOptions.KeyStatus.KeysMissing, options.KeyStatusOpt.Val);
                    Assert.Equal(1, options.MissingOrAmbiguousKeyCount);
                    // Assert.EndsWith takes the expected end first. The single encryption key
                    // entry must therefore be a suffix of the fingerprint, so the rule's long key
                    // id passes as well as the full fingerprint.
                    Assert.EndsWith(Assert.Single(options.EncryptionKeys), bob);
                }
                finally
                {
                    // Removing the rule in finally keeps it out of the shared rule manager for
                    // later tests, even when an assertion fails.
                    Rulemanager.Instance.Rules.Remove(rule);
                }
            }
        }

        // a recipient without a key followed by one with two keys (ambiguous): the missing key stays the mail's key status
        [Fact]
        public void MissingKey_IsNotHiddenByALaterAmbiguousOne()
        {
            using (var home = new TempGpgHome())
            {
                // These two keys share one mail address, so the key lookup for that recipient
                // finds two candidates and is ambiguous.
                home.GenerateKey("Dave <dave@example.org>");
                home.GenerateKey("Dave Second <dave@example.org>");
                Rule rule = AddEncryptToBobRule(home, out _);
                try
                {
                    var mail = (OlMail)EngineHost.Instance.Application.CreateItem(OlItemType.olMailItem);
                    mail.To = "Bob <bob@example.org>; Carol <carol@example.org>; Dave <dave@example.org>";
                    SendOptions options = EngineHost.Instance.OnUi(() => new MailItemLayer(mail).GetItemProcessor<SendOptionsProcessor>(true).CalculateActualSendOptions());

                    Assert.Equal(SendOptions.KeyStatus.KeysMissing, options.KeyStatusOpt.Val);
                    // The count is 2: the recipient without a key plus the ambiguous one. The
                    // rule's own recipient is resolved and does not count.
                    Assert.Equal(2, options.MissingOrAmbiguousKeyCount);
                }
                finally
                {
                    Rulemanager.Instance.Rules.Remove(rule);
                }
            }
        }
    }
}
