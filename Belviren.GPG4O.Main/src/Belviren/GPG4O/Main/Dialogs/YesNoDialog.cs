/*
 * Asks a yes/no question through ChoiceDialog, with an optional default button id: 1 for yes and 2
 * for no.
 */
using System.Windows.Forms;

using Belviren.OutlookCommon;

using GupGui.TaskDialog;

namespace Belviren.GPG4O.Main.Dialogs
{
    public class YesNoDialog
    {
        #region Ctor
        public YesNoDialog()
        { }
        #endregion

        #region Methods
        public static DialogResult Show(IWin32Window owner,
                                        string title,
                                        string question,
                                        string yesOption,
                                        string noOption,
                                        int? defaultButtonId = null)
        {
            int result = ChoiceDialog.Show(owner, title, question, yesOption, noOption, null, defaultButtonId);

            // Only id 1 counts as Yes, and every other result is No.
            if (result == 1)
            {
                return DialogResult.Yes;
            }
            return DialogResult.No;
        }
        #endregion
    }
}
