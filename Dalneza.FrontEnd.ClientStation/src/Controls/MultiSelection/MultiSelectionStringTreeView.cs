/*
 * A tree view that allows several nodes to be selected at once. It passes its select, expand,
 * collapse and mouse-down events to a MultiSelectionHelper, which keeps the list of selected
 * nodes. After the selection is changed through AddSelectedNode, ClearSelectedNodes or a completed
 * select, it raises SelectionChanged. Sibling order comes from a
 * MultiSelectionStringTreeNodeComparer, which is set as the node sorter when the view is
 * constructed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
	public class MultiSelectionStringTreeView : TreeView, IMultiSelectionTreeView
	{
		private readonly MultiSelectionHelper _helper;

		public MultiSelectionStringTreeView()
		{
			_helper = new MultiSelectionHelper(this);
			TreeViewNodeSorter = new MultiSelectionStringTreeNodeComparer();
		}

		public List<TreeNode> GetSelectedNodes()
		{
			return _helper.GetSelectedNodes();
		}

		public void AddSelectedNode(TreeNode node, bool clearExistingSelectedNodes)
		{
			_helper.AddSelectedNode(node, clearExistingSelectedNodes);
			// Subscribers always receive null event arguments, so handlers must read the new state
			// from GetSelectedNodes rather than from the arguments.
			OnSelectionChanged(null);
		}

		public void ClearSelectedNodes()
		{
			_helper.ClearSelectedNodes();
			OnSelectionChanged(null);
		}

		public event EventHandler<EventArgs> SelectionChanged;

		private void OnSelectionChanged(EventArgs e)
		{			
			SelectionChanged.SafeInvoke(this, e);
		}

		/// <summary>
		/// The helper sees the event before the base raises BeforeSelect, so the helper's decision
		/// is already in place when outside handlers run. It also gets the modifier keys held at
		/// that moment.
		/// </summary>
		protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{
			_helper.OnBeforeSelect(e, ModifierKeys);
			
			base.OnBeforeSelect(e);
		}
		
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			_helper.OnAfterSelect(e, ModifierKeys);
			OnSelectionChanged(null);

			base.OnAfterSelect(e);
		}

		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			_helper.OnBeforeExpand(e);

			base.OnBeforeExpand(e);
		}

		protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
		{
			_helper.OnBeforeCollapse(e);
			
			base.OnBeforeCollapse(e);
		}

		/// <summary>
		/// The base handler runs first here, the reverse of the select overrides, so the helper
		/// acts after the normal mouse-down processing.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			
			_helper.OnMouseDown(e);
		}
	}
}
