/*
 * A Rule together with the set of recipient addresses it applies to. AffectsRecipient is an exact,
 * case-sensitive set lookup, so the address must match the stored form.
 */
using System;
using System.Collections.Generic;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    public class MatchingRule:Rule
    {
        public HashSet<String> AffectedRecipients = new HashSet<string>();

        public MatchingRule()
        {
        }

        public MatchingRule(Rule rule, IEnumerable<string> recipients) : base(rule)
        {
            AffectedRecipients.UnionWith(recipients);
        }

        public bool AffectsRecipient(string recpientEmail)
        {
            return AffectedRecipients.Contains(recpientEmail);
        }
    }
}
