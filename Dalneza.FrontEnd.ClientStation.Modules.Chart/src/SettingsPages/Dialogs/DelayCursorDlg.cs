using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.SettingsPages.Dialogs
{
    /// <summary>
    /// Asks how long the cursor rests on the chart before its information is shown (milliseconds).
    /// </summary>
    public class DelayCursorDlg : Form
    {
        private readonly NumericUpDown _delay = new NumericUpDown { Left = 12, Top = 12, Width = 120, Maximum = 10000, Increment = 100 };

        public DelayCursorDlg()
        {
            Text = "Cursor information delay (ms)";
            ClientSize = new System.Drawing.Size(240, 80);
            Controls.Add(_delay);
            DialogButtons.Add(this);
        }

        public int CursorDelay
        {
            get { return (int)_delay.Value; }
            set { _delay.Value = value; }
        }
    }
}
