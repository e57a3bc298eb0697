namespace News.Manager
{
    using System.Collections.Generic;
    using System.Globalization;

    using News.Common;

    /// <summary>
    /// Headline cache which allows fast lookup of ID indexes.
    /// </summary>
    internal class HeadlineCache
    {
        /// <summary>
        /// Compared with the headline count; IsFull is true once the count reaches this limit.
        /// </summary>
        private int _sizeLimit;
        private ILog _logger;
        private HeadlineCacheLimitMode _sizeLimitMode;

        // We need the _headlines list to allow fast random access, given a certain index
        // The _dictionary allows fast lookup of whether a headline already exists
        private List<Headline> _headlines = new List<Headline>();
        /// <summary>
        /// Keyed by headline text plus time, not by Id, so the same story under two Ids can be
        /// detected.
        /// </summary>
        private Dictionary<string, Headline> _dictionary = new Dictionary<string, Headline>();

        public HeadlineCache(ILog logger, int sizeLimit, HeadlineCacheLimitMode sizeLimitMode)
        {
            _logger = logger;
            _sizeLimit = sizeLimit;
            _sizeLimitMode = sizeLimitMode;
        }

        /// <summary>
        /// Clear the cache - remove all headlines.
        /// </summary>
        public void Clear()
        {
            _headlines.Clear();
            _dictionary.Clear();
        }

        /// <summary>
        /// Find the cached position of a headline with a certain Id.
        /// </summary>
        /// <param name="storyId">Id of news headline.</param>
        /// <returns>Numeric index of that headline in the cache (0 at end, and incrementing towards oldest news). Or -1 if the item is not in the cache.</returns>
        public int GetIndexForStoryId(string storyId)
        {
            // Linear scan on the Id; the dictionary cannot help because it is not keyed by Id.
            for (int i = 0; i < _headlines.Count; i++)
            {
                if (_headlines[i].Id == storyId)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Return a page of headlines from cache.
        /// </summary>
        /// <param name="pageBaseIndex">Index to start returning items.</param>
        /// <param name="pageSize">Number of items to return.</param>
        /// <returns>Page of headlines.</returns>
        public List<Headline> GetPage(int pageBaseIndex, int pageSize)
        {
            int thisPageSize = pageSize;
            // Clamps the page to the items left from the base index, e.g. count 25, base 20, size
            // 10 gives 5.
            if (thisPageSize > _headlines.Count - pageBaseIndex)
            {
                thisPageSize = _headlines.Count - pageBaseIndex;
            }

            // A base index past the end gives a negative size; it becomes an empty page rather
            // than an exception from GetRange.
            if (thisPageSize < 0)
            {
                thisPageSize = 0;
            }

            if (thisPageSize > 0)
            {
                return _headlines.GetRange(pageBaseIndex, thisPageSize);
            }
            return new List<Headline>();
        }

        /// <summary>
        /// Add a group of headlines to the end of the cache - only adding any that are not already there.
        /// </summary>
        /// <param name="enumerable">Read-only collection of headlines.</param>
        /// <returns>List of headlines that were actually added to cache (and which hadn't already been considered duplicates).</returns>
        public List<Headline> AddHeadlinesToEnd(IEnumerable<Headline> enumerable)
        {
            // Copied so duplicates can be removed without changing the caller's collection; this
            // copy is what gets returned.
            var listHeadlines = new List<Headline>(enumerable);

            for (var i = 0; i < listHeadlines.Count; i++)
            {
                Headline listHeadline = listHeadlines[i];

                // For some AcquireMedia test/demo users, polling access to a sometimes randomly generates empty headlines
                if (listHeadline.HeadlineText != null)
                {
                    // Note not just adding the headlines in one fell swoop, as we want to handle any duplicates
                    Headline existingHeadlineItem;
                    // A match on text and time alone is not enough; the Id check below also has to
                    // agree.
                    if (_dictionary.TryGetValue(GetHeadlineDictionaryKey(listHeadline), out existingHeadlineItem))
                    {
                        // Expect IDs must be like /ID/lsnews/ed0/20140430/I3942660, and be able to substring to:
                        // /ID/lsnews/ed0/XXXXXXXX/  and:
                        // /XXXXXXXXXXXXXXXXXXXXXXXX
                        string storyId1 = existingHeadlineItem.Id;
                        string storyId2 = listHeadline.Id;
                        // Ids of equal length match when they agree on the first 20 characters and
                        // from index 26 up to the last character, so only characters 20 to 25 and
                        // the final one may differ. Ids shorter than 27 characters make Substring
                        // throw.
                        if (storyId1.Length == storyId2.Length
                            && storyId1.Substring(0, 20) == storyId2.Substring(0, 20)
                            && storyId1.Substring(26, storyId1.Length - 27) == storyId2.Substring(26, storyId2.Length - 27))
                        {
                            _logger.Debug("[HeadlineCache] Removing duplicate headline: " + listHeadline);

                            // Remove the one from the list, and move back on position in enumeration
                            listHeadlines.RemoveAt(i);
                            // Steps back so the item that moved into slot i after the removal is
                            // still checked.
                            i--;
                        }
                    }
                    else
                    {
                        _dictionary.Add(GetHeadlineDictionaryKey(listHeadline), listHeadline);
                    }
                }
            }

            // Headlines with null text skip the duplicate check and are always added, but are
            // never put in the dictionary.
            _headlines.AddRange(listHeadlines);

            // Trimming happens after adding, so a single large batch can be cut back in the same
            // call.
            LimitSizeOfCache();

            // Only report headlines that survived the size limit.
            listHeadlines.RemoveAll(h => !_headlines.Contains(h));

            return listHeadlines;
        }

        /// <summary>
        /// Returns the dictionary lookup key in the _dictionary member dictionary, by looking up the displayed text of the news story, and its time, to get a unique string.
        /// It doesn't have to be human-readable, so the format is not guaranteed.
        /// </summary>
        /// <param name="listHeadline">A headline.</param>
        /// <returns>Dictionary lookup key.</returns>
        private static string GetHeadlineDictionaryKey(Headline listHeadline)
        {
            // We _could_ use the ID (which isn't even public!) but this is safer in case AcquireMedia feed changes its ID format _again_ :-(
            return listHeadline.HeadlineText + listHeadline.DateTime.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Limit the size of the cache, by removing excessive items from older news.
        /// </summary>
        private void LimitSizeOfCache()
        {
            switch (_sizeLimitMode)
            {
                case HeadlineCacheLimitMode.TruncateItemsFromStart:
                    // Drops the oldest-added items at the front; the dictionary entry goes as well
                    // so the same story can be added again later.
                    while (_headlines.Count > _sizeLimit)
                    {
                        _dictionary.Remove(GetHeadlineDictionaryKey(_headlines[0]));
                        _headlines.RemoveAt(0);
                    }

                    return;
                // Drops the most recently appended items, so the front of the cache stays fixed
                // and page indexes stay valid.
                case HeadlineCacheLimitMode.TruncateItemsFromEnd:
                    while (_headlines.Count > _sizeLimit)
                    {
                        _dictionary.Remove(GetHeadlineDictionaryKey(_headlines[_headlines.Count - 1]));
                        _headlines.RemoveAt(_headlines.Count - 1);
                    }

                    return;
            }
        }

        /// <summary>
        /// Gets headline count.
        /// </summary>
        public int HeadlineCount
        {
            get
            {
                return _headlines.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the cache is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return _headlines.Count == 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the cache is full.
        /// </summary>
        public bool IsFull
        {
            get
            {
                // True at exactly the limit, so the historic search stops asking the feed for more
                // once the cache holds sizeLimit items.
                return _headlines.Count >= _sizeLimit;
            }
        }
    }
}
