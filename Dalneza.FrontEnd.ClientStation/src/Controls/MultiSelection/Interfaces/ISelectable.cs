/*
 * One side of a multi-selection pair: it is initialized with items and a flag saying whether it is
 * the selector, holds items that can be added, removed and filtered by a text, and raises events
 * for moving items, selection changes and focus changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces
{
    public interface ISelectable
    {
        void Initialize(List<IMultiSelectionItem> items, bool isSelector);
        List<IMultiSelectionItem> GetItems();
        List<IMultiSelectionItem> GetSelectedItems();
        void AddItems(List<IMultiSelectionItem> items);
        void RemoveItems(List<IMultiSelectionItem> items);
        void SetFilter(string filter);

        ImageList ImageList { get; set; }
        int DefaultImageIndex { get; set; }
        bool ElementsRemovable { get; set; }
        string NoItemsSelectedItemText { get; set; }

        event EventHandler<EventArgs> MoveItems;
        event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        event EventHandler<FocusChangedEventArgs> FocusChanged;
    }
}
