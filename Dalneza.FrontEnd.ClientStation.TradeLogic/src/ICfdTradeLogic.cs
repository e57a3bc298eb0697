/*
 * Read-only CFD trade figures (interest, costs, borrowing costs, margin, estimated price and value
 * date), with flags saying whether interest rates and borrowing costs are valid. These sit on top
 * of the shared trade logic and validation contracts, and TradeObject gives the typed CFD trade
 * they describe.
 */
using System;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;

namespace Dalneza.FrontEnd.ClientStation
{
  public interface ICfdTradeLogic : ITradeLogic, IValidator
  {
    #region Properties
    double BuyInterest { get; }
    double CostBuy { get; }
    double CostSell { get; }
    double EstimatedCfdPrice { get; }
    bool IsBorrowingCostValid { get; }
    bool IsDirtyPrice { get; }
    bool UseEstimatedCfdPrice { get; }
    bool IsInterestRatesValid { get; }
    double MaintenanceMargin { get; }
    int OneDayInterestDecimals { get; }
    double OrderBorrowingCost { get; }
    double OrderCost { get; }
    double OrderInterest { get; }
    double SellBorrowingCost { get; }
    double SellInterest { get; }
    ICfdTrade TradeObject { get; }
    DateTime ValueDate { get; }
    #endregion
    /// <summary>
    ///   Has region individual
    /// </summary>
    bool HasCfdRtcPrices { get; }
  }
}
