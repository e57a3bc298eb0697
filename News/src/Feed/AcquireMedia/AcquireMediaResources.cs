using System;
using System.Collections.Generic;
using System.IO;

namespace News.Feed.AcquireMedia
{
    /// <summary>
    /// The text of each resource the feed works from (code trees, maps, the story stylesheet),
    /// filled from the defaults embedded in this assembly. A caller may replace any of them before
    /// handing the set to the feed.
    /// </summary>
    public class AcquireMediaResources : Dictionary<AcquireMediaResourceType, string>
    {
        public AcquireMediaResources()
        {
            foreach (AcquireMediaResourceType type in Enum.GetValues(typeof(AcquireMediaResourceType)))
            {
                using (Stream stream = typeof(AcquireMediaResources).Assembly.GetManifestResourceStream(typeof(AcquireMediaResources).Namespace + ".Resources." + type))
                using (var reader = new StreamReader(stream))
                {
                    this[type] = reader.ReadToEnd();
                }
            }
        }
    }
}
