/*
 * Adapts the grid's untyped formatter call to a typed FormatValue. Null values return null. The
 * model object is cast with as, so non-position items arrive as null. The value is cast directly
 * and throws on a mismatched type.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal abstract class PositionPropertyFormatter<TProperty> : IGridItemPropertyFormatter
    {
        protected abstract object FormatValue(TProperty propertyValue, IPositionModelItem modelItem);

        public object FormatValue(object propertyValue, object modelObject)
        {
            if (propertyValue == null)
            {
                return null;
            }

            var item = modelObject as IPositionModelItem;
            var value = (TProperty)propertyValue;

            return FormatValue(value, item);
        }
    }
}
