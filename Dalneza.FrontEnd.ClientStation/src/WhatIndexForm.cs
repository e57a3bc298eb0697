/*
 * Builds, entirely in code, a small modal picker made of a prompt, a list and OK and Cancel
 * buttons. Setting InstrumentList fills the list box with one display string per instrument, in
 * the same order. That keeps the list box's selected index equal to the position in the instrument
 * list. OK stays disabled until a row is selected, and a double-click on a selected row closes the
 * dialog with OK. Filter and PersistData are only stored here for the caller to read back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Asks which instrument of a dropped group or collection is meant. The caller fills
    /// <see cref="InstrumentList"/> (already filtered by <see cref="Filter"/>) and reads
    /// <see cref="InstrumentIndex"/> after an OK result: the index into that list, or -1.
    /// </summary>
    public class WhatIndexForm : Form
    {
        private readonly Label _labelPrompt;
        private readonly ListBox _listInstruments;
        private readonly Button _buttonOk;
        private readonly Button _buttonCancel;
        /// <summary>
        /// The list box holds only display strings; this field keeps the instruments that the
        /// selected index refers to.
        /// </summary>
        private InstrumentDataList _instrumentList;

        public WhatIndexForm()
        {
            _labelPrompt = new Label { Dock = DockStyle.Top, Height = 36, Padding = new Padding(8, 8, 8, 0) };
            _listInstruments = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            // Setting DialogResult closes a modally shown form. A double-click with nothing
            // selected does nothing.
            _listInstruments.DoubleClick += (s, e) => { if (_listInstruments.SelectedIndex >= 0) { DialogResult = DialogResult.OK; } };
            // The handler refers to _buttonOk, which is created below. It only runs when the
            // selection changes, and by then the constructor has finished.
            _listInstruments.SelectedIndexChanged += (s, e) => _buttonOk.Enabled = _listInstruments.SelectedIndex >= 0;

            // Starts disabled because no row is selected yet.
            _buttonOk = new Button { Text = ClientStation.Strings.UserMessageBoxOK, DialogResult = DialogResult.OK, Enabled = false, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            _buttonCancel = new Button { Text = ClientStation.Strings.UserMessageBoxCancel, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36, Padding = new Padding(4) };
            // With right-to-left flow, the first control added sits rightmost, so Cancel ends up
            // to the right of OK.
            buttons.Controls.Add(_buttonCancel);
            buttons.Controls.Add(_buttonOk);

            // Docking is laid out from the last control added to the first. Adding the Fill list
            // first lets it take the space left over after the top label and the bottom buttons.
            Controls.Add(_listInstruments);
            Controls.Add(buttons);
            Controls.Add(_labelPrompt);

            Text = ClientStation.Strings.WhatIndexCaption;
            _labelPrompt.Text = ClientStation.Strings.WhatIndexPrompt;
            // Enter triggers OK only while that button is enabled; Escape always cancels.
            AcceptButton = _buttonOk;
            CancelButton = _buttonCancel;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(320, 300);
        }

        /// <summary>The instrument types the list was filtered by.</summary>
        public InstrumentTypes Filter { get; set; }

        /// <summary>The dropped group or collection.</summary>
        public InstrumentPersistData PersistData { get; set; }

        public InstrumentDataList InstrumentList
        {
            get { return _instrumentList; }
            set
            {
                // The new list is stored before the rows are rebuilt; null leaves the list box
                // empty.
                _instrumentList = value;
                // The finally block makes sure drawing resumes even if building a display string
                // throws.
                _listInstruments.BeginUpdate();
                try
                {
                    _listInstruments.Items.Clear();
                    if (value != null)
                    {
                        foreach (InstrumentData instrument in value)
                            _listInstruments.Items.Add(UIHelper.GetInstrumentDisplayText(instrument));
                    }
                }
                finally
                {
                    _listInstruments.EndUpdate();
                }
            }
        }

        /// <summary>The chosen position in <see cref="InstrumentList"/>, -1 when none.</summary>
        public int InstrumentIndex
        {
            // Read straight from the list box. After Cancel it may still be 0 or more, so callers
            // must check the dialog result first.
            get { return _listInstruments.SelectedIndex; }
        }
    }
}
