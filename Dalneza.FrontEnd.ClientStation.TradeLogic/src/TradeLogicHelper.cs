/*
 * Static WinForms helpers that fill the read-only value fields of trade forms (estimated interest,
 * borrowing cost, margin, nominal value, estimated cost, order duration) and check whether trade
 * logics accept property changes. Most values use two overloads. The one taking a trade logic
 * decides whether the field applies and which PriceValidity to use, then calls the one taking a
 * plain value, which formats it through Formatting and writes text and alignment into the TextBox.
 * When a field does not apply, it shows a centred "-" and returns "-". Interest, borrowing cost
 * and estimated cost may also hide the box and its optional label, while margin and nominal value
 * never change visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// trade logic form UI methods as static class so this methods will be shared between Trade forms
    /// </summary>
    public static class TradeLogicHelper
    {
        /// <summary>
        /// check if property change allowed for provided trade logic
        /// </summary>
        public static bool IsTradeLogicPropertyChangeAllowed(ITradeLogic one)
        {
            // A null trade logic counts as not changeable, so callers can pass a possibly missing
            // logic without checking it first.
            return one != null && one.IsPropertyChangeAllowed;
        }

        /// <summary>
        /// check for all trade logics that can be changed
        /// </summary>
        public static bool IsTradeLogicPropertyChangeAllowed(IEnumerable<ITradeLogic> tradeLogics)
        {
            // A null collection gives false, but an empty one gives true, because All is true for
            // an empty sequence.
            if (tradeLogics == null)
            {
                return false;
            }
            // Each element is cast to TradeLogic and checked with the single-logic overload. A
            // null element passes the cast and then yields false there, which makes the whole
            // result false.
            return tradeLogics.Cast<TradeLogic>().All(IsTradeLogicPropertyChangeAllowed);
        }

        /// <summary>
        /// Populates Estimated interest TextBox.
        /// </summary>
        /// <param name="textBoxInterest">a textbox to populate.</param>
        /// <param name="tradeLogic">trade logic with appropriate data.</param>
        /// <returns>formatted an estimated interest value.</returns>        
        public static string PopulateEstimatedInterestOrder(TextBox textBoxInterest, Label labelInterest, ICfdTradeLogic tradeLogic)
        {
            // Interest does not apply when the instrument is missing, invalid or of type Cfd. In
            // that case the box and the label, if given, are hidden rather than left showing a
            // dash.
            if (tradeLogic.Instrument == null || !tradeLogic.Instrument.IsValid || tradeLogic.Instrument.Type == InstrumentTypes.Cfd)
            {
                textBoxInterest.Text = "-";
                textBoxInterest.TextAlign = HorizontalAlignment.Center;
                textBoxInterest.Visible = false;
                if (labelInterest != null)
                    labelInterest.Visible = false;
                return "-";
            }

            // Only market orders take a validity from the order's price type. Any other order type
            // formats with PriceValidity.Unknown, whatever the current price state is.
            PriceValidity validityTemp = TradeHelper.IsMarketOrder( ((ITradeLogic)tradeLogic).OrderType ) ?
                PriceAid.PriceTypeToPriceValidity(((ITradeLogic)tradeLogic).OrderPriceType) :
                PriceValidity.Unknown;

            // The order variant shows OrderInterest, while the sell and buy variants below show
            // SellInterest and BuyInterest for the Advanced layout.
            return PopulateEstimatedInterest(textBoxInterest, labelInterest, tradeLogic.OrderInterest,
                tradeLogic.Instrument.Currency, tradeLogic.OneDayInterestDecimals, validityTemp, tradeLogic.IsInterestRatesValid);
        }

        /// <summary>
        /// Populates estimated interest for SELL (do not depend OrderPriceType).
        /// Used fr Advanced mode.
        /// </summary>
        /// <param name="textBoxInterest">a textbox to populate.</param>        
        /// <param name="tradeLogic">trade logic with appropriate data.</param>
        /// <returns>formatted an estimated interest value.</returns>        
        public static string PopulateEstimatedInterestSell(TextBox textBoxInterest, Label labelInterest, ICfdTradeLogic tradeLogic)
        {
            // Same applicability guard as the order variant, so the three interest fields are
            // hidden or shown together for a given instrument.
            if (tradeLogic.Instrument == null || !tradeLogic.Instrument.IsValid || tradeLogic.Instrument.Type == InstrumentTypes.Cfd)
            {
                textBoxInterest.Text = "-";
                textBoxInterest.TextAlign = HorizontalAlignment.Center;
                textBoxInterest.Visible = false;
                if (labelInterest != null)
                    labelInterest.Visible = false;
                return "-";
            }

            // The sell side always takes its validity from the dealer bid price type, without
            // regard to order type.
            return PopulateEstimatedInterest(textBoxInterest, labelInterest, tradeLogic.SellInterest, tradeLogic.Instrument.Currency,
                                             tradeLogic.OneDayInterestDecimals, PriceAid.PriceTypeToPriceValidity(((ITradeLogic) tradeLogic).DealerBidPriceType),
                                             tradeLogic.IsInterestRatesValid);
        }

        /// <summary>
        /// Populates estimated interest for BUY (do not depend OrderPriceType)
        /// Used fr Advanced mode.
        /// </summary>
        /// <param name="textBoxInterest">a textbox to populate.</param>        
        /// <param name="tradeLogic">trade logic with appropriate data.</param>
        /// <returns>formatted an estimated interest value.</returns>        
        public static string PopulateEstimatedInterestBuy(TextBox textBoxInterest, Label labelInterest, ICfdTradeLogic tradeLogic)
        {
            if (tradeLogic.Instrument == null || !tradeLogic.Instrument.IsValid || tradeLogic.Instrument.Type == InstrumentTypes.Cfd)
            {
                textBoxInterest.Text = "-";
                textBoxInterest.TextAlign = HorizontalAlignment.Center;
                textBoxInterest.Visible = false;
                if (labelInterest != null)
                    labelInterest.Visible = false;
                return "-";
            }

            // The buy side always takes its validity from the dealer ask price type, the mirror of
            // the sell variant.
            return PopulateEstimatedInterest(textBoxInterest, labelInterest, tradeLogic.BuyInterest, tradeLogic.Instrument.Currency, tradeLogic.OneDayInterestDecimals, PriceAid.PriceTypeToPriceValidity(((ITradeLogic)tradeLogic).DealerAskPriceType), tradeLogic.IsInterestRatesValid);
        }

        /// <summary>
        /// populates estimated interest.
        /// </summary>
        /// <param name="textBoxInterest">a textbox to populate.</param>        
        /// <param name="interest">a value of an interest.</param>
        /// <param name="currency">a currency to use in formatting.</param>
        /// <returns>formatted an estimated interest value.</returns>
        public static string PopulateEstimatedInterest(TextBox textBoxInterest, Label labelInterest, double interest,
                                                       string currency, int decimals, PriceValidity validity, bool isInterestRatesValid)
        {
            // A null textbox returns an empty string and leaves the label untouched, so the
            // returned text differs from the "-" of the non-applicable case.
            if (textBoxInterest == null)
                return "";

            string interestText = "-";
            System.Windows.Forms.HorizontalAlignment align = System.Windows.Forms.HorizontalAlignment.Center;
            // When interest rates are not valid, the text stays "-" and is centred. Otherwise
            // Formatting supplies both the text and an alignment in the Types enum, which is cast
            // to the WinForms enum by its numeric value.
            if (isInterestRatesValid)
            {
                Types.HorizontalAlignment formattedAlign;
                interestText = Formatting.FormatInterestCurrency(interest, currency, decimals, null, validity, out formattedAlign);
                align = (HorizontalAlignment)formattedAlign;
            }
            textBoxInterest.Text = interestText;
            textBoxInterest.TextAlign = align;

            // The box and label are made visible on every path that reaches here, which undoes any
            // hiding done earlier by the wrapper methods.
            textBoxInterest.Visible = true;
            if (labelInterest != null)
                labelInterest.Visible = true;

            return interestText;
        }


//TradeBorrowingCost
        public static string PopulateBorrowingCostOrder(TextBox textboxBorrowingCost, Label labelBorrowingCost,
            ICfdTradeLogic tradeLogic, Account account)
        {
            // Borrowing cost applies only to a valid ExtBinary instrument on a sell order, for an
            // account with borrowing cost enabled and an instrument whose short trading is not
            // disabled. The account is read directly, so it must not be null.
            if (tradeLogic.Instrument == null || !tradeLogic.Instrument.IsValid || tradeLogic.Instrument.Type != InstrumentTypes.ExtBinary ||
                tradeLogic.BuySell != BuySellType.Sell || !account.IsBorrowingCostEnabled || tradeLogic.Instrument.IsShortTradeDisabled)
            {
                textboxBorrowingCost.Text = "-";
                textboxBorrowingCost.TextAlign = HorizontalAlignment.Center;
                textboxBorrowingCost.Visible = false;
                if( labelBorrowingCost != null )
                    labelBorrowingCost.Visible = false;
                return "-";
            }

            // Same validity rule as the interest order variant: market orders use the order price
            // type, and every other order type uses Unknown.
            PriceValidity validityTemp = TradeHelper.IsMarketOrder(((ITradeLogic)tradeLogic).OrderType) ?
                PriceAid.PriceTypeToPriceValidity(((ITradeLogic)tradeLogic).OrderPriceType) :
                PriceValidity.Unknown;

            return PopulateBorrowingCost(textboxBorrowingCost, labelBorrowingCost, tradeLogic.OrderBorrowingCost, tradeLogic.Instrument.Currency, validityTemp, tradeLogic.IsBorrowingCostValid);
        }

        public static string PopulateBorrowingCostSell(TextBox textboxBorrowingCost, Label labelBorrowingCost, 
            ICfdTradeLogic tradeLogic, Account account)
        {
            // The sell variant skips the BuySell test that the order variant makes, because this
            // field always describes the sell side.
            if (tradeLogic.Instrument == null || !tradeLogic.Instrument.IsValid || tradeLogic.Instrument.Type != InstrumentTypes.ExtBinary ||
                !account.IsBorrowingCostEnabled || tradeLogic.Instrument.IsShortTradeDisabled)
            {
                textboxBorrowingCost.Text = "-";
                textboxBorrowingCost.TextAlign = HorizontalAlignment.Center;
                textboxBorrowingCost.Visible = false;
                if (labelBorrowingCost != null)
                    labelBorrowingCost.Visible = false;
                return "-";
            }

            // The sell borrowing cost uses the dealer bid price type for its validity.
            return PopulateBorrowingCost(textboxBorrowingCost, labelBorrowingCost, tradeLogic.SellBorrowingCost, 
            tradeLogic.Instrument.Currency, PriceAid.PriceTypeToPriceValidity(((ITradeLogic) tradeLogic).DealerBidPriceType), tradeLogic.IsBorrowingCostValid);
        }

        public static string PopulateBorrowingCost(TextBox textboxBorrowingCost, Label labelBorrowingCost, double borrowingCost,
            string currency, PriceValidity validity, bool isBorrowingCostValid)
        {
            // As with interest, a null textbox yields an empty string with no visual change.
            if (textboxBorrowingCost == null)
                return "";

            var strBorrowingCost = "-";
            HorizontalAlignment align = HorizontalAlignment.Center;
            // An invalid borrowing cost shows a centred "-", but the box is still made visible
            // below.
            if (isBorrowingCostValid)
            {
                Types.HorizontalAlignment formattedAlign;
                strBorrowingCost = Formatting.FormatBorrowingCostCurrency(borrowingCost, currency, validity, out formattedAlign);
                align = (HorizontalAlignment)formattedAlign;
            }
            textboxBorrowingCost.Text = strBorrowingCost;
            textboxBorrowingCost.TextAlign = align;

            textboxBorrowingCost.Visible = true;
            if (labelBorrowingCost != null)
                labelBorrowingCost.Visible = true;
            return strBorrowingCost;
        }


        /// <summary>
        /// Populates the margin text box.
        /// </summary>
        /// <param name="textboxMargin">the margin text box.</param>
        /// <param name="labelMargin">label for margin</param>
        /// <param name="tradeLogic">The trade logic.</param>
        /// <param name="margin">The margin to display.</param>
        /// <returns>formatted margin value.</returns>
        public static string PopulateMargin(TextBox textboxMargin, Label labelMargin, ITradeLogic tradeLogic, double margin)
        {
            // With no valid instrument, margin shows "-" but keeps its current visibility, unlike
            // interest and borrowing cost.
            if (tradeLogic.Instrument == null || !tradeLogic.Instrument.IsValid)
            {
                textboxMargin.Text = "-";
                textboxMargin.TextAlign = HorizontalAlignment.Center;
                return "-";
            }
            
            PriceValidity validity;
            // Advanced trade works with both price types - ability to buy and sell independently => should depend fro price validity.
            if( tradeLogic.TradeMode == TradeMode.Advanced )
            {   // for backward compatibility we should show margin only if at least one of prices is valid.
                // In Advanced mode, validity follows the ask side when an offer price is valid and
                // otherwise the bid side. For example, with the offer invalid and the bid
                // tradable, the bid validity is used.
                validity = tradeLogic.HasValidPrice(MarketSide.Offer) ?
                            PriceAid.PriceTypeToPriceValidity(tradeLogic.DealerAskPriceType) :
                            PriceAid.PriceTypeToPriceValidity(tradeLogic.DealerBidPriceType);
            }
            else
            {
                // Outside Advanced mode, only market orders derive validity from the order price
                // type, and every other order type uses Unknown.
                validity = TradeHelper.IsMarketOrder(tradeLogic.OrderType) ?
                    PriceAid.PriceTypeToPriceValidity(tradeLogic.OrderPriceType) :
                    PriceValidity.Unknown;
            }

            // The margin counts as valid only when it is above zero, so a zero or negative margin
            // shows "-".
            return PopulateMargin(textboxMargin, labelMargin, margin, tradeLogic.Instrument.Currency, validity, margin > 0);
        }

        public static string PopulateMargin(TextBox textboxMargin, Label labelMargin, double margin, string currency, PriceValidity validity, bool isMarginValid)
        {
            if (textboxMargin == null)
                return "";

            var strMargin = "-";
            HorizontalAlignment align = HorizontalAlignment.Center;
            if (isMarginValid)
            {
                // Any validity other than Tradeable or Suspend is reduced to Unknown before
                // formatting. For example, a Review-derived validity would format as Unknown.
                if (validity != PriceValidity.Tradeable && validity != PriceValidity.Suspend)
                    validity = PriceValidity.Unknown;
                Types.HorizontalAlignment formattedAlign;
                // Margin passes true as the third FormatCurrency argument, while nominal value and
                // cost pass false.
                strMargin = Formatting.FormatCurrency(margin, currency, true, null, validity, out formattedAlign);
                align = (HorizontalAlignment)formattedAlign;
            }
            textboxMargin.Text = strMargin;
            textboxMargin.TextAlign = align;

            // Visibility is never changed here, so showing or hiding the margin box is up to the
            // caller.
            return strMargin;
        }
        
        /// <summary>
        /// Populates the nominal value text box.
        /// </summary>
        /// <param name="textboxNominalValue">a nominal value text box.</param>
        /// <param name="labelNominalValue">label for nominal value</param>
        /// <param name="tradeLogic">The trade logic.</param>
        /// <param name="nominalValue">The nominal value to display.</param>
        /// <returns>formatted nominal value.</returns>
        public static string PopulateNominalValue(TextBox textboxNominalValue, Label labelNominalValue, ITradeLogic tradeLogic, double nominalValue, PriceType priceType)
        {
            // With no valid instrument, the nominal value shows "-" but keeps its visibility.
            if (tradeLogic.Instrument == null || !tradeLogic.Instrument.IsValid)
            {
                textboxNominalValue.Text = "-";
                textboxNominalValue.TextAlign = HorizontalAlignment.Center;
                return "-";
            }

            PriceValidity validity;
            // Advanced trade works with both price types - ability to buy and sell independently => should depend fro price validity.
            if( tradeLogic.TradeMode == TradeMode.Advanced )
            {
                // In Advanced mode, the price type passed in by the caller sets the validity
                // directly, since each side carries its own price.
                validity = PriceAid.PriceTypeToPriceValidity(priceType);
            }
            else
            {
                validity = TradeHelper.IsMarketOrder(tradeLogic.OrderType) ?
                    PriceAid.PriceTypeToPriceValidity(priceType) :
                    PriceValidity.Unknown;
            }

            // As with margin, only a value above zero is formatted, and zero or less shows "-".
            return PopulateNominalValue(textboxNominalValue, labelNominalValue, nominalValue, tradeLogic.Instrument.Currency, validity, nominalValue > 0);
        }

        public static string PopulateNominalValue(TextBox textboxNominalValue, Label labelNominalValue, double nominalValue, string currency, PriceValidity validity, bool isNominalValueValid)
        {
            if (textboxNominalValue == null) 
                return "";

            var strNominalValue = "-";
            HorizontalAlignment align = HorizontalAlignment.Center;
            if (isNominalValueValid)
            {
                Types.HorizontalAlignment formattedAlign;
                // Unlike margin, the validity is passed to Formatting as it is, without reducing
                // it to Tradeable, Suspend or Unknown.
                strNominalValue = Formatting.FormatCurrency(nominalValue, currency, false, null, validity, out formattedAlign);
                align = (HorizontalAlignment)formattedAlign;
            }
            textboxNominalValue.Text = strNominalValue;
            textboxNominalValue.TextAlign = align;

            return strNominalValue;
        }

        /// <summary>
        /// Populates the estimated cost text box.
        /// </summary>
        /// <param name="textboxCost">the estimated cost text box.</param>
        /// <param name="tradeLogic">The trade logic.</param>
        /// <param name="cost">The estimated cost to display.</param>
        /// <returns>formatted cost value.</returns>
        public static string PopulateEstimatedCost(TextBox textBoxCost, Label labelCost, ITradeLogic tradeLogic, double cost, PriceType priceType)
        {
            // A Forex trade logic with a cost of zero or less hides the cost field. Other logics
            // still show such a cost, because the value overload is later called with isCostValid
            // true.
            bool hideCost = cost <= 0 && tradeLogic is ForexTradeLogic;

            if (tradeLogic.Instrument == null || !tradeLogic.Instrument.IsValid || hideCost)
            {
                textBoxCost.Text = "-";
                textBoxCost.TextAlign = HorizontalAlignment.Center;

                // Only the Forex zero-cost case hides the box and label. An invalid instrument
                // shows "-" and keeps the current visibility.
                if (hideCost)
                {
                    textBoxCost.Visible = false;
                    if (labelCost != null)
                        labelCost.Visible = false;
                }

                return "-";
            }

            PriceValidity validity;
            // Advanced trade works with both price types - ability to buy and sell independently => should depend fro price validity.
            if( tradeLogic.TradeMode == TradeMode.Advanced )
            {
                // Same validity choice as nominal value: the caller's price type in Advanced mode,
                // and otherwise only for market orders.
                validity = PriceAid.PriceTypeToPriceValidity(priceType);
            }
            else
            {
                validity = TradeHelper.IsMarketOrder(tradeLogic.OrderType) ?
                    PriceAid.PriceTypeToPriceValidity(priceType) :
                    PriceValidity.Unknown;
            }
            
            // The cost is always treated as valid here, so a non-Forex cost of zero is formatted
            // rather than replaced with "-".
            return PopulateEstimatedCost(textBoxCost, labelCost, cost, tradeLogic.Instrument.Currency, validity, true);
        }

        public static string PopulateEstimatedCost(TextBox textBoxCost, Label labelCost, double cost, string currency, PriceValidity validity, bool isCostValid)
        {
            if (textBoxCost == null)
                return "";

            var costToDisplay = "-";
            HorizontalAlignment align = HorizontalAlignment.Center;
            // The value overload sets the text and makes both controls visible, so a cost hidden
            // by an earlier Forex zero-cost call reappears once a valid call arrives.
            if (isCostValid)
            {
                Types.HorizontalAlignment formattedAlign;
                costToDisplay = Formatting.FormatCurrency(cost, currency, false, null, validity, out formattedAlign);
                align = (HorizontalAlignment)formattedAlign;
            }
            textBoxCost.Text = costToDisplay;
            textBoxCost.TextAlign = align;

            textBoxCost.Visible = true;
            if (labelCost != null)
                labelCost.Visible = true;
            return costToDisplay;
        }

        public static void PopulateOrderDurationSelector(OrderDurationSelector orderDurationSelector, ITradeLogic tradeLogic)
        {
            // With no instrument, DateTime.MinValue is passed as the last trading date. The
            // selector's own current MinDate is passed back unchanged, so this call never moves
            // the minimum date.
            orderDurationSelector.SetContent(tradeLogic.Instrument != null ? tradeLogic.Instrument.LastTradingDate : DateTime.MinValue,
                orderDurationSelector.MinDate, tradeLogic.SupportedOrderDurations, tradeLogic.SupportedOrderDurationPeriodEndDates,
                tradeLogic.IsOrderDurationSetByUser, tradeLogic.OrderDuration);
        }


    }
}
