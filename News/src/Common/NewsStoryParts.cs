using System;
using AcquireMedia.NewsEdge.API.News;

namespace News.Common
{
    /// <summary>
    /// Bit flags meant to be combined with |; each part is a distinct power of two, and no member
    /// uses 512.
    /// </summary>
    [Flags]
    public enum NewsStoryParts
    {
        Body = 1,
        Headline = 2,
        Date = 4,
        Image = 8,
        PrintIcon = 16,
        RelatedNewsCompanies = 32,
        RelatedNewsSectors = 64,
        RelatedNewsSubjects = 128,
        RelatedNewsRegions = 256,
        IncludeRelatedLinks = 1024,
        OutputFullHtml = 2048,
        ShowHeadlinesPlaintext = 4096,
        ShowOpenReportLink = 8192,
        AllRelatedNews = RelatedNewsCompanies | RelatedNewsSectors | RelatedNewsSubjects | RelatedNewsRegions | IncludeRelatedLinks,
        AllFragment = Body | Headline | Date | Image | PrintIcon | AllRelatedNews | ShowOpenReportLink,
        /// <summary>
        /// All only adds OutputFullHtml to AllFragment, so ShowHeadlinesPlaintext is in neither.
        /// </summary>
        All = AllFragment | OutputFullHtml,
        /// <summary>
        /// The story without its advertising image: its body.
        /// </summary>
        NoAd = Body,
        /// <summary>
        /// The story without its headline and date (its window or panel shows the headline): its body.
        /// </summary>
        NoHeader = Body,
        /// <summary>
        /// The companies the story is about.
        /// </summary>
        CompanyHeader = RelatedNewsCompanies,
        /// <summary>
        /// The related news footer with its links.
        /// </summary>
        StoryFooter = AllRelatedNews
    }
}
