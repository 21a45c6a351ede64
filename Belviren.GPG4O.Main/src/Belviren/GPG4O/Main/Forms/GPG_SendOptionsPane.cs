/*
 * The strip above a mail being composed. Its send options are not in the first commit and nothing
 * reads from it: placed, it gives the compose logic the window it sends from.
 */
using Belviren.OutlookCommon.TXPanel;

namespace Belviren.GPG4O.Main.Forms
{
    public class GPG_SendOptionsPane : PaneForm
    {
        public GPG_SendOptionsPane(object miLayer)
        {
        }
    }
}
