using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Interface that is used by GridViewModel to provide an images for a column
    /// </summary>
    public interface IGridItemImageSource
    {
        /// <summary>
        /// The button state defaults to None, so callers outside button columns can omit it. The
        /// model object lets the image depend on the whole row, not just this value.
        /// </summary>
        Image ProvideImage(object propertyValue, object modelObject, GridViewButtonColumn.ButtonCellState buttonCellState = GridViewButtonColumn.ButtonCellState.None);
    }

    /// <summary>
    /// Interface that is used by GridViewModel to format values prior to displaying them
    /// </summary>
    public interface IGridItemPropertyFormatter
    {
        /// <summary>
        /// Receives the row's model object as well as the value, so formatting can use other fields
        /// of the row.
        /// </summary>
        object FormatValue(object propertyValue, object modelObject);
    }
}
