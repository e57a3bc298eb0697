using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// Defines methods for creating and disposing FX Options Tiles (used primarily by the
    /// OptionTileGridControl).
    /// </summary>
    public interface IOptionTileGridFactory
    {
        /// <summary>
        /// Create an option tile for the specified option view model item.
        /// </summary>
        /// <param name="tileCoordinates">The location of the option tile in terms of tile coordinates (Point)</param>
        /// <param name="tileLocation">The location of the option tile in screen coordinates (Rectangle)</param>
        /// <param name="optionViewModelItem">A view model item representing an option</param>
        /// <param name="toolTip">The tooltip to use for this control</param>
        /// <param name="parent">The parent grid control hosting the option tile</param>
        /// <returns>A grid control which represents the option</returns>
        IOptionTileControl CreateTile(Point tileCoordinates, Rectangle tileLocation, IOptionViewModelItem optionViewModelItem, ToolTip toolTip, OptionTileGridControl parent);
    }
}
