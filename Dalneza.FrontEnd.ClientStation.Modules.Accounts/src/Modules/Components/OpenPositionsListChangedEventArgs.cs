/*
 * Carries the result of one OpenPositionsList.Update: the positions added, updated and removed,
 * and whether the view should highlight them.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class OpenPositionsListChangedEventArgs : EventArgs
    {
        /// <summary>
        /// A re-parented sub position appears in both AddedPositions and RemovedPositions.
        /// </summary>
        public List<PositionModelItemBase> AddedPositions { get; private set; }
        public List<PositionModelItemBase> UpdatedPositions { get; private set; }
        public List<PositionModelItemBase> RemovedPositions { get; private set; }
        public bool HighlightItems { get; private set; }

        /// <summary>
        /// Takes removed before updated, unlike the property order. The lists are stored as given,
        /// not copied.
        /// </summary>
        public OpenPositionsListChangedEventArgs(List<PositionModelItemBase> addedPositions,
            List<PositionModelItemBase> removedPositions, List<PositionModelItemBase> updatedPositions, bool highlightItems)
        {
            AddedPositions = addedPositions;
            RemovedPositions = removedPositions;
            UpdatedPositions = updatedPositions;
            HighlightItems = highlightItems;
        }
    }
}
