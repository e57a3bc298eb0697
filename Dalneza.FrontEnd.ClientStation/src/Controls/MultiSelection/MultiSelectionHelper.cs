/*
 * Keeps a multi-node selection for a TreeView alongside the control's own single selection, and
 * marks each chosen node with the system highlight colors. The hosting tree view forwards its
 * mouse-down, before/after select and before expand/collapse events here, and AddSelectedNode and
 * ClearSelectedNodes change the list directly. Plain clicks replace the selection, Ctrl toggles a
 * node, and Shift adds a range measured from an anchor node. The colors are reset on the current
 * list before nodes leave it, then reapplied. Mouse-down timing marks a double click so that the
 * expand or collapse it would cause can be cancelled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
    internal class MultiSelectionHelper
    {
        #region Fields

        /// <summary>
        /// The live selection list, which GetSelectedNodes hands out as is rather than as a copy.
        /// </summary>
        private readonly List<TreeNode> _selectedNodes = null;
        /// <summary>
        /// Anchor for Shift ranges: set on any select made without Shift alone, and moved to the
        /// clicked node after each Shift select.
        /// </summary>
        private TreeNode _firstNode = null;
        /// <summary>
        /// Tick count of the last mouse-down. Expand or collapse events that are not cancelled
        /// reset it to 0, so the next click can never count as the second click of a pair.
        /// </summary>
        private long _mouseClickTimeTime = 0;
        /// <summary>
        /// Set by OnMouseDown and cleared by the next before-expand or before-collapse event, so it
        /// blocks at most one of them.
        /// </summary>
        private bool _isDoubleClick = false;
        private readonly TreeView _treeView;

        #endregion

        #region Public

        //=============================================================================================

        #region Constructor

        public MultiSelectionHelper(TreeView treeView)
        {
            _selectedNodes = new List<TreeNode>();
            _treeView = treeView;
        }

        #endregion

        public List<TreeNode> GetSelectedNodes()
        {
            return _selectedNodes;
        }

        public void AddSelectedNode(TreeNode node, bool clearExistingSelectedNodes)
        {
            // The colors are reset while the old nodes are still in the list, and painting happens
            // after the change. A null node together with the clear flag simply empties the
            // selection.
            _treeView.SelectedNode = null;
            RemovePaintFromNodes();
            if (clearExistingSelectedNodes)
            {
                _selectedNodes.Clear();
            }
            if (node != null)
            {
                _selectedNodes.Add(node);
            }
            PaintSelectedNodes();
        }

        public void RemoveSelectedNode(TreeNode node)
        {
            // No colors are changed here, so the removed node keeps whatever highlight it had.
            _selectedNodes.Remove(node);
        }

        public void ClearSelectedNodes()
        {
            _treeView.SelectedNode = null;
            RemovePaintFromNodes();
            _selectedNodes.Clear();
            PaintSelectedNodes();
        }



        //=============================================================================================


        public void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            // Only user-driven expansion (Action Expand) is cancelled after a double click.
            // Otherwise the click timer is reset.
            if (_isDoubleClick && e.Action == TreeViewAction.Expand)
            {
                e.Cancel = true;
            }
            else
            {
                _mouseClickTimeTime = 0;
            }
            _isDoubleClick = false;
        }

        public void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            if (_isDoubleClick && e.Action == TreeViewAction.Collapse)
            {
                e.Cancel = true;
            }
            else
            {
                _mouseClickTimeTime = 0;
            }
            _isDoubleClick = false;
        }

        public void OnMouseDown(MouseEventArgs e)
        {
            _treeView.SelectedNode = null;
            // DoubleClickTime is in milliseconds and each millisecond is 10,000 ticks. With 500
            // ms, a press within 5,000,000 ticks of the previous one counts as a double click.
            if (DateTime.Now.Ticks - _mouseClickTimeTime <= SystemInformation.DoubleClickTime * TimeSpan.TicksPerMillisecond)
            {
                _isDoubleClick = true;
            }
            else
            {
                _isDoubleClick = false;
            }
            _mouseClickTimeTime = DateTime.Now.Ticks;
            if (e.Button == MouseButtons.Right)
            {
                // GetNodeAt returns null on empty space. The list never contains null, so a right
                // click there clears the selection through AddSelectedNode(null, true).
                TreeNode clickedNode = _treeView.GetNodeAt(e.X, e.Y);
                if (!GetSelectedNodes().Contains(clickedNode))
                {
                    AddSelectedNode(clickedNode, true);
                }
            }
        }

        public void OnBeforeSelect(TreeViewCancelEventArgs e, Keys modifierKeys)
        {
            // These are exact comparisons, so Ctrl+Shift counts as neither Ctrl nor Shift and is
            // handled like a plain click.
            bool isCtrlKeyDown = (modifierKeys == Keys.Control);
            bool isShiftKeyDown = (modifierKeys == Keys.Shift);
            // A Ctrl click on a node that is already selected cancels the built-in select and
            // removes the node from the selection instead.
            if (isCtrlKeyDown && _selectedNodes.Contains(e.Node))
            {
                e.Cancel = true;
                RemovePaintFromNodes();
                _selectedNodes.Remove(e.Node);
                PaintSelectedNodes();
                return;
            }
            if (!isShiftKeyDown)
            {
                _firstNode = e.Node;
            }
        }

        public void OnAfterSelect(TreeViewEventArgs e, Keys modifierKeys)
        {
            // Clearing SelectedNode (as OnMouseDown does) selects nothing: Mono still raises
            // AfterSelect for it, with no node.
            if (e.Node == null)
                return;
            bool isCtrlKeyDown = (modifierKeys == Keys.Control);
            bool isShiftKeyDown = (modifierKeys == Keys.Shift);

            if (isCtrlKeyDown)
            {
                // A Ctrl select of a new node adds it. Selecting a node that is already listed
                // removes it, after its colors are reset.
                if (!_selectedNodes.Contains(e.Node))
                {
                    _selectedNodes.Add(e.Node);
                }
                else
                {
                    RemovePaintFromNodes();
                    _selectedNodes.Remove(e.Node);
                }
                PaintSelectedNodes();
                return;
            }

            if (isShiftKeyDown)
            {
                List<TreeNode> allMidNodes = new List<TreeNode>();
                // With no anchor yet, the range begins and ends at the clicked node.
                TreeNode startNode = _firstNode ?? e.Node;
                TreeNode endNode = e.Node;
                // The ancestor test is tried both ways, and the nodes are swapped if needed so
                // that startNode is the ancestor.
                bool isParent = IsParent(startNode, e.Node);
                if (!isParent)
                {
                    isParent = IsParent(endNode, startNode);
                    if (isParent)
                    {
                        TreeNode swap = startNode;
                        startNode = endNode;
                        endNode = swap;
                    }
                }
                if (isParent)
                {
                    // Walks up from endNode through startNode inclusive. A root startNode has a
                    // null Parent, so the loop then stops after the root.
                    for (TreeNode node = endNode; node != startNode.Parent; node = node.Parent)
                    {
                        if (!_selectedNodes.Contains(node))
                        {
                            allMidNodes.Add(node);
                        }
                    }
                }
                else
                {
                    // For siblings, the range follows Index order. For example, an anchor at index
                    // 5 and a click at index 2 are swapped and nodes 2, 3, 4 and 5 are added.
                    if ((startNode.Parent == null && endNode.Parent == null) ||
                        (startNode.Parent != null && startNode.Parent.Nodes.Contains(endNode)))
                    {
                        //Two items have the same parent node or the root item as parent node.
                        int startIndex = startNode.Index;
                        int endIndex = endNode.Index;
                        if (endIndex < startIndex)
                        {
                            TreeNode swap = startNode;
                            startNode = endNode;
                            endNode = swap;
                            startIndex = startNode.Index;
                            endIndex = endNode.Index;
                        }
                        TreeNode node = startNode;
                        while (startIndex <= endIndex)
                        {
                            if (!_selectedNodes.Contains(node))
                            {
                                allMidNodes.Add(node);
                            }
                            node = node.NextNode;
                            startIndex++;
                        }
                    }
                    else
                    {
                        // For unrelated nodes only the two endpoints are added, not the nodes
                        // between them.
                        if (!_selectedNodes.Contains(startNode))
                        {
                            allMidNodes.Add(startNode);
                        }
                        if (!_selectedNodes.Contains(endNode))
                        {
                            allMidNodes.Add(endNode);
                        }
                    }
                }
                // The range extends the existing selection, and nodes already listed were skipped
                // above so nothing is added twice.
                _selectedNodes.AddRange(allMidNodes);
                PaintSelectedNodes();
                _firstNode = e.Node;
                return;
            }

            // A select with no Ctrl or Shift replaces the whole selection with the clicked node.
            if (_selectedNodes != null && _selectedNodes.Count > 0)
            {
                RemovePaintFromNodes();
                _selectedNodes.Clear();
            }

            if (_selectedNodes != null)
            {
                _selectedNodes.Add(e.Node);
            }
            PaintSelectedNodes();
        }

        #endregion

        #region Private

        /// <summary>
        /// True when both arguments are the same node, or when parentNode appears anywhere up the
        /// Parent chain of childNode before it reaches null.
        /// </summary>
        private static bool IsParent(TreeNode parentNode, TreeNode childNode)
        {
            if (parentNode == childNode)
            {
                return true;
            }
            TreeNode parent = childNode;
            bool isParent = false;
            while (!isParent && parent != null)
            {
                parent = parent.Parent;
                isParent = (parent == parentNode);
            }
            return isParent;
        }

        private void PaintSelectedNodes()
        {
            foreach (TreeNode node in _selectedNodes)
            {
                node.BackColor = SystemColors.Highlight;
                IMultiSelectionItem multiSelItem = node as IMultiSelectionItem;
                // Items that implement IMultiSelectionItem with Enabled false keep their own
                // ForeColor and get only the highlight background.
                if (multiSelItem == null || multiSelItem.Enabled)
                {
                    node.ForeColor = SystemColors.HighlightText;
                }
            }
        }

        private void RemovePaintFromNodes()
        {
            if (_selectedNodes.Count == 0)
            {
                return;
            }
            // The restore colors come from the first node's tree. If that node is no longer in a
            // tree, no node in the list is recolored.
            TreeNode anyNode = _selectedNodes[0];
            if (anyNode.TreeView != null)
            {
                Color col = anyNode.TreeView.BackColor;
                Color col2 = anyNode.TreeView.ForeColor;
                foreach (TreeNode node in _selectedNodes)
                {
                    node.BackColor = col;
                    IMultiSelectionItem multiSelItem = node as IMultiSelectionItem;
                    if (multiSelItem == null || multiSelItem.Enabled)
                    {
                        node.ForeColor = col2;
                    }
                }
            }
        }


        #endregion
    }
}
