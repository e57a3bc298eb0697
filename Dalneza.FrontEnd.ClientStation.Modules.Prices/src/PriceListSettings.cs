/*
 * Provides a settings tab for the price list module that loads, compares and saves its display
 * options. InitializeState imports persisted data into a PriceListModuleProperties object and
 * pushes its values into the font selector, highlight combo box and check boxes. HasChanged
 * compares those controls against that object, and PersistState copies the controls back into it
 * and exports it. The highlight combo box holds display text only, so a dictionary keyed by
 * highlight duration maps between text and value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Ties this settings tab to the PriceList module type.
    /// </summary>
    [OwnerModule(typeof(PriceList))]
    public class PriceListSettings : SettingsControl
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Legacy use if this field and setting it via reflection prohibits the protected fields to be private")]
        public static IPersistedDataGetter PersistedData;
        #region Fields
        /// <summary>
        /// Baseline for HasChanged, filled by InitializeState. PersistState overwrites it from the
        /// controls before exporting.
        /// </summary>
        private PriceListModuleProperties _properties;

        private IContainer components;
        private FontSelector fontSelector;
        private CheckBox chkShowHeaderPanel;
        private CheckBox chkShowPriceMovement;
        private ComboBox comboBoxInstrumentHighlight;
        private CheckBox checkBoxShowNetPosition;
        private CheckBox checkBoxShowHighLow;
        private Label label4;
        private HeaderLabel headerLabel2;
        private HeaderLabel headerLabel1;
        private HeaderLabel headerLabel3;

        /// <summary>
        /// Maps each highlight duration to its combo box text. HasChanged, InitializeState and
        /// PersistState all translate between duration and text through this map.
        /// </summary>
        private readonly Dictionary<ItemHighlightDuration, string> _comboItems = new Dictionary<ItemHighlightDuration, string>();

        #endregion

        #region Ctor

        public PriceListSettings()
        {
            // Must run first, because the lines below fill comboBoxInstrumentHighlight, which
            // InitializeComponent creates.
            InitializeComponent();

            // Gives HasChanged and PersistState an object to work on even before InitializeState
            // has imported any persisted data.
            _properties = new PriceListModuleProperties(null);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;

            // Dictionary.Add throws on a duplicate key, so each duration can appear only once.
            _comboItems.Add(ItemHighlightDuration.NoIndication, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightNoIndication));
            _comboItems.Add(ItemHighlightDuration.VeryShort, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightVeryShort));
            _comboItems.Add(ItemHighlightDuration.Short, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightShort));
            _comboItems.Add(ItemHighlightDuration.Moderate, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightModerate));
            _comboItems.Add(ItemHighlightDuration.Long, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightLong));
            _comboItems.Add(ItemHighlightDuration.VeryLong, UIHelper.StripAcceleratorKeys(ClientStation.Strings.ContextMenuHighlightVeryLong));

            foreach (string item in _comboItems.Values)
            {
                comboBoxInstrumentHighlight.Items.Add(item);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Public Methods

        public override void InitializeState(IPersistedDataGetter data)
        {
            _properties.ImportModuleState(data);

            // The indexer throws KeyNotFoundException for a duration missing from _comboItems.
            // Setting control values here fires their change handlers when a value differs, so the
            // setting-changed event can be raised while loading.
            comboBoxInstrumentHighlight.SelectedItem = _comboItems[_properties.HighlightDuration];
            chkShowHeaderPanel.Checked = _properties.HeaderPanelVisible;

            fontSelector.SelectedFont = _properties.FontConfiguration.ToFont(9.75f);
            fontSelector.UseSpecificFont = _properties.FontConfiguration.UseSpecificFont;

            chkShowPriceMovement.Checked = _properties.ShowPriceMovement;
            checkBoxShowHighLow.Checked = _properties.ShowHighLow;
            checkBoxShowNetPosition.Checked = _properties.ShowNetPosition;
        }

        public override bool HasChanged()
        {
            // True when the use-specific-font flag differs, or when it is on and the name, size or
            // style differs. For example, with the flag off on both sides, two different fonts
            // give false.
            var fontStyleChanged = fontSelector.UseSpecificFont != _properties.FontConfiguration.UseSpecificFont ||
                                (fontSelector.UseSpecificFont && (
                                _properties.FontConfiguration.SpecificFontName != fontSelector.SelectedFont.Name ||
                                _properties.FontConfiguration.SpecificFontSize != fontSelector.SelectedFont.Size ||
                                _properties.FontConfiguration.SpecificFontStyle != fontSelector.SelectedFont.Style));

            // Any single differing control reports a change. The highlight is compared by its
            // display text against the text mapped from the stored duration.
            return !comboBoxInstrumentHighlight.SelectedItem.Equals(_comboItems[_properties.HighlightDuration]) ||
                   _properties.HeaderPanelVisible != chkShowHeaderPanel.Checked ||
                   _properties.ShowHighLow != checkBoxShowHighLow.Checked ||
                   _properties.ShowPriceMovement != chkShowPriceMovement.Checked ||
                   _properties.ShowNetPosition != checkBoxShowNetPosition.Checked ||
                   fontStyleChanged;
        }

        public override void PersistState(IPersistedDataSetter data)
        {

            // Picks the duration whose text equals the shown text. If none matches, the previously
            // loaded HighlightDuration is kept.
            foreach (KeyValuePair<ItemHighlightDuration, string> item in _comboItems)
            {
                if (item.Value.Equals(comboBoxInstrumentHighlight.Text))
                {
                    _properties.HighlightDuration = item.Key;
                }
            }

            _properties.HeaderPanelVisible = chkShowHeaderPanel.Checked;
            _properties.FontConfiguration = FontConfiguration.FromFont(fontSelector.SelectedFont, fontSelector.UseSpecificFont);
            _properties.ShowPriceMovement = chkShowPriceMovement.Checked;
            _properties.ShowHighLow = checkBoxShowHighLow.Checked;
            _properties.ShowNetPosition = checkBoxShowNetPosition.Checked;

            // Runs after every property is copied, so the exported data and the HasChanged
            // baseline both match the controls, and HasChanged returns false until a control
            // changes again.
            _properties.ExportModuleState(data);
        }

        #endregion

        #region Gui Handlers
        /// <summary>
        /// Each handler here forwards a control change to RaiseSettingChangedEvent without reading
        /// the new value.
        /// </summary>
        private void fontSelector_SettingChanged(object sender, EventArgs e)
        {
            RaiseSettingChangedEvent();
        }
        private void chkIndication_CheckedChanged(object sender, EventArgs e)
        {
            RaiseSettingChangedEvent();
        }
        private void chkShowHeaderPanel_CheckedChanged(object sender, EventArgs e)
        {
            RaiseSettingChangedEvent();
        }
        private void chkShowTradePanel_CheckedChanged(object sender, EventArgs e)
        {
            RaiseSettingChangedEvent();
        }
        private void chkShowPriceMovement_CheckedChanged(object sender, EventArgs e)
        {
            RaiseSettingChangedEvent();
        }
        private void rdoViewBoard_CheckedChanged(object sender, EventArgs e)
        {
            RaiseSettingChangedEvent();
        }
        private void rdoViewGrid_CheckedChanged(object sender, EventArgs e)
        {
            RaiseSettingChangedEvent();
        }
        private void rdoViewTicker_CheckedChanged(object sender, EventArgs e)
        {
            RaiseSettingChangedEvent();
        }
        private void comboBoxInstrumentHighlight_SelectedIndexChanged(object sender, EventArgs e)
        {
            RaiseSettingChangedEvent();
        }
        private void checkBoxShowNetPosition_CheckedChanged(object sender, EventArgs e)
        {
            RaiseSettingChangedEvent();
        }

        private void checkBoxShowHighLow_CheckedChanged(object sender, EventArgs e)
        {
            RaiseSettingChangedEvent();
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Creates the controls, applies resources to them and attaches change handlers.
        /// lblTabCaption comes from SettingsControl. Each SetChildIndex call with 0 moves a control
        /// to the front, so the last one, headerLabel3, ends up topmost.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PriceListSettings));
            chkShowHeaderPanel = new CheckBox();
            chkShowPriceMovement = new CheckBox();
            fontSelector = new FontSelector();
            comboBoxInstrumentHighlight = new ComboBox();
            checkBoxShowNetPosition = new CheckBox();
            checkBoxShowHighLow = new CheckBox();
            label4 = new Label();
            headerLabel2 = new HeaderLabel();
            headerLabel1 = new HeaderLabel();
            headerLabel3 = new HeaderLabel();
            SuspendLayout();
            // 
            // lblTabCaption
            // 
            resources.ApplyResources(lblTabCaption, "lblTabCaption");
            // 
            // chkShowHeaderPanel
            // 
            resources.ApplyResources(chkShowHeaderPanel, "chkShowHeaderPanel");
            chkShowHeaderPanel.Name = "chkShowHeaderPanel";
            chkShowHeaderPanel.CheckedChanged += new EventHandler(chkShowHeaderPanel_CheckedChanged);
            // 
            // chkShowPriceMovement
            // 
            resources.ApplyResources(chkShowPriceMovement, "chkShowPriceMovement");
            chkShowPriceMovement.Name = "chkShowPriceMovement";
            chkShowPriceMovement.CheckedChanged += new EventHandler(chkShowPriceMovement_CheckedChanged);
            // 
            // fontSelector
            // 
            resources.ApplyResources(fontSelector, "fontSelector");
            fontSelector.Name = "fontSelector";
            fontSelector.SelectedFont = new Font("Tahoma", 8.25F);
            fontSelector.UseSpecificFont = false;
            fontSelector.SettingChanged += new EventHandler(fontSelector_SettingChanged);
            // 
            // comboBoxInstrumentHighlight
            // 
            comboBoxInstrumentHighlight.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxInstrumentHighlight.FormattingEnabled = true;
            resources.ApplyResources(comboBoxInstrumentHighlight, "comboBoxInstrumentHighlight");
            comboBoxInstrumentHighlight.Name = "comboBoxInstrumentHighlight";
            comboBoxInstrumentHighlight.SelectedIndexChanged += new EventHandler(comboBoxInstrumentHighlight_SelectedIndexChanged);
            // 
            // checkBoxShowNetPosition
            // 
            resources.ApplyResources(checkBoxShowNetPosition, "checkBoxShowNetPosition");
            checkBoxShowNetPosition.Name = "checkBoxShowNetPosition";
            checkBoxShowNetPosition.UseVisualStyleBackColor = true;
            checkBoxShowNetPosition.CheckedChanged += new EventHandler(checkBoxShowNetPosition_CheckedChanged);
            // 
            // checkBoxShowHighLow
            // 
            resources.ApplyResources(checkBoxShowHighLow, "checkBoxShowHighLow");
            checkBoxShowHighLow.Name = "checkBoxShowHighLow";
            checkBoxShowHighLow.UseVisualStyleBackColor = true;
            checkBoxShowHighLow.CheckedChanged += new EventHandler(checkBoxShowHighLow_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // headerLabel2
            // 
            resources.ApplyResources(headerLabel2, "headerLabel2");
            headerLabel2.LineColor = SystemColors.Control;
            headerLabel2.Name = "headerLabel2";
            headerLabel2.TabStop = false;
            // 
            // headerLabel1
            // 
            resources.ApplyResources(headerLabel1, "headerLabel1");
            headerLabel1.LineColor = SystemColors.Control;
            headerLabel1.Name = "headerLabel1";
            headerLabel1.TabStop = false;
            // 
            // headerLabel3
            // 
            resources.ApplyResources(headerLabel3, "headerLabel3");
            headerLabel3.LineColor = SystemColors.Control;
            headerLabel3.Name = "headerLabel3";
            headerLabel3.TabStop = false;
            // 
            // PriceListSettings
            // 
            BackColor = Color.Transparent;
            Controls.Add(headerLabel3);
            Controls.Add(headerLabel1);
            Controls.Add(headerLabel2);
            Controls.Add(label4);
            Controls.Add(checkBoxShowHighLow);
            Controls.Add(checkBoxShowNetPosition);
            Controls.Add(comboBoxInstrumentHighlight);
            Controls.Add(chkShowPriceMovement);
            Controls.Add(chkShowHeaderPanel);
            Controls.Add(fontSelector);
            resources.ApplyResources(this, "$this");
            Name = "PriceListSettings";
            Controls.SetChildIndex(fontSelector, 0);
            Controls.SetChildIndex(chkShowHeaderPanel, 0);
            Controls.SetChildIndex(lblTabCaption, 0);
            Controls.SetChildIndex(chkShowPriceMovement, 0);
            Controls.SetChildIndex(comboBoxInstrumentHighlight, 0);
            Controls.SetChildIndex(checkBoxShowNetPosition, 0);
            Controls.SetChildIndex(checkBoxShowHighLow, 0);
            Controls.SetChildIndex(label4, 0);
            Controls.SetChildIndex(headerLabel2, 0);
            Controls.SetChildIndex(headerLabel1, 0);
            Controls.SetChildIndex(headerLabel3, 0);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
