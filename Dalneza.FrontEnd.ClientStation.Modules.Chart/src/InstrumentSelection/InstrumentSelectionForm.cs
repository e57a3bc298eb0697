/*
 * Lists each instrument's display text in a combo box in list order, so the chosen index is that
 * instrument's position in the list. The date picker shows the comparison point in the caller's
 * custom format. Closing with OK passes the list, that index and the date to the chart's
 * ReplaceAllInstruments; any other result leaves the chart unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.SettingsPages.Dialogs;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.InstrumentSelection
{
    /// <summary>
    /// The comparison dialog: the user picks which of the dropped instruments is the chart's
    /// primary and the point in time the others are compared from; OK puts them on the chart.
    /// </summary>
    public class InstrumentSelectionForm : Form
    {
        private readonly InstrumentDataList _instruments;
        private readonly Chart _chart;
        /// <summary>
        /// DropDownList allows only listed items, so a selection is always an index into the
        /// instrument list.
        /// </summary>
        private readonly ComboBox _primary = new ComboBox { Left = 12, Top = 12, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly DateTimePicker _comparativePoint = new DateTimePicker { Left = 12, Top = 44, Width = 260, Format = DateTimePickerFormat.Custom };

        public InstrumentSelectionForm(InstrumentDataList instruments, Chart chart, int comparativeInstrumentIndex, string dateTimeCustomFormat, DateTime comparativePoint)
        {
            _instruments = instruments;
            _chart = chart;
            Text = "Compare instruments";
            ClientSize = new Size(290, 120);
            foreach (InstrumentData instrument in instruments)
            {
                _primary.Items.Add(UIHelper.GetInstrumentDisplayText(instrument));
            }
            // Must be -1 or a valid item index; WinForms throws ArgumentOutOfRangeException
            // otherwise.
            _primary.SelectedIndex = comparativeInstrumentIndex;
            _comparativePoint.CustomFormat = dateTimeCustomFormat;
            _comparativePoint.Value = comparativePoint;
            Controls.AddRange(new Control[] { _primary, _comparativePoint });
            DialogButtons.Add(this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                // This runs before base.OnFormClosed, so FormClosed subscribers see the chart
                // already updated.
                _chart.ReplaceAllInstruments(_instruments, _primary.SelectedIndex, _comparativePoint.Value);
            }
            base.OnFormClosed(e);
        }
    }
}
