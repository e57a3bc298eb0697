/*
 * Edits amount presets for one or more instruments: the lists of amounts, the default amount and
 * the increment for up to three input formats, plus order price distances. The constructor turns
 * the input into distinct option roots or instruments and takes the first as the reference
 * instrument. That instrument's formats and data decide which tabs stay and what they show. OK
 * writes the amounts and then, if the orders tab exists, the price distances to every instrument
 * through ClientStation.Shell.Instruments. Reset only reloads defaults into the controls and sets
 * a flag. With that flag set, OK deletes stored data instead of saving it when the values still
 * equal the defaults.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"),
     SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
    public partial class EditAmountsForm : Form
    {
        /// <summary>
        /// Set only by btnReset_Click and never cleared. It makes the save paths delete stored data
        /// for every instrument when the edited values still equal the reference instrument's
        /// defaults.
        /// </summary>
        private bool _userReset;
        /// <summary>
        /// Comes from the reference instrument only. It decides which tabs and controls are filled,
        /// which combo entries exist and which formats are read back from the controls on save.
        /// </summary>
        private readonly IList<AmountInputFormat> _availableAmountFormats;
        /// <summary>
        /// These two are assigned only when the orders tab is kept. btnReset_Click reuses them to
        /// rebuild the order settings config.
        /// </summary>
        private readonly Func<OrderType, bool> _orderTypefilter;
        private readonly bool _useDeciPips;

        /// <summary>
        /// The first entry of the distinct instrument list. It is the source of defaults, maximum
        /// amount, tab captions and currency for every instrument being edited.
        /// </summary>
        private InstrumentData Instrument    { get; set; }
        private TradeSubTypes  TradeSubType  { get; set; }
        private bool           UseAdvancedAmountFormats { get; set; }
        private IEnumerable<InstrumentData> Instruments { get; set; }

        /// <summary>
        /// Every public constructor chains here so the designer controls exist before any setup.
        /// Auto-scaling is set after InitializeComponent.
        /// </summary>
        private EditAmountsForm()
        {
            InitializeComponent();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// Wraps a single instrument in an array and takes the deci-pip flag from the instrument
        /// itself before delegating to the list constructor.
        /// </summary>
        public EditAmountsForm(InstrumentData instrument, TradeSubTypes tradeSubType, Func<OrderType, bool> orderTypefilter,
            bool useAdvancedAmountFormats = false, AmountInputFormat initialInputFormat = AmountInputFormat.BaseUnit)
            : this(new[] { instrument }, tradeSubType, orderTypefilter, instrument.AllowDecimalPips, useAdvancedAmountFormats, initialInputFormat)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }
        }

        /// <summary>
        /// Setup order matters. Format controls and the combo are filled first, SetupAmountDataTabs
        /// then loads values and picks the combo default, and the orders tab is configured or
        /// removed last.
        /// </summary>
        public EditAmountsForm(IList<InstrumentData> instruments, TradeSubTypes tradeSubType, Func<OrderType, bool> orderTypefilter,
            bool useDeciPips, bool useAdvancedAmountFormats = false, AmountInputFormat initialInputFormat = AmountInputFormat.BaseUnit)
            : this()
        {
            // An empty list is rejected with the same ArgumentNullException as a null one.
            if (instruments == null 
                || !instruments.Any()){
                throw new ArgumentNullException("instruments");
            }

            // Each instrument is replaced by its option root or by itself, and Distinct collapses
            // repeats. For example, two options on the same root become one entry, which is then
            // edited and saved once.
            instruments = instruments.Select(instrument => ClientStation.Shell.Instruments.GetOptionRootOrInstrument(instrument)).Distinct().ToList();

            // Diagnostic output only; it does not affect the form's state.
            WriteLine(instruments);

            UseAdvancedAmountFormats = useAdvancedAmountFormats;
            Instruments = instruments;
            Instrument = instruments.FirstOrDefault();
            TradeSubType = tradeSubType;

            // Select is deferred and only FirstOrDefault enumerates it, so GetAmountData runs for
            // the first instrument only. The form is filled from that one instrument's data.
            var amountDatas = instruments.Select(instrument => ClientStation.Shell.Instruments.GetAmountData(instrument));
            
            AmountData data = amountDatas.FirstOrDefault();

            _availableAmountFormats = ClientStation.Shell.Instruments.GetAmountInputFormats(Instrument);

            // More than one available format gives the full setup with the default-format combo.
            // One format or a null list leaves only the base-unit tab and hides the combo panel.
            if (_availableAmountFormats != null && _availableAmountFormats.Count > 1)
            {
                SetupControlsWithAvailableInputFormats(useAdvancedAmountFormats, initialInputFormat, data);
            }
            else
            {
                SetupControlsForNoAvailableInputFormats(data);
            }

            // This runs after the combo is filled, so an Unknown stored format can fall back to
            // the first combo item.
            SetupAmountDataTabs(data);

            // The first instrument that supports orders for this trade subtype supplies the config
            // and the initial distances. On save, the edited distances are written to all
            // instruments.
            var instrumentForOrderDistances = instruments.FirstOrDefault(instrument => instrument.SupportsOrders(tradeSubType));

            if (instrumentForOrderDistances != null && orderTypefilter != null)
            {
                _orderTypefilter = orderTypefilter;
                _useDeciPips = useDeciPips;

                var priceDistanceData    = ClientStation.Shell.Instruments.GetPriceDistanceData(instrumentForOrderDistances);
                var config              = OrderSettingsHelper.GetOrderSettingsControlConfig(instrumentForOrderDistances, 
                    tradeSubType, _orderTypefilter, _useDeciPips);
                // A clone is passed so edits in the control do not change the data object returned
                // by the instrument store.
                orderDistances.SetPriceDistanceData(config, priceDistanceData.Clone());
            }
            else
            {
                // With no order-capable instrument or no filter, the tab is removed. btnOk_Click
                // and btnReset_Click check for this tab before touching price distances.
                tclAmounts.TabPages.Remove(tapOrders);
            }

            Text = CreateTitle(instruments, tradeSubType);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Base units are always set up. The two advanced tabs are either configured, each removing
        /// itself if its format is unavailable, or removed together.
        /// </summary>
        private void SetupAmountControls(bool useAdvancedAmountFormats, AmountInputFormat initialInputFormat, AmountData data)
        {
            SetupBaseUnitsControl(data);

            if (useAdvancedAmountFormats)
            {
                SetupCurrencyPerTickControl(data);
                SetupNominalValueControl(data);
            }
            else
            {
                tclAmounts.TabPages.Remove(tapCurrencyPerTick);
                tclAmounts.TabPages.Remove(tapNominalValue);
            }

            // A tab is selected only if it survived removal. Otherwise, and for formats with no
            // case here, the TabControl keeps its current selection, which starts at index 0.
            switch (initialInputFormat){
                case AmountInputFormat.BaseUnit:
                    if (tclAmounts.TabPages.Contains(tapBaseUnits))
                    {
                        tclAmounts.SelectedTab = tapBaseUnits;
                    }
                    break;
                case AmountInputFormat.CurrencyPerTick:
                    if (tclAmounts.TabPages.Contains(tapCurrencyPerTick))
                    {
                        tclAmounts.SelectedTab = tapCurrencyPerTick;
                    }
                    break;
                case AmountInputFormat.NominalValue:
                    if (tclAmounts.TabPages.Contains(tapNominalValue))
                    {
                        tclAmounts.SelectedTab = tapNominalValue;
                    }
                    break;
            }
        }
        /// <summary>
        /// The combo is filled even when its panel is hidden afterwards, so SetupAmountDataTabs can
        /// still set its value.
        /// </summary>
        private void SetupControlsWithAvailableInputFormats(bool useAdvancedAmountFormats, AmountInputFormat initialInputFormat, AmountData data)
        {
            SetupAmountControls(useAdvancedAmountFormats, initialInputFormat, data);
            SetupDefaultFormat();

            if (!useAdvancedAmountFormats){
                HideDefaultFormatPanel();
            }
        }
        /// <summary>
        /// Used when at most one format is available. Only base units can be edited, and saving
        /// later reads the other formats from stored data.
        /// </summary>
        private void SetupControlsForNoAvailableInputFormats(AmountData data)
        {
            SetupBaseUnitsControl(data);
            HideDefaultFormatPanel();
            tclAmounts.TabPages.Remove(tapCurrencyPerTick);
            tclAmounts.TabPages.Remove(tapNominalValue);
        }

        
        /// <summary>
        /// The nominal-value tab is kept only when the reference instrument lists that format.
        /// </summary>
        private void SetupNominalValueControl(AmountData data)
        {
            if (_availableAmountFormats.Contains(AmountInputFormat.NominalValue))
            {
                cacNominalValue.TargetInputFormat = AmountInputFormat.NominalValue;
                SetupCustomAmountControl(cacBaseUnits, data.GetAmountSetupInfo(AmountInputFormat.NominalValue));
            }
            else
            {
                tclAmounts.TabPages.Remove(tapNominalValue);
            }
        }


        private void SetupCurrencyPerTickControl(AmountData data)
        {
            if (_availableAmountFormats.Contains(AmountInputFormat.CurrencyPerTick))
            {
                // The tab caption is formatted with the reference instrument's currency.
                tapCurrencyPerTick.Text = string.Format(ClientStation.Strings.AmountCurrencyPerTick1, Instrument.Currency);
                cacCurrencyPerTick.TargetInputFormat = AmountInputFormat.CurrencyPerTick;
                SetupCustomAmountControl(cacBaseUnits, data.GetAmountSetupInfo(AmountInputFormat.CurrencyPerTick));
            }
            else
            {
                tclAmounts.TabPages.Remove(tapCurrencyPerTick);
            }
        }

        /// <summary>
        /// If base units is not an available format, its tab is removed. The combo and the saved
        /// data still carry the stored base-unit setup.
        /// </summary>
        private void SetupBaseUnitsControl(AmountData data)
        {
            if (_availableAmountFormats.Contains(AmountInputFormat.BaseUnit))
            {
                tapBaseUnits.Text = UIHelper.GetUnitText(Instrument, string.Empty, LabelFormat.Title);
                cacBaseUnits.TargetInputFormat = AmountInputFormat.BaseUnit;
                SetupCustomAmountControl(cacBaseUnits, data.GetAmountSetupInfo(AmountInputFormat.BaseUnit));
            }
            else
            {
                tclAmounts.TabPages.Remove(tapBaseUnits);
            }
        }

        /// <summary>
        /// Reset followed by unchanged defaults deletes the stored distances for every instrument.
        /// Any other case writes the same edited data to all of them.
        /// </summary>
        private void SavePriceDistanceDataTab()
        {
            //Last - Save Order settings
            var data = orderDistances.GetPriceDistanceData();

            if (UserResetPriceDistanceData(data))
            {
                ResetPriceDistanceData();
            }
            else
            {
                SavePriceDistanceData(data);
            }
        }
        private void ResetPriceDistanceData()
        {
            foreach (InstrumentData instrument in Instruments)
            {
                ClientStation.Shell.Instruments.DeletePriceDistanceData(instrument);
            }
        }
        private void SavePriceDistanceData(PriceDistanceData data)
        {
            foreach (InstrumentData instrument in Instruments)
            {
                ClientStation.Shell.Instruments.SavePriceDistanceData(instrument, data);
            }

        }

        /// <summary>
        /// One combo item per available format, in list order, showing the format's display string
        /// and holding the enum's integer value. SaveAmountDataTabs casts that value back to the
        /// enum.
        /// </summary>
        private void SetupDefaultFormat()
        {
            List<SimpleComboItem> comboItems = new List<SimpleComboItem>();

            foreach (AmountInputFormat availableFormat in _availableAmountFormats)
            {
                comboItems.Add(new SimpleComboItem(StringHelper.GetString(availableFormat, Instrument), (int) availableFormat));
            }

            comboBoxDefaultFormat.DisplayMember = "Display";
            comboBoxDefaultFormat.ValueMember = "IntData";
            comboBoxDefaultFormat.DataSource = comboItems;
        }

        /// <summary>
        /// With null data it returns early, leaving the controls and the combo selection unchanged.
        /// It also serves Reset, reloading every available format from the data passed in.
        /// </summary>
        private void SetupAmountDataTabs(AmountData data)
        {
            if (data == null)
            {
                return;
            }

            if (_availableAmountFormats.Contains(AmountInputFormat.BaseUnit))
            {
                SetupCustomAmountControl(cacBaseUnits, data.GetAmountSetupInfo(AmountInputFormat.BaseUnit));
            }

            if (_availableAmountFormats.Contains(AmountInputFormat.CurrencyPerTick))
            {
                SetupCustomAmountControl(cacCurrencyPerTick, data.GetAmountSetupInfo(AmountInputFormat.CurrencyPerTick));
            }

            if (_availableAmountFormats.Contains(AmountInputFormat.NominalValue))
            {
                SetupCustomAmountControl(cacNominalValue, data.GetAmountSetupInfo(AmountInputFormat.NominalValue));
            }

            // An Unknown stored format falls back to the first combo item. For example, items
            // [BaseUnit, NominalValue] select BaseUnit. With an empty combo, Unknown's integer
            // value is assigned as is.
            AmountInputFormat defaultFormat = data.AmountFormat;

            if (defaultFormat == AmountInputFormat.Unknown
                && comboBoxDefaultFormat.Items != null
                && comboBoxDefaultFormat.Items.Count > 0)
            {
                defaultFormat = (AmountInputFormat) ((SimpleComboItem) comboBoxDefaultFormat.Items[0]).IntData;
            }

            comboBoxDefaultFormat.SelectedValue = (int) defaultFormat;
        }

        /// <summary>
        /// The maximum amount is set before the amount list is loaded. The default amount is
        /// editable only when the DefaultTicket trading safety flag is clear.
        /// </summary>
        private void SetupCustomAmountControl(Controls.Amount.CustomAmountsControl cac, AmountSetupInfo info)
        {
            if (Instrument != null)
            {
                cac.SetMaxAmount(Instrument.MaxAmount);        
            }

            cac.SetupAmountsFromArray(info.Amounts);
            cac.DefaultAmount = info.DefaultAmount;
            cac.Increment = info.Increment;
            cac.UseIncrement = info.UseIncrement;
            cac.DefaultAmountEnabled = (ClientStation.Shell.Settings.TradingSafetySettings & TradingSafetyFlags.DefaultTicket) == 0;
        }

        /// <summary>
        /// The form shrinks by the panel's height so no empty gap remains. Each constructor path
        /// calls this at most once, so the height is reduced only once.
        /// </summary>
        private void HideDefaultFormatPanel()
        {
            panelDefaultFormat.Visible = false;
            Height -= panelDefaultFormat.Height;
        }

#region Create Title

        /// <summary>
        /// For symbols A and B the text is "A, B". A single instrument A gives "A - " followed by
        /// its type string. Direct market access appends a mode suffix, and the result fills the
        /// title format string.
        /// </summary>
        private string CreateTitle(IList<InstrumentData> instruments, TradeSubTypes tradeSubType)
        {
            var sb = new StringBuilder(64);

            int i = 0;

            foreach (InstrumentData instrument in instruments)
            {
                sb.Append(instrument.Symbol);

                // i is compared before it is incremented, so a separator follows every symbol
                // except the last.
                if (i++ != instruments.Count() -1)
                {
                    sb.Append(", ");
                }
            }

            // We need to add the type if there is only one instrument and the type
            if (instruments.Count() == 1)
            {
                sb.Append(" - ");
                sb.Append(StringHelper.GetString(instruments.FirstOrDefault().Type));
            }

            if (tradeSubType == TradeSubTypes.DirectMarketAccess)
            {
                sb.Append(" " + ClientStation.Strings.DirectMarketAccessMode);
            }

            return string.Format(ClientStation.Strings.AmountEditAmount1, sb);
        }
#endregion

        /// <summary>
        /// Writes only through Debug.WriteLine, so Release builds without DEBUG emit nothing. Only
        /// strategy and option instruments produce a message.
        /// </summary>
        private void WriteLine(IEnumerable<InstrumentData> instruments)
        {
            var count = instruments.Count();

            foreach (InstrumentData instrument in instruments)
            {
                switch (instrument.Type)
                {
                    case InstrumentTypes.Strategy:
                        if (count == 1)
                        {
                            Debug.WriteLine(ClientStation.Strings.ClientStationEditAmountStrategySingle + instrument.Symbol);
                        }
                        else
                        {
                            Debug.WriteLine(ClientStation.Strings.ClientStationEditAmountStrategyDed);
                        }
                        break;
                    case InstrumentTypes.Option:
                        if (count == 1)
                        {
                            Debug.WriteLine("The selected instrument is a single option. Editing amounts for instrument: " + instrument.Symbol);
                        }
                        else
                        {
                            Debug.WriteLine("The selected instruments are a combination of single options and strategies. The argument passed in returned a distinct option root");
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a setup for all three formats. Available formats are read from the controls, the
        /// others are copied from the reference instrument's stored data, so saving keeps those
        /// formats unchanged.
        /// </summary>
        private void SaveAmountDataTabs()
        {
            IDictionary<AmountInputFormat, AmountSetupInfo> setups = new Dictionary<AmountInputFormat, AmountSetupInfo>();
            AmountData originalData = ClientStation.Shell.Instruments.GetAmountData(Instrument);

            if (_availableAmountFormats.Contains(AmountInputFormat.BaseUnit))
            {
                setups.Add(AmountInputFormat.BaseUnit, new AmountSetupInfo(
                                                            cacBaseUnits.GetAmounts(), cacBaseUnits.DefaultAmount, cacBaseUnits.Increment, cacBaseUnits.UseIncrement));
            }
            else
            {
                setups.Add(AmountInputFormat.BaseUnit, originalData.GetAmountSetupInfo(AmountInputFormat.BaseUnit));
            }

            if (_availableAmountFormats.Contains(AmountInputFormat.CurrencyPerTick))
            {
                setups.Add(AmountInputFormat.CurrencyPerTick, new AmountSetupInfo(
                                                            cacCurrencyPerTick.GetAmounts(), cacCurrencyPerTick.DefaultAmount, 
                                                            cacCurrencyPerTick.Increment, cacCurrencyPerTick.UseIncrement));
            }
            else
            {
                setups.Add(AmountInputFormat.CurrencyPerTick, originalData.GetAmountSetupInfo(AmountInputFormat.CurrencyPerTick));
            }
            if (_availableAmountFormats.Contains(AmountInputFormat.NominalValue))
            {
                setups.Add(AmountInputFormat.NominalValue, new AmountSetupInfo(
                                                            cacNominalValue.GetAmounts(), cacNominalValue.DefaultAmount,
                                                            cacNominalValue.Increment, cacNominalValue.UseIncrement));
            }
            else
            {
                setups.Add(AmountInputFormat.NominalValue, originalData.GetAmountSetupInfo(AmountInputFormat.NominalValue));
            }

            // A null combo value, for example before any data source is bound, is saved as
            // BaseUnit.
            AmountInputFormat selectedFormat = comboBoxDefaultFormat.SelectedValue != null ? (AmountInputFormat) comboBoxDefaultFormat.SelectedValue : AmountInputFormat.BaseUnit;

            // The reset check uses the reference instrument only. Its outcome decides between
            // deleting and saving for every instrument.
            AmountData userData = GetUserAmountData(setups, selectedFormat, Instrument);

            if (UserResetAmountData(userData))
            {
                ResetAmountData();
            }
            else
            {
                SaveAmountData(setups, selectedFormat);
            }
        }
        private void ResetAmountData()
        {
            foreach (InstrumentData instrument in Instruments)
            {
                ClientStation.Shell.Instruments.DeleteAmountData(instrument);
            }
        }
        /// <summary>
        /// Each instrument gets its own AmountData, because its selected format may differ when
        /// advanced formats are off. Data equal to that instrument's defaults is deleted rather
        /// than stored.
        /// </summary>
        private void SaveAmountData(IDictionary<AmountInputFormat,AmountSetupInfo> amountSetups, AmountInputFormat selectedFormat)
        {
            foreach (InstrumentData instrument in Instruments)
            {
                AmountData userAmountData = GetUserAmountData(amountSetups, selectedFormat, instrument);
                AmountData defaultAmountData = ClientStation.Shell.Instruments.GetDefaultAmountData(instrument);

                if (userAmountData == defaultAmountData)
                {
                    ClientStation.Shell.Instruments.DeleteAmountData(instrument);
                }
                else
                {
                    ClientStation.Shell.Instruments.SaveAmountData(instrument, userAmountData);
                }

            }

        }

        /// <summary>
        /// Without advanced formats the hidden combo is ignored and the instrument's currently
        /// stored format is kept. With them, the combo's choice applies to every instrument.
        /// </summary>
        private AmountData GetUserAmountData(IDictionary<AmountInputFormat,AmountSetupInfo> amountSetups, AmountInputFormat selectedFormat, InstrumentData instrument)
        {
            if (UseAdvancedAmountFormats == false)
            {
                selectedFormat = ClientStation.Shell.Instruments.GetAmountData(instrument).AmountFormat;
            }

            return new AmountData(amountSetups, selectedFormat);
        }

        /// <summary>
        /// Returns true only after Reset and only while the edited data still equals the reference
        /// instrument's default data.
        /// </summary>
        private bool UserResetAmountData(AmountData userData)
        {
            AmountData defaultData = ClientStation.Shell.Instruments.GetDefaultAmountData(Instrument);
            return (_userReset && userData == defaultData);
        }

        /// <summary>
        /// Compares each distance and its format, plus the default stop type for BuySellType.None.
        /// A difference in any of them means the user edited after Reset, and the data is saved
        /// normally.
        /// </summary>
        private bool UserResetPriceDistanceData(PriceDistanceData userdata)
        {
            var defaultData = ClientStation.Shell.Instruments.GetDefaultPriceDistanceData(Instrument);

            return (_userReset 
                && userdata.EntryDistance == defaultData.EntryDistance
                && userdata.EntryDistanceFormat == defaultData.EntryDistanceFormat
                && userdata.TakeProfitDistance == defaultData.TakeProfitDistance
                && userdata.TakeProfitDistanceFormat == defaultData.TakeProfitDistanceFormat
                && userdata.StopLossDistance == defaultData.StopLossDistance
                && userdata.StopLossDistanceFormat == defaultData.StopLossDistanceFormat
                && userdata.TrailingStepSize == defaultData.TrailingStepSize
                && userdata.TrailingStepSizeFormat == defaultData.TrailingStepSizeFormat
                && userdata.DefaultStopType(BuySellType.None) == defaultData.DefaultStopType(BuySellType.None));
        }

        
        /// <summary>
        /// Amounts are saved before price distances. The button's DialogResult of OK closes the
        /// dialog once this handler returns.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            SaveAmountDataTabs();

            if (tclAmounts.TabPages.Contains(tapOrders))
            {
                SavePriceDistanceDataTab();
            }
        }

        /// <summary>
        /// Nothing is persisted here; defaults only reach the store through OK. The flag stays set
        /// if the user edits afterwards, and edited values then differ from the defaults and are
        /// saved.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
        {
            AmountData defaultData = ClientStation.Shell.Instruments.GetDefaultAmountData(Instrument);

            SetupAmountDataTabs(defaultData);

            if (tclAmounts.TabPages.Contains(tapOrders))
            {
                PriceDistanceData defaultPriceDistanceData = ClientStation.Shell.Instruments.GetDefaultPriceDistanceData(Instrument);

                var config = OrderSettingsHelper.GetOrderSettingsControlConfig(Instrument, TradeSubType, _orderTypefilter, _useDeciPips);
                orderDistances.SetPriceDistanceData(config, defaultPriceDistanceData.Clone());
            }

            _userReset = true;
        }
    }
}
