using System;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Controls.InformationDetails
{
    /// <summary>
    ///  Provides data for the <see cref="InformationDetailsControl.RowDoubleClicked"/> event
    /// </summary>
    public class RowDoubleClickedEventArgs : EventArgs
    {
        public RowDoubleClickedEventArgs(string clicked)
        {
            // This holds the key of the row that was clicked, as passed to AddItem.
            ClickedRow = clicked;
        }

        /// <summary>
        ///     The InformationDetailsControl.RowDoubleClicked event argument that indicates which row has been double clicked.
        /// </summary>
        public string ClickedRow { get; set; }
    }
}
