using System;
using System.Windows.Forms;
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// Interface for a option tile control which displays the top of the book for a given forex option contract 
    /// </summary>
    public interface IOptionTileControl
    {
        /// <summary>
        /// Event raised when a trade has been requested by the user.
        /// </summary>
        event EventHandler<OptionTileTradeRequestedEventArgs> TradeRequested;
        
        /// <summary>
        /// Gets or sets the context menu strip associated with this control.
        /// </summary>
        ContextMenuStrip ContextMenuStrip { get; set; }
        
        /// <summary>
        /// Gets or sets the view model item to display in this control.
        /// </summary>
        IOptionViewModelItem ViewModelItem { get; set; }

        /// <summary>
        /// Tile Visible
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Tab Order Index
        /// </summary>
        int TabIndex { get; set; }

        /// <summary>
        /// Raised when the tile receives focus, matching the Control event of the same name.
        /// </summary>
        event EventHandler Enter;

        /// <summary>
        /// Raised when updating the tile's display throws, so the host can react instead of the
        /// control failing silently.
        /// </summary>
        event EventHandler<EventArgs> ExceptionUpdatingUI;

        /// <summary>
        /// Cartesian Tile Position
        /// </summary>
        Point Location { get; set; }

        /// <summary>
        /// Tile Size
        /// </summary>
        Size Size { get; set; }

        /// <summary>
        /// Logical Tile Position
        /// </summary>
        Point TileCoordinates { get; set; }

        /// <summary>
        /// Tool Tip Provider for Tile
        /// </summary>
        ToolTip ToolTipProvider { get; }
    }
}
