/*
 * Message helpers of the dialogs: an exception as a message box, and a message shown as a
 * balloon at a control when there is one, else as a message box.
 */
using System;
using System.Windows.Forms;

namespace GupGui
{
    public static class GuiHelper
    {
        private static MessageBalloon s_LastBalloon;

        public static void ShowException(Exception ex)
        {
            MessageBox.Show(ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// With a visible anchor control the text appears for seconds as a balloon at it (the
        /// answer is then OK); otherwise as a message box with the given buttons and icon.
        /// </summary>
        public static DialogResult ShowMsgOrBalloon(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
            MessageBoxIcon icon, Control anchor, int seconds = 5, BalloonAlignment alignment = BalloonAlignment.BottomRight)
        {
            if (anchor == null || anchor.IsDisposed || !anchor.Visible)
            {
                return MessageBox.Show(owner, text, caption, buttons, icon);
            }

            if (s_LastBalloon != null)
            {
                s_LastBalloon.Dispose();
            }

            s_LastBalloon = new MessageBalloon(anchor)
            {
                Title = caption,
                Text = text,
                TitleIcon = icon == MessageBoxIcon.None ? TooltipIcon.None : TooltipIcon.Info,
                Align = alignment
            };
            s_LastBalloon.Show(0, seconds * 1000, 0);
            return DialogResult.OK;
        }
    }
}
