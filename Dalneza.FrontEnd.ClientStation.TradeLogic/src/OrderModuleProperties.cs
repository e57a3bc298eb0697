/*
 * Holds the values an order form opens with: the account, the instrument, an order id, the order
 * mode and three OrderProperties for the primary, related limit and related stop orders.
 * DoImportParameters fills them from ModuleParameters, DoExportModuleState and DoImportModuleState
 * persist only the account and instrument, and DoResetParameters returns everything to its
 * defaults. The import and reset methods write the backing fields directly, so they bypass the
 * SetAndNotify calls that the public setters of OrderMode, AccountId and Instrument go through.
 * DoAreEqual decides whether two property sets describe the same order.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Properties of the order modules: the account, instrument and order the form opens with, its
    /// order mode, and the values for the primary order and its related limit and stop orders,
    /// taken from the module parameters.
    /// </summary>
    public class OrderModuleProperties : ModulePropertiesBase, IOrderModuleProperties
    {
        /// <summary>
        /// The three OrderProperties references are readonly and created once; reset and import
        /// change these objects in place, so a caller holding OrderPrimary, OrderRelatedLimit or
        /// OrderRelatedStop keeps seeing the current values.
        /// </summary>
        private readonly OrderProperties _orderPrimary = new OrderProperties();
        private readonly OrderProperties _orderRelatedLimit = new OrderProperties();
        private readonly OrderProperties _orderRelatedStop = new OrderProperties();
        /// <summary>
        /// Fixed at construction; it filters instruments both when importing parameters and when
        /// restoring persisted state.
        /// </summary>
        private readonly InstrumentTypes _supportedInstrumentTypes;
        private OrderTradeLogicMode _orderMode;
        private string _accountId;
        private InstrumentData _instrument;

        public OrderModuleProperties(IModule module, InstrumentTypes supportedInstrumentTypes)
            : base(module)
        {
            _supportedInstrumentTypes = supportedInstrumentTypes;
        }

        public OrderTradeLogicMode OrderMode
        {
            get { return _orderMode; }
            // Only assignments through this property go through SetAndNotify; DoImportParameters
            // and DoResetParameters assign _orderMode directly.
            set { SetAndNotify(ref _orderMode, value); }
        }

        public string AccountId
        {
            get { return _accountId; }
            set { SetAndNotify(ref _accountId, value); }
        }

        public virtual InstrumentData Instrument
        {
            get { return _instrument; }
            set { SetAndNotify(ref _instrument, value); }
        }

        public int OrderId { get; set; }
        public int RelatedOrderId { get; set; }
        public int RelatedSecondOrderId { get; set; }
        /// <summary>
        /// Only DoImportParameters and DoResetParameters change it.
        /// </summary>
        public bool CopyTradingModeRequested { get; private set; }

        public OrderProperties OrderPrimary
        {
            get { return _orderPrimary; }
        }

        public OrderProperties OrderRelatedLimit
        {
            get { return _orderRelatedLimit; }
        }

        public OrderProperties OrderRelatedStop
        {
            get { return _orderRelatedStop; }
        }

        /// <summary>
        /// Takes the first instrument of the supported types the parameters name.
        /// </summary>
        protected virtual void DoImportInstrument(ModuleParameters parameters)
        {
            InstrumentDataList instruments;
            // When the call returns false, _instrument keeps whatever it held before; on success
            // the first entry of the list is taken.
            if (UIHelper.GetInstrumentsFromModuleParameters(parameters, _supportedInstrumentTypes, InstrumentOptions.None, 1, out instruments))
            {
                _instrument = instruments[0];
            }
        }

        protected override void DoExportModuleState(IPersistedDataSetter data)
        {
            data.SetValue("Account", AccountId);
            // A null instrument writes no "Instrument" value, so a later import reads
            // InstrumentPersistData.Empty instead.
            if (Instrument != null)
            {
                data.SetValue("Instrument", Instrument.GetPersistData());
            }
        }

        protected override void DoImportModuleState(IPersistedDataGetter data)
        {
            // The current _accountId is the default, so a missing "Account" value leaves the
            // account unchanged.
            _accountId = data.GetValue("Account", _accountId);
            InstrumentPersistData persistData = data.GetValue("Instrument", InstrumentPersistData.Empty);
            InstrumentData instrument = ((IShell)ModulePlugIn.Shell).Instruments.GetInstrument(persistData, _supportedInstrumentTypes, InstrumentOptions.None);
            // An instrument that is not valid, such as one outside the supported types, leaves
            // _instrument as it was.
            if (instrument.IsValid)
            {
                _instrument = instrument;
            }
        }

        /// <summary>
        /// An order id opens that order, as an OCO pair when the Mode parameter says so and with its
        /// if-done orders otherwise; a position id opens the position's stop loss and take profit;
        /// a new order gets if-done orders when a take profit or stop loss is asked for.
        /// </summary>
        protected override void DoImportParameters(ModuleParameters parameters)
        {
            // Throughout, a value is only copied when its Is...Valid flag is set; anything else
            // keeps the value from the last reset or import.
            if (parameters.IsAccountValid)
                _accountId = parameters.Account;
            DoImportInstrument(parameters);
            if (parameters.IsOrderIdValid)
                OrderId = parameters.OrderId;
            CopyTradingModeRequested = parameters.CopyTradingModeRequested;

            // The order of tests sets precedence: OCO beats take profit, stop loss and order id,
            // which beat a position id. With OcoOrderActive and IsPositionIdValid both true the
            // mode is Oco. If no test matches, _orderMode is left unchanged, which is Primary
            // after a reset.
            if (parameters.OcoOrderActive)
                _orderMode = OrderTradeLogicMode.Oco;
            else if (parameters.TakeProfitOrderActive || parameters.StopLossOrderActive || parameters.IsOrderIdValid)
                _orderMode = OrderTradeLogicMode.IfDoneOco;
            else if (parameters.IsPositionIdValid)
                _orderMode = OrderTradeLogicMode.StopLossTakeProfitOnly;

            if (parameters.IsBuySellValid)
                _orderPrimary.BuySell = parameters.BuySell;
            if (parameters.IsOpenCloseValid)
                _orderPrimary.OpenClose = parameters.OpenClose;
            if (parameters.IsOrderTypeValid)
                _orderPrimary.OrderType = parameters.OrderType;
            if (parameters.IsOrderPriceValid)
                _orderPrimary.Price = parameters.OrderPrice;
            // The expiry date is passed along with the duration whenever the duration is valid; it
            // has no validity check of its own here.
            if (parameters.IsOrderDurationValid)
                _orderPrimary.OrderDuration = new OrderDuration(parameters.OrderDuration, parameters.OrderExpiryDate);
            if (parameters.IsStopLimitPriceValid)
                _orderPrimary.StopLimitPrice = parameters.StopLimitPrice;
            if (parameters.IsTrailingStopPriceChangeThresholdValid)
                _orderPrimary.TrailingStopPriceChangeThreshold = parameters.TrailingStopPriceChangeThreshold;
            if (parameters.IsTrailingStopPriceDifferenceValid)
                _orderPrimary.TrailingStopPriceDistance = parameters.TrailingStopPriceDifference;
            // Amount value and its format are copied together or not at all.
            if (parameters.AreAmountValueParametersValid)
            {
                _orderPrimary.AmountValue = parameters.AmountValue;
                _orderPrimary.AmountValueFormat = parameters.AmountValueFormat;
            }

            // Active is assigned unconditionally, unlike the prices, so a false flag clears an
            // earlier true.
            _orderRelatedLimit.Active = parameters.TakeProfitOrderActive;
            if (parameters.IsTakeProfitOrderPriceValid)
                _orderRelatedLimit.Price = parameters.TakeProfitOrderPrice;

            _orderRelatedStop.Active = parameters.StopLossOrderActive;
            if (parameters.IsStopLossOrderPriceValid)
                _orderRelatedStop.Price = parameters.StopLossOrderPrice;
            if (parameters.IsStopLossOrderTypeValid)
                _orderRelatedStop.OrderType = parameters.StopLossOrderType;
            if (parameters.IsStopLossStopLimitValid)
                _orderRelatedStop.StopLimitPrice = parameters.StopLossStopLimit;
            if (parameters.IsStopLossTrailingStopPriceChangeThresholdValid)
                _orderRelatedStop.TrailingStopPriceChangeThreshold = parameters.StopLossTrailingStopPriceChangeThreshold;
            if (parameters.IsStopLossTrailingStopPriceDistanceValid)
                _orderRelatedStop.TrailingStopPriceDistance = parameters.StopLossTrailingStopPriceDistance;
        }

        /// <summary>
        /// Returns every field to its starting value; the OrderProperties objects are reset in
        /// place rather than replaced.
        /// </summary>
        protected override void DoResetParameters()
        {
            _orderMode = OrderTradeLogicMode.Primary;
            _accountId = string.Empty;
            _instrument = null;
            OrderId = 0;
            RelatedOrderId = 0;
            RelatedSecondOrderId = 0;
            CopyTradingModeRequested = false;
            _orderPrimary.Reset();
            _orderRelatedLimit.Reset();
            _orderRelatedStop.Reset();
        }

        /// <summary>
        /// The same order of the same instrument; the account counts only when the other side
        /// names one.
        /// </summary>
        protected override bool DoAreEqual(ModulePropertiesBase properties)
        {
            var props = properties as OrderModuleProperties;
            // Order id and instrument must both match. The account is compared only when the other
            // side has one, so the test is not symmetric: if this side has account "A" and the
            // other has an empty account, this call returns true, while the reverse call compares
            // "A" with the empty string.
            bool result = props != null && props.OrderId == OrderId && props.Instrument == Instrument;
            if (result && !string.IsNullOrEmpty(props.AccountId))
                result = StringHelper.AreEqual(props.AccountId, AccountId);
            return result;
        }
    }
}
