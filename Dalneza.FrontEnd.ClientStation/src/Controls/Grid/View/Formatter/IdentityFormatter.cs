namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter
{
    /// <summary>
    /// Форматер, возвращающий значение без изменений
    /// </summary>
    public class IdentityFormatter : IGridItemPropertyFormatter
    {
        /// <summary>
        /// Returns the value unchanged, null included.
        /// </summary>
        public object FormatValue(object propertyValue, object modelItem)
        {
            return propertyValue;
        }
    }
}
