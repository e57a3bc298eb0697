/*
 * Forex trade logic contract that adds forward-date choice, option parameters, spot and swap
 * quotes and option info to the shared trade logic and validation contracts. The option parameters
 * are put/call, strike, barriers with activation flags, expiry, cut and strategy. Settable members
 * let a ticket drive the trade, and read-only ones report dates, cost, quotes and option info.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;

namespace Dalneza.FrontEnd.ClientStation
{
  public interface IForexTradeLogic : IValidator, ITradeLogic
  {
    ForwardDate[] SupportedForwardDates { get; }

    DateTime MinForwardDate { get; }

    #region Properties
    IForexTrade TradeObject { get; }
    
    ForwardDate ForwardDate { get; set; }

    PutCallType PutCallType { get; set; }

    bool CashSettled { get; set; }

    double Strike { get; set; }

    double LowerBarrier { get; set; }

    bool IsLowerBarrierActive { get; set; }

    double UpperBarrier { get; set; }

    bool IsUpperBarrierActive { get; set; }

    ExpirationCut ExpirationCut { get; set; }

    DateTime MinExpiryDate { get; }

    DateTime DefaultExpiryDate { get; }

    DateTime ExpiryDate { get; set; }

    int ContractId { get; set; }

    ForexOptionStrategyTypes StrategyType { get; set; }

    double OptionContractSize { get; set; }

    DateTime ValueDate { get; }

    double Cost { get; }

    double SpotBid { get; }

    double SpotAsk { get; }

    double SwapBid { get; }

    double SwapAsk { get; }

    DateTime SpotValueDate { get; }

    bool IsForexOptionInfoValid { get; }

    IForexOptionInfo ForexOptionInfo { get; }

    #endregion

    #region Methods
    /// <summary>
    /// Takes the market side, so a buy and a sell can differ in whether an options trade can be
    /// evaluated.
    /// </summary>
    bool CanEvaluateOptionsTrade(MarketSide side);
    #endregion

    /// <summary>
    /// Has region individual
    /// </summary>
    bool HasForexRtcPrices { get; }
  }
}
