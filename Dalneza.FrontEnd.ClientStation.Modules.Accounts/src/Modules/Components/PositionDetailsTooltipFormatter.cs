/*
 * Gives every position-details cell the same tooltip resource text, whatever value or model is
 * passed in.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class PositionDetailsTooltipFormatter : IGridItemPropertyFormatter
    {
        public object FormatValue(object propertyValue, object modelObject)
        {
            return Strings.ToolTipViewPositionDetails;
        }
    }
}
