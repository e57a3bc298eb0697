/*
 * Adapts a forex trade logic object to the trade ticket's interface. Initialize creates the logic
 * through the factory, runs the base initialization, then keeps a typed IForexTradeLogic reference
 * and subscribes to its events. Most members then either forward to that reference or report a
 * capability, and several capabilities depend on the current instrument's type. SetForwardDate and
 * SetTradeSpecificParameters push contract parameters into the logic inside change brackets before
 * the instrument switches, and the latter raises ContractParametersUpdated. Dispose detaches
 * handlers, disposes the logic and clears the reference, so members that read it must only be used
 * between Initialize and Dispose.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{

    #region ForexTradeInterface

    /// <summary>
    /// Class supporting forex.
    /// </summary>
    public class ForexTradeInterface : TradeInterfaceBase, IForexOptionTradeInterface
    {
        #region Private Members

        /// <summary>
        /// Typed view of the same object as the base TradeLogic. Initialize sets it and Dispose
        /// sets it to null, and nearly every member below dereferences it without a null check.
        /// </summary>
        private IForexTradeLogic _typedTradeLogic;

        #endregion

        #region Constructor Destructor

        public ForexTradeInterface() { }

        #endregion

        #region IDirectTrade Members

        /// <summary>
        /// Iinitializes the object with the required parameters.
        /// </summary>
        /// <param name="tradeLogicFactory">The factory that creates the trade logic.</param>
        /// <param name="tradeInterfaceType">The type of trade interface.</param>
        /// <param name="shell">The shell.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="synchronize">The synchronize invoke.</param>
        public override void Initialize(ITradeLogicFactory tradeLogicFactory, TradeInterfaceType tradeInterfaceType, IShell shell, IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronize)
        {
            // The arguments are validated before anything is created; tradeInterfaceType is passed
            // on to the base unchecked.
            if (shell == null)
                throw new ArgumentNullException("shell");
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            if (synchronize == null)
                throw new ArgumentNullException("synchronize");
            if (tradeLogicFactory == null)
                throw new ArgumentNullException("tradeLogicFactory");

            // TradeLogic is assigned before base.Initialize runs, so the forex logic is already in
            // place when the base initialization executes.
            TradeLogic = tradeLogicFactory.CreateForexTradeLogic(serviceProvider, synchronize);

            base.Initialize(tradeLogicFactory, tradeInterfaceType, shell, serviceProvider, synchronize);

            // If the factory returned null or an object that is not IForexTradeLogic, this throws
            // ArgumentException, even though base.Initialize has already completed with that
            // TradeLogic.
            IForexTradeLogic typedTradeLogic = TradeLogic as IForexTradeLogic;
            if (typedTradeLogic == null)
                throw new ArgumentException("TradeLogic is null or unexpected type");
            _typedTradeLogic = typedTradeLogic;

            // The TradeObject handlers are attached only when a TradeObject exists; the handlers on
            // the trade logic itself are always attached.
            if (_typedTradeLogic.TradeObject != null)
            {
                _typedTradeLogic.TradeObject.TradeExecuted += TradeObjectTradeExecuted;
                _typedTradeLogic.TradeObject.OrderCanceled += TradeObjectOrderCanceled;
                _typedTradeLogic.TradeObject.OrderPlaced += TradeObjectOrderPlaced;
            }
            _typedTradeLogic.TradeDataUpdated += TradeLogicTradeDataUpdated;
            _typedTradeLogic.TradeStateUpdated += TradeLogicTradeStateUpdated;
            _typedTradeLogic.PropertyChanged += TradeLogicOnPropertyChanged;
            _typedTradeLogic.ApproveOrderTrade += TradeLogicApproveOrderTrade;
            _typedTradeLogic.ShowPreTradeDisclaimer += TradeLogicShowPreTradeDisclaimer;
            _typedTradeLogic.TradeFeedUpdate += TradeLogicTradeFeedUpdate;
            _typedTradeLogic.UserMessage += TradeLogicUserMessage;
            _typedTradeLogic.ValidationResultChanged += TradeLogicValidationResultChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Masks the instrument's relation types for the current TradeSubType with OCO and IfDone.
        /// For example, an instrument reporting only IfDone gives a nonzero result and returns
        /// true, while one reporting neither gives None and returns false. No instrument also
        /// returns false.
        /// </summary>
        public override bool SupportsExternalRelatedOrdersModule
        {
            get 
            {
                return Instrument != null
                    && (Instrument.GetOrderRelationTypes(TradeSubType) & (OrderRelationTypes.Oco | OrderRelationTypes.IfDone)) != OrderRelationTypes.None; 
            }
        }

        /// <summary>
        /// Launching follows exactly the same test as support, so the two can never disagree.
        /// </summary>
        public override bool CanLaunchExternalRelatedOrders 
        {
            get 
            {
                return SupportsExternalRelatedOrdersModule;
            }
        }

        /// <summary>
        /// Requires an instrument that is neither a stock CFD nor a bond CFD, and also requires the
        /// logic to be in Normal trade mode; any other mode hides the value date.
        /// </summary>
        public override bool SupportsValueDate
        {
            get
            {
                return Instrument != null
                    && Instrument.Type != InstrumentTypes.StockCfd
                    && Instrument.Type != InstrumentTypes.BondCfd
                    && _typedTradeLogic.TradeMode == TradeMode.Normal; 

            }
        }

        public override bool SupportsSingleSpotCost
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Costs count as supported only while the logic's Cost is strictly positive; a zero cost
        /// hides them.
        /// </summary>
        public override bool SupportsCosts
        {
            get 
            { 
                return (_typedTradeLogic.Cost > 0); 
            }
        }

        /// <summary>
        /// Buy, sell and if-filled costs all return the same single Cost value from the logic.
        /// </summary>
        public override double CostBuy
        {
            get 
            { 
                return _typedTradeLogic.Cost; 
            }
        }

        public override double CostSell
        {
            get 
            { 
                return _typedTradeLogic.Cost; 
            }
        }

        public override double CostIfFilled
        {
            get 
            { 
                return _typedTradeLogic.Cost; 
            }
        }

        public override DateTime ValueDate
        {
            get
            {
                return _typedTradeLogic.ValueDate;
            }
        }

        public override bool SupportsDayHighBid
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsDayLowAsk
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Percent change is offered only for FX spot instruments, not for forwards or CFDs.
        /// </summary>
        public override bool SupportsPercentChange
        {
            get
            {
                return Instrument != null && Instrument.Type == InstrumentTypes.FxSpot;
            }
        }

        /// <summary>
        /// Swap and spot bid/ask are shown only for a forward summary, which means an FX forwards
        /// instrument is set on the logic.
        /// </summary>
        public override bool SupportsSwapBidAsk
        {
            get
            {
                return IsForwardSummary();
            }
        }


        public override bool SupportsSpotBidAsk
        {
            get
            {
                return IsForwardSummary();
            }
        }

        /// <summary>
        /// The ask price is visible only when a quick buy is currently allowed; PriceBidVisible
        /// mirrors this for a quick sell.
        /// </summary>
        public override bool PriceAskVisible
        {
            get
            {
                return _typedTradeLogic.CanQuickTrade(BuySellType.Buy);
            }
        }

        public override bool PriceBidVisible
        {
            get
            {
                return _typedTradeLogic.CanQuickTrade(BuySellType.Sell);
            }
        }

        /// <summary>
        /// Controlled by the user's shell setting rather than by the instrument.
        /// </summary>
        public override bool SupportsSpreadLabel
        {
            get
            {
                return Shell.Settings.ShowForexSpread;
            }
        }

        public override double SpotAsk
        {
            get
            {
                return _typedTradeLogic.SpotAsk;
            }
        }

        public override double SpotBid
        {
            get
            {
                return _typedTradeLogic.SpotBid;
            }
        }

        public override double SwapAsk
        {
            get
            {
                return _typedTradeLogic.SwapAsk;
            }
        }

        public override double SwapBid
        {
            get
            {
                return _typedTradeLogic.SwapBid;
            }
        }

        public override bool SupportsForwards
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Only checks that the logic has an instrument; the forward date itself is not examined
        /// here.
        /// </summary>
        public override bool IsForwardDateValidForInstrument()
        {
            return _typedTradeLogic.Instrument != null;
        }

        public override ForwardDate[] SupportedForwardDates
        {
            get
            {
                return _typedTradeLogic.SupportedForwardDates;
            }
        }

        public override DateTime SpotValueDate
        {
            get
            {
                return _typedTradeLogic.SpotValueDate;
            }
        }

        public override DateTime MinForwardDate
        {
            get
            {
                return _typedTradeLogic.MinForwardDate;
            }
        }

        /// <summary>
        /// For anything other than an FX forwards instrument this returns ForwardDate.Empty,
        /// whatever date the logic is holding.
        /// </summary>
        public override ForwardDate ForwardDate
        {
            get
            {
                if (!IsForwardSummary())
                    return ForwardDate.Empty;
                return _typedTradeLogic.ForwardDate;
            }
        }

        #region Barriers Properties

        /// <summary>
        /// The barrier properties pass values straight to the logic in both directions; no range or
        /// validity check is done at this level.
        /// </summary>
        public double UpperBarrier
        {
            get
            {
                return _typedTradeLogic.UpperBarrier;
            }
            set
            {
                _typedTradeLogic.UpperBarrier = value;
            }
        }

        public double LowerBarrier
        {
            get
            {
                return _typedTradeLogic.LowerBarrier;
            }
            set
            {
                _typedTradeLogic.LowerBarrier = value;
            }
        }

        public bool IsUpperBarrierActive
        {
            get
            {
                return _typedTradeLogic.IsUpperBarrierActive;
            }
            set
            {
                _typedTradeLogic.IsUpperBarrierActive = value;
            }
        }

        public bool IsLowerBarrierActive
        {
            get
            {
                return _typedTradeLogic.IsLowerBarrierActive;
            }
            set
            {
                _typedTradeLogic.IsLowerBarrierActive = value;
            }
        }

        #endregion

        #region IFOIfE Members

        /// <summary>
        /// Expiry values are forwarded; MinExpiryDate and DefaultExpiryDate are read-only and come
        /// from the logic.
        /// </summary>
        public DateTime ExpiryDate
        {
            get { return _typedTradeLogic.ExpiryDate; }
            set { _typedTradeLogic.ExpiryDate = value; }
        }

        public DateTime MinExpiryDate
        {
            get { return _typedTradeLogic.MinExpiryDate; }
        }

        public DateTime DefaultExpiryDate
        {
            get { return _typedTradeLogic.DefaultExpiryDate; }
        }

        public ExpirationCut ExpirationCut
        {
            get { return _typedTradeLogic.ExpirationCut; }
            set { _typedTradeLogic.ExpirationCut = value; }
        }

        #endregion

        #region IForexOptionTradeInterface Members

        /// <summary>
        /// Option fields are direct pass-throughs, so the logic decides how to react to each set.
        /// </summary>
        public double Strike
        {
            get { return _typedTradeLogic.Strike; }
            set { _typedTradeLogic.Strike = value; }
        }

        /// <summary>
        /// Same source as CostBuy, CostSell and CostIfFilled.
        /// </summary>
        public double Cost
        {
            get { return _typedTradeLogic.Cost; }
        }

        public double OptionContractSize
        {
            get { return _typedTradeLogic.OptionContractSize; }
        }

        public bool CashSettled
        {
            get { return _typedTradeLogic.CashSettled; }
            set { _typedTradeLogic.CashSettled = value; }
        }

        public PutCallType PutCall
        {
            get { return _typedTradeLogic.PutCallType; }
            set { _typedTradeLogic.PutCallType = value; }
        }

        public IForexOptionInfo ForexOptionInfo
        {
            get { return _typedTradeLogic.ForexOptionInfo; }
        }

        public bool IsForexOptionInfoValid
        {
            get { return _typedTradeLogic.IsForexOptionInfoValid; }
        }

        #endregion

        public override bool SupportsAllocation
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsMargin
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region IAssetTypeInterface Members

        public override ContractParameters GetContractParameters()
        {
            return _typedTradeLogic.GetContractParameters();
        }

        /// <summary>
        /// The result is whatever the logic's quick trade request returns.
        /// </summary>
        public override bool RequestTrade(BuySellType type)
        {
            return _typedTradeLogic.RequestQuickTrade(type);
        }

        /// <summary>
        /// With no TradeObject the cancel request is dropped silently; otherwise it is forwarded
        /// with the flag set to true.
        /// </summary>
        public override void RequestCancelOrder(string account, int orderId)
        {
            if (_typedTradeLogic.TradeObject != null)
                _typedTradeLogic.TradeObject.RequestCancelOrder(account, orderId, true);
        }

        /// <summary>
        /// A null cache returns null and leaves OrderTradeLogic unchanged. Otherwise the new order
        /// logic shares this instance's forex logic and is both stored and returned.
        /// </summary>
        public override IOrderTradeLogic CreateOrderTradeLogic(IPositionsAndOrdersCache cache)
        {
            if (cache == null)
                return null;

            return OrderTradeLogic = new ForexOrderTradeLogic(ServiceProvider, cache, _typedTradeLogic);
        }

        /// <summary>
        /// Picks FxForwards only when a forward date type is defined and the instrument can be
        /// traded as forwards; otherwise FxSpot. For example, ForwardDateType.Undefined yields spot
        /// even for a forwards-capable instrument. The lookup uses the instrument's Uic with the
        /// chosen type.
        /// </summary>
        public override InstrumentData GetInstrumentTradeableAsForwardIfPossible(InstrumentData instrument, ForwardDateType forwardDateType)
        {
            InstrumentTypes instrumentType;
            if (forwardDateType != ForwardDateType.Undefined && instrument.IsTradableAs(InstrumentTypes.FxForwards))
                instrumentType = InstrumentTypes.FxForwards;
            else
                instrumentType = InstrumentTypes.FxSpot;

            return Shell.Instruments.GetInstrument(instrument.Uic, instrumentType);
        }

        public override void SetForwardDate(InstrumentData instrument, ForwardDate forwardDate)
        {
            // Initialized to NoInstrument so the catch block has a defined value to restore even
            // if reading the current instrument fails.
            InstrumentData iPrev = InstrumentData.NoInstrument;
            try
            {
                iPrev = _typedTradeLogic.Instrument;
                // BeginInit and EndInit bracket the whole update, and EndInit sits in finally so
                // it also runs after a failure.
                _typedTradeLogic.BeginInit();
                // The contract parameters are applied before the instrument is set, so they are
                // already in place when the instrument change triggers its work.
                SetTradeSpecificParameters(new ContractParameters(forwardDate));
                _typedTradeLogic.Instrument = instrument;  // may launch calcs, errors, request market data, etc
            }
            catch (Exception)
            {
                // The exception is swallowed after the previous instrument is restored, so callers
                // receive no indication that the switch failed.
                _typedTradeLogic.Instrument = iPrev;
            }
            finally
            {
                _typedTradeLogic.EndInit();
            }
        }

        /// <summary>
        /// Null or the shared static default instance, as compared with ==, leaves the logic
        /// untouched and raises no event.
        /// </summary>
        public void SetTradeSpecificParameters(ContractParameters contractParams)
        {
            // should be called before changing the instrument so parameters can be ready for it
            if (contractParams == null || contractParams == s_defaultContractParameters)
                return;

            // BeginChanges and EndChanges group all of the assignments below into one batch on the
            // logic.
            _typedTradeLogic.BeginChanges();

            // A forward date is applied only when it is undefined or valid; a defined but invalid
            // date keeps the logic's current one.
            if (contractParams.ForwardDate.Type == ForwardDateType.Undefined || contractParams.ForwardDate.IsValid)
                _typedTradeLogic.ForwardDate = contractParams.ForwardDate;

            double lowerBarrier = contractParams.LowerBarrier;
            double upperBarrier = contractParams.UpperBarrier;

            // If the lower barrier is invalid, the upper value moves down into the lower slot and
            // the upper becomes 0. For example, lower invalid and upper 1.25 gives lower 1.25 and
            // upper 0.
            if (ForexTradeLogic.IsInvalidBarrier(lowerBarrier))
            {
                lowerBarrier = upperBarrier;
                upperBarrier = 0;
            }

            _typedTradeLogic.LowerBarrier = lowerBarrier;
            _typedTradeLogic.UpperBarrier = upperBarrier;

            // The remaining option fields are copied unconditionally, including their default
            // values.
            _typedTradeLogic.Strike = contractParams.Strike;

            _typedTradeLogic.ExpiryDate = contractParams.ExpiryDate;
            _typedTradeLogic.PutCallType = contractParams.PutCallType;
            _typedTradeLogic.ExpirationCut = contractParams.ExpirationCut;
            _typedTradeLogic.CashSettled = contractParams.CashSettled;

            _typedTradeLogic.EndChanges();

            // Raised after EndChanges with the same parameter object that was passed in.
            ContractParametersUpdated.SafeInvoke(this, new EventArgs<ContractParameters>(contractParams));
        }

        #endregion

        #region IForexOptionTradeInterface Members
        /// <summary>
        /// Notification that ContractParameters were updated.
        /// </summary>
        public event EventHandler<EventArgs<ContractParameters>> ContractParametersUpdated;
        #endregion
        /// <summary>
        /// Short-circuit evaluation ensures Instrument.Type is read only after the instrument is
        /// known to be non-null.
        /// </summary>
        private bool IsForwardSummary()
        {
            return IsForwardDateValidForInstrument() && _typedTradeLogic.Instrument.Type == InstrumentTypes.FxForwards;
        }

        #region IDisposable Members

        /// <summary>
        /// The base is disposed first. The null check makes a repeated Dispose skip this block,
        /// because the reference is cleared at its end.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (_typedTradeLogic != null)
            {
                if (_typedTradeLogic.TradeObject != null)
                {
                    _typedTradeLogic.TradeObject.OrderCanceled -= TradeObjectOrderCanceled;
                    _typedTradeLogic.TradeObject.OrderPlaced -= TradeObjectOrderPlaced;
                }
                _typedTradeLogic.TradeDataUpdated -= TradeLogicTradeDataUpdated;
                _typedTradeLogic.TradeStateUpdated -= TradeLogicTradeStateUpdated;
                _typedTradeLogic.PropertyChanged -= TradeLogicOnPropertyChanged;
                _typedTradeLogic.ApproveOrderTrade -= TradeLogicApproveOrderTrade;
                _typedTradeLogic.ShowPreTradeDisclaimer -= TradeLogicShowPreTradeDisclaimer;
                _typedTradeLogic.TradeFeedUpdate -= TradeLogicTradeFeedUpdate;
                _typedTradeLogic.UserMessage -= TradeLogicUserMessage;
                _typedTradeLogic.ValidationResultChanged -= TradeLogicValidationResultChanged;

                _typedTradeLogic.Dispose();
                _typedTradeLogic = null;
            }
        }

        #endregion

        #region IMarketDepthAble Members

        /// <summary>
        /// Market depth is offered only for FX spot instruments.
        /// </summary>
        public override bool SupportsMarketDepth
        {
            get
            {
                return Instrument != null && Instrument.Type == InstrumentTypes.FxSpot;
            }
        }

        #endregion

        #region Static Members

        /// <summary>
        /// Single shared instance that SetTradeSpecificParameters treats as "no parameters
        /// supplied".
        /// </summary>
        private static readonly ContractParameters s_defaultContractParameters = new ContractParameters();

        #endregion
    }

    #endregion
}
