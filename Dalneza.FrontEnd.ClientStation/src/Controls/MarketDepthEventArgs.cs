/*
 * Describes one price level on one side of a market depth display, with validity helpers that
 * treat NaN as a missing value.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    using System;

    public class MarketDepthEventArgs : EventArgs
    {
        public MarketDepthEventArgs(MarketSide side, int index, double price, double size, double accumulatedSize, int orderCount)
        {
            Price = price;
            Size = size;
            AccumulatedSize = accumulatedSize;
            OrderCount = orderCount;
            Index = index;
            Side = side;
        }

        public double Price { get; private set; }
        public double Size { get; private set; }
        public double AccumulatedSize { get; private set; }
        public int OrderCount { get; private set; }
        public int Index { get; private set; }
        public MarketSide Side { get; private set; }

        public bool IsPriceValid { get { return !double.IsNaN(Price); } }
        /// <summary>
        /// A size must also be above zero to count, so a zero or negative size is reported invalid
        /// just like NaN.
        /// </summary>
        public bool IsSizeValid { get { return !double.IsNaN(Size) && Size > 0; } }
        public bool IsAccumulatedSizeValid { get { return !double.IsNaN(AccumulatedSize) && AccumulatedSize > 0; } }
        /// <summary>
        /// Only indices 0 to 4 are accepted.
        /// </summary>
        public bool IsIndexValid { get { return Index >= 0 && Index < 5; } }
    }
}
