/*
 * Edits the default order distances for one instrument type: entry, take-profit, stop-loss,
 * trailing step and maximum slippage, each with its unit, plus the default stop order type and
 * whether max slippage is used. SetPriceDistanceData must be called first. It binds every combo
 * box, loads values into the PriceUpDown fields and enables or hides them by the instrument
 * config, while a flag mutes the change handlers. After that, each user edit goes through
 * SetConfigurationProperty, which writes straight into the shared PriceDistanceData instance and
 * raises ConfigurationChanged. Per-field dictionaries remember the last value used in each unit,
 * so switching units back and forth restores it.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;

    using Dalneza.Mits2.Communication;

    using Attribute = System.Attribute;
    using OrderType = Dalneza.Mits2.Communication.OrderType;

    public class OrderDistancesControl : UserControl
    {
        /// <summary>
        /// Static shortcut to the application's localized strings, read by the field initializers
        /// below to build combo captions once per control instance.
        /// </summary>
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        /// <summary>
        /// Fallback values seeded into the stored-input dictionaries by SetPriceDistanceData; a
        /// field shows one of these the first time the user switches it to a unit the loaded data
        /// does not hold.
        /// </summary>
        private const int DefaultPips = 50;

        private const int DefaultTicks = 50;

        /// <summary>
        /// Shared percentage fallback for entry, take-profit and stop-loss, shown as 0.50 with two
        /// decimals.
        /// </summary>
        private const double DefaultDistancefallback = 0.5;

        /// <summary>
        /// Trailing step has no percentage unit, so this one fallback covers both pips and ticks.
        /// </summary>
        private const int DefaultTrailingDefaultTicks = 5;

        private const int DefaultMaxSlippage = 3;

        private const double DefaultMaxSlippagePercentage = 0.01;

        /// <summary>
        /// Upper bounds that SetAmountContent applies for the selected unit; the first three serve
        /// the distance fields, the MaxSlippage ones only the slippage field.
        /// </summary>
        private const int MaximumPips = 10000;

        private const int MaximumTicks = 20000;

        private const int MaximumPercentage = 25;

        private const int MaximumPipsMaxSlippage = 1000;

        private const int MaximumTicksMaxSlippage = 1000;

        private const double MaximumPercentageMaxSlippage = 9.99;

        /// <summary>
        /// Set at the end of the constructor; SetConfigurationProperty ignores anything raised
        /// before then.
        /// </summary>
        private readonly bool _loaded;

        /// <summary>
        /// The unit items' values 1, 2 and 3 are matched against (int)DistanceFormat when
        /// SelectedValue is assigned, and cast back to DistanceFormat in the handlers, so they must
        /// equal the enum's numeric values. The percent caption comes from the current culture at
        /// construction.
        /// </summary>
        private readonly SimpleComboItem _comboBoxItemPercentage = new SimpleComboItem(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, 1);

        private readonly SimpleComboItem _comboBoxItemPips = new SimpleComboItem(Strings.Pips, 2);

        private readonly SimpleComboItem _comboBoxItemTicks = new SimpleComboItem(Strings.Ticks, 3);

        /// <summary>
        /// Stop-type items carry the OrderType as an int; the trailing variants OR in TrailingFlag,
        /// so the default stop handler can cast SelectedValue straight back to a combined
        /// OrderType.
        /// </summary>
        private readonly SimpleComboItem _comboBoxItemGuaranteedStop = new SimpleComboItem(Strings.OrderTypeGuaranteedStopShortForm, (int)OrderType.GuaranteedStop);

        private readonly SimpleComboItem _comboBoxItemStop = new SimpleComboItem(Strings.OrderTypeStopIfTradedShortForm, (int)OrderType.Stop);

        private readonly SimpleComboItem _comboBoxItemStopLimit = new SimpleComboItem(Strings.OrderTypeStopLimit, (int)OrderType.StopLimit);

        private readonly SimpleComboItem _comboBoxItemStopIfBidOffered = new SimpleComboItem(Strings.OrderTypeStopIfBidOffered, (int)OrderType.StopIfBidOffered);

        private readonly SimpleComboItem _comboBoxItemTrailingStopGuaranteed = new SimpleComboItem(Strings.OrderTypeTrailingGuaranteedStopShortForm, (int)(OrderType.TrailingFlag | OrderType.GuaranteedStop));

        private readonly SimpleComboItem _comboBoxItemTrailingStop = new SimpleComboItem(Strings.OrderTypeTrailingStopIfTradedShortForm, (int)(OrderType.TrailingFlag | OrderType.Stop));

        private readonly SimpleComboItem _comboBoxItemTrailingStopIfBidOffered = new SimpleComboItem(Strings.OrderTypeTrailingStopIfBidOffered, (int)(OrderType.TrailingFlag | OrderType.StopIfBidOffered));

        /// <summary>
        /// On/Off items whose values 1 and 0 map to UseMaxSlippage true and false.
        /// </summary>
        private readonly SimpleComboItem _comboBoxItemOn = new SimpleComboItem(Strings.On, 1);

        private readonly SimpleComboItem _comboBoxItemOff = new SimpleComboItem(Strings.Off, 0);

        /// <summary>
        /// Last value used for each unit, one dictionary per field. Before a unit switch the
        /// current value is saved under the old unit and the new unit's saved value is loaded, so
        /// pips 30, then percentage, then pips shows 30 again.
        /// </summary>
        private readonly Dictionary<DistanceFormat, double> _storedEntryInput = new Dictionary<DistanceFormat, double>();

        private readonly Dictionary<DistanceFormat, double> _storedLimitInput = new Dictionary<DistanceFormat, double>();

        private readonly Dictionary<DistanceFormat, double> _storedStopInput = new Dictionary<DistanceFormat, double>();

        private readonly Dictionary<DistanceFormat, double> _storedTrailingStopInput = new Dictionary<DistanceFormat, double>();

        private readonly Dictionary<DistanceFormat, double> _storedMaxSlippage = new Dictionary<DistanceFormat, double>();

        /// <summary>
        /// Backing field for ConfigurationHasChanges; SetPriceDistanceData writes it directly to
        /// clear it without raising ConfigurationChanged.
        /// </summary>
        private bool _configurationHasChanges;

        /// <summary>
        /// True for the duration of SetPriceDistanceData; while set, SetConfigurationProperty drops
        /// every change, so binding data sources and loading values never write back into the data
        /// or raise ConfigurationChanged.
        /// </summary>
        private bool _comboBoxInstrumentsSelectedIndexChanging;

        /// <summary>
        /// The instance being edited; handlers modify it in place and GetPriceDistanceData returns
        /// it. Null until SetPriceDistanceData runs.
        /// </summary>
        private PriceDistanceData _priceDistanceData;

        /// <summary>
        /// Instrument config from the last SetPriceDistanceData call; the max slippage unit handler
        /// reads its deci-pip flag.
        /// </summary>
        private OrderSettingsControlConfig _configurableInstrumentType;

        private IContainer components;

        private ComboBox comboBoxEntry;

        private Label labelEntry;

        private PriceUpDown amountEntry;

        private ComboBox comboBoxDefaultStopType;

        private Label labelTrailingStep;

        private Label labelDefaultStopOrderType;

        private ComboBox comboBoxTrailingStep;

        private ComboBox comboBoxStopLoss;

        private ComboBox comboBoxTakeProfit;

        private PriceUpDown amountLimit;

        private PriceUpDown amountStop;

        private PriceUpDown amountTrailingStep;

        private Label labelLimit;

        private Label labelStop;

        private Label labelMaxSlippage;

        private ComboBox comboBoxMaxSlippage;

        private PriceUpDown priceMaxSlippage;

        private ComboBox comboBoxUseMaxSlippage;

        /// <summary>
        /// Binds every combo to SimpleComboItem's Display and IntData members and subscribes both
        /// PriceSelected and PriceChanged of each PriceUpDown to one handler, so picking and typing
        /// are treated alike. No data source is assigned here; that waits for SetPriceDistanceData.
        /// </summary>
        public OrderDistancesControl()
        {
            this.InitializeComponent();
            this.comboBoxEntry.DisplayMember = "Display";
            this.comboBoxEntry.ValueMember = "IntData";
            this.comboBoxTakeProfit.DisplayMember = "Display";
            this.comboBoxTakeProfit.ValueMember = "IntData";
            this.comboBoxStopLoss.DisplayMember = "Display";
            this.comboBoxStopLoss.ValueMember = "IntData";
            this.comboBoxTrailingStep.DisplayMember = "Display";
            this.comboBoxTrailingStep.ValueMember = "IntData";
            this.comboBoxDefaultStopType.DisplayMember = "Display";
            this.comboBoxDefaultStopType.ValueMember = "IntData";
            this.comboBoxMaxSlippage.DisplayMember = "Display";
            this.comboBoxMaxSlippage.ValueMember = "IntData";
            this.comboBoxUseMaxSlippage.DisplayMember = "Display";
            this.comboBoxUseMaxSlippage.ValueMember = "IntData";
            this.comboBoxDefaultStopType.SelectedIndexChanged += this.comboBoxDefaultStopType_SelectedIndexChanged;
            this.comboBoxEntry.SelectedIndexChanged += this.comboBoxEntry_SelectedIndexChanged;
            this.comboBoxStopLoss.SelectedIndexChanged += this.comboBoxStopLoss_SelectedIndexChanged;
            this.comboBoxTakeProfit.SelectedIndexChanged += this.comboBoxTakeProfit_SelectedIndexChanged;
            this.comboBoxTrailingStep.SelectedIndexChanged += this.comboBoxTrailingStep_SelectedIndexChanged;
            this.comboBoxMaxSlippage.SelectedIndexChanged += this.comboBoxMaxSlippage_SelectedIndexChanged;
            this.comboBoxUseMaxSlippage.SelectedIndexChanged += this.comboBoxUseMaxSlippage_SelectedIndexChanged;
            this.amountEntry.PriceSelected += this.amountEntry_PriceSelectedOrChanged;
            this.amountEntry.PriceChanged += this.amountEntry_PriceSelectedOrChanged;
            this.amountLimit.PriceSelected += this.amountLimit_PriceSelectedOrChanged;
            this.amountLimit.PriceChanged += this.amountLimit_PriceSelectedOrChanged;
            this.amountStop.PriceSelected += this.amountStop_PriceSelectedOrChanged;
            this.amountStop.PriceChanged += this.amountStop_PriceSelectedOrChanged;
            this.amountTrailingStep.PriceSelected += this.amountTrailingStepSize_PriceSelectedOrChanged;
            this.amountTrailingStep.PriceChanged += this.amountTrailingStepSize_PriceSelectedOrChanged;
            this.priceMaxSlippage.PriceSelected += this.priceMaxSlippage_PriceSelectedOrChanged;
            this.priceMaxSlippage.PriceChanged += this.priceMaxSlippage_PriceSelectedOrChanged;
            // Set last, so nothing raised while the handlers above were being wired counts as an
            // edit.
            this._loaded = true;
            this._configurationHasChanges = false;
        }

        /// <summary>
        /// Raised once for each edit applied after loading, not once per dirty state, because every
        /// accepted change sets ConfigurationHasChanges to true again.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// Setting true raises ConfigurationChanged every time, even when it is already true;
        /// setting false raises nothing.
        /// </summary>
        private bool ConfigurationHasChanges
        {
            get
            {
                return this._configurationHasChanges;
            }

            set
            {
                this._configurationHasChanges = value;
                if (this._configurationHasChanges)
                {
                    this.ConfigurationChanged.SafeInvoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Order matters here. The data reference is stored before any DataSource is bound, because
        /// the unit handlers read it as soon as a selection changes. The stored-input dictionaries
        /// are seeded only after all selections are made, which overwrites whatever the muted
        /// handlers saved in between.
        /// </summary>
        public void SetPriceDistanceData(OrderSettingsControlConfig configurableInstrumentType, PriceDistanceData priceDistanceData)
        {
            // Mute every change handler while data sources and values are being assigned.
            this._comboBoxInstrumentsSelectedIndexChanging = true;
            this._priceDistanceData = priceDistanceData;
            this._configurableInstrumentType = configurableInstrumentType;
            // Percentage is always offered; pips and ticks only when the instrument allows them.
            var unitList = new List<SimpleComboItem> { this._comboBoxItemPercentage };
            if (configurableInstrumentType.AllowPips)
            {
                unitList.Add(this._comboBoxItemPips);
            }

            if (configurableInstrumentType.AllowTicks)
            {
                unitList.Add(this._comboBoxItemTicks);
            }

            // Each combo gets its own list copy; bound to one shared list, WinForms would give
            // them one currency manager, and selecting a unit in one combo would move the others.
            this.comboBoxEntry.DataSource = unitList;
            this.comboBoxStopLoss.DataSource = new List<SimpleComboItem>(unitList);
            this.comboBoxTakeProfit.DataSource = new List<SimpleComboItem>(unitList);
            this.comboBoxMaxSlippage.DataSource = new List<SimpleComboItem>(unitList);
            // Trailing step is offered in pips or ticks only; if neither is allowed, its list is
            // empty.
            unitList = new List<SimpleComboItem>(unitList);
            unitList.Remove(this._comboBoxItemPercentage);
            this.comboBoxTrailingStep.DataSource = unitList;
            List<SimpleComboItem> onOffList = new List<SimpleComboItem> { this._comboBoxItemOn, this._comboBoxItemOff };
            this.comboBoxUseMaxSlippage.DataSource = new List<SimpleComboItem>(onOffList);

            // Units are selected by numeric value. The value is loaded into the field only when
            // its section is allowed; otherwise the field shows 0 while the data keeps its value,
            // since the muted handlers write nothing back.
            this.comboBoxEntry.SelectedValue = (int)priceDistanceData.EntryDistanceFormat;
            if (configurableInstrumentType.AllowEntryOrders)
            {
                this.SetAmountContent(this.amountEntry, priceDistanceData.EntryDistanceFormat, priceDistanceData.EntryDistance, false, false);
            }
            else
            {
                this.amountEntry.Price = 0;
            }

            this.comboBoxTakeProfit.SelectedValue = (int)priceDistanceData.TakeProfitDistanceFormat;
            if (configurableInstrumentType.AllowRelatedOrders)
            {
                this.SetAmountContent(this.amountLimit, priceDistanceData.TakeProfitDistanceFormat, priceDistanceData.TakeProfitDistance, false, false);
            }
            else
            {
                this.amountLimit.Price = 0;
            }

            this.comboBoxStopLoss.SelectedValue = (int)priceDistanceData.StopLossDistanceFormat;
            // Stop loss and trailing step also need at least one supported stop order type.
            if (configurableInstrumentType.AllowRelatedOrders && configurableInstrumentType.SupportedStopOrderTypes.Count > 0)
            {
                this.SetAmountContent(this.amountStop, priceDistanceData.StopLossDistanceFormat, priceDistanceData.StopLossDistance, false, false);
            }
            else
            {
                this.amountStop.Price = 0;
            }

            this.comboBoxTrailingStep.SelectedValue = (int)priceDistanceData.TrailingStepSizeFormat;
            if (configurableInstrumentType.AllowRelatedOrders && configurableInstrumentType.SupportedStopOrderTypes.Count > 0)
            {
                this.SetAmountContent(this.amountTrailingStep, priceDistanceData.TrailingStepSizeFormat, priceDistanceData.TrailingStepSize, false, false);
            }
            else
            {
                this.amountTrailingStep.Price = 0;
            }

            this.comboBoxMaxSlippage.SelectedValue = (int)priceDistanceData.MaxSlippageFormat;
            if (configurableInstrumentType.AllowMaxSlippage)
            {
                // Max slippage is the only field that passes isMaxSlippage as true, which selects
                // its smaller maxima, and the only one that can allow deci-pips.
                this.SetAmountContent(this.priceMaxSlippage, priceDistanceData.MaxSlippageFormat, priceDistanceData.MaxSlippage, configurableInstrumentType.AllowMaxSlippageDeciPips, true);
            }
            else
            {
                this.priceMaxSlippage.Price = 0;
            }

            this.comboBoxUseMaxSlippage.SelectedValue = priceDistanceData.UseMaxSlippage ? 1 : 0;

            // Disabled sections stay visible, while the whole max slippage row is hidden when it
            // is not allowed.
            this.comboBoxEntry.Enabled = configurableInstrumentType.AllowEntryOrders;
            this.amountEntry.Enabled = configurableInstrumentType.AllowEntryOrders;
            this.comboBoxTakeProfit.Enabled = configurableInstrumentType.AllowRelatedOrders;
            this.amountLimit.Enabled = configurableInstrumentType.AllowRelatedOrders;
            this.comboBoxStopLoss.Enabled = configurableInstrumentType.AllowRelatedOrders && configurableInstrumentType.SupportedStopOrderTypes.Count > 0;
            this.amountStop.Enabled = configurableInstrumentType.AllowRelatedOrders && configurableInstrumentType.SupportedStopOrderTypes.Count > 0;
            this.comboBoxTrailingStep.Enabled = configurableInstrumentType.AllowRelatedOrders && configurableInstrumentType.SupportedStopOrderTypes.Count > 0;
            this.amountTrailingStep.Enabled = configurableInstrumentType.AllowRelatedOrders && configurableInstrumentType.SupportedStopOrderTypes.Count > 0;
            this.comboBoxDefaultStopType.Enabled = configurableInstrumentType.AllowRelatedOrders && configurableInstrumentType.SupportedStopOrderTypes.Count > 0;
            this.labelMaxSlippage.Visible = configurableInstrumentType.AllowMaxSlippage;
            this.comboBoxMaxSlippage.Visible = configurableInstrumentType.AllowMaxSlippage;
            this.priceMaxSlippage.Visible = configurableInstrumentType.AllowMaxSlippage;
            this.comboBoxUseMaxSlippage.Visible = configurableInstrumentType.AllowMaxSlippage;

            // The default stop type list is rebuilt only when the stop section is enabled;
            // otherwise the combo keeps its previous list and is disabled above.
            if (configurableInstrumentType.AllowRelatedOrders && configurableInstrumentType.SupportedStopOrderTypes.Count > 0)
            {
                // CFD instruments list StopLimit after the trailing variants; other types list it
                // before them.
                if (configurableInstrumentType.InstrumentTypes == InstrumentTypes.CFD)
                {
                    onOffList = new List<SimpleComboItem> { this._comboBoxItemGuaranteedStop, this._comboBoxItemStop, this._comboBoxItemStopIfBidOffered, this._comboBoxItemTrailingStopGuaranteed, this._comboBoxItemTrailingStop, this._comboBoxItemTrailingStopIfBidOffered, this._comboBoxItemStopLimit };
                }
                else
                {
                    onOffList = new List<SimpleComboItem> { this._comboBoxItemGuaranteedStop, this._comboBoxItemStop, this._comboBoxItemStopIfBidOffered, this._comboBoxItemStopLimit, this._comboBoxItemTrailingStopGuaranteed, this._comboBoxItemTrailingStop, this._comboBoxItemTrailingStopIfBidOffered };
                }

                // The config's filter is given the list before binding, so whatever it leaves is
                // what the user can pick.
                configurableInstrumentType.FilterSupportedOrderTypes(onOffList);
                this.comboBoxDefaultStopType.DataSource = onOffList;

                // If the saved default stop type is not supported, fall back to the first
                // supported one; the enclosing check guarantees the list has at least one entry.
                var orderType = priceDistanceData.DefaultStopType(BuySellType.Undefined);
                if (!configurableInstrumentType.SupportedStopOrderTypes.Contains(orderType))
                {
                    orderType = configurableInstrumentType.SupportedStopOrderTypes[0];
                }

                this.comboBoxDefaultStopType.SelectedValue = (int)orderType;
            }

            // Seed each unit's fallback, then overwrite the current unit with the loaded value.
            // For example, a stop loss of 20 in pips gives percentage 0.5, pips 20 and ticks 50.
            this._storedEntryInput[DistanceFormat.percentage] = DefaultDistancefallback;
            this._storedEntryInput[DistanceFormat.pips] = DefaultPips;
            this._storedEntryInput[DistanceFormat.ticks] = DefaultTicks;

            this._storedLimitInput[DistanceFormat.percentage] = DefaultDistancefallback;
            this._storedLimitInput[DistanceFormat.pips] = DefaultPips;
            this._storedLimitInput[DistanceFormat.ticks] = DefaultTicks;

            this._storedStopInput[DistanceFormat.percentage] = DefaultDistancefallback;
            this._storedStopInput[DistanceFormat.pips] = DefaultPips;
            this._storedStopInput[DistanceFormat.ticks] = DefaultTicks;

            // No percentage key for trailing step, which matches its combo list.
            this._storedTrailingStopInput[DistanceFormat.pips] = DefaultTrailingDefaultTicks;
            this._storedTrailingStopInput[DistanceFormat.ticks] = DefaultTrailingDefaultTicks;

            this._storedMaxSlippage[DistanceFormat.percentage] = DefaultMaxSlippagePercentage;
            this._storedMaxSlippage[DistanceFormat.pips] = DefaultMaxSlippage;
            this._storedMaxSlippage[DistanceFormat.ticks] = DefaultMaxSlippage;

            this._storedEntryInput[priceDistanceData.EntryDistanceFormat] = priceDistanceData.EntryDistance;
            this._storedLimitInput[priceDistanceData.TakeProfitDistanceFormat] = priceDistanceData.TakeProfitDistance;
            this._storedStopInput[priceDistanceData.StopLossDistanceFormat] = priceDistanceData.StopLossDistance;
            this._storedTrailingStopInput[priceDistanceData.TrailingStepSizeFormat] = priceDistanceData.TrailingStepSize;
            this._storedMaxSlippage[priceDistanceData.MaxSlippageFormat] = priceDistanceData.MaxSlippage;

            // Unmute the handlers and clear the dirty flag through the field, so loading does not
            // raise ConfigurationChanged.
            this._comboBoxInstrumentsSelectedIndexChanging = false;
            this._configurationHasChanges = false;
        }

        /// <summary>
        /// Returns the same instance passed to SetPriceDistanceData, already edited in place; there
        /// is no copy and no undo.
        /// </summary>
        public PriceDistanceData GetPriceDistanceData()
        {
            return this._priceDistanceData;
        }

        /// <summary>
        /// Disposes the designer components only on an explicit Dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Picking or typing a value writes it straight into the data; this is ignored while
        /// loading or before construction finishes.
        /// </summary>
        private void amountEntry_PriceSelectedOrChanged(object sender, EventArgs e)
        {
            this.SetConfigurationProperty(() => this._priceDistanceData.EntryDistance = this.amountEntry.Price);
        }

        private void amountLimit_PriceSelectedOrChanged(object sender, EventArgs e)
        {
            this.SetConfigurationProperty(() => this._priceDistanceData.TakeProfitDistance = this.amountLimit.Price);
        }

        private void amountStop_PriceSelectedOrChanged(object sender, EventArgs e)
        {
            this.SetConfigurationProperty(() => this._priceDistanceData.StopLossDistance = this.amountStop.Price);
        }

        private void amountTrailingStepSize_PriceSelectedOrChanged(object sender, EventArgs e)
        {
            this.SetConfigurationProperty(() => this._priceDistanceData.TrailingStepSize = this.amountTrailingStep.Price);
        }

        private void priceMaxSlippage_PriceSelectedOrChanged(object sender, EventArgs e)
        {
            this.SetConfigurationProperty(() => this._priceDistanceData.MaxSlippage = this.priceMaxSlippage.Price);
        }

        /// <summary>
        /// Save the current value under the old unit before the new selection is applied; at this
        /// point the data still holds the old format. The save also runs while loading, but
        /// SetPriceDistanceData overwrites the dictionaries afterwards.
        /// </summary>
        private void comboBoxEntry_SelectedIndexChanged(object sender, EventArgs e)
        {
            this._storedEntryInput[this._priceDistanceData.EntryDistanceFormat] = this._priceDistanceData.EntryDistance;
            this.HandleUnitComboBoxSelectedIndexChanged(this.amountEntry, this.comboBoxEntry, this._storedEntryInput, d => this._priceDistanceData.EntryDistanceFormat = d, false, false);
        }

        private void comboBoxTakeProfit_SelectedIndexChanged(object sender, EventArgs e)
        {
            this._storedLimitInput[this._priceDistanceData.TakeProfitDistanceFormat] = this._priceDistanceData.TakeProfitDistance;
            this.HandleUnitComboBoxSelectedIndexChanged(this.amountLimit, this.comboBoxTakeProfit, this._storedLimitInput, d => this._priceDistanceData.TakeProfitDistanceFormat = d, false, false);
        }

        private void comboBoxStopLoss_SelectedIndexChanged(object sender, EventArgs e)
        {
            this._storedStopInput[this._priceDistanceData.StopLossDistanceFormat] = this._priceDistanceData.StopLossDistance;
            this.HandleUnitComboBoxSelectedIndexChanged(this.amountStop, this.comboBoxStopLoss, this._storedStopInput, d => this._priceDistanceData.StopLossDistanceFormat = d, false, false);
        }

        private void comboBoxTrailingStep_SelectedIndexChanged(object sender, EventArgs e)
        {
            this._storedTrailingStopInput[this._priceDistanceData.TrailingStepSizeFormat] = this._priceDistanceData.TrailingStepSize;
            this.HandleUnitComboBoxSelectedIndexChanged(this.amountTrailingStep, this.comboBoxTrailingStep, this._storedTrailingStopInput, d => this._priceDistanceData.TrailingStepSizeFormat = d, false, false);
        }

        /// <summary>
        /// The selected value is an int holding an OrderType, possibly combined with TrailingFlag,
        /// and SetDefaultStopType receives it unchanged.
        /// </summary>
        private void comboBoxDefaultStopType_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetConfigurationProperty(() => this._priceDistanceData.SetDefaultStopType((OrderType)this.comboBoxDefaultStopType.SelectedValue));
        }

        private void comboBoxMaxSlippage_SelectedIndexChanged(object sender, EventArgs e)
        {
            this._storedMaxSlippage[this._priceDistanceData.MaxSlippageFormat] = this._priceDistanceData.MaxSlippage;
            // Same unit-switch path as the distance fields, but with the slippage maxima and the
            // instrument's deci-pip setting.
            this.HandleUnitComboBoxSelectedIndexChanged(this.priceMaxSlippage, this.comboBoxMaxSlippage, this._storedMaxSlippage, d => this._priceDistanceData.MaxSlippageFormat = d, this._configurableInstrumentType.AllowMaxSlippageDeciPips, true);
        }

        private void comboBoxUseMaxSlippage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 1 means On; any other value means Off.
            this.SetConfigurationProperty(() => this._priceDistanceData.UseMaxSlippage = (int)this.comboBoxUseMaxSlippage.SelectedValue == 1);
        }

        /// <summary>
        /// Shared unit-switch path. It reads the newly selected unit, writes it to the data through
        /// assignFunc, then reloads the field from defaults for that unit with matching decimals
        /// and maximum. A unit missing from defaults throws KeyNotFoundException.
        /// </summary>
        private void HandleUnitComboBoxSelectedIndexChanged(PriceUpDown priceUpDown, ComboBox comboBox, Dictionary<DistanceFormat, double> defaults, Action<DistanceFormat> assignFunc, bool useDeciPips, bool isMaxSlippage)
        {
            this.SetConfigurationProperty(() =>
                {
                    var format = (DistanceFormat)comboBox.SelectedValue;
                    assignFunc(format);
                    this.SetAmountContent(priceUpDown, format, defaults[format], useDeciPips, isMaxSlippage);
                });
        }

        /// <summary>
        /// Gate for every edit. It does nothing while SetPriceDistanceData runs or before the
        /// constructor finishes; otherwise it applies the change and flags it, which raises
        /// ConfigurationChanged.
        /// </summary>
        private void SetConfigurationProperty(Action setFunc)
        {
            if (this._comboBoxInstrumentsSelectedIndexChanging)
            {
                return;
            }

            if (!this._loaded)
            {
                return;
            }

            setFunc();
            this.ConfigurationHasChanges = true;
        }

        /// <summary>
        /// Configures the field for a unit, then sets the value. Percentage uses two decimals,
        /// while pips and ticks use whole numbers; only pips uses the Truncated format and may
        /// allow deci-pips. A format outside the three cases leaves the field untouched.
        /// </summary>
        private void SetAmountContent(PriceUpDown upDown, DistanceFormat format, double price, bool supportsDeciPips, bool isMaxSlippage)
        {
            switch (format)
            {
                case DistanceFormat.percentage:
                    upDown.Decimals = 2;
                    if (isMaxSlippage)
                    {
                        upDown.Maximum = MaximumPercentageMaxSlippage;
                    }
                    else
                    {
                        upDown.Maximum = MaximumPercentage;
                    }

                    upDown.AllowDeciPips = false;
                    upDown.FormatFlags = 0;
                    upDown.Price = price;
                    break;

                case DistanceFormat.pips:
                    upDown.Decimals = 0;
                    if (isMaxSlippage)
                    {
                        upDown.Maximum = MaximumPipsMaxSlippage;
                    }
                    else
                    {
                        upDown.Maximum = MaximumPips;
                    }

                    upDown.AllowDeciPips = supportsDeciPips;
                    upDown.FormatFlags = PriceFormatFlags.Truncated;
                    upDown.Price = price;
                    break;

                case DistanceFormat.ticks:
                    upDown.Decimals = 0;
                    if (isMaxSlippage)
                    {
                        upDown.Maximum = MaximumTicksMaxSlippage;
                    }
                    else
                    {
                        upDown.Maximum = MaximumTicks;
                    }

                    upDown.AllowDeciPips = false;
                    upDown.FormatFlags = 0;
                    upDown.Price = price;
                    break;
            }
        }

        /// <summary>
        /// Designer-generated layout. Positions and texts come from the control's resource file
        /// through ApplyResources, and every PriceUpDown is set to distance mode with a 0.01 step.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OrderDistancesControl));
            this.comboBoxEntry = new ComboBox();
            this.labelEntry = new Label();
            this.comboBoxDefaultStopType = new ComboBox();
            this.labelTrailingStep = new Label();
            this.labelDefaultStopOrderType = new Label();
            this.comboBoxTrailingStep = new ComboBox();
            this.comboBoxStopLoss = new ComboBox();
            this.comboBoxTakeProfit = new ComboBox();
            this.labelLimit = new Label();
            this.labelStop = new Label();
            this.labelMaxSlippage = new Label();
            this.comboBoxMaxSlippage = new ComboBox();
            this.priceMaxSlippage = new PriceUpDown();
            this.amountEntry = new PriceUpDown();
            this.amountTrailingStep = new PriceUpDown();
            this.amountStop = new PriceUpDown();
            this.amountLimit = new PriceUpDown();
            this.comboBoxUseMaxSlippage = new ComboBox();
            this.SuspendLayout();

            this.comboBoxEntry.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxEntry.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxEntry, "comboBoxEntry");
            this.comboBoxEntry.Name = "comboBoxEntry";

            this.labelEntry.BackColor = Color.Transparent;
            resources.ApplyResources(this.labelEntry, "labelEntry");
            this.labelEntry.Name = "labelEntry";

            this.comboBoxDefaultStopType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxDefaultStopType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDefaultStopType, "comboBoxDefaultStopType");
            this.comboBoxDefaultStopType.Name = "comboBoxDefaultStopType";

            this.labelTrailingStep.BackColor = Color.Transparent;
            resources.ApplyResources(this.labelTrailingStep, "labelTrailingStep");
            this.labelTrailingStep.Name = "labelTrailingStep";

            this.labelDefaultStopOrderType.BackColor = Color.Transparent;
            resources.ApplyResources(this.labelDefaultStopOrderType, "labelDefaultStopOrderType");
            this.labelDefaultStopOrderType.Name = "labelDefaultStopOrderType";

            this.comboBoxTrailingStep.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxTrailingStep.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxTrailingStep, "comboBoxTrailingStep");
            this.comboBoxTrailingStep.Name = "comboBoxTrailingStep";

            this.comboBoxStopLoss.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxStopLoss.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxStopLoss, "comboBoxStopLoss");
            this.comboBoxStopLoss.Name = "comboBoxStopLoss";

            this.comboBoxTakeProfit.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxTakeProfit.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxTakeProfit, "comboBoxTakeProfit");
            this.comboBoxTakeProfit.Name = "comboBoxTakeProfit";

            this.labelLimit.BackColor = Color.Transparent;
            resources.ApplyResources(this.labelLimit, "labelLimit");
            this.labelLimit.Name = "labelLimit";

            this.labelStop.BackColor = Color.Transparent;
            resources.ApplyResources(this.labelStop, "labelStop");
            this.labelStop.Name = "labelStop";

            this.labelMaxSlippage.BackColor = Color.Transparent;
            resources.ApplyResources(this.labelMaxSlippage, "labelMaxSlippage");
            this.labelMaxSlippage.Name = "labelMaxSlippage";

            this.comboBoxMaxSlippage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxMaxSlippage.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxMaxSlippage, "comboBoxMaxSlippage");
            this.comboBoxMaxSlippage.Name = "comboBoxMaxSlippage";

            this.priceMaxSlippage.Increment = 0.01D;
            resources.ApplyResources(this.priceMaxSlippage, "priceMaxSlippage");
            this.priceMaxSlippage.Mode = PriceUpDownMode.Distance;
            this.priceMaxSlippage.Name = "priceMaxSlippage";

            this.amountEntry.Increment = 0.01D;
            resources.ApplyResources(this.amountEntry, "amountEntry");
            this.amountEntry.Mode = PriceUpDownMode.Distance;
            this.amountEntry.Name = "amountEntry";

            this.amountTrailingStep.Increment = 0.01D;
            resources.ApplyResources(this.amountTrailingStep, "amountTrailingStep");
            this.amountTrailingStep.Mode = PriceUpDownMode.Distance;
            this.amountTrailingStep.Name = "amountTrailingStep";

            this.amountStop.Increment = 0.01D;
            resources.ApplyResources(this.amountStop, "amountStop");
            this.amountStop.Mode = PriceUpDownMode.Distance;
            this.amountStop.Name = "amountStop";

            this.amountLimit.Increment = 0.01D;
            resources.ApplyResources(this.amountLimit, "amountLimit");
            this.amountLimit.Mode = PriceUpDownMode.Distance;
            this.amountLimit.Name = "amountLimit";

            this.comboBoxUseMaxSlippage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxUseMaxSlippage.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxUseMaxSlippage, "comboBoxUseMaxSlippage");
            this.comboBoxUseMaxSlippage.Name = "comboBoxUseMaxSlippage";

            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.comboBoxUseMaxSlippage);
            this.Controls.Add(this.priceMaxSlippage);
            this.Controls.Add(this.comboBoxMaxSlippage);
            this.Controls.Add(this.labelMaxSlippage);
            this.Controls.Add(this.labelStop);
            this.Controls.Add(this.labelLimit);
            this.Controls.Add(this.amountEntry);
            this.Controls.Add(this.amountTrailingStep);
            this.Controls.Add(this.comboBoxEntry);
            this.Controls.Add(this.amountStop);
            this.Controls.Add(this.amountLimit);
            this.Controls.Add(this.comboBoxTakeProfit);
            this.Controls.Add(this.comboBoxStopLoss);
            this.Controls.Add(this.comboBoxTrailingStep);
            this.Controls.Add(this.comboBoxDefaultStopType);
            this.Controls.Add(this.labelDefaultStopOrderType);
            this.Controls.Add(this.labelTrailingStep);
            this.Controls.Add(this.labelEntry);
            this.Name = "OrderDistancesControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
    }
}
