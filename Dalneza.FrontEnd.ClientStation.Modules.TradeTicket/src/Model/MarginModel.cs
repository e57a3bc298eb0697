/*
 * Keeps a trade ticket's margin panel in step with the order being edited. It listens to an
 * IMarginProvider's property changes, asks IMarginInfo for margin figures when the order or panel
 * state changes, and turns the returned list into buy and sell changes in initial and maintenance
 * margin, plus net free balance. A request is sent only on the connection's synchronizing thread
 * and only when the tab is selected, the panel is enabled, visible and expanded, the amount is
 * positive and the contract is complete; otherwise _needUpdateMargin records that an update is
 * owed. After each response a one-second timer blocks new requests for five seconds and marks the
 * figures stale once more than five seconds have passed, then stops. Dispose detaches the model
 * from the timer, the margin info and the provider.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Timers;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    /// <summary>
    /// Raises PropertyChanged so a view can bind to its state; most setters notify only when the
    /// value changes, while CanRefresh and IsVisible notify on every assignment.
    /// </summary>
    public class MarginModel : NotifyPropertyChangedBase, IMarginModel
    {
        #region Fields

        private readonly IShell _shell;
        private readonly IEnvironment _environment;

        private IMarginProvider _provider;
        private ITimer _timer;
        private IMarginInfo _marginInfo;
        /// <summary>
        /// Length of the window after a response during which TimerElapsed keeps CanRefresh false;
        /// compared against differences of _environment.TickCount.
        /// </summary>
        private const int MarginUpdateFreezeTimeMSec = 5000;
        /// <summary>
        /// Tick taken when the latest response was read; the freeze window starts here.
        /// </summary>
        private int _marginUpdateFreezeTick;
        /// <summary>
        /// Age, measured from _marginValidTick, beyond which TimerElapsed clears IsMarginInfoValid.
        /// </summary>
        internal const int MarginValidTimeMSec = 5000;
        private int _marginValidTick;
        /// <summary>
        /// True when an update was wanted but could not be sent. UpdateMarginIfNeeded, driven by
        /// price ticks and the timer, retries only while it is true. It starts true so the first
        /// price tick can trigger a request.
        /// </summary>
        private bool _needUpdateMargin = true;
        private bool _canRefresh = true;
        /// <summary>
        /// Prices captured when a request is sent, so that UpdateMarginFields looks up the result
        /// with the same prices the request used.
        /// </summary>
        private double _marginBidPrice;
        private double _marginAskPrice;
        private bool _isVisible = false;
        private bool _isMarginInfoValid;
        private bool _isMarginInfoAvailable;

        private InstrumentData _instrument;
        private Account _account;
        /// <summary>
        /// NaN means no figure is available; ClearMarginFields resets all of these to NaN.
        /// </summary>
        private double _initialMarginChangeBuy = double.NaN;
        private double _initialMarginChangeSell = double.NaN;
        private double _maintenanceMarginChangeBuy = double.NaN;
        private double _maintenanceMarginChangeSell = double.NaN;
        private double _initialNetFreeBalance = double.NaN;
        private string _baseCurrency = string.Empty;
        #endregion //Fields

        #region Constructor and Dispose

        /// <summary>
        /// Production constructor: resolves IMarginInfo from the shell's services and builds a
        /// System.Timers.Timer that ticks every second and raises Elapsed through syncInvoke, so
        /// TimerElapsed runs on that thread.
        /// </summary>
        public MarginModel(
            IMarginProvider provider,
            ISynchronizeInvoke syncInvoke,
            IShell shell)
            : this(
                provider,
                syncInvoke,
                shell,
                ((IServiceProviderExt)shell.Services).GetService<IMarginInfo>(),
                new EnvironmentMonoState(),
                new TimerWithInterface(new Timer {SynchronizingObject = syncInvoke, Interval = 1000}))
        {
        }

        /// <summary>
        /// Takes every collaborator explicitly, so the clock and timer can be replaced; a null in
        /// any argument throws ArgumentNullException.
        /// </summary>
        public MarginModel(
            IMarginProvider provider,
            ISynchronizeInvoke syncInvoke,
            IShell shell,
            IMarginInfo marginInfo,
            IEnvironment environment,
            ITimer timer)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            if (syncInvoke == null)
            {
                throw new ArgumentNullException("syncInvoke");
            }

            if (shell == null)
            {
                throw new ArgumentNullException("shell");
            }

            if (marginInfo == null)
            {
                throw new ArgumentNullException("marginInfo");
            }

            if (environment == null)
            {
                throw new ArgumentNullException("environment");
            }

            if (timer == null)
            {
                throw new ArgumentNullException("timer");
            }

            _shell = shell;
            _provider = provider;
            // Subscribes before Account and Instrument are read, so ProviderPropertyChanged keeps
            // both current from this point on.
            _provider.PropertyChanged += ProviderPropertyChanged;

            _marginInfo = marginInfo;

            _environment = environment;

            Account = _provider.Account;
            // Also computes IsVisible from the provider's settings and state flags, which is why
            // _provider has to be assigned first.
            SetInstrument(_provider.Instrument);


            // The timer is hooked up last; no earlier step in the constructor uses it.
            _timer = timer;
            _timer.Elapsed += TimerElapsed;
        }

        #endregion // Constructor

        #region Properties

        public bool CanRefresh
        {
            // Refresh also requires a positive order amount, so with Amount 0 this returns false
            // even when _canRefresh is true.
            get { return _canRefresh && Amount > 0; }

            private set
            {
                _canRefresh = value;
                OnPropertyChanged("CanRefresh");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }

            private set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public bool IsMarginInfoValid
        {
            get { return _isMarginInfoValid; }

            private set
            {
                if (_isMarginInfoValid != value)
                {
                    _isMarginInfoValid = value;
                    OnPropertyChanged("IsMarginInfoValid");
                }
            }
        }

        public bool IsMarginInfoAvailable
        {
            get { return _isMarginInfoAvailable; }

            private set
            {
                if (_isMarginInfoAvailable != value)
                {
                    _isMarginInfoAvailable = value;
                    OnPropertyChanged("IsMarginInfoAvailable");
                }
            }
        }

        public bool IsCollapsed
        {
            get { return _provider.MarginPanelCollapsed; }

            set
            {
                // If currently collapsed, update on expand.
                bool updateNeededOnPanelExpanded = _provider.MarginPanelCollapsed;
                // Written before UpdateMargin runs, because RequestUpdateMargin checks IsCollapsed
                // and would otherwise still see the panel as collapsed.
                _provider.MarginPanelCollapsed = value;

                if (updateNeededOnPanelExpanded && !value)
                {
                    UpdateMargin();
                }
            }
        }

        public bool MarginPanelEnabledFromSettings
        {
            get { return _provider.MarginPanelEnabledFromSettings; }
            set { _provider.MarginPanelEnabledFromSettings = value; }
        }

        public bool MarginPanelEnabledFromState
        {
            get { return _provider.MarginPanelEnabledFromState; }
        }

        public bool TabIsSelected
        {
            get { return _provider.TabIsSelected; }
        }

        private InstrumentData Instrument
        {
            get { return _instrument; }
        }

        /// <summary>
        /// Public so the owner can push an instrument in. It re-evaluates visibility and notifies,
        /// but does not clear or request margin; the Instrument case in ProviderPropertyChanged
        /// does that.
        /// </summary>
        public void SetInstrument(InstrumentData value)
        {
            _instrument = value;
            SetVisibility();
            OnPropertyChanged("Instrument");
        }

        private Account Account
        {
            get { return _account; }
            set
            {
                _account = value;
                OnPropertyChanged("Account");
            }
        }

        private double Amount
        {
            get { return _provider.Amount; }
        }

        public bool ShowBuyMargin
        {
            get { return _provider.ShowBuyMargin; }
        }

        public bool ShowSellMargin
        {
            get { return _provider.ShowSellMargin; } 
        }

        public bool BasedOnMarketPrice
        {
            get { return _provider.MarginPriceBasedOnMarketPrice; }
        }

        public double InitialMarginChangeBuy
        {
            get { return _initialMarginChangeBuy; }

            set
            {
                // MathHelper.DoublesDiffer guards the notification, so assigning an equal value
                // raises nothing.
                if (MathHelper.DoublesDiffer(_initialMarginChangeBuy, value))
                {
                    _initialMarginChangeBuy = value;
                    OnPropertyChanged("InitialMarginChangeBuy");
                }
            }
        }

        public double InitialMarginChangeSell
        {
            get { return _initialMarginChangeSell; }

            set
            {
                if (MathHelper.DoublesDiffer(_initialMarginChangeSell, value))
                {
                    _initialMarginChangeSell = value;
                    OnPropertyChanged("InitialMarginChangeSell");
                }
            }
        }

        public double MaintenanceMarginChangeBuy
        {
            get { return _maintenanceMarginChangeBuy; }

            set
            {
                if (MathHelper.DoublesDiffer(_maintenanceMarginChangeBuy, value))
                {
                    _maintenanceMarginChangeBuy = value;
                    OnPropertyChanged("MaintenanceMarginChangeBuy");
                }
            }
        }

        public double MaintenanceMarginChangeSell
        {
            get { return _maintenanceMarginChangeSell; }

            set
            {
                if (MathHelper.DoublesDiffer(_maintenanceMarginChangeSell, value))
                {
                    _maintenanceMarginChangeSell = value;
                    OnPropertyChanged("MaintenanceMarginChangeSell");
                }
            }
        }

        public double InitialNetFreeBalance
        {
            get { return _initialNetFreeBalance; }

            set
            {
                if (MathHelper.DoublesDiffer(_initialNetFreeBalance, value))
                {
                    _initialNetFreeBalance = value;
                    OnPropertyChanged("InitialNetFreeBalance");
                }
            }
        }

        public string BaseCurrency
        {
            get { return _baseCurrency; }

            private set
            {
                if (_baseCurrency != value)
                {
                    _baseCurrency = value;
                    OnPropertyChanged("BaseCurrency");
                }
            }
        }

        #endregion //Properties

        #region Handlers

        /// <summary>
        /// Routes provider changes. Instrument and account changes refresh the stored values, then
        /// clear and re-request. Contract and order changes clear and re-request. Price ticks
        /// request only when an update is owed. Display flags are re-raised under this model's own
        /// property names.
        /// </summary>
        private void ProviderPropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
     
            switch (propertyName)
            {
                case "Instrument":
                    SetInstrument(_provider.Instrument);
                    Account = _provider.Account;
                    // Clearing before requesting removes the figures for the old instrument even
                    // when the new request cannot be sent.
                    ClearMarginFields();
                    UpdateMargin();
                    break;
                case "Account":
                    Account = _provider.Account;
                    SetVisibility();
                    ClearMarginFields();
                    UpdateMargin();
                    break;
                case "Amount":
                case "PutCallType":
                case "Strike":
                case "ExpiryDate":
                case "IsLowerBarrierActive":
                case "LowerBarrier":
                case "IsUpperBarrierActive":
                case "UpperBarrier":
                    ClearMarginFields();
                    UpdateMargin();
                    break;
                case "OrderPrice":
                    // Skipped while margin pricing is based on market price; the PriceData case
                    // drives updates in that mode.
                    if (BasedOnMarketPrice)
                    {
                        break;
                    }
                    ClearMarginFields();
                    UpdateMargin();
                    break;
                case "VisualState":
                    SetVisibility();
                    OnPropertyChanged("IsCollapsed");
                    break;
                case "TabIsSelected":
                    // Selecting the tab marks an update as owed, so the next price tick sends a
                    // request; deselecting the tab cancels the pending need.
                    _needUpdateMargin = _provider.TabIsSelected;
                    OnPropertyChanged("TabIsSelected");
                    break;
                case "PriceData":
                case "IsForexOptionInfoValid":
                    // Price ticks arrive often, so they request only after an earlier attempt
                    // could not be sent or after the tab was selected.
                    UpdateMarginIfNeeded();
                    break;
                case "BuySell":
                    ClearMarginFields();
                    UpdateMargin();
                    break;
                case "ShowBuyMargin":
                    OnPropertyChanged("ShowBuyMargin");
                    break;
                case "ShowSellMargin":
                    OnPropertyChanged("ShowSellMargin");
                    break;
               case "OrderType":
                    OnPropertyChanged("BasedOnMarketPrice");
                    break;
          
                // Re-requests without clearing, so the current figures stay shown until the
                // response arrives.
                case "NetPosition":
                    UpdateMargin();
                    break;
            }
        }

        private void UpdateMarginIfNeeded()
        {
            if (_needUpdateMargin)
            {
                UpdateMargin();
            }
        }

        #endregion // Handlers

        #region Methods

        /// <summary>
        /// Request Margin info. Will update fields on response from server.
        /// </summary>
        private void UpdateMargin()
        {
            // While refresh is blocked, by the freeze window or a zero amount, the request is
            // deferred; UpdateMarginIfNeeded sends it later, once CanRefresh is true again.
            if (CanRefresh)
            {
                RequestUpdateMargin();
            }
            else
            {
                _needUpdateMargin = true;
            }
        }

        /// <summary>
        /// Public and callable from any thread: it re-posts itself to the connection's
        /// synchronizing object when needed, and returns at once after Dispose has set _provider to
        /// null.
        /// </summary>
        public void RequestUpdateMargin()
        {
            if (_provider == null)
            {
                return;
            }

            if (IsInvokeRequired())
            {
                _shell.Connection.SynchronizingObject.BeginInvoke(
                    (Action)RequestUpdateMargin, null);
                return;
            }

            // The tab, instrument, panel-state and account checks return without setting
            // _needUpdateMargin, unlike the else branch of the final gate below.
            if (!_provider.TabIsSelected)
            {
                return;
            }

            if (Instrument == null || !_provider.MarginPanelEnabledFromState)
            {
                return;
            }

            if (Account == null)
            {
                return;
            }

            // A missing contract description is replaced by default parameters, which
            // IsContractValid then judges.
            ContractParameters contractParameters = _provider.ContractParameters ?? new ContractParameters();

            _marginBidPrice = _provider.MarginBidPrice;
            // Price validity is tracked only for market-based pricing; with a fixed order price it
            // is Undefined.
            MarginBidPriceValidity = _provider.MarginPriceBasedOnMarketPrice
                ? _provider.BidPriceValidity
                : PriceValidity.Undefined;
            _marginAskPrice = _provider.MarginAskPrice;
            MarginAskPriceValidity = _provider.MarginPriceBasedOnMarketPrice
                ? _provider.AskPriceValidity
                : PriceValidity.Undefined;

            // Every condition must hold. CanRefresh is checked again here because this method is
            // public and can be called without going through UpdateMargin.
            if (IsVisible &&
                !IsCollapsed &&
                CanRefresh &&
                _provider.MarginRequestCurrentlyPossible &&
                _provider.Amount > 0 &&
                IsContractValid(contractParameters))
            {
                // Passes MarginInfoUpdated as the response callback. A true return means the
                // request was accepted, so refresh is blocked and the timer started until
                // TimerElapsed allows refresh again; a false return leaves the state unchanged.
                if (_marginInfo.RefreshMarginInformation(
                    Account.ClientId,
                    Account.AccountId,
                    _provider.Instrument,
                    contractParameters,
                    BuySell,
                    _provider.Amount,
                    _marginBidPrice,
                    _marginAskPrice,
                    MarginInfoUpdated,
                    _provider.OpenClose,
                    BasedOnMarketPrice))
                {
                    CanRefresh = false;
                    _timer.Enabled = true;
                }
            }
            else
            {
                // Marks the update as owed and clears the figures, so the panel shows nothing
                // rather than numbers for a different order.
                _needUpdateMargin = true;
                ClearMarginFields();
            }
        }

        /// <summary>
        /// Resets every figure to NaN and the currency to empty, drops the subscriptions
        /// IMarginInfo holds for this model, and re-enables refresh. It is public and is also used
        /// when a response carries no data.
        /// </summary>
        public void ClearMarginFields()
        {
            IsMarginInfoAvailable = false;
            InitialMarginChangeBuy =
                InitialMarginChangeSell =
                    MaintenanceMarginChangeBuy =
                        MaintenanceMarginChangeSell = double.NaN;
            InitialNetFreeBalance = double.NaN;
            BaseCurrency = string.Empty;
            IsMarginInfoValid = false;
            _marginInfo.UnsubscribeAll(this);
            CanRefresh = true;
        }

        /// <summary>
        /// Response callback: the event data is ignored, and the figures are re-read from
        /// IMarginInfo by UpdateMarginFields, which marshals to the right thread.
        /// </summary>
        private void MarginInfoUpdated(
            object sender,
            MarginInfoEventArgs e)
        {
            UpdateMarginFields();
        }

        /// <summary>
        /// Both sides shown gives Undefined; buy hidden gives Sell whatever ShowSellMargin is; only
        /// buy shown gives Buy.
        /// </summary>
        private BuySellType BuySell
        {
            get
            {
                return (ShowBuyMargin && ShowSellMargin 
                    ? BuySellType.Undefined
                    : (!ShowBuyMargin
                        ? BuySellType.Sell
                        : BuySellType.Buy));
            }
        }

        /// <summary>
        /// Returns false when there is no connection or no synchronizing object, so the callers
        /// then continue on the current thread.
        /// </summary>
        private bool IsInvokeRequired()
        {
            return
                (_shell != null) &&
                (_shell.Connection != null) &&
                (_shell.Connection.SynchronizingObject != null) &&
                (_shell.Connection.SynchronizingObject.InvokeRequired);
        }

        /// <summary>
        /// Set fields from last info received from server.
        /// </summary>
        private void UpdateMarginFields()
        {
            if (_provider == null)
            {
                return;
            }

            if (IsInvokeRequired())
            {
                _shell.Connection.SynchronizingObject.BeginInvoke(
                    (Action)UpdateMarginFields, null);
                return;
            }

            if (Instrument == null)
            {
                return;
            }

            // The freeze and validity windows both start when the figures are read, not when the
            // request was sent.
            _marginUpdateFreezeTick = _environment.TickCount;
            _marginValidTick = _environment.TickCount;

            ContractParameters contractParameters = _provider.ContractParameters ?? new ContractParameters();

            int lastBuyCallRetCode;
            int lastSellCallRetCode;
            string baseCurrency;
            // Queried with the same keys as the request, including the prices stored in
            // _marginBidPrice and _marginAskPrice.
            MarginInfoDataList marginInfoDataList = _marginInfo.GetMarginInfo(
                Account.ClientId,
                Account.AccountId,
                _provider.Instrument,
                contractParameters,
                BuySell,
                _provider.Amount,
                _marginBidPrice,
                _marginAskPrice,
                _provider.OpenClose,
                BasedOnMarketPrice,
                out lastBuyCallRetCode,
                out lastSellCallRetCode,
                out baseCurrency);

            // Rejected when both codes fail, or when every side being shown failed. Example: buy
            // code 0, sell code 5, only sell shown: (true) && (false || true) is true, so the
            // result is rejected with code 5. With both sides shown the buy side succeeds, so the
            // figures are read.
            if ((lastBuyCallRetCode != 0 && lastSellCallRetCode != 0) ||
                ((!ShowBuyMargin || lastBuyCallRetCode != 0) &&
                 (!ShowSellMargin || lastSellCallRetCode != 0)))
            {
                // The buy code is used whenever it is non-zero, even when the sell code is also
                // non-zero.
                int lastCallRetCode =
                    lastBuyCallRetCode != 0
                        ? lastBuyCallRetCode
                        : lastSellCallRetCode;

                bool reasonIsDefined = true;
                // Enum.Parse accepts any numeric string, so an unknown code gives an undefined
                // enum value rather than an exception; IsDefined catches that case and substitutes
                // UnsupportedOrderCharacteristic.
                var rejectReason =
                    (RejectReason)
                        Enum.Parse(
                            typeof(RejectReason),
                            lastCallRetCode.ToString(CultureInfo.InvariantCulture));
                if (!Enum.IsDefined(typeof(RejectReason), rejectReason))
                {
                    reasonIsDefined = false;
                    rejectReason = RejectReason.UnsupportedOrderCharacteristic;
                }

                // A message is shown only for positive codes that map to a named reason; negative
                // codes and substituted reasons only invalidate the figures.
                if (lastCallRetCode > 0 & reasonIsDefined)
                {
                    _provider.OnShellMessage(
                        new ShellMessageEventArgs
                        {
                            Icon = 0x131,
                            Message = _shell.Connection.GetRejectReasonText(rejectReason)
                        });
                }

                IsMarginInfoValid = false;
                IsMarginInfoAvailable = false;
            }
            else
            if (marginInfoDataList != null && marginInfoDataList.Count > 0)
            {
                // Starts the freeze window even when a response arrives without an accepted
                // request from this model.
                if (CanRefresh)
                {
                    CanRefresh = false;
                    _timer.Enabled = true;
                }

                double OldPosBuyInitialMargin = double.NaN;
                double NewPosBuyInitialMargin = double.NaN;
                double NewPosSellInitialMargin = double.NaN;
                double OldPosBuyMaintenanceMargin = double.NaN;
                double NewPosBuyMaintenanceMargin = double.NaN;
                double NewPosSellMaintenanceMargin = double.NaN;
                double NewPosNetFreeBalance = double.NaN;

                // Fields not listed in the switch are skipped; a field missing from the list stays
                // NaN, and that NaN carries into every difference that uses it.
                for (int i = 0; i < marginInfoDataList.Count; i++)
                {
                    MarginInfoData marginInfoData = marginInfoDataList[i];
                    switch (marginInfoData.Field)
                    {
                        case (MarginInfoType.InitialCurrentMarginRequired):
                            OldPosBuyInitialMargin = marginInfoData.Value;
                            break;
                        case (MarginInfoType.InitialBuyImpactMarginRequired):
                            NewPosBuyInitialMargin = marginInfoData.Value;
                            break;
                        case (MarginInfoType.InitialSellmpactMarginRequired):
                            NewPosSellInitialMargin = marginInfoData.Value;
                            break;
                        case (MarginInfoType.MaintenanceCurrentMarginRequired):
                            OldPosBuyMaintenanceMargin = marginInfoData.Value;
                            break;
                        case (MarginInfoType.MaintenanceBuyImpactMarginRequired):
                            NewPosBuyMaintenanceMargin = marginInfoData.Value;
                            break;
                        case (MarginInfoType.MaintenanceSellImpactMarginRequired):
                            NewPosSellMaintenanceMargin = marginInfoData.Value;
                            break;
                        case (MarginInfoType.InitialNetFreeBalance):
                            NewPosNetFreeBalance = marginInfoData.Value;
                            break;
                        default:
                            continue;
                    }
                }

                // Each change is the new-position requirement minus the current-position
                // requirement; for example, current 1000 and buy impact 1500 give 500. Both sell
                // differences subtract the values held in the OldPosBuy variables.
                InitialMarginChangeBuy = NewPosBuyInitialMargin - OldPosBuyInitialMargin;
                InitialMarginChangeSell = NewPosSellInitialMargin - OldPosBuyInitialMargin;
                MaintenanceMarginChangeBuy = NewPosBuyMaintenanceMargin - OldPosBuyMaintenanceMargin;
                MaintenanceMarginChangeSell = NewPosSellMaintenanceMargin - OldPosBuyMaintenanceMargin;
                InitialNetFreeBalance = NewPosNetFreeBalance;
                BaseCurrency = baseCurrency;

                IsMarginInfoAvailable = true; 
                IsMarginInfoValid = true;
                // A successful read satisfies any update that was owed.
                _needUpdateMargin = false;
            }
            else
            {
                ClearMarginFields();
            }
            // The timer is started after every response, including rejections and empty results,
            // so the freeze and staleness checks keep running.
            _timer.Start();
        }

        /// <summary>
        /// Example: a response is read at tick 10000. At 13000 the gap of 3000 is under 5000, so
        /// refresh stays blocked. At 15000 the gap of 5000 is no longer under the limit, so refresh
        /// reopens and any owed update is sent, but 5000 is not over the validity limit. At 16000
        /// the figures become invalid and the timer stops.
        /// </summary>
        private void TimerElapsed(
            object sender,
            EventArgs e)
        {
            if (_environment.TickCount - _marginUpdateFreezeTick < MarginUpdateFreezeTimeMSec)
            {
                if (CanRefresh)
                {
                    CanRefresh = false;
                }
            }
            else
            {
                CanRefresh = true;
                UpdateMarginIfNeeded();
            }

            if ((_environment.TickCount - _marginValidTick) > MarginValidTimeMSec)
            {
                IsMarginInfoValid = false;
            }

            // Stops once requests are allowed and the figures are stale; the next accepted request
            // or response starts the timer again.
            if (CanRefresh && !IsMarginInfoValid)
            {
                _timer.Stop();
            }
        }

        /// <summary>
        /// True only when the instrument is valid and the fields its product type needs are set:
        /// FX options need expiry and cut, plus a barrier for one-touch/no-touch or put/call
        /// and a non-zero strike otherwise; futures need a forward date.
        /// </summary>
        private bool IsContractValid(ContractParameters contractParameters)
        {
            bool valid = false;
            if (_instrument != null && _instrument.IsValid)
            {
                // A flag test, so any type carrying one of the listed option flags enters this
                // branch.
                if ((_instrument.Type &
                     (InstrumentTypes.ForexSpotOTCOptionEU |
                      InstrumentTypes.ForexKnockInOption | InstrumentTypes.ForexKnockOutOption |
                      InstrumentTypes.ForexBinaryOption |
                      InstrumentTypes.ForexOneTouchOption | InstrumentTypes.ForexNoTouchOption)) != 0)
                {
                    valid = contractParameters.ExpiryDate != DateTime.MinValue &&
                            contractParameters.ExpirationCut != ExpirationCut.None;
                    // Exact match: a type carrying other flags besides one-touch or no-touch takes
                    // the put/call and strike branch.
                    if (_instrument.Type == InstrumentTypes.ForexOneTouchOption ||
                        _instrument.Type == InstrumentTypes.ForexNoTouchOption)
                    {
                        // A barrier counts as set only when it is strictly positive; either
                        // barrier is enough.
                        valid = valid && (contractParameters.LowerBarrier > double.Epsilon ||
                                          contractParameters.UpperBarrier > double.Epsilon);
                    }
                    else
                    {
                        // Math.Abs lets a negative strike pass; only a strike within
                        // double.Epsilon of zero fails.
                        valid = valid &&
                                contractParameters.PutCallType != PutCallType.None &&
                                Math.Abs(contractParameters.Strike) > double.Epsilon;
                    }
                }
                else if ((_instrument.Type & InstrumentTypes.ContractFutures) != 0)
                {
                    // Only the date part of ForwardDate is compared with DateTime.MinValue.
                    valid = contractParameters.ForwardDate.Date != DateTime.MinValue;
                }
                else
                {
                    // Any other valid instrument type needs no extra contract fields.
                    valid = true;
                }
            }
            return valid;
        }

        /// <summary>
        /// Requires both the settings flag and the state flag; collapsing is tracked separately and
        /// checked at request time.
        /// </summary>
        private void SetVisibility()
        {
            IsVisible = _provider.MarginPanelEnabledFromSettings &&
                        _provider.MarginPanelEnabledFromState;
        }

        #endregion //Methods

        #region Interface IDisposable

        /// <summary>
        /// Stops and detaches the timer first, then drops the margin-info subscriptions, then
        /// unhooks the provider. Setting _provider to null makes any later marshalled
        /// RequestUpdateMargin or UpdateMarginFields call return at once. The null checks mean a
        /// second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Stop();

                _timer.Elapsed -= TimerElapsed;
                _timer = null;
            }

            if (_marginInfo != null)
            {
                _marginInfo.UnsubscribeAll(this);
                _marginInfo = null;
            }

            if (_provider != null)
            {
                _provider.PropertyChanged -= ProviderPropertyChanged;
                _provider = null;
            }
        }

        #endregion //Interface IDisposable

        /// <summary>
        /// Set only in RequestUpdateMargin; ClearMarginFields does not reset these two values.
        /// </summary>
        public PriceValidity MarginBidPriceValidity { get; private set; }
        public PriceValidity MarginAskPriceValidity { get; private set; }
    }
}
