/*
 * Lists the five filter trees, the keys of the dictionary that LoadFilterTrees returns.
 */
using AcquireMedia.NewsEdge.API.News;

namespace News.Common
{
    public enum FilterTreeType
    {
        Countries, Sectors, Subjects, Assets, Sources
    }
}
