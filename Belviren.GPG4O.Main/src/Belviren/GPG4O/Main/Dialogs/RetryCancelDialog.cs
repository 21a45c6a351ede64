/*
 * Asks a two-option question through ChoiceDialog, where the first option stands for retry.
 */
using System.Windows.Forms;

using Belviren.OutlookCommon;

using GupGui.TaskDialog;

namespace Belviren.GPG4O.Main.Dialogs
{
    public class RetryCancelDialog
    {
        #region Ctor
        public RetryCancelDialog()
        { }
        #endregion

        #region Methods
        public static DialogResult Show(IWin32Window owner,
                                        string title,
                                        string question,
                                        string retryOption,
                                        string cancelOption)
        {
            int result = ChoiceDialog.Show(owner, title, question, retryOption, cancelOption);

            // Only id 1 means Retry. Id 2 and every other result become Cancel.
            if (result == 1)
            {
                return DialogResult.Retry;
            }

            return DialogResult.Cancel;
        }
        #endregion
    }
}
