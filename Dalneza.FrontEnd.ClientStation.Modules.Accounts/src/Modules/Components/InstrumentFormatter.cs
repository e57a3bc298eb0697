/*
 * Formats the instrument column by handing off to another formatter when the position has valid
 * instrument data. Otherwise it falls back to plain symbol text.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class InstrumentFormatter : PositionPropertyFormatter<InstrumentColumnInfo>
    {
        private readonly IGridItemPropertyFormatter _delegateFormatter;

        public InstrumentFormatter(IGridItemPropertyFormatter delegateFormatter)
        {
            _delegateFormatter = delegateFormatter;
        }

        protected override object FormatValue(InstrumentColumnInfo propertyValue, IPositionModelItem modelItem)
        {
            if (modelItem != null && modelItem.InstrumentData != null && modelItem.InstrumentData.IsValid)
            {
                return _delegateFormatter.FormatValue(propertyValue, modelItem);
            }

            // Prefers the column value's own symbol. If that is null or empty, it uses the
            // position's symbol, or null when there is no position.
            return propertyValue != null && !string.IsNullOrEmpty(propertyValue.Symbol) ? propertyValue.Symbol : modelItem?.Symbol;
        }
    }
}
