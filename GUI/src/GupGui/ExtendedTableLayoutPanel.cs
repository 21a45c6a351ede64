/*
 * TableLayoutPanel that tells the heights its rows got in the last layout.
 */
using System.Windows.Forms;

namespace GupGui
{
    public class ExtendedTableLayoutPanel : TableLayoutPanel
    {
        public int[] GetHeightsOfRows()
        {
            return GetRowHeights();
        }
    }
}
