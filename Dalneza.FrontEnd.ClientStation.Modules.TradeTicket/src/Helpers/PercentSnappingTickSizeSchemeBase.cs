using System;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Helpers
{
    /// <summary>
    /// Tick size scheme of a related order price entered as a percentage of the base price: one
    /// step moves the related price by one instrument tick in the direction the subclass maps the
    /// percent move to, and never by less than the percentile increment.
    /// </summary>
    public abstract class PercentSnappingTickSizeSchemeBase : ITickSizeScheme
    {
        protected PercentSnappingTickSizeSchemeBase(IRelatedOrdersModel dataProvider)
        {
            if (dataProvider == null) throw new ArgumentNullException("dataProvider");
            DataProvider = dataProvider;
        }

        protected IRelatedOrdersModel DataProvider { get; private set; }

        protected abstract PriceDirection GetPriceDirection(PriceDirection percentDirection);

        protected abstract double CurrentRawPrice { get; }

        protected abstract bool IsStopOrder { get; }

        #region ITickSizeScheme

        public double GetTickSize(double price)
        {
            return double.NaN;
        }

        public double GetTickSize(double currentPercentage, PriceDirection percentDirection)
        {
            double tickSize = PriceValueFormatHelper.GetIncrement(DataProvider.Instrument, PriceValueFormat.Percentile, false);

            if (percentDirection == PriceDirection.NoChange)
            {
                return tickSize;
            }

            var tickDirection = GetPriceDirection(percentDirection) == PriceDirection.Up ? 1 : -1;
            var price = PriceHelper.AddOrderPriceTicks(DataProvider.Instrument, CurrentRawPrice, tickDirection);
            var percentAtNextTick = PriceValueFormatHelper.ConvertAbsolutePriceToPercentage(DataProvider.Instrument, DataProvider.GetBasePrice(), price);

            // The related price can already sit on the next tick; then the percentage moves by
            // one more increment.
            if (currentPercentage == percentAtNextTick)
            {
                percentAtNextTick += percentDirection == PriceDirection.Down ? -tickSize : tickSize;
            }

            return Math.Max(Math.Abs(percentAtNextTick - currentPercentage), tickSize);
        }

        public double GetTickSizeRange(double price, PriceDirection direction, out double lowPrice, out double highPrice)
        {
            lowPrice = 0;
            highPrice = PriceValueFormatHelper.GetMaximum(DataProvider.Instrument, DataProvider.GetBasePrice(),
                PriceValueFormat.Percentile, IsStopOrder, DataProvider.PrimaryOrderIsBuy);

            return GetTickSize(price, direction);
        }

        #endregion
    }
}
