/*
 * Shows either the time alone or the full date and time for a date column, depending on how the
 * grid is grouped right now. GroupDescriptions is read on every call, so a change in grouping
 * affects the next formatted value without rebuilding the formatter. Both inner formatters are
 * built once, with the same seconds setting, and both return null for a null value.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter
{
    /// <summary>
    /// форматтер для использования с группами
    /// </summary>
    /// <details>
    /// форматтер выводит либо дату-время когда грипа не выбрана, либо время если грипируемой колонкой выделены даты
    /// </details>
    public class DynamicDateFormatter : IGridItemPropertyFormatter
    {
        private IGridViewModel _viewModel;
        private IGridItemPropertyFormatter _datetimeFormatter;
        private IGridItemPropertyFormatter _timeFormatter;
        private string _groupedColumn;

        /// <summary>
        /// Chains to the full constructor with showSeconds set to true.
        /// </summary>
        public DynamicDateFormatter(IGridViewModel viewModel, string groupedColumnProperty) :
            this(viewModel, groupedColumnProperty, true)
        {
        }

        public DynamicDateFormatter(IGridViewModel viewModel, string groupedColumnProperty, bool showSeconds)
        {
            _viewModel = viewModel;

            _groupedColumn = groupedColumnProperty;

            _timeFormatter = new TimeFormatter(showSeconds);
            _datetimeFormatter = new DateTimeFormatter(showSeconds);
        }

        #region IGridItemPropertyFormatter Members

        public object FormatValue(object propertyValue, object modelObject)
        {
            // Only the time is shown when there is exactly one group level and it is on
            // groupedColumnProperty. No grouping, a different column, or two group levels give
            // date and time.
            bool formatTime = _viewModel.GroupDescriptions != null && _viewModel.GroupDescriptions.Count == 1 &&
                              _viewModel.GroupDescriptions[0].PropertyName == _groupedColumn;
            if (formatTime)
            {
                return _timeFormatter.FormatValue(propertyValue, modelObject);
            }
            else
            {
                return _datetimeFormatter.FormatValue(propertyValue, modelObject);
            }
        }

        #endregion
    }
}
