/*
 * Describes one page of headlines: its first and last item ids, whether it is streaming, and
 * whether earlier or later pages exist.
 */
namespace News.Common
{
    public class PageData
    {
        /// <summary>
        /// Stores each argument unchanged, nulls included, and the private setters keep these
        /// values fixed once the constructor returns.
        /// </summary>
        public PageData(string firstItemId, string lastItemId, bool isSteaming, bool isPreviousPageAvailable, bool isNextPageAvailable)
        {
            this.FirstItemId = firstItemId;
            this.LastItemId = lastItemId;
            this.IsStreaming = isSteaming;
            this.IsPreviousPageAvailable = isPreviousPageAvailable;
            this.IsNextPageAvailable = isNextPageAvailable;
        }

        public string FirstItemId { get; private set; }
        public string LastItemId { get; private set; }
        public bool IsStreaming { get; private set; }
        public bool IsPreviousPageAvailable { get; private set; }
        public bool IsNextPageAvailable { get; private set; }

    }
}
