/*
 * Holds the rules that matched an outgoing message and folds their send options into one result.
 * Three static tables give, for each pair of encrypt, sign or PGP style values, the combined
 * value, and ComputeMerge applies them field by field and joins the rule names. GetSendOptions
 * folds the whole list left to right through ComputeMerge. MarkConflicts instead merges every pair
 * of rules on its own, so it can flag the rules that clash. The other members filter by recipient,
 * find rules by name and gather keys or the default-key flag.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    /// <summary>
    /// A list of rules whose order sets the order of names in the merged UsedRuleNames.
    /// </summary>
    public class MatchingRules : List<MatchingRule>
    {
        public MatchingRules()
        {
        }

        /// <summary>
        /// The header and every row list the same values in the same order, and the table is
        /// symmetric, so swapping the two inputs gives the same value. Unknown and NoChange defer
        /// to the other side (Unknown with NoChange gives NoChange), and equal values stay as they
        /// are. IfPossible with Yes gives Yes, while No against IfPossible or Yes gives Conflicted.
        /// Conflicted absorbs every value. Each row has one entry per header value.
        /// </summary>
        private static readonly Tools.Table2D<SendOptions.Encrypt, SendOptions.Encrypt, SendOptions.Encrypt> EncryptCombinations =
            new Tools.Table2D<SendOptions.Encrypt, SendOptions.Encrypt, SendOptions.Encrypt>(
                new Tools.Column2D<SendOptions.Encrypt>(new SendOptions.Encrypt[] { SendOptions.Encrypt.Unknown, SendOptions.Encrypt.NoChange                        , SendOptions.Encrypt.No                          , SendOptions.Encrypt.IfPossible                 , SendOptions.Encrypt.Yes                        , SendOptions.Encrypt.Conflicted}),
                new Tools.Row2D<SendOptions.Encrypt, SendOptions.Encrypt>(SendOptions.Encrypt.Unknown   ,  new SendOptions.Encrypt[] { SendOptions.Encrypt.Unknown, SendOptions.Encrypt.NoChange                        , SendOptions.Encrypt.No                          , SendOptions.Encrypt.IfPossible                 , SendOptions.Encrypt.Yes                        , SendOptions.Encrypt.Conflicted }),
                new Tools.Row2D<SendOptions.Encrypt, SendOptions.Encrypt>(SendOptions.Encrypt.NoChange  ,  new SendOptions.Encrypt[] { SendOptions.Encrypt.NoChange, SendOptions.Encrypt.NoChange,                        SendOptions.Encrypt.No,                          SendOptions.Encrypt.IfPossible,                  SendOptions.Encrypt.Yes,                      SendOptions.Encrypt.Conflicted }),
                new Tools.Row2D<SendOptions.Encrypt, SendOptions.Encrypt>(SendOptions.Encrypt.No        ,  new SendOptions.Encrypt[] { SendOptions.Encrypt.No, SendOptions.Encrypt.No,                           SendOptions.Encrypt.No,                          SendOptions.Encrypt.Conflicted,                  SendOptions.Encrypt.Conflicted,               SendOptions.Encrypt.Conflicted }),
                new Tools.Row2D<SendOptions.Encrypt, SendOptions.Encrypt>(SendOptions.Encrypt.IfPossible,  new SendOptions.Encrypt[] { SendOptions.Encrypt.IfPossible, SendOptions.Encrypt.IfPossible,             SendOptions.Encrypt.Conflicted,                   SendOptions.Encrypt.IfPossible,                  SendOptions.Encrypt.Yes,                      SendOptions.Encrypt.Conflicted }),
                new Tools.Row2D<SendOptions.Encrypt, SendOptions.Encrypt>(SendOptions.Encrypt.Yes       ,  new SendOptions.Encrypt[] { SendOptions.Encrypt.Yes, SendOptions.Encrypt.Yes,                          SendOptions.Encrypt.Conflicted,                  SendOptions.Encrypt.Yes,                         SendOptions.Encrypt.Yes,                      SendOptions.Encrypt.Conflicted }),
                new Tools.Row2D<SendOptions.Encrypt, SendOptions.Encrypt>(SendOptions.Encrypt.Conflicted,  new SendOptions.Encrypt[] { SendOptions.Encrypt.Conflicted, SendOptions.Encrypt.Conflicted,           SendOptions.Encrypt.Conflicted,                  SendOptions.Encrypt.Conflicted,                  SendOptions.Encrypt.Conflicted,               SendOptions.Encrypt.Conflicted })
            );

        /// <summary>
        /// Follows the same pattern for signing: Unknown and NoChange defer to the other side, No
        /// with Yes gives Conflicted, and Conflicted absorbs any value; the table is symmetric.
        /// </summary>
        private static readonly Tools.Table2D<SendOptions.Sign, SendOptions.Sign, SendOptions.Sign> SignCombinations = new Tools.Table2D<SendOptions.Sign, SendOptions.Sign, SendOptions.Sign>(
                new Tools.Column2D<SendOptions.Sign>(new SendOptions.Sign[] { SendOptions.Sign.Unknown, SendOptions.Sign.NoChange, SendOptions.Sign.No , SendOptions.Sign.Yes, SendOptions.Sign.Conflicted }),
                new Tools.Row2D<SendOptions.Sign, SendOptions.Sign>(SendOptions.Sign.Unknown, new SendOptions.Sign[] { SendOptions.Sign.Unknown, SendOptions.Sign.NoChange, SendOptions.Sign.No, SendOptions.Sign.Yes, SendOptions.Sign.Conflicted }),
                new Tools.Row2D<SendOptions.Sign, SendOptions.Sign>(SendOptions.Sign.NoChange, new SendOptions.Sign[] { SendOptions.Sign.NoChange, SendOptions.Sign.NoChange, SendOptions.Sign.No, SendOptions.Sign.Yes, SendOptions.Sign.Conflicted }),
                new Tools.Row2D<SendOptions.Sign, SendOptions.Sign>(SendOptions.Sign.No, new SendOptions.Sign[] { SendOptions.Sign.No, SendOptions.Sign.No, SendOptions.Sign.No, SendOptions.Sign.Conflicted, SendOptions.Sign.Conflicted }),
                new Tools.Row2D<SendOptions.Sign, SendOptions.Sign>(SendOptions.Sign.Yes, new SendOptions.Sign[] { SendOptions.Sign.Yes, SendOptions.Sign.Yes, SendOptions.Sign.Conflicted, SendOptions.Sign.Yes, SendOptions.Sign.Conflicted }),
                new Tools.Row2D<SendOptions.Sign, SendOptions.Sign>(SendOptions.Sign.Conflicted, new SendOptions.Sign[] { SendOptions.Sign.Conflicted, SendOptions.Sign.Conflicted, SendOptions.Sign.Conflicted, SendOptions.Sign.Conflicted, SendOptions.Sign.Conflicted })
            );

        /// <summary>
        /// For the message format, any two different concrete values conflict, including Ask
        /// against a fixed style. Two rules agree only when they name the same style or when one of
        /// them leaves it open with Unknown or NoChange. Example: PgpMime with NoChange gives
        /// PgpMime, and PgpMime with PgpInline gives Conflicted.
        /// </summary>
        private static readonly Tools.Table2D<SendOptions.PgpStyle, SendOptions.PgpStyle, SendOptions.PgpStyle> PgpStyleCombinations =
            new Tools.Table2D<SendOptions.PgpStyle, SendOptions.PgpStyle, SendOptions.PgpStyle>(
                new Tools.Column2D<SendOptions.PgpStyle>(new SendOptions.PgpStyle[] { SendOptions.PgpStyle.Unknown, SendOptions.PgpStyle.NoChange, SendOptions.PgpStyle.Ask, SendOptions.PgpStyle.PgpAttachmentsOnly, SendOptions.PgpStyle.PgpInline, SendOptions.PgpStyle.PgpMime, SendOptions.PgpStyle.OlSmime, SendOptions.PgpStyle.Conflicted}),
                new Tools.Row2D<SendOptions.PgpStyle, SendOptions.PgpStyle>(SendOptions.PgpStyle.Unknown, new SendOptions.PgpStyle[] { SendOptions.PgpStyle.Unknown, SendOptions.PgpStyle.NoChange, SendOptions.PgpStyle.Ask, SendOptions.PgpStyle.PgpAttachmentsOnly, SendOptions.PgpStyle.PgpInline, SendOptions.PgpStyle.PgpMime, SendOptions.PgpStyle.OlSmime, SendOptions.PgpStyle.Conflicted }),
                new Tools.Row2D<SendOptions.PgpStyle, SendOptions.PgpStyle>(SendOptions.PgpStyle.NoChange, new SendOptions.PgpStyle[] { SendOptions.PgpStyle.NoChange, SendOptions.PgpStyle.NoChange, SendOptions.PgpStyle.Ask, SendOptions.PgpStyle.PgpAttachmentsOnly, SendOptions.PgpStyle.PgpInline, SendOptions.PgpStyle.PgpMime, SendOptions.PgpStyle.OlSmime, SendOptions.PgpStyle.Conflicted }),
                new Tools.Row2D<SendOptions.PgpStyle, SendOptions.PgpStyle>(SendOptions.PgpStyle.Ask, new SendOptions.PgpStyle[] { SendOptions.PgpStyle.Ask, SendOptions.PgpStyle.Ask, SendOptions.PgpStyle.Ask, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted }),
                new Tools.Row2D<SendOptions.PgpStyle, SendOptions.PgpStyle>(SendOptions.PgpStyle.PgpAttachmentsOnly, new SendOptions.PgpStyle[] { SendOptions.PgpStyle.PgpAttachmentsOnly, SendOptions.PgpStyle.PgpAttachmentsOnly, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.PgpAttachmentsOnly, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted }),
                new Tools.Row2D<SendOptions.PgpStyle, SendOptions.PgpStyle>(SendOptions.PgpStyle.PgpInline, new SendOptions.PgpStyle[] { SendOptions.PgpStyle.PgpInline, SendOptions.PgpStyle.PgpInline, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.PgpInline, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted }),
                new Tools.Row2D<SendOptions.PgpStyle, SendOptions.PgpStyle>(SendOptions.PgpStyle.PgpMime, new SendOptions.PgpStyle[] { SendOptions.PgpStyle.PgpMime, SendOptions.PgpStyle.PgpMime, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.PgpMime, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted }),
                new Tools.Row2D<SendOptions.PgpStyle, SendOptions.PgpStyle>(SendOptions.PgpStyle.OlSmime, new SendOptions.PgpStyle[] { SendOptions.PgpStyle.OlSmime, SendOptions.PgpStyle.OlSmime, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.OlSmime, SendOptions.PgpStyle.Conflicted }),
                new Tools.Row2D<SendOptions.PgpStyle, SendOptions.PgpStyle>(SendOptions.PgpStyle.Conflicted, new SendOptions.PgpStyle[] { SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted, SendOptions.PgpStyle.Conflicted })
            );

        /// <summary>
        /// Returns null for an empty list. The first rule's options are taken unmerged, and each
        /// later rule is merged onto the running result, so three rules give merge(merge(r1, r2),
        /// r3). Once a field reaches Conflicted it stays Conflicted.
        /// </summary>
        public SendOptions GetSendOptions()
        {
            SendOptions result = null;
            foreach (Rule rule in this)
            {
                if (result == null)
                    result = rule.ToSendOptions();
                else
                {
                    result = ComputeMerge(result, rule.ToSendOptions());
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a new list of the rules whose AffectsRecipient accepts the address and keeps
        /// their relative order; this list is left unchanged. If no rule matches, the empty result
        /// makes GetSendOptions return null.
        /// </summary>
        public MatchingRules FilterByRecipient(string recpientMail)
        {
            var result = new MatchingRules();
            for (var i = 0; i < Count; i++)
            {
                if (this[i].AffectsRecipient(recpientMail))
                    result.Add(this[i]);
            }
            return result;
        }

        /// <summary>
        /// Matches by Name rather than by reference, so a different object with the same name is
        /// found; returns the index of the first match or -1.
        /// </summary>
        public int IndexOf(Rule rule)
        {
            for (var i = 0; i < Count; i++)
            {
                if (this[i].Name == rule.Name)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Uses string ==, which compares names ordinally and case-sensitively.
        /// </summary>
        internal bool Contains(string ruleName)
        {
            for (var i = 0; i < Count; i++)
            {
                if (this[i].Name == ruleName)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True as soon as any rule sets UseDefaultKey; false for an empty list.
        /// </summary>
        public bool KeepDefaultKeys()
        {
            foreach (var rule in this)
                if (rule.UseDefaultKey)
                    return true;
            return false;
        }

        /// <summary>
        /// Flags are cleared first so that flags left by an earlier call don't stay on rules that
        /// no longer conflict.
        /// </summary>
        public void MarkConflicts()
        {
            foreach (var rule in this)
                rule.HasConflict = false;

            // Each unordered pair with i before j is merged once, so n rules give n(n-1)/2 merges;
            // for 3 rules the pairs are (0,1), (0,2) and (1,2). Both rules of a conflicting pair
            // get flagged.
            for (var i = 0; i < Count - 1; i++)
                for (var j = i + 1; j < Count; j++)
                {
                    var first = this[i].ToSendOptions();
                    var second = this[j].ToSendOptions();

                    var merged = ComputeMerge(first, second);
                    if (merged.HasConflict)
                    {
                        this[i].HasConflict = true;
                        this[j].HasConflict = true;
                    }
                }
        }

        /// <summary>
        /// Unions the Keys of all rules; the set drops duplicates using the default string
        /// comparer, which is case-sensitive.
        /// </summary>
        public HashSet<string> GetKeys()
        {
            var keysSet = new HashSet<string>();
            foreach (Rule rule in this)
            {
                keysSet.UnionWith(rule.Keys);
            }

            return keysSet;
        }

        /// <summary>
        /// Starts from a fresh SendOptions marked as coming from Rules with every field at
        /// NoChange, then fills in encrypt, sign and PGP style from the tables. AccountState is not
        /// taken from either input and stays NoChange.
        /// </summary>
        public static SendOptions ComputeMerge(SendOptions a, SendOptions b)
        {
            var v = new SendOptions(SendOptions.SendOptionsProvider.Rules, SendOptions.AccountState.NoChange, SendOptions.Encrypt.NoChange, SendOptions.Sign.NoChange, SendOptions.PgpStyle.NoChange);

            EncryptCombinations.Lookup(a.EncryptOpt.Val, b.EncryptOpt.Val, ref v.EncryptOpt.Val);
            SignCombinations.Lookup(a.SignOpt.Val, b.SignOpt.Val, ref v.SignOpt.Val);
            PgpStyleCombinations.Lookup(a.PgpStyleOpt.Val, b.PgpStyleOpt.Val, ref v.PgpStyleOpt.Val);
            // The separator is added only when a already has names, so "A" and "B" give "A", then
            // the separator, then "B", while an empty a with "B" gives just "B".
            v.UsedRuleNames = a.UsedRuleNames;
            if (!string.IsNullOrEmpty(v.UsedRuleNames))
                v.UsedRuleNames += Rulemanager.RuleSeperatorString;

            v.UsedRuleNames += b.UsedRuleNames;

            return new SendOptions(v);
        }
    }
}
