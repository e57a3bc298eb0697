/*
 * Holds one news headline's fields; Equals and GetHashCode compare Id alone, so two headlines
 * sharing an Id count as the same item in sets and dictionaries, whatever their text or time.
 */
using System;

namespace News.Common
{
    public class Headline
    {
        public string Id { get; set; }
        public string HeadlineText { get; set; }
        public DateTime DateTime { get; set; }
        public string Provider { get; set; }
        public string Assets { get; set; }
        public bool IsHot { get; set; }

        public override bool Equals(object obj)
        {
            Headline h  = obj as Headline;
            if (h == null) return false;
            return Id == h.Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
