/*
 * Small modeless window showing the progress of a lengthy action that runs on the UI thread:
 * a text line and a progress bar. SetProgressValue updates both and lets the window repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GupGui
{
    public class ProgressDialog : Form
    {
        private readonly Label m_Text;
        private readonly ProgressBar m_Bar;

        /// <param name="title">window title</param>
        /// <param name="marquee">true: the bar only shows that work goes on, not how much is done</param>
        public ProgressDialog(string title, bool marquee)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 70);

            m_Text = new Label { Location = new Point(12, 10), Size = new Size(336, 20), AutoEllipsis = true };
            m_Bar = new ProgressBar
            {
                Location = new Point(12, 36),
                Size = new Size(336, 20),
                Style = marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous
            };
            Controls.Add(m_Text);
            Controls.Add(m_Bar);
        }

        /// <summary>
        /// Shows current of max done with the given text.
        /// </summary>
        public void SetProgressValue(int current, int max, string text)
        {
            m_Bar.Maximum = Math.Max(max, 1);
            m_Bar.Value = Math.Max(0, Math.Min(current, m_Bar.Maximum));
            m_Text.Text = text;
            Application.DoEvents();
        }

        public new void Show(IWin32Window owner)
        {
            if (owner is Form ownerForm && !ownerForm.IsDisposed)
            {
                StartPosition = FormStartPosition.Manual;
                Location = new Point(ownerForm.Left + (ownerForm.Width - Width) / 2, ownerForm.Top + (ownerForm.Height - Height) / 2);
            }

            base.Show(owner);
            Application.DoEvents();
        }
    }
}
