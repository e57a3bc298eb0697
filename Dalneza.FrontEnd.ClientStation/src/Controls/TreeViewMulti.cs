using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// DynamicTreeView where Ctrl+click adds nodes to a multi-selection. A plain selection starts
    /// a new multi-selection holding only that node. Node text is drawn in the colors
    /// <see cref="GetNodeColors"/> gives, and in the highlight colors while selected.
    /// </summary>
    public class TreeViewMulti : DynamicTreeView
    {
        private readonly List<DynamicTreeNode> _selectedNodes = new List<DynamicTreeNode>();

        public TreeViewMulti()
        {
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        /// <summary>
        /// The selected nodes, in the order they were selected.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<DynamicTreeNode> SelectedNodes
        {
            get { return _selectedNodes; }
        }

        /// <summary>
        /// Whether Ctrl+click may add the node to the selection; only asked while at least one
        /// node is selected.
        /// </summary>
        public virtual bool MayNodeBeMultiSelected(DynamicTreeNode node)
        {
            return true;
        }

        /// <summary>
        /// Colors for a node that is not selected; Color.Empty keeps the tree's own.
        /// </summary>
        public virtual void GetNodeColors(DynamicTreeNode node, out Color foreColor, out Color backColor)
        {
            foreColor = Color.Empty;
            backColor = Color.Empty;
        }

        public void AddToSelectedNodes(DynamicTreeNode node)
        {
            if (node == null || _selectedNodes.Contains(node))
                return;
            _selectedNodes.Add(node);
            Invalidate();
        }

        public void ClearSelectedNodes()
        {
            _selectedNodes.Clear();
            Invalidate();
        }

        /// <summary>
        /// Drops selected nodes that are no longer in this tree, e.g. after a rebuild.
        /// </summary>
        public void CleanUpSelectedNodes()
        {
            if (_selectedNodes.RemoveAll(node => node.TreeView != this) > 0)
                Invalidate();
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            var node = e.Node as DynamicTreeNode;
            if (node != null)
            {
                if ((ModifierKeys & Keys.Control) != Keys.Control || _selectedNodes.Count == 0 || !MayNodeBeMultiSelected(node))
                    _selectedNodes.Clear();
                AddToSelectedNodes(node);
            }
            base.OnAfterSelect(e);
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            if (e.Bounds.IsEmpty)
                return;

            var node = e.Node as DynamicTreeNode;
            Color foreColor, backColor;
            if (node != null && _selectedNodes.Contains(node))
            {
                foreColor = SystemColors.HighlightText;
                backColor = SystemColors.Highlight;
            }
            else
            {
                GetNodeColors(node, out foreColor, out backColor);
                if (foreColor.IsEmpty)
                    foreColor = e.Node.ForeColor.IsEmpty ? ForeColor : e.Node.ForeColor;
                if (backColor.IsEmpty)
                    backColor = e.Node.BackColor.IsEmpty ? BackColor : e.Node.BackColor;
            }

            using (var brush = new SolidBrush(backColor))
                e.Graphics.FillRectangle(brush, e.Bounds);
            TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont ?? Font, e.Bounds, foreColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            base.OnDrawNode(e);
        }
    }
}
