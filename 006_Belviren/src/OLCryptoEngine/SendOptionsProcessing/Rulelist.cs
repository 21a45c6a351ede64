using System.Collections.Generic;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    /// <summary>
    /// The sending rules in their order.
    /// </summary>
    public class Rulelist : List<Rule>
    {
        public Rule Find(string name)
        {
            return Find(r => r.Name == name);
        }

        public void updateRuleIndex()
        {
            for (int i = 0; i < Count; i++)
                this[i].ListIndex = i;
        }
    }
}
