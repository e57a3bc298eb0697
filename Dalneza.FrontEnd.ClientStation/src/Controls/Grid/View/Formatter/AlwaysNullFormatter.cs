namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter
{
    /// <summary>
    /// Always returns NULL.
    /// </summary>
    public class AlwaysNullFormatter : IGridItemPropertyFormatter
    {
        /// <summary>
        /// Returns NULL.
        /// </summary>
        public object FormatValue(object propertyValue, object modelItem)
        {
            // Both arguments are ignored, so any value or row item, including null, yields null.
            return null;
        }
    }
}
