/*
 * Always returns null, so the position-details column shows no value text for any input.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class PositionDetailsValueFormatter : IGridItemPropertyFormatter
    {
        public object FormatValue(object propertyValue, object modelObject)
        {
            return null;
        }
    }
}
