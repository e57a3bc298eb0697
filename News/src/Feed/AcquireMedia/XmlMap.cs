using System;
using System.Collections.Generic;
using System.Xml;

namespace News.Feed.AcquireMedia
{
    /// <summary>
    /// This class maps codes from one set to another set, from the xml version.
    /// It is case insensitive.
    /// </summary>
    public class XmlMap
    {
        private Dictionary<string, string> _dict;
        private Dictionary<string, string> _reverseDict; // to => from, so can look up from code

        /// <summary>
        /// Create a new XmlMap from the given xml resource text.
        /// </summary>
        /// <param name="resource"></param>
        public XmlMap(string resource)
        {
            if (resource == null) throw new ArgumentNullException("resource");
            _dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _reverseDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(resource);

            // GetElementsByTagName finds node elements at any depth, in document order.
            foreach (XmlNode node in doc.GetElementsByTagName("node"))
            {
                string fromCode = null;
                string toCode = null;

                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.LocalName == "from")
                        fromCode = child.InnerText;
                    else if (child.LocalName == "to")
                        toCode = child.InnerText;
                }

                // Add throws on a repeated from-code, so each from-code must appear once; a
                // missing from or to element leaves a null key, which throws here or on the next
                // line.
                _dict.Add(fromCode, toCode);
                // The indexer overwrites, so when two from-codes share a to-code the reverse map
                // keeps the one that comes later in the document.
                _reverseDict[toCode] = fromCode;
            }
        }

        /// <summary>
        /// Retrieve the dictionary map, from-code =-> to-code
        /// </summary>
        public Dictionary<string, string> Map
        {
            get { return _dict; }
        }

        /// <summary>
        /// Retrieve the reverse dictionary map, to-code => from code
        /// </summary>
        public Dictionary<string, string> ReverseMap
        {
            get { return _reverseDict; }
        }

        /// <summary>
        /// Check if the given node code exists in this xml map.
        /// </summary>
        /// <param name="code">The code to check</param>
        /// <returns>True if the given code exists as a node.</returns>
        public bool IsNodeValid(string code)
        {
            return _dict.ContainsKey(code);
        }
    }
}
