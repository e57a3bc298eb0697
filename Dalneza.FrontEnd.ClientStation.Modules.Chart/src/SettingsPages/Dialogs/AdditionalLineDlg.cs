/*
 * A modal dialog edits the additional line's colour, dash style and visibility. Callers read
 * LineColor, LineStyle and IsEnabled after it closes with OK.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.SettingsPages.Dialogs
{
    /// <summary>
    /// Colour, dash style and visibility of the chart's additional (last price) line; the line's
    /// back colour is shown on the colour button.
    /// </summary>
    public class AdditionalLineDlg : Form
    {
        private readonly CheckBox _enabled = new CheckBox { Left = 12, Top = 12, Width = 200, Text = "Show the line" };
        private readonly Button _color;
        private readonly ComboBox _style;

        public AdditionalLineDlg(Color lineColor, Color backColor, DashStyle dashStyle, bool isEnabled)
        {
            Text = "Additional line";
            ClientSize = new Size(240, 150);
            _enabled.Checked = isEnabled;
            _color = DialogButtons.ColorButton(lineColor, 40);
            // The back colour is set as the button's text colour, so the caption previews how text
            // looks on the chart background.
            _color.ForeColor = backColor;
            _style = DialogButtons.DashStyles(dashStyle, 72);
            Controls.AddRange(new Control[] { _enabled, _color, _style });
            DialogButtons.Add(this);
        }

        public Color LineColor
        {
            // This is read from the button's BackColor, which the colour picker updates in place.
            get { return _color.BackColor; }
        }

        public DashStyle LineStyle
        {
            // The cast unboxes the DashStyle value that DashStyles placed in the list.
            get { return (DashStyle)_style.SelectedItem; }
        }

        public new bool IsEnabled
        {
            get { return _enabled.Checked; }
        }
    }
}
