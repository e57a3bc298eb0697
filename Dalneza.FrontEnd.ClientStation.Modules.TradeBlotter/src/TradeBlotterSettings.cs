/*
 * A WinForms settings page that edits one TradeBlotter.ModuleProperties object in place through
 * four inputs: a highlight-duration combo, a date period selector, a header-panel check box and a
 * font selector. Data is the only state the members share, and it must be assigned before
 * InitUIFromData, WriteUIValuesToData or HasChanges runs. HasChanges writes nothing; it compares
 * the live controls with Data each time it is read, so it reports edits made since the last load
 * or write-back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Settings page for the blotter. InitUIFromData copies Data into the controls,
    /// WriteUIValuesToData copies them back, and any control change raises DataChanged.
    /// </summary>
    public class TradeBlotterSettings : UserControl, IModuleSettingControl<Control>
    {
        /// <summary>
        /// Display text for each highlight duration. The combo holds only these texts, and the
        /// selection is matched back to a duration by text, so the texts must be distinct.
        /// </summary>
        private readonly Dictionary<ItemHighlightDuration, string> _comboItems = new Dictionary<ItemHighlightDuration, string>();

        public event EventHandler<EventArgs> DataChanged;

        /// <summary>
        /// Read and written in place. The load, write-back and change check all dereference both it
        /// and its FontConfiguration without a null check.
        /// </summary>
        public TradeBlotter.ModuleProperties Data { get; set; }

        public string TabCaption { get; set; }

        public Control UIElement { get { return this; } }

        /// <summary>
        /// Recomputed on every read. Nothing is cached here, so it follows the controls
        /// immediately.
        /// </summary>
        public bool HasChanges
        {
            get { return GetHasChanges(); }
        }

        public TradeBlotterSettings()
        {
            InitializeComponent();
            // Sets the baseline font size that Font-mode scaling compares against when the control
            // is laid out on another system font.
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            
            // Accelerator markers are stripped because these context-menu strings are shown here
            // as plain combo items.
            _comboItems.Add(ItemHighlightDuration.None, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightNoIndication));
            _comboItems.Add(ItemHighlightDuration.VeryShort, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightVeryShort));
            _comboItems.Add(ItemHighlightDuration.Short, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightShort));
            _comboItems.Add(ItemHighlightDuration.Moderate, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightModerate));
            _comboItems.Add(ItemHighlightDuration.Long, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightLong));
            _comboItems.Add(ItemHighlightDuration.VeryLong, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightVeryLong));

            // Only the texts go into the combo. Later code maps the selection back through
            // _comboItems and never uses the combo's index.
            foreach (var item in _comboItems.Values)
            {
                _cbStates.Items.Add(item);
            }

            _datePeriodSelectorSimple.Initialize(true);
            // Subscribed after Initialize, so any DatesChanged raised while initializing is not
            // forwarded.
            _datePeriodSelectorSimple.DatesChanged += datePeriodSelectorSimple_DatesChanged;
        }

        /// <summary>
        /// Like the three handlers below, this only forwards a notification. None of them writes to
        /// Data; a listener has to call WriteUIValuesToData to apply the edit.
        /// </summary>
        void datePeriodSelectorSimple_DatesChanged(object sender, EventArgs e)
        {
            DataChanged.SafeInvoke(this, EventArgs.Empty);
        }

        private void cbStates_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataChanged.SafeInvoke(this, EventArgs.Empty);
        }

        private void chkShowHeaderPanel_CheckedChanged(object sender, EventArgs e)
        {
            DataChanged.SafeInvoke(this, EventArgs.Empty);
        }

        private void fontSelector_SettingChanged(object sender, EventArgs e)
        {
            DataChanged.SafeInvoke(this, EventArgs.Empty);
        }

        public void InitUIFromData()
        {
            // Data must be set first. A duration missing from _comboItems throws
            // KeyNotFoundException. Setting SelectedItem can raise DataChanged through
            // SelectedIndexChanged.
            _cbStates.SelectedItem = _comboItems[Data.HighlightDuration];
            // Both custom dates go in along with the range kind, so a non-custom range still keeps
            // the stored custom dates in the selector.
            _datePeriodSelectorSimple.SetSelectedDateRange(Data.SelectedDatesRange, Data.FromCustomDate, Data.ToCustomDate);
            _chkShowHeaderPanel.Checked = Data.HeaderPanelVisible;
            // The stored font is loaded whether or not UseSpecificFont is set. GetHasChanges
            // ignores its name, size and style while that flag is off.
            fontSelector.SelectedFont = Data.FontConfiguration.ToFont();
            fontSelector.UseSpecificFont = Data.FontConfiguration.UseSpecificFont;
        }

        public void WriteUIValuesToData()
        {
            // Name, size and style are stored even when UseSpecificFont is off, so Data keeps the
            // last font the user picked.
            Data.FontConfiguration.SpecificFontName = fontSelector.SelectedFont.Name;
            Data.FontConfiguration.SpecificFontSize = fontSelector.SelectedFont.Size;
            Data.FontConfiguration.SpecificFontStyle = fontSelector.SelectedFont.Style;
            Data.FontConfiguration.UseSpecificFont = fontSelector.UseSpecificFont;
            Data.FromCustomDate = _datePeriodSelectorSimple.CustomFromDate;
            Data.ToCustomDate = _datePeriodSelectorSimple.CustomToDate;
            Data.SelectedDatesRange = _datePeriodSelectorSimple.SelectedDatesRange;
            Data.HeaderPanelVisible = _chkShowHeaderPanel.Checked;

            // The duration is found by the combo's visible text. If no text matches,
            // Data.HighlightDuration keeps its old value.
            foreach (KeyValuePair<ItemHighlightDuration, string> pair in _comboItems)
            {
                // Every pair is scanned. With distinct texts at most one matches; for example, if
                // the combo shows the Short text, HighlightDuration becomes Short.
                if (pair.Value.Equals(_cbStates.Text))
                {
                    Data.HighlightDuration = pair.Key;
                }
            }
        }

        /// <summary>
        /// Example: if UseSpecificFont is true on both sides and the size is 8.25 in Data but 9 in
        /// the selector, fontChanged is true and so is the result.
        /// </summary>
        private bool GetHasChanges()
        {
            // Name, size and style differences count only while a specific font is in use. A
            // different selected font with UseSpecificFont off is not a change.
            bool fontChanged = (fontSelector.UseSpecificFont != Data.FontConfiguration.UseSpecificFont) ||
                               (fontSelector.UseSpecificFont &&
                                ((Data.FontConfiguration.SpecificFontName != fontSelector.SelectedFont.Name) ||
                                 (Data.FontConfiguration.SpecificFontSize != fontSelector.SelectedFont.Size) ||
                                 (Data.FontConfiguration.SpecificFontStyle != fontSelector.SelectedFont.Style)));

            // Expects a combo item to be selected, as InitUIFromData ensures.
            return ((!_cbStates.SelectedItem.Equals(_comboItems[Data.HighlightDuration])) ||
                    (Data.FromCustomDate != _datePeriodSelectorSimple.CustomFromDate) ||
                    (Data.ToCustomDate != _datePeriodSelectorSimple.CustomToDate) ||
                    (Data.SelectedDatesRange != _datePeriodSelectorSimple.SelectedDatesRange) ||
                    (Data.HeaderPanelVisible != _chkShowHeaderPanel.Checked) ||
                    fontChanged);
        }

        #region Designer Code

        /// <summary>
        /// Stays null unless designer code assigns it, so Dispose usually skips it.
        /// </summary>
        private IContainer components;
        private DatePeriodSelectorSimple _datePeriodSelectorSimple;
        private ComboBox _cbStates;
        private CheckBox _chkShowHeaderPanel;
        private FontSelector fontSelector;
        private HeaderLabel headerLabel1;
        private HeaderLabel headerLabel2;
        private HeaderLabel headerLabel3;
        private HeaderLabel headerLabel4;

        /// <summary>
        /// Child controls in Controls are released by base.Dispose. Only the components container
        /// is disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// ApplyResources takes size, position and text from the resource file by the key strings
        /// passed in, so a key must match its resource entry. The two labels are locals and can be
        /// reached only through Controls.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TradeBlotterSettings));
            Label _lblDaysBefore = new Label();
            Label _lblHighlight = new Label();
            this._datePeriodSelectorSimple = new Dalneza.FrontEnd.ClientStation.Controls.DatePeriodSelectorSimple();
            this._cbStates = new System.Windows.Forms.ComboBox();
            this._chkShowHeaderPanel = new System.Windows.Forms.CheckBox();
            this.fontSelector = new Dalneza.FrontEnd.ClientStation.Controls.FontSelector();
            this.headerLabel1 = new Dalneza.FrontEnd.ClientStation.Controls.HeaderLabel();
            this.headerLabel2 = new Dalneza.FrontEnd.ClientStation.Controls.HeaderLabel();
            this.headerLabel3 = new Dalneza.FrontEnd.ClientStation.Controls.HeaderLabel();
            this.headerLabel4 = new Dalneza.FrontEnd.ClientStation.Controls.HeaderLabel();
            this.SuspendLayout();
            // 
            // _lblDaysBefore
            // 
            resources.ApplyResources(_lblDaysBefore, "lblDaysBefore");
            _lblDaysBefore.BackColor = System.Drawing.Color.Transparent;
            _lblDaysBefore.Name = "lblDaysBefore";
            // 
            // _lblHighlight
            // 
            resources.ApplyResources(_lblHighlight, "lblHighlight");
            _lblHighlight.BackColor = System.Drawing.Color.Transparent;
            _lblHighlight.Name = "lblHighlight";
            // 
            // _datePeriodSelectorSimple
            // 
            this._datePeriodSelectorSimple.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._datePeriodSelectorSimple, "_datePeriodSelectorSimple");
            this._datePeriodSelectorSimple.Name = "_datePeriodSelectorSimple";
            // 
            // cbStates
            // 
            this._cbStates.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._cbStates, "_cbStates");
            this._cbStates.FormattingEnabled = true;
            this._cbStates.Name = "_cbStates";
            this._cbStates.SelectedIndexChanged += new System.EventHandler(this.cbStates_SelectedIndexChanged);
            // 
            // chkShowHeaderPanel
            // 
            resources.ApplyResources(this._chkShowHeaderPanel, "_chkShowHeaderPanel");
            this._chkShowHeaderPanel.Name = "_chkShowHeaderPanel";
            this._chkShowHeaderPanel.CheckedChanged += new System.EventHandler(this.chkShowHeaderPanel_CheckedChanged);
            // 
            // fontSelector
            // 
            resources.ApplyResources(this.fontSelector, "fontSelector");
            this.fontSelector.Name = "fontSelector";
            this.fontSelector.SelectedFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.fontSelector.UseSpecificFont = false;
            this.fontSelector.SettingChanged += new System.EventHandler(this.fontSelector_SettingChanged);
            // 
            // headerLabel1
            // 
            resources.ApplyResources(this.headerLabel1, "headerLabel1");
            this.headerLabel1.LineColor = System.Drawing.SystemColors.Control;
            this.headerLabel1.Name = "headerLabel1";
            this.headerLabel1.TabStop = false;
            // 
            // headerLabel2
            // 
            resources.ApplyResources(this.headerLabel2, "headerLabel2");
            this.headerLabel2.LineColor = System.Drawing.SystemColors.Control;
            this.headerLabel2.Name = "headerLabel2";
            this.headerLabel2.TabStop = false;
            // 
            // headerLabel3
            // 
            resources.ApplyResources(this.headerLabel3, "headerLabel3");
            this.headerLabel3.LineColor = System.Drawing.SystemColors.Control;
            this.headerLabel3.Name = "headerLabel3";
            this.headerLabel3.TabStop = false;
            // 
            // headerLabel4
            // 
            resources.ApplyResources(this.headerLabel4, "headerLabel4");
            this.headerLabel4.LineColor = System.Drawing.SystemColors.Control;
            this.headerLabel4.Name = "headerLabel4";
            this.headerLabel4.TabStop = false;
            // 
            // TradeBlotterSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.headerLabel4);
            this.Controls.Add(this.headerLabel3);
            this.Controls.Add(this.headerLabel2);
            this.Controls.Add(this.headerLabel1);
            this.Controls.Add(this.fontSelector);
            this.Controls.Add(this._chkShowHeaderPanel);
            this.Controls.Add(this._cbStates);
            this.Controls.Add(_lblHighlight);
            this.Controls.Add(this._datePeriodSelectorSimple);
            this.Controls.Add(_lblDaysBefore);
            this.Name = "TradeBlotterSettings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
