/*
 * Lists the add-in's resource texts with their values, so a translator can check them (opened
 * with Ctrl+Shift+R in the info dialog).
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Belviren.GPG4O.Main.Forms
{
    public class CheckStringResource : Form
    {
        public CheckStringResource()
        {
            Text = nameof(CheckStringResource);
            Width = 600;
            Height = 500;
            ListBox list = new ListBox { Dock = DockStyle.Fill };
            foreach (MethodInfo method in typeof(AppResources).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.ReturnType == typeof(string) && m.GetParameters().Length == 0)
                .OrderBy(m => m.Name))
            {
                list.Items.Add(method.Name.Replace("get_", string.Empty) + " = " + method.Invoke(null, null));
            }
            Controls.Add(list);
        }
    }
}
