using System;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.Model;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter
{
    /// <summary>
    /// Форматтер для номерных типов, таких как цены, объемы и т. п.
    /// </summary>
    /// <details>
    /// Форматер специализирован на работе с Model.IInstrumentDataRow.
    /// в случае, если в объекте модель невалидно поле указанное в конструкторе,
    /// форматер возвращает null - если указанное поле присутствует в модели и валидно - форматтер
    /// возвращает значение отформатированное в соответствии с данными из Object в Model.IInstrumentDataRow
    /// </details>
    public class BasicPriceFormatter : IGridItemPropertyFormatter
    {
        private readonly TradeFeedField _tradeField;
        private readonly int _decimals;

        public BasicPriceFormatter( TradeFeedField priceField, int decimals)
        {
            _tradeField = priceField;
            _decimals = decimals;
        }

        public object FormatValue(object propertyValue, object modelItem)
        {
            if (propertyValue == null)
                return "";

            // A null value yields an empty string, while an invalid field yields null, so callers
            // can tell "no value" from "not valid for this instrument".
            double num = (double)propertyValue;
            // The row is assumed to be an IInstrumentDataRow; the cast result is used without a
            // null check.
            IInstrumentDataRow instrumentData = modelItem as IInstrumentDataRow;

            if (!instrumentData.IsFieldValid(_tradeField))
                return null;

            // The same decimal count is passed as both minimum and maximum, so every price shows
            // exactly that many decimals.
            return Formatting.FormatPrice(num, _decimals, _decimals, PriceFormatFlags.Default, PriceValidity.Valid);
        }

    }

    /// <summary>
    /// конструкция-обертка, которая, если поле val объекта source валидно, запускает основной форматтер
    /// и возвращает результат его работы. если объект невалиден, возвращает null.
    /// </summary>
    public class PriceFieldValidDecoratorFormatter : IGridItemPropertyFormatter
    {
        private readonly TradeFeedField _field;
        private readonly IGridItemPropertyFormatter _formatter;


        public PriceFieldValidDecoratorFormatter(TradeFeedField field, IGridItemPropertyFormatter formatter)
        {
            _field = field;
            _formatter = formatter;
        }

        public object FormatValue(object columnValue, object modelObject)
        {
            // Any model object that is not an IInstrumentDataRow is treated like an invalid field
            // and yields null.
            var quote = modelObject as IInstrumentDataRow;

            // if field is valid
            if (quote != null && quote.IsFieldValid(_field))
            {
                // The inner formatter runs only for a valid field, so it never sees values the
                // feed marked invalid.
                return _formatter.FormatValue(columnValue, modelObject);
            }

            // otherwise return null
            return null;
        }
    }

    /// <summary>
    /// Форматтер рыночной цены в соответствии с параметрами инструмента строки
    /// </summary>
    public class MarketPriceFormatter : IGridItemPropertyFormatter
    {
        private readonly TradeFeedField _tradeField;

        public MarketPriceFormatter(TradeFeedField priceField)
        {
            _tradeField = priceField;
        }

        public object FormatValue(object propertyValue, object modelItem)
        {
            if (propertyValue == null)
                return "";

            double num = (double)propertyValue;
            // As in BasicPriceFormatter, an empty string for a null value comes before the
            // validity check, and the row must be an IInstrumentDataRow.
            IInstrumentDataRow instrumentData = modelItem as IInstrumentDataRow;

            if (!instrumentData.IsFieldValid(_tradeField))
                return null;

            // Decimals come from the row's instrument data and DMA flag, not from the constructor,
            // so rows of different instruments can format differently.
            return Formatting.FormatMarketPrice(num, instrumentData.InstrumentData, instrumentData.IsDmaAccount, PriceValidity.Valid);
        }
    }
}
