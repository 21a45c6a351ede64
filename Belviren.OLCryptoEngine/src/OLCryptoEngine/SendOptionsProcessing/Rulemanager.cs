/*
 * Keeps one shared list of sending rules and a keyring snapshot, loads and saves the rules as
 * RuleDocRoot XML, and finds the rules that apply to a mail. Matching turns the recipients into
 * trimmed addresses and asks each rule, in list order, which of them it affects. Loading replaces
 * all rules, and both loading and saving raise RulesChanged when they finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Belviren.GPG;
using Belviren.Tools.Logging;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    /// <summary>
    /// Holds the sending rules and the keys they may name. The rules are kept in the rules file
    /// (RuleDocRoot XML) last loaded; a directory given as path holds that file under RulesFileName.
    /// </summary>
    public class Rulemanager
    {
        public const string RulesFileName = "Rules.xml";

        public static string RuleSeperatorString = "; ";

        public static Rulemanager Instance { get; } = new Rulemanager();

        public Rulelist Rules { get; } = new Rulelist();

        /// <summary>
        /// Rule reads this keyring for display names and defect checks; RefreshKeysFromKeyRing
        /// replaces the whole object rather than adding to it.
        /// </summary>
        public Keyring gpgKeys = new Keyring();

        public string RulesFile { get; private set; }

        public event Action<object> RulesChanged;

        private Rulemanager()
        {
        }

        public bool RuleInsertPossible(string name)
        {
            return Rules.Find(name) == null;
        }

        public void RefreshKeysFromKeyRing()
        {
            // The new keyring starts with the current-user entry its constructor seeds, then gets
            // one entry per public key, with each key's expiry fixed as it is added.
            var keyring = new Keyring();
            foreach (PrimaryKey key in GnuPGKeyList.Instance().PublicKeys(string.Empty))
                keyring.AddKey(key.UserIDAsString, key.LongKeyID, key.ExpireDate);
            gpgKeys = keyring;
        }

        public MatchingRules GetMatchingRules(IEnumerable<GupRecipient> recipients, string from, string subject)
        {
            // A distribution list contributes its first-level addresses plus its own address; a
            // null recipient sequence counts as empty.
            return GetMatchingRules((recipients ?? Enumerable.Empty<GupRecipient>())
                .SelectMany(r => r.IsDistributionList ? r.GetFirstLevelEmailAddresses().Concat(new[] { r.EmailAddress }) : new[] { r.EmailAddress })
                .ToArray(), from, subject);
        }

        public MatchingRules GetMatchingRules(string[] recipients, string from, string subject)
        {
            var matching = new MatchingRules();
            // Blank and null entries are dropped and the rest trimmed, e.g. {" a@x ", "", null}
            // becomes {"a@x"}.
            var addresses = recipients.Where(r => !string.IsNullOrWhiteSpace(r)).Select(r => r.Trim()).ToList();
            foreach (Rule rule in Rules)
            {
                List<string> affected = rule.GetAffectedRecipients(addresses, from, subject);
                // GetAffectedRecipients returns null when a rule does not apply, so only applying
                // rules are added, in list order.
                if (affected != null)
                    matching.Add(new MatchingRule(rule, affected));
            }
            return matching;
        }

        public void LoadRules(string path)
        {
            // The path is resolved and stored before clearing, so a missing file still leaves an
            // empty list tied to that file name, which a later SaveRules(null) writes to.
            RulesFile = GetRulesFile(path);
            Rules.Clear();
            if (File.Exists(RulesFile))
            {
                RuleDocRoot doc;
                using (var stream = File.OpenRead(RulesFile))
                    doc = (RuleDocRoot)new XmlSerializer(typeof(RuleDocRoot)).Deserialize(stream);
                // A document without a rule list loads as no rules; if deserialization throws, the
                // list stays cleared and RulesChanged is not raised.
                foreach (RuleType ruleType in doc.RuleList ?? new RuleType[0])
                    Rules.Add(FromRuleType(ruleType));
                Rules.updateRuleIndex();
            }
            RulesChanged?.Invoke(this);
        }

        public void SaveRules(string path)
        {
            // A null path saves back to the last loaded or saved file; if neither is known, the
            // error is logged and nothing is written.
            string file = path == null ? RulesFile : GetRulesFile(path);
            if (string.IsNullOrEmpty(file))
            {
                GupLogger.LogString("SaveRules: no rules file", GupLogger.EGupLogType.Error);
                return;
            }
            var doc = new RuleDocRoot
            {
                FileInfo = new RuleDocRootFileInfo { Version = "1" },
                RuleList = Rules.Select(ToRuleType).ToArray()
            };
            using (var stream = File.Create(file))
                new XmlSerializer(typeof(RuleDocRoot)).Serialize(stream, doc);
            RulesFile = file;
            RulesChanged?.Invoke(this);
        }

        private static string GetRulesFile(string path)
        {
            // A path naming an existing directory maps to Rules.xml inside it; any other path is
            // taken as the file itself.
            return Directory.Exists(path) ? Path.Combine(path, RulesFileName) : path;
        }

        private static RuleType ToRuleType(Rule rule)
        {
            return new RuleType
            {
                Name = rule.Name,
                Encrypt = rule.Encrypt.ToString(),
                Sign = rule.Sign.ToString(),
                HTML = rule.PGPStyle.ToString(),
                Condition = rule.Conditions.Select(c => new ConditionType { Field = c.Field.ToString(), Operator = c.Like.ToString(), Value = c.Value }).ToArray(),
                KeyList = new RuleTypeKeyList { DefaultKey = rule.UseDefaultKey, LongKeyID = rule.LongKeyIDs.ToArray() }
            };
        }

        /// <summary>
        /// Enum values stored as text fall back to NoChange when they do not parse, and to To and
        /// Equals for conditions; missing key lists and conditions become empty.
        /// </summary>
        private static Rule FromRuleType(RuleType ruleType)
        {
            var rule = new Rule
            {
                Name = ruleType.Name,
                Encrypt = Parse(ruleType.Encrypt, SendOptions.Encrypt.NoChange),
                Sign = Parse(ruleType.Sign, SendOptions.Sign.NoChange),
                PGPStyle = Parse(ruleType.HTML, SendOptions.PgpStyle.NoChange),
                UseDefaultKey = ruleType.KeyList?.DefaultKey ?? false,
                LongKeyIDs = new List<string>(ruleType.KeyList?.LongKeyID ?? new string[0])
            };
            foreach (ConditionType c in ruleType.Condition ?? new ConditionType[0])
                rule.Conditions.Add(new Condition(Parse(c.Field, Condition.ConditionField.To), Parse(c.Operator, Condition.ConditionLike.Equals), c.Value));
            return rule;
        }

        private static T Parse<T>(string text, T fallback) where T : struct
        {
            // Enum.TryParse here is case-sensitive and also accepts numeric strings, so "1" parses
            // to the member with value 1.
            return Enum.TryParse(text, out T value) ? value : fallback;
        }
    }
}
