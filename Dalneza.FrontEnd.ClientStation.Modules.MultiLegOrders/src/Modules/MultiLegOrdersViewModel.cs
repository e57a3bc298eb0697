/*
 * Backs a multi-leg order entry module by exposing the order model's values to WPF bindings,
 * keeping a collection of leg view models in step with the model's legs, and offering commands to
 * add and remove legs, place orders, copy, paste or drop instruments, refresh margin and open
 * allocation modules. The constructor subscribes to the model's events, creates the commands,
 * fills the combo lists and legs, and only then builds the context menu and validation, because
 * those later steps use the commands. After that, control mostly comes from the model:
 * ModuleModel_PropertyChanged turns model property names into formatted view notifications, list
 * rebuilds, button refreshes and cleared messages. Placing an order sets IsBusy, and the model's
 * rejection, order-change and approval callbacks clear it again or close the module.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Dalneza.FrontEnd.Utils;

using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.OrderLeg;
using Dalneza.FrontEnd.ClientStation.Menu;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Wpf;
using Dalneza.FrontEnd.ClientStation.Wpf.Controls;
using Dalneza.FrontEnd.ClientStation.Wpf.Menu;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

#endregion

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Most values live in the model; this class formats them, forwards reads and writes, and turns
    /// model events into shell messages and view notifications.
    /// </summary>
    public class MultiLegOrdersViewModel : ModuleViewModelBase, IMultiLegOrdersViewModel
    {
        #region Constants

        /// <summary>
        /// Property names matched as plain strings, both against the model's PropertyChanged names
        /// and as view names for validation triggers and notifications, so each must match its
        /// target exactly.
        /// </summary>
        private const string AccountIdPropertyName = "AccountId";
        private const string AmountPropertyName = "OrderAmount";
        private const string CostFormattedPropertyName = "CostFormatted";
        private const string InstrumentPropertyName = "Instrument";
        private const string ModuleContextMenuItemsPropertyName = "ModuleContextMenuItems";
        private const string MarginImpactFormattedPropertyName = "MarginImpactFormatted";
        private const string NominalValueFormattedPropertyName = "NominalValueFormatted";
        private const string PlaceOrderCommandPropertyName = "PlaceOrderCommand";
        private const string SelectedOrderTypePropertyName = "SelectedOrderType";
        private const string SelectedOrderDurationPropertyName = "SelectedOrderDuration";
        private const string SelectedAllocationKeyPropertyName = "SelectedAllocationKey";
        private const string SelectedOrderBuySellTypePropertyName = "SelectedOrderBuySellType";
        private const string TotalCostFormattedPropertyName = "TotalCostFormatted";
        private const string OrderPricePropertyName = "OrderPrice";

        #region Margin stuff

        /// <summary>
        /// Names of the formatted Greek totals, raised when the matching mid Greek changes in the
        /// model or when the leg set is rebuilt.
        /// </summary>
        private const string GreekDeltaTotalFormattedPropertyName = "GreekDeltaTotalFormatted";
        private const string GreekGammaTotalFormattedPropertyName = "GreekGammaTotalFormatted";
        private const string GreekThetaTotalFormattedPropertyName = "GreekThetaTotalFormatted";
        private const string GreekVegaTotalFormattedPropertyName = "GreekVegaTotalFormatted";
        private const string GreekRhoTotalFormattedPropertyName = "GreekRhoTotalFormatted";

        #endregion

        #region Lists of supported attributes

        /// <summary>
        /// Names raised after a combo list has been rebuilt in place, so the view reloads its
        /// items.
        /// </summary>
        private const string SupportedOrderBuySellTypesPropertyName = "SupportedOrderBuySellTypes";
        private const string SupportedOrderTypesPropertyName = "SupportedOrderTypes";
        private const string SupportedOrderDurationTypesPropertyName = "SupportedOrderDurationTypes";

        #endregion

        #endregion

        #region Private Fields

        #region Existing Model Field

        /// <summary>
        /// Holds all order state; every passthrough property reads and writes it, and its events
        /// drive the handlers in this class.
        /// </summary>
        private readonly IMultiLegOrdersModel _model;
        /// <summary>
        /// Used only in PopulateOrderLegs to create the view model for each model leg.
        /// </summary>
        private readonly IMultiLegOrdersSubComponentFactory _subComponentFactory;
        #endregion

        #region Collections

        /// <summary>
        /// Mirror of the model's Legs, created lazily in PopulateOrderLegs and set to null by
        /// ModuleDispose, so code that reads it must allow null.
        /// </summary>
        private ObservableCollection<IOrderLegViewModel> _orderLegs;
        /// <summary>
        /// Combo items whose IntData holds an enum value cast to int; the Selected* properties map
        /// between the items and the model by that number.
        /// </summary>
        private IList<SimpleComboItem> _supportedOrderTypes;
        private IList<SimpleComboItem> _supportedOrderDurationTypes;
        private IList<SimpleComboItem> _supportedOrderBuySellTypes;

        #endregion

        #region Misc UI stuff

        /// <summary>
        /// Current context menu entries, replaced as a whole each time PopulateContextMenu runs.
        /// </summary>
        private IEnumerable<object> _moduleContextMenuItems;

        #endregion

        #region Data Fields

        /// <summary>
        /// When dragging and dropping or copying and pasting from
        /// other modules, keep a list of the instruments or instrument persistence data objects.
        /// </summary>
        private readonly IList<InstrumentData> _instrumentDatas = new List<InstrumentData>();
        /// <summary>
        /// Persist-data form of instruments from the last data object examined; when choosing an
        /// instrument it is checked before _instrumentDatas.
        /// </summary>
        private readonly IList<InstrumentPersistData> _instrumentPds = new List<InstrumentPersistData>();
        /// <summary>
        /// Filled only when persist data is also present in the same data object.
        /// </summary>
        private readonly IList<ContractParameters> _contractParameters = new List<ContractParameters>();

        #endregion
        #endregion

        #region Contructors

        /// <summary>
        /// Order matters here: the commands must exist before PopulateOrderLegs and
        /// PopulateContextMenu run, because both refresh button states or bind menu items through
        /// them.
        /// </summary>
        public MultiLegOrdersViewModel(IModuleShell shell, IMultiLegOrdersModel model, IMultiLegOrdersSubComponentFactory subComponentFactory, IAccountSelectorModel accountSelectorModel, IAllocationKeySelectorModel allocationKeySelectorModel, IInstrumentSelectorModel instrumentSelectorModel)
            : base(shell, model)
        {
            // Get a handle to MultiLegOrdersModel object, and set it up to receive
            // event notifications.
            this._model = model;
            this._model.OrderChanged += this.ModelOnOrderChanged;
            this._model.PlaceOrderRejected += this.ModelOnPlaceOrderRejected;
            this._model.ChangeOrderRejected += this.ModelOnChangeOrderRejected;
            this._model.OnApproveOrder += this.OnApproveOrder;
            // Margin errors show the same reject-reason text as order rejections, but unlike
            // HandleOrderRejection they leave IsBusy as it is.
            this._model.MarginError += this.Model_MarginError; // Handler added after more generic eariler handlers

            if (subComponentFactory == null)
                throw new ArgumentNullException("subComponentFactory");
            _subComponentFactory = subComponentFactory;

            // Add the commands
            this.AddLegCommand = new DelegateCommand(
                this.AddLegCommand_Execute,
                this.AddLegCommand_CanExecute);
            this.AllocationKeyEditorCommand = new DelegateCommand(this.AllocationKeyEditorCommand_Execute);
            this.AllocationPreviewButtonCommand = new DelegateCommand(
                this.AllocationPreviewButtonCommand_Execute,
                this.AllocationPreviewButtonCommand_CanExecute);
            this.CopyCommand = new DelegateCommand(
                this.CopyCommand_Execute,
                this.CopyCommand_CanExecute);
            this.DropCommand = new DelegateCommand(
                this.DropCommand_Execute,
                this.DropCommand_CanExecute);
            this.PasteCommand = new DelegateCommand(
                this.PasteCommand_Execute,
                this.PasteCommand_CanExecute);
            this.MarginRefreshCommand = new DelegateCommand(
                this.MarginRefreshCommand_Execute,
                this.MarginRefreshCommand_CanExecute);
            // PlaceOrderCommand is the base class's OK command, so placing an order runs the
            // OkCommand_Execute override below.
            this.PlaceOrderCommand = this.OkCommand;

            // Initialize the account selector model.
            this.AccountSelectorModel = accountSelectorModel;
            // The auto-properties have private setters that raise nothing, so the change
            // notification is sent by hand after each assignment.
            this.OnPropertyChanged("AccountSelectorModel");

            // Initialize the allocation key selector model.
            this.AllocationKeySelectorModel = allocationKeySelectorModel;
            this.OnPropertyChanged("AllocationKeySelectorModel");

            // Initialize the instrument selector model.
            this.InstrumentSelectorModel = instrumentSelectorModel;
            this.OnPropertyChanged("InstrumentSelectorModel");

            // Populate all collections, including lists of supported attributes.
            this.PopulateSupportedOrderTypes();
            this.PopulateSupportedOrderDurationTypes();
            this.PopulateSupportedOrderBuySellTypes();
            this.PopulateOrderLegs();

            // Setup context menu.
            this.PopulateContextMenu();

            // Registers the validation triggers and runs a first validation pass, so the view
            // starts out showing the model's current result.
            this.InitializeValidation();

            this.UpdateViewSizeProperties();
        }

        /// <summary>
        /// Handles model level exception - exncompassing pricing exeptions.
        /// </summary>
        private void Model_MarginError(object sender, EventArgs<RejectReason> e)
        {
            this.ModuleShell.ShowMessage(ModuleShell.GetRejectReasonText(e.Value), UserMessageType.Error);
        }
        #endregion

        /// <summary>
        /// Forwards to the shell. Called at construction and after every leg rebuild, since the
        /// number of legs changes the view's content.
        /// </summary>
        public void UpdateViewSizeProperties()
        {
            ModuleShell.UpdateViewSizeProperties();
        }

        #region IDisposable Members

        /// <summary>
        /// Acts only when disposing is true and legs exist. Each leg view model is disposed before
        /// the collection is cleared and dropped, so a second call finds null and does nothing.
        /// </summary>
        protected override void ModuleDispose(bool disposing)
        {
            if (disposing && this._orderLegs != null)
            {
                foreach (var o in this._orderLegs)
                {
                    o.Dispose();
                }
                this._orderLegs.Clear();
                this._orderLegs = null;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Reads and writes go straight to the model. When the model reports a change to this name,
        /// the shell message is cleared and the Account validation trigger applies.
        /// </summary>
        [PassthroughProperty("UpdateButtons")]
        public virtual String AccountId
        {
            get { return _model.AccountId; }
            set { _model.AccountId = value; }
        }

        public virtual List<Account> AllocatedAccounts
        {
            get { return this._model.AllocatedAccounts; }
            set { this._model.AllocatedAccounts = value; }
        }

        /// <summary>
        /// Formats the model's cost in the instrument's currency. If CurrencyHasDecimals returns
        /// false for that currency, noDecimals becomes true and FormatCurrency is asked to drop
        /// decimals. The model's Instrument must not be null.
        /// </summary>
        public String CostFormatted
        {
            get
            {
                bool noDecimals = !CurrencyHelper.CurrencyHasDecimals(_model.Instrument.Currency);
                return Formatting.FormatCurrency(this._model.Cost, this._model.Instrument.Currency, noDecimals);
            }
        }

        [PassthroughProperty]
        public virtual InstrumentData Instrument
        {
            get { return _model.Instrument; }
            set { _model.Instrument = value; }
        }

        /// <summary>
        /// Writes are discarded and reads always come from the model, so a two-way binding cannot
        /// change the tick size.
        /// </summary>
        [PassthroughProperty]
        public virtual double? OrderTickSize
        {
            get
            {
                return _model.OrderTickSize;
            }
            set
            {
            }
        }

        /// <summary>
        /// Same read-only pattern as OrderTickSize: the setter ignores its value.
        /// </summary>
        [PassthroughProperty]
        public virtual InstrumentData OrderTickSizeInstrument
        {
            get
            {
                return _model.OrderTickSizeInstrument;
            }
            set
            {
            }
        }

        /// <summary>
        /// A func used for checking if a order type should be displayed.
        /// </summary>
        [PassthroughProperty]
        public virtual Func<OrderType, bool> OrderTypefilter
        {
            get
            {
                return _model.OrderTypefilter;
            }
        }

        /// <summary>
        /// These flags follow the same pattern: the model owns the value and the empty setters
        /// discard anything the view writes back.
        /// </summary>
        [PassthroughProperty]
        public virtual bool IsDebit
        {
            get { return _model.IsDebit; }
            set { }
        }

        [PassthroughProperty]
        public virtual bool IsEditing
        {
            get { return _model.IsEditing; }
            set { }
        }

        [PassthroughProperty("UpdateButtons")]
        public virtual bool IsInPanic
        {
            get { return _model.IsInPanic; }
            set { }
        }

        [PassthroughProperty("UpdateButtons")]
        public virtual bool CanRefreshMarginManually
        {
            get { return _model.CanRefreshMarginManually; }
            set { }
        }

        /// <summary>
        /// The choice of decimals follows the instrument's currency, while the amount itself is
        /// formatted in the client's default currency.
        /// </summary>
        public String MarginImpactFormatted
        {
            get
            {
                bool noDecimals = !CurrencyHelper.CurrencyHasDecimals(_model.Instrument.Currency);
                return Formatting.FormatCurrency(this._model.MarginImpact, this._model.ClientDefaultCurrency, noDecimals);
            }
        }

        /// <summary>
        /// Formatted in the instrument's currency. A model change to NominalValue also re-raises
        /// TotalCostFormatted.
        /// </summary>
        public String NominalValueFormatted
        {
            get
            {
                bool noDecimals = !CurrencyHelper.CurrencyHasDecimals(_model.Instrument.Currency); 
                return Formatting.FormatCurrency(this._model.NominalValue, this._model.Instrument.Currency, noDecimals);
            }
        }

        /// <summary>
        /// The model's change notification for this name clears the shell message and fires the
        /// Amount validation trigger.
        /// </summary>
        [PassthroughProperty]
        public virtual double OrderAmount
        {
            get { return _model.OrderAmount; }
            set { _model.OrderAmount = value; }
        }

        [PassthroughProperty]
        public virtual double OrderMaxAmount
        {
            get { return _model.OrderMaxAmount; }
        }

        [PassthroughProperty]
        public virtual double NetPositionAmount
        {
            get
            {
                return this._model.NetPositionAmount;
            }
        }

        [PassthroughProperty]
        public IPrice OrderAskPrice
        {
            get { return this._model.OrderAskPrice; }
            set { }
        }

        [PassthroughProperty]
        public IPrice OrderBidPrice
        {
            get { return this._model.OrderBidPrice; }
            set { }
        }

        [PassthroughProperty]
        public IPrice OrderMidPrice
        {
            get { return this._model.OrderMidPrice; }
            set { }
        }

        /// <summary>
        /// Derived on every read by matching IntData to the model's OrderDuration, and null when
        /// the list is unbuilt or the model's duration is not in it. A null assignment is ignored,
        /// so the combo cannot clear the model's value. For example, an item with IntData 2 sets
        /// OrderDuration to (DurationType)2.
        /// </summary>
        public SimpleComboItem SelectedOrderDuration
        {
            get
            {
                if (_supportedOrderDurationTypes == null)
                    return null;
                return _supportedOrderDurationTypes.FirstOrDefault(o => o.IntData == (int)_model.OrderDuration);
            }
            set
            {
                if (value != null)
                {
                    _model.OrderDuration = (DurationType)value.IntData;
                }
            }
        }

        /// <summary>
        /// A model change to OrderPrice clears the shell message and refreshes the buttons.
        /// </summary>
        [PassthroughProperty]
        public virtual double OrderPrice
        {
            get
            { 
                return _model.OrderPrice;
            }
            set
            {
                _model.OrderPrice = value;
            }
        }

        public double OrderPriceMinimum
        {
            get { return _model.OrderPriceMinimum; }
        }

        /// <summary>
        /// Same mapping as SelectedOrderDuration, but against the model's OrderType; a null
        /// assignment is ignored.
        /// </summary>
        public SimpleComboItem SelectedOrderType
        {
            get
            {
                if (_supportedOrderTypes == null)
                    return null;
                return _supportedOrderTypes.FirstOrDefault(o => o.IntData == (int)_model.OrderType);
            }
            set
            {
                if (value != null)
                {
                    _model.OrderType = (OrderType)value.IntData;
                }
            }
        }

        /// <summary>
        /// Formatted in the instrument's currency; re-raised when either Cost or NominalValue
        /// changes in the model.
        /// </summary>
        public String TotalCostFormatted
        {
            get
            {
                bool noDecimals = !CurrencyHelper.CurrencyHasDecimals(_model.Instrument.Currency);
                return Formatting.FormatCurrency(this._model.Total, this._model.Instrument.Currency, noDecimals);
            }
        }

        /// <summary>
        /// Returns null after disposal.
        /// </summary>
        public ObservableCollection<IOrderLegViewModel> OrderLegs
        {
            get { return _orderLegs; }
        }

        public IEnumerable<SimpleComboItem> SupportedOrderTypes
        {
            get
            {
                return _supportedOrderTypes;
            }
        }

        public IEnumerable<SimpleComboItem> SupportedOrderDurationTypes
        {
            get
            {
                return _supportedOrderDurationTypes;
            }
        }

        /// <summary>
        /// Reads and writes the model's AllocationKey directly; its Id goes into allocation preview
        /// and launch parameters.
        /// </summary>
        [PassthroughProperty("UpdateButtons", "AllocationKey")]
        public AllocationKeyInfo SelectedAllocationKey
        {
            get
            {
                return _model.AllocationKey;
            }
            set
            {
                this._model.AllocationKey = value;
            }
        }

        public IEnumerable<SimpleComboItem> SupportedOrderBuySellTypes
        {
            get
            {
                return _supportedOrderBuySellTypes;
            }
        }

        /// <summary>
        /// The model reports this value under the name BuySell, which ModuleModel_PropertyChanged
        /// re-raises under this property's name. A null assignment is ignored.
        /// </summary>
        public SimpleComboItem SelectedOrderBuySellType
        {
            get
            {
                if (_supportedOrderBuySellTypes == null)
                    return null;
                return _supportedOrderBuySellTypes.FirstOrDefault(o => o.IntData == (int)this._model.OrderBuySell);
            }
            set
            {
                if (value != null)
                {
                    _model.OrderBuySell = (BuySellType)value.IntData;
                }
            }
        }

        /// <summary>
        /// Delta is shown with 2 decimal places and the other four Greeks with 4, all taken from
        /// the model's mid values.
        /// </summary>
        public String GreekDeltaTotalFormatted
        {
            get
            {
                return Formatting.FormatPrice(this._model.GreeksDeltaMid, 2);
            }
        }
        public String GreekGammaTotalFormatted
        {
            get
            {
                return Formatting.FormatPrice(this._model.GreeksGammaMid, 4);
            }
        }
        public String GreekThetaTotalFormatted
        {
            get
            {
                return Formatting.FormatPrice(this._model.GreeksThetaMid, 4);
            }
        }
        public String GreekVegaTotalFormatted
        {
            get
            {
                return Formatting.FormatPrice(this._model.GreeksVegaMid, 4);
            }
        }
        public String GreekRhoTotalFormatted
        {
            get
            {
                return Formatting.FormatPrice(this._model.GreeksRhoMid, 4);
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Set once in the constructor, with change notifications raised by hand there.
        /// </summary>
        public IAccountSelectorModel AccountSelectorModel { get; private set; }
        public IAllocationKeySelectorModel AllocationKeySelectorModel { get; private set; }
        public IInstrumentSelectorModel InstrumentSelectorModel { get; private set; }

        #endregion

        #region Commands

        #region Defined in this class

        /// <summary>
        /// Created in the constructor; PlaceOrderCommand is the base OK command rather than a new
        /// DelegateCommand.
        /// </summary>
        public ICommand AddLegCommand { get; set; }
        public ICommand AllocationKeyEditorCommand { get; set; }
        public ICommand AllocationPreviewButtonCommand { get; set; }
        public ICommand PlaceOrderCommand { get; set; }
        public ICommand DropCommand { get; set; }
        public ICommand CopyCommand { get; set; }
        public ICommand PasteCommand { get; set; }
        public ICommand MarginRefreshCommand { get; set; }

        #endregion

        #region Command handler functions

        /// <summary>
        /// Disabled while an order is in flight, while the module is suspended, or when the model
        /// refuses more legs.
        /// </summary>
        private bool AddLegCommand_CanExecute(object obj)
        {
            return !IsBusy && !_model.ModuleIsSuspended && _model.CanAddLeg;
        }

        /// <summary>
        /// Only the model is changed here; the matching leg view model appears when the model
        /// raises Legs and PopulateOrderLegs runs.
        /// </summary>
        private void AddLegCommand_Execute(object obj)
        {
            ModuleShell.ModuleStatistics.Track("AddLeg");
            _model.AddLeg();
        }

        /// <summary>
        /// Opens the allocation key editor in a new window with empty parameters.
        /// </summary>
        private void AllocationKeyEditorCommand_Execute(object obj)
        {
            ModuleShell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", new ModuleParameters(), LaunchState.NewWindow, ModuleShell.ModuleStatistics);
        }

        /// <summary>
        /// Preview is enabled exactly when placing the order is enabled.
        /// </summary>
        private bool AllocationPreviewButtonCommand_CanExecute(object obj)
        {
            return PlaceOrderCommand.CanExecute(obj);
        }

        /// <summary>
        /// Packs the account (empty string when null), amount, price, cost and allocation key id (0
        /// when there is no key). Instruments follow: the main instrument first, then each leg's
        /// instrument, so a two-leg order with a main instrument set yields three entries.
        /// </summary>
        private void AllocationPreviewButtonCommand_Execute(object obj)
        {
            ModuleParameters moduleParameters = new ModuleParameters 
            {
                Account = _model.AccountId ?? string.Empty,
                Amount = _model.OrderAmount,
                OrderPrice = _model.OrderPrice,
                Cost = _model.Cost
            };
            moduleParameters.AllocationParameters.AllocationKeyId = _model.AllocationKey != null ? _model.AllocationKey.Id : 0;

            if (_model.Instrument != null)
            {
                moduleParameters.Instruments.Add(_model.Instrument);
            }

            if (OrderLegs != null)
            {
                foreach (var leg in OrderLegs)
                {
                    moduleParameters.Instruments.Add(leg.Instrument);
                }
            }

            ModuleShell.LaunchModule("TradeAllocation.Preview.Display", moduleParameters, LaunchState.NewWindow, ModuleShell.ModuleStatistics);
        }

        /// <summary>
        /// Blocked while editing or in panic. WPF may query this often, and each query refills the
        /// cached instrument lists through DoesDataObjectHaveInstruments.
        /// </summary>
        private bool DropCommand_CanExecute(object obj)
        {
            return !IsEditing && !_model.IsInPanic && DoesDataObjectHaveInstruments(obj as IDataObject);
        }

        /// <summary>
        /// True only when the data carries instruments, an instrument handler exists, and the model
        /// supports the first instrument, with persist data taking precedence. An empty
        /// persist-data array still counts as data; the instrument then stays
        /// InstrumentData.NoInstrument for the support check.
        /// </summary>
        private bool DoesDataObjectHaveInstruments(IDataObject data)
        {
            if (data != null && PopulateFromDataObject(data))
            {
                if (InstrumentSelectorModel != null && InstrumentSelectorModel.InstrumentHandler != null)
                {
                    var instrument = InstrumentData.NoInstrument;
                    if (_instrumentPds.Count > 0)
                    {
                        instrument = InstrumentSelectorModel.InstrumentHandler.GetInstrument(_instrumentPds[0]);
                    }
                    else if (_instrumentDatas.Count > 0)
                    {
                        instrument = InstrumentSelectorModel.InstrumentHandler.GetInstrument(_instrumentDatas[0]);
                    }

                    if (_model.IsInstrumentSupported(instrument))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Ignores anything that is not an IDataObject.
        /// </summary>
        private void DropCommand_Execute(object obj)
        {
            IDataObject data = obj as IDataObject;
            if (data != null)
            {
                SetInstrumentFromDataObject(data);
            }
        }

        /// <summary>
        /// Takes only the first cached entry, persist data first, and assigns it through the
        /// Instrument property so it reaches the model. It relies on the CanExecute path having
        /// checked that the model supports it.
        /// </summary>
        private void SetInstrumentFromDataObject(IDataObject data)
        {
            if (PopulateFromDataObject(data))
            {
                if (InstrumentSelectorModel != null && InstrumentSelectorModel.InstrumentHandler != null)
                {
                    if (_instrumentPds.Count > 0)
                    {
                        this.Instrument = InstrumentSelectorModel.InstrumentHandler.GetInstrument(_instrumentPds[0]);
                    }
                    else if (_instrumentDatas.Count > 0)
                    {
                        this.Instrument = InstrumentSelectorModel.InstrumentHandler.GetInstrument(_instrumentDatas[0]);
                    }
                }
            }
        }

        protected override void OkCommand_Execute(Object obj)
        {
            // IsBusy is cleared by the callbacks that end an order: a rejection, a placed order
            // outside a dialog, a changed order, or an approval that is declined. A placed order
            // in a dialog closes the module instead.
            this.IsBusy = true;
            ModuleShell.ModuleStatistics.Track("PlaceOrder");
            // The result comes back through the model's events handled below, not as a return
            // value.
            this._model.ExecuteOrders();
        }

        /// <summary>
        /// Cancel closes the module without changing the model.
        /// </summary>
        protected override void CancelCommand_Execute(Object obj)
        {
            this.ModuleShell.Close();
        }

        /// <summary>
        /// Copy needs a real instrument: neither null nor the NoInstrument placeholder.
        /// </summary>
        private bool CopyCommand_CanExecute(object obj)
        {
            return _model.Instrument != null && _model.Instrument != InstrumentData.NoInstrument;
        }

        /// <summary>
        /// The enabled check is repeated because the method can be reached without going through
        /// CanExecute. It stores a one-element InstrumentPersistData array;
        /// DataObject.SetData(object) names the format after the array's type, which is the same
        /// name PopulateFromDataObject looks for, so the copy can be pasted back here.
        /// </summary>
        private void CopyCommand_Execute(object obj)
        {
            if (CopyCommand_CanExecute(obj))
            {
                var l = new List<InstrumentPersistData>();
                l.Add(_model.Instrument.GetPersistData());
                var data = new DataObject();
                data.SetData(l.ToArray());
                Clipboard.Clear();
                Clipboard.SetDataObject(data);
            }
        }

        /// <summary>
        /// Reads the clipboard on every query and, like Drop, refills the cached instrument lists.
        /// </summary>
        private bool PasteCommand_CanExecute(object obj)
        {
            return !IsEditing && !_model.IsInPanic && DoesDataObjectHaveInstruments(Clipboard.GetDataObject());
        }

        /// <summary>
        /// Uses the current clipboard content; does nothing when the clipboard is empty.
        /// </summary>
        private void PasteCommand_Execute(object obj)
        {
            IDataObject data = Clipboard.GetDataObject();
            if (data != null)
            {
                SetInstrumentFromDataObject(data);
            }
        }

        /// <summary>
        /// Enabled exactly when the model allows a manual refresh; model changes to that flag
        /// refresh the buttons.
        /// </summary>
        private bool MarginRefreshCommand_CanExecute(object obj)
        {
            return this._model.CanRefreshMarginManually;
        }

        private void MarginRefreshCommand_Execute(object obj)
        {
            this._model.RefreshMargin();
        }
        #endregion

        #endregion
        #region Event Methods

        // Defined in this class

        private bool PopulateFromDataObject(IDataObject data)
        {
            // Returns true when an InstrumentData[] has at least one element, or when an
            // InstrumentPersistData[] is present at all, even an empty one. Contract parameters
            // alone return false.
            bool gottaData = false;

            // A null object returns before the caches are cleared, so their earlier contents
            // remain.
            if (data == null) return false;

            InstrumentPersistData[] pds = null;
            InstrumentData[] instrumentDatas = null;
            ContractParameters[] parms = null;
            // All three caches are cleared, so they reflect only this data object.
            _instrumentDatas.Clear();
            _instrumentPds.Clear();
            _contractParameters.Clear();

            if (data.GetDataPresent(typeof(InstrumentData[]).FullName))
            {
                instrumentDatas = (InstrumentData[])data.GetData(typeof(InstrumentData[]).FullName);
            }
            if (instrumentDatas != null)
            {
                for (int n = 0; n < instrumentDatas.Length; n++)
                {
                    _instrumentDatas.Add(instrumentDatas[n]);
                    gottaData = true;
                }
            }

            if (data.GetDataPresent(typeof(InstrumentPersistData[]).FullName))
            {
                pds = (InstrumentPersistData[])data.GetData(typeof(InstrumentPersistData[]).FullName);
            }
            // Contract parameters are read here but copied only when persist data is also present.
            if (data.GetDataPresent(typeof(ContractParameters[]).FullName))
            {
                parms = (ContractParameters[])data.GetData(typeof(ContractParameters[]).FullName);
            }

            if (pds != null)
            {
                for (int n = 0; n < pds.Length; n++)
                {
                    _instrumentPds.Add(pds[n]);
                }
                if (parms != null)
                {
                    for (int n = 0; n < parms.Length; n++)
                    {
                        _contractParameters.Add(parms[n]);
                    }
                }
                gottaData = true;
            }

            return gottaData;
        }

        /// <summary>
        /// The base handler runs first, then model names are mapped onto view reactions; names not
        /// listed here get no extra handling.
        /// </summary>
        protected override void ModuleModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.ModuleModel_PropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                // Editing the account or amount clears any message still shown, such as a previous
                // rejection.
                case AccountIdPropertyName:
                case AmountPropertyName:
                    ModuleShell.ClearMessage();
                    break;

                // These flags decide which commands are enabled, so their changes refresh the
                // buttons.
                case "CanPlaceOrder":
                case "CanRefreshMarginManually":
                    base.UpdateButtons();
                    break;

                // Cost and NominalValue both feed TotalCostFormatted, so each one re-raises it.
                case "Cost":
                    this.OnPropertyChanged(CostFormattedPropertyName);
                    this.OnPropertyChanged(TotalCostFormattedPropertyName);
                    break;

                case "MarginImpact":
                    this.OnPropertyChanged(MarginImpactFormattedPropertyName);
                    break;

                case "NominalValue":
                    this.OnPropertyChanged(NominalValueFormattedPropertyName);
                    this.OnPropertyChanged(TotalCostFormattedPropertyName);
                    break;

                case "BuySell":
                    ModuleShell.ClearMessage();
                    this.OnPropertyChanged(SelectedOrderBuySellTypePropertyName);
                    break;

                case "OrderDuration":
                    ModuleShell.ClearMessage();
                    this.OnPropertyChanged(SelectedOrderDurationPropertyName);
                    break;

                case "OrderType":
                    ModuleShell.ClearMessage();
                    this.OnPropertyChanged(SelectedOrderTypePropertyName);
                    break;

                // After the leg view models are reconciled, all five Greek totals are re-raised
                // together.
                case "Legs":
                    ModuleShell.ClearMessage();
                    PopulateOrderLegs();
                    this.OnPropertyChanged(GreekDeltaTotalFormattedPropertyName);
                    this.OnPropertyChanged(GreekGammaTotalFormattedPropertyName);
                    this.OnPropertyChanged(GreekThetaTotalFormattedPropertyName);
                    this.OnPropertyChanged(GreekVegaTotalFormattedPropertyName);
                    this.OnPropertyChanged(GreekRhoTotalFormattedPropertyName);
                    break;

                // Rebuilding a list keeps the current selection when it is still valid; otherwise
                // the first valid entry is chosen.
                case "ValidOrderDurations":
                    PopulateSupportedOrderDurationTypes();
                    break;

                case "ValidOrderTypes":
                    PopulateSupportedOrderTypes();
                    break;

                // Context menu modules are looked up by instrument, so the menu is rebuilt and the
                // buttons are refreshed.
                case InstrumentPropertyName:
                    PopulateContextMenu();
                    base.UpdateButtons();
                    break;

                case "IsTradingEnabled":
                    base.UpdateButtons();
                    break;

                case OrderPricePropertyName:
                    ModuleShell.ClearMessage();
                    base.UpdateButtons();
                    break;

                // Copies the model's latest validation result into the module validation.
                case "ValidationResult":
                    ValidateModel();
                    // Give this feedback to the user.
                    break;
                case "GreeksDeltaMid":
                    this.OnPropertyChanged(GreekDeltaTotalFormattedPropertyName);
                    break;
                case "GreeksGammaMid":
                    this.OnPropertyChanged(GreekGammaTotalFormattedPropertyName);
                    break;
                case "GreeksThetaMid":
                    this.OnPropertyChanged(GreekThetaTotalFormattedPropertyName);
                    break;
                case "GreeksVegaMid":
                    this.OnPropertyChanged(GreekVegaTotalFormattedPropertyName);
                    break;
                case "GreeksRhoMid":
                    this.OnPropertyChanged(GreekRhoTotalFormattedPropertyName);
                    break;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Registers each view property with ModuleValidation, most of them paired with a second
        /// name. PlaceOrderCommand is registered alone and given a Yellow default status. The
        /// method ends with one validation pass.
        /// </summary>
        private void InitializeValidation()
        {
            this.ModuleValidation.AddTrigger(AccountIdPropertyName, "Account");
            this.ModuleValidation.AddTrigger(AmountPropertyName, "Amount");
            this.ModuleValidation.AddTrigger(InstrumentPropertyName, InstrumentPropertyName);
            this.ModuleValidation.AddTrigger(SelectedAllocationKeyPropertyName, "AllocationKey");
            this.ModuleValidation.AddTrigger(SelectedOrderDurationPropertyName, "OrderDuration");
            this.ModuleValidation.AddTrigger(SelectedOrderTypePropertyName, "OrderType");
            this.ModuleValidation.AddTrigger(PlaceOrderCommandPropertyName);
            this.ModuleValidation.AddTrigger(OrderPricePropertyName, OrderPricePropertyName);
            this.ModuleValidation.AddTrigger(SelectedOrderBuySellTypePropertyName, "BuySell");

            this.ModuleValidation.SetDefaultProperty(PlaceOrderCommandPropertyName, ValidationStatus.Yellow);
            ValidateModel();
        }

        /// <summary>
        /// BeginUpdate and EndUpdate wrap the clear and add as one update, and the finally block
        /// makes EndUpdate run even if reading the result throws.
        /// </summary>
        private void ValidateModel()
        {
            try
            {
                ModuleValidation.BeginUpdate();
                ModuleValidation.ClearValidationResults();
                ModuleValidation.AddValidationResult(_model.ValidationResult);
            }
            finally
            {
                ModuleValidation.EndUpdate();
            }
        }

        /// <summary>
        /// Re-queries the enabled state of the commands listed here, and is run through
        /// base.UpdateButtons.
        /// </summary>
        protected override void DoUpdateButtons()
        {
            this.AddLegCommand.RaiseCanExecute();
            this.AllocationKeyEditorCommand.RaiseCanExecute();
            this.AllocationPreviewButtonCommand.RaiseCanExecute();
            this.CopyCommand.RaiseCanExecute();
            this.PasteCommand.RaiseCanExecute();
            this.MarginRefreshCommand.RaiseCanExecute();
        }

        /// <summary>
        /// The base class's validity check follows the model's CanPlaceOrder.
        /// </summary>
        protected override bool DoValidation()
        {
            return _model.CanPlaceOrder;
        }

        /// <summary>
        /// Populates the order BuySellTypes supported by the view.
        /// </summary>
        private void PopulateSupportedOrderBuySellTypes()
        {
            // A fixed list with two entries, Buy then Sell, rebuilt in place rather than replaced.
            if (this._supportedOrderBuySellTypes == null) this._supportedOrderBuySellTypes = new List<SimpleComboItem>();

            this._supportedOrderBuySellTypes.Clear();
            this._supportedOrderBuySellTypes.Add(new SimpleComboItem(BuySellType.Buy.GetString(), (int)BuySellType.Buy));
            this._supportedOrderBuySellTypes.Add(new SimpleComboItem(BuySellType.Sell.GetString(), (int)BuySellType.Sell));

            this.OnPropertyChanged(SupportedOrderBuySellTypesPropertyName);
        }
        /// <summary>
        /// Populates the order durations supported by the view.
        /// </summary>
        private void PopulateSupportedOrderDurationTypes()
        {
            // The selection is captured before clearing, because SelectedOrderDuration is computed
            // from the list and would be null once it is emptied.
            SimpleComboItem prevOrderDuration = this.SelectedOrderDuration;
            if (_supportedOrderDurationTypes == null)
                _supportedOrderDurationTypes = new List<SimpleComboItem>();

            _supportedOrderDurationTypes.Clear();
            foreach (DurationType durationType in this._model.ValidOrderDurations)
            {
                _supportedOrderDurationTypes.Add(new SimpleComboItem(durationType.GetString(), (int)durationType));
            }

            this.OnPropertyChanged(SupportedOrderDurationTypesPropertyName);

            // If the previous duration is still valid, writing it back leaves the model unchanged.
            // If it is not, FirstOrDefault yields null and the setter ignores the assignment.
            if (prevOrderDuration != null)
            {
                SelectedOrderDuration = _supportedOrderDurationTypes.FirstOrDefault(o => o.IntData == prevOrderDuration.IntData);
            }
            // Example: valid durations change from [A, B] to [C] while the model holds A. Nothing
            // matches, so C is assigned and the model's duration becomes C. With an empty list
            // nothing is assigned.
            if (SelectedOrderDuration == null) // If there was no previous match - or prev value was null
            {
                SelectedOrderDuration = _supportedOrderDurationTypes.FirstOrDefault(o => o.IntData == (int)_model.OrderDuration) ??
                                        _supportedOrderDurationTypes.FirstOrDefault();
            }
        }

        /// <summary>
        /// Populates the legs inside of this multi-leg order.
        /// </summary>
        private void PopulateOrderLegs()
        {
            // Reconciles by IsModelItem: a view model is added for each model leg that has none,
            // and existing view models are kept rather than recreated.
            if (_orderLegs == null) _orderLegs = new ObservableCollection<IOrderLegViewModel>();

            // We need to add all of the legs to the collection.
            foreach (IOrderLegModel item in this._model.Legs)
            {
                if (!_orderLegs.Any(o => o.IsModelItem(item)))
                {
                    IOrderLegViewModel legItem = _subComponentFactory.CreateOrderLegViewModel(item);
                    // The remove command drops and disposes the view model before telling the
                    // model. It is enabled only when not busy and not editing. The closure
                    // captures this leg's own model item and view model.
                    legItem.RemoveLegCommand = new DelegateCommand(
                        o =>
                        {
                            _orderLegs.Remove(legItem);
                            legItem.Dispose();
                            _model.RemoveLeg(item);
                        },
                        o => !IsBusy && !IsEditing);
                    _orderLegs.Add(legItem);
                }
            }

            // Remove any items that do not have a matching model item
            foreach (IOrderLegViewModel item in _orderLegs.Where(o => !_model.Legs.Any(o.IsModelItem)).ToList())
            {
                // The stale items were copied with ToList, so removing them here does not disturb
                // the enumeration.
                _orderLegs.Remove(item);
            }

            // The caption, the buttons and the view size all depend on the leg set, so they are
            // refreshed after every reconcile.
            this.OnPropertyChanged("OrderLegs");
            this.SetModuleCaption();
            base.UpdateButtons();
            this.UpdateViewSizeProperties();
        }

        /// <summary>
        /// Updates the module caption with the symbols of the legs
        /// </summary>
        private void SetModuleCaption()
        {
            // With legs, the caption becomes the formatted multi-leg symbol, then " - ", then the
            // display name. With no legs, or after disposal, it is the display name alone.
            String caption = ModuleShell.ModuleDisplayName;

            if (this._orderLegs != null)
            {
                // Add the instruments from the legs to a list.
                List<InstrumentData> instruments = new List<InstrumentData>();
                instruments.AddRange(_orderLegs.Select(o => o.Instrument));

                // Only update the instrument leg portion if there are instruments.
                if (instruments.Count > 0)
                    caption = Formatting.FormatMultilegInstrumentSymbol(instruments) + " - " +
                                            caption;
            }

            this.ModuleShell.SetCaption(caption);
        }

        private void PopulateSupportedOrderTypes()
        {
            // Same selection-preserving rebuild as PopulateSupportedOrderDurationTypes, applied to
            // order types.
            SimpleComboItem prevOrderType = this.SelectedOrderType;
            if (_supportedOrderTypes == null)
                _supportedOrderTypes = new List<SimpleComboItem>();

            _supportedOrderTypes.Clear();
            foreach (OrderType orderType in this._model.ValidOrderTypes)
            {
                // Labels depend on the instrument type, so Instrument must not be null here.
                _supportedOrderTypes.Add(new SimpleComboItem(orderType.GetString(Instrument.Type), (int)orderType));
            }

            this.OnPropertyChanged(SupportedOrderTypesPropertyName);

            if (prevOrderType != null)
            {
                SelectedOrderType = _supportedOrderTypes.FirstOrDefault(o => o.IntData == prevOrderType.IntData);
            }
            if (SelectedOrderType == null) // If there was no previous match - or prev value was null
            {
                SelectedOrderType = _supportedOrderTypes.FirstOrDefault(o => o.IntData == (int)_model.OrderType) ??
                                    _supportedOrderTypes.FirstOrDefault();
            }
        }

        /// <summary>
        /// Change and place rejections are handled the same way.
        /// </summary>
        private void ModelOnChangeOrderRejected(object sender, EventArgs<RejectReason> e)
        {
            this.HandleOrderRejection(e);
        }

        private void ModelOnPlaceOrderRejected(object sender, EventArgs<RejectReason> e)
        {
            this.HandleOrderRejection(e);
        }

        /// <summary>
        /// Shows the rejection text and ends the busy state started in OkCommand_Execute, which
        /// enables the commands that check IsBusy again.
        /// </summary>
        private void HandleOrderRejection(EventArgs<RejectReason> e)
        {
            ModuleShell.ShowMessage(ModuleShell.GetRejectReasonText(e.Value), UserMessageType.Error);
            this.IsBusy = false;
        }

        /// <summary>
        /// New: in a dialog the module closes, otherwise it stays open and is no longer busy.
        /// Changed: clears the busy state. Closed: shows a message only and leaves IsBusy alone.
        /// </summary>
        private void ModelOnOrderChanged(object sender, EventArgs<OrderAction> e)
        {
            switch (e.Value)
            {
                case OrderAction.New:
                    ModuleShell.ShowMessage(Core.Strings.OrderWasPlaced, UserMessageType.Info);
                    if (ModuleShell.IsDialog())
                    {
                        ModuleShell.Close();                        
                    }
                    else
                    {
                        this.IsBusy = false;                        
                    }
                    break;

                case OrderAction.Changed:
                    ModuleShell.ShowMessage(Core.Strings.OrderWasChanged, UserMessageType.Info);
                    this.IsBusy = false;
                    break;

                case OrderAction.Closed:
                    ModuleShell.ShowMessage(Core.Strings.OrderWasClosed, UserMessageType.Info);
                    break;
            }
        }
        
        /// <summary>
        /// Notifies only when a different list instance is assigned. PopulateContextMenu always
        /// builds a new list, so every rebuild notifies.
        /// </summary>
        public IEnumerable<object> ModuleContextMenuItems
        {
            get { return _moduleContextMenuItems; }
            private set
            {
                if (this._moduleContextMenuItems != value)
                {
                    this._moduleContextMenuItems = value;
                    this.OnPropertyChanged(ModuleContextMenuItemsPropertyName);
                }
            }
        }

        /// <summary>
        /// Module entries for the current instrument come first. A separator follows only if there
        /// were any, and Copy and Paste, bound to this module's commands, always come last.
        /// </summary>
        private void PopulateContextMenu()
        {
            List<Object> contextMenus = new List<object>();
            ModuleParameters parameters = new ModuleParameters();

            // Only the instrument is needed to find the modules for the menu.
            parameters.Instruments.Add(this.Instrument);

            // Iterate over the module items and add them to the menu.
            foreach (IMenuItem<ModuleItem> item in ModuleShell.GetModuleItemsForContextMenu(parameters))
            {
                MenuHelper.AddModuleMenuItem(contextMenus, item, ContextMenuItem_Clicked);
            }

            if (contextMenus.Count > 0)
            {
                MenuHelper.AddSeparator(contextMenus);
            }
            
            MenuHelper.AddEditCopyMenuItem(contextMenus, this.CopyCommand);
            MenuHelper.AddEditPasteMenuItem(contextMenus, this.PasteCommand);

            ModuleContextMenuItems = contextMenus;
        }

        /// <summary>
        /// Passes the instrument, account, amount and, when a key is selected, the allocation key
        /// id. Holding Shift launches a new module; otherwise the module opens in a new window.
        /// </summary>
        private void ContextMenuItem_Clicked(Object obj)
        {
            ModuleItem moduleItem = obj as ModuleItem;

            if (moduleItem != null)
            {
                ModuleParameters parameters = new ModuleParameters();

                // Copy the parameters.
                parameters.Instruments.Add(this.Instrument);
                if (this.SelectedAllocationKey != null)
                    parameters.AllocationParameters.AllocationKeyId = this.SelectedAllocationKey.Id;
                parameters.Account = this.AccountId;
                parameters.Amount = this.OrderAmount;

                // The launch state depends on whether the Shift key is held.
                LaunchState launchContext = ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ?
                    LaunchState.NewModule :
                    LaunchState.NewWindow;
                ModuleShell.LaunchModule(moduleItem.ModuleName, parameters, launchContext);
            }
        }

        /// <summary>
        /// IsApproved is read after the dialog call, so the answer must be stored on the event args
        /// by then. A declined order ends the busy state, while an approved one stays busy until a
        /// later order callback.
        /// </summary>
        private void OnApproveOrder(object sender, ApproveMultiLegOrderEventArgs approveMultiLegOrderEventArgs)
        {
            ModuleShell.ShowOrderApprovalDialog(approveMultiLegOrderEventArgs);
            if (!approveMultiLegOrderEventArgs.OrderApproval.IsApproved)
            {
                this.IsBusy = false;
            }
        }
        #endregion
    }
}
