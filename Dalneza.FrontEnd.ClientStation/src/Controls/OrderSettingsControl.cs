/*
 * Lets the user edit price distance and related-order prefill settings per instrument type,
 * holding the edits in copies until ApplyChanges saves them. Once loaded and logged in, the combo
 * box is filled from OrderSettingsHelper configs whose types fall within ClientVisibleInstruments.
 * Each row's Tag holds a ConfigurationItem with a cloned PriceDistanceData. Choosing a row pushes
 * its copy into the distances control and the two check boxes. Edits there, or Reset, set
 * ConfigurationHasChanges, which raises ConfigurationChanged. ApplyChanges then saves each copy
 * that differs from the default and deletes the stored data for those equal to it.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    using Dalneza.FrontEnd.ClientStation.Properties;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public partial class OrderSettingsControl : UserControl
    {
        /// <summary>
        /// Set in OnLoad; until then, changes to ClientVisibleInstruments are only stored.
        /// </summary>
        private bool _loaded;
        private bool _configurationHasChanges;
        /// <summary>
        /// ApplyChanges refuses to save while this is false; selecting a row sets it back to true.
        /// </summary>
        private bool _configurationOK;
        /// <summary>
        /// This flag and the next one mute the check box handlers while code, not the user, sets
        /// their Checked state.
        /// </summary>
        private bool _resetting;
        private bool _comboBoxInstrumentsSelectedIndexChanging;
        /// <summary>
        /// Flags of the instrument types to offer; None until set, which leaves the list empty.
        /// </summary>
        private InstrumentTypes _visibleInstruments;
        private readonly IConnection _connection;

        /// <summary>
        /// Yields a null connection when ClientStation.Services is null, which only design time
        /// tolerates.
        /// </summary>
        public OrderSettingsControl()
            : this(ClientStation.Services?.GetService<IConnection>())
        {
        }

        private OrderSettingsControl(IConnection connection)
        {
            if (connection == null && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
                throw new ArgumentNullException("connection");

            _connection = connection;
            // The list is rebuilt on every connection state change; Dispose removes this handler
            // again.
            if (_connection != null)
                _connection.ConnectionStateChanged += Connection_ConnectionStateChanged;

            InitializeComponent();
            _visibleInstruments = InstrumentTypes.None;
            _configurationOK = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (_connection != null)
                    _connection.ConnectionStateChanged -= Connection_ConnectionStateChanged;
            }
            base.Dispose(disposing);
        }

        public ErrorProvider TextBoxErrorProvider { get; set; }

        public event EventHandler ConfigurationChanged;

        public bool ConfigurationHasChanges
        {
            get { return _configurationHasChanges; }
            private set 
            { 
                _configurationHasChanges = value;
                if (_configurationHasChanges)
                    ConfigurationChanged.SafeInvoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns false and saves nothing when the data is flagged invalid; with no pending
        /// changes it returns true at once.
        /// </summary>
        public bool ApplyChanges()
        {
            if (ConfigurationHasChanges)
            {
                if (_configurationOK == false)
                    return false;

                foreach (InstrumentTypeComboBox.InstrumentItem item in _typeComboBoxInstrumentsType.Items)
                {
                    // Each row's Tag must be a ConfigurationItem, as UpdateInstrumentTypeComboBox
                    // creates it.
                    ConfigurationItem settings = item.Tag as ConfigurationItem;
                    PriceDistanceData defPriceDistanceData = ClientStation.Shell.Instruments.GetDefaultPriceDistanceData(settings.InstrumentType);
                    // Data equal to the default, as judged by PriceDistanceData's != operator, is
                    // deleted rather than saved.
                    if (settings.PriceDistanceData != defPriceDistanceData)
                        ClientStation.Shell.Instruments.SavePriceDistanceData(settings.InstrumentType, settings.PriceDistanceData);
                    else
                        ClientStation.Shell.Instruments.DeletePriceDistanceData(settings.InstrumentType);
                }
                // Clearing the flag raises no event.
                ConfigurationHasChanges = false;
            }
            return true;
        }

        public InstrumentTypes ClientVisibleInstruments
        {
            get
            {
                return _visibleInstruments;
            }
            set
            {
                if (_visibleInstruments != value)
                {
                    _visibleInstruments = value;
                    // Before OnLoad the new value is only stored; OnLoad later builds the list
                    // from it.
                    if (_loaded)
                        UpdateInstrumentTypeComboBox();
                }
            }
        }

        private void UpdateInstrumentTypeComboBox()
        {
            // Without a standard login, the list keeps its current rows.
            if (_connection == null || !_connection.IsLoggedInStandard)
                return;

            // Rebuilding replaces every row's copy with fresh data, so edits not yet applied are
            // dropped.
            _typeComboBoxInstrumentsType.Items.Clear();

            foreach (OrderSettingsControlConfig config in OrderSettingsHelper.OrderSettingsControlConfigs)
            {
                InstrumentTypes type = config.InstrumentTypes;
                TradeSubTypes subType = config.TradeSubType;
                bool isArbitrageRelated = type == InstrumentTypes.Combination ||
                                          type == InstrumentTypes.UncoveredArbitrage ||
                                          type == InstrumentTypes.Strategy ||
                                          type == InstrumentTypes.StrategyFxFill;

                if ((type & _visibleInstruments) != InstrumentTypes.None)
                {
                    // Arbitrage-related types are listed only with the Arbitrage sub type, and all
                    // other types only with None. For example, Strategy with Arbitrage is shown,
                    // but Strategy with None is not.
                    if (!isArbitrageRelated && subType == TradeSubTypes.None ||
                        isArbitrageRelated && subType == TradeSubTypes.Arbitrage)
                    {
                        // make a copy of the price distance data
                        PriceDistanceData priceDistanceData = ClientStation.Shell.Instruments.GetPriceDistanceData(type).Clone();
                        InstrumentTypeComboBox.InstrumentItem item = new InstrumentTypeComboBox.InstrumentItem(type, subType, config.UseCategoryText)
                        {
                            Tag = new ConfigurationItem() { PriceDistanceData = priceDistanceData, InstrumentType = type, TradeSubType = subType }
                        };
                        _typeComboBoxInstrumentsType.Items.Add(item);
                    }
                }
            }

            // Once OnLoad has subscribed the handler, selecting the first row loads it into the
            // editors.
            if (_typeComboBoxInstrumentsType.Items.Count > 0)
                _typeComboBoxInstrumentsType.SelectedIndex = 0;
        }

        /// <summary>
        /// Per-row working state: the edited copy of the data, plus the type and sub type used to
        /// look up its config again.
        /// </summary>
        private class ConfigurationItem
        {
            public PriceDistanceData PriceDistanceData { get; set; }
            public InstrumentTypes InstrumentType { get; set; }
            public TradeSubTypes TradeSubType { get; set; }
        }

        private void TypeComboBoxInstrumentsTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            // Raised while the check boxes are set below, so their handlers record no change.
            _comboBoxInstrumentsSelectedIndexChanging = true;
            if (_typeComboBoxInstrumentsType != null && _typeComboBoxInstrumentsType.SelectedItem != null)
            {
                ConfigurationItem selectedItem = SelectedConfiguration;
                OrderSettingsControlConfig config = OrderSettingsHelper.GetOrderSettingsControlConfig(selectedItem.InstrumentType, selectedItem.TradeSubType);
                orderDistances.SetPriceDistanceData(config, selectedItem.PriceDistanceData);

                // Related Orders settings
                checkBoxPrefillRelatedOrdersForOrders.Enabled = config.AllowRelatedOrders;
                checkBoxPrefillRelatedOrdersForOrders.Checked = selectedItem.PriceDistanceData.PrefillRelatedOrdersForOrders;
                checkBoxPrefillRelatedOrdersForTrades.Enabled = config.AllowRelatedOrdersAfterTrade;
                checkBoxPrefillRelatedOrdersForTrades.Checked = selectedItem.PriceDistanceData.PrefillRelatedOrdersForTrades;
            }
            _comboBoxInstrumentsSelectedIndexChanging = false;

            // Errors shown for the previous row are cleared, and the state counts as valid again.
            if (TextBoxErrorProvider != null)
                TextBoxErrorProvider.Clear();

            _configurationOK = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Handlers are wired here, after construction, and the list is built only once they
            // are in place.
            _typeComboBoxInstrumentsType.SelectedIndexChanged += TypeComboBoxInstrumentsTypeSelectedIndexChanged;
            orderDistances.ConfigurationChanged += OrderDistances_ConfigurationChanged;
            buttonReset.Click += ButtonReset_Click;
            _loaded = true;
            UpdateInstrumentTypeComboBox();
        }

        /// <summary>
        /// Null when no row is selected.
        /// </summary>
        private ConfigurationItem SelectedConfiguration { get { return _typeComboBoxInstrumentsType.SelectedItem == null ? null : (((InstrumentTypeComboBox.InstrumentItem)_typeComboBoxInstrumentsType.SelectedItem).Tag as ConfigurationItem); } }

        private void ButtonReset_Click(object sender, EventArgs e)
        {
            if (_typeComboBoxInstrumentsType != null && _typeComboBoxInstrumentsType.SelectedItem != null)
            {
                _resetting = true;
                // The selected row's copy is replaced by a clone of the defaults. Nothing is
                // stored until ApplyChanges, which then deletes the saved data for this type.
                SelectedConfiguration.PriceDistanceData = ClientStation.Shell.Instruments.GetDefaultPriceDistanceData(SelectedConfiguration.InstrumentType).Clone();
                OrderSettingsControlConfig config = OrderSettingsHelper.GetOrderSettingsControlConfig(SelectedConfiguration.InstrumentType, SelectedConfiguration.TradeSubType);
                orderDistances.SetPriceDistanceData(config, SelectedConfiguration.PriceDistanceData);

                // Related Orders settings
                checkBoxPrefillRelatedOrdersForOrders.Enabled = config.AllowRelatedOrders;
                checkBoxPrefillRelatedOrdersForOrders.Checked = SelectedConfiguration.PriceDistanceData.PrefillRelatedOrdersForOrders;
                checkBoxPrefillRelatedOrdersForTrades.Enabled = config.AllowRelatedOrdersAfterTrade;
                checkBoxPrefillRelatedOrdersForTrades.Checked = SelectedConfiguration.PriceDistanceData.PrefillRelatedOrdersForTrades;

                // Set explicitly because _resetting mutes the check box handlers.
                ConfigurationHasChanges = true;
                _resetting = false;
            }
        }

        private void OrderDistances_ConfigurationChanged(object sender, EventArgs e)
        {
            ConfigurationHasChanges = true;
        }

        private void CheckBoxPrefillRelatedOrdersForOrders_CheckedChanged(object sender, System.EventArgs e)
        {
            SetConfigurationProperty(() =>
            {
                SelectedConfiguration.PriceDistanceData.PrefillRelatedOrdersForOrders = checkBoxPrefillRelatedOrdersForOrders.Checked;
            });
        }

        private void CheckBoxPrefillRelatedOrdersForTrades_CheckedChanged(object sender, System.EventArgs e)
        {
            SetConfigurationProperty(() =>
            {
                SelectedConfiguration.PriceDistanceData.PrefillRelatedOrdersForTrades = checkBoxPrefillRelatedOrdersForTrades.Checked;
            });
        }

        private void Connection_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            // Skips the rebuild once the control is disposed.
            if (IsDisposed)
            {
                return;
            }
            UpdateInstrumentTypeComboBox();
        }

        /// <summary>
        /// Runs setFunc and marks a change only for a user edit on a selected row; calls made while
        /// a selection is loading or a reset runs are ignored.
        /// </summary>
        private void SetConfigurationProperty(Action setFunc)
        {
            if (_comboBoxInstrumentsSelectedIndexChanging)
                return;

            if (_resetting)
                return;

            if (_typeComboBoxInstrumentsType.SelectedItem == null)
                return;

            setFunc();
            ConfigurationHasChanges = true;
        }
    }
}
