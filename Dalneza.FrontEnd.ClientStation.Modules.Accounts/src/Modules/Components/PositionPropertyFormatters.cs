/*
 * Builds tooltip text for position grid properties. Each class overrides FormatValue to turn one
 * typed property value, together with the position model item, into a tooltip string, or into null
 * or an empty string when there is nothing to show. Multi-line tooltips are joined with "\n" and
 * are filled from localized Strings templates. Number rendering is handed to PriceFormatter,
 * DoublePriceWrapperPriceFormatter, ConversionRateFormatter and LongShortFormatter.
 * RelatedOrderPriceWrapper changes which decimal counts a wrapped price reports, so order prices
 * can be rendered with the instrument's order precision.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Linq;
using System.Text;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    class PipsDifferenceTooltipFormatter : PositionPropertyFormatter<DoublePriceWrapper<IPositionModelItem>>
    {
        private readonly PriceFormatter _priceFormatter = new PriceFormatter(true);
        private readonly DoublePriceWrapperPriceFormatter _pipsFormatter = new DoublePriceWrapperPriceFormatter(false);

        protected override object FormatValue(DoublePriceWrapper<IPositionModelItem> propertyValue,
            IPositionModelItem modelItem)
        {
            // A NaN pips value yields an empty string, not null, so the tooltip becomes blank
            // text.
            if (Double.IsNaN(propertyValue.Value))
                return String.Empty;

            string formatString;

            // The instrument type is tested as bit flags, so any type with the FX or Bullion bit
            // set takes the FX template, even when other bits are also set.
            if ((modelItem.InstrumentType & InstrumentTypes.FX) > 0)
                formatString = Strings.ToolTipPipsDifferenceFXCalculation4;
            else if ((modelItem.InstrumentType & InstrumentTypes.Bullion) > 0)
                formatString = Strings.ToolTipPipsDifferenceFXCalculation4;
            else
                formatString = Strings.ToolTipPipsDifferenceFXVanillaCalculation4;

            // The fourth argument is 10 raised to the item's Decimals. For example, 4 decimals
            // gives 10000 and 2 gives 100.
            return string.Format(
                formatString,
                _pipsFormatter.FormatValue(propertyValue, modelItem),
                _priceFormatter.FormatValue(modelItem.ClosePriceForProfitLossCalculation, modelItem),
                _priceFormatter.FormatValue(modelItem.OpenPriceForProfitLossCalculation, modelItem),
                Math.Pow(10, modelItem.Decimals));
        }
    }

    class ExerciseMethodTooltipFormatter : PositionPropertyFormatter<ExerciseMethodType>
    {
        protected override object FormatValue(ExerciseMethodType propertyValue, IPositionModelItem modelItem)
        {
            // None and any value not listed fall through to null.
            switch (propertyValue)
            {
                case ExerciseMethodType.Cash:
                    return Strings.TooltipExerciseMethodIsCash;
                case ExerciseMethodType.Spot:
                    return Strings.TooltipExerciseMethodIsSpotPosition;
                case ExerciseMethodType.None:
                default:
                    return null;
            }
        }
    }

    class LockedByBackofficeTooltipFormatter : PositionPropertyFormatter<bool>
    {
        protected override object FormatValue(bool propertyValue, IPositionModelItem modelItem)
        {
            if (!propertyValue)
                return null;

            return Strings.TooltipTextLockedByBackoffice;
        }
    }

    class ExercisePositionIconTooltipFormatter : PositionPropertyFormatter<bool>
    {
        protected override object FormatValue(bool propertyValue, IPositionModelItem modelItem)
        {
            if (!propertyValue)
                return null;

            return Strings.ToolTipExercisePosition;
        }
    }

    class NoticeDateToolTipFormatter : PositionPropertyFormatter<DateTime>
    {
        protected override object FormatValue(DateTime propertyValue, IPositionModelItem modelItem)
        {
            // The property value itself is shown as a short date with its time; the notice note
            // below depends only on the model item.
            var tooltip = UIHelper.FormatDateTimeToolTip(propertyValue, DateTimeFormatType.Short, DateTimeToolTipType.DateAndTime);
            // A NoticeDate of DateTime.MinValue is treated as unset. The extra line is added only
            // for open positions that have a notice date.
            if (modelItem.NoticeDate != DateTime.MinValue && modelItem.IsOpen)
            {
                // When the notice date equals the expiry date, the notice-date note is chosen.
                if (modelItem.NoticeDate <= modelItem.ExpiryDate)
                {
                    tooltip += "\n" + Strings.ToolTipOpenPositionsNoticeDateClose;
                }
                else
                {
                    tooltip += "\n" + Strings.ToolTipOpenPositionsExpiryDateClose;
                }
            }
            return tooltip;
        }
    }

    class LongShortTooltipFormatter : PositionPropertyFormatter<BuySellType>
    {
        private readonly LongShortFormatter _delegateFormatter = new LongShortFormatter();

        protected override object FormatValue(BuySellType propertyValue, IPositionModelItem modelItem)
        {
            var netModelItem = modelItem as NetPositionModelItem;
            // Only a buy on a net position spanning more than one account gets the multi-account
            // text. Sells, single-account nets and non-net items all go to LongShortFormatter.
            if (netModelItem != null && propertyValue == BuySellType.Buy)
            {
                if (!netModelItem.AllOneAccount)
                    return Strings.ToolTipOpenPositionsAcrossMultipleAccounts;
            }

            return _delegateFormatter.FormatValue(propertyValue, modelItem);
        }
    }

    class PercentPriceTooltipFormatter : PositionPropertyFormatter<object>
    {
        private readonly PriceFormatter _priceFormatter;

        public PercentPriceTooltipFormatter()
        {
            _priceFormatter = new PriceFormatter(true);
        }

        protected override object FormatValue(object propertyValue, IPositionModelItem modelItem)
        {
            // The boxed value is unboxed as a double, so a non-null value of any other type throws
            // InvalidCastException.
            if (propertyValue != null && !Double.IsNaN((double)propertyValue))
            {
                StringBuilder tooltip = new StringBuilder();

                // PercentPrice is held as a whole percentage and is divided by 100 before
                // formatting to 2 decimals. For example, 12.5 becomes 0.125.
                string percent = Formatting.FormatPercent(modelItem.PercentPrice / 100d, 2, true);
                tooltip.AppendFormat(Strings.ToolTipPercentPriceHeading1, percent);
                tooltip.Append("\n");

                string open = _priceFormatter.FormatValue(modelItem.Open, modelItem).ToString();
                string close = _priceFormatter.FormatValue(modelItem.Close, modelItem).ToString();

                BuySellType buySell = modelItem.BuySell;
                // For a buy the first two arguments are open then close; for a sell they are
                // swapped. The third is always open. For example, a buy opened at 1.10 and closed
                // at 1.21 passes 1.10, 1.21, 1.10.
                tooltip.AppendFormat(Strings.ToolTipPercentPriceCalculation3,
                    buySell == BuySellType.Sell ? close : open,
                    buySell == BuySellType.Sell ? open : close,
                    open);

                return tooltip.ToString();
            }
            return null;
        }
    }

    class ExpiryDateToolTipFormatter : PositionPropertyFormatter<DateTime>
    {
        protected override object FormatValue(DateTime propertyValue, IPositionModelItem modelItem)
        {
            string tooltip;
            // Options show the date only, in the FXRollover format; every other category shows a
            // short date with its time.
            if (modelItem.InstrumentCategory == InstrumentCategory.Option)
            {
                tooltip = UIHelper.FormatDateTimeToolTip(propertyValue, DateTimeFormatType.FXRollover, DateTimeToolTipType.DateOnly);
            }
            else
            {
                tooltip = UIHelper.FormatDateTimeToolTip(propertyValue, DateTimeFormatType.Short, DateTimeToolTipType.DateAndTime);
            }

            // Uses the same notice and expiry rule as NoticeDateToolTipFormatter: it runs only for
            // open positions with a set notice date, and equal dates pick the notice note.
            if (modelItem.NoticeDate != DateTime.MinValue && modelItem.IsOpen)
            {
                if (modelItem.NoticeDate <= modelItem.ExpiryDate)
                {
                    tooltip += "\n" + Strings.ToolTipOpenPositionsNoticeDateClose;
                }
                else
                {
                    tooltip += "\n" + Strings.ToolTipOpenPositionsExpiryDateClose;
                }
            }
            return tooltip;
        }
    }

    class ProfitLossBaseCurrencyTooltipFormatter : PositionPropertyFormatter<object>
    {
        /// <summary>
        /// The delegate is called on every format, so a change of base currency is picked up
        /// without rebuilding the formatter.
        /// </summary>
        private readonly Func<string> _getCurrentBaseCurrency;

        public ProfitLossBaseCurrencyTooltipFormatter(Func<string> getCurrentBaseCurrency)
        {
            _getCurrentBaseCurrency = getCurrentBaseCurrency;
        }

        protected override object FormatValue(object propertyValue, IPositionModelItem modelItem)
        {
            // The null check comes before the double cast so that a null value never reaches the
            // unboxing. The tooltip is suppressed when the instrument is already in the base
            // currency, when either value is NaN, or when the rate is exact and ShowAccountToBase
            // is off.
            if (propertyValue == null ||
                    modelItem.InstrumentCurrencyCode == _getCurrentBaseCurrency() ||
                    Double.IsNaN((double)propertyValue) ||
                    Double.IsNaN(modelItem.CloseExchangeRate) ||
                    (!modelItem.CloseExchangeRateInstrumentToAccountIsAnEstimate && !modelItem.ShowAccountToBase))
            {
                return null;
            }

            var doublePriceFormatter = new ConversionRateFormatter();
            var tooltip = new StringBuilder();
            // Only a strictly positive ProfitLossIncludingCosts uses the profit template, so zero
            // is described with the loss text.
            if (modelItem.ProfitLossIncludingCosts > 0)
            {
                tooltip.AppendFormat(Strings.TooltipProfitBaseCurrency1, doublePriceFormatter.FormatValue(modelItem.CloseExchangeRate, modelItem));
            }
            else
            {
                tooltip.AppendFormat(Strings.TooltipLossBaseCurrency1, doublePriceFormatter.FormatValue(modelItem.CloseExchangeRate, modelItem));
            }
            tooltip.Append("\n");
            // Closed positions get the end-of-day disclaimer for closed positions. Open positions
            // get either the end-of-day or the locking disclaimer, depending on
            // UsesLockingOfConversionRates.
            if (modelItem.Status == PositionStatus.Closed)
            {
                tooltip.Append(Strings.ToolTipExchangeRateEODDisclaimerClosedPosition);
            }
            else
            {
                if (!modelItem.UsesLockingOfConversionRates)
                {
                    tooltip.Append(Strings.ToolTipExchangeRateEODDisclaimerOpenPosition);
                }
                else
                {
                    tooltip.Append(Strings.ToolTipExchangeRateLockingDisclaimerOpenPosition);
                }
            }
            return tooltip.ToString();
        }
    }

    /// <summary>
    /// Wraps an accessor over a position item and passes null for the three remaining base
    /// constructor arguments.
    /// </summary>
    public class RelatedOrderPriceWrapper : DoublePriceWrapper<IPositionModelItem>
    {
        public RelatedOrderPriceWrapper(IPositionModelItem modelItem, Func<IPositionModelItem, double> accessor) : 
            base(modelItem, accessor, null, null, null)
        {
        }

        /// <summary>
        /// When InstrumentData is present, its OrderDecimals and DisplayDecimals replace the base
        /// values; otherwise the base values are returned.
        /// </summary>
        public override int Decimals => ModelItem.InstrumentData != null ? ModelItem.InstrumentData.OrderDecimals : base.Decimals;

        public override int DisplayDecimals => ModelItem.InstrumentData != null ? ModelItem.InstrumentData.DisplayDecimals : base.DisplayDecimals;
    }
}
