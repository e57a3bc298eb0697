/*
 * A WinForms tree node defers building its children until the node is expanded or drilled into.
 * SetDynamicBehaviour puts a node into the deferred state: an element-backed branch drops its
 * child nodes, while a plain node parks its children under a hidden node. In both cases one empty
 * placeholder node keeps the expand glyph visible. ResetDynamicBehaviour reverses this, creating
 * nodes from the element's Children or restoring the parked ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class DynamicTreeNode : TreeNode
    {
        /// <summary>
        /// Off-tree holder for real children while the node shows only its placeholder; null when
        /// nothing is parked.
        /// </summary>
        private TreeNode _hiddenNode;
        /// <summary>
        /// True once child nodes have been built from the element, so repeated expands keep
        /// existing nodes and their expansion state.
        /// </summary>
        private bool _branchPopulationInserted;
        /// <summary>
        /// Set for the duration of ResetDynamicBehaviour so the tree view and SetDynamicBehaviour
        /// can tell the node is mid-rebuild.
        /// </summary>
        private bool _changingDynamicBehaviour;
        private readonly DynamicStoreTreeElement _element;

        public DynamicTreeNode(DynamicStoreTreeElement element)
        {
            this._element = element;
            // Back-link that lets element-based code such as GetAndDrillPathToNode reach the node
            // created for an element.
            element.Node = this;
            this.Text = element.Text;
            this.ImageIndex = element.ImageIndex;
            this.SelectedImageIndex = element.ImageIndex;
            if (element.ToolTipText != null)
            {
                this.ToolTipText = element.ToolTipText;
            }
            if (element.ForeColor != Color.Empty)
            {
                this.ForeColor = element.ForeColor;
            }
        }

        public DynamicTreeNode()
        {
        }
        public DynamicTreeNode(string text) : base(text)
        {
        }
        public DynamicTreeNode(SerializationInfo serializationInfo, StreamingContext context) : base(serializationInfo, context)
        {
        }
        public DynamicTreeNode(string text, TreeNode[] children) : base(text, children)
        {
        }
        public DynamicTreeNode(string text, int imageIndex, int selectedImageIndex) : base(text, imageIndex, selectedImageIndex)
        {
        }
        public DynamicTreeNode(string text, int imageIndex, int selectedImageIndex, TreeNode[] children) : base(text, imageIndex, selectedImageIndex, children)
        {
        }

        public bool ChangingDynamicBehaviour
        {
            get
            {
                return _changingDynamicBehaviour;
            }
        }

        public TreeNodeCollection DynamicNodes
        {
            get
            {
                // While children are parked this exposes the hidden ones, so searches see the real
                // children instead of the placeholder.
                return _hiddenNode != null ? _hiddenNode.Nodes : this.Nodes;
            }
        }

        public DynamicStoreTreeElement DynamicStoreElement
        {
            get { return this._element; }
        }

        public void SetDynamicBehaviour()
        {
            // The flag is per node. Reset calls Set only on newly created child nodes, not on the
            // node being rebuilt.
            if (_changingDynamicBehaviour)
            {
                throw new InvalidOperationException("Cannot set dynamic behaviour while modifying internal collection.");
            }

            var branchElement = _element as DynamicStoreBranchElement;
            if (branchElement != null && branchElement.Children != null && branchElement.Children.Count > 0)
            {
                // Discards any built child nodes and re-links the element to this node after
                // RemoveDynamicTreeNodeReference runs. Clearing the populated flag makes the next
                // reset rebuild from Children.
                _hiddenNode = null;
                branchElement.RemoveDynamicTreeNodeReference();
                branchElement.Node = this;
                this.Nodes.Clear();
                _branchPopulationInserted = false;
                // An empty placeholder child makes the tree show an expand glyph, so
                // OnBeforeExpand gets a chance to populate.
                this.Nodes.Add(new TreeNode());
            }
            else if (_hiddenNode == null && this.Nodes.Count > 0)
            {
                // Only parks when nothing is parked yet. A second park would move the placeholder
                // into the hidden node in place of the real children.
                _hiddenNode = new TreeNode();

                MoveNodes(this.Nodes, _hiddenNode.Nodes);

                this.Nodes.Add(new TreeNode());

                foreach (TreeNode node in _hiddenNode.Nodes)
                {
                    var treeNode = node as DynamicTreeNode;
                    // Parked children are made lazy too, so a restore shows them collapsed and
                    // unpopulated.
                    treeNode?.SetDynamicBehaviour();
                }
            }
        }
        public void ResetDynamicBehaviour()
        {
            _changingDynamicBehaviour = true;

            var branchElement = _element as DynamicStoreBranchElement;
            if (branchElement != null && branchElement.Children != null && branchElement.Children.Count > 0)
            {
                //skip creating nodes if you have already done so
                if (!_branchPopulationInserted)
                {
                    // Clearing removes the placeholder before the real children are added.
                    this.Nodes.Clear();
                    CreateNodes(branchElement.Children, this.Nodes);

                    foreach (DynamicTreeNode node in this.Nodes)
                    {
                        // Grandchildren stay lazy: each new child gets its own placeholder instead
                        // of a full subtree.
                        node.SetDynamicBehaviour();
                    }

                    _branchPopulationInserted = true;
                }

            }

            else if (_hiddenNode != null)
            {
                this.Nodes.Clear();
                // Restores the parked children in their original order, replacing the placeholder.
                MoveNodes(_hiddenNode.Nodes, this.Nodes);
                _hiddenNode = null;

            }
            _changingDynamicBehaviour = false;
        }
        /// <summary>
        /// Searches parked children as well. On a hit each ancestor resets while the recursion
        /// unwinds, so the whole path becomes real nodes. For A, B, C with C searched, B resets and
        /// then A resets.
        /// </summary>
        public bool IsOrHasDynamicNode(DynamicTreeNode searchNode)
        {
            if (ReferenceEquals(this, searchNode))
            {
                return true;
            }
            else
            {
                foreach (TreeNode node in DynamicNodes)
                {
                    var treeNode = node as DynamicTreeNode;
                    if (treeNode != null && treeNode.IsOrHasDynamicNode(searchNode))
                    {
                        this.ResetDynamicBehaviour();

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Set then Reset rebuilds the immediate children. For element branches it picks up current
        /// Children, and new children come back collapsed and lazy.
        /// </summary>
        public void UpdateDynamicBehaviour()
        {
            this.SetDynamicBehaviour();
            this.ResetDynamicBehaviour();
        }
        #region Private

        private void MoveNodes(TreeNodeCollection sourceNodes, TreeNodeCollection destinationNodes)
        {
            // The nodes are copied out and removed from the source before AddRange, because a
            // TreeNode can belong to only one collection at a time.
            var nodes = new TreeNode[sourceNodes.Count];

            for (int i = 0; i < sourceNodes.Count; i++)
            {
                nodes[i] = sourceNodes[i];
            }
            sourceNodes.Clear();
            destinationNodes.AddRange(nodes);
        }

        private void CreateNodes(List<DynamicStoreTreeElement> sourceElements, TreeNodeCollection destinationNodes)
        {
            var nodes = new TreeNode[sourceElements.Count];

            for (int i = 0; i < sourceElements.Count; i++)
            {
                // Each new node sets its element's Node to itself in the constructor.
                nodes[i] = new DynamicTreeNode(sourceElements[i]);
            }
            destinationNodes.AddRange(nodes);
        }

        #endregion
    }
}
