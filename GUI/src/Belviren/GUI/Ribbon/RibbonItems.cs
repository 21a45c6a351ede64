/*
 * Elements of the ribbon bar. Each element stands on screen as a tool strip item: buttons and
 * check boxes as menu items of the tab's tool strip (a button with drop-down items opens them),
 * the combo box as a tool strip combo box listing the texts of its drop-down buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Belviren.GUI.Ribbon
{
    /// <summary>
    /// Base of every element: Text and Enabled are kept here and pushed at once to the tool strip
    /// item each subclass supplies.
    /// </summary>
    public abstract class RibbonItem : Component
    {
        /// <summary>
        /// Starts empty and never holds null, so Text never returns null.
        /// </summary>
        private string m_Text = string.Empty;
        private bool m_Enabled = true;

        /// <summary>The tool strip item showing this element.</summary>
        internal abstract ToolStripItem ToolItem { get; }

        public virtual string Text
        {
            get { return m_Text; }
            set
            {
                // Null becomes the empty string before being stored and shown.
                m_Text = value ?? string.Empty;
                ToolItem.Text = m_Text;
            }
        }

        public virtual bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                ToolItem.Enabled = value;
            }
        }

        public object Tag { get; set; }
    }

    public class RibbonItemEventArgs : EventArgs
    {
        public RibbonItemEventArgs(RibbonItem item)
        {
            Item = item;
        }

        public RibbonItem Item { get; }
    }

    /// <summary>Ordered ribbon parts; tells its owner of each part added and of each change.</summary>
    public class RibbonCollection<T> : IEnumerable<T>
    {
        /// <summary>
        /// Insertion order is kept and nothing checks for duplicates, so one part added twice is
        /// listed and reported twice.
        /// </summary>
        private readonly List<T> m_Items = new List<T>();
        private readonly Action<T> m_OnAdd;
        private readonly Action m_OnChange;

        /// <summary>
        /// The owner passes the callbacks; either may be null, and both calls below use ?. for that
        /// reason.
        /// </summary>
        internal RibbonCollection(Action<T> onAdd, Action onChange)
        {
            m_OnAdd = onAdd;
            m_OnChange = onChange;
        }

        public int Count => m_Items.Count;

        /// <summary>
        /// Throws ArgumentOutOfRangeException outside 0 to Count - 1, as List does.
        /// </summary>
        public T this[int index] => m_Items[index];

        public void Add(T item)
        {
            // The item is stored before either callback runs, so a change handler such as Fill
            // already enumerates the new item.
            m_Items.Add(item);
            m_OnAdd?.Invoke(item);
            m_OnChange?.Invoke();
        }

        public void Clear()
        {
            // Only the change callback runs; subscriptions made by the add callback for removed
            // items stay attached.
            m_Items.Clear();
            m_OnChange?.Invoke();
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates the live list; adding while enumerating makes List's enumerator throw
            // InvalidOperationException.
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Shown as one menu item; with drop-down items it opens them, otherwise a click raises Click.
    /// </summary>
    public class RibbonButton : RibbonItem
    {
        private readonly ToolStripMenuItem m_Item = new ToolStripMenuItem();
        private Image m_Image;
        private Image m_SmallImage;

        public event EventHandler Click;

        public RibbonButton()
        {
            // No add callback; each Add or Clear rebuilds the menu's drop-down from the whole
            // list.
            DropDownItems = new RibbonCollection<RibbonItem>(null, FillDropDown);
            m_Item.TextImageRelation = TextImageRelation.ImageAboveText;
            m_Item.ImageScaling = ToolStripItemImageScaling.None;
            m_Item.Click += (s, e) =>
            {
                // Click is raised only by a button without drop-down items, and its sender is this
                // RibbonButton, not the menu item.
                if (DropDownItems.Count == 0)
                {
                    Click?.Invoke(this, e);
                }
            };
        }

        internal override ToolStripItem ToolItem => m_Item;

        public RibbonCollection<RibbonItem> DropDownItems { get; }

        public RibbonArrowDirection DropDownArrowDirection { get; set; }

        public RibbonElementSizeMode MinSizeMode { get; set; }

        public RibbonButtonStyle Style { get; set; }

        /// <summary>Image of the button in the bar.</summary>
        public Image Image
        {
            get { return m_Image; }
            set
            {
                m_Image = value;
                ShowImage();
            }
        }

        /// <summary>Image of the button in a drop-down list.</summary>
        public Image SmallImage
        {
            get { return m_SmallImage; }
            set
            {
                m_SmallImage = value;
                ShowImage();
            }
        }

        /// <summary>true while the button stands in another button's drop-down list.</summary>
        internal bool InDropDown { get; set; }

        internal void ShowImage()
        {
            // In a list the small image is preferred and the large one is the fallback, on the bar
            // the other way round; with only Image set, both places show Image.
            m_Item.Image = InDropDown ? (m_SmallImage ?? m_Image) : (m_Image ?? m_SmallImage);
            m_Item.TextImageRelation = InDropDown ? TextImageRelation.ImageBeforeText : TextImageRelation.ImageAboveText;
        }

        private void FillDropDown()
        {
            m_Item.DropDownItems.Clear();
            foreach (RibbonItem item in DropDownItems)
            {
                if (item is RibbonButton button)
                {
                    // Buttons in this list switch to the small look; RibbonTab.Fill switches them
                    // back when they return to a bar.
                    button.InDropDown = true;
                    button.ShowImage();
                }

                m_Item.DropDownItems.Add(item.ToolItem);
            }
        }
    }

    public class RibbonCheckBox : RibbonItem
    {
        /// <summary>
        /// CheckOnClick lets the menu item toggle Checked itself on each click.
        /// </summary>
        private readonly ToolStripMenuItem m_Item = new ToolStripMenuItem { CheckOnClick = true };

        /// <summary>Raised when the user checks or unchecks the box; the sender is this element.</summary>
        public event EventHandler CheckBoxCheckChanged;

        public RibbonCheckBox()
        {
            // Tied to Click, so only user clicks raise it; setting Checked in code raises nothing.
            m_Item.Click += (s, e) => CheckBoxCheckChanged?.Invoke(this, e);
        }

        internal override ToolStripItem ToolItem => m_Item;

        public bool Checked
        {
            get { return m_Item.Checked; }
            set { m_Item.Checked = value; }
        }
    }

    public class RibbonSeparator : RibbonItem
    {
        private readonly ToolStripSeparator m_Item = new ToolStripSeparator();

        internal override ToolStripItem ToolItem => m_Item;
    }

    /// <summary>Group of buttons shown in a drop-down list.</summary>
    public class RibbonButtonList : RibbonItem
    {
        /// <summary>
        /// A hidden separator: it takes a slot in the strip but shows nothing, and the properties
        /// below are only stored.
        /// </summary>
        private readonly ToolStripSeparator m_Item = new ToolStripSeparator { Visible = false };

        internal override ToolStripItem ToolItem => m_Item;

        public RibbonElementSizeMode ButtonsSizeMode { get; set; }

        public bool FlowToBottom { get; set; }

        public Size ItemsSizeInDropwDownMode { get; set; }
    }

    /// <summary>Selection among the texts of its drop-down buttons.</summary>
    public class RibbonComboBox : RibbonItem
    {
        private readonly ToolStripComboBox m_Item = new ToolStripComboBox();
        /// <summary>
        /// Runs parallel to the combo box's entries, index for index, so entry i stands for
        /// m_Shown[i].
        /// </summary>
        private readonly List<RibbonItem> m_Shown = new List<RibbonItem>();
        private RibbonItem m_SelectedItem;
        /// <summary>
        /// True while code changes the entries or the selection, so only the user's picks raise
        /// DropDownItemClicked.
        /// </summary>
        private bool m_Selecting;

        public delegate void RibbonItemEventHandler(object sender, RibbonItemEventArgs e);

        /// <summary>Raised when the user picks an entry.</summary>
        public event RibbonItemEventHandler DropDownItemClicked;

        public RibbonComboBox()
        {
            DropDownItems = new RibbonCollection<RibbonItem>(null, FillList);
            // DropDownList style: the user can only pick listed entries, not type text.
            AllowTextEdit = false;
            m_Item.SelectedIndexChanged += (s, e) =>
            {
                // Index -1 comes from clearing the list or a failed Select and stands for no
                // entry.
                if (m_Selecting || m_Item.SelectedIndex < 0)
                {
                    return;
                }

                // Mapping by index holds only because FillList fills m_Shown and the entries
                // together.
                m_SelectedItem = m_Shown[m_Item.SelectedIndex];
                DropDownItemClicked?.Invoke(this, new RibbonItemEventArgs(m_SelectedItem));
            };
        }

        internal override ToolStripItem ToolItem => m_Item;

        public RibbonCollection<RibbonItem> DropDownItems { get; }

        public bool AllowTextEdit
        {
            get { return m_Item.DropDownStyle != ComboBoxStyle.DropDownList; }
            set { m_Item.DropDownStyle = value ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList; }
        }

        public int TextBoxWidth
        {
            get { return m_Item.Width; }
            set { m_Item.Size = new Size(value, m_Item.Height); }
        }

        /// <summary>Text of the selected entry.</summary>
        public string TextBoxText
        {
            // With a selected element its text is returned; otherwise whatever the box shows.
            get { return m_SelectedItem == null ? m_Item.Text : m_SelectedItem.Text; }
            set { Select(value); }
        }

        /// <summary>Selected entry; an element with the text of an entry selects that entry.</summary>
        public RibbonItem SelectedItem
        {
            get { return m_SelectedItem; }
            set
            {
                // The element is stored even when it is not listed; Select then picks the first
                // entry with the same text, or clears the selection when none matches.
                m_SelectedItem = value;
                Select(value == null ? null : value.Text);
            }
        }

        private void Select(string text)
        {
            m_Selecting = true;
            // Matches by text, so among equal texts the first wins; null matches nothing, since
            // element texts are never null, and clears the selection.
            int index = m_Shown.FindIndex(i => i.Text == text);
            m_Item.SelectedIndex = index;
            if (index < 0 && AllowTextEdit)
            {
                // Only an editable box can show text that is not an entry, so with AllowTextEdit
                // false a missed match leaves it blank.
                m_Item.Text = text ?? string.Empty;
            }

            m_Selecting = false;
        }

        private void FillList()
        {
            m_Selecting = true;
            m_Item.Items.Clear();
            m_Shown.Clear();
            foreach (RibbonItem item in DropDownItems)
            {
                // Only buttons become entries; other kinds stay in DropDownItems but are not
                // listed.
                if (item is RibbonButton)
                {
                    m_Shown.Add(item);
                    m_Item.Items.Add(item.Text);
                }
            }

            m_Selecting = false;
            // Reselects the stored element after the rebuild; Select sets m_Selecting itself, so
            // this raises no event.
            if (m_SelectedItem != null)
            {
                Select(m_SelectedItem.Text);
            }
        }
    }

    /// <summary>Titled group of elements on a tab.</summary>
    public class RibbonPanel : Component
    {
        public RibbonPanel()
        {
            // Every Add or Clear of items raises Changed, which the owning tab uses to rebuild its
            // strip.
            Items = new RibbonCollection<RibbonItem>(null, OnChanged);
        }

        internal event EventHandler Changed;

        public RibbonCollection<RibbonItem> Items { get; }

        public string Text { get; set; }

        public bool ButtonMoreVisible { get; set; }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
