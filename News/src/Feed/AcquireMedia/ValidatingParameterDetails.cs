/*
 * Adapts a prefix and an XmlTree to IParameterDetails. Each value is cut to the text after its
 * last backslash and prefixed, then either wrapped as a single RawMatch or checked against the
 * tree.
 */
using System.Collections.Generic;

using News.Feed.AcquireMedia.FilterString;

namespace News.Feed.AcquireMedia
{
    class ValidatingParameterDetails : IParameterDetails
    {
        private string _prefix;
        private XmlTree _tree;

        public ValidatingParameterDetails(string prefix, XmlTree tree)
        {
            _prefix = prefix;
            _tree = tree;
        }

        /// <summary>
        /// With no backslash, LastIndexOf gives -1 and the whole value is kept. With prefix "P",
        /// the value "a\b\c" gives "Pc".
        /// </summary>
        public IList<IMatch> GetFullParameter(string value)
        {
            return new List<IMatch>() 
            {
                new RawMatch(_prefix + value.Substring(value.LastIndexOf('\\') + 1)) 
            };
        }

        public bool IsValid(string value)
        {
            return _tree.IsNodeValid(_prefix + value.Substring(value.LastIndexOf('\\') + 1)) ;
        }
    }
}
