/*
 * Frame of the library's message dialogs: a fixed, auto-sized form holding a two-column table
 * (icon, then texts and buttons).
 */
using System.Windows.Forms;

namespace GupGui
{
    internal static class DialogForm
    {
        /// <summary>
        /// Callers fill the returned layout, show the form with Show and dispose of it themselves.
        /// </summary>
        internal static Form Create(string caption, IWin32Window owner, out TableLayoutPanel layout)
        {
            var form = new Form
            {
                Text = caption,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            // The form auto-sizes to this table, growing or shrinking as the caller adds controls.
            layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(10) };
            form.Controls.Add(layout);
            return form;
        }

        internal static DialogResult Show(Form form, IWin32Window owner)
        {
            // A null owner shows the dialog without an owner window.
            return owner == null ? form.ShowDialog() : form.ShowDialog(owner);
        }
    }
}
