using System;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// NumericField and DateField are the same value, 2|8|16|512 = 538, so a test for one also
    /// matches the other. Combine further bits with OR.
    /// </summary>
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
        NumericField = RightAligned | HiddenInGroupSelector | InitialSortDesc | RightAlignedHeader,
        DateField = RightAligned | HiddenInGroupSelector | InitialSortDesc | RightAlignedHeader
    }
}
