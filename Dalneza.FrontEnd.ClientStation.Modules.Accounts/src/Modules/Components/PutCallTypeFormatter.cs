/*
 * Shows put or call as the StringHelper display string for the enum value; the text depends only
 * on that value, not on the position.
 */
using Dalneza.Mits2.Communication;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class PutCallTypeFormatter : PositionPropertyFormatter<PutCallType>
    {
        protected override object FormatValue(PutCallType propertyValue, IPositionModelItem openOrder)
        {
            return StringHelper.GetString(propertyValue);
        }
    }
}
