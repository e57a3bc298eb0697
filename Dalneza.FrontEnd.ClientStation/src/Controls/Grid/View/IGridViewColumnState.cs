namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Interface that is used to draw the gear icon on a grid
    /// </summary>
    public interface IGridViewColumnState
    {
        /// <summary>
        /// Visibility and presence in the selectors are separate flags, so a hidden column can
        /// still be offered in the column selector.
        /// </summary>
        bool Visible { get; }

        bool AppearsInColumnSelector { get; }

        bool AppearsInGroupSelector { get; }

        string DisplayTextForColumnSelector { get; }

        string Name { get; }

        bool AlwaysCheckedInColumnSelector { get; }
    }
}
