using System;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
    /// <summary>
    /// Implementation of the IMultiSelectionTreeView interface.
    /// </summary>
    public class MultiSelectionInstrumentTreeView : DynamicTreeView, IMultiSelectionTreeView
    {
        /// <summary>
        /// Holds the selection list. The base SelectedNode is kept null and is not the selection.
        /// </summary>
        private readonly MultiSelectionHelper _helper;

        #region Implementation of the IMultiSelectionTreeView interface

        /// <summary>
        /// Constructor.
        /// </summary>
        public MultiSelectionInstrumentTreeView()
        {
            _helper = new MultiSelectionHelper(this);
        }

        /// <summary>
        /// Gets a list of the selected nodes.
        /// </summary>
        /// <returns>A list of the selected nodes.</returns>
        public System.Collections.Generic.List<TreeNode> GetSelectedNodes()
        {
            return _helper.GetSelectedNodes();
        }

        /// <summary>
        /// Adds a selected node.
        /// </summary>
        /// <param name="node">The node to add to the list of the selected nodes.</param>
        /// <param name="clearExistingSelectedNodes">A flag indicating whether to clear the existing selected nodes list and
        /// to replace it with the 'node' param.</param>
        public void AddSelectedNode(TreeNode node, bool clearExistingSelectedNodes)
        {
            _helper.AddSelectedNode(node, clearExistingSelectedNodes);
            // Raised after every call, even when the selection did not change. The event arguments
            // are null.
            OnSelectionChanged(null);
        }

        /// <summary>
        /// Clears the selected nodes.
        /// </summary>
        public void ClearSelectedNodes()
        {
            _helper.ClearSelectedNodes();
            OnSelectionChanged(null);
        }

        /// <summary>
        /// Occurs when the selection changes.
        /// </summary>
        public event EventHandler<EventArgs> SelectionChanged;

        private void OnSelectionChanged(EventArgs e)
        {
            SelectionChanged.SafeInvoke(this, e);
        }

        #endregion

        #region TreeView methods

        /// <summary>
        /// Executed before a tree node selection occurs.
        /// </summary>
        /// <param name="e">TreeViewCancelEventArgs class instance.</param>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // The helper runs first, so a Cancel it sets is already visible to BeforeSelect
            // handlers. ModifierKeys is the keyboard state when this runs.
            _helper.OnBeforeSelect(e, ModifierKeys);
            base.OnBeforeSelect(e);
        }

        /// <summary>
        /// Executed after a tree node selection occurs.
        /// </summary>
        /// <param name="e">TreeViewEventArgs class instance.</param>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            // The list is updated before SelectionChanged and AfterSelect are raised, so handlers
            // see the new selection.
            _helper.OnAfterSelect(e, ModifierKeys);
            OnSelectionChanged(null);
            base.OnAfterSelect(e);
        }

        /// <summary>
        /// Executed before a tree node is expanded.
        /// </summary>
        /// <param name="e">TreeViewCancelEventArgs class instance.</param>
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            // Runs before base so handlers see an expansion already cancelled by a double click.
            _helper.OnBeforeExpand(e);
            base.OnBeforeExpand(e);
        }

        /// <summary>
        /// Executed before a tree node is collapsed.
        /// </summary>
        /// <param name="e">TreeViewCancelEventArgs class instance.</param>
        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            _helper.OnBeforeCollapse(e);
            base.OnBeforeCollapse(e);
        }

        /// <summary>
        /// Executed on MouseDown mouse events.
        /// </summary>
        /// <param name="e">MouseEventArgs class instance.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Base goes first, so MouseDown handlers run before the double-click timing and the
            // right-click selection are updated.
            base.OnMouseDown(e);
            _helper.OnMouseDown(e);
        }

        #endregion
    }
}
