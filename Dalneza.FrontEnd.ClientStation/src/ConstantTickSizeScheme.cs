using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// A tick size scheme with one tick size for every price, as distances counted in whole pips
    /// or ticks use (tick size 1). Its single band starts at 0 and has no upper end.
    /// </summary>
    public sealed class ConstantTickSizeScheme : ITickSizeScheme
    {
        private readonly double _tickSize;

        public ConstantTickSizeScheme(double tickSize)
        {
            _tickSize = tickSize;
        }

        public double GetTickSize(double price)
        {
            return _tickSize;
        }

        public double GetTickSize(double price, PriceDirection direction)
        {
            return _tickSize;
        }

        public double GetTickSizeRange(double price, PriceDirection direction, out double lowPrice, out double highPrice)
        {
            lowPrice = 0;
            highPrice = double.MaxValue;
            return _tickSize;
        }
    }
}
