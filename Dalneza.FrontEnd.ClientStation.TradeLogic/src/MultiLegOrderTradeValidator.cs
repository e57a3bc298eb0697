using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Validates multi-leg orders. Their price is the combined price of the legs, so its ticks come
    /// from the tick size set for the order, or else from the multi-leg tick size scheme of the
    /// instrument chosen for it.
    /// </summary>
    public class MultiLegOrderTradeValidator : TradeValidator
    {
        /// <summary>
        /// A tick size set for the order; null when the tick size instrument decides.
        /// </summary>
        public double? TickSize { get; set; }

        public InstrumentData TickSizeInstrument { get; set; }

        public double GetTickSize(double price, TickSizeType tickSizeType)
        {
            return GetTickSize(price, TickSizeInstrument, tickSizeType);
        }

        protected override double GetTickSize(double price, InstrumentData instrument, TickSizeType tickSizetype)
        {
            if (TickSize.HasValue)
            {
                return TickSize.Value;
            }

            return base.GetTickSize(price, TickSizeInstrument ?? instrument, TickSizeType.MultiLegOrder);
        }
    }
}
