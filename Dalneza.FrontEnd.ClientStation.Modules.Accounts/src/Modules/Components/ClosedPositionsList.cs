/*
 * Keeps a set of closed-position items, keyed by ItemId, in step with each full snapshot passed to
 * Update, then raises one ListChanged event that reports what changed. Items already held are
 * updated in place through UpdateState, so their instances persist across snapshots. Unknown items
 * are stored as given, and held keys missing from the snapshot are dropped.
 * ClosedPositionsListChangedEventArgs carries the added, updated and removed lists plus a
 * highlight flag.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    using System;
    using System.Collections.Generic;

    using Dalneza.FrontEnd.Utils;
    using Dalneza.Mits2.Communication.Clients;

    public class ClosedPositionsList: NotifyPropertyChangedBase
    {
        private readonly Dictionary<string, ClosedPositionModelItem> _items =
            new Dictionary<string, ClosedPositionModelItem>();

        public event EventHandler<ClosedPositionsListChangedEventArgs> ListChanged;

        private void OnListChanged(ClosedPositionsListChangedEventArgs args)
        {
            ListChanged.SafeInvoke(this, args);
        }

        public IEnumerable<ClosedPositionModelItem> AllItems { get { return this._items.Values; } }

        public void Update(IEnumerable<ClosedPositionModelItem> positionItems, bool highlightItems)
        {
            // Highlighting is forced off when the list was empty before this call, so the first
            // fill, where every item counts as added, is not highlighted.
            highlightItems = highlightItems && 0 < this._items.Count;
            // Starts with every held key and strikes off each key seen in the snapshot, so the
            // keys left after the loop are exactly those the snapshot lacks.
            var leftItemsToBeRemoved = new List<string>(this._items.Keys);
            var addedPositions = new List<ClosedPositionModelItem>();
            var updatedPositions = new List<ClosedPositionModelItem>();
            var removedPositions = new List<ClosedPositionModelItem>();

            foreach (var update in positionItems)
            {
                leftItemsToBeRemoved.Remove(update.ItemId);
                ClosedPositionModelItem current;
                // A known item keeps its instance; it is reported as updated only when UpdateState
                // returns true.
                if (this._items.TryGetValue(update.ItemId, out current))
                {
                    var valueChanged = current.UpdateState(update);
                    if (valueChanged)
                    {
                        updatedPositions.Add(current);
                    }
                }
                else
                {
                    // not contained item, place it to the list
                    addedPositions.Add(update);
                    // If the snapshot repeats an ItemId, the second occurrence takes the branch
                    // above and updates the item stored here.
                    this._items[update.ItemId] = update;
                }
            }

            foreach (var removeKey in leftItemsToBeRemoved)
            {
                var val = this._items[removeKey];
                this._items.Remove(removeKey);
                removedPositions.Add(val);
            }

            // Raised on every call, even when all three lists are empty.
            this.OnListChanged(new ClosedPositionsListChangedEventArgs(addedPositions, removedPositions, updatedPositions, highlightItems));
        }
    }

    public class ClosedPositionsListChangedEventArgs: EventArgs
    {
        public List<ClosedPositionModelItem> AddedPositions { get; private set; }
        public List<ClosedPositionModelItem> UpdatedPositions { get; private set; }
        public List<ClosedPositionModelItem> RemovedPositions { get; private set; }
        public bool HighlightItems { get; private set; }

        public ClosedPositionsListChangedEventArgs(
            List<ClosedPositionModelItem> addedPositions,
            List<ClosedPositionModelItem> removedPositions,
            List<ClosedPositionModelItem> updatedPositions,
            bool highlightItems)
        {
            this.AddedPositions = addedPositions;
            this.RemovedPositions = removedPositions;
            this.UpdatedPositions = updatedPositions;
            this.HighlightItems = highlightItems;
        }
    }
}
