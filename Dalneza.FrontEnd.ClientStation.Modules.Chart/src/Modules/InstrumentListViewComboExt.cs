/*
 * A chart toolbar combo that lists instruments of the chosen types and reports the user's pick.
 * Setting InstrumentTypes rebuilds the list from the shell's instrument search, passing the
 * current DisplayMode, so DisplayMode should be set first. A user-committed pick records whether
 * Shift was held and then raises InstrumentSelected, so handlers can read IsShiftPressed and
 * SelectedInstrument. Setting SelectedInstrument from code does not raise the event, because
 * SelectionChangeCommitted fires only on user commits.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The chart's instrument combo: lists the shell's instruments of the chart's types and tells
    /// the chart when the user picks one (with Shift held the pick is added as a comparative).
    /// </summary>
    internal class InstrumentListViewComboExt : UserControl
    {
        private readonly ComboBox _combo = new ComboBox();
        private InstrumentTypes _instrumentTypes;

        public event CancelEventHandler InstrumentSelected;

        public InstrumentListViewComboExt()
        {
            _combo.Dock = DockStyle.Fill;
            // DropDown, unlike DropDownList, keeps the text box editable so typed symbols
            // autocomplete against the listed items.
            _combo.DropDownStyle = ComboBoxStyle.DropDown;
            _combo.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            _combo.AutoCompleteSource = AutoCompleteSource.ListItems;
            _combo.SelectionChangeCommitted += OnSelectionChangeCommitted;
            // Sizes the host to the combo's own height so the docked combo fills it without spare
            // space.
            Height = _combo.Height;
            Controls.Add(_combo);
        }

        public InstrumentDisplayMode DisplayMode { get; set; }
        public IInstrumentStateProvider InstrumentStateProvider { get; set; }
        public ToolTip ToolTipProvider { get; set; }
        public bool IsShiftPressed { get; set; }
        public bool IsDefault { get; set; }

        /// <summary>Setting the types fills the list from the shell's instruments.</summary>
        public InstrumentTypes InstrumentTypes
        {
            get { return _instrumentTypes; }
            set
            {
                _instrumentTypes = value;
                InstrumentDataList instruments;
                // The empty search string asks for every instrument of the given types rather than
                // a filtered subset.
                ClientStation.Shell.Instruments.BuildSearch(string.Empty, value, false, DisplayMode, null, ForexOptionStrategyTypes.None, out instruments);
                // The selection is captured before Clear, which drops it, and is restored
                // afterwards through the SelectedInstrument setter.
                InstrumentData selected = SelectedInstrument;
                _combo.Items.Clear();
                foreach (InstrumentData instrument in instruments)
                {
                    _combo.Items.Add(instrument);
                }
                // If the previous pick is not among the new types, the setter adds it back so the
                // selection survives the rebuild.
                SelectedInstrument = selected;
            }
        }

        public InstrumentData SelectedInstrument
        {
            get { return _combo.SelectedItem as InstrumentData; }
            set
            {
                // An instrument not yet in the list is appended so that assigning SelectedItem
                // takes effect instead of being ignored.
                if (value != null && !_combo.Items.Contains(value))
                {
                    _combo.Items.Add(value);
                }
                _combo.SelectedItem = value;
                // Any explicit assignment, including null, marks the selection as no longer the
                // default one.
                IsDefault = false;
            }
        }

        public InstrumentInfo SelectedInstrumentInfo
        {
            // A new InstrumentInfo is built on every read, and it is null when nothing is
            // selected.
            get { return SelectedInstrument == null ? null : InstrumentsService.CreateInstrumentInfo(SelectedInstrument); }
        }

        /// <summary>Starts typing a symbol in the combo with the key the user pressed on the chart.</summary>
        public void StartQuickSelection(string keyName)
        {
            _combo.Focus();
            _combo.Text = keyName;
            // The caret goes after the first character, so further keystrokes append to it; a null
            // keyName throws here.
            _combo.SelectionStart = keyName.Length;
            _combo.DroppedDown = true;
        }

        private void OnSelectionChangeCommitted(object sender, EventArgs e)
        {
            // Shift is sampled at commit time, so a handler reading IsShiftPressed sees the state
            // for this pick.
            IsShiftPressed = (ModifierKeys & Keys.Shift) != 0;
            CancelEventHandler handler = InstrumentSelected;
            if (handler != null)
            {
                handler(this, new CancelEventArgs());
            }
        }
    }
}
