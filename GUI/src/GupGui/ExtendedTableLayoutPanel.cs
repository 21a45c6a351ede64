/*
 * TableLayoutPanel that tells the heights of its rows, laying itself out first when it has not
 * done so yet (as while its form is still being built), and that shows or hides a control
 * together with its row: a row whose controls are all hidden takes no height.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace GupGui
{
    public class ExtendedTableLayoutPanel : TableLayoutPanel
    {
        private readonly Dictionary<int, RowStyle> m_HiddenRowStyles = new Dictionary<int, RowStyle>();
        private readonly HashSet<Control> m_HiddenControls = new HashSet<Control>();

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

        public void ShowRowCtrl(Control control, bool visible)
        {
            control.Visible = visible;
            if (visible)
            {
                m_HiddenControls.Remove(control);
            }
            else
            {
                m_HiddenControls.Add(control);
            }

            int row = GetRow(control);
            if (row < 0 || row >= RowStyles.Count)
            {
                return;
            }

            bool anyShown = false;
            foreach (Control other in Controls)
            {
                anyShown |= GetRow(other) == row && !m_HiddenControls.Contains(other);
            }

            if (!anyShown && !m_HiddenRowStyles.ContainsKey(row))
            {
                m_HiddenRowStyles[row] = new RowStyle(RowStyles[row].SizeType, RowStyles[row].Height);
                RowStyles[row] = new RowStyle(SizeType.Absolute, 0);
            }
            else if (anyShown && m_HiddenRowStyles.TryGetValue(row, out RowStyle style))
            {
                m_HiddenRowStyles.Remove(row);
                RowStyles[row] = style;
            }
        }
    }
}
