using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  /// Open position data, read only apart from Reset and Update.
  /// </summary>
  public interface IOpenPositionData
  {
    /// <summary>
    /// The other values are only meaningful while this is true.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    ///   Gets the position id.
    /// </summary>
    int PositionId { get; }

    /// <summary>
    ///   Gets the account.
    /// </summary>
    string Account { get; }

    ///<summary>Gets the allocation key ID.</summary>
    int AllocationKeyId { get; }

    /// <summary>
    ///   Gets the position build up.
    /// </summary>
    bool PositionBuildUp { get; }

    /// <summary>
    ///   Gets the correlation type.
    /// </summary>
    CorrelationTypes CorrelationType { get; }

    /// <summary>
    ///   Gets the buy sell.
    /// </summary>
    BuySellType BuySell { get; }

    /// <summary>
    ///   Gets the instrument.
    /// </summary>
    Instrument Instrument { get; }

    double Amount { get; }

    double OpenPrice { get; }

    double OpenCost { get; }

    System.DateTime ValueDate { get; }

    /// <summary>
    /// Identifier of the related item.
    /// </summary>
    int RelatedId { get; }

    int TradeMakerId { get; }

    int StrategyId { get; }

    ///<summary>Gets the bond ID, if the instrument is a bond, 0 otherwise</summary>
    int ContractId { get; }

    ///<summary>Gets the PositionInfo for any external use</summary>
    PositionInfo PositionInfo { get; }

    ///<summary>Returns true if the position is an open position.</summary>
    bool IsOpen { get; }

    #region methods

    /// <summary>
    /// Clears the data held by this position.
    /// </summary>
    void Reset();

    #endregion
    /// <summary>
    /// Profit or loss at the given close price; closeConversionRate returns the rate that was used.
    /// </summary>
    double CalculateProfitLoss(Account account, double closePrice, double closeCost, InstrumentData instrument,
      double currentExchangeRateInstrumentToAccountRaw, double currentExchangeRateInstrumentToAccountCutPercent, 
      out double closeConversionRate);

    /// <summary>
    /// This overload picks the close price from the order type and the bid and ask prices.
    /// </summary>
    double CalculateProfitLoss(Account account, OrderType orderType, double bidPrice, double askPrice, double orderPrice, double closeCost,
      InstrumentData instrument, double currentExchangeRateInstrumentToAccountRaw, double currentExchangeRateInstrumentToAccountCutPercent, 
      out double closeConversionRate);
    /// <summary>
    /// Replaces the data with the given PositionInfo.
    /// </summary>
    void Update(PositionInfo positionInfo);
  }
}
