using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// Interface for a control that displays a collection of options tiles 
    /// </summary>
    public interface IOptionTileGridControl
    {
        /// <summary>
        /// Gets the Tile location based on tile coordinates.
        /// </summary>
        Rectangle GetTileLocation(Point tileCoordinates);
    }
}
