/*
 * Base form for panes created as child windows (see CreateParams) of either a raw handle or an
 * ExtraPaneInjected host. It records the DPI its window was created at and keeps the host height
 * unscaled in ParentHeight. ApplyDpiChange rescales its layout and leaf-control fonts, and it
 * moves the current DPI that later host heights are scaled by.
 */
using System;
using System.Windows.Forms;
using Belviren.Tools;
using System.Drawing;
using Belviren.Tools.Logging;

namespace Belviren.OutlookCommon.TXPanel
{
    public class PaneForm : Form
    {
        // Renvoie un int qui indique le nombre de PaneForm actives (pour test d'utilisation) .
        public static readonly CounterLogging PaneFormLogger = new CounterLogging("PaneForm:");

        /// <summary>
        /// When set, this host's Handle is used as parent in preference to m_hParent, and the
        /// ParentHeight setter resizes it.
        /// </summary>
        private ExtraPaneInjected m_oExtraPaneInjected;
        private IntPtr m_hParent;
        private int m_iDpiReference;
        private int m_iDpiCurrent;
        private int m_iParentHeight;

        protected PaneForm()
        {
            PaneFormLogger.Counter++;
            // A child window starts at its parent's top left (Mono cascades a default location).
            StartPosition = FormStartPosition.Manual;
            m_oExtraPaneInjected = null;
            m_hParent = IntPtr.Zero;
            // Reading Handle creates the window here, while both parent fields are still empty, so
            // the reference DPI is that of the unparented window.
            m_iDpiReference = GupDpiAPI.GetDpiForWindow(Handle);
            m_iDpiCurrent = m_iDpiReference;
            ParentHeight = 50;
            FormClosed += (a, e) => { PaneFormLogger.Counter--; };
        }

        public void SetParent(IntPtr hParent)
        {
            m_hParent = hParent;
        }

        public void SetParent(ExtraPaneInjected wndParent)
        {
            m_oExtraPaneInjected = wndParent;
        }

        private IntPtr GetParent()
        {
            if (m_oExtraPaneInjected == null)
                return m_hParent;
            else
                return m_oExtraPaneInjected.Handle;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams oCreateParams = base.CreateParams;
                oCreateParams.Parent = GetParent();
                oCreateParams.Style = 0x46000000;       // WS_CHILD | WS_CLIPSIBLINGS | WS_CLIPCHILDREN
                return oCreateParams;
            }
        }

        public int ParentHeight
        {
            get
            {
                return m_iParentHeight;
            }
            // Stores the unscaled value. The host is resized only if it is already assigned, so
            // the constructor's 50 is merely stored, and SetParent(ExtraPaneInjected) itself
            // resizes nothing.
            set
            {
                m_iParentHeight = value;
                if (m_oExtraPaneInjected != null)
                {
                    m_oExtraPaneInjected.Height = GetScaledParentHeight();
                }
            }
        }

        internal int GetScaledParentHeight()
        {
            return ScaleToCurrentDpi(ParentHeight);
        }

        internal int ScaleToCurrentDpi(int _ParentHeight)
        {
            // Example: height 50, reference 96, current 144 gives 50 * 144 / 96 = 75; integer
            // division truncates.
            return (_ParentHeight * m_iDpiCurrent) / m_iDpiReference;
        }

        internal void ApplyDpiChange(int newDpi)
        {
            if ((m_iDpiReference > 0) && (newDpi > 0))
            {
                // The ratio is taken against the current DPI, so successive changes chain: 96 to
                // 144 scales by 1.5, then 144 back to 96 by about 0.667.
                float fSizeRatio = (float)newDpi / m_iDpiCurrent;
                Scale(new SizeF(fSizeRatio, fSizeRatio));
                ScaleControlFonts(Controls, fSizeRatio);
                m_iDpiCurrent = newDpi;
            }
        }

        private void ScaleControlFonts(Control.ControlCollection controls, float fSizeRatio)
        {
            // Controls with children are recursed into and keep their own Font; only leaf controls
            // get a new Font at the scaled size.
            foreach (Control ctrl in controls)
            {
                if (ctrl.HasChildren)
                    ScaleControlFonts(ctrl.Controls, fSizeRatio);
                else
                    ctrl.Font = new Font(ctrl.Font.FontFamily.Name, ctrl.Font.Size * fSizeRatio, ctrl.Font.Style);
            }
        }
    }
}
