/*
 * Describes a position as read-only values plus two computations, so code that only reads or shows
 * a position can depend on this contract instead of a concrete class. Most values come as
 * open/close pairs. Many money values come twice, once plain and once with an InstrumentCurrency
 * suffix. Some prices and exchange rates carry flags marking them as estimates.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Price-formatting members come from IInstrumentPriceFormattingAware, so an implementer must
    /// also meet that contract; none of its members are repeated here.
    /// </summary>
    public interface IPositionModelItem : IInstrumentPriceFormattingAware
    {
        bool IsInAllAccountsMode { get; }
        bool IsCashProduct { get; }
        bool IsMarginProduct { get; }
        bool IsOpen { get; }
        bool UsesRealConversionRate { get; }
        PositionStatus Status { get; }
        bool ShowAccountToBase { get; }
        bool ShowInstrumentToAccount { get; }
        bool ConversionHappening { get; }
        TradeType TradeType { get; }
        double Amount { get; }
        bool AllowAmountDecimals { get; }
        /// <summary>
        /// Three currency codes apply to the whole item (account base, client base, instrument);
        /// ExposureCurrencyCode is the only code tied to one value.
        /// </summary>
        string AccountBaseCurrencyCode { get; }
        string ClientBaseCurrencyCode { get; }
        string InstrumentCurrencyCode { get; }
        InstrumentTypes InstrumentType { get; }
        InstrumentCategory InstrumentCategory { get; }
        string Symbol { get; }
        string Description { get; }
        ExchangeData Exchange { get; }
        double FigureSize { get; }
        bool IsContractOptionsPosition { get; }
        DateTime OpenValueDate { get; }
        DateTime CloseValueDate { get; }
        PutCallType PutCall { get; }
        DateTime ExpiryDate { get; }
        double Strike { get; }
        /// <summary>
        /// GetOptionType takes the instrument type as an argument instead of reading
        /// InstrumentType, so a caller can ask about a type other than the item's own.
        /// </summary>
        OptionType GetOptionType(InstrumentTypes instrumentType);
        double LowerBarrier { get; }
        double UpperBarrier { get; }
        DateTime PremiumDate { get; }
        DateTime ClosePremiumDate { get; }
        DateTime NoticeDate { get; }
        ExpirationCut ExpirationCut { get; }
        BuySellType BuySell { get; }
        OpenCloseType OpenClose { get; }
        IPrice CurrentPrice { get; }
        IPrice OpenPrice { get; }
        double Open { get; }
        IPrice ClosePrice { get; }
        double Close { get; }
        double PercentPrice { get; }
        OrderInfo LimitOrder { get; }
        OrderInfo StopOrder { get; }
        /// <summary>
        /// Costs, nominal values, exposure, profit/loss and accrued interest values each appear as
        /// a plain value and an InstrumentCurrency variant; the plain name states no currency, so
        /// code adding them together should take every term from the same variant.
        /// </summary>
        PositionCosts OpenCosts { get; }
        PositionCosts OpenCostsInstrumentCurrency { get; }
        PositionCosts CloseCosts { get; }
        PositionCosts CloseCostsInstrumentCurrency { get; }
        double Costs { get; }
        double CostsInstrumentCurrency { get; }
        double NominalValueAtOpen { get; }
        double NominalValueAtOpenInstrumentCurrency { get; }
        double NominalValueAtClose { get; }
        double NominalValueAtCloseInstrumentCurrency { get; }
        double Exposure { get; }
        string ExposureCurrencyCode { get; }
        double ExposureInstrumentCurrency { get; }
        double OpenPriceForProfitLossCalculation { get; }
        double ClosePriceForProfitLossCalculation { get; }
        /// <summary>
        /// The IsAnEstimate flags sit beside ClosePriceForProfitLossCalculation and the open and
        /// close exchange rates, so a reader of those numbers can tell whether they are final
        /// without recomputing them.
        /// </summary>
        bool ClosePriceForProfitLossCalculationIsAnEstimate { get; }
        double OpenExchangeRate { get; }
        double CloseExchangeRate { get; }
        bool OpenExchangeRateInstrumentToAccountIsAnEstimate { get; }
        bool CloseExchangeRateInstrumentToAccountIsAnEstimate { get; }
        double ConversionProfitLoss { get; }
        double RateProfitLoss { get; }
        double RateProfitLossInstrumentCurrency { get; }
        double ProfitLossIncludingCosts { get; }
        double ProfitLossIncludingCostsInstrumentCurrency { get; }
        bool BarrierEventHasOccurred { get; }
        double BondDuration { get; }
        double OpenAccruedInterest { get; }
        double OpenAccruedInterestValue { get; }
        double OpenAccruedInterestValueInstrumentCurrency { get; }
        double CloseAccruedInterest { get; }
        double CloseAccruedInterestValue { get; }
        double CloseAccruedInterestValueInstrumentCurrency { get; }
        double EffectiveYield { get; }
        double OpenInterest { get; }
        /// <summary>
        /// The option figures are plain doubles rather than nullable ones, so the contract has no
        /// built-in way to mark a value as absent.
        /// </summary>
        double Delta  { get; }
        double Gamma  { get; }
        double Theta { get; }
        double Vega { get; }
        double VolatilityMid { get; }
        /// <summary>
        /// As a method with no arguments, CalculatePipsDifference can draw only on the item's own
        /// state.
        /// </summary>
        double CalculatePipsDifference();
        bool UsesLockingOfConversionRates { get; }
    }
}
