using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// Raised by an option tile when the user clicks its sell or buy price: the tile's contract,
    /// the direction, and where the tile sits on screen so the ticket opens beside it.
    /// </summary>
    public class OptionTileTradeRequestedEventArgs : EventArgs
    {
        public OptionTileTradeRequestedEventArgs(IOptionViewModelItem viewModelItem, BuySellType buySellType, ControlLocation tileScreenLocation)
        {
            ViewModelItem = viewModelItem;
            BuySellType = buySellType;
            TileScreenLocation = tileScreenLocation;
        }

        public IOptionViewModelItem ViewModelItem { get; private set; }

        public BuySellType BuySellType { get; private set; }

        public ControlLocation TileScreenLocation { get; private set; }
    }
}
