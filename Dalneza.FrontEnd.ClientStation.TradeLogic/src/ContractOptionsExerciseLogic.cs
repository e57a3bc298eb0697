/*
 * Drives an option exercise screen: it holds the chosen account, option instrument, amount and
 * position, keeps the underlying price, netting and option trade subscriptions in step with them,
 * checks whether an exercise may be sent, and sends it. Every setter funnels through the
 * overridden OnPropertyChanged. For account, amount or instrument changes it rebuilds the
 * underlying price subscription and the option trade instrument, and for a wider set of properties
 * it reruns validation before listeners are notified. Net position, net orders, the underlying
 * last value, price types and estimated cost arrive asynchronously through event handlers that
 * store them and raise property changes, so validation follows them too. RequestExercise can route
 * through the ApproveExercise event and a nested approval helper before DoRequestExercise sets the
 * pending flag, which the accepted or rejected callbacks clear.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Main logical class for contract options exercise
    /// </summary>
    public class ContractOptionsExerciseLogic : NotifyPropertyChangedBase, IDisposable, IValidator, IProvideNetPosition
    {
        #region Private members

        /// <summary>
        /// Property names whose change means OnPropertyChanged must rebuild the underlying price
        /// subscription and the option trade instrument; names are matched exactly through
        /// List.Contains.
        /// </summary>
        private static readonly List<string> PropertiesThatTriggerSubscriptionUpdate =
            new List<string>
            {
                AccountPropertyName,
                AmountPropertyName,
                InstrumentPropertyName
            };

        /// <summary>
        /// Property names whose change reruns Validate in OnPropertyChanged. It holds the three
        /// subscription names plus the asynchronous inputs (netting, underlying price, price type),
        /// trading availability and the position id, so validation follows both user edits and
        /// market updates.
        /// </summary>
        private static readonly List<string> PropertiesThatTriggerValidation =
            new List<string>
            {
                AccountPropertyName,
                AmountPropertyName,
                InstrumentPropertyName,
                IsTradingEnabledPropertyName,
                ExercisePositionIdPropertyName,
                NetOrdersPropertyName,
                NetPositionPropertyName,
                UnderlyingLastValuePropertyName,
                PriceTypePropertyName
            };

        /// <summary>
        /// Flag mask of option instrument types. An instrument is handed to the option trade only
        /// when its Type shares at least one bit with this mask, and the mask also picks the
        /// fallback maximum amount.
        /// </summary>
        private const InstrumentTypes OptionContractTypes = InstrumentTypes.ContractOptionsAll;

        private string _account;
        private double _amount;
        private InstrumentData _instrument;
        private InstrumentData _underlyingInstrument;
        /// <summary>
        /// True only while OnPropertyChanged has handed an option instrument to the option trade;
        /// cleared when the instrument is unusable or the option trade reports it invalid.
        /// CanValidate requires it.
        /// </summary>
        private bool _validInstrumentSet;
        /// <summary>
        /// Position closed by a full exercise; a partial exercise uses Amount instead.
        /// </summary>
        private int _exercisePositionId;

        private readonly IServiceProviderExt _serviceProvider;
        private readonly IConnection _connection;
        private INetPositionAlerter _netPositionAlerter;
        private INetOrdersAlerter _netOrdersAlerter;
        private IOptionTrade _optionTrade;
        /// <summary>
        /// True between a successful send and the accepted or rejected callback.
        /// </summary>
        private bool _isExercisePending;
        private bool _isTradingEnabled;

        private readonly ContractOptionTradeValidator _validator = new ContractOptionTradeValidator();
        private IValidationResult _validationResult = Dalneza.FrontEnd.ClientStation.ValidationResult.Empty;
        /// <summary>
        /// Holds a single underlying instrument subscription; its PriceChanged event feeds
        /// UnderlyingLastValue.
        /// </summary>
        private readonly SingleInstrumentSubscriptionList _underlyingSubscriptionList = new SingleInstrumentSubscriptionList();
        private PriceManager<InstrumentPriceSubscriptionModelItem> _priceManager;
        /// <summary>
        /// Latest price quality per side reported by the option trade, read by trade data
        /// validation, profit/loss availability, CanExercise and cost of exercise handling.
        /// </summary>
        private PriceType _priceTypeAsk;
        private PriceType _priceTypeBid;
        /// <summary>
        /// Account resolved lazily from the account string; reset to null on account change or on
        /// an accounts update so the next read resolves it again.
        /// </summary>
        private Account _accountObject;
        private IClientInformation _clientInformation;

        #endregion

        #region Construction and destruction

        /// <summary>
        /// Resolves the connection and option trade from the service provider and subscribes to the
        /// option trade callbacks. It then creates both netting alerters with their change and
        /// error handlers, and hooks the underlying price feed before handing that list to a price
        /// manager.
        /// </summary>
        public ContractOptionsExerciseLogic(IServiceProviderExt serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _connection = _serviceProvider.GetService<IConnection>();
            _optionTrade = _serviceProvider.GetService<IOptionTrade>();
            _optionTrade.RequestExerciseAccepted += OptionTradeRequestExerciseAccepted;
            _optionTrade.RequestExerciseRejected += OptionTradeRequestExerciseRejected;
            _optionTrade.InvalidInstrument += OptionTradeInvalidInstrument;
            _optionTrade.OrderPriceUpdate += OptionTradeOrderPriceUpdate;

            _netPositionAlerter = new NetPositionAlerter(_serviceProvider, true);
            _netPositionAlerter.SomethingChanged += NetPositionAlerterSomethingChanged;
            _netPositionAlerter.UserError += NetAlerterUserError;

            _netOrdersAlerter = new NetOrdersAlerter(_serviceProvider, true);
            _netOrdersAlerter.SomethingChanged += NetOrdersAlerterSomethingChanged;
            _netOrdersAlerter.UserError += NetAlerterUserError;

            _underlyingSubscriptionList.PriceChanged += UnderlyingSubscriptionListPriceChanged;
            _priceManager = new PriceManager<InstrumentPriceSubscriptionModelItem>(_underlyingSubscriptionList, _serviceProvider);

            // NaN marks these values as not yet known, so CanValidate and CanCalculateProfitLoss
            // stay false until the first real values arrive.
            UnderlyingLastValue = Double.NaN;
            CostOfExercise = Double.NaN;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When disposing, it detaches the change handlers and disposes the option trade, both
        /// alerters and the price manager, setting each field to null so a second call finds
        /// nothing left to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_optionTrade != null)
                {
                    _optionTrade.RequestExerciseAccepted -= OptionTradeRequestExerciseAccepted;
                    _optionTrade.RequestExerciseRejected -= OptionTradeRequestExerciseRejected;
                    _optionTrade.InvalidInstrument -= OptionTradeInvalidInstrument;
                    _optionTrade.OrderPriceUpdate -= OptionTradeOrderPriceUpdate;
                    _optionTrade.Dispose();
                    _optionTrade = null;
                }

                if (_netPositionAlerter != null)
                {
                    _netPositionAlerter.SomethingChanged -= NetPositionAlerterSomethingChanged;
                    _netPositionAlerter.Dispose();
                    _netPositionAlerter = null;
                }

                if (_netOrdersAlerter != null)
                {
                    _netOrdersAlerter.SomethingChanged -= NetOrdersAlerterSomethingChanged;
                    _netOrdersAlerter.Dispose();
                    _netOrdersAlerter = null;
                }

                // The client information is present only if ClientInformation was read earlier,
                // because it is fetched lazily.
                if (_clientInformation != null)
                {
                    _clientInformation.AccountsUpdated -= ClientInformationAccountsUpdated;
                    _clientInformation = null;
                }

                if (_priceManager != null)
                {
                    _priceManager.Dispose();
                    _priceManager = null;
                }
            }
        }

        #endregion

        #region Netting data handling
        public NetPosition NetPosition { get; private set; }

        public NetOrders NetOrders { get; private set; }

        public const string NetOrdersPropertyName = "NetOrders";
        /// <summary>
        /// Updates for any instrument other than the current one (compared with ==) are ignored.
        /// Storing the data and raising NetOrders reruns validation. CanValidate is raised only if
        /// it flipped. Example: net position set, underlying price known, instrument accepted and
        /// NetOrders null before, so CanValidate goes from false to true and both notifications
        /// fire.
        /// </summary>
        private void NetOrdersAlerterSomethingChanged(object sender, InstrumentAlerterEventArgs<NetOrdersDetails, InstrumentContract> e)
        {
            if (e.Data != null && e.Data.Instrument == Instrument)
            {
                var wasValid = CanValidate;
                NetOrders = e.Data.NetOrders;
                OnPropertyChanged(NetOrdersPropertyName);
                if (wasValid != CanValidate)
                {
                    OnPropertyChanged(CanValidatePropertyName);
                }
            }
        }

        public const string CanValidatePropertyName = "CanValidate";
        public const string NetPositionPropertyName = "NetPosition";
        /// <summary>
        /// Mirrors the net orders handler for the net position, which also feeds the market side,
        /// profit/loss and cost of exercise checks.
        /// </summary>
        private void NetPositionAlerterSomethingChanged(object sender, InstrumentAlerterEventArgs<NetPositionDetails, InstrumentContract> e)
        {
            if (e.Data != null && e.Data.Instrument == Instrument)
            {
                var wasValid = CanValidate;
                NetPosition = e.Data.NetPosition;
                OnPropertyChanged(NetPositionPropertyName);
                if (wasValid != CanValidate)
                {
                    OnPropertyChanged(CanValidatePropertyName);
                }
            }
        }

        /// <summary>
        /// Clears the stored netting data first, so CanValidate stays false until the alerters
        /// deliver data for the new instrument and account pair. It subscribes only when the
        /// instrument is valid and the account is non-empty, and otherwise clears subscriptions.
        /// The Account and Instrument setters call it before their change notification, so the
        /// validation that follows sees the cleared data.
        /// </summary>
        private void UpdateNettingSubscriptions()
        {
            NetPosition = null;
            NetOrders = null;

            // The alerters are null after Dispose, which turns this into a no-op.
            if (_netOrdersAlerter != null && _netPositionAlerter != null)
            {
                if (Instrument != null && Instrument.IsValid && !string.IsNullOrEmpty(Account))
                {
                    _netPositionAlerter.SetSingleSubscription(new InstrumentContract(Instrument), Account);
                    _netOrdersAlerter.SetSingleSubscription(new InstrumentContract(Instrument), Account);
                }
                else
                {
                    _netPositionAlerter.ClearSubscriptions();
                    _netOrdersAlerter.ClearSubscriptions();
                }
            }
        }
        #endregion

        #region ValidationResult
        public event EventHandler ValidationResultChanged;
        public IValidationResult ValidationResult
        {
            get { return _validationResult; }
            // Null is stored as the empty result. The comparison is by reference on the interface,
            // and Validate builds a new object every time, so each validation raises
            // ValidationResultChanged.
            private set
            {
                var result = value ?? Dalneza.FrontEnd.ClientStation.ValidationResult.Empty;
                if (_validationResult != result)
                {
                    _validationResult = result;
                    OnValidationResultChanged();
                }
            }
        }

        private void OnValidationResultChanged()
        {
            ValidationResultChanged.SafeInvoke(this, EventArgs.Empty);
        }
        #endregion

        #region Validation

        public const string ExercisePositionIdPropertyName = "ExercisePositionId";

        public bool CanValidate
        {
            // Rules run only with net position, net orders, an instrument accepted by the option
            // trade and a known underlying last value.
            get
            {
                return NetPosition != null && NetOrders != null && _validInstrumentSet && !double.IsNaN(UnderlyingLastValue);
            }
        }

        /// <summary>
        /// Either runs the full rules or records a single error saying validation is not possible
        /// yet, then publishes the result through the property.
        /// </summary>
        private void Validate()
        {
            ValidationResult result = new ValidationResult(null, null);
            if (CanValidate)
            {
                DoValidate(result);
            }
            else
            {
                result.AddEntry(ValidationStatus.Error, null, Strings.ValidationErrorCantValidate);
            }

            ValidationResult = result;
        }

        /// <summary>
        /// Called only when CanValidate holds, so NetPosition is non-null here. Trade data starts
        /// as valid and ValidateTradeData may clear it. The market side follows the sign of the net
        /// position: Overall 5 gives Bid, -5 gives Ask and 0 gives None.
        /// </summary>
        private void DoValidate(ValidationResult result)
        {
            var validationData = new ContractOptionValidationData
            {
                NetOrders = NetOrders,
                NetPosition = NetPosition,
                SupportedInstrumentTypes = OptionContractTypes,
                IsTradingEnabled = IsTradingEnabled,
                Account = AccountObject,
                Instrument = Instrument,
                IsTradeDataValid = true
            };

            ValidateTradeData(validationData, result);

            var exerciseParameters = new ExerciseParameters
            {
                Amount = Amount,
                PartialExercise = PartialExercise,
                MarketSide = NetPosition.Overall > 0 ? MarketSide.Bid : NetPosition.Overall < 0 ? MarketSide.Ask : MarketSide.None
            };

            var tradeMarketDatata = new TradeValidationMarketData()
            {
                BidPriceType = _priceTypeBid,
                AskPriceType = _priceTypeAsk,
                PriceAttributes = PriceAttributes.None
            };

            var exerciseMarketData = new ExerciseValidationMarketData()
            {
                UnderlyingLastValue = UnderlyingLastValue
            };

            _validator.ValidateExercise(validationData, exerciseParameters, tradeMarketDatata, exerciseMarketData, ref result);
        }

        /// <summary>
        /// Trade data validation means checking if prices for Bid and Ask sides are valid
        /// </summary>
        /// <param name="validationData"></param>
        /// <param name="result"></param>
        private void ValidateTradeData(ContractOptionValidationData validationData, ValidationResult result)
        {
            // A long position (Overall > 0) needs an Ask price type other than Indicative, Old or
            // Undefined, and a short one needs such a Bid. A flat position never marks trade data
            // invalid.
            if (NetPosition.Overall > 0 && (_priceTypeAsk == PriceType.Indicative || _priceTypeAsk == PriceType.Old || _priceTypeAsk == PriceType.Undefined)
                || NetPosition.Overall < 0 && (_priceTypeBid == PriceType.Indicative || _priceTypeBid == PriceType.Old || _priceTypeBid == PriceType.Undefined))
            {
                validationData.IsTradeDataValid = false;
            }
        }

        #endregion

        #region Account handling

        public const string AccountPropertyName = "Account";

        /// <summary>
        /// The first read also triggers the lazy ClientInformation fetch and its AccountsUpdated
        /// subscription.
        /// </summary>
        private Account AccountObject
        {
            get
            {
                if (_accountObject == null)
                {
                    _accountObject = ClientInformation.GetAccount(Account);
                }
                return _accountObject;
            }
        }

        /// <summary>
        /// Fetched and subscribed on first access; Dispose unsubscribes only if this happened.
        /// </summary>
        protected IClientInformation ClientInformation
        {
            get
            {
                if (_clientInformation == null)
                {
                    _clientInformation = _serviceProvider.GetService<IClientInformation>();
                    _clientInformation.AccountsUpdated += ClientInformationAccountsUpdated;
                }
                return _clientInformation;
            }
        }

        /// <summary>
        /// Drops the cached account so the next AccountObject read resolves it against the updated
        /// accounts.
        /// </summary>
        private void ClientInformationAccountsUpdated(object sender, EventArgs e)
        {
            _accountObject = null;
        }


        public string Account
        {
            get
            {
                return _account;
            }
            set
            {
                // Order matters: the netting reset and cache clear come before the notification,
                // because the notification rebuilds subscriptions and validates with
                // AccountObject.
                if (_account != value)
                {
                    _account = value;
                    UpdateNettingSubscriptions();
                    _accountObject = null;
                    OnPropertyChanged(AccountPropertyName);
                }
            }
        }
        #endregion

        #region Amount (exercise)

        public const string AmountPropertyName = "Amount";
        public double Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                // Compared with MathHelper.AlmostEqual2 rather than !=, so tiny floating
                // differences do not rebuild subscriptions and rerun validation.
                if (!MathHelper.AlmostEqual2(_amount, value))
                {
                    _amount = value;
                    OnPropertyChanged(AmountPropertyName);
                }
            }
        }

        /// <summary>
        /// Contracts times contract size: 3 contracts of size 100 give 300. It is 0 without an
        /// instrument, and it is the amount used for the underlying price subscription.
        /// </summary>
        public double UnderlyingAmount
        {
            get
            {
                return Instrument != null ?
                    _amount * Instrument.ContractSize
                    : 0.0;
            }
        }
        #endregion

        #region Option instrument to exercise

        public const string InstrumentPropertyName = "Instrument";
        public InstrumentData Instrument
        {
            get { return _instrument; }
            set
            {
                // The underlying is looked up before the notification because OnPropertyChanged
                // builds the underlying subscription from _underlyingInstrument.
                if (_instrument != value)
                {
                    _instrument = value;
                    UpdateUnderlyingInstrument();
                    UpdateNettingSubscriptions();
                    OnPropertyChanged(InstrumentPropertyName);
                }
            }
        }

        public int ExercisePositionId
        {
            get { return _exercisePositionId; }
            set
            {
                // A change reruns validation but does not touch subscriptions.
                if (_exercisePositionId != value)
                {
                    _exercisePositionId = value;
                    OnPropertyChanged(ExercisePositionIdPropertyName);
                }
            }
        }
        #endregion

        #region Underlying instrument
        public const string UnderlyingLastValuePropertyName = "UnderlyingLastValue";

        /// <summary>
        /// Last value of the underlying from the price subscription; NaN until the first update.
        /// </summary>
        public double UnderlyingLastValue { get; private set; }

        public int UnderlyingDecimals
        {
            get
            {
                return _underlyingInstrument != null ? _underlyingInstrument.Decimals : 0;
            }
        }

        /// <summary>
        /// Never null: falls back to InstrumentData.NoInstrument when no underlying has been
        /// resolved.
        /// </summary>
        public InstrumentData UnderlyingInstrument
        {
            get
            {
                return _underlyingInstrument ?? InstrumentData.NoInstrument;
            }
        }

        /// <summary>
        /// Resolved from the option's base instrument uic and type. A null or invalid instrument
        /// leaves the previous underlying in place.
        /// </summary>
        private void UpdateUnderlyingInstrument()
        {
            if (Instrument != null && Instrument.IsValid)
            {
                _underlyingInstrument = ClientStation.Shell.Instruments.GetInstrument(Instrument.BaseInstrumentUic, Instrument.BaseInstrumentType);
            }
        }

        #endregion

        public const string CostOfExercisePropertyName = "CostOfExercise";
        /// <summary>
        /// Estimated cost from the option trade. It is NaN until known and is reset to NaN when the
        /// price on the side that matters is Indicative.
        /// </summary>
        public double CostOfExercise { get; private set; }

        public const string ProfitLossPropertyName = "ProfitLoss";
        /// <summary>
        /// Intrinsic gain minus cost. A call uses underlying minus strike, and any other type uses
        /// strike minus underlying. Example: call strike 100, underlying 105, amount 2, figure size
        /// 10, cost 3 gives 2*10*5 - 3 = 97. A put with the same numbers gives 2*10*(-5) - 3 =
        /// -103. It is NaN when the inputs are missing.
        /// </summary>
        public double ProfitLoss
        {
            get
            {
                if (!CanCalculateProfitLoss)
                {
                    return double.NaN;
                }

                var exercisePriceDelta = Instrument.ContractOptionTradeType == PutCallType.Call ? UnderlyingLastValue - Instrument.ContractOptionStrike : Instrument.ContractOptionStrike - UnderlyingLastValue;

                return Amount * Instrument.FigureSize * exercisePriceDelta - CostOfExercise;
            }
        }

        private bool CanCalculateProfitLoss
        {
            get
            {
                // A long position needs a non-Indicative Ask, a short one a non-Indicative Bid,
                // and a flat one has no price check. Only Indicative is rejected here, while
                // ValidateTradeData also rejects Old and Undefined.
                if (Instrument != null // instrument is set
                    && NetPosition != null // net position is available
                    && !double.IsNaN(UnderlyingLastValue) // underlying price is available
                    && !double.IsNaN(CostOfExercise) // cost of exercise is available
                    && (NetPosition.Overall >= 0 || _priceTypeBid != PriceType.Indicative) // price type for bid is valid
                    && (NetPosition.Overall <= 0 || _priceTypeAsk != PriceType.Indicative)) // price type for ask is valid)
                {
                    return true;
                }

                return false;
            }
        }

        #region Component availability

        public const string IsTradingEnabledPropertyName = "IsTradingEnabled";

        /// <summary>
        /// Trading is enabled
        /// </summary>
        public bool IsTradingEnabled
        {
            get { return _isTradingEnabled; }
            set
            {
                // A change reruns validation through OnPropertyChanged.
                if (_isTradingEnabled != value)
                {
                    _isTradingEnabled = value;
                    OnPropertyChanged(IsTradingEnabledPropertyName);
                }
            }
        }

        #endregion

        #region Safety settings
        /// <summary>
        /// Only the ConfirmExercise bit is read here; it decides whether ApproveExercise is raised.
        /// </summary>
        public TradingSafetyFlags TradingSafetySettings { get; set; }
        #endregion

        #region State

        public const string IsExercisePendingPropertyName = "IsExercisePending";

        /// <summary>
        /// Exercise request pending (request has been sent but response hasn't been yet received).
        /// </summary>
        public bool IsExercisePending
        {
            get { return _isExercisePending; }
            private set
            {
                if (_isExercisePending != value)
                {
                    _isExercisePending = value;
                    OnPropertyChanged(IsExercisePendingPropertyName);
                }
            }
        }

        /// <summary>
        /// Exercise command can be submitted
        /// </summary>
        public bool CanExercise
        {
            get
            {
                // Requires trading enabled, a standard login, nothing pending, no validation
                // error, and the same per-side Indicative rule used for profit/loss.
                if (IsTradingEnabled
                    && _connection.IsLoggedInStandard
                    && !IsExercisePending
                    && ValidationResult.Status != ValidationStatus.Error
                    && (NetPosition.Overall >= 0 || _priceTypeBid != PriceType.Indicative) // price type for bid is valid
                    && (NetPosition.Overall <= 0 || _priceTypeAsk != PriceType.Indicative)) // price type for ask is valid)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion

        public double MaxAmount
        {
            get
            {
                // Without an instrument, falls back to the maximum for the option type mask.
                return Instrument != null ? Instrument.MaxAmount : InstrumentData.GetMaxAmount(OptionContractTypes);
            }
        }

        /// <summary>
        /// Chooses between exercising Amount (true) and closing the whole position
        /// ExercisePositionId (false).
        /// </summary>
        public bool PartialExercise { get; set; }

        #region Property changed handling

        /// <summary>
        /// Subscriptions are rebuilt before validation so that _validInstrumentSet is current when
        /// CanValidate is read. The base notification comes last, so listeners already see the
        /// updated ValidationResult.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            //We need to trade somehow since cost of exercise is needed for Profit/Loss calculation even without inquiry
            if (PropertyChangeRequiresSubscriptionUpdate(propertyName))
            {
                // Replaces the subscription item with the current account, underlying amount and
                // underlying instrument; the instrument may still be null.
                _underlyingSubscriptionList.TheInstrument = new InstrumentPriceSubscriptionModelItem(Account, UnderlyingAmount, _underlyingInstrument);

                // Only instruments matching the option mask reach the option trade. Amount is
                // rounded to an int with Math.Round's default midpoint-to-even rule: 2.5 becomes 2
                // and 3.5 becomes 4.
                if (_instrument != null && _instrument.IsValid && (_instrument.Type & OptionContractTypes) != 0)
                {
                    _optionTrade.SetOrderInstrument(Account, _instrument, (int)Math.Round(Amount));
                    _validInstrumentSet = true;
                }
                else
                {
                    _optionTrade.SetNoInstrument();
                    _validInstrumentSet = false;
                }
            }

            if (PropertyChangeRequiresValidation(propertyName))
            {
                Validate();
            }

            base.OnPropertyChanged(propertyName);
        }

        private static bool PropertyChangeRequiresSubscriptionUpdate(string propertyName)
        {
            return PropertiesThatTriggerSubscriptionUpdate.Contains(propertyName);
        }

        private static bool PropertyChangeRequiresValidation(string propertyName)
        {
            return PropertiesThatTriggerValidation.Contains(propertyName);
        }
        #endregion

        #region Action

        public event EventHandler<MessageEventArgs> UserMessage;
        /// <summary>
        /// Turns a reject reason into text through the connection and raises it as an error
        /// UserMessage.
        /// </summary>
        private void OnRejectMessage(RejectReason reason)
        {
            UserMessage.SafeInvoke(this, new MessageEventArgs(_connection.GetRejectReasonText(reason), reason, MessageType.Error));
        }

        /// <summary>
        /// Exercise requested
        /// </summary>
        /// <remarks>
        /// It asks for user approval (if enabled in safety settings)
        /// </remarks>
        public void RequestExercise()
        {
            // Sends directly only on OK. Done means the approval helper has already sent it,
            // Pending leaves sending to the helper later, and Cancel sends nothing.
            var orderParameters = new OrderParameters
            {
                Amount = Amount,
                ClosePositionId = ExercisePositionId
            };

            OrderApprovalResult approvalResult = OnApproveExercise(orderParameters);
            if (approvalResult == OrderApprovalResult.OK)
            {
                DoRequestExercise();
            }
        }

        /// <summary>
        /// Send exercise request to server (send request without previous approval - no checking of market data etc.)
        /// </summary>
        public bool DoRequestExercise()
        {
            // A partial exercise sends Amount and a full one sends the position id. The returned
            // flag becomes the pending state, so a send that returns false leaves nothing pending.
            // ApprovalHelper.Approve uses the same return value.
            IsExercisePending = PartialExercise ? _optionTrade.RequestPartialExercise(Amount) : _optionTrade.RequestPositionExercise(ExercisePositionId);
            return IsExercisePending;
        }

        public event EventHandler ExerciseAccepted;
        private void OnExerciseAccepted()
        {
            ExerciseAccepted.SafeInvoke(this, EventArgs.Empty);
        }
        #endregion

        #region Event handlers

        public const string PriceTypePropertyName = "PriceType";

        private void OptionTradeInvalidInstrument(object sender, RejectedEventArgs e)
        {
            // Clearing the flag makes CanValidate false; the reason is reported to the user.
            _validInstrumentSet = false;
            OnRejectMessage(e.Reason);
        }

        private void OptionTradeOrderPriceUpdate(object sender, OptionPriceUpdateEventArgs e)
        {
            // Each side that changed raises a PriceType change and reruns validation, so one
            // update can trigger two validations.
            if (e.PriceTypeAsk != _priceTypeAsk)
            {
                _priceTypeAsk = e.PriceTypeAsk;
                OnPropertyChanged(PriceTypePropertyName);
            }

            if (e.PriceTypeBid != _priceTypeBid)
            {
                _priceTypeBid = e.PriceTypeBid;
                OnPropertyChanged(PriceTypePropertyName);
            }

            // The cost becomes NaN when the side that matters is Indicative: Bid for a short, Ask
            // for a long. Otherwise the estimate is taken when it differs. This matches the
            // per-side rule in CanCalculateProfitLoss.
            if (NetPosition != null && NetPosition.Overall < 0 && _priceTypeBid == PriceType.Indicative
                || NetPosition != null && NetPosition.Overall > 0 && _priceTypeAsk == PriceType.Indicative)
            {
                CostOfExercise = Double.NaN;
                OnPropertyChanged(CostOfExercisePropertyName);
            }
            else
            if (CostOfExercise != e.EstimatedCostToExercise)
            {
                CostOfExercise = e.EstimatedCostToExercise;
                OnPropertyChanged(CostOfExercisePropertyName);
            }
        }

        /// <summary>
        /// Option trade event - request exercise rejected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionTradeRequestExerciseRejected(object sender, RequestExerciseRejectedEventArgs e)
        {
            // Clearing the pending flag lets CanExercise become true again before the reject text
            // is shown.
            IsExercisePending = false;
            OnRejectMessage(e.Reason);
        }

        /// <summary>
        /// Option trade event - request exercise accepted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionTradeRequestExerciseAccepted(object sender, EventArgs e)
        {
            // The pending flag is cleared before ExerciseAccepted is raised, so handlers already
            // see the request as finished.
            IsExercisePending = false;
            OnExerciseAccepted();
        }
        #endregion

        #region Netting

        private void NetAlerterUserError(object sender, ErrorMessageEventArgs e)
        {
            // Netting alerter errors are forwarded unchanged as error UserMessages.
            UserMessage.SafeInvoke(this, new MessageEventArgs(e.Message, MessageType.Error));
        }
        #endregion

        private void UnderlyingSubscriptionListPriceChanged(object sender, ItemUpdatedEventArgs<InstrumentPriceSubscriptionModelItem> e)
        {
            // A null item is ignored. Otherwise the last value is stored, the change reruns
            // validation, and CanValidate is raised only if it flipped.
            var model = e.UpdatedItem;
            if (model != null)
            {
                var wasValid = CanValidate;
                UnderlyingLastValue = model.LastValue;
                OnPropertyChanged(UnderlyingLastValuePropertyName);
                if (wasValid != CanValidate)
                {
                    OnPropertyChanged(CanValidatePropertyName);
                }
            }
        }

        #region Order approval

        public event EventHandler<ApproveOrderTradeEventArgs> ApproveExercise;

        /// <summary>
        /// Returns OK, so the caller sends immediately, when ConfirmExercise is not set or nobody
        /// handles ApproveExercise. Parameters are made read-only before handlers see them. With a
        /// handler, the outcome is Cancel if it cancelled, Done if it approved through the helper,
        /// Pending if it marked the request pending, and otherwise the helper is disabled and the
        /// result is Cancel.
        /// </summary>
        private OrderApprovalResult OnApproveExercise(OrderParameters orderParameters)
        {
            OrderApprovalResult result = OrderApprovalResult.OK;

            orderParameters.MakeReadOnly();

            if ((TradingSafetySettings & TradingSafetyFlags.ConfirmExercise) != TradingSafetyFlags.None)
            {
                // The delegate is copied to a local before the null check so the check and the
                // call use the same handler list.
                EventHandler<ApproveOrderTradeEventArgs> ea = this.ApproveExercise;
                if (ea != null)
                {
                    var approvalHelper = new ApprovalHelper(this);
                    var tradeData = new OrderTradeData(orderParameters, new OrderTradeInfo(), null)
                        {
                            IsExercise = true
                        };

                    var orderDetails = new ApproveOrderTradeEventArgs(approvalHelper, Account, Instrument, null, tradeData, null, null, false);

                    ea(this, orderDetails);

                    // Interpret results
                    if (orderDetails.Cancel)
                    {
                        result = OrderApprovalResult.Cancel;

                        // Cancelling after the helper has already sent the exercise cannot be
                        // undone, so this combination throws.
                        if (approvalHelper.IsApproved)
                        {
                            throw new InvalidOperationException("Cannot cancel approval which is already completed.");
                        }
                    }
                    else
                    {
                        if (approvalHelper.IsApproved)
                        {
                            result = OrderApprovalResult.Done;
                        }
                        else
                        {
                            if (orderDetails.Pending)
                            {
                                // Just indicate approval is pending, approvalHelper should have place for holding a context of the pre-approval process and continue
                                // after it has finished.
                                result = OrderApprovalResult.Pending;
                            }
                            else
                            {
                                // Approval not confirmed and not cancelled -> cancel by approvalHelper
                                approvalHelper.Disable();
                                result = OrderApprovalResult.Cancel;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lets an approval handler send the exercise later through the owner. While subscribed, it
        /// relays every owner property change as OnRefresh, so approval UI can re-evaluate
        /// CanApprove.
        /// </summary>
        private class ApprovalHelper : OrderApprovalBase
        {
            private readonly ContractOptionsExerciseLogic _owner;

            public ApprovalHelper(ContractOptionsExerciseLogic owner)
            {
                _owner = owner;
            }

            public override bool CanApprove
            {
                get
                {
                    // Approval is possible only once, only while not disabled, and only while the
                    // owner could exercise right now.
                    return !IsApproved && !IsDisabled && _owner != null && _owner.CanExercise;
                }
            }

            /// <summary>
            /// Sends through DoRequestExercise and stops listening on success. If the send returns
            /// false, IsApproved stays false and a later call may retry while CanApprove holds.
            /// </summary>
            public override void Approve()
            {
                if (!CanApprove)
                    return;

                if (!IsApproved)
                {
                    IsApproved = _owner.DoRequestExercise();

                    if (IsApproved)
                    {
                        Unsubscribe();
                    }
                }
            }

            protected override void Subscribe()
            {
                // Unsubscribing first keeps repeated Subscribe calls from attaching the handler
                // twice.
                Unsubscribe();
                if (_owner != null)
                {
                    _owner.PropertyChanged += OwnerPropertyChanged;
                }
            }

            private void OwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                OnRefresh();
            }

            protected override void Unsubscribe()
            {
                if (_owner != null)
                {
                    _owner.PropertyChanged -= OwnerPropertyChanged;
                }
            }
        }

        #endregion
    }
}
