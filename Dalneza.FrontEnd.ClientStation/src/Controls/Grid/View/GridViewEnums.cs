/*
 * Mode enums for the grid view. Each holds exclusive choices numbered from 0 in declaration order,
 * and the trailing names are aliases that share an earlier member's value, so switches and
 * comparisons treat them identically.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public enum CellBorderStyle
    {
        None,
        Single,
        /// <summary>
        /// NotSet is 2, and Empty aliases None, so a default-initialized style is None.
        /// </summary>
        NotSet,
        Empty = None
    }

    public enum GridViewAutoSizeColumnsMode
    {
        None,
        ColumnHeader,
        AllCellsExceptHeader,
        AllCells,
        DisplayedCellsExceptHeader,
        DisplayedCells,
        Fill,
        AllCellsUntilUserResize
    }

    public enum GridViewColumnSortMode
    {
        /// <summary>
        /// AutomaticTriState is 0, so an unset sort mode equals tri-state sorting.
        /// </summary>
        AutomaticTriState,
        AutomaticBiState,
        ProgrammaticShowGlyph,
        ProgrammaticNoGlyph,
        // Sorted by the view model only; the header shows the glyph.
        None,
        NotSortable,
        Programmatic,
        ProgrammaticSwitch,
        Custom,
        Label,
        CellValue,
        IconForeColor,
        Keep,
        NumericDescending,
        // A header click steps None, initial order, reverse order, None.
        Automatic = AutomaticTriState
    }

    public enum GridViewHitTestType
    {
        None,
        Cell,
        ColumnHeader
    }

    public enum GridViewScrollMode
    {
        RetainScrollIndex,
        KeepFirstDisplayedRowAtTop,
        KeepFocusRowInView,
        // The position is not restored after a refresh.
        Immediate = KeepFocusRowInView
    }

    public enum GridViewSelectionMode
    {
        FullRowSelection,
        SingleFullRowSelection,
        None,
        FullRowSelect = FullRowSelection,
        /// <summary>
        /// FullRowSelect and CellSelect both equal FullRowSelection (0), so CellSelect cannot be
        /// told apart from it.
        /// </summary>
        CellSelect = FullRowSelection,
        Single = SingleFullRowSelection
    }

    public enum GroupHeaderType
    {
        NotSet,
        FullWidth,
        Indented,
        SummaryData,
        CustomDrawnFullWidth,
        CustomDrawnIndented,
        /// <summary>
        /// Custom is 4 and Icon is 5, the two custom-drawn styles.
        /// </summary>
        Custom = CustomDrawnFullWidth,
        Icon = CustomDrawnIndented
    }
}
