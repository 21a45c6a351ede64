/*
 * Shows a warning task dialog with one to three command-link options and returns the clicked
 * result, which the OK, yes/no and retry wrappers compare against 1.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Belviren.OutlookCommon;

using GupGui.TaskDialog;

namespace Belviren.GPG4O.Main.Dialogs
{
    public class ChoiceDialog
    {
        #region Ctor
        public ChoiceDialog()
        { }
        #endregion

        #region Methods

        public static int Show(IWin32Window owner,
                               string title,
                               string text,
                               string firstOption,
                               string secondOption = null,
                               string thirdOption = null,
                               int? defaultButtonId = null)
        {
            var taskDialog = new TaskDialog();

            var taskDialogIcon = TaskDialogIcon.Warning;

            taskDialog.WindowTitle = title;
            taskDialog.MainIcon = taskDialogIcon;

            // Splits on line feeds and carriage returns and drops empty pieces. The first line
            // becomes the main instruction and the rest becomes the content, so "Delete?", a blank
            // line and "Cannot be undone" give those two pieces. text needs at least one non-empty
            // line, or reading the first entry throws.
            var splitText = new List<string>(text.Split(new char[] { '\x0A', '\x0D' }, StringSplitOptions.RemoveEmptyEntries));

            taskDialog.MainInstruction = splitText[0];
            splitText.RemoveAt(0);

            if (splitText.Count > 0)
            {
                taskDialog.Content = String.Join(StringTable.jp(951932286), splitText);
            }

            // Options get ids 1, 2 and 3 in argument order. A null second option leaves no id 2,
            // but a third option still gets id 3.
            List<TaskDialogButton> buttons = new List<TaskDialogButton>();
            buttons.Add(new TaskDialogButton(1, firstOption));

            if (secondOption != null)
            {
                buttons.Add(new TaskDialogButton(2, secondOption));
            }

            if (thirdOption != null)
            {
                buttons.Add(new TaskDialogButton(3, thirdOption));
            }

            taskDialog.UseCommandLinks = true;
            taskDialog.Buttons = buttons.ToArray();

            if (defaultButtonId.HasValue)
            {
                taskDialog.DefaultButton = defaultButtonId.Value;
            }

            return taskDialog.Show(owner);
        }
        #endregion
    }
}
