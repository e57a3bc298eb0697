/*
 * Keeps the ids of read news items in memory, in the order they were added, and raises
 * ItemsReadUpdated after every mark or unmark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components;

namespace Dalneza.FrontEnd.ClientStation.Services
{
    public interface IReadNewsService : IDisposable
    {
        bool IsItemRead(string id);
        event EventHandler<EventArgs> ItemsReadUpdated;
        void MarkItemAsRead(News2HeadlineModelItem newsItem);
        void MarkItemAsUnread(News2HeadlineModelItem newsItem);
    }

    public class ReadNewsService : IReadNewsService
    {
        private const int ReadIdsMaximum = 900;
        private const int ReadIdsChunkSize = 100; 
        /// <summary>
        /// Oldest ids sit at the front, which is what the trimming in MarkItemAsRead removes.
        /// </summary>
        private readonly List<string> _readItems = new List<string>();

 
        public bool IsItemRead(string id)
        {
            return _readItems.Contains(id);
        }

        public event EventHandler<EventArgs> ItemsReadUpdated;
        private void OnItemsReadUpdated()
        {
            ItemsReadUpdated.SafeInvoke(this, new EventArgs());
        }

        public void MarkItemAsRead(News2HeadlineModelItem newsItem)
        {
            if (!_readItems.Contains(newsItem.Id))
            {
                _readItems.Add(newsItem.Id);
                // Once the list exceeds 1000 ids, the oldest 100 are dropped, so adding the 1001st
                // id leaves 901.
                if (_readItems.Count > 1000)
                {
                    _readItems.RemoveRange(0, ReadIdsChunkSize);
                }
            }
            // Raised even when the id was already marked.
            OnItemsReadUpdated();
        }

        public void MarkItemAsUnread(News2HeadlineModelItem newsItem)
        {
            // Removing an id that is absent changes nothing, but the event still fires.
            _readItems.Remove(newsItem.Id);
            OnItemsReadUpdated();
        }

        public void Dispose()
        {
            _readItems.Clear();
        }
    }
}
