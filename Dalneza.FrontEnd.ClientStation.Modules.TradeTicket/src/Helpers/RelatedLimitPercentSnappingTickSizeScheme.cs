/*
 * Percent-snapping tick scheme for a related order's limit price. It reads the current limit price
 * from the related-orders model and reports itself as not a stop order. A percent direction maps
 * to a price direction by the primary order's side: for a buy primary, Up stays Up and anything
 * else becomes Down, and a sell primary inverts this.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Helpers
{
    public class RelatedLimitPercentSnappingTickSizeScheme : PercentSnappingTickSizeSchemeBase
    {
        public RelatedLimitPercentSnappingTickSizeScheme(IRelatedOrdersModel dataProvider)
            : base(dataProvider)
        {
        }

        protected override PriceDirection GetPriceDirection(PriceDirection percentDirection)
        {
            if (percentDirection != PriceDirection.Up)
                return DataProvider.PrimaryOrderIsBuy ? PriceDirection.Down : PriceDirection.Up;
            return DataProvider.PrimaryOrderIsBuy ? PriceDirection.Up : PriceDirection.Down;
        }

        protected override double CurrentRawPrice { get { return DataProvider.LimitPrice; } }

        protected override bool IsStopOrder { get { return false; } }
    }
}
