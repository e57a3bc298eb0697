/*
 * Static helpers walk DynamicStoreTreeElement hierarchies and their DynamicTreeNode counterparts.
 * The finders search depth-first, testing each element before descending into a branch's Children.
 * The drill-down uses the Parent chain and the lazy node creation in ResetDynamicBehaviour so that
 * a nested element gets a real tree node.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public static class DynamicTreeHelper
    {
        public static ElementType GetNodeElementType(DynamicTreeNode node)
        {
            DynamicStoreTreeElement element;
            return GetNodeElementType(node, out element);
        }
        /// <summary>
        /// Returns ElementType.None and a null element when either the node or its store element is
        /// null, so callers can switch on the result without null checks.
        /// </summary>
        public static ElementType GetNodeElementType(DynamicTreeNode node, out DynamicStoreTreeElement element)
        {
            ElementType elementType = ElementType.None;
            element = null;
            if (node != null)
            {
                element = node.DynamicStoreElement;
                if (element != null)
                {
                    elementType = element.ElementType;
                }
            }
            return elementType;
        }
        public static DynamicTreeNode GetAndDrillPathToNode(DynamicStoreTreeElement findElement)
        {
            DynamicTreeNode returnNode = null;
            if (findElement != null)
            {
                // Collects the element and every ancestor via Parent, from the element up to the
                // root.
                List<DynamicStoreTreeElement> nodeChain = new List<DynamicStoreTreeElement>();
                DynamicStoreTreeElement currentElement = findElement;
                while (currentElement != null)
                {
                    nodeChain.Add(currentElement);
                    currentElement = currentElement.Parent;
                }

                // Note: Go thru collection reversed
                nodeChain.Reverse();
                // Root-first order matters: resetting a parent creates its child nodes, and each
                // new DynamicTreeNode links itself back to its element. The next element in the
                // chain then has a Node to reset. For root R, branch B and leaf L, resetting R
                // creates B's node, and resetting B creates L's node.
                foreach (DynamicStoreTreeElement element in nodeChain)
                {
                    if (element.Node != null)
                    {
                        element.Node.ResetDynamicBehaviour();
                    }
                }
                // Null if no ancestor had a node to start the chain from.
                returnNode = findElement.Node;
            }
            return returnNode;
        }
        /// <summary>
        /// Pre-order depth-first search. An element is tested before its descendants, so a matching
        /// branch wins over matching children. Returns null for a null list or when nothing
        /// matches.
        /// </summary>
        public static DynamicStoreTreeElement FindDynamicElement(List<DynamicStoreTreeElement> elements, System.Predicate<DynamicStoreTreeElement> criteria)
        {
            if (elements != null)
            {
                foreach (DynamicStoreTreeElement element in elements)
                {
                    if (criteria(element))
                        return element;

                    DynamicStoreBranchElement element2 = element as DynamicStoreBranchElement;
                    if (element2 != null && element2.Children != null && element2.Children.Count > 0)
                    {
                        DynamicStoreTreeElement childElement = FindDynamicElement(element2.Children, criteria);
                        if (childElement != null)
                            return childElement;
                    }
                }
            }
            return null;
        }
        public static T GetFirstElement<T>(System.Collections.Generic.IEnumerable<DynamicStoreTreeElement> nodes, ElementType elementType) where T : DynamicStoreTreeElement
        {
            if (nodes == null)
                return null;

            foreach (DynamicStoreTreeElement element in nodes)
            {
                T node = element as T;
                if (node != null)
                {
                    // ElementType.None acts as a wildcard. A node of type T with a different
                    // ElementType is not returned, but its children are still searched below.
                    if ((elementType == ElementType.None) || (node.ElementType == elementType))
                        return node;
                }

                DynamicStoreBranchElement element2 = element as DynamicStoreBranchElement;
                if (element2 != null && element2.Children != null && element2.Children.Count > 0)
                {
                    node = GetFirstElement<T>(element2.Children, elementType);
                    if (node != null)
                        return node;
                }
            }
            return null;

        }
        /// <summary>
        /// Matches accumulate in foundNodes by reference rather than through the return value. An
        /// element that is a TLeafElement is treated as a leaf even if it is also a branch.
        /// </summary>
        public static bool FindElementFromString<TComparer, TLeafElement, TData>(IEnumerable<DynamicStoreTreeElement> treeElements, TComparer comparer, ref DynamicStoreTreeElement[] foundNodes)
            where TComparer : IComparer<TData>, IComparerWithPattern
            where TLeafElement : DynamicStoreTreeElement, ILeafSearch<TComparer, TData>
        {
            if (treeElements == null)
                return false;

            //get a reference to the element that has the foundNode in its tree branch
            foreach (DynamicStoreTreeElement element in treeElements)
            {
                DynamicStoreBranchElement branchElement = element as DynamicStoreBranchElement;
                TLeafElement leafElement = element as TLeafElement;
                if (leafElement != null)
                {
                    // Leaves search their own data with the full comparer.
                    leafElement.Search(comparer, ref foundNodes);
                }
                else if (branchElement != null && !branchElement.Search(comparer.Pattern, ref foundNodes))
                {
                    // Only reached when the branch's own pattern search returns false. A branch
                    // that matches by itself is not descended into.
                    bool found = FindElementFromString<TComparer, TLeafElement, TData>(branchElement.Children, comparer, ref foundNodes);
                    if (found)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Takes the first non-null element. If it is a branch, the first TLeafElement anywhere
        /// below it is preferred; otherwise the element itself is returned. Null entries are
        /// skipped, and an empty sequence gives null.
        /// </summary>
        public static DynamicStoreTreeElement SelectFirstElement<TLeafElement>(IEnumerable<DynamicStoreTreeElement> elements)
            where TLeafElement : DynamicStoreTreeElement
        {
            foreach (DynamicStoreTreeElement element in elements)
            {
                if (element != null)
                {
                    TLeafElement firstLeafElement = default(TLeafElement);
                    DynamicStoreBranchElement branchElement = element as DynamicStoreBranchElement;
                    if (branchElement != null)
                    {
                        firstLeafElement = GetFirstElement<TLeafElement>(branchElement.Children, ElementType.None);
                    }
                    // Falls back to the branch itself when it holds no TLeafElement descendant.
                    return firstLeafElement ?? element;
                }
            }
            return null;
        }
    }
}
