/*
 * Lets the user pick one of the allowed sending styles from command-link buttons next to a Cancel
 * button, and returns None on Cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Belviren.OLCryptoEngine.SendOptionsProcessing;
using Belviren.OutlookCommon;

using GupGui.TaskDialog;

namespace Belviren.GPG4O.Main.Dialogs
{
    public class SendFormatDialog
    {
        public SendFormatDialog()
        { }

        /// <summary>
        /// allowedStyles decides which buttons appear, always in the order Inline, Mime, Opaque,
        /// Sign. An empty list leaves only Cancel.
        /// </summary>
        public static SendOptions.PgpStyle Show(IWin32Window owner, List<SendOptions.PgpStyle> allowedStyles)
        {
            TaskDialog taskDialog = new TaskDialog
            {
                MainIcon = TaskDialogIcon.Information,
                CommonButtons = TaskDialogCommonButtons.Cancel,
                UseCommandLinks = true,
                WindowTitle = AppResources.are(),
                MainInstruction = AppResources.akh(),
                Content = AppResources.akc()
            };

            var buttons = new List<TaskDialogButton>();

            if (allowedStyles.Contains(SendOptions.PgpStyle.Inline))
            {
                // Each button id is the negated style value, so for positive style values it
                // cannot equal the positive DialogResult.Cancel code that the common button
                // returns. In each label, one StringTable substring is replaced by another and
                // carriage returns become line feeds.
                buttons.Add(new TaskDialogButton(-(int)SendOptions.PgpStyle.Inline, AppResources.akg().Replace(StringTable.jp(951936394), StringTable.jp(951932286)).Replace('\x0D', '\x0A')));
            }

            if (allowedStyles.Contains(SendOptions.PgpStyle.Mime))
            {
                buttons.Add(new TaskDialogButton(-(int)SendOptions.PgpStyle.Mime, AppResources.akf().Replace(StringTable.jp(951936394), StringTable.jp(951932286)).Replace('\x0D', '\x0A')));
            }

            if (allowedStyles.Contains(SendOptions.PgpStyle.Opaque))
            {
                buttons.Add(new TaskDialogButton(-(int)SendOptions.PgpStyle.Opaque, AppResources.ake().Replace(StringTable.jp(951936394), StringTable.jp(951932286)).Replace('\x0D', '\x0A')));
            }

            if (allowedStyles.Contains(SendOptions.PgpStyle.Sign))
            {
                buttons.Add(new TaskDialogButton(-(int)SendOptions.PgpStyle.Sign, AppResources.akd().Replace(StringTable.jp(951936394), StringTable.jp(951932286)).Replace('\x0D', '\x0A')));
            }

            taskDialog.Buttons = buttons.ToArray();

            var result = (DialogResult)taskDialog.Show(owner);

            if (result == DialogResult.Cancel)
            {
                return SendOptions.PgpStyle.None;
            }

            // Negating the result undoes the button id. A style worth 2 gets id -2, Show returns
            // -2, and negating it gives 2, which casts back to that style.
            return (SendOptions.PgpStyle)(-(int)result);
        }
    }
}
