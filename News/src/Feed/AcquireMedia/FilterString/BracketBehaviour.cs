/*
 * Lists three bracket modes for the assembly: Default, ForceNone and ForceUse.
 */
namespace News.Feed.AcquireMedia.FilterString
{
    internal enum BracketBehaviour
    {
        Default,
        ForceNone,
        ForceUse,
    }
}
