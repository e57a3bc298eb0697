/*
 * Multi-node selection for a WinForms TreeView: read, clear and add selected nodes, with a
 * SelectionChanged event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces
{
    public interface IMultiSelectionTreeView
    {
        List<TreeNode> GetSelectedNodes();
        void ClearSelectedNodes();
        void AddSelectedNode(TreeNode node, bool clearExistingSelectedNodes);

        event EventHandler<EventArgs> SelectionChanged;
    }
}
