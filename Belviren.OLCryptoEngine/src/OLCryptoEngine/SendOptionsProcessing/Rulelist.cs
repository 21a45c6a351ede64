using System.ComponentModel;
using System.Linq;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    /// <summary>
    /// The sending rules in their order; a grid bound to it follows its changes.
    /// </summary>
    public class Rulelist : BindingList<Rule>
    {
        public Rule Find(string name)
        {
            return this.FirstOrDefault(r => r.Name == name);
        }

        public void updateRuleIndex()
        {
            for (int i = 0; i < Count; i++)
                this[i].ListIndex = i;
        }
    }
}
