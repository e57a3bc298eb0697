/*
 * Builds one OptionTileControl for a grid cell after rejecting a null view-model item, tool tip or
 * parent. The tile takes the given grid coordinates and tool tip, and is placed and sized from the
 * given rectangle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    public class OptionTileGridFactory : IOptionTileGridFactory
    {
        public IOptionTileControl CreateTile(Point tileCoordinates, Rectangle tileLocation, IOptionViewModelItem optionViewModelItem, ToolTip toolTip, OptionTileGridControl parent)
        {
            if (optionViewModelItem == null)
                throw new ArgumentNullException("optionViewModelItem");
            if (toolTip == null)
                throw new ArgumentNullException("toolTip");
            if (parent == null)
                throw new ArgumentNullException("parent");

            // Location and Size both come from tileLocation, so the caller alone decides
            // placement; tileCoordinates is stored as given and is not checked against it.
            var optionTile = new OptionTileControl(optionViewModelItem, parent)
                                 {
                                     TileCoordinates = tileCoordinates, 
                                     Location = tileLocation.Location, 
                                     ToolTipProvider = toolTip, 
                                     Size = tileLocation.Size
                                 };

            return optionTile;
        }
    }
}
