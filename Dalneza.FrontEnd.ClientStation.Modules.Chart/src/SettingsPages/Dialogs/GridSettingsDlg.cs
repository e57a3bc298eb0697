/*
 * A modal dialog edits the chart grid's colour, line type and weight. The controls are stacked at
 * tops 12, 44 and 76, and the getters return the edited values once the dialog closes.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.SettingsPages.Dialogs
{
    /// <summary>
    /// Colour, line type and weight of the chart's grid.
    /// </summary>
    public class GridSettingsDlg : Form
    {
        private readonly Button _color;
        private readonly ComboBox _type;
        /// <summary>
        /// The weight is limited to the range 1 to 10.
        /// </summary>
        private readonly NumericUpDown _weight = new NumericUpDown { Left = 12, Top = 76, Width = 120, Minimum = 1, Maximum = 10 };

        public GridSettingsDlg(Color gridColor, DashStyle typeLine, int weight)
        {
            Text = "Grid";
            ClientSize = new Size(240, 150);
            _color = DialogButtons.ColorButton(gridColor, 12);
            _type = DialogButtons.DashStyles(typeLine, 44);
            // A weight outside the range 1 to 10 makes NumericUpDown throw
            // ArgumentOutOfRangeException.
            _weight.Value = weight;
            Controls.AddRange(new Control[] { _color, _type, _weight });
            DialogButtons.Add(this);
        }

        public Color GridColor
        {
            get { return _color.BackColor; }
        }

        public DashStyle LineType
        {
            get { return (DashStyle)_type.SelectedItem; }
        }

        public int Weight
        {
            // Value is a decimal, so it is cast to int; with no decimal places it holds whole
            // numbers.
            get { return (int)_weight.Value; }
        }
    }
}
