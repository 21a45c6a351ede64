/*
 * Asks a two-option question through ChoiceDialog, where the first option stands for OK.
 */
using System.Windows.Forms;

using Belviren.OutlookCommon;

using GupGui.TaskDialog;


namespace Belviren.GPG4O.Main.Dialogs
{
    public class OkCancelDialog
    {
        #region Ctor
        public OkCancelDialog()
        { }
        #endregion

        #region Methods
        public static DialogResult Show(IWin32Window owner,
                                        string title,
                                        string question,
                                        string okOption,
                                        string cancelOption)
        {
            int result = ChoiceDialog.Show(owner, title, question, okOption, cancelOption);

            // Any result other than 1 becomes Cancel, including the second option's id 2.
            if (result == 1)
            {
                return DialogResult.OK;
            }
            return DialogResult.Cancel;
        }
        #endregion
    }
}
