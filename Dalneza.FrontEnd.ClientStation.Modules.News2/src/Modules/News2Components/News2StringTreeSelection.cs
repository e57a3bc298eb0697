/*
 * Adapts StringTreeSelection so that ticker search items match tree nodes by the last
 * backslash-separated segment of their id, not only by the full path. AddItems copies each
 * matching node, together with its ancestors, from OriginalTree into CurrentTree and focuses the
 * first requested item. RemoveItems takes matching nodes out of CurrentTree and prunes parents
 * left without children, moving focus to a nearby sibling or to the emptied parent. Both methods
 * return at once when ElementsRemovable is false, and both finish by rebuilding the tree and
 * setting Initialized.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
    /// <summary>
    /// This class is for News2 search via ticker
    /// </summary>
    public class News2StringTreeSelection : StringTreeSelection
    {
        public override void AddItems(List<IMultiSelectionItem> items)
        {
            if (!ElementsRemovable)
            {
                return;
            }
            SetFocusId(null);
            var foundItems = new List<MultiSelectionStringTreeNode>();
            foreach (IMultiSelectionItem item in items)
            {
                var strItem = (IMultiSelectionStringItem)item;
                foundItems.Clear();
                string id = strItem.Id;
                // LastIndexOf gives -1 when the id has no backslash, so index becomes 0 and the
                // whole id is kept. For "A\B\IBM" the last backslash is at 3, index is 4, and the
                // search id is "IBM".
                int index = strItem.Id.LastIndexOf("\\") + 1;
                if (index >= 0)
                {
                    id = strItem.Id.Substring(index);
                }

                // Passing true also collects every ancestor of each match, so the copied node
                // keeps its path when added to CurrentTree.
                FindNodesByIdEnding(OriginalTree, id, true, foundItems);
                AddNodesToTree(foundItems, CurrentTree);
            }
            if (items.Count > 0)
            {
                // Focus goes to the full id of the first requested item.
                SetFocusId(((IMultiSelectionStringItem)items[0]).Id);
            }
            FillBranchesIfNecessary(CurrentTree);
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
            var foundItems = new List<MultiSelectionStringTreeNode>();
            foreach (IMultiSelectionItem item in items)
            {
                var strItem = (IMultiSelectionStringItem)item;
                foundItems.Clear();
                string id = strItem.Id;
                int index = strItem.Id.LastIndexOf("\\") + 1;
                if (index >= 0)
                {
                    id = strItem.Id.Substring(index);
                }

                // Only the matches themselves are wanted here, because removing a node also
                // removes its subtree.
                FindNodesByIdEnding(CurrentTree, id, false, foundItems);
                foreach (MultiSelectionStringTreeNode foundItem in foundItems)
                {
                    MultiSelectionStringTreeNode curChild = foundItem;
                    var curParent = (MultiSelectionStringTreeNode)curChild.Parent;

                    // Focus moves only when the full id matches; a node matched only by its ending
                    // is removed without changing focus.
                    bool exactMatch = curChild.Id == strItem.Id;
                    // Walks upward: it detaches the child, stops if the parent still has children,
                    // and otherwise removes the emptied parent from its own parent in turn, up to
                    // the root.
                    while (curParent != null)
                    {

                        int i = curParent.Nodes.IndexOf(curChild);
                        curParent.Nodes.Remove(curChild);

                        if (curParent.Nodes.Count > 0)
                        {
                            // Focus goes to the sibling now at the removed child's position, or to
                            // the last child if the removed child was last. With 3 children and
                            // the one at 2 removed, 2 remain and i is clamped to 1.
                            if (i > curParent.Nodes.Count - 1)
                            {
                                i = curParent.Nodes.Count - 1;
                            }

                            if (!exactMatch)
                            {
                                break;
                            }

                            SetFocusId(((MultiSelectionStringTreeNode)curParent.Nodes[i]).Id);
                            break;
                        }
                        // The parent has been emptied; if it has an id it takes focus, and the
                        // loop continues by removing it as well.
                        if (!string.IsNullOrEmpty(((MultiSelectionStringTreeNode)curParent).Id) && exactMatch)
                        {
                            SetFocusId(((MultiSelectionStringTreeNode)curParent).Id);
                        }
                        curChild = curParent;
                        curParent = (MultiSelectionStringTreeNode)curParent.Parent;
                    }
                }
            }
            BuildTree();
            Initialized = true;
        }
        private static void FindNodesByIdEnding(MultiSelectionStringTreeNode node, string id, bool includeParents, ICollection<MultiSelectionStringTreeNode> foundNodes)
        {
            // A node matches if its id equals the search id or ends with a backslash followed by
            // it, so "IBM" matches "X\IBM" but not "X\XIBM". Nodes with a null id are never
            // matched, but their children are still searched.
            if (node.Id != null && ((node.Id == id) || (node.Id.EndsWith(@"\" + id))))
            {
                foundNodes.Add(node);
                
                // An ancestor shared by several matching descendants is added once for each of
                // them, so the collection can hold duplicates.
                if (includeParents)
                {
                    MultiSelectionStringTreeNode current = node;
                    var parent = (MultiSelectionStringTreeNode)current.Parent;
                    while (parent != null)
                    {
                        foundNodes.Add(parent);

                        current = parent;
                        parent = (MultiSelectionStringTreeNode)(current.Parent);
                    }
                }
            }
            
            for (int i = 0; i < node.Nodes.Count; i++)
            {
                var child = (MultiSelectionStringTreeNode)node.Nodes[i];
                FindNodesByIdEnding(child, id, includeParents, foundNodes);
            }
        }
    }
}
