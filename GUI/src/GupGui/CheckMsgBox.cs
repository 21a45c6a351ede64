/*
 * Message box with a "do not show again" check box. The answer given with the box checked is
 * stored in the setting; while the setting holds an answer the box is not shown and that answer
 * is returned.
 */
using System.Drawing;
using System.Windows.Forms;
using Belviren.Tools;

namespace GupGui
{
    /// <summary>
    /// Ok and OK are one value, so the dialog offers a single button kind.
    /// </summary>
    public enum CheckMsgBoxButtons
    {
        Ok,
        OK = Ok
    }

    public static class CheckMsgBox
    {
        public static DialogResult Show(DialogResultConfigProperty setting, IWin32Window owner, string text, string caption,
            CheckMsgBoxButtons buttons, Bitmap icon, bool isChecked, bool showCheckBox)
        {
            // DialogResult.None means nothing is stored; any other stored answer is returned
            // without showing the dialog.
            if (setting != null && setting.Value != DialogResult.None)
            {
                return setting.Value;
            }

            TableLayoutPanel layout;
            using (Form form = DialogForm.Create(caption, owner, out layout))
            {
                var picture = new PictureBox { Image = icon, SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 10, 0) };
                var label = new Label { Text = text, AutoSize = true, MaximumSize = new Size(420, 0), Margin = new Padding(0, 0, 0, 10) };
                // When showCheckBox is false the box is hidden but keeps isChecked, and the
                // storing test below reads only Checked.
                var check = new CheckBox { Text = "Do not show this message again", AutoSize = true, Checked = isChecked, Visible = showCheckBox };
                var buttonPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
                layout.Controls.Add(picture, 0, 0);
                layout.Controls.Add(label, 1, 0);
                layout.Controls.Add(check, 1, 1);
                // The buttons take row 2 and span both columns, under icon and text.
                layout.Controls.Add(buttonPanel, 0, 2);
                layout.SetColumnSpan(buttonPanel, 2);

                // One OK button is both accept and cancel button, so Enter and Esc both close with
                // OK.
                form.AcceptButton = form.CancelButton = AddButton(buttonPanel, "OK", DialogResult.OK);

                DialogResult result = DialogForm.Show(form, owner);
                // Cancel, as from closing with the title bar, is never stored, so the message
                // shows again next time.
                if (setting != null && check.Checked && result != DialogResult.Cancel)
                {
                    setting.Value = result;
                }

                // The using block disposes the form after the result has been read.
                return result;
            }
        }

        private static Button AddButton(FlowLayoutPanel panel, string text, DialogResult result)
        {
            var button = new Button { Text = text, DialogResult = result };
            panel.Controls.Add(button);
            return button;
        }
    }
}
