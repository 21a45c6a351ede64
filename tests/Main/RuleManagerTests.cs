using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belviren.GPG4O.Main.RuleEditor;
using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Xunit;

namespace Tests.Main
{
    public class RuleManagerTests
    {
        [Fact]
        public void RuleAddedSavedAndMatchedForRecipient()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                Rulemanager rules = Rulemanager.Instance;
                rules.LoadRules(dir);
                Rule rule = new Rule { Name = "partners", Encrypt = SendOptions.Encrypt.Yes, Sign = SendOptions.Sign.No };
                rule.Conditions.Add(new Condition(Condition.ConditionField.To, Condition.ConditionLike.EndsWith, "@partner.example"));
                // As the overview's grid adds a rule (a row of the grid) and the overview saves on closing; the engine's UI
                // thread first: Mono's WinForms synchronization contexts all post to the thread that made the first one
                _ = Tests.Engine.EngineHost.Instance;
                using (var form = new Form())
                {
                    var grid = new RuleDataGrid();
                    form.Controls.Add(grid);
                    form.CreateControl();
                    grid.AddRule(rule);
                    Assert.Equal(1, grid.Count);
                }
                rules.SaveRules(null);

                rules.LoadRules(dir);
                MatchingRules matching = rules.GetMatchingRules(new[] { "bob@partner.example", "eve@other.example" }, "alice@home.example", "offer");

                Assert.Single(matching);
                Assert.Equal("partners", matching[0].Name);
                Assert.True(matching[0].AffectsRecipient("bob@partner.example"));
                Assert.False(matching[0].AffectsRecipient("eve@other.example"));
                Assert.Equal(SendOptions.Encrypt.Yes, matching[0].Encrypt);
            }
            finally
            {
                Rulemanager.Instance.Rules.Clear();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DefectRuleColumnShowsAnImage()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                Rulemanager.Instance.LoadRules(dir);
                // a rule naming a key that is not in the keyring is defect
                Rule rule = new Rule { Name = "lost key", Encrypt = SendOptions.Encrypt.Yes };
                rule.Conditions.Add(new Condition(Condition.ConditionField.To, Condition.ConditionLike.EndsWith, "@partner.example"));
                rule.AddKey("gone@partner.example", "0123456789ABCDEF");
                _ = Tests.Engine.EngineHost.Instance;
                using (var form = new Form())
                {
                    var grid = new RuleDataGrid();
                    form.Controls.Add(grid);
                    form.CreateControl();
                    grid.AddRule(rule);
                    // as the overview refreshes the grid after a rule was added or edited
                    grid.RefreshList();
                    DataGridView view = grid.Controls.OfType<DataGridView>().Single();

                    Assert.True(view.Columns[0].Visible);
                    Assert.IsAssignableFrom<System.Drawing.Image>(view.Rows[0].Cells[0].FormattedValue);
                    // the description names the missing key by its caption, not as the local user
                    Assert.Equal("getCaptionMissingKeyPlaceHolder;", view.Rows[0].Cells[5].FormattedValue);
                }
            }
            finally
            {
                Rulemanager.Instance.Rules.Clear();
                Directory.Delete(dir, true);
            }
        }
    }
}
