/*
 * TableLayoutPanel that tells the heights of its rows, laying itself out first when it has not
 * done so yet (as while its form is still being built).
 */
using System.Windows.Forms;

namespace GupGui
{
    public class ExtendedTableLayoutPanel : TableLayoutPanel
    {
        public int[] GetHeightsOfRows()
        {
            int[] heights = GetRowHeights();
            if (heights.Length < RowCount)
            {
                PerformLayout();
                heights = GetRowHeights();
            }

            return heights;
        }
    }
}
