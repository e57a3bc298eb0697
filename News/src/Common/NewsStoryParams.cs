/*
 * Bundles story parts with a translation dictionary and a locale, all set once by the constructor
 * and read-only from outside afterwards. The string constants are fixed key names kept beside them
 * for callers to share.
 */
using System.Collections.Generic;
using News.Common;

namespace News.Common
{
    public class NewsStoryParams
    {
        /// <summary>
        /// Each constant's value is its own name, with the Key suffix dropped where there is one;
        /// for example, RelatedNewsKey is "RelatedNews".
        /// </summary>
        public const string RelatedNewsKey = "RelatedNews";
        public const string SectorsKey = "Sectors";
        public const string SubjectsKey = "Subjects";
        public const string RegionsKey = "Regions";
        public const string CompaniesKey = "Companies";

        public const string SectorLinkTooltip = "SectorLinkTooltip";
        public const string SubjectLinkTooltip = "SubjectLinkTooltip";
        public const string RegionLinkTooltip = "RegionLinkTooltip";
        public const string CompanyLinkTooltip = "CompanyLinkTooltip";

        public const string OpenReportLinkText = "OpenReportLinkText";

        public NewsStoryParts StoryParts { get; private set; }
        public Dictionary<string, string> Translations { get; private set; }
        public string Locale { get; private set; }


        public NewsStoryParams(NewsStoryParts storyParts, Dictionary<string, string> translations, string locale)
        {
            StoryParts = storyParts;
            Translations = translations;
            Locale = locale;
        }
    }
}
