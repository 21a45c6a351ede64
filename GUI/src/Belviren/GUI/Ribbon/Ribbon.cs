/*
 * Ribbon bar: a tab strip at the top of a form. Each RibbonTab is a tab page holding a tool
 * strip with the elements of its panels, panel after panel, divided by separators.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Belviren.GUI.Ribbon
{
    /// <summary>
    /// Panel docked at the top whose whole area is a tab control; each tab added through Tabs
    /// becomes one of its pages, and the ribbon's own properties read or write that control.
    /// </summary>
    public class Ribbon : Panel
    {
        private readonly TabControl m_TabControl = new TabControl { Dock = DockStyle.Fill };
        private readonly RibbonProfessionalRenderer m_Renderer = new RibbonProfessionalRenderer();
        /// <summary>
        /// Holds only the last value given to Minimized; the visible effect is the height set in
        /// the same setter.
        /// </summary>
        private bool m_Minimized;

        public Ribbon()
        {
            Dock = DockStyle.Top;
            Height = 100;
            // AddTab runs once per Add and there is no change callback, so Clear only empties the
            // list while pages already added stay in the tab control.
            Tabs = new RibbonCollection<RibbonTab>(AddTab, null);
            OrbDropDown = new RibbonOrbDropDown();
            Controls.Add(m_TabControl);
        }

        public RibbonCollection<RibbonTab> Tabs { get; }

        /// <summary>The tab whose elements are shown.</summary>
        public RibbonTab ActiveTab
        {
            get
            {
                // Linear search by page; returns null when nothing is selected or when the
                // selected page belongs to no tab in Tabs.
                foreach (RibbonTab tab in Tabs)
                {
                    if (tab.Page == m_TabControl.SelectedTab)
                    {
                        return tab;
                    }
                }

                return null;
            }
            set
            {
                // Null and tabs whose page was never added through Tabs are ignored, so this
                // setter never adds a page.
                if (value != null && value.Page.Parent == m_TabControl)
                {
                    m_TabControl.SelectedTab = value.Page;
                }
            }
        }

        /// <summary>Draws the tabs' tool strips; its colour table holds the theme's colours.</summary>
        public ToolStripRenderer Renderer => m_Renderer;

        /// <summary>true: only the tab headers are shown.</summary>
        public bool Minimized
        {
            get { return m_Minimized; }
            set
            {
                m_Minimized = value;
                // Minimized keeps the header row plus 6 pixels, e.g. an item height of 20 gives
                // 26; un-minimizing always restores the fixed 100, not any height set in between.
                Height = value ? m_TabControl.ItemSize.Height + 6 : 100;
            }
        }

        public bool CaptionBarVisible { get; set; }

        public RibbonOrbDropDown OrbDropDown { get; }

        public Image OrbImage { get; set; }

        public RibbonOrbStyle OrbStyle { get; set; }

        public string OrbText { get; set; }

        public bool OrbVisible { get; set; }

        public Font RibbonTabFont
        {
            get { return m_TabControl.Font; }
            set { m_TabControl.Font = value; }
        }

        public Padding TabsMargin
        {
            get { return Padding; }
            // Only left and right are kept; top and bottom are forced to 0, while the getter
            // returns the whole Padding.
            set { Padding = new Padding(value.Left, 0, value.Right, 0); }
        }

        public RibbonTheme ThemeColor { get; set; }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                // Recolours only tabs already added; a tab added later gets the renderer's
                // RibbonBackground in AddTab, not this colour.
                foreach (RibbonTab tab in Tabs)
                {
                    tab.Page.BackColor = value;
                }
            }
        }

        private void AddTab(RibbonTab tab)
        {
            // All tabs share one renderer, so a change to its colour table affects every strip;
            // the page colour, though, is copied from the table once, at the time the tab is
            // added.
            tab.Strip.Renderer = m_Renderer;
            tab.Page.BackColor = m_Renderer.ColorTable.RibbonBackground;
            m_TabControl.TabPages.Add(tab.Page);
        }
    }

    /// <summary>
    /// Owns one tab page holding one tool strip; the ribbon shows the page, and Fill decides what
    /// the strip holds.
    /// </summary>
    public class RibbonTab : Component
    {
        public RibbonTab()
        {
            Strip = new ToolStrip
            {
                Dock = DockStyle.Fill,
                GripStyle = ToolStripGripStyle.Hidden,
                ImageScalingSize = new Size(32, 32),
                CanOverflow = true
            };
            Page = new TabPage();
            Page.Controls.Add(Strip);
            // The add callback subscribes Fill to each panel's Changed, so editing a panel's items
            // rebuilds this strip; the change callback rebuilds it after every Add or Clear of
            // panels.
            Panels = new RibbonCollection<RibbonPanel>(panel => panel.Changed += (s, e) => Fill(), Fill);
        }

        internal TabPage Page { get; }

        internal ToolStrip Strip { get; }

        public RibbonCollection<RibbonPanel> Panels { get; }

        public string Text
        {
            get { return Page.Text; }
            set { Page.Text = value; }
        }

        /// <summary>Puts the elements of all panels on the tool strip, panels divided by separators.</summary>
        internal void Fill()
        {
            // Rebuilds from scratch on every call; suspending layout lets the strip lay out once
            // after all items are in.
            Strip.SuspendLayout();
            Strip.Items.Clear();
            bool first = true;
            foreach (RibbonPanel panel in Panels)
            {
                if (!first)
                {
                    // A separator goes before every panel except the first, so three panels give
                    // two separators, even when a panel has no items.
                    Strip.Items.Add(new ToolStripSeparator());
                }

                first = false;
                foreach (RibbonItem item in panel.Items)
                {
                    if (item is RibbonButton button)
                    {
                        // A button last shown in a drop-down list is set back to its bar look:
                        // large image above the text.
                        button.InDropDown = false;
                        button.ShowImage();
                    }

                    Strip.Items.Add(item.ToolItem);
                }
            }

            Strip.ResumeLayout();
        }
    }

    /// <summary>Menu of the ribbon's application button.</summary>
    public class RibbonOrbDropDown : Control
    {
        public int BorderRoundness { get; set; }
    }
}
