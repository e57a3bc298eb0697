/*
 * Tells the delay-icon base which price type applies to an open position, taken from the
 * position's close price.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class OpenPositionDelayImageSource : DelayIconFormatterBase
    {
        protected override bool TryGetPriceType(object modelObject, out PriceType priceType)
        {
            // The model object must be an IPositionModelItem; any other type makes this cast
            // throw.
            var model = (IPositionModelItem)modelObject;
            // Positions without a close price, closed positions and term deposits report no price
            // type.
            if (model.ClosePrice == null || model.Status == PositionStatus.Closed || model.InstrumentType == InstrumentTypes.TermDeposit)
            {
                priceType = PriceType.None;
                return false;
            }

            priceType = model.ClosePrice.PriceType;
            return true;
        }
    }
}
