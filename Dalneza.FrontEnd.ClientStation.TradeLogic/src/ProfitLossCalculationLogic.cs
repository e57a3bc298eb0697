using System;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Utility class implementing profit/loss calculation logic for MITS 2.1 services client. 
    /// </summary>
    public sealed class ProfitLossCalculationLogic
    {
        /// <summary>
        /// Calculate profit loss components for give position data and given pricing base parameters
        /// </summary>
        public static ProfitLossComponents CalculateProfitLossComponents(Dalneza.Mits2.Communication.BuySellType buySell, 
                                                                         double openPrice,
                                                                         double closePrice,
                                                                         double openCost,
                                                                         double closeCost,
                                                                         double priceToContractFactor,
                                                                         double amount)
        {
            // Buy uses a negative open quantity and a positive close quantity, and Sell the
            // reverse, so the two nominal values always have opposite signs and their sum is the
            // price gain. Example: Buy 10 at 100, close at 105, factor 1 gives -1000 and +1050.
            ProfitLossComponents results = new ProfitLossComponents()
            {
                NominalValueAtOpen = CalculateMarketValue(openPrice, ((buySell == Dalneza.Mits2.Communication.BuySellType.Buy) ? -1 : 1) * amount, priceToContractFactor),
                NominalValueAtClose = CalculateMarketValue(closePrice, ((buySell == Dalneza.Mits2.Communication.BuySellType.Sell) ? -1 : 1) * amount, priceToContractFactor),
                OpenCosts = openCost,
                CloseCosts = closeCost,
            };

            // Rate holds the price-only P/L; costs stay separate and Total subtracts them later.
            // ClosedFromOpen and ClosedFromClosed keep NaN here, so Total skips them.
            results.Rate = results.NominalValueAtClose + results.NominalValueAtOpen;

            // Conversion is left NaN in this overload, so Total for this result is Rate minus
            // costs.
            return results;
        }

        /// <summary>
        /// Calculate profit loss components for give position data and given pricing base parameters, conversion rate applied
        /// </summary>
        public static bool CalculateProfitLossComponents(Dalneza.Mits2.Communication.BuySellType buySell,
                                                         bool isMarginTraded,
                                                         double openPrice,
                                                         double closePrice,
                                                         double openCost,
                                                         double closeCost,
                                                         double openConversionRate,
                                                         double closeConversionRate,
                                                         double priceToContractFactor,
                                                         double amount,
                                                         out ProfitLossComponents instrumentProfitLoss,
                                                         out ProfitLossComponents convertedProfitLoss)
        {
            // The open conversion rate is passed for the open, profit and cost rates alike, so
            // without separate account rates all three open-side conversions use one rate.
            return CalculateProfitLossComponents(buySell, isMarginTraded, openPrice, closePrice, openCost, closeCost, 
                                                 openConversionRate, openConversionRate, openConversionRate, closeConversionRate, priceToContractFactor, amount, 
                                                    out instrumentProfitLoss, out convertedProfitLoss);
        }

        /// <summary>
        /// Calculate profit loss components for give position and cfd account data and given pricing base parameters, conversion rates applied
        /// </summary>
        public static bool CalculateProfitLossComponents(Dalneza.Mits2.Communication.BuySellType buySell,
                                                         bool isMarginTraded,
                                                         double openPrice,
                                                         double closePrice,
                                                         double openCost,
                                                         double closeCost,
                                                         double openConversionRate,
                                                         double openConversionRateProfit,
                                                         double openConversionRateCost,
                                                         double closeConversionRate,
                                                         double priceToContractFactor,
                                                         double amount,
                                                         out ProfitLossComponents instrumentProfitLoss,
                                                         out ProfitLossComponents convertedProfitLoss)
        {
            // The unconverted result is built first because both converted variants scale its
            // nominal values.
            instrumentProfitLoss = ProfitLossCalculationLogic.CalculateProfitLossComponents(buySell, openPrice, closePrice, openCost, closeCost, priceToContractFactor, amount);

            // A zero cost maps to exactly zero, so a NaN or infinite rate does not turn a
            // cost-free side into NaN.
            var openCostsConverted = (openCost == 0) ? 0 : (openCost * openConversionRateCost);
            // Close costs use the close rate in both branches; only open costs take their own
            // rate.
            var closeCostsConverted = closeCost == 0 ? 0 : (closeCost * closeConversionRate);

            // For margin trading the whole P/L is converted at the close rate, so no currency
            // effect is split out and Conversion is fixed at 0.
            if (isMarginTraded)
            {
                convertedProfitLoss = new ProfitLossComponents()
                {
                    NominalValueAtOpen = instrumentProfitLoss.NominalValueAtOpen * closeConversionRate,
                    NominalValueAtClose = instrumentProfitLoss.NominalValueAtClose * closeConversionRate,
                    Rate = (instrumentProfitLoss.NominalValueAtClose + instrumentProfitLoss.NominalValueAtOpen) * closeConversionRate,
                    OpenCosts = openCostsConverted,
                    CloseCosts = closeCostsConverted,
                    Conversion = 0,
                };
            }
            else
            {
                // Without margin, open value uses the open rate and close value the close rate;
                // Rate is the price P/L at the open profit rate, and Conversion keeps the rest.
                convertedProfitLoss = new ProfitLossComponents()
                {
                    NominalValueAtOpen = instrumentProfitLoss.NominalValueAtOpen * openConversionRate,
                    NominalValueAtClose = instrumentProfitLoss.NominalValueAtClose * closeConversionRate,
                    Rate = (instrumentProfitLoss.NominalValueAtClose + instrumentProfitLoss.NominalValueAtOpen) * openConversionRateProfit,
                    OpenCosts = openCostsConverted,
                    CloseCosts = closeCostsConverted
                };
                // Conversion is the residual, so Rate plus Conversion equals the sum of the
                // converted nominal values. Example: open -1000 at 1.1 gives -1100, close 1050 at
                // 1.2 gives 1260, Rate 50 at 1.1 gives 55, Conversion 105.
                convertedProfitLoss.Conversion = convertedProfitLoss.NominalValueAtClose + convertedProfitLoss.NominalValueAtOpen - convertedProfitLoss.Rate;
            }
            return true;
        }

        /// <summary>
        /// Calculate (nominal) market value for given current market price and amount
        /// </summary>
        public static double CalculateMarketValue(double currentPrice, double amount, double priceToContractFactor)
        {
            // The sign of the amount carries direction, so the result is negative for a negative
            // quantity.
            return currentPrice * amount * priceToContractFactor;
        }

        /// <summary>
        /// Calculate exchange rate for given registered amount (or trader limit exceeded amount) acceptance params:
        /// rate, rate cut, exchange cost
        /// </summary>
        public static double CalculateExchangeRate(double amountToConvert, double cost, double cut, double rate)
        {
            // A NaN amount yields NaN instead of a rate, and callers must check for it.
            if (double.IsNaN(amountToConvert))
                return double.NaN;

            // When the amount exceeds the cost the cut lowers the rate; otherwise it raises it. At
            // equality the cut stays positive.
            if (amountToConvert - cost > 0)
                cut = -cut;

            // The cut is a fraction of the rate. Example: rate 1.25, cut 0.01, amount above cost
            // gives 1.25 * 0.99 = 1.2375. Rounding is to 8 decimals.
            return Math.Round(rate * (1 + cut), 8);
        }
    }

    /// <summary>
    /// Position profit and loss components
    /// </summary>
    /// <remarks>
    /// Domain definition of profit and loss: 
    /// P/L = NominalValueAtClose + NominalValueAtOpen + Closed - OpenCost - CloseCost
    /// </remarks>
    public sealed class ProfitLossComponents
    {
        /// <summary>
        /// Initialize new instance of ProfitLossComponents
        /// </summary>
        public ProfitLossComponents()
        {
            // Every part starts as NaN so Total can tell unset parts from real zeros.
            NominalValueAtOpen = double.NaN;
            NominalValueAtClose = double.NaN;
            OpenCosts = double.NaN;
            CloseCosts = double.NaN;
            ClosedFromOpen = double.NaN;
            ClosedFromClosed = double.NaN;
            Rate = double.NaN;
            Conversion = double.NaN;
        }

        /// <summary>
        /// This is Nominal Value at moment of open (opening transaction QTY)*OpenPrice
        /// </summary>
        public double NominalValueAtOpen { get; set; }
        /// <summary>
        /// This is Nominal Value at moment of close (closing transaction QTY)*ClosePrice
        /// </summary>
        public double NominalValueAtClose { get; set; }
        /// <summary>
        /// Transaction costs comming when opening positions 
        /// </summary>
        public double OpenCosts { get; set; }
        /// <summary>
        /// Transaction costs comming when closing positions
        /// </summary>
        public double CloseCosts { get; set; }
        /// <summary>
        /// If Buy, then it is negative sum of QtyO*OpeningPrice + QtyC*ClosePrice, if Sell then it is positive sum
        /// </summary>
        public double Closed
        {
            get
            {
                // NaN in either part makes Closed NaN, and Total then leaves it out.
                return ClosedFromOpen + ClosedFromClosed;
            }
        }
        /// <summary>
        /// If Buy, then it is negative sum of QtyO*OpeningPrice + QtyC*ClosePrice, if Sell then it is positive sum
        /// </summary>
        public double ClosedFromOpen { get; set; }
        /// <summary>
        /// By P&L defenition, CY: QtyC*ClosePrice, CN: (QtyO-QtyC)*CurrentPrice
        /// </summary>
        public double ClosedFromClosed { get; set; }
        /// <summary>
        /// Instrument denominated position P&L
        /// </summary>
        public double Rate { get; set; }
        /// <summary>
        /// Part of position P&L arising from currency conversion
        /// </summary>
        public double Conversion { get; set; }
        /// <summary>
        /// Instrument denominated position transaction costs (Opening and Closing costds)
        /// </summary>        
        public double Costs 
        { 
            get
            {
                // If either cost is still NaN, Costs is NaN and so is Total.
                return OpenCosts + CloseCosts;
            }
        }
        /// <summary>
        /// Total profit/loss value (either in instrument denominated or account currency)
        /// </summary>
        public double Total
        {
            get
            {
                double value;
                // Rate takes priority; the nominal values are used only when Rate is unset, and
                // Closed alone only when both are unset.
                if (!Double.IsNaN(Rate))
                {
                    // In this branch the nominal values are not added again, since Rate already
                    // covers them.
                    value = Rate; // instrument denominated P/L
                    if (!Double.IsNaN(Conversion))
                        value += Conversion;
                    if (!Double.IsNaN(this.Closed))
                        value += this.Closed;
                }
                else if (
                    (!Double.IsNaN(NominalValueAtClose)) && (!Double.IsNaN(NominalValueAtOpen))
                    )
                {
                    value = NominalValueAtClose + NominalValueAtOpen;
                    // Only ClosedFromClosed is added here, not ClosedFromOpen, because the open
                    // nominal value is already in the sum.
                    if (!Double.IsNaN(ClosedFromClosed))
                        value += ClosedFromClosed;
                }
                else if (!Double.IsNaN(Closed))
                {
                    value = Closed;
                }
                else
                    value = Double.NaN;

                // Costs is subtracted in every branch, so a NaN value or NaN cost gives a NaN
                // total.
                return value - Costs;
            }
        }

    }
}
