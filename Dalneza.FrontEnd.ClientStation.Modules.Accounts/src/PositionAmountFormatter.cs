/*
 * Formats position amounts, showing two decimals only when the row allows amount decimals and the
 * value has a fractional part. The subclass formats the absolute value and blanks NaN.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Modules.Components;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class PositionAmountFormatter : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double propertyValue, IPositionModelItem modelItem)
        {
            // For example, 12.5 with decimals allowed uses 2 and 2, while 12.0, or any value when
            // decimals are not allowed, uses 0 and 16.
            var showDecimals = modelItem.AllowAmountDecimals && Math.Abs(propertyValue - Math.Truncate(propertyValue)) > double.Epsilon;
            return Formatting.FormatAmount(propertyValue, showDecimals ? 2 : 0, showDecimals ? 2 : 16);
        }
    }

    /// <summary>
    /// Ignores sign of value and formats the same way as <see cref="PositionAmountFormatter" />.
    /// </summary>
    internal class NonZeroAmountFormatter : PositionAmountFormatter
    {
        protected override object FormatValue(double propertyValue, IPositionModelItem modelItem)
        {
            if (double.IsNaN(propertyValue))
                return null;

            return base.FormatValue(Math.Abs(propertyValue), modelItem);
        }
    }
}
