/*
 * Declares the callback that receives one fetched Story.
 */
namespace News.Common
{
    public delegate void NewsStoryReady(Story story);
}
