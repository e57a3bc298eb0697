/*
 * Formats a position's double price through ConditionalPriceFormatter, with the row-based blanking
 * rule switched off and EmptyValueForZero added to the flags the base derives from the instrument
 * data.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class AveragePriceFormatter : ConditionalPriceFormatter
    {
        public AveragePriceFormatter(bool showPercentage = false)
            : base(showPercentage)
        {
        }

        protected override bool EmptyPriceCondition(IPositionModelItem modelItem)
        {
            return false;
        }

        protected override PriceFormatFlags GetFormatFlags(InstrumentData instrumentData)
        {
            return base.GetFormatFlags(instrumentData) | PriceFormatFlags.EmptyValueForZero;
        }
    }
}
