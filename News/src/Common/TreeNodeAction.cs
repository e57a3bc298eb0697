/*
 * Declares a per-node tree callback that receives the node and its path and returns a bool.
 */
using System.Collections.Generic;

namespace News.Common
{
    public delegate bool TreeNodeAction(NodeData nodeData, IList<NodeData> path);
}
