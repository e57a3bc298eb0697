/*
 * Declares the display options a price display reads, all read-only except two: the font
 * configuration and the grid view state.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    ///   Interface defining the display settings for an instance of <see cref = "PriceDisplayModule" />.
    /// </summary>
    public interface IPriceDisplayModuleSettings
    {
        #region Properties

        bool ShowPriceMovement { get; }
        bool ShowHighLow { get; }
        bool ShowNetPosition { get; }
        bool ShowForwardDate { get; }
        bool ShowSpotPrice { get; }
        bool ShowSwapPrice { get; }
        bool HighlightFade { get; }
        ItemHighlightDuration HighlightDuration { get; }
        /// <summary>
        /// Only this property and GridViewState have setters, so a saver can write back font and
        /// layout through this interface while every other option stays read-only.
        /// </summary>
        FontConfiguration FontConfiguration { get; set; }
        GridViewState GridViewState { get; set; }

        #endregion
    }
}
