/*
 * Bit flags for each grid column. Each base member is its own power of two, so settings combine
 * with bitwise OR and are tested with AND. The later members are aliases whose values repeat base
 * flags or None.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    [Flags]
    public enum ColumnSetting
    {
        None = 0,
        NotVisible = 1,
        RightAligned = 2,
        HiddenInColumnSelector = 4,
        HiddenInGroupSelector = 8,
        InitialSortDesc = 16,
        SortFormattedValues = 32,
        SortModeAutomaticTriState = 64,
        SortModeProgrammaticNoGlyph = 128,
        NoAutoSizing = 256,
        RightAlignedHeader = 512,
        /// <summary>
        /// NumericField and DateField hold the same value, 2 + 8 + 16 + 512 = 538, so code cannot
        /// tell them apart.
        /// </summary>
        NumericField = RightAligned | HiddenInGroupSelector | InitialSortDesc | RightAlignedHeader,
        DateField = RightAligned | HiddenInGroupSelector | InitialSortDesc | RightAlignedHeader,
        CenterAligned = 1024,

        // Names the module configurations use. What a column does by default (visible, sortable,
        // resizable, in the selectors, left aligned) carries no bit.
        AlignLeft = None, AllowDecimals = None, AllowMoveSizeHide = None, AvailableInColumnSelector = None,
        /// <summary>
        /// These names are all 0, so HasFlag on any of them is true for every value, and (value
        /// &amp; name) is always 0.
        /// </summary>
        ContentVisibleByDefault = None, DefaultOn = None, GroupSelector = None, HasContents = None,
        Image = None, IsAdvanced = None, IsEnabled = None, IsFocusable = None, IsImage = None,
        IsResizeable = None, IsSortable = None, IsTradeReservedWord = None, IsVisible = None,
        MainColumn = None, NumericHigherPriority = None, PercentSign = None, Qty = None, Resizable = None,
        Sortable = None, TextColumn = None, TextNumericHigherPriority = None, Tooltip = None, Units = None,
        Visible = None, VisibleWithColumnSelector = None,
        AlignRight = RightAligned,
        AlignCenter = CenterAligned,
        CenterTextHorizontal = CenterAligned,
        HiddenByDefault = NotVisible,
        AlwaysVisible = HiddenInColumnSelector,
        Locked = HiddenInColumnSelector,
        NoColumnSelector = HiddenInColumnSelector,
        UserCannotHideColumn = HiddenInColumnSelector,
        NumericSort = InitialSortDesc,
        /// <summary>
        /// IsNumeric is 2 + 16 + 512 = 530, which is NumericField without the HiddenInGroupSelector
        /// bit.
        /// </summary>
        IsNumeric = RightAligned | InitialSortDesc | RightAlignedHeader
    }
}
