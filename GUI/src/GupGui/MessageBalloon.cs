/*
 * Balloon tip pointing at a control (or, with UseAbsolutePositioning, at the bottom of the
 * control's window), with a title, an icon and a text. Built on the WinForms balloon ToolTip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GupGui
{
    public class MessageBalloon : IDisposable
    {
        private readonly Control m_Parent;
        private ToolTip m_ToolTip;
        private Timer m_DelayTimer;

        public MessageBalloon(Control parent)
        {
            m_Parent = parent;
            Align = BalloonAlignment.BottomRight;
        }

        /// <summary>true: the stem points at the middle of the control's edge instead of its aligned corner</summary>
        public bool CenterStem { get; set; }

        public TooltipIcon TitleIcon { get; set; }

        public BalloonAlignment Align { get; set; }

        /// <summary>true: placed at the bottom of the control's window instead of the control</summary>
        public bool UseAbsolutePositioning { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Shows the balloon after initialDelay ms for duration ms, offset pixels further down.
        /// </summary>
        public void Show(int initialDelay, int duration, int offset)
        {
            CancelPending();
            if (m_Parent == null || m_Parent.IsDisposed)
            {
                return;
            }

            if (initialDelay <= 0)
            {
                ShowNow(duration, offset);
                return;
            }

            m_DelayTimer = new Timer { Interval = initialDelay };
            m_DelayTimer.Tick += (s, e) =>
            {
                CancelPending();
                ShowNow(duration, offset);
            };
            m_DelayTimer.Start();
        }

        private void ShowNow(int duration, int offset)
        {
            Control target = UseAbsolutePositioning ? (m_Parent.FindForm() ?? m_Parent) : m_Parent;
            if (target.IsDisposed || !target.IsHandleCreated)
            {
                return;
            }

            Size size = UseAbsolutePositioning && target is Form form ? form.ClientSize : target.Size;
            int x;
            switch (Align)
            {
                case BalloonAlignment.BottomLeft:
                    x = CenterStem ? size.Width / 4 : 0;
                    break;
                case BalloonAlignment.BottomCenter:
                    x = size.Width / 2;
                    break;
                default:
                    x = CenterStem ? size.Width * 3 / 4 : size.Width;
                    break;
            }

            if (m_ToolTip == null)
            {
                m_ToolTip = new ToolTip { IsBalloon = true };
            }

            m_ToolTip.ToolTipTitle = Title ?? string.Empty;
            m_ToolTip.ToolTipIcon = TitleIcon == TooltipIcon.Info ? ToolTipIcon.Info : ToolTipIcon.None;
            m_ToolTip.Show(string.IsNullOrEmpty(Text) ? " " : Text, target, x, size.Height + offset, Math.Max(duration, 1));
        }

        private void CancelPending()
        {
            if (m_DelayTimer != null)
            {
                m_DelayTimer.Stop();
                m_DelayTimer.Dispose();
                m_DelayTimer = null;
            }
        }

        public void Dispose()
        {
            CancelPending();
            if (m_ToolTip != null)
            {
                m_ToolTip.Dispose();
                m_ToolTip = null;
            }
        }
    }
}
