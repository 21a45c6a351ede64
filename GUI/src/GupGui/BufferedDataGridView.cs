/*
 * Double-buffered DataGridView that can drag its selected rows out (the data comes from
 * GetDragData, CleanUpDragData runs after the drop) and shows BackgroundLabel when it has no rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GupGui
{
    public class BufferedDataGridView : DataGridView
    {
        private readonly string m_SourceMark = Guid.NewGuid().ToString();
        private const string SourceFormat = "GupGui.BufferedDataGridView.Source";
        private Rectangle m_DragBox = Rectangle.Empty;
        private string m_BackgroundLabel = string.Empty;

        public BufferedDataGridView()
        {
            DoubleBuffered = true;
        }

        /// <summary>Builds the data of a drag of the selected rows; null: no drag.</summary>
        public Func<IDataObject> GetDragData { get; set; }

        /// <summary>Runs with the dragged data after the drag ended.</summary>
        public Action<IDataObject> CleanUpDragData { get; set; }

        /// <summary>Text shown in the middle of the grid while it has no rows.</summary>
        public string BackgroundLabel
        {
            get { return m_BackgroundLabel; }
            set { m_BackgroundLabel = value ?? string.Empty; Invalidate(); }
        }

        /// <summary>true when the data was dragged out of this grid.</summary>
        public bool IsSourceOfDragDrop(IDataObject data)
        {
            return data != null && data.GetDataPresent(SourceFormat) && m_SourceMark.Equals(data.GetData(SourceFormat) as string);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            HitTestInfo hit = HitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Left && GetDragData != null && hit.RowIndex >= 0)
            {
                Size dragSize = SystemInformation.DragSize;
                m_DragBox = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
            }
            else
            {
                m_DragBox = Rectangle.Empty;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_DragBox = Rectangle.Empty;
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left && m_DragBox != Rectangle.Empty && !m_DragBox.Contains(e.X, e.Y))
            {
                m_DragBox = Rectangle.Empty;
                IDataObject data = GetDragData();
                if (data != null)
                {
                    data.SetData(SourceFormat, m_SourceMark);
                    DoDragDrop(data, DragDropEffects.Copy);
                    if (CleanUpDragData != null)
                    {
                        CleanUpDragData(data);
                    }
                }

                return;
            }

            base.OnMouseMove(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Rows.Count == 0 && !string.IsNullOrEmpty(m_BackgroundLabel))
            {
                int top = ColumnHeadersVisible ? ColumnHeadersHeight : 0;
                var area = new Rectangle(0, top, ClientSize.Width, Math.Max(0, ClientSize.Height - top));
                TextRenderer.DrawText(e.Graphics, m_BackgroundLabel, Font, area, SystemColors.GrayText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            }
        }
    }
}
