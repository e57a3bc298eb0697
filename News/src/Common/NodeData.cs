/*
 * Models a tree node with a code, a description, attributes and an ordered child list, and offers
 * an indented text dump and a depth-first walk that the caller can stop early. Nodes whose code is
 * null or empty act as invisible containers: the walk does not report them but still descends into
 * their children.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace News.Common
{
    public class NodeData
    {
        private List<NodeData> _children;
        private string _code;
        private string _description;
        private Dictionary<string, string> _attributes;

        public NodeData()
        {
            _children = new List<NodeData>();
            _attributes = new Dictionary<string, string>();
        }

        public NodeData(string code, string description, Dictionary<string, string> attributes)
        {
            _children = new List<NodeData>();
            _code = code;
            _description = description;
            _attributes = attributes;
        }

        public string Code { get { return _code; } }
        public string Description { get { return _description; } }
        /// <summary>
        /// Each read wraps the live child list in a new read-only view, so later AddChild calls
        /// show through it.
        /// </summary>
        public ReadOnlyCollection<NodeData> Children { get { return new ReadOnlyCollection<NodeData>(_children); } }
        public Dictionary<string, string> Attributes { get { return _attributes; } }

        public void AddChild(NodeData child)
        {
            _children.Add(child);
        }

        public override string ToString()
        {
            return "NodeData: " + _code + " (" + _description + ")";
        }

        public string PrettyPrint()
        {
            StringBuilder builder = new StringBuilder();
            OutputNodeTree(builder, 0);
            return builder.ToString();
        }

        /// <summary>
        /// Prints descendants only, never the node itself, with one space of indent per level; a
        /// node added under two parents is printed under each.
        /// </summary>
        private void OutputNodeTree(StringBuilder builder, int indentLevel)
        {
            foreach (NodeData data in Children)
            {
                string indent = "";
                for (int i = 0; i < indentLevel; i++) indent += " ";
                indent = indent + data.ToString();
                builder.AppendLine(indent);
                data.OutputNodeTree(builder, indentLevel + 1);
            }
        }

        public void ForEach(TreeNodeAction action)
        {
            ForEach(action, new List<NodeData>());
        }

        /// <summary>
        /// Visits nodes in pre-order and hands each coded node to the action with its coded
        /// ancestors in path. An action returning false stops the whole walk at once and leaves
        /// path holding the ancestors at that point, because the later removals are skipped.
        /// </summary>
        public bool ForEach(TreeNodeAction action, IList<NodeData> path)
        {
            if (!string.IsNullOrEmpty(_code))
            {
                if (!action(this, path)) return false;
                path.Add(this);
            }

            foreach (var child in _children)
            {
                if (!child.ForEach(action, path)) return false;
            }
            if (!string.IsNullOrEmpty(_code))
            {
                path.RemoveAt(path.Count - 1);
            }
            return true;
        }
    }
}
