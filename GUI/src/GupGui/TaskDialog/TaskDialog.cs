/*
 * Task dialog drawn with WinForms: an icon, a bold main instruction, a content text, one button
 * per TaskDialogButton (as command links when UseCommandLinks is set) and the common buttons.
 * Show returns the id of the chosen button, or the DialogResult value of a common button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GupGui.TaskDialog
{
    public enum TaskDialogIcon
    {
        None,
        Information,
        Warning
    }

    [Flags]
    public enum TaskDialogCommonButtons
    {
        None = 0,
        /// <summary>
        /// Tested as a flag in Show; a set Cancel bit adds the Cancel button.
        /// </summary>
        Cancel = 8
    }

    public class TaskDialogButton
    {
        public TaskDialogButton(int buttonId, string buttonText)
        {
            ButtonId = buttonId;
            ButtonText = buttonText;
        }

        public int ButtonId { get; set; }

        public string ButtonText { get; set; }
    }

    public class TaskDialog
    {
        public TaskDialogIcon MainIcon { get; set; }

        public string WindowTitle { get; set; }

        public string MainInstruction { get; set; }

        public string Content { get; set; }

        public TaskDialogButton[] Buttons { get; set; }

        /// <summary>
        /// Id of the TaskDialogButton that Enter picks. With no matching id no accept button is
        /// set, and when ids repeat the last matching button wins.
        /// </summary>
        public int DefaultButton { get; set; }

        public TaskDialogCommonButtons CommonButtons { get; set; }

        public bool UseCommandLinks { get; set; }

        public int Show(IWin32Window owner)
        {
            TableLayoutPanel layout;
            // DialogForm.Create hands back the form and, through layout, the table it fills:
            // column 0 holds the icon, and column 1 stacks the texts and buttons, one per row.
            using (Form form = DialogForm.Create(WindowTitle, owner, out layout))
            {
                Icon icon = MainIcon == TaskDialogIcon.Warning ? SystemIcons.Warning : MainIcon == TaskDialogIcon.Information ? SystemIcons.Information : null;
                if (icon != null)
                {
                    layout.Controls.Add(new PictureBox { Image = icon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 10, 0) }, 0, 0);
                }

                int row = 0;
                // A 420 px width limit with height 0, so the labels wrap onto more lines instead
                // of widening the dialog.
                var size = new Size(420, 0);
                if (!string.IsNullOrEmpty(MainInstruction))
                {
                    var font = new Font(form.Font.FontFamily, form.Font.Size * 1.2f, FontStyle.Bold);
                    layout.Controls.Add(new Label { Text = MainInstruction, Font = font, AutoSize = true, MaximumSize = size, Margin = new Padding(0, 0, 0, 8) }, 1, row++);
                }

                if (!string.IsNullOrEmpty(Content))
                {
                    layout.Controls.Add(new Label { Text = Content, AutoSize = true, MaximumSize = size, Margin = new Padding(0, 0, 0, 8) }, 1, row++);
                }

                // Captured by every button's Click handler; it ends up holding the id of the
                // button that was clicked.
                int result = 0;
                foreach (TaskDialogButton taskButton in Buttons ?? new TaskDialogButton[0])
                {
                    int id = taskButton.ButtonId;
                    // Command links are at least 400 by 40 px, flat and left-aligned; plain
                    // buttons are at least 90 px wide.
                    var button = new Button { Text = taskButton.ButtonText, AutoSize = true, MinimumSize = new Size(UseCommandLinks ? 400 : 90, UseCommandLinks ? 40 : 0) };
                    if (UseCommandLinks)
                    {
                        button.TextAlign = ContentAlignment.MiddleLeft;
                        button.FlatStyle = FlatStyle.Flat;
                        button.FlatAppearance.BorderSize = 0;
                    }

                    button.Click += (s, e) =>
                    {
                        result = id;
                        // Setting DialogResult closes the modal form with OK, which the return
                        // below turns into the captured id.
                        form.DialogResult = DialogResult.OK;
                    };
                    layout.Controls.Add(button, 1, row++);
                    if (id == DefaultButton)
                    {
                        form.AcceptButton = button;
                    }
                }

                if ((CommonButtons & TaskDialogCommonButtons.Cancel) != 0)
                {
                    var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right };
                    // Cancel goes into the next free row, right-aligned, and Esc triggers it
                    // through CancelButton.
                    layout.Controls.Add(cancel, 1, row);
                    form.CancelButton = cancel;
                }

                DialogResult answer = DialogForm.Show(form, owner);
                // A chosen TaskDialogButton gives its id. Any other answer, such as Cancel, gives
                // (int)DialogResult.Cancel, which is 2.
                return answer == DialogResult.OK ? result : (int)DialogResult.Cancel;
            }
        }
    }
}
