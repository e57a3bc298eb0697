/*
 * Kinds of view model change, valued 0 to 9; every member after PropertyChanged aliases one of
 * them.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    public enum ViewModelChangeType
    {
        Refresh = 0,
        Sort = 1,
        Group = 2,
        GroupStateChanged = 3,
        FilterOrHighlight = 4,
        ItemUpdated = 5,
        ItemsAdded = 6,
        ItemsRemoved = 7,
        RowOrderChanged = 8,
        // A property of the view model itself changed; the rows stay as they are.
        PropertyChanged = 9,
        /// <summary>
        /// Six names equal Refresh (0), so a C# switch may hold only one case label among them; a
        /// second is a compile error.
        /// </summary>
        All = Refresh,
        Reset = Refresh,
        Viewmodel = Refresh,
        NewViewModel = Refresh,
        ViewModelCreated = Refresh,
        SourceDataChanged = Refresh,
        SortChanged = Sort,
        GroupsChanged = Group,
        RowsInserted = ItemsAdded,
        /// <summary>
        /// DisplayListChanged shares value 6 with ItemsAdded and RowsInserted.
        /// </summary>
        DisplayListChanged = ItemsAdded,
        ViewModelRowsUpdated = ItemUpdated,
    }
}
