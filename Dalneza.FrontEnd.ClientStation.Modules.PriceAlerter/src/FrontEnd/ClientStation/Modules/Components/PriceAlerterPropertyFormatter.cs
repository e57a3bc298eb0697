/*
 * Turns raw alert cell values into what the grid shows: text for enums, booleans and dates, icons
 * from an index, percentages, and tooltips. Most formatters derive from a generic base that
 * returns null for a null value, casts the value to the formatter's type and passes it on with the
 * row's alert item. The tooltip formatters read the alert item directly and ignore the value they
 * are given.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    #region PriceAlerterPropertyFormatter

    /// <summary>
    /// TProperty must match the boxed value's exact type, because the cast in FormatValue unboxes
    /// it.
    /// </summary>
    internal abstract class PriceAlerterPropertyFormatter<TProperty> : IGridItemPropertyFormatter
    {
        public object FormatValue(object propertyValue, object modelObject)
        {
            // A null cell value is passed through as null, so derived formatters never see a null
            // value.
            if (propertyValue == null)
                return null;
            // The `as` cast yields null when the model object is not an alert item, and that null
            // is passed on to the derived formatter.
            var alert = modelObject as PriceAlerterModelItem;
            var condition = (TProperty) propertyValue;
            return FormatValue(condition, alert);
        }
        protected abstract object FormatValue(TProperty propertyValue, PriceAlerterModelItem alert);
    }
    #endregion

    internal class ActiveStringFormatter : PriceAlerterPropertyFormatter<bool>
    {
        protected override object FormatValue(bool propertyValue, PriceAlerterModelItem alert)
        {
            return !propertyValue ? Dalneza.FrontEnd.ClientStation.Modules.Common.Strings.EnumInactive : Dalneza.FrontEnd.ClientStation.Modules.Common.Strings.EnumActive;
        }
    }

    internal class ExpiryDateStringFormatter : PriceAlerterPropertyFormatter<DateTime>
    {
        protected override object FormatValue(DateTime localTime, PriceAlerterModelItem alert)
        {
            return Formatting.FormatDateTimeWithoutSeconds(localTime);
        }
    }

    internal class TypeFormatter : PriceAlerterPropertyFormatter<Dalneza.PriceAlerter.SharedCommon.InstrumentPropertyType>
    {
        protected override object FormatValue(Dalneza.PriceAlerter.SharedCommon.InstrumentPropertyType propertyValue, PriceAlerterModelItem alert)
        {
            switch (propertyValue)
            {
                case Dalneza.PriceAlerter.SharedCommon.InstrumentPropertyType.Ask:              return Dalneza.FrontEnd.ClientStation.Modules.Common.Strings.EnumPriceTypeAsk;
                case Dalneza.PriceAlerter.SharedCommon.InstrumentPropertyType.Bid:              return Dalneza.FrontEnd.ClientStation.Modules.Common.Strings.EnumPriceTypeBid;
                case Dalneza.PriceAlerter.SharedCommon.InstrumentPropertyType.PercentChange:    return Dalneza.FrontEnd.ClientStation.Modules.Common.Strings.EnumPriceTypePercentChange;
                case Dalneza.PriceAlerter.SharedCommon.InstrumentPropertyType.Traded:           return Dalneza.FrontEnd.ClientStation.Modules.Common.Strings.EnumPriceTypeTraded;
                // Any property type other than the four listed shows as an empty cell.
                default:                                                return "";
            }
        }


    }

    internal class ConditionFormatter : PriceAlerterPropertyFormatter<Dalneza.PriceAlerter.SharedCommon.LanguageParser.Language.Operator>
    {
        protected override object FormatValue(Dalneza.PriceAlerter.SharedCommon.LanguageParser.Language.Operator propertyValue, PriceAlerterModelItem alert)
        {
            // Only the two inclusive comparisons have display text; any other operator shows as an
            // empty string.
            switch (propertyValue)
            {
                case Dalneza.PriceAlerter.SharedCommon.LanguageParser.Language.Operator.GreaterOrEqual:
                    return Dalneza.FrontEnd.ClientStation.Modules.Common.Strings.EnumOperatorGreaterOrEqual;
                case Dalneza.PriceAlerter.SharedCommon.LanguageParser.Language.Operator.LessOrEqual:
                    return Dalneza.FrontEnd.ClientStation.Modules.Common.Strings.EnumOperatorLessOrEqual;
                default:
                    return "";
            }
        }
    }

    internal class ExpireDateTooltipFormatter : IGridItemPropertyFormatter
    {
        /// <summary>
        /// The incoming value is ignored and the expiry date is read from the alert; a model object
        /// that is not an alert gives an empty tooltip.
        /// </summary>
        public object FormatValue(object propertyValue, object modelObject)
        {
            string price = string.Empty;
            var alert = modelObject as PriceAlerterModelItem;
            if (alert != null)
            {
                price = UIHelper.FormatDateTimeToolTip(alert.ExpiryDate, DateTimeFormatType.CommodityDateTime, DateTimeToolTipType.None);
            }
            return price;            
        }
    }

    internal class TradeTypeIconFormatter : PriceAlerterPropertyFormatter<int>
    {
        protected override object FormatValue(int propertyValue, PriceAlerterModelItem modelObject)
        {
            // Negative indexes, such as the -1 meaning no icon resolved, give no image instead of
            // indexing the image list.
            if (propertyValue < 0)
                return null;

            return ClientStation.Resources.Icons.Images[propertyValue];
        }
    }

    internal class ValueFormatter : PriceAlerterPropertyFormatter<IPrice>
    {
        protected override object FormatValue(IPrice price, PriceAlerterModelItem modelItem)
        {
            var type = modelItem.Type;
            // Percent-change values are held as whole percentages and divided by 100 before
            // formatting, so 2.5 becomes 0.025 for FormatPercent. Other types return the IPrice
            // itself, leaving its display to the grid.
            switch (type)
            {
                case Dalneza.PriceAlerter.SharedCommon.InstrumentPropertyType.PercentChange:
                    return Formatting.FormatPercent(price.Value / 100);

                default:
                    return price;
            }
        }
    }

    internal class CurrentValueFormatter : PriceAlerterPropertyFormatter<IPrice>
    {
        protected override object FormatValue(IPrice price, PriceAlerterModelItem modelItem)
        {
             // An invalid price type short-circuits to its invalid-price text, so the percent
             // branch below only ever sees valid prices.
             if (Prices.PriceAid.PriceTypeToPriceValidity(price.PriceType) != PriceValidity.Valid)
                return Formatting.GetInvalidPriceString(price.PriceType);

             var type = modelItem.Type;
            switch (type)
            {
                case Dalneza.PriceAlerter.SharedCommon.InstrumentPropertyType.PercentChange:
                    return Formatting.FormatPercent(price.Value / 100);

                default:
                    return price;
            }
        }
    }

    internal class ExportViewPriceFormatter : PriceAlerterPropertyFormatter<IPrice>
    {
        protected override object FormatValue(IPrice price, PriceAlerterModelItem modelObject)
        {
            var type = modelObject.Type;
            // Unlike the grid formatters, every branch returns finished text, so an export gets
            // strings and not IPrice objects.
            switch (type)
            {
                case Dalneza.PriceAlerter.SharedCommon.InstrumentPropertyType.PercentChange:
                    return Formatting.FormatPercent(price.Value / 100);
                default:
                    {
                        // An invalid price exports as null, meaning an empty field, rather than as
                        // formatted text.
                        if (!price.IsValidValue)
                            return null;

                        return Formatting.FormatMarketPrice(price.Value, price.InstrumentData);
                    }
            }
        }
    }

    internal class TradeMakerTooltipFormatter : IGridItemPropertyFormatter
    {
        public object FormatValue(object propertyValue, object modelObject)
        {
            var alertItem = modelObject as PriceAlerterModelItem;
            if (alertItem != null)
            {
                var tooltip = alertItem.TradeMakerToolTipText;
                // If no trade-maker text is set, the tooltip falls back to the instrument type's
                // display string, which needs InstrumentData to be an Instrument.
                if (string.IsNullOrEmpty(tooltip))
                    tooltip = StringHelper.GetString(((Mits2.Communication.Clients.Instrument)alertItem.InstrumentData).Type);
                return tooltip;
            }

            return null;
        }
    }
}
