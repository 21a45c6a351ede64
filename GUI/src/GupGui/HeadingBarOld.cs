/*
 * Section heading of the option pages and dialogs: the text followed by a horizontal line in
 * LineColor. An enlargeable heading shows an arrow and toggles IsEnlarged when clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GupGui
{
    /// <summary>
    /// Each setter below repaints the control, so a change in colour, arrow or state shows at once.
    /// </summary>
    public class HeadingBarOld : Control
    {
        private Color m_LineColor = Color.DarkGray;
        private bool m_IsEnlargeAble;
        private bool m_IsEnlarged;

        public HeadingBarOld()
        {
            // Double-buffered custom painting. ResizeRedraw repaints the whole control on every
            // resize, so the line follows the new width.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Size = new Size(200, 20);
        }

        public Color LineColor
        {
            get { return m_LineColor; }
            set { m_LineColor = value; Invalidate(); }
        }

        public bool IsEnlargeAble
        {
            get { return m_IsEnlargeAble; }
            set { m_IsEnlargeAble = value; Invalidate(); }
        }

        public bool IsEnlarged
        {
            get { return m_IsEnlarged; }
            set { m_IsEnlarged = value; Invalidate(); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnClick(EventArgs e)
        {
            if (m_IsEnlargeAble)
            {
                // Going through the property repaints the arrow in its new direction before
                // base.OnClick raises Click.
                IsEnlarged = !m_IsEnlarged;
            }

            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = 0;
            int middle = Height / 2;
            if (m_IsEnlargeAble)
            {
                // Enlarged gives a triangle pointing down, 8 px wide; otherwise it points right.
                // With Height 20, middle is 10, so the down arrow spans (2,7), (10,7) and (6,12).
                Point[] arrow = m_IsEnlarged
                    ? new[] { new Point(2, middle - 3), new Point(10, middle - 3), new Point(6, middle + 2) }
                    : new[] { new Point(4, middle - 5), new Point(9, middle), new Point(4, middle + 5) };
                using (var brush = new SolidBrush(ForeColor))
                {
                    e.Graphics.FillPolygon(brush, arrow);
                }

                // The text then starts 14 px in, clear of the arrow, which reaches at most x = 10.
                x = 14;
            }

            using (var font = new Font(Font, FontStyle.Bold))
            {
                // Measured with the same bold font it is drawn with, so the text sits centred on
                // the middle line shared with the arrow and the rule.
                Size textSize = TextRenderer.MeasureText(e.Graphics, Text ?? string.Empty, font);
                TextRenderer.DrawText(e.Graphics, Text, font, new Point(x, middle - textSize.Height / 2), ForeColor);
                // The rule starts 4 px after the text.
                x += textSize.Width + 4;
            }

            // When the text fills the whole width, no line is drawn.
            if (x < Width)
            {
                using (var pen = new Pen(m_LineColor))
                {
                    e.Graphics.DrawLine(pen, x, middle, Width - 1, middle);
                }
            }
        }
    }
}
