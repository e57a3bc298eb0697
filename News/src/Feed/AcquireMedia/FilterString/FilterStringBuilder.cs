using System;
using System.Collections.Generic;
using System.Text;
using News.Common;

namespace News.Feed.AcquireMedia.FilterString
{
    internal static class FilterStringBuilder
    {
        internal static string Build(NewsSubscriptionQuery query)
        {
            if (query == null) throw new ArgumentNullException("query", "Query parameter is null");
            StringBuilder queryMatch = new StringBuilder();
            List<IMatch> itemList = new List<IMatch>();

            // Each filled-in section adds its own terms, and the root then joins them all so every
            // section must match.
            if (!string.IsNullOrEmpty(query.Filter))
            {
                itemList.AddRange(AdvancedTextMatch.GetMatches(query.Filter));
            }

            if (!string.IsNullOrEmpty(query.SubFilter))
            {
                itemList.AddRange(AdvancedTextMatch.GetMatches(query.SubFilter));
            }

            if (!string.IsNullOrEmpty(query.Sectors))
            {
                string sectors = ResolveInclusionExclusion(query.Sectors, query.SectorsExcluded,
                    DataStructureResources.Instance.Sectors);
                itemList.Add(new OrGroupMatch(ParameterMatch.GetMatches(sectors,
                    DataStructureResources.Instance.SectorValidator)));
            }

            if (!string.IsNullOrEmpty(query.Subjects))
            {
                string subjects = ResolveInclusionExclusion(query.Subjects, query.SubjectsExcluded, 
                    DataStructureResources.Instance.Subjects);
                itemList.Add(new OrGroupMatch(ParameterMatch.GetMatches(subjects, 
                    DataStructureResources.Instance.SubjectValidator)));
            }

            if (!string.IsNullOrEmpty(query.Countries))
            {
                string countries = ResolveInclusionExclusion(query.Countries, query.CountriesExcluded, 
                    DataStructureResources.Instance.Countries);
                itemList.Add(new OrGroupMatch(ParameterMatch.GetMatches(countries, 
                    DataStructureResources.Instance.CountryValidator)));
            }

            if (!string.IsNullOrEmpty(query.Assets))
            {
                // Assets are written without brackets, so their terms are added straight into the
                // parent group.
                itemList.Add(new OrGroupMatch(
                    DataStructureResources.Instance.StockTransformer.GetFullParameters(query.Assets),
                    BracketBehaviour.ForceNone));
            }

            if (!string.IsNullOrEmpty(query.AssetsExcluded))
            {
                itemList.Add(new NotGroupMatch(ParameterMatch.GetMatches(query.AssetsExcluded,
                    DataStructureResources.Instance.StockTransformer)));
            }

            RootMatch rootMatch = new RootMatch(itemList);
            rootMatch.AddMatch(queryMatch);

            // Need a filler string if none is set
            if (queryMatch.Length == 0) return "*";

            return queryMatch.ToString();
        }

        // Just use %orginal - %excluding (word by word)
        private static string ResolveInclusionExclusion(string inclusion, string exclusion, XmlTree tree)
        {
            if (string.IsNullOrEmpty(exclusion) ||
                string.IsNullOrEmpty(inclusion))
                return inclusion;

            StringBuilder newInclusions = new StringBuilder();
            string[] orig = inclusion.Split(' ');
            List<string> excl = new List<string>(exclusion.Split(' '));

            foreach (string o in orig)
            {
                NodeData data = tree.GetNode(o);
                if (data != null)
                {
                    foreach (string inclusionNode in GetInclusionsForNode(excl, data))
                    {
                        if (newInclusions.Length > 0) newInclusions.Append(" ");
                        newInclusions.Append(inclusionNode);
                    }
                }
            }
            return newInclusions.ToString();
        }

        // If the node doesn't have any children that's exluded return a list of this node (a single item list)
        // If some childen exlcuded but some aren't, return those valid children
        // If no children is valid (apart from node) return a list with no nodes.
        //
        // This function is heavily recursive
        private static List<string> GetInclusionsForNode(List<string> exclusions, NodeData data)
        {
            bool foundExclusion = false;

            List<string> validNodeNames = new List<string>();
            foreach (NodeData d in data.Children)
            {
                if (exclusions.Contains(d.Code))
                {
                    foundExclusion = true;
                    // Just skip this node completely
                }
                else
                {
                    // Some node further down the tree isn't in exclusion, so we cannot include 
                    // the root node in our clause, need to include these parameters instead.
                    List<string> childTree = GetInclusionsForNode(exclusions, d);
                    // A child counts as excluded when its subtree came back as anything other than
                    // its own code, which forces the parent to be split into parts.
                    if (childTree.Count != 1 || childTree[0] != d.Code) foundExclusion = true;

                    validNodeNames.AddRange(childTree);
                }
            }

            if (foundExclusion)
            {
                return validNodeNames;
            }

            // If no exlusions founds for this node, just use the code of the root node
            return new List<string> { data.Code };
        }
    }
}
