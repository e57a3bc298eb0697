using System;
using System.Collections.Generic;
using System.Xml;
using News.Common;

namespace News.Feed.AcquireMedia
{
    /// <summary>
    /// This class represents an xml tree. It needs the source itself as input, as there may be multiple parents per
    /// child node. It's case insensitive.
    /// </summary>
    public class XmlTree
    {
        private Dictionary<string, NodeData> _dict;
        private NodeData _root;

        /// <summary>
        /// Create a new XmlTree from the given xml resource text.
        /// </summary>
        /// <param name="resource"></param>
        public XmlTree(string resource)
        {
            if (resource == null) throw new ArgumentNullException("resource");
            // Codes are matched case-insensitively, so "abc" and "ABC" count as one node.
            _dict = new Dictionary<string, NodeData>(StringComparer.OrdinalIgnoreCase);
            _root = new NodeData(null, null, null);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(resource);

            // Nodes are visited in document order, so a child or parent code is only linked if
            // that node was read earlier.
            foreach (XmlNode node in doc.GetElementsByTagName("node"))
            {
                string code = null;
                string description = null;
                List<string> children = new List<string>();
                bool hasParent = false;
                NodeData parentData = null;

                Dictionary<string, string> attribs = new Dictionary<string, string>();

                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.LocalName == "node") continue;

                    if (child.LocalName == "code")
                        code = child.InnerText;
                    else if (child.LocalName == "name")
                    {
                        // Use the FIRST one
                        string[] names = child.InnerText.Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string name in names)
                        {
                            if (name.Trim().Length > 0) // first valid name
                            {
                                description = name;
                                break;
                            }
                        }
                    }
                    else if (child.LocalName == "children")
                    {
                        foreach (XmlNode subChild in child.ChildNodes)
                        {
                            children.Add(subChild.InnerText);
                        }
                    }
                    else if (child.LocalName == "parents")
                    {
                        if (child.HasChildNodes)
                        {
                            hasParent = true;

                            // Only the first parent is used to place the node; any other parents
                            // listed here are ignored.
                            string parentCode = child.ChildNodes[0].InnerText;
                            // An unknown parent leaves parentData null while hasParent stays true,
                            // so the node is attached nowhere in the tree but can still be found
                            // by code.
                            _dict.TryGetValue(parentCode, out parentData);
                        }
                    }
                    else
                    {
                        // Any other element becomes an attribute; a repeated element name makes
                        // Add throw.
                        attribs.Add(child.LocalName, child.InnerText);
                    }
                }

                NodeData thisNode = new NodeData(code, description, attribs);
                foreach (string childCode in children)
                {
                    NodeData child;
                    if (_dict.TryGetValue(childCode, out child))
                    {
                        thisNode.AddChild(child);
                    }
                }

                // A node is attached under its parent or under the root, never both.
                if (parentData != null) parentData.AddChild(thisNode);
                else if (!hasParent) _root.AddChild(thisNode);

                // A repeated code throws here, after the node has already been attached to the
                // tree.
                _dict.Add(code, thisNode);
            }
        }


        /// <summary>
        /// Retrieve the node tree root.
        /// </summary>
        public NodeData NodeTree
        {
            get { return _root; }
        }

        /// <summary>
        /// Check if the given node code exists in this XmlTree.
        /// </summary>
        /// <param name="code">The code to check</param>
        /// <returns>True if the given code exists as a node.</returns>
        public bool IsNodeValid(string code)
        {
            return _dict.ContainsKey(code);
        }

        /// <summary>
        /// Retreive a node from the tree data by it's code.
        /// </summary>
        public NodeData GetNode(string code)
        {
            NodeData data = null;
            _dict.TryGetValue(code, out data);
            return data;
        }
    }
}
