/*
 * DataGridView that shows a tree of rows. Every TreeGridNode is a grid row; the grid holds the
 * rows of the root nodes and of the children of expanded nodes. The TreeGridColumn's cells are
 * indented by level and carry the expand glyph, which a click toggles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GupGui
{
    /// <summary>
    /// The nodes are the rows themselves. A node's row is inserted only when it is a root, or when
    /// its parent is shown and expanded, and its subtree's rows follow it directly.
    /// </summary>
    public class TreeGridView : DataGridView
    {
        /// <summary>
        /// Pixels per tree level. The glyph slot, the click zone, the image position and the text
        /// indent are all derived from it.
        /// </summary>
        internal const int IndentWidth = 16;

        private readonly TreeGridNodeCollection m_Nodes;

        /// <summary>
        /// Raised before a node expands; setting Cancel leaves both the node and the rows
        /// unchanged.
        /// </summary>
        public event EventHandler<ExpandingEventArgs> NodeExpanding;

        public event EventHandler<ExpandedEventArgs> NodeExpanded;

        /// <summary>
        /// Raised before a node collapses; setting Cancel keeps the children's rows in place.
        /// </summary>
        public event EventHandler<CollapsingEventArgs> NodeCollapsing;

        public event EventHandler<CollapsedEventArgs> NodeCollapsed;

        public TreeGridView()
        {
            m_Nodes = new TreeGridNodeCollection(this, null);
            // No placeholder row for new entries: only the node collections insert rows.
            AllowUserToAddRows = false;
        }

        /// <summary>The root nodes.</summary>
        [Browsable(false)]
        public TreeGridNodeCollection Nodes => m_Nodes;

        [Browsable(false)]
        public TreeGridNode CurrentNode => CurrentRow as TreeGridNode;

        /// <summary>
        /// Only its first image is used, as the image of every node when the tree column has no
        /// DefaultNodeImage.
        /// </summary>
        public ImageList ImageList { get; set; }

        public bool ShowLines { get; set; }

        public TreeGridNode GetNodeForRow(int rowIndex)
        {
            // Gives null for an index out of range or for a row that is not a node.
            return rowIndex >= 0 && rowIndex < Rows.Count ? Rows[rowIndex] as TreeGridNode : null;
        }

        /// <summary>
        /// Index of the first TreeGridColumn, or -1 if there is none. It is searched again on every
        /// call, during painting and clicks as well.
        /// </summary>
        internal int TreeColumnIndex
        {
            get
            {
                foreach (DataGridViewColumn column in Columns)
                {
                    if (column is TreeGridColumn)
                    {
                        return column.Index;
                    }
                }

                return -1;
            }
        }

        /// <summary>Adds the node's row at rowIndex, and those of its shown children after it; returns the next free index.</summary>
        internal int ShowSubtree(TreeGridNode node, int rowIndex)
        {
            // The cells must exist and be indented before the row goes into the grid.
            node.PrepareCells(this);
            Rows.Insert(rowIndex, node);
            rowIndex++;
            // Children of a collapsed node stay out of the grid, but their own expanded flags are
            // kept for later.
            if (node.IsExpanded)
            {
                foreach (TreeGridNode child in node.Nodes)
                {
                    rowIndex = ShowSubtree(child, rowIndex);
                }
            }

            // Rows taken so far end at this index. Example: a node placed at row 3 with two shown
            // leaf children returns 6, where the next sibling goes.
            return rowIndex;
        }

        internal void HideSubtree(TreeGridNode node)
        {
            // Children go first, so all descendants leave the grid whether or not this node is
            // expanded.
            foreach (TreeGridNode child in node.Nodes)
            {
                HideSubtree(child);
            }

            // A node whose row is not in this grid is skipped, so hiding an already hidden subtree
            // does nothing.
            if (node.IsShown)
            {
                Rows.Remove(node);
            }
        }

        internal void ExpandNode(TreeGridNode node)
        {
            var expanding = new ExpandingEventArgs(node);
            NodeExpanding?.Invoke(this, expanding);
            if (expanding.Cancel)
            {
                return;
            }

            // The flag is set before the glyph is repainted, so the glyph shows the new state.
            node.SetExpanded(true);
            // A node that is not shown only records the flag; its children appear when its row is
            // later shown by ShowSubtree.
            if (node.IsShown)
            {
                // The children's rows start directly below the node, each subtree after the
                // previous one's last row.
                int rowIndex = node.Index + 1;
                foreach (TreeGridNode child in node.Nodes)
                {
                    rowIndex = ShowSubtree(child, rowIndex);
                }

                InvalidateRow(node.Index);
            }

            NodeExpanded?.Invoke(this, new ExpandedEventArgs(node));
        }

        internal void CollapseNode(TreeGridNode node)
        {
            var collapsing = new CollapsingEventArgs(node);
            NodeCollapsing?.Invoke(this, collapsing);
            if (collapsing.Cancel)
            {
                return;
            }

            // Children's rows are removed before the flag changes; the descendants keep their own
            // expanded flags.
            foreach (TreeGridNode child in node.Nodes)
            {
                HideSubtree(child);
            }

            node.SetExpanded(false);
            if (node.IsShown)
            {
                InvalidateRow(node.Index);
            }

            NodeCollapsed?.Invoke(this, new CollapsedEventArgs(node));
        }

        private Rectangle GlyphBounds(Rectangle cellBounds, TreeGridNode node)
        {
            // A 9 by 9 box inside the node's indent slot, 4 px from its left edge and centred
            // vertically. At level 1 it spans x = 20 to 29 within the cell.
            return new Rectangle(cellBounds.X + node.Level * IndentWidth + 4, cellBounds.Y + (cellBounds.Height - 9) / 2, 9, 9);
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            // Skips cells another handler has already painted, header cells and cells of other
            // columns.
            if (e.Handled || e.RowIndex < 0 || e.ColumnIndex != TreeColumnIndex)
            {
                return;
            }

            var node = GetNodeForRow(e.RowIndex);
            if (node == null)
            {
                return;
            }

            // Background, border and text are painted as usual, the text already indented by the
            // padding from PrepareCells; the glyph and image are then drawn on top.
            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
            // Only nodes with children get a glyph: a minus sign, turned into a plus by a vertical
            // stroke while collapsed.
            if (node.Nodes.Count > 0)
            {
                Rectangle glyph = GlyphBounds(e.CellBounds, node);
                e.Graphics.FillRectangle(SystemBrushes.Window, glyph);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, glyph);
                int middle = glyph.Y + glyph.Height / 2;
                e.Graphics.DrawLine(SystemPens.ControlText, glyph.X + 2, middle, glyph.Right - 2, middle);
                if (!node.IsExpanded)
                {
                    int center = glyph.X + glyph.Width / 2;
                    e.Graphics.DrawLine(SystemPens.ControlText, center, glyph.Y + 2, center, glyph.Bottom - 2);
                }
            }

            Image image = node.Image;
            if (image != null)
            {
                // The image sits in the slot after the glyph. At level 1 it starts at x = 34,
                // which the padding of (1+1)*16 + width + 4 keeps clear of the text.
                int x = e.CellBounds.X + (node.Level + 1) * IndentWidth + 2;
                e.Graphics.DrawImage(image, x, e.CellBounds.Y + (e.CellBounds.Height - image.Height) / 2, image.Width, image.Height);
            }

            // Marks the cell as painted so the grid does not paint it again over the glyph.
            e.Handled = true;
        }

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == TreeColumnIndex && e.Button == MouseButtons.Left)
            {
                var node = GetNodeForRow(e.RowIndex);
                // e.X is relative to the cell. The click zone is the node's whole indent slot,
                // e.g. x = 16 to 31 at level 1, which contains the glyph.
                int start = node == null ? 0 : node.Level * IndentWidth;
                if (node != null && node.Nodes.Count > 0 && e.X >= start && e.X < start + IndentWidth)
                {
                    if (node.IsExpanded)
                    {
                        node.Collapse();
                    }
                    else
                    {
                        node.Expand();
                    }

                    // The base handler is skipped, so a glyph click only toggles the node and is
                    // not also handled as a normal cell click.
                    return;
                }
            }

            base.OnCellMouseDown(e);
        }
    }

    /// <summary>First column of a TreeGridView: shows the tree.</summary>
    public class TreeGridColumn : DataGridViewTextBoxColumn
    {
        /// <summary>Image drawn before a node's text when the node has none of its own.</summary>
        public Image DefaultNodeImage { get; set; }

        public override object Clone()
        {
            var column = (TreeGridColumn)base.Clone();
            // Clone is what the grid uses to copy columns; without this line the copy would lose
            // the default image.
            column.DefaultNodeImage = DefaultNodeImage;
            return column;
        }
    }

    /// <summary>
    /// A grid row that also keeps its place in the tree: its parent, its children and whether it is
    /// expanded.
    /// </summary>
    public class TreeGridNode : DataGridViewRow
    {
        private readonly TreeGridNodeCollection m_Nodes;
        private bool m_IsExpanded;

        public TreeGridNode()
        {
            // A child collection has no grid of its own; it follows the grid its owner is attached
            // to.
            m_Nodes = new TreeGridNodeCollection(null, this);
        }

        public TreeGridNodeCollection Nodes => m_Nodes;

        public TreeGridNode Parent { get; internal set; }

        internal TreeGridView Grid { get; set; }

        /// <summary>
        /// Counted through the Parent chain: a root is level 0, its children level 1.
        /// </summary>
        public int Level => Parent == null ? 0 : Parent.Level + 1;

        public bool IsExpanded => m_IsExpanded;

        /// <summary>Image drawn before the text: the column's DefaultNodeImage, or the grid's first ImageList image.</summary>
        public Image Image
        {
            get
            {
                // Without a grid, or without a tree column, the column image is skipped and the
                // ImageList fallback is tried.
                int column = Grid == null ? -1 : Grid.TreeColumnIndex;
                var treeColumn = column < 0 ? null : Grid.Columns[column] as TreeGridColumn;
                if (treeColumn != null && treeColumn.DefaultNodeImage != null)
                {
                    return treeColumn.DefaultNodeImage;
                }

                return Grid != null && Grid.ImageList != null && Grid.ImageList.Images.Count > 0 ? Grid.ImageList.Images[0] : null;
            }
        }

        /// <summary>
        /// True only while the node's row is in its own grid; a node hidden by a collapse has Index
        /// -1.
        /// </summary>
        internal bool IsShown => Grid != null && DataGridView == Grid && Index >= 0;

        public void Expand()
        {
            // Before the node is in a grid only the flag changes and no events are raised;
            // ShowSubtree then shows the children when the node is placed.
            if (Grid == null)
            {
                m_IsExpanded = true;
                return;
            }

            Grid.ExpandNode(this);
        }

        public void Collapse()
        {
            if (Grid == null)
            {
                m_IsExpanded = false;
                return;
            }

            Grid.CollapseNode(this);
        }

        /// <summary>
        /// Sets the flag only; ExpandNode and CollapseNode move the rows around it.
        /// </summary>
        internal void SetExpanded(bool expanded)
        {
            m_IsExpanded = expanded;
        }

        /// <summary>Gives the node its cells for the grid's columns, with the tree cell indented by level.</summary>
        internal void PrepareCells(TreeGridView grid)
        {
            // Cells are created once from the grid's columns; a node that already has cells keeps
            // them.
            if (Cells.Count == 0)
            {
                CreateCells(grid);
            }

            int column = grid.TreeColumnIndex;
            if (column >= 0 && column < Cells.Count)
            {
                // The text is pushed past the glyph slots and, when there is an image, past the
                // image plus 4 px. Level 0 with a 16 px image gives 16 + 20 = 36.
                int indent = (Level + 1) * TreeGridView.IndentWidth + (Image == null ? 0 : Image.Width + 4);
                Cells[column].Style.Padding = new Padding(indent, 0, 0, 0);
            }
        }

        /// <summary>
        /// Gives the whole subtree the grid, or null, and prepares their cells, so nodes added
        /// before their parent was placed are ready when shown.
        /// </summary>
        internal void Attach(TreeGridView grid, TreeGridNode parent)
        {
            Grid = grid;
            Parent = parent;
            if (grid != null)
            {
                PrepareCells(grid);
            }

            foreach (TreeGridNode child in m_Nodes)
            {
                child.Attach(grid, this);
            }
        }
    }

    /// <summary>Child nodes of a node, or the root nodes of a grid.</summary>
    public class TreeGridNodeCollection : IEnumerable<TreeGridNode>
    {
        private readonly List<TreeGridNode> m_List = new List<TreeGridNode>();
        private readonly TreeGridView m_Grid;
        private readonly TreeGridNode m_Owner;

        internal TreeGridNodeCollection(TreeGridView grid, TreeGridNode owner)
        {
            m_Grid = grid;
            m_Owner = owner;
        }

        /// <summary>
        /// Root collections use the grid given at construction; child collections use the owner's
        /// current grid.
        /// </summary>
        private TreeGridView Grid => m_Owner != null ? m_Owner.Grid : m_Grid;

        public int Count => m_List.Count;

        public TreeGridNode this[int index] => m_List[index];

        public void Add(TreeGridNode node)
        {
            Insert(m_List.Count, node);
        }

        public void Insert(int index, TreeGridNode node)
        {
            // The list and the grid can disagree in between: the node is first listed and
            // attached, and gets a row only if its place is visible.
            m_List.Insert(index, node);
            TreeGridView grid = Grid;
            node.Attach(grid, m_Owner);
            // Without a grid, or under an owner that is hidden or collapsed, the node only joins
            // the list; its row comes when the owner is expanded.
            if (grid == null || (m_Owner != null && !(m_Owner.IsShown && m_Owner.IsExpanded)))
            {
                return;
            }

            int rowIndex;
            if (index > 0)
            {
                // The row goes after the previous sibling's last shown descendant. If that sibling
                // is at row 3, expanded, with its last child at row 5, the new node goes to row 6.
                rowIndex = LastShownRow(m_List[index - 1]) + 1;
            }
            else
            {
                // The first root goes to row 0; a first child goes directly below its owner.
                rowIndex = m_Owner == null ? 0 : m_Owner.Index + 1;
            }

            grid.ShowSubtree(node, rowIndex);
        }

        public void Clear()
        {
            TreeGridView grid = Grid;
            foreach (TreeGridNode node in m_List)
            {
                if (grid != null)
                {
                    // Each subtree's rows leave the grid before the list is emptied.
                    grid.HideSubtree(node);
                }

                // Parent is cleared, but Grid still points at the grid.
                node.Parent = null;
            }

            m_List.Clear();
        }

        private static int LastShownRow(TreeGridNode node)
        {
            // Follows the last child of each expanded node down to the deepest one that is shown;
            // otherwise it is the node's own row.
            if (node.IsExpanded && node.Nodes.Count > 0)
            {
                return LastShownRow(node.Nodes[node.Nodes.Count - 1]);
            }

            return node.Index;
        }

        public IEnumerator<TreeGridNode> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class TreeGridNodeEventArgs : EventArgs
    {
        public TreeGridNodeEventArgs(TreeGridNode node)
        {
            Node = node;
        }

        public TreeGridNode Node { get; }
    }

    public class TreeGridNodeCancelEventArgs : CancelEventArgs
    {
        public TreeGridNodeCancelEventArgs(TreeGridNode node)
        {
            Node = node;
        }

        public TreeGridNode Node { get; }
    }

    public class ExpandingEventArgs : TreeGridNodeCancelEventArgs
    {
        public ExpandingEventArgs(TreeGridNode node) : base(node)
        {
        }
    }

    public class ExpandedEventArgs : TreeGridNodeEventArgs
    {
        public ExpandedEventArgs(TreeGridNode node) : base(node)
        {
        }
    }

    public class CollapsingEventArgs : TreeGridNodeCancelEventArgs
    {
        public CollapsingEventArgs(TreeGridNode node) : base(node)
        {
        }
    }

    public class CollapsedEventArgs : TreeGridNodeEventArgs
    {
        public CollapsedEventArgs(TreeGridNode node) : base(node)
        {
        }
    }
}
