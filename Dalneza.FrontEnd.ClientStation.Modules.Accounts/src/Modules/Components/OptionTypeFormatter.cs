/*
 * Shows an option type as the StringHelper display string for the enum value; the position is not
 * consulted.
 */
using Dalneza.Mits2.Communication;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class OptionTypeFormatter : PositionPropertyFormatter<OptionType>
    {
        protected override object FormatValue(OptionType propertyValue, IPositionModelItem modelItem)
        {
            return StringHelper.GetString(propertyValue);
        }
    }
}
