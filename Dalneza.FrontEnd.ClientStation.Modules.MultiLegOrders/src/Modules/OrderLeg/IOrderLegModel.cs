/*
 * Declares one leg of a multi-leg order: its instrument, buy/sell side, integer ratio, and
 * read-only mid volatility and Greeks. It also takes on the sub-trade-logic and price-formatting
 * contracts, raises property change notifications and is disposable.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.OrderLeg
{
    public interface IOrderLegModel : IOrderLegSubTradeLogic, IInstrumentPriceFormattingAware, INotifyPropertyChanged, IDisposable
    {
        #region implements IOrderLegModel

        InstrumentData InstrumentData { get; set; }

        OrderBuySellType BuySell { get; set; }

        /// <summary>
        /// The current ratio amount for this leg.
        /// </summary>
        int Ratio { get; set; }

        double VolatilityMid { get; }
        double GreeksDeltaMid { get; }
        double GreeksGammaMid { get; }
        double GreeksThetaMid { get; }
        double GreeksVegaMid { get; }
        double GreeksRhoMid { get; }
        #endregion
    }
}
