using System;
using System.Collections.Generic;
using System.Linq;
using News.Common;

namespace News.Feed.AcquireMedia
{
    /// <summary>
    /// Turns the sources of a query into the wire codes the server takes. The leaves of the sources
    /// tree are wires (numeric codes); a group stands for all wires below it.
    /// </summary>
    internal static class SourcesEncoding
    {
        /// <summary>
        /// Returns the wires of the included sources (every wire when none are named) less those of
        /// the excluded ones, comma separated, or "" when none are left. Each source is a path of
        /// codes joined by '\' whose last code names the node; unknown codes are skipped.
        /// </summary>
        public static string Encode(string sources, string sourcesExcluded, NodeData tree)
        {
            var included = new List<string>();
            if (string.IsNullOrEmpty(sources))
            {
                AddWires(tree, included);
            }
            else
            {
                foreach (string code in Codes(sources))
                {
                    AddWires(Find(tree, code), included);
                }
            }

            var excluded = new List<string>();
            foreach (string code in Codes(sourcesExcluded))
            {
                AddWires(Find(tree, code), excluded);
            }

            return string.Join(",", included.Except(excluded).ToArray());
        }

        private static IEnumerable<string> Codes(string sources)
        {
            return (sources ?? "").Split(new[] { NewsSubscriptionQuery.Delimiter }, StringSplitOptions.RemoveEmptyEntries)
                .Select(source => source.Substring(source.LastIndexOf('\\') + 1));
        }

        private static NodeData Find(NodeData node, string code)
        {
            if (string.Equals(node.Code, code, StringComparison.OrdinalIgnoreCase))
            {
                return node;
            }
            return node.Children.Select(child => Find(child, code)).FirstOrDefault(found => found != null);
        }

        private static void AddWires(NodeData node, List<string> wires)
        {
            if (node == null)
            {
                return;
            }
            if (node.Children.Count == 0)
            {
                if (!string.IsNullOrEmpty(node.Code))
                {
                    wires.Add(node.Code);
                }
                return;
            }
            foreach (NodeData child in node.Children)
            {
                AddWires(child, wires);
            }
        }
    }
}
