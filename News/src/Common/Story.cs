/*
 * Holds one news story as a property bag: id, text, title, provider and PDF service URL, plus
 * string-to-string maps for assets, regions, sectors and subjects and a string-to-int relevance
 * map.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace News.Common
{
    public class Story
    {
        // the story as retrieved from acquiremedia
        public string Id { get; set; }
        public string StoryText { get; set; }

        /// <summary>
        /// The maps are not created in this class, so each one stays null until a caller assigns
        /// it.
        /// </summary>
        public Dictionary<string, string> AssetMap { get; set; }
        public Dictionary<string, string> RegionMap { get; set; }
        public Dictionary<string, string> SectorMap { get; set; }
        public Dictionary<string, string> SubjectMap { get; set; }
        public Dictionary<string, int> RelevanceMap { get; set; }
        public string ProviderId { get; set; }
        public string Title { get; set; }

        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        public string PDFServiceURL { get; set; }
    }
}
