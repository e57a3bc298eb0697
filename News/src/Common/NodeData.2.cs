/*
 * Models one tree node, linked up through Parent and down through a string-keyed Children
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace News.Common
{
    public class NodeData
    {
        public NodeData Parent { get; set; }

        public String Name { get; set; }
        public String Value { get; set; }
        public String ParentValue { get; set; }
        public IDictionary<String, NodeData> Children { get; set; }

        /// <summary>
        /// A null Children dictionary and an empty one both count as having no children.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                return Children != null && Children.Count > 0;
            }
        }
    }
}
