using System;
using System.Collections.Generic;
using System.Globalization;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Class that defines a group of data used for sending as Module Parameters argument.
    /// </summary>
    public sealed class ModuleParameters
    {
        /// <summary>
        /// Null is kept here so that UrlPath can report it as an empty string; Reset and the copy
        /// constructor both leave it null when unset.
        /// </summary>
        private string _urlPath;
        private int _clientId;
        private string _accountId;
        /// <summary>
        /// -3 is the "not set" marker that IsAccountGroupIdValid tests for and that Reset restores,
        /// so a value of 0 still counts as a real group.
        /// </summary>
        private int _accountGroupId;  // For client groups (-1 = All, -3 = not used)
        private readonly List<InstrumentPersistData> _instrumentPersistDataList = new List<InstrumentPersistData>();
        private readonly List<Instrument> _instruments = new List<Instrument>();
        private AllocationParameters _allocationParameters;
        private string _symbol;
        private int _uic;
        private string _isin;
        private InstrumentTypes _instrumentType;
        private string _contractType;
        private readonly List<ContractParameters> _contractParametersList = new List<ContractParameters>();
        private double _amount;
        private double _amountValue;
        private AmountInputFormat _amountValueFormat;
        private double _orderPrice;
        private double _stopLimitPrice;
        private double _trailingStopPriceDifference;
        private double _trailingStopPriceChangeThreshold;
        /// <summary>
        /// NaN, not 0, marks the cost as unset, because a cost of zero is a valid value;
        /// IsCostValid tests only for NaN.
        /// </summary>
        private double _cost = double.NaN;
        private BuySellType _buySell;
        private OpenCloseType _openClose;
        private OrderType _orderType;
        private DurationType _orderDuration;
        private DateTime _orderExpiryDate;
        private readonly List<int> _orderIds = new List<int>();
        private int _linkId;
        private LinkType _linkType;
        private readonly List<int> _positionIds = new List<int>();
        private string _netPositionId;
        private int _tradeMakerId;

        /// <summary>
        /// Both filters start as All and Reset leaves them alone, so a reset instance keeps
        /// whatever filters the caller last set.
        /// </summary>
        private CompatibleParameters _cpf = CompatibleParameters.All;
        private InstrumentTypes _cif = InstrumentTypes.All;

        public ModuleParameters()
        {
            // The field initializers leave the contract list empty and the account group at 0, so
            // Reset is needed to reach the documented defaults.
            Reset();
        }

        /// <summary>
        /// Returns every field to its "not set" value, including one empty ContractParameters entry
        /// and an emptied extended parameter map. The compatibility filters are not changed.
        /// </summary>
        public void Reset()
        {
            _urlPath = null;
            _clientId = 0;
            _accountId = "";
            _accountGroupId = -3;

            _allocationParameters = new AllocationParameters();
            _instrumentPersistDataList.Clear();
            _instruments.Clear();
            _symbol = "";
            _uic = 0;
            _isin = "";
            _instrumentType = InstrumentTypes.None;
            _contractType = "";

            _contractParametersList.Clear();
            // A single empty entry is always kept so that the validity checks that read index 0
            // have something to read. AreContractsValid still needs a symbol, instrument or
            // persist data before it is true.
            _contractParametersList.Add(new ContractParameters());

            _amount = 0;
            _amountValue = 0;
            _amountValueFormat = AmountInputFormat.None;

            _orderPrice = 0;
            _stopLimitPrice = 0;
            _trailingStopPriceDifference = 0;
            _trailingStopPriceChangeThreshold = 0;
            _buySell = BuySellType.None;
            _openClose = OpenCloseType.None;
            _orderType = OrderType.None;
            _orderDuration = DurationType.None;
            _orderExpiryDate = DateTime.MinValue;

            _linkId = 0;
            _linkType = LinkType.None;

            _orderIds.Clear();
            _positionIds.Clear();

            _netPositionId = "";
            _cost = double.NaN;
            _tradeMakerId = 0;

            // This clears the map but keeps it allocated, so ExtendedParameters returns the same
            // dictionary instance after a Reset.
            ClearExtendedParameters();
        }

        /// <summary>
        /// Copy constructor used by Clone. The lists are new, but the Instrument and
        /// InstrumentPersistData items are shared with the original. AllocationParameters and each
        /// ContractParameters entry are rebuilt through their own copy constructors.
        /// </summary>
        private ModuleParameters(ModuleParameters orig)
        {
            _urlPath = orig._urlPath;
            _clientId = orig._clientId;
            _accountId = orig._accountId;
            _accountGroupId = orig._accountGroupId;
            _allocationParameters = new AllocationParameters(orig._allocationParameters);
            _instrumentPersistDataList.AddRange(orig._instrumentPersistDataList);
            _instruments.AddRange(orig._instruments);
            foreach (var cp in orig._contractParametersList)
            {
                // The field initializer leaves the list empty, so only the original's entries end
                // up here, with no extra default entry.
                _contractParametersList.Add(new ContractParameters(cp));
            }
            _symbol = orig._symbol;
            _uic = orig._uic;
            _isin = orig._isin;
            _instrumentType = orig._instrumentType;
            _contractType = orig._contractType;
            _amount = orig._amount;
            _amountValue = orig._amountValue;
            _amountValueFormat = orig._amountValueFormat;
            _orderPrice = orig._orderPrice;
            _stopLimitPrice = orig._stopLimitPrice;
            _trailingStopPriceDifference = orig._trailingStopPriceDifference;
            _trailingStopPriceChangeThreshold = orig._trailingStopPriceChangeThreshold;
            _buySell = orig._buySell;
            _openClose = orig._openClose;
            _orderType = orig._orderType;
            _orderDuration = orig._orderDuration;
            _orderExpiryDate = orig._orderExpiryDate;
            _linkId = orig._linkId;
            _linkType = orig._linkType;
            if (orig._orderIds != null)
            {
                _orderIds.AddRange(orig._orderIds);
            }
            if (orig._positionIds != null)
            {
                _positionIds.AddRange(orig._positionIds);
            }
            _netPositionId = orig._netPositionId;
            _cost = orig._cost;
            _tradeMakerId = orig._tradeMakerId;
            if (orig._parameters != null)
            {
                // The copy keeps case-insensitive keys, so lookups on the clone match those on the
                // original. If the original had no map, the clone's map stays null until first
                // use.
                _parameters = new Dictionary<string, string>(orig._parameters, StringComparer.OrdinalIgnoreCase);
            }
        }

        private static Dictionary<string, string> CreatePropertyMap()
        {
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        private Dictionary<string, string> _parameters;

        /// <summary>
        /// Checks if a parameter is present.
        /// </summary>
        /// <param name="name">The name of the parameter that is to be checked.</param>
        /// <returns>True, if the parameter is present. False, otherwise.</returns>
        public bool HasParameter(string name)
        {
            // Lookup uses ordinal case-insensitive matching, so "mode" and "Mode" refer to the
            // same parameter.
            return _parameters != null && _parameters.ContainsKey(name);
        }

        /// <summary>
        /// The value of the extended parameter with the provided name.
        /// Empty string if the parameter doesn't exist.
        /// </summary>
        public string this[string parameterName]
        {
            get
            {
                // Names of built-in properties are rejected here, so typed values cannot be
                // shadowed through the string indexer. This also applies to reads.
                VerifyExtendedParameterName(parameterName);

                if (_parameters == null || !_parameters.ContainsKey(parameterName))
                {
                    return "";
                }
                return _parameters[parameterName];
            }
            set
            {
                VerifyExtendedParameterName(parameterName);

                if (_parameters == null)
                {
                    // The map is created lazily on the first write. Reads before then return an
                    // empty string and do not allocate.
                    _parameters = CreatePropertyMap();
                }
                _parameters[parameterName] = value;
            }
        }

        /// <summary>
        /// Removes all added extended parameters.
        /// </summary>
        public void ClearExtendedParameters()
        {
            if (_parameters != null)
            {
                _parameters.Clear();
            }
        }

        /// <summary>
        /// Adds given key-parameters pairs as extended parameters.
        /// </summary>
        /// <param name="keyValues">A collection of key-parameterName pairs.</param>
        public void AddExtendedParameters(IDictionary<string, string> keyValues)
        {
            if (keyValues == null)
            {
                return;
            }
            foreach (string key in keyValues.Keys)
            {
                string value = keyValues[key];
                // Writing through the indexer applies the reserved-name check, so one bad key
                // throws after any earlier keys have already been stored. A later key that differs
                // only in case overwrites an earlier one.
                this[key] = value;
            }
        }

        /// <summary>
        /// Returns a list of all present extendend parameters.
        /// </summary>
        public IDictionary<string, string> ExtendedParameters
        {
            get
            {
                // The returned dictionary is the live map, so writes to it skip the reserved-name
                // check done by the indexer.
                return _parameters ?? (_parameters = CreatePropertyMap());
            }
        }

        private static void VerifyExtendedParameterName(string value)
        {
            // The ParameterName.Names entries are compared case-insensitively, matching how the
            // map itself treats keys.
            if (Array.FindIndex(ParameterName.Names, s => string.Compare(s, value, StringComparison.OrdinalIgnoreCase) == 0) > -1)
            {
                throw new ArgumentException("Invalid extended parameter name - use the corresponding property instead.", "value");
            }
        }

        /// <summary>
        /// Parses with the invariant culture, so "1.5" is read the same way under every UI culture.
        /// Zero, a negative number, text that does not parse, or a filter without Price all yield
        /// false. The out value is reset to 0 only when the key is missing or does not parse, so a
        /// parsed price that fails a later test is passed out unchanged.
        /// </summary>
        private bool ValidateExtendedParameterPrice(out double price, string extendedParameterName)
        {
            price = 0;
            return HasParameter(extendedParameterName)
                && double.TryParse(_parameters[extendedParameterName], NumberStyles.Any, CultureInfo.InvariantCulture, out price)
                && price > 0
                && IsCompatibleParameter(CompatibleParameters.Price);
        }

        /// <summary>
        /// The order type name is matched without regard to case. Enum.TryParse also accepts
        /// numeric text, including numbers that are not defined members of the enum.
        /// </summary>
        private bool ValidateExtendedParameterOrderType(out OrderType orderType, string extendedParameterName)
        {
            orderType = OrderType.None;
            return HasParameter(extendedParameterName)
                && Enum.TryParse(_parameters[extendedParameterName], true, out orderType);
        }

        private string GetExtendedParameterStringValue(string extendedParameterName)
        {
            if (!HasParameter(extendedParameterName))
            {
                return string.Empty;
            }

            return _parameters[extendedParameterName];
        }

        private bool GetExtendedParameterBooleanValue(string extendedParameterName)
        {
            bool result;
            // True only when the stored text parses as "true" in any casing. A missing key,
            // unparsable text or "false" all give false.
            return HasParameter(extendedParameterName) && bool.TryParse(_parameters[extendedParameterName], out result) && result;
        }

        /// <summary>
        /// Gets or sets the URL pat which is defining the start screen.
        /// </summary>
        public string UrlPath
        {
            get { return _urlPath ?? ""; }
            set { _urlPath = value; }
        }

        /// <summary>
        /// Checks if an account was provided along in the module parameters.
        /// </summary>
        /// <returns>True, if the account field is valid. False, otherwise.</returns>
        public bool IsAccountValid
        {
            get { return !string.IsNullOrEmpty(_accountId) && IsCompatibleParameter(CompatibleParameters.Account); }
        }

        /// <summary>
        /// Gets or sets the client account.
        /// </summary>
        /// <value>The client account.</value>
        public string Account
        {
            // A null set through Account is turned into an empty string the first time it is read,
            // and stored that way.
            get { return _accountId ?? (_accountId = ""); }
            set { _accountId = value; }
        }

        /// <summary>
        /// Checks if an account group Id was provided (0 - global, 0 < - local).
        /// </summary>
        public bool IsAccountGroupIdValid
        {
            // Any value other than -3 counts as provided, including -1, which the field comment
            // gives as All.
            get { return _accountGroupId != -3 && IsCompatibleParameter(CompatibleParameters.Account); }
        }

        /// <summary>
        /// Gets or sets the Account Group Id.
        /// </summary>
        public int AccountGroupId
        {
            get { return _accountGroupId; }
            set
            {
                _accountGroupId = value;
            }
        }

        /// <summary>
        /// Check if the allocation parameters are present.
        /// </summary>
        public bool AreAllocationParametersValid
        {
            get { return _allocationParameters != null && _allocationParameters.AllocationKeyId > 0; }
        }

        /// <summary>
        /// Gets or sets the allocation parameters of this module.
        /// </summary>
        public AllocationParameters AllocationParameters
        {
            // The settings live in a mutable object that Reset replaces, so a reference read
            // before a Reset no longer belongs to this instance afterwards.
            get { return _allocationParameters; }
        }

        /// <summary>
        /// Checks if the Symbol field is valid.
        /// </summary>
        public bool IsSymbolValid
        {
            get { return !string.IsNullOrEmpty(_symbol); }
        }

        /// <summary>
        /// Gets or sets the instrument symbol.
        /// </summary>
        public string Symbol
        {
            get { return _symbol ?? (_symbol = ""); }
            set { _symbol = value; }
        }

        /// <summary>
        /// Checks if the Uic field is valid.
        /// </summary>
        public bool IsUicValid
        {
            get { return Uic > 0; }
        }

        /// <summary>
        /// Gets or sets the instrument UIC.
        /// </summary>
        public int Uic
        {
            get { return _uic; }
            set { _uic = value; }
        }

        /// <summary>
        /// Checks if the ISIN field is valid.
        /// </summary>
        public bool IsIsinValid
        {
            get { return !string.IsNullOrEmpty(_isin); }
        }

        /// <summary>
        /// Gets or sets the instrument ISIN.
        /// </summary>
        public string Isin
        {
            get { return _isin ?? (_isin = ""); }
            set { _isin = value; }
        }

        /// <summary>
        /// Checks if the Instrument Type field is valid.
        /// </summary>
        public bool IsInstrumentTypeValid
        {
            // A non-empty instrument list makes the type valid even when _instrumentType is still
            // None.
            get { return AreInstrumentsValid || _instrumentType != InstrumentTypes.None; }
        }

        /// <summary>
        /// Gets or sets the instrument type.
        /// Can be set only if AreInstrumentListValid == False
        /// </summary>
        public InstrumentTypes InstrumentType
        {
            get
            {
                if (!AreInstrumentsValid)
                {
                    return _instrumentType;
                }
                // Once instruments are present, the type comes from the first instrument and the
                // stored field is ignored.
                return _instruments[0].Type;
            }
            set
            {
                if (AreInstrumentsValid)
                {
                    // While instruments are present the type is taken from them, so setting it
                    // here would have no effect and is refused.
                    throw new InvalidOperationException("ModuleParameters: Cannot change InstrumentType");
                }
                _instrumentType = value;
            }
        }

        /// <summary>
        /// Checks if the Contract Type field is valid.
        /// </summary>
        public bool IsContractTypeValid
        {
            // Only a string of exactly two characters counts as a valid contract type.
            get { return _contractType != null && _contractType.Length == 2; }
        }

        /// <summary>
        /// Gets or sets the contract type.
        /// </summary>
        public string ContractType
        {
            get { return _contractType ?? (_contractType = ""); }
            set { _contractType = value; }
        }

        /// <summary>
        /// Checks if the instrument list is valid.
        /// </summary>
        public bool AreInstrumentsValid
        {
            get { return _instruments.Count > 0; }
        }

        /// <summary>
        /// Gets the instrument list to be used.
        /// </summary>
        public IList<Instrument> Instruments
        {
            get { return _instruments; }
        }

        /// <summary>
        /// Checks if the contracts list is valid.
        /// </summary>
        public bool AreContractsValid
        {
            // Contract settings only mean something once an instrument is identified by
            // instruments, symbol or persist data.
            get { return (AreInstrumentsValid || IsSymbolValid || IsInstrumentPersistDataValid) && _contractParametersList.Count > 0; }
        }

        /// <summary>
        /// Gets the contract params list to be used.
        /// (optional: in case of futures or options instruments some extra params will be needed)
        /// </summary>
        public IList<ContractParameters> ContractParameters
        {
            get { return _contractParametersList; }
        }

        /// <summary>
        /// Checks if the Call/Put type in the Contract field is valid.
        /// </summary>
        public bool IsPutCallTypeValid
        {
            // The contract checks here and below look only at the first entry; any later entries
            // are never checked.
            get { return AreContractsValid && _contractParametersList[0].PutCallType != PutCallType.None && Enum.IsDefined(typeof(PutCallType), _contractParametersList[0].PutCallType); }
        }

        /// <summary>
        /// Checks if the Strike field is valid.
        /// </summary>
        public bool IsStrikeValid
        {
            get { return AreContractsValid && _contractParametersList[0].Strike > 0; }
        }

        /// <summary>
        /// Checks if the Lower Barrier field is valid.
        /// </summary>
        public bool IsLowerBarrierValid
        {
            get { return AreContractsValid && _contractParametersList[0].LowerBarrier > 0; }
        }

        /// <summary>
        /// Checks if the Upper Barrier field is valid.
        /// </summary>
        public bool IsUpperBarrierValid
        {
            get { return AreContractsValid && _contractParametersList[0].UpperBarrier > 0; }
        }

        /// <summary>
        /// Checks if the Expiry date field is valid.
        /// </summary>
        public bool IsExpiryDateValid
        {
            get { return AreContractsValid && _contractParametersList[0].ExpiryDate != DateTime.MinValue; }
        }

        /// <summary>
        /// Checks if the Expiration cut type field is valid.
        /// </summary>
        public bool IsExpirationCutValid
        {
            // Enum.IsDefined rejects values cast from numbers that are not members of the enum.
            get { return AreContractsValid && _contractParametersList[0].ExpirationCut != ExpirationCut.None && Enum.IsDefined(typeof(ExpirationCut), _contractParametersList[0].ExpirationCut); }
        }

        /// <summary>
        /// Checks if the value date (forward date) field is valid.
        /// </summary>
        public bool IsValueDateValid
        {
            get { return AreContractsValid && _contractParametersList[0].ForwardDate.IsValid; }
        }

        /// <summary>
        /// Checks if the ContractId field is valid.
        /// </summary>
        public bool IsContractIdValid
        {
            get { return AreContractsValid && _contractParametersList[0].ContractId > 0 && IsCompatibleParameter(CompatibleParameters.ContractId); }
        }

        /// <summary>
        /// Checks if the strategy type field is valid.
        /// </summary>
        public bool IsForexOptionsStrategyTypeValid
        {
            get { return AreContractsValid && _contractParametersList[0].StrategyType != ForexOptionStrategyTypes.None && Enum.IsDefined(typeof(ForexOptionStrategyTypes), _contractParametersList[0].StrategyType) && IsCompatibleParameter(CompatibleParameters.Strategy); }
        }

        /// <summary>
        /// Checks if the Persist Data is valid.
        /// </summary>
        public bool IsInstrumentPersistDataValid
        {
            get { return _instrumentPersistDataList.Count > 0; }
        }

        /// <summary>
        /// Gets the instrument persist data list to be used.
        /// </summary>
        public IList<InstrumentPersistData> InstrumentPersistDataList
        {
            get { return _instrumentPersistDataList; }
        }

        /// <summary>
        /// Checks if the Amount field is valid.
        /// </summary>
        public bool IsAmountValid
        {
            // Amounts that are zero or negative are treated as absent. A filter without Amount
            // also hides an otherwise valid amount.
            get { return _amount > 0 && IsCompatibleParameter(CompatibleParameters.Amount); }
        }

        /// <summary>
        /// Gets or sets the amount of the order.
        /// </summary>
        public double Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        /// <summary>
        /// Gets or sets the amount input format type.
        /// </summary>
        public AmountInputFormat AmountValueFormat
        {
            get { return _amountValueFormat; }
            set { _amountValueFormat = value; }
        }

        /// <summary>
        /// Gets or sets the amount input format value.
        /// </summary>
        public double AmountValue
        {
            get { return _amountValue; }
            set { _amountValue = value; }
        }

        /// <summary>
        /// Checks if the amount input format parameters are valid.
        /// </summary>
        public bool AreAmountValueParametersValid
        {
            get { return _amountValue > 0 && _amountValueFormat != AmountInputFormat.None && IsCompatibleParameter(CompatibleParameters.Amount); }
        }

        /// <summary>
        /// Checks if the OrderPrice field is valid.
        /// </summary>
        public bool IsOrderPriceValid
        {
            get { return _orderPrice > 0 && IsCompatibleParameter(CompatibleParameters.Price); }
        }

        /// <summary>
        /// Gets or sets the price associated with this module.
        /// </summary>
        public double OrderPrice
        {
            get { return _orderPrice; }
            set { _orderPrice = value; }
        }

        /// <summary>
        /// Checks if the StopLimitPrice field is valid.
        /// </summary>
        public bool IsStopLimitPriceValid
        {
            get { return _stopLimitPrice > 0 && IsCompatibleParameter(CompatibleParameters.Price); }
        }

        /// <summary>
        /// Gets or sets the price associated with this module.
        /// </summary>
        public double StopLimitPrice
        {
            get { return _stopLimitPrice; }
            set { _stopLimitPrice = value; }
        }

        /// <summary>
        /// Checks if the TrailingStopPriceDifference first field is valid.
        /// </summary>
        public bool IsTrailingStopPriceDifferenceValid
        {
            get { return _trailingStopPriceDifference > 0 && IsCompatibleParameter(CompatibleParameters.Price); }
        }

        /// <summary>
        /// Gets or sets the first price associated with this module.
        /// </summary>
        public double TrailingStopPriceDifference
        {
            get { return _trailingStopPriceDifference; }
            set { _trailingStopPriceDifference = value; }
        }

        /// <summary>
        /// Checks if the TrailingStopPriceDifference second field is valid.
        /// </summary>
        public bool IsTrailingStopPriceChangeThresholdValid
        {
            get { return _trailingStopPriceChangeThreshold > 0 && IsCompatibleParameter(CompatibleParameters.Price); }
        }

        /// <summary>
        /// Gets or sets the second price associated with this module.
        /// </summary>
        public double TrailingStopPriceChangeThreshold
        {
            get { return _trailingStopPriceChangeThreshold; }
            set { _trailingStopPriceChangeThreshold = value; }
        }

        /// <summary>
        /// Checks if the Cost field is valid.
        /// </summary>
        public bool IsCostValid
        {
            // Any non-NaN value is accepted, including zero, negative numbers and infinity.
            get { return !Double.IsNaN(_cost); }
        }

        /// <summary>
        /// Gets or sets the cost of the position to be changed.
        /// </summary>
        public double Cost
        {
            get { return _cost; }
            set { _cost = value; }
        }

        /// <summary>
        /// Checks if the buy/sell direction field is valid.
        /// </summary>
        public bool IsBuySellValid
        {
            get
            {
                return _buySell != BuySellType.None && Enum.IsDefined(typeof(BuySellType), _buySell)
                    && IsCompatibleParameter(CompatibleParameters.BuySell);
            }
        }

        /// <summary>
        /// Gets or sets the buy/sell direction field.
        /// </summary>
        public BuySellType BuySell
        {
            get
            {
                return _buySell;
            }
            set
            {
                // The setter refuses undefined numeric values, but None is allowed, which marks
                // the field as cleared.
                if (!Enum.IsDefined(typeof(BuySellType), value))
                {
                    throw new ArgumentException("BuySellType value is invalid.", "value");
                }
                _buySell = value;
            }
        }

        /// <summary>
        /// Checks if the open/close direction field is valid.
        /// </summary>
        public bool IsOpenCloseValid
        {
            get
            {
                return _openClose != OpenCloseType.None && Enum.IsDefined(typeof(OpenCloseType), _openClose)
                    && IsCompatibleParameter(CompatibleParameters.OpenClose);
            }
        }

        /// <summary>
        /// Gets or sets the open/close direction field.
        /// </summary>
        public OpenCloseType OpenClose
        {
            get
            {
                return _openClose;
            }
            set
            {
                if (!Enum.IsDefined(typeof(OpenCloseType), value))
                {
                    throw new ArgumentException("OpenClose value is invalid.", "value");
                }
                _openClose = value;
            }
        }

        /// <summary>
        /// Checks if the OrderType field is valid.
        /// </summary>
        public bool IsOrderTypeValid
        {
            get
            {
                return _orderType != OrderType.None && Enum.IsDefined(typeof(OrderType), _orderType)
                    && IsCompatibleParameter(CompatibleParameters.OrderType);
            }
        }

        /// <summary>
        /// Gets or sets the order type field.
        /// </summary>
        public OrderType OrderType
        {
            get
            {
                return _orderType;
            }
            set
            {
                if (!Enum.IsDefined(typeof(OrderType), value))
                {
                    throw new ArgumentException("OrderType value is invalid.", "value");
                }
                _orderType = value;
            }
        }

        /// <summary>
        /// Checks if the OrderDuration field is valid.
        /// </summary>
        public bool IsOrderDurationValid
        {
            get
            {
                // Unlike the other order checks, this one does not consult the compatibility
                // filter.
                return _orderDuration != DurationType.None && Enum.IsDefined(typeof(DurationType), _orderDuration);
            }
        }

        /// <summary>
        /// Gets or sets the order duration field.
        /// </summary>
        public DurationType OrderDuration
        {
            get
            {
                return _orderDuration;
            }
            set
            {
                if (!Enum.IsDefined(typeof(DurationType), value))
                {
                    throw new ArgumentException("OrderDuration value is invalid.", "value");
                }
                _orderDuration = value;
            }
        }

        /// <summary>
        /// Gets or sets the order expiry date field.
        /// </summary>
        public DateTime OrderExpiryDate
        {
            get { return _orderExpiryDate; }
            set { _orderExpiryDate = value; }
        }

        /// <summary>
        /// Checks if the OrderId field is valid.
        /// </summary>
        public bool IsOrderIdValid
        {
            // This is the same check as IsOrderIdsValid, which looks only at the first ID.
            get { return IsOrderIdsValid; }
        }

        /// <summary>
        /// Gets or sets the order Id field.
        /// </summary>
        public int OrderId
        {
            get
            {
                if (_orderIds.Count > 0)
                {
                    return _orderIds[0];
                }
                return 0;
            }
            set
            {
                // Setting a single ID replaces the whole list. A value of 0 is stored, so the list
                // is not empty, but the IDs still read as invalid.
                _orderIds.Clear();
                _orderIds.Add(value);
            }
        }

        /// <summary>
        /// Checks if the OrderIds field is valid.
        /// </summary>
        public bool IsOrderIdsValid
        {
            // Only the first ID is checked; later entries may be zero or negative.
            get { return _orderIds.Count > 0 && _orderIds[0] > 0 && IsCompatibleParameter(CompatibleParameters.OrderId); }
        }
        
        /// <summary>
        /// Gets or sets the order IDs field.
        /// </summary>
        public IList<int> OrderIds
        {
            get { return _orderIds; }
        }

        /// <summary>
        /// Checks if the link Id field is valid.
        /// </summary>
        public bool IsLinkIdValid
        {
            get { return _linkId > 0; }
        }

        /// <summary>
        /// Gets or sets the link Id field.
        /// </summary>
        public int LinkId
        {
            get { return _linkId; }
            set { _linkId = value; }
        }

        /// <summary>
        /// Gets or sets the link type field.
        /// </summary>
        public LinkType LinkType
        {
            get { return _linkType; }
            set { _linkType = value; }
        }
        /// <summary>
        /// Check if the position Id is valid.
        /// </summary>
        public bool IsPositionIdValid
        {
            get { return IsPositionIdsValid; }
        }
        
        /// <summary>
        /// Gets or sets the position Id field.
        /// </summary>
        public int PositionId
        {
            get
            {
                if (_positionIds.Count > 0)
                {
                    return _positionIds[0];
                }
                return 0;
            }
            set
            {
                // Same replace-all rule as OrderId, using the position ID list.
                _positionIds.Clear();
                _positionIds.Add(value);
            }
        }

        /// <summary>
        /// Check if the net position Id is valid.
        /// </summary>
        public bool IsNetPositionIdValid
        {
            get { return !string.IsNullOrEmpty(_netPositionId); }
        }

        /// <summary>
        /// Gets or sets the net position Id field.
        /// </summary>
        public string NetPositionId
        {
            // Unlike the other string properties, this may return null if null was assigned.
            get { return _netPositionId; }
            set { _netPositionId = value; }
        }

        /// <summary>
        /// Check if the position Id is valid.
        /// </summary>
        public bool IsPositionIdsValid
        {
            get { return _positionIds.Count > 0 && _positionIds[0] > 0 && IsCompatibleParameter(CompatibleParameters.PositionId); }
        }

        /// <summary>
        /// Gets or sets the position Id field.
        /// </summary>
        public IList<int> PositionIds
        {
            get { return _positionIds; }
        }

        /// <summary>
        /// Check if the client id is valid.
        /// </summary>
        public bool IsClientIdValid
        {
            // Unlike the other IDs, any non-zero value counts, including negative values.
            get { return _clientId != 0 && IsCompatibleParameter(CompatibleParameters.ClientId); }
        }

        /// <summary>
        /// Gets or sets the client id field.
        /// </summary>
        public int ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }

        /// <summary>
        /// Check if the trade maker Id is valid.
        /// </summary>
        public bool IsTradeMakerIdValid
        {
            get { return _tradeMakerId > 0 && IsCompatibleParameter(CompatibleParameters.TradeMakerId); }
        }

        /// <summary>
        /// Gets or sets the client's trade maker. field.
        /// </summary>
        public int TradeMakerId
        {
            get { return _tradeMakerId; }
            set { _tradeMakerId = value; }
        }

        /// <summary>
        /// The <see cref="CorrelationKey"/> extended parameter for grouping a number of net positions
        /// </summary>
        public string CorrelationKey
        {
            get { return GetExtendedParameterStringValue(CorrelationKeyExtendedParameterName); }
        }

        /// <summary>
        /// Copied position Id for orders to be copied
        /// </summary>
        public string CopiedPositionId
        {
            get { return GetExtendedParameterStringValue(CopiedPositionIdExtendedParameterName); }
        }

        /// <summary>
        /// Requested CopyTrading mode for linked orders
        /// </summary>
        public bool CopyTradingModeRequested
        {
            get { return GetExtendedParameterBooleanValue(RequestCopyTradingModeExtendedParameterName); }
        }

        #region OCO order related getters

        /// <summary>
        /// Indicates if OCO mode is active.
        /// </summary>
        public bool OcoOrderActive
        {
            // The mode is compared by exact, case-sensitive string equality, although the key
            // lookup itself ignores case. So "oco" does not activate OCO mode.
            get { return HasParameter(OrderModuleModeExtendedParameterName) && _parameters[OrderModuleModeExtendedParameterName] == OcoMode; }
        }

        /// <summary>
        /// Indicates if a related Take Profit order should be registered for this order.
        /// </summary>
        public bool TakeProfitOrderActive
        {
            // TakeProfitStopLoss turns on both this flag and StopLossOrderActive.
            get { return HasParameter(OrderModuleModeExtendedParameterName) && 
                (_parameters[OrderModuleModeExtendedParameterName] == TakeProfitMode || _parameters[OrderModuleModeExtendedParameterName] == TakeProfitStopLossMode); }
        }

        /// <summary>
        /// Checks if the take profit order price is valid.
        /// </summary>
        public bool IsTakeProfitOrderPriceValid
        {
            get
            {
                double price;
                return ValidateExtendedParameterPrice(out price, TakeProfitOrderPriceExtendedParameterName);
            }
        }

        /// <summary>
        /// Gets or sets the take profit order price.
        /// </summary>
        public double TakeProfitOrderPrice
        {
            get
            {
                double price;
                // The result of the check is ignored. A missing or unparsable value reads as 0,
                // while a parsed value that fails the price rules comes back as it was parsed, so
                // use IsTakeProfitOrderPriceValid before relying on this value. The same applies
                // to the other stop-loss getters below.
                ValidateExtendedParameterPrice(out price, TakeProfitOrderPriceExtendedParameterName);
                return price;
            }
        }

        /// <summary>
        /// Indicates if a related Stop Loss order should be registered for this order.
        /// </summary>
        public bool StopLossOrderActive
        {
            get { return HasParameter(OrderModuleModeExtendedParameterName) && 
                (_parameters[OrderModuleModeExtendedParameterName] == StopLossMode || _parameters[OrderModuleModeExtendedParameterName] == TakeProfitStopLossMode); }
        }

        /// <summary>
        /// Checks if the Stop Loss order price is valid.
        /// </summary>
        public bool IsStopLossOrderPriceValid
        {
            get
            {
                double price;
                return ValidateExtendedParameterPrice(out price, StopLossOrderPriceExtendedParameterName);
            }
        }

        /// <summary>
        /// Gets or sets the Stop Loss order price.
        /// </summary>
        public double StopLossOrderPrice
        {
            get
            {
                double price;
                ValidateExtendedParameterPrice(out price, StopLossOrderPriceExtendedParameterName);
                return price;
            }
        }

        /// <summary>
        /// Checks if the Stop Loss stop-limit price is valid.
        /// </summary>
        public bool IsStopLossStopLimitValid
        {
            get {
                double price;
                return ValidateExtendedParameterPrice(out price, StopLossStopLimitExtendedParameterName);                
            }
        }

        /// <summary>
        /// Gets or sets the Stop Loss order price.
        /// </summary>
        public double StopLossStopLimit
        {
            get
            {
                double price;
                ValidateExtendedParameterPrice(out price, StopLossStopLimitExtendedParameterName);
                return price;
            }
        }

        /// <summary>
        /// Checks if the Stop Loss order type is valid.
        /// </summary>
        public bool IsStopLossOrderTypeValid
        {
            get
            {
                OrderType orderType;
                return ValidateExtendedParameterOrderType(out orderType, StopLossOrderTypeExtendedParameterName);
            }
        }

        /// <summary>
        /// Gets or sets the Stop Loss order type.
        /// </summary>
        public OrderType StopLossOrderType
        {
            get
            {
                OrderType orderType;
                // A missing or unparsable value reads as OrderType.None.
                ValidateExtendedParameterOrderType(out orderType, StopLossOrderTypeExtendedParameterName);
                return orderType;
            }
        }

        /// <summary>
        /// Checks if the Stop Loss trailing price change threshold is valid.
        /// </summary>
        public bool IsStopLossTrailingStopPriceChangeThresholdValid
        {
            get
            {
                double price;
                return ValidateExtendedParameterPrice(out price, StopLossTrailingStopPriceChangeThresholdExtendedParameterName);
            }
        }
        /// <summary>
        /// Gets or sets the Stop Loss trailing stop price change threshold.
        /// </summary>
        public double StopLossTrailingStopPriceChangeThreshold
        {
            get
            {
                double price;
                ValidateExtendedParameterPrice(out price, StopLossTrailingStopPriceChangeThresholdExtendedParameterName);
                return price;
            }
        }

        /// <summary>
        /// Checks if the Stop Loss trailing price distance is valid.
        /// </summary>
        public bool IsStopLossTrailingStopPriceDistanceValid
        {
            get
            {
                double price;
                return ValidateExtendedParameterPrice(out price, StopLossTrailingStopPriceDistanceExtendedParameterName);
            }
        }
        /// <summary>
        /// Gets or sets the Stop Loss trailing stop price distance.
        /// </summary>
        public double StopLossTrailingStopPriceDistance
        {
            get
            {
                double price;
                ValidateExtendedParameterPrice(out price, StopLossTrailingStopPriceDistanceExtendedParameterName);
                return price;
            }
        }
        
        #endregion

        /// <summary>
        /// Creates a new ModuleParameters instance which is a copy of this.
        /// </summary>
        /// <returns>A new ModuleParameters instance.</returns>
        public ModuleParameters Clone()
        {
            // The clone keeps the parameter values but not the filters. They go back to All,
            // because the copy constructor does not copy _cpf or _cif.
            return new ModuleParameters(this);
        }

        /// <summary>
        /// Gets or sets the filter of compatible parameters.
        /// </summary>
        public CompatibleParameters CompatibleParametersFilter
        {
            get { return _cpf; }
            set { _cpf = value; }
        }

        /// <summary>
        /// Gets or sets the filter of compatible instrument types.
        /// </summary>
        public InstrumentTypes CompatibleInstrumentsFilter
        {
            get { return _cif; }
            set { _cif = value; }
        }

        /// <summary>
        /// Checks if the given compatibility flags are present in the current instance.
        /// </summary>
        /// <param name="compatibleParameters">Enumeration value of type CompatibleParameters.</param>
        /// <returns>If all flags defined in the corresponding parameter are present in this instance then True, otherwise False.</returns>
        public bool IsCompatibleParameter(CompatibleParameters compatibleParameters)
        {
            // Every requested flag must be present. Passing several flags at once requires all of
            // them, and passing none is always true.
            return (_cpf & compatibleParameters) == compatibleParameters;
        }

        #region Constants

        /// <summary>The <see cref="OrderModuleModeExtendedParameterName"/> indicates if a related Stop Loss or Take Profit order should be registered for given order and it is a part of order module parameters</summary>
        public const string OrderModuleModeExtendedParameterName = "Mode";

        /// <summary>The <see cref="CorrelationKey"/> extended parameter for grouping a number of net positions</summary>
        public const string CorrelationKeyExtendedParameterName = "CorrelationKey";

        /// <summary>The CopiedPositionId extended parameter for orders to be copied</summary>
        public const string CopiedPositionIdExtendedParameterName = "CopiedPositionId";

        /// <summary>The RequestCopyTradingMode extended parameter for linked orders</summary>
        public const string RequestCopyTradingModeExtendedParameterName = "RequestCopyTradingMode";

        #region OCO order related constants

        /// <summary>The <see cref="TakeProfitOrderPriceExtendedParameterName"/> is the Take Profit order price.</summary>
        public const string TakeProfitOrderPriceExtendedParameterName = "TakeProfitOrderPrice";

        /// <summary>The <see cref="StopLossOrderPriceExtendedParameterName"/> is the Stop Loss order price.</summary>
        public const string StopLossOrderPriceExtendedParameterName = "StopLossOrderPrice";

        /// <summary>The <see cref="StopLossStopLimitExtendedParameterName"/> is the Stop Loss order stop-limit price.</summary>
        public const string StopLossStopLimitExtendedParameterName = "StopLossStopLimit";

        /// <summary>The <see cref="StopLossOrderTypeExtendedParameterName"/> is the Stop Loss order type.</summary>
        public const string StopLossOrderTypeExtendedParameterName = "StopLossOrderType";

        /// <summary>The <see cref="StopLossTrailingStopPriceChangeThresholdExtendedParameterName"/> is the Stop Loss order trailing stop price change threshold.</summary>
        public const string StopLossTrailingStopPriceChangeThresholdExtendedParameterName = "StopLossTrailingStep";

        /// <summary>The <see cref="StopLossTrailingStopPriceDistanceExtendedParameterName"/> is the Stop Loss order trailing stop price distance.</summary>
        public const string StopLossTrailingStopPriceDistanceExtendedParameterName = "StopLossTrailingStopDistance";

        /// <summary>The <see cref="ShowRelatedOrderWarningsExtendedParameterName"/> is an indicator for the Client Station that related order warnings should be shown to the user.</summary>
        public const string ShowRelatedOrderWarningsExtendedParameterName = "RelatedOrderWarnings";            

        /// <summary>Provides a <see cref="ModuleParameters.OrderModuleModeExtendedParameterName"/> mode where only a Take Profit order should be placed as an additional order, using a <see cref="ModuleParameters.TakeProfitOrderPriceExtendedParameterName"/>.</summary>
        public const string TakeProfitMode = "TakeProfit";
        
        /// <summary>Provides a <see cref="ModuleParameters.OrderModuleModeExtendedParameterName"/> mode where only a Stop Loss order should be placed as an additional order, using <see cref="ModuleParameters.StopLossOrderPriceExtendedParameterName"/>, <see cref="ModuleParameters.StopLossOrderTypeExtendedParameterName"/>, <see cref="ModuleParameters.StopLossTrailingStopPriceChangeThresholdExtendedParameterName"/>, <see cref="ModuleParameters.StopLossTrailingStopPriceDistanceExtendedParameterName"/> and <see cref="ModuleParameters.StopLossStopLimitExtendedParameterName"/>.</summary>
        public const string StopLossMode = "StopLoss";
        
        /// <summary>Provides a <see cref="ModuleParameters.OrderModuleModeExtendedParameterName"/> mode where both Take Profit and Stop Loss orders will be created using the corresponding properties.</summary>
        public const string TakeProfitStopLossMode = "TakeProfitStopLoss";
        
        /// <summary>Provides a <see cref="ModuleParameters.OrderModuleModeExtendedParameterName"/> mode where the whole order group should be treated like an OCO order.</summary>
        public const string OcoMode = "OCO";

        #endregion        

        #endregion
    }
}
