/*
 * Percent-snapping tick scheme for a related order's stop price, reading StopPrice and reporting
 * itself as a stop order. Its direction mapping is the reverse of the limit scheme: for a buy
 * primary, Up becomes Down and anything else becomes Up, and a sell primary inverts this.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Helpers
{
    public class RelatedStopPercentSnappingTickSizeScheme : PercentSnappingTickSizeSchemeBase
    {
        public RelatedStopPercentSnappingTickSizeScheme(IRelatedOrdersModel dataProvider)
            : base(dataProvider)
        {
        }

        protected override PriceDirection GetPriceDirection(PriceDirection percentDirection)
        {
            if (percentDirection != PriceDirection.Up)
                return DataProvider.PrimaryOrderIsBuy ? PriceDirection.Up : PriceDirection.Down;
            return DataProvider.PrimaryOrderIsBuy ? PriceDirection.Down : PriceDirection.Up;
        }

        protected override double CurrentRawPrice { get { return DataProvider.StopPrice; } }

        protected override bool IsStopOrder { get { return true; } }
    }
}
