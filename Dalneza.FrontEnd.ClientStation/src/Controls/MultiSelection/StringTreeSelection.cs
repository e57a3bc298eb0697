/*
 * A selection control that shows a text-filtered tree of string items. Initialize builds
 * _originalTree, the full tree, from one nested item; a selector control also copies it into
 * _currentTree. AddItems copies matching nodes and their ancestors from the original into the
 * current tree, and RemoveItems deletes nodes from the current tree and prunes branches left
 * empty. Each change calls BuildTree, which filters a clone of the current tree into the view;
 * ApplyExpandLevel and HandleFocus then pick the node to select. _focusId carries the node to
 * focus from one step to the next, and it is only kept once Initialized is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
	public class StringTreeSelection : TreeSelectionBase
	{
		private static ResourceHandler Resources => ClientStation.Resources;
		private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
		protected MultiSelectionStringTreeNode OriginalTree
		{
			get { return _originalTree; }
			set { _originalTree = value; }
		}

		protected MultiSelectionStringTreeNode CurrentTree
		{
			get { return _currentTree; }
			set { _currentTree = value; }
		}

		
		
		/// <summary>
		/// Both roots are unnamed containers whose direct children are the top-level items.
		/// AddNodesToTree treats a parent with a null Id as this root.
		/// </summary>
		private MultiSelectionStringTreeNode _originalTree = new MultiSelectionStringTreeNode();
		private MultiSelectionStringTreeNode _currentTree = new MultiSelectionStringTreeNode();

		/// <summary>
		/// Id of the node HandleFocus should select on the next rebuild. SetFocusId writes it and
		/// HandleFocus reads it.
		/// </summary>
		private string _focusId = string.Empty;

		public StringTreeSelection()
		{
			TreeView = new MultiSelectionStringTreeView
			{
				Dock = DockStyle.Fill,
				HideSelection = true,
				Name = "treeView"
			};

			AddToTreeViewPanel(TreeView);
		}

		#region ---------- Public Methods ----------

		public override void Initialize(List<IMultiSelectionItem> items, bool isSelector)
		{
			base.Initialize(items, isSelector);

			// Exactly one item is accepted: the root of the whole hierarchy. Null, empty or
			// multi-item lists are rejected after the base has already been initialized.
			if (items == null || items.Count == 0 || items.Count > 1)
			{
				throw new ArgumentException("StringTreeSelection control expects one IMultiSelectionStringTreeItem in the collection which represents the tree", "items");
			}

			IMultiSelectionStringTreeItem data = items[0] as IMultiSelectionStringTreeItem;
			if (!(items[0] is IMultiSelectionStringTreeItem))
			{
				throw new ArgumentException("StringTreeSelection control expects IMultiSelectionStringTreeItem", "items");
			}

			// Items whose Id or Text is empty get no node of their own. Their children are
			// attached one level up, so a root item without an Id puts its children straight under
			// this unnamed root.
			MultiSelectionStringTreeNode newTree = new MultiSelectionStringTreeNode();
			CreateMultiSelectionTree(data, newTree);
			_originalTree = newTree;

			// Location records each node's position among its siblings in the original tree.
			FillLocations(_originalTree);

			// Only a selector starts out with every item in its current tree. Otherwise
			// _currentTree is left as it was, so items appear only through AddItems.
			if (isSelector)
			{
				_currentTree = (MultiSelectionStringTreeNode)newTree.Clone();
			}
		}

		public override List<IMultiSelectionItem> GetItems()
		{
			List<IMultiSelectionItem> result = new List<IMultiSelectionItem>();
			// Disabled nodes are included here, unlike in GetSelectedItems. The unnamed root is
			// skipped because its Id is empty.
			GetNodesData(_currentTree, result, true);

			return result;
		}

		public override List<IMultiSelectionItem> GetSelectedItems()
		{
			List<IMultiSelectionItem> result = new List<IMultiSelectionItem>();

			List<TreeNode> nodes = ((MultiSelectionStringTreeView)TreeView).GetSelectedNodes();
			foreach (MultiSelectionStringTreeNode node in nodes)
			{
				// Nodes without an Id and disabled nodes are never reported as selected, even if
				// the helper holds them.
				if (string.IsNullOrEmpty(node.Id) || !node.Enabled)
				{
					continue;
				}
				StringItemData itemData = new StringItemData(node.Id, node.Text, node.Enabled);
				result.Add(itemData);
			}

			// After the first read of the selection, SetFocusId starts storing ids instead of
			// discarding them.
			Initialized = true;

			return result;
		}

		public override void AddItems(List<IMultiSelectionItem> items)
		{
			if (!ElementsRemovable)
			{
				return;
			}

			SetFocusId(null);

			List<MultiSelectionStringTreeNode> newNodes = new List<MultiSelectionStringTreeNode>();
			// Each element must be an IMultiSelectionStringItem; the explicit foreach cast throws
			// InvalidCastException for any other type.
			foreach (IMultiSelectionStringItem item in items)
			{
				newNodes.Clear();
				// Looks up the item and its full ancestor chain in the original tree, so the
				// current tree gains any missing parents before the node itself.
				FindNodesById(_originalTree, item.Id, true, newNodes);

				AddNodesToTree(newNodes, _currentTree);
			}

			if (items.Count > 0)
			{
				// The first added item gets the focus. The call is made before Initialized is set
				// below, so on a control that isn't initialized yet the id is dropped.
				SetFocusId(((IMultiSelectionStringItem)items[0]).Id);
			}

			// The nodes copied by AddNodesToTree have no children. This restores the full original
			// subtree under any copied node that had children there.
			FillBranchesIfNecessary(_currentTree);
			BuildTree();

			Initialized = true;			
		}

		public override void RemoveItems(List<IMultiSelectionItem> items)
		{
			if (!ElementsRemovable)
			{
				return;
			}

			SetFocusId(null);

			List<MultiSelectionStringTreeNode> foundNodes = new List<MultiSelectionStringTreeNode>();
			foreach (IMultiSelectionStringItem item in items)
			{
				foundNodes.Clear();
				// Only foundNodes[0], the first match in depth-first order, is removed;
				// FindNodesById puts a match before its ancestors. Other nodes with the same Id
				// stay in the tree.
				FindNodesById(_currentTree, item.Id, true, foundNodes);

				if (foundNodes.Count <= 0)
				{
					continue;
				}

				MultiSelectionStringTreeNode previousNode = foundNodes[0];
				// Walks up from the removed node. If its parent still has children, focus moves to
				// the sibling now at the removed index and the walk stops. If the parent became
				// empty, the parent is removed too on the next pass, which prunes the empty
				// branch.
				for (MultiSelectionStringTreeNode node = (MultiSelectionStringTreeNode) previousNode.Parent; node != null; node = (MultiSelectionStringTreeNode) node.Parent)
				{
					int removeIndex = node.Nodes.IndexOf(previousNode);
					node.Nodes.Remove(previousNode);
					if (node.Nodes.Count > 0)
					{
						// When the removed node was the last child, focus goes to the new last
						// child. For example, removing index 2 from three children leaves two, so
						// index 1 is used.
						if (removeIndex > node.Nodes.Count-1)
						{
							removeIndex = node.Nodes.Count-1;
						}
						SetFocusId(((MultiSelectionStringTreeNode)node.Nodes[removeIndex]).Id);
						break;
					}

					// The empty parent gets the focus for now. A sibling found higher up overrides
					// it, and the parent's focus only sticks if it is itself kept.
					if (!string.IsNullOrEmpty(node.Id))
					{
						SetFocusId(node.Id);
					}
					previousNode = node;
				}
			}

			BuildTree();

			Initialized = true;
		}

		#endregion


		#region ---------- Overridden Methods ----------

		protected override void ApplyExpandLevel(bool beginEndUpdate)
		{
			Cursor = Cursors.WaitCursor;

			if (beginEndUpdate)
			{
				TreeView.BeginUpdate();
			}

			// Expansion changes only when ForceApplyExpandLevel is set, and the flag is cleared
			// below. Any other rebuild leaves the expansion state of the new nodes alone.
			if (ForceApplyExpandLevel)
			{
				switch (ExpandLevel)
				{
					case EExpandLevel.CollapseAll:
						TreeView.CollapseAll();
						break;
					case EExpandLevel.ExpandAll:
						TreeView.ExpandAll();
						break;
					// Any level other than the two named ones collapses everything and then
					// expands only the top-level nodes, which shows exactly one level.
					default:
						TreeView.CollapseAll();
						foreach (TreeNode node in TreeView.Nodes)
						{
							node.Expand();
						}
						break;
				}
			}

			// Focus is chosen inside the update block when one is open, so the selection change is
			// not drawn separately.
			HandleFocus();

			if (beginEndUpdate)
			{
				TreeView.EndUpdate();
			}

			// Runs after EndUpdate so the selected node is scrolled into view in the repainted
			// tree.
			EnsureSelectedNodeIsVisible();

			ForceApplyExpandLevel = false;

			Cursor = Cursors.Default;
		}

		protected override void BuildTree()
		{
			Cursor = Cursors.WaitCursor;

			TreeView.SuspendLayout();
			TreeView.BeginUpdate();

			// The helper's selection is cleared along with the nodes because it would otherwise
			// still refer to nodes that were just discarded.
			TreeView.Nodes.Clear();
			((MultiSelectionStringTreeView)TreeView).ClearSelectedNodes();

			// The filter works on a clone, so _currentTree always keeps every added item, whatever
			// the filter text.
			MultiSelectionStringTreeNode filteredTree = (MultiSelectionStringTreeNode)_currentTree.Clone();
			ApplyFilter(TextFilter, filteredTree);

			TreeNode[] nodes = new TreeNode[filteredTree.Nodes.Count];
			filteredTree.Nodes.CopyTo(nodes, 0);
			TreeView.Nodes.AddRange(nodes);

			TreeView.EndUpdate();
			TreeView.ResumeLayout();

			// BuildTree passes false because it has already ended its own update block.
			ApplyExpandLevel(false);

			Cursor = Cursors.Default;
		}

		protected override void BuildContextMenu(ToolStrip menu)
		{
			base.BuildContextMenu(menu);

			// MnuRoot and its three entries come from the base class. Here they get their texts
			// and icons and are placed under one expand/collapse submenu.
			MnuRoot.DropDown.ImageList = menu.ImageList;
			MnuRoot.Text = Strings.ExpandCollapseContextMenu;
			MnuCollapseAll.Text = Strings.CollapseAll;
			MnuExpandOneLevel.Text = Strings.ExpandOneLevel;
			MnuFull.Text = Strings.ExpandAll;

			MnuCollapseAll.ImageIndex = Resources.GetIconIndex(OtherIcon.CollapseToContractTypes);
			MnuExpandOneLevel.ImageIndex = Resources.GetIconIndex(OtherIcon.CollapseToExchanges);
			MnuFull.ImageIndex = Resources.GetIconIndex(OtherIcon.ExpandAll);

			MnuRoot.DropDownItems.Add(MnuCollapseAll);
			MnuRoot.DropDownItems.Add(MnuExpandOneLevel);
			MnuRoot.DropDownItems.Add(MnuFull);

			menu.Items.Add(MnuRoot);
		}

		#endregion


		#region ---------- Private Methods ----------

		private void ApplyFilter(string filter, MultiSelectionStringTreeNode filteredTree)
		{
			// An empty filter leaves the tree unchanged. When it replaces an active filter, focus
			// is reset to the first top-level node on this rebuild.
			if (string.IsNullOrEmpty(filter))
			{
				if (FilterApplied)
				{
                    SetFocusId(null);
                    ForceResetFocus = true;
                    FilterApplied = false;
				}
				return;
			}

            FilterApplied = true;

			// An empty current tree has nothing to match, though the filter still counts as
			// applied.
			if (filteredTree.Nodes.Count == 0)
			{
				return;
			}

			List<MultiSelectionStringTreeNode> foundNodes = new List<MultiSelectionStringTreeNode>();
			MultiSelectionStringTreeNode firstFoundNode = null;
			// The search runs over _currentTree rather than the clone. AddNodesToTree then puts
			// childless copies of the matches and their ancestors into the emptied clone.
			FindNodesByFilter(_currentTree, TextFilter, true, foundNodes, ref firstFoundNode);

			filteredTree.Nodes.Clear();
			AddNodesToTree(foundNodes, filteredTree);
			if (firstFoundNode != null)
			{
				// The first match in depth-first order gets the focus.
				SetFocusId(firstFoundNode.Id);
			}
		}

		private void EnsureSelectedNodeIsVisible()
		{
			if (((MultiSelectionStringTreeView)TreeView).GetSelectedNodes().Count == 0)
			{
				return;
			}

			TreeNode node = ((MultiSelectionStringTreeView)TreeView).GetSelectedNodes()[0];
			if (node != null)
			{
				// Setting SelectedNode raises BeforeSelect and AfterSelect through this view's
				// overrides, so the helper and SelectionChanged see the change.
				TreeView.SelectedNode = node;
				// Scrolling is skipped for a node that is no longer attached to the view.
				if (node.TreeView != null)
				{
					UIHelper.EnsureVisibleWithoutRightScrolling(node);
				}
			}
		}

		private static void FindNodesByFilter(MultiSelectionStringTreeNode node, string filter, bool includeParents, ICollection<MultiSelectionStringTreeNode> foundNodes, ref MultiSelectionStringTreeNode firstFoundNode)
		{
			// The match is a case-insensitive substring search using invariant culture.
			if (node.Text.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				// Contains keeps each node in the list only once, even when it is both a match and
				// an ancestor of another match. firstFoundNode is set only by a real match.
				if (!foundNodes.Contains(node))
				{
					foundNodes.Add(node);
					if (firstFoundNode == null)
					{
						firstFoundNode = node;
					}
				}

				if (includeParents)
				{
					MultiSelectionStringTreeNode parentNode = node;
					MultiSelectionStringTreeNode currentParentNode = (MultiSelectionStringTreeNode)parentNode.Parent;
					// Ancestors go up to the unnamed root, which is also added. AddNodesToTree
					// later skips it because it has no parent.
					while (currentParentNode != null)
					{
						if (!foundNodes.Contains(currentParentNode))
						{
							foundNodes.Add(currentParentNode);
						}
						parentNode = currentParentNode;
						currentParentNode = (MultiSelectionStringTreeNode)parentNode.Parent;
					}
				}
			}

			// Children are searched whether or not this node matched, so matches under a matching
			// parent are found too.
			for (int i = 0; i < node.Nodes.Count; i++)
			{
				MultiSelectionStringTreeNode childNode = (MultiSelectionStringTreeNode)node.Nodes[i];
				FindNodesByFilter(childNode, filter, includeParents, foundNodes, ref firstFoundNode);
			}
		}

		private static void FindNodesById(MultiSelectionStringTreeNode node, string id, bool includeParents, ICollection<MultiSelectionStringTreeNode> foundNodes)
		{
			bool nodeFound = false;
			if (StringHelper.AreEqual(node.Id, id))
			{
				nodeFound = true;
			}

			// Unlike FindNodesByFilter, this adds without a duplicate check. Several matches under
			// one parent add that parent more than once, and the search carries on below a match.
			if (nodeFound)
			{
				foundNodes.Add(node);

				if (includeParents)
				{
					MultiSelectionStringTreeNode parentNode = node;
					MultiSelectionStringTreeNode currentParentNode = (MultiSelectionStringTreeNode)parentNode.Parent;
					while (currentParentNode != null)
					{
						foundNodes.Add(currentParentNode);
						parentNode = currentParentNode;
						currentParentNode = (MultiSelectionStringTreeNode)parentNode.Parent;
					}
				}
			}

			for (int i = 0; i < node.Nodes.Count; i++)
			{
				MultiSelectionStringTreeNode childNode = (MultiSelectionStringTreeNode)node.Nodes[i];
				FindNodesById(childNode, id, includeParents, foundNodes);
			}
		}

		/// <summary>
		/// Looks only at direct children. When one has the id, it returns the given node rather
		/// than the child; callers only test the result against null.
		/// </summary>
		private static MultiSelectionStringTreeNode FindNodeById(MultiSelectionStringTreeNode node, string id)
		{
			for (int i = 0; i < node.Nodes.Count; i++)
			{
				MultiSelectionStringTreeNode childNode = (MultiSelectionStringTreeNode)node.Nodes[i];
				if (StringHelper.AreEqual(childNode.Id, id))
				{
					return node;
				}
			}

			return null;
		}

		private static void GetNodesData(MultiSelectionStringTreeNode node, ICollection<IMultiSelectionItem> foundData, bool includeDisabled)
		{
			// Enabled nodes are always included, disabled ones only when includeDisabled is set.
			// Contains stops the same item from being added twice.
			if (!string.IsNullOrEmpty(node.Id) && (node.Enabled || includeDisabled))
			{
				StringItemData itemData = new StringItemData(node.Id, node.Text, node.Enabled);
				if (!foundData.Contains(itemData))
				{
					foundData.Add(itemData);
				}
			}

			foreach (MultiSelectionStringTreeNode childNode in node.Nodes)
			{
				GetNodesData(childNode, foundData, includeDisabled);
			}
		}

		protected static void AddNodesToTree(List<MultiSelectionStringTreeNode> source, MultiSelectionStringTreeNode destination)
		{
			// Sorting by depth puts parents before their children. For a match C under B under A,
			// the order A, B, C means each parent's copy already exists when its child is
			// attached.
			source.Sort((node1, node2) => node1.Level.CompareTo(node2.Level));
			for (int i = 0; i < source.Count; i++)
			{
				MultiSelectionStringTreeNode node = source[i];
				// Skips the unnamed root, which has no parent.
				if (node.Parent == null)
				{
					continue;
				}
				// A null parent Id marks a top-level node, so its copy goes straight under
				// destination.
				if (((MultiSelectionStringTreeNode)node.Parent).Id == null)
				{
					// Copies are added with their children removed, so only nodes listed in source
					// appear. A copy is skipped when a sibling with the same Id already exists,
					// which makes duplicates in source harmless.
					MultiSelectionStringTreeNode newNode = (MultiSelectionStringTreeNode)node.Clone();
					newNode.Nodes.Clear();
					if (FindNodeById(destination, node.Id) == null)
					{
						destination.Nodes.Add(newNode);
					}
				}
				else
				{
					List<MultiSelectionStringTreeNode> foundNodes = new List<MultiSelectionStringTreeNode>();
					// The parent is found by Id anywhere in destination. The first match is used,
					// and the node is dropped if its parent has no copy there.
					FindNodesById(destination, ((MultiSelectionStringTreeNode)node.Parent).Id, false, foundNodes);
					if (foundNodes.Count <= 0)
					{
						continue;
					}

					MultiSelectionStringTreeNode parent = (MultiSelectionStringTreeNode)foundNodes[0];
					MultiSelectionStringTreeNode newNode = (MultiSelectionStringTreeNode)node.Clone();
					newNode.Nodes.Clear();
					if (FindNodeById(parent, node.Id) == null)
					{
						parent.Nodes.Add(newNode);
					}
				}
			}
		}

        protected void FillBranchesIfNecessary(MultiSelectionStringTreeNode node)
        {
            List<MultiSelectionStringTreeNode> foundNodes = new List<MultiSelectionStringTreeNode>();
            MultiSelectionStringTreeNode correspondingNode = null;

            if (!string.IsNullOrEmpty(node.Id))
            {
                FindNodesById(_originalTree, node.Id, false, foundNodes);
            }

            if (foundNodes.Count > 0)
            {
                correspondingNode = foundNodes[0];
            }

            // A node whose original has children but which has none here gets a clone of the full
            // original subtree. The clone is appended at the end of the parent's children.
            if (correspondingNode != null && correspondingNode.Nodes.Count > 0 && node.Nodes.Count == 0)
            {
                TreeNode parentNode = node.Parent;
                // The root has no parent and is never replaced.
                if (parentNode != null)
                {
                    parentNode.Nodes.Remove(node);
                    MultiSelectionStringTreeNode newNode = (MultiSelectionStringTreeNode)correspondingNode.Clone();
                    parentNode.Nodes.Add(newNode);
                }
            }

            // Copies the children first because this recursion can remove and add nodes in
            // node.Nodes while it is being walked.
            TreeNode[] childNodes = new TreeNode[node.Nodes.Count];
            node.Nodes.CopyTo(childNodes, 0);
            foreach (MultiSelectionStringTreeNode childNode in childNodes)
            {
                FillBranchesIfNecessary(childNode);
            }
        }

		private static void FillLocations(MultiSelectionStringTreeNode node)
		{
			// Index is the position among siblings, so Location holds the original order at each
			// level.
			node.Location = node.Index;

			foreach (MultiSelectionStringTreeNode childNode in node.Nodes)
			{
				FillLocations(childNode);
			}
		}

		private static void CreateMultiSelectionTree(IMultiSelectionStringTreeItem data, MultiSelectionStringTreeNode node)
		{
			if (!string.IsNullOrEmpty(data.Id) && !string.IsNullOrEmpty(data.Text))
			{
				// Text is trimmed. Each new node goes into both Nodes and Children and becomes the
				// parent of the nested items.
				MultiSelectionStringTreeNode childNode = new MultiSelectionStringTreeNode(data.Id, data.Text.Trim(), data.Enabled);
				node.Nodes.Add(childNode);
				node.Children.Add(childNode);
				node = childNode;
			}

			foreach (IMultiSelectionStringTreeItem item in data.Children)
			{
				CreateMultiSelectionTree(item, node);
			}
		}

		protected void SetFocusId(string id)
		{
			// Before the control is initialized, any requested id is dropped and the focus is
			// cleared instead.
			if (Initialized)
			{
				_focusId = id;
				return;
			}

			_focusId = null;
		}


		private void HandleFocus()
		{
			TreeNode focusNode = null;


			if (TreeView.Nodes.Count > 0)
			{
				List<MultiSelectionStringTreeNode> foundNodes = null;

				// Focus is chosen in this order: the first top-level node when ForceResetFocus is
				// set, then the node matching _focusId, then the helper's first selected node, and
				// last the first top-level node.
				if (ForceResetFocus)
				{
					focusNode = TreeView.Nodes[0];
				}
				else
				{
					if (!string.IsNullOrEmpty(_focusId))
					{
						foundNodes = new List<MultiSelectionStringTreeNode>();
						// Stops at the first top-level branch that contains the id.
						foreach (TreeNode node in TreeView.Nodes)
						{
							FindNodesById((MultiSelectionStringTreeNode)node, _focusId, false, foundNodes);
                            if (foundNodes.Count > 0)
                            {
								break;
							}
						}
					}
					
					if (foundNodes!=null && foundNodes.Count > 0)
					{
						focusNode = foundNodes[0];
					}
				}

				if (focusNode == null)
				{
					if (((MultiSelectionStringTreeView)TreeView).GetSelectedNodes().Count > 0)
					{
						focusNode = ((MultiSelectionStringTreeView)TreeView).GetSelectedNodes()[0];
					}
					else
					{
						focusNode = TreeView.Nodes[0];
					}
				}

				if (focusNode != null)
				{
					// A fallback node can belong to a tree that has been discarded. If so, its
					// counterpart with the same Id is looked up in the view.
					if (focusNode.TreeView == null)
					{
						List<MultiSelectionStringTreeNode> foundChildNodes = new List<MultiSelectionStringTreeNode>();
						foreach (TreeNode node in TreeView.Nodes)
						{
							FindNodesById((MultiSelectionStringTreeNode)node, ((MultiSelectionStringTreeNode)focusNode).Id, false, foundChildNodes);
							if (foundChildNodes.Count > 0)
							{
								focusNode = foundChildNodes[0];
								break;
							}
						}
					}
					((MultiSelectionStringTreeView)TreeView).AddSelectedNode(focusNode, true);
				}
			}
			else
			{
				((MultiSelectionStringTreeView)TreeView).ClearSelectedNodes();
			}

			// The reset request is used once and cleared whatever branch ran, including when the
			// view is empty.
			ForceResetFocus = false;
		}
		#endregion
	}
}
