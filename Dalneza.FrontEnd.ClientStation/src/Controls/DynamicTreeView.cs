using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// TreeView for DynamicTreeNode. Opening a node builds its children, and closing a node can
    /// optionally discard them again.
    /// </summary>
    public class DynamicTreeView : TreeView
    {
        private Point _mousePoint = Point.Empty;
        private const int TVS_NONEVENHEIGHT = 0x4000;

        private bool _resetDynamicBehaviourOnCollapse;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.ImageList != null))
            {
                // Only drops the reference. The image list itself is not disposed here.
                this.ImageList = null;
            }
            base.Dispose(disposing);
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Point MousePoint
        {
            get
            {
                return _mousePoint;
            }
            set
            {
                _mousePoint = value;
            }
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            var node = e.Node as DynamicTreeNode;
            if (node != null && !node.ChangingDynamicBehaviour)
            {
                // Builds the children before the expand so the real nodes replace the placeholder.
                // This is skipped while the node is already changing its own collection.
                node.ResetDynamicBehaviour();
            }

            base.OnBeforeExpand(e);
        }
        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            var node = e.Node as DynamicTreeNode;

            if (node != null)
            {
                var branchElement = node.DynamicStoreElement as DynamicStoreBranchElement;
                if (branchElement != null)
                {
                    // Keeps the element's Collapsed in step with the control, so Clone copies the
                    // state the user sees.
                    branchElement.Collapsed = true;
                }
                if (_resetDynamicBehaviourOnCollapse && !node.ChangingDynamicBehaviour)
                {
                    // Opt-in: the child node instances are discarded, and their expansion state is
                    // lost.
                    node.SetDynamicBehaviour();
                }
            }

            base.OnAfterCollapse(e);
        }
        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            var node = e.Node as DynamicTreeNode;

            if (node != null)
            {
                var branchElement = node.DynamicStoreElement as DynamicStoreBranchElement;
                if (branchElement != null)
                {
                    branchElement.Collapsed = false;
                }
            }
            base.OnAfterExpand(e);
        }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams retValue = base.CreateParams;
                // Lets item heights be an odd number of pixels.
                retValue.Style |= TVS_NONEVENHEIGHT;
                return retValue;
            }
        }
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DynamicTreeNode DynamicSelectedNode
        {
            get
            {
                return SelectedNode as DynamicTreeNode;
            }
            set
            {
                /* Why didn't I use IsOrHasDynamicNode for the whole thing?
                    - For the case that there is one node in the collection but it is not the one we might
                        be looking for, it would try to get dynamic behaviour off. 
                    - We could loop thru all the nodes and get off dynamic behaviour for all but stop when
                        we answered true for IsOrHasDynamicNode but that is a poor alternative since we
                        may not always have a root here and it would break out abrubtly.
                    - Alternatively, we could depend on the code to call DynamicSelectedNode to be the root
                        node but we can't do it since this is the property in the root.
                */

                if (value != null)
                {
                    foreach (DynamicTreeNode node in this.Nodes)
                    {
                        // IsOrHasDynamicNode opens every node below this root on the path to
                        // value. The root itself is opened on the next line. Roots that do not
                        // contain value are left as they are.
                        if (node.IsOrHasDynamicNode(value))
                        {
                            node.ResetDynamicBehaviour();
                            break;
                        }
                    }
                }
                this.SelectedNode = value;
                // MousePoint is cleared on every selection made through this setter.
                _mousePoint = Point.Empty;
            }
        }
        public void EnsureSelectedNodeIsVisible()
        {
            if (this.SelectedNode != null)
            {
                if (this.SelectedNode.Parent != null)
                {
                    if (this.SelectedNode.Parent.Parent != null)
                    {
                        this.SelectedNode.Parent.Parent.EnsureVisible();//this makes sure the parents parent is expanded to get to the parent and later the child
                    }

                    this.SelectedNode.Parent.EnsureVisible();
                }
                UIHelper.EnsureVisibleWithoutRightScrolling(this.SelectedNode);
            }
        }
        [DefaultValue(false)]
        [Browsable(true)]
        [EditorBrowsable()]
        [Category("DynamicTreeView")]
        [Description("True if the tree nodes are to re-instate their dynamic behaviour upon a collapse of a node. If enabled, the tree will free up tree node instances and thereby use less memory, but it will loose the expansion state of the child tree nodes.")]
        public bool ResetDynamicBehaviourOnCollapse
        {
            get
            {
                return _resetDynamicBehaviourOnCollapse;
            }
            set
            {
                _resetDynamicBehaviourOnCollapse = value;
            }
        }

        public void AddDynamicNodes(DynamicTreeNode node)
        {
            AddDynamicNodes(new[] { node });
        }
        public void AddDynamicNodes(List<DynamicTreeNode> nodes)
        {
            AddDynamicNodes(nodes.ToArray());
        }
        /// <summary>
        /// Each node gets its placeholder before it joins the tree, so root children are built only
        /// when they are opened.
        /// </summary>
        public void AddDynamicNodes(DynamicTreeNode[] nodes)
        {
            foreach (DynamicTreeNode node in nodes)
            {
                node.SetDynamicBehaviour();
            }
            this.Nodes.AddRange(nodes);
        }


    }
}
