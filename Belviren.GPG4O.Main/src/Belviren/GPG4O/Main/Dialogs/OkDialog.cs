/*
 * Shows a message with a single option through ChoiceDialog.
 */
using System.Windows.Forms;

using Belviren.OutlookCommon;

using GupGui.TaskDialog;

namespace Belviren.GPG4O.Main.Dialogs
{
    public class OkDialog
    {
        #region Ctor
        public OkDialog()
        { }
        #endregion

        #region Methods
        public static DialogResult Show(IWin32Window owner,
                                        string title,
                                        string hint,
                                        string okOption)
        {
            // The result is ignored, so callers always get OK, whatever closed the dialog.
            ChoiceDialog.Show(owner, title, hint, okOption);

            return DialogResult.OK;
        }
        #endregion
    }
}
