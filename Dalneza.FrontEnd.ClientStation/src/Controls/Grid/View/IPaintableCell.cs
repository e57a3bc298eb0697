using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Interface which cells which know what parts of their buutons the mouse are over must support
    /// </summary>
    public interface IPaintableCell
    {
        void PaintInternal(CellPaintMethodArgs args);

        Size GetPreferredSizeInternal(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize);

        /// <summary>
        /// Takes the same parameters as DataGridViewCell.GetClipboardContent, so an override can
        /// forward them unchanged.
        /// </summary>
        object GetClipboardContentForCellInternal(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format);
    }
}
