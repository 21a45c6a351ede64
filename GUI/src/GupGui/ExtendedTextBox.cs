/*
 * Text box with a cue text: while it is empty and has no focus it shows InfoText in grey, and
 * Text then equals InfoText. TextboxTextChanged and TextboxKeyDown report the user's changes
 * and keys; switching the cue text in and out raises nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GupGui
{
    public class ExtendedTextBox : TextBox
    {
        private string m_InfoText = string.Empty;
        /// <summary>
        /// True while Text holds the cue text rather than the user's text.
        /// </summary>
        private bool m_ShowsInfo;
        /// <summary>
        /// Set around the code's own changes to Text so they do not raise TextboxTextChanged.
        /// </summary>
        private bool m_Switching;
        /// <summary>
        /// The colour captured at construction; HideInfo restores this one, not any ForeColor set
        /// later.
        /// </summary>
        private Color m_TextColor;

        public event EventHandler TextboxTextChanged;

        public event KeyEventHandler TextboxKeyDown;

        public ExtendedTextBox()
        {
            m_TextColor = ForeColor;
        }

        public string InfoText
        {
            get { return m_InfoText; }
            set
            {
                m_InfoText = value ?? string.Empty;
                // Redraws the cue when it is already shown, to switch to the new text, or when the
                // box is empty and unfocused.
                if (m_ShowsInfo || (!Focused && string.IsNullOrEmpty(Text)))
                {
                    ShowInfo();
                }
            }
        }

        private void ShowInfo()
        {
            // With an empty cue text nothing is shown and the box stays empty.
            if (string.IsNullOrEmpty(m_InfoText))
            {
                return;
            }

            m_Switching = true;
            m_ShowsInfo = true;
            base.ForeColor = SystemColors.GrayText;
            Text = m_InfoText;
            m_Switching = false;
        }

        private void HideInfo()
        {
            if (!m_ShowsInfo)
            {
                return;
            }

            m_Switching = true;
            m_ShowsInfo = false;
            base.ForeColor = m_TextColor;
            Text = string.Empty;
            m_Switching = false;
        }

        protected override void OnEnter(EventArgs e)
        {
            // The cue goes before base.OnEnter, so Enter handlers already see an empty box.
            HideInfo();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            // Runs after base.OnLeave: an empty box gets its cue back once focus has gone.
            if (string.IsNullOrEmpty(Text))
            {
                ShowInfo();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The plain TextChanged event still fires during a cue switch; only TextboxTextChanged
            // is held back.
            if (!m_Switching && TextboxTextChanged != null)
            {
                TextboxTextChanged(this, e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Raised after the base handling, for every key that reaches the box.
            if (TextboxKeyDown != null)
            {
                TextboxKeyDown(this, e);
            }
        }
    }
}
