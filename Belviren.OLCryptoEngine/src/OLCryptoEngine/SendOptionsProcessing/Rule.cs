using System.Collections.Generic;
using System.Linq;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    /// <summary>
    /// A sending rule: when its conditions match a mail, its encrypt, sign and format settings
    /// and its keys apply to the recipients it names.
    /// </summary>
    public class Rule
    {
        public Rule()
        {
        }

        public Rule(Rule rule)
        {
            UpdateRule(rule);
            ListIndex = rule.ListIndex;
        }

        public string Name { get; set; } = string.Empty;

        public List<Condition> Conditions { get; set; } = new List<Condition>();

        public SendOptions.Encrypt Encrypt { get; set; } = SendOptions.Encrypt.NoChange;

        public SendOptions.Sign Sign { get; set; } = SendOptions.Sign.NoChange;

        public SendOptions.PgpStyle PGPStyle { get; set; } = SendOptions.PgpStyle.NoChange;

        public bool UseDefaultKey { get; set; }

        public List<string> LongKeyIDs { get; set; } = new List<string>();

        public int ListIndex { get; set; }

        public bool HasConflict { get; set; }

        public IEnumerable<string> Keys => LongKeyIDs;

        public bool DefectRule => IsRuleDefect();

        public string Description => GetKeyListAsString(true);

        public void AddKey(string userId, string longKeyId)
        {
            if (!string.IsNullOrEmpty(longKeyId) && !LongKeyIDs.Contains(longKeyId))
                LongKeyIDs.Add(longKeyId);
        }

        /// <summary>
        /// The rule's keys, each followed by ';'. For display the keys are shown by their user
        /// IDs, with the keyring's placeholders for the sender's key and for a missing key.
        /// </summary>
        public string GetKeyListAsString(bool forDisplay)
        {
            var keyring = Rulemanager.Instance.gpgKeys;
            string list = forDisplay && UseDefaultKey ? Keyring.currentUserPlaceHolder + ";" : string.Empty;
            foreach (string keyId in LongKeyIDs)
            {
                if (!forDisplay)
                {
                    list += keyId + ";";
                    continue;
                }
                string userId = keyring.GetUserID(keyId);
                list += (string.IsNullOrEmpty(userId) ? Keyring.missingKeyPlaceHolder : userId) + ";";
            }
            return list;
        }

        /// <summary>
        /// A rule is defect when one of its keys is not in the keyring or has expired.
        /// </summary>
        public bool IsRuleDefect()
        {
            var keyring = Rulemanager.Instance.gpgKeys;
            return LongKeyIDs.Any(k => keyring.GetKeyIndex(k) < 0 || keyring.IsExpired(keyring.GetKeyIndex(k)));
        }

        public void UpdateRule(Rule rule)
        {
            Name = rule.Name;
            Conditions = new List<Condition>(rule.Conditions);
            Encrypt = rule.Encrypt;
            Sign = rule.Sign;
            PGPStyle = rule.PGPStyle;
            UseDefaultKey = rule.UseDefaultKey;
            LongKeyIDs = new List<string>(rule.LongKeyIDs);
            HasConflict = rule.HasConflict;
        }

        public SendOptions ToSendOptions()
        {
            return new SendOptions(SendOptions.SendOptionsProvider.Rules, SendOptions.AccountState.NoChange, Encrypt, Sign, PGPStyle)
            {
                UsedRuleNames = Name
            };
        }

        /// <summary>
        /// The recipients the rule applies to, or null when it does not apply to the mail. All
        /// conditions must hold; without a To condition the rule applies to every recipient.
        /// </summary>
        internal List<string> GetAffectedRecipients(IEnumerable<string> recipients, string from, string subject)
        {
            var affected = recipients.ToList();
            foreach (Condition condition in Conditions)
            {
                switch (condition.Field)
                {
                    case Condition.ConditionField.To:
                        affected = affected.Where(condition.Matches).ToList();
                        break;
                    case Condition.ConditionField.From:
                        if (!condition.Matches(from)) return null;
                        break;
                    case Condition.ConditionField.Subject:
                        if (!condition.Matches(subject)) return null;
                        break;
                }
            }
            return affected.Any() ? affected : null;
        }
    }
}
