using System;
using System.Linq;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The trade logic (Dalneza.FrontEnd.ClientStation.TradeLogic): order validation, profit/loss and exercise rules the trading windows rest on.</summary>
    public class TradeLogicTests
    {
        private static InstrumentData Instrument(InstrumentTypes type, bool shortDisabled = false)
        {
            var data = new InstrumentBaseData { Uic = 1, Symbol = "ABC", CurrencyCode = "USD", Decimals = 2, TickSize = 0.05, InstrumentTypes = type, CfdShortTradeDisabled = shortDisabled };
            return new InstrumentData("ABC", type, data, type, type, true, null, null, null, null, null);
        }

        /// <summary>Entries the validator put on one field: "status: message".</summary>
        private static string[] Entries(ValidationResult result, string source)
        {
            return result.ValidationEntries == null ? new string[0]
                : result.ValidationEntries.Where(e => e.Source == source).Select(e => (e.Status == ValidationStatus.Error ? "Error: " : e.Status + ": ") + e.Message).ToArray();
        }

        private static ValidationResult ValidateOrder(BuySellType buySell, OrderType type, double price, double priceLevel2 = double.NaN,
            OrderValidationOptions options = OrderValidationOptions.MarketPrices, bool shortDisabled = false, TradeValidationMarketData market = null)
        {
            var order = new OrderParameters(buySell, OpenCloseType.Undefined, type, new OrderDuration(DurationType.DayOrder), 100, 0, price, priceLevel2, double.NaN, double.NaN);
            market = market ?? new TradeValidationMarketData { BidPrice = 99.95, AskPrice = 100, BidPriceType = PriceType.Tradable, AskPriceType = PriceType.Tradable };
            var data = new OrderValidationData
            {
                Account = Account.None, Instrument = Instrument(InstrumentTypes.Shares, shortDisabled), SupportedInstrumentTypes = InstrumentTypes.Shares,
                SupportedOrderTypes = new[] { OrderType.Limit, OrderType.Stop }, SupportedOrderDurations = new[] { DurationType.DayOrder },
                // A limit may pass the market by 1%, and stay within 10% of it.
                MaxInMarket = new PriceFactors(0.01, 0, PriceValueFormat.Percentage), MaxFromMarket = new PriceFactors(0.10, 0, PriceValueFormat.Percentage),
                EntryOrderInfo = RelatedOrderInfo.None, Options = options, IsTradingEnabled = true, IsTradeDataValid = true, MaxOrderAmount = double.NaN
            };
            ValidationResult result = null;
            TradeValidator.Create(InstrumentTypes.Shares).ValidateOrder(order, market, data, ref result);
            return result;
        }

        [Fact]
        public void OrderPricesAreCheckedAgainstTickSizeAndMarket()
        {
            Assert.Empty(Entries(ValidateOrder(BuySellType.Buy, OrderType.Limit, 99.50), "OrderPrice"));
            // Off the 0.05 tick: an error, or a warning naming the rounded price when unrounded prices are allowed.
            Assert.Equal(new[] { "Error: Validation error: Price must be rounded to the tick size 0.05." }, Entries(ValidateOrder(BuySellType.Buy, OrderType.Limit, 99.52), "OrderPrice"));
            string rounded = Entries(ValidateOrder(BuySellType.Buy, OrderType.Limit, 99.52, options: OrderValidationOptions.MarketPrices | OrderValidationOptions.AllowUnroundedOrderPrice), "OrderPrice").Single();
            Assert.StartsWith("Warning:", rounded);
            Assert.Contains("99.50", rounded);
            // More than 10% under the bid, or more than 1% through the ask: warnings quoting the market price.
            string far = Entries(ValidateOrder(BuySellType.Buy, OrderType.Limit, 85), "OrderPrice").Single();
            Assert.StartsWith("Warning:", far);
            Assert.Contains("below", far);
            Assert.Contains("99.95", far);
            Assert.Contains("above", Entries(ValidateOrder(BuySellType.Buy, OrderType.Limit, 102), "OrderPrice").Single());
            Assert.Empty(Entries(ValidateOrder(BuySellType.Buy, OrderType.Limit, 85, options: OrderValidationOptions.None), "OrderPrice"));
            Assert.Equal("Error", Entries(ValidateOrder(BuySellType.Buy, OrderType.Limit, double.NaN), "OrderPrice").First().Split(':')[0]);
        }

        [Fact]
        public void StopLimitPriceLiesBeyondTheStopPrice()
        {
            Assert.Empty(Entries(ValidateOrder(BuySellType.Buy, OrderType.StopLimit, 101, 101.5), "PriceLevel2"));
            Assert.Contains("above", Entries(ValidateOrder(BuySellType.Buy, OrderType.StopLimit, 101, 100.5), "PriceLevel2").Single());
            Assert.Contains("above", Entries(ValidateOrder(BuySellType.Buy, OrderType.StopLimit, 101, 101), "PriceLevel2").Single());
            Assert.Empty(Entries(ValidateOrder(BuySellType.Sell, OrderType.StopLimit, 99, 98.5), "PriceLevel2"));
            Assert.Contains("below", Entries(ValidateOrder(BuySellType.Sell, OrderType.StopLimit, 99, 99.5), "PriceLevel2").Single());
            // A buy stop under the market would trigger at once.
            Assert.Contains("above", Entries(ValidateOrder(BuySellType.Buy, OrderType.Stop, 98, 98.5), "OrderPrice").Single());
        }

        /// <summary>A zero price on the side an order rests on refuses a stop order when that side is firm, whatever the other side's price type.</summary>
        [Fact]
        public void ZeroPriceOfTheOrdersSideRefusesAStopOrder()
        {
            string zero = "Error: " + TradeModuleHost.TradeLogicString("ValidationErrorUnsupportedZeroOrderType");
            var firmZeroBid = new TradeValidationMarketData { BidPrice = 0, AskPrice = 0.05, BidPriceType = PriceType.Tradable, AskPriceType = PriceType.Indicative };
            Assert.Equal(new[] { zero }, Entries(ValidateOrder(BuySellType.Sell, OrderType.Stop, 0.05, market: firmZeroBid), "OrderType"));
            // A buy stop-limit rests on the ask (the form's list of order types here leaves it out: an error of its own).
            var firmZeroAsk = new TradeValidationMarketData { BidPrice = 0, AskPrice = 0, BidPriceType = PriceType.Indicative, AskPriceType = PriceType.Tradable };
            Assert.Contains(zero, Entries(ValidateOrder(BuySellType.Buy, OrderType.StopLimit, 0.05, 0.1, market: firmZeroAsk), "OrderType"));
        }

        /// <summary>With no position, a sale of an instrument that cannot be shorted would open a short: the side is warned of (only a long position was checked).</summary>
        [Fact]
        public void SaleWithoutAPositionOfAnInstrumentThatCannotBeShortedIsWarnedOf()
        {
            string warning = "Warning: " + TradeModuleHost.TradeLogicString("ValidationWarningInstrumentNotShorted");
            Assert.Equal(new[] { warning }, Entries(ValidateOrder(BuySellType.Sell, OrderType.Limit, 100, shortDisabled: true), "BuySell"));
            Assert.Empty(Entries(ValidateOrder(BuySellType.Sell, OrderType.Limit, 100), "BuySell"));
        }

        [Fact]
        public void ProfitLossSplitsPriceGainConversionAndCosts()
        {
            // Buy 10 at 100, closed at 105, costs 2 and 3.
            ProfitLossComponents pl = ProfitLossCalculationLogic.CalculateProfitLossComponents(BuySellType.Buy, 100, 105, 2, 3, 1, 10);
            Assert.Equal(50, pl.Rate, 9);
            Assert.Equal(45, pl.Total, 9);
            Assert.Equal(-55, ProfitLossCalculationLogic.CalculateProfitLossComponents(BuySellType.Sell, 100, 105, 2, 3, 1, 10).Total, 9);

            // Opened at rate 1.1 and closed at 1.2: the gain at the open rate, the rest is conversion.
            ProfitLossComponents converted, margin;
            ProfitLossCalculationLogic.CalculateProfitLossComponents(BuySellType.Buy, false, 100, 105, 2, 3, 1.1, 1.2, 1, 10, out pl, out converted);
            Assert.Equal(55, converted.Rate, 9);
            Assert.Equal(105, converted.Conversion, 9);
            Assert.Equal(160 - 2.2 - 3.6, converted.Total, 9);
            // Margin trades convert the whole gain at the close rate.
            ProfitLossCalculationLogic.CalculateProfitLossComponents(BuySellType.Buy, true, 100, 105, 2, 3, 1.1, 1.2, 1, 10, out pl, out margin);
            Assert.Equal(60, margin.Rate, 9);
            Assert.Equal(0, margin.Conversion);

            // The cut lowers the rate when the amount exceeds the cost, else raises it.
            Assert.Equal(1.2375, ProfitLossCalculationLogic.CalculateExchangeRate(500, 100, 0.01, 1.25));
            Assert.Equal(1.2625, ProfitLossCalculationLogic.CalculateExchangeRate(100, 100, 0.01, 1.25));
        }

        [Fact]
        public void ExerciseAmountIsLimitedByTheLongPositionAndItsCloseOrders()
        {
            Func<double, bool, string[]> exercise = (amount, partial) =>
            {
                var data = new ContractOptionValidationData
                {
                    Account = Account.None, Instrument = Instrument(InstrumentTypes.StockOptions), SupportedInstrumentTypes = InstrumentTypes.StockOptions,
                    IsTradingEnabled = true, IsTradeDataValid = true,
                    // Long 10, of which 4 are already in sell-to-close orders.
                    NetPosition = new NetPosition(10, 0, 1.5, double.NaN), NetOrders = new NetOrders(0, 0, 0, 4)
                };
                var result = new ValidationResult(null, null);
                new ContractOptionTradeValidator().ValidateExercise(data, new ExerciseParameters { Amount = amount, PartialExercise = partial, MarketSide = MarketSide.Bid },
                    new TradeValidationMarketData { BidPriceType = PriceType.Tradable, AskPriceType = PriceType.Tradable }, new ExerciseValidationMarketData { UnderlyingLastValue = -1 }, ref result);
                return Entries(result, "Amount");
            };
            Assert.Empty(exercise(6, false));
            Assert.Contains("higher than the position", exercise(12, false).Single());
            Assert.NotEqual(exercise(7, false).Single(), exercise(7, true).Single());
            Assert.NotEqual(exercise(12, true).Single(), exercise(7, true).Single());
            Assert.Contains("Error", exercise(0, false).Single());
        }
    }
}
