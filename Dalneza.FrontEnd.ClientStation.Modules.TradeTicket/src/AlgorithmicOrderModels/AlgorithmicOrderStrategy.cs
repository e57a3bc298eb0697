/*
 * Models one algorithmic order strategy for a trade ticket. The constructor reads strategy info
 * and a set of parameter configurations, and from them derives which options the strategy
 * supports, their default values and the mandatory parameters. It stores the configurations by
 * meta parameter so callers can set values and enable flags. Validation through the injected
 * validator runs after each such change, when the attached trade interface's Amount changes, and,
 * while IsActive is set, when the exchange rate changes; each run is published through
 * ValidationResult and its change event. ProcessOrder needs SetTradeInterface to have been called
 * first: it copies ticket fields and formatted parameter values into OrderParameters, rolls the
 * effective and expire times into the trading session when the market is closed, converts them
 * from market time to UTC, and asks the trade logic to place the order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.Mits2.Communication.Clients.Enums;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
	/// <summary>
	/// Support flags, defaults and supported-value maps are set only during construction, through
	/// ApplyParameter. Later calls change only parameter values, enable flags, the attached trade
	/// interface and the active flag.
	/// </summary>
	public class AlgorithmicOrderStrategy : IAlgorithmicOrderStrategy, IDisposable, IValidator
	{
		private readonly IAlgorithmicOrderBroker _broker;
		private readonly List<string> _exchanges;

		/// <summary>
		/// Set by SetTradeInterface. ProcessOrder reads it without a null check, so an interface
		/// must be attached before an order is placed. While it is null, Validate skips every
		/// check.
		/// </summary>
		private ITradeInterface _tradeInterface;

		/// <summary>
		/// The constructor does not check this for null. When it is null, Validate returns without
		/// publishing any result.
		/// </summary>
		private readonly IAlgorithmicOrderStrategyValidator _validator;

		/// <summary>
		/// Holds the configurations keyed by meta parameter id. The constructor fills it with Add,
		/// so two configurations with the same id throw ArgumentException.
		/// </summary>
		private readonly Dictionary<AlgorithmicOrderMetaParameter, IAlgorithmicOrderParameterConfiguration> _parameters =
			new Dictionary<AlgorithmicOrderMetaParameter, IAlgorithmicOrderParameterConfiguration>();

		/// <summary>
		/// Each supported-value map pairs a recognized key with the display text that came with it.
		/// An empty map means the option is unsupported, because the matching Supports property
		/// only tests Count.
		/// </summary>
		private readonly Dictionary<AlgorithmicOrderStrategyUrgency, string> _supportedUrgencyLevels =
			new Dictionary<AlgorithmicOrderStrategyUrgency, string>();

		private readonly Dictionary<VolumeReference, string> _supportedVolumeReferences = new Dictionary<VolumeReference, string>();

		private readonly Dictionary<AlgorithmicOrderStrategyExcludedAuction, string> _supportedExcludedAuctions =
			new Dictionary<AlgorithmicOrderStrategyExcludedAuction, string>();

		// valid values: ("NONE", "OPEN", "CLOSE", "BOTH", "ALL") or ("N", "O", "C", "A")
		private readonly Dictionary<string, string> _supportedIncludedAuctions =
			new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

		// valid values: "NORMAL", "OPPORTUNISTIC", "STRICT", "PASSIVE", "AGGRESSIVE", "SUPER-AGGRESSIVE" or "0", "1", 2"
		private readonly Dictionary<string, string> _supportedExecutionStyles = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

		/// <summary>
		/// Every support flag starts false and is only ever set to true, inside ApplyParameter.
		/// </summary>
		private bool _supportsMinimumVolume;
		private bool _supportsLimitPrice;
		private bool _supportsMinimumQuantity;
		private bool _supportsVolumeLimit;
		private bool _supportsDarkPosting;
		private bool _supportsTargetSchedule;
		private bool _supportsDisplayQuantityShares;
		private bool _supportsDisplayQuantityAverageDepth;
		private bool _supportsIWouldLevel;
		private bool _supportsDarkBlockCross;
		private bool _supportsDarkBlockPosting;
		private bool _supportsDarkBlockLimitPrice;
		private bool _supportsNighthawkAllocationRate;

		/// <summary>
		/// ApplyParameter sets this to the volume-target text when the Volume parameter is
		/// mandatory and to the volume-limit text otherwise. It stays empty when the strategy has
		/// no Volume parameter.
		/// </summary>
		private string _volumeLimitText = "";

		/// <summary>
		/// These defaults hold unless ApplyParameter overrides them for a parameter that the
		/// strategy configures.
		/// </summary>
		private AlgorithmicOrderStrategyUrgency _defaultUrgency = AlgorithmicOrderStrategyUrgency.Normal;
		private double _defaultMinimumVolume;
		private double _defaultMinimumQuantity;
		private double _defaultVolumeLimit;
		private VolumeReference _defaultVolumeReference = VolumeReference.Ticker;
		private DarkPostingStrategy _defaultDarkPostingStrategy = DarkPostingStrategy.Normal;
		private readonly int _defaultStartTime = 10;
		private readonly int _defaultEndTime = 16;
		private readonly List<AlgorithmicOrderStrategyExcludedAuction> _defaultExcludedAuctions = new List<AlgorithmicOrderStrategyExcludedAuction>();
		private string _defaultIncludedAuctions = "NONE";
		private string _defaultExecutionStyle = "NORMAL";
		private bool _defaultUseTargetSchedule;
		private readonly DisplayQuantityMode _defaultDisplayQuantityMode = DisplayQuantityMode.Shares;
		private double _defaultDisplayQuantityShares;
		private double _defaultDisplayQuantityAverageDepth = 20;
		private double _defaultIWouldLevel;
		private bool _defaultUseDarkBlockCross;
		private bool _defaultUseDarkBlockPosting;
		private bool _supportsEffectiveTime;
		private bool _supportsExpireTime;
		private double _defaultNighthawkAllocationRate;

		private readonly AlgorithmicOrderStrategyInfo _strategyInfo;
		private readonly IExchangeRateProvider _exchangeRateProvider;
		private readonly IInstrumentTradingSchedulesProvider _instrumentTradingSchedulesProvider;
		/// <summary>
		/// Receives the MetaParameter of every configuration flagged mandatory, in input order.
		/// MandatoryParameters returns this same list instance.
		/// </summary>
		private readonly IList<AlgorithmicOrderMetaParameter> _mandatoryParameters = new List<AlgorithmicOrderMetaParameter>();
		private bool _isActive;
		private IValidationResult _validationResult;

		/// <summary>
		/// Only the two providers, the strategy info and the broker are null-checked; validator,
		/// exchanges and parameters may be null. Each configuration is applied before it is stored,
		/// and one validation pass runs only when a parameter set was supplied.
		/// </summary>
		public AlgorithmicOrderStrategy(
			AlgorithmicOrderStrategyInfo strategyInfo,
			IAlgorithmicOrderBroker broker,
			List<string> exchanges,
			IEnumerable<IAlgorithmicOrderParameterConfiguration> parameters,
			IExchangeRateProvider exchangeRateProvider,
			IInstrumentTradingSchedulesProvider instrumentTradingSchedulesProvider,
			IAlgorithmicOrderStrategyValidator validator)
		{
			if(exchangeRateProvider == null)
				throw new ArgumentNullException(nameof(exchangeRateProvider));

			if(instrumentTradingSchedulesProvider == null)
				throw new ArgumentNullException(nameof(instrumentTradingSchedulesProvider));

			if(strategyInfo == null)
				throw new ArgumentNullException(nameof(strategyInfo));

			if(broker == null)
				throw new ArgumentNullException(nameof(broker));

			_strategyInfo = strategyInfo;
			_exchangeRateProvider = exchangeRateProvider;
			_instrumentTradingSchedulesProvider = instrumentTradingSchedulesProvider;
			_validator = validator;
			_broker = broker;
			_exchanges = exchanges;

			if(parameters != null)
			{
				foreach(IAlgorithmicOrderParameterConfiguration newParam in parameters)
				{
					Dictionary<string, string> values = newParam.ParameterValues;

					ApplyParameter(newParam, values);

					// A configuration without meta parameter info is neither applied nor stored.
					// One with meta info but no OrderParameterInfo is stored, but ApplyParameter
					// skips it.
					if(newParam.OrderMetaParameterInfo != null)
						_parameters.Add((AlgorithmicOrderMetaParameter)newParam.OrderMetaParameterInfo.MetaParameterId, newParam);
				}

				// No trade interface is attached yet, so when a validator exists this pass
				// publishes an empty result as the initial state.
				Validate();
			}
		}

		/// <summary>
		/// Detaches both handlers so the trade interface and the rate provider no longer call back
		/// into this instance. The trade interface reference itself is kept.
		/// </summary>
		public void Dispose()
		{
			if(_tradeInterface != null)
			{
				_tradeInterface.PropertyChanged -= TradeInterfacePropertyChanged;
			}

			if(_exchangeRateProvider != null)
			{
				_exchangeRateProvider.PropertyChanged -= ExchangeRateProviderPropertyChanged;
			}
		}

		/// <summary>
		/// Turns one configuration into support flags, defaults and supported-value maps. Meta
		/// parameters that the switch does not list change nothing except the mandatory list.
		/// </summary>
		private void ApplyParameter(IAlgorithmicOrderParameterConfiguration parameter, Dictionary<string, string> values)
		{
			if(parameter.OrderMetaParameterInfo == null || parameter.OrderParameterInfo == null)
				return;

			// Mandatory status is recorded before the switch, so it covers every meta parameter,
			// including those the switch ignores.
			if(parameter.OrderParameterInfo.IsMandatory)
			{
				_mandatoryParameters.Add(parameter.MetaParameter);
			}

			var metaParam = (AlgorithmicOrderMetaParameter)parameter.OrderMetaParameterInfo.MetaParameterId;

			switch(metaParam)
			{
				case AlgorithmicOrderMetaParameter.EffectiveTime:
					_supportsEffectiveTime = true;
					break;

				case AlgorithmicOrderMetaParameter.ExpireTime:
					_supportsExpireTime = true;
					break;

				case AlgorithmicOrderMetaParameter.LimitPrice:
					_supportsLimitPrice = true;
					break;

				case AlgorithmicOrderMetaParameter.Volume:
					_supportsVolumeLimit = true;
					if(parameter.OrderMetaParameterStrategyInfo != null)
					{
						// When strategy info is present, MaxFloatValue must hold a value; reading
						// Value on an empty nullable throws InvalidOperationException.
						_defaultVolumeLimit = parameter.OrderMetaParameterStrategyInfo.MaxFloatValue.Value;
					}

					if(parameter.OrderParameterInfo.IsMandatory)
					{
						_volumeLimitText = Strings.AlgorithmicOrderVolumeTarget;
						// This special case applies to a mandatory Volume parameter. When the
						// broker name contains a fixed substring and the strategy name contains
						// withvolume (both matched case-insensitively), the default becomes 5,
						// overriding the maximum read above.
						if(_broker.Name.IndexOf("instinet", StringComparison.InvariantCultureIgnoreCase) >= 0
						   && _strategyInfo.Name.IndexOf("withvolume", StringComparison.InvariantCultureIgnoreCase) >= 0)
						{
							_defaultVolumeLimit = 5;
						}
					}
					else
						_volumeLimitText = Strings.AlgorithmicOrderVolumeLimit;

					break;

				case AlgorithmicOrderMetaParameter.Reference:
					// Keys are expected to be single characters. Convert.ToChar(string) throws for
					// null or for any string whose length is not one. The fallback '0' then
					// matches no case, so that key is logged and skipped.
					foreach(string key in values.Keys)
					{
						var refKey = '0';
						try
						{
							refKey = Convert.ToChar(key);
						}
						catch(Exception ex)
						{
							ClientStation.Log.Error($"Failed parsing value \"{key}\" as TargetVolumeReference.", ex);
						}

						string value = values[key];

						switch(refKey)
						{
							case '1':
								_supportedVolumeReferences[VolumeReference.Ticker] = value;
								break;
							case '2':
								// Replace "and" with "&" so it doesn't break beautification
								_supportedVolumeReferences[VolumeReference.TickerUnit] = value.Replace(" and ", " & ");
								break;
						}
					}

					// The default is Ticker even when key '1' was absent and Ticker is missing
					// from the supported map.
					_defaultVolumeReference = VolumeReference.Ticker;

					break;

				case AlgorithmicOrderMetaParameter.ExcludeAuctions:
					foreach(string key in values.Keys)
					{
						char excludeKey = ' ';
						try
						{
							excludeKey = Convert.ToChar(key);
						}
						catch(Exception ex)
						{
							ClientStation.Log.Error($"Failed parsing value \"{key}\" as ExcludeAuctions.", ex);
						}

						// Only keys '1', '3' and '4' are mapped. Any other character, and the ' '
						// fallback used for an unparsable key, is ignored.
						switch(excludeKey)
						{
							case '1':
								_supportedExcludedAuctions[AlgorithmicOrderStrategyExcludedAuction.Open] = values[key];
								break;
							case '3':
								_supportedExcludedAuctions[AlgorithmicOrderStrategyExcludedAuction.Close] = values[key];
								break;
							case '4':
								_supportedExcludedAuctions[AlgorithmicOrderStrategyExcludedAuction.CloseBeforeOpen] = values[key];
								break;
						}
					}
					break;

				case AlgorithmicOrderMetaParameter.includedauctions:
					foreach(string key in values.Keys)
					{
						// A key that matches in any letter case (under CurrentCultureIgnoreCase)
						// is stored under its upper-case spelling. A later key that differs only
						// in case therefore overwrites the earlier text, and unrecognized keys are
						// dropped.
						string includedKey = key ?? "";

						if(string.Equals(includedKey, "NONE", StringComparison.CurrentCultureIgnoreCase))
							_supportedIncludedAuctions["NONE"] = values[key];
						else if(string.Equals(includedKey, "OPEN", StringComparison.CurrentCultureIgnoreCase))
							_supportedIncludedAuctions["OPEN"] = values[key];
						else if(string.Equals(includedKey, "CLOSE", StringComparison.CurrentCultureIgnoreCase))
							_supportedIncludedAuctions["CLOSE"] = values[key];
						else if(string.Equals(includedKey, "BOTH", StringComparison.CurrentCultureIgnoreCase))
							_supportedIncludedAuctions["BOTH"] = values[key];
						else if(string.Equals(includedKey, "ALL", StringComparison.CurrentCultureIgnoreCase))
							_supportedIncludedAuctions["ALL"] = values[key];

						else if(string.Equals(includedKey, "N", StringComparison.CurrentCultureIgnoreCase))
							_supportedIncludedAuctions["N"] = values[key];
						else if(string.Equals(includedKey, "O", StringComparison.CurrentCultureIgnoreCase))
							_supportedIncludedAuctions["O"] = values[key];
						else if(string.Equals(includedKey, "C", StringComparison.CurrentCultureIgnoreCase))
							_supportedIncludedAuctions["C"] = values[key];
						else if(string.Equals(includedKey, "A", StringComparison.CurrentCultureIgnoreCase))
							_supportedIncludedAuctions["A"] = values[key];
					}

					// The default prefers NONE, then N, then whichever key the dictionary
					// enumerates first. With no recognized key the default becomes null, replacing
					// the initial NONE.
					if(_supportedIncludedAuctions.ContainsKey("NONE"))
						_defaultIncludedAuctions = "NONE";
					else if(_supportedIncludedAuctions.ContainsKey("N"))
						_defaultIncludedAuctions = "N";
					else
						_defaultIncludedAuctions = _supportedIncludedAuctions.Keys.FirstOrDefault();
					break;

				case AlgorithmicOrderMetaParameter.TargetSchedule:
					_supportsTargetSchedule = true;
					_defaultUseTargetSchedule = false;
					break;

				case AlgorithmicOrderMetaParameter.UseDarkBlockCross:
					_supportsDarkBlockCross = true;
					_defaultUseDarkBlockCross = true;
					break;

				// The values count alone decides the mode. Exactly one value turns on dark block
				// posting with posting off by default. Any other count, including zero, turns on
				// general dark posting with posting on and the Normal strategy.
				case AlgorithmicOrderMetaParameter.UseDarkBlockPosting:
					// If this was the only param it indicates if the order supports posting into a dark pool
					if(values.Count == 1)
					{
						_supportsDarkBlockPosting = true;
						_defaultUseDarkBlockPosting = false;
					}
					// there are multiple params which indicates all varieties of dark posting
					else
					{
						_supportsDarkPosting = true;
						_defaultUseDarkBlockPosting = true;
						_defaultDarkPostingStrategy = DarkPostingStrategy.Normal;
					}

					break;

				case AlgorithmicOrderMetaParameter.UseDarkBlockLimitPrice:
					_supportsDarkBlockLimitPrice = true;
					break;

				case AlgorithmicOrderMetaParameter.IWouldLevel:
					_supportsIWouldLevel = true;
					_defaultIWouldLevel = 0;
					break;

				// The fixed defaults here are 70 for minimum volume, 0 for minimum quantity,
				// display shares and IWould level, and 20 for average depth.
				case AlgorithmicOrderMetaParameter.MinimumVolume:
					_supportsMinimumVolume = true;
					_defaultMinimumVolume = 70;
					break;

				case AlgorithmicOrderMetaParameter.StrategyUrgency:
					foreach(string key in values.Keys)
					{
						// Keys '1' to '5' map to the urgency levels Low through High. An
						// unparsable key falls back to '0' and is skipped like any unknown key.
						var keyInt = '0';
						try
						{
							keyInt = Convert.ToChar(key);
						}
						catch(Exception ex)
						{
							ClientStation.Log.Error($"Failed parsing value \"{key}\" as StrategyUrgency.", ex);
						}

						switch(keyInt)
						{
							case '1':
								_supportedUrgencyLevels[AlgorithmicOrderStrategyUrgency.Low] = values[key];
								break;
							case '2':
								_supportedUrgencyLevels[AlgorithmicOrderStrategyUrgency.BelowNormal] = values[key];
								break;
							case '3':
								_supportedUrgencyLevels[AlgorithmicOrderStrategyUrgency.Normal] = values[key];
								break;
							case '4':
								_supportedUrgencyLevels[AlgorithmicOrderStrategyUrgency.AboveNormal] = values[key];
								break;
							case '5':
								_supportedUrgencyLevels[AlgorithmicOrderStrategyUrgency.High] = values[key];
								break;
						}
					}

					// Normal is preferred, then the first level enumerated. With no level at all
					// the default is the enum's default value, even though SupportsUrgency is then
					// false.
					if(_supportedUrgencyLevels.ContainsKey(AlgorithmicOrderStrategyUrgency.Normal))
						_defaultUrgency = AlgorithmicOrderStrategyUrgency.Normal;
					else
						_defaultUrgency = _supportedUrgencyLevels.Keys.FirstOrDefault();
					break;

				case AlgorithmicOrderMetaParameter.MinimumQuantity:
					_supportsMinimumQuantity = true;
					_defaultMinimumQuantity = 0;
					break;

				case AlgorithmicOrderMetaParameter.DisplayQuantityShares:
					_supportsDisplayQuantityShares = true;
					_defaultDisplayQuantityShares = 0;
					break;

				case AlgorithmicOrderMetaParameter.DisplayQuantityAverageDepth:
					_supportsDisplayQuantityAverageDepth = true;
					_defaultDisplayQuantityAverageDepth = 20;
					break;

				// Unlike the other cases, this writes into the configuration itself, and only when
				// the configuration is typed as char.
				case AlgorithmicOrderMetaParameter.OpportunisticAggressivenessStrategyId:
					// Default to 0 = Normal
					if(parameter is IAlgorithmicOrderParameterConfiguration<char> opportunisticAggressivenessParameter)
						opportunisticAggressivenessParameter.TypedValue = '0';
					break;

				// The default of 10 applies only when this parameter is present; otherwise the
				// default stays 0.
				case AlgorithmicOrderMetaParameter.AllocationRate:
					_defaultNighthawkAllocationRate = 10;
					_supportsNighthawkAllocationRate = true;
					break;

				case AlgorithmicOrderMetaParameter.ExecutionStyle:
					foreach(string key in values.Keys)
					{
						// Keys are normalized the same way as included auctions: a
						// case-insensitive match, the canonical spelling stored, and unrecognized
						// keys dropped.
						string styleKey = key ?? "";

						if(string.Equals(styleKey, "NORMAL", StringComparison.CurrentCultureIgnoreCase))
							_supportedExecutionStyles["NORMAL"] = values[key];
						else if(string.Equals(styleKey, "OPPORTUNISTIC", StringComparison.CurrentCultureIgnoreCase))
							_supportedExecutionStyles["OPPORTUNISTIC"] = values[key];
						else if(string.Equals(styleKey, "STRICT", StringComparison.CurrentCultureIgnoreCase))
							_supportedExecutionStyles["STRICT"] = values[key];
						else if(string.Equals(styleKey, "PASSIVE", StringComparison.CurrentCultureIgnoreCase))
							_supportedExecutionStyles["PASSIVE"] = values[key];
						else if(string.Equals(styleKey, "AGGRESSIVE", StringComparison.CurrentCultureIgnoreCase))
							_supportedExecutionStyles["AGGRESSIVE"] = values[key];
						else if(string.Equals(styleKey, "SUPER-AGGRESSIVE", StringComparison.CurrentCultureIgnoreCase))
							_supportedExecutionStyles["SUPER-AGGRESSIVE"] = values[key];

						else if(string.Equals(styleKey, "0", StringComparison.CurrentCultureIgnoreCase))
							_supportedExecutionStyles["0"] = values[key];
						else if(string.Equals(styleKey, "1", StringComparison.CurrentCultureIgnoreCase))
							_supportedExecutionStyles["1"] = values[key];
						else if(string.Equals(styleKey, "2", StringComparison.CurrentCultureIgnoreCase))
							_supportedExecutionStyles["2"] = values[key];
					}

					// The default prefers NORMAL, then 0, then the first key enumerated, and is
					// null when no key was recognized.
					if(_supportedExecutionStyles.ContainsKey("NORMAL"))
						_defaultExecutionStyle = "NORMAL";
					else if(_supportedExecutionStyles.ContainsKey("0"))
						_defaultExecutionStyle = "0";
					else
						_defaultExecutionStyle = _supportedExecutionStyles.Keys.FirstOrDefault();
					break;
			}
		}

		#region IAlgorithmicOrderStrategy implementation

		/// <summary>
		/// Returns false without validating when the parameter is unknown or the typed assignment
		/// fails. Only a successful assignment triggers a full Validate pass.
		/// </summary>
		public bool SetParameterValue<T>(AlgorithmicOrderMetaParameter parameter, T value)
		{
			bool ret = false;

			// This guard is needed because SetParameterValueInternal indexes the dictionary
			// directly and would throw KeyNotFoundException for an unknown key.
			if(_parameters.ContainsKey(parameter))
			{
				ret = SetParameterValueInternal(parameter, value);
				if(ret)
					Validate();
			}

			return ret;
		}

		/// <summary>
		/// Picks the typed setter from the configuration's DataType string and converts the boxed
		/// value with the Convert extension. The result is true only when the data type is listed,
		/// the configuration implements the matching generic interface, and conversion and
		/// assignment both finish. Any exception is swallowed and reported as false.
		/// </summary>
		private bool SetParameterValueInternal(AlgorithmicOrderMetaParameter parameter, object value)
		{
			if(value == null)
			{
				return false;
			}

			bool ret = false;
			IAlgorithmicOrderParameterConfiguration param = _parameters[parameter];
			try
			{
				string dataType = param.DataType;
				// For example, DataType QTY sends the value through Convert<double>. When the
				// configuration is not typed as double, the method returns false without assigning
				// anything.
				if(dataType == "INT"
				   || dataType == "LENGTH"
				   || dataType == "NUMINGROUP"
				   || dataType == "SEQNUM"
				   || dataType == "TAGNUM"
				   || dataType == "DAYOFMONTH")
				{
					if(param is IAlgorithmicOrderParameterConfiguration<int> intParam)
					{
						intParam.TypedValue = value.Convert<int>();
						ret = true;
					}
				}
				else if(dataType == "BOOLEAN")
				{
					if(param is IAlgorithmicOrderParameterConfiguration<bool> boolParam)
					{
						boolParam.TypedValue = value.Convert<bool>();
						ret = true;
					}
				}
				else if(dataType == "FLOAT"
						|| dataType == "QTY"
						|| dataType == "PRICE"
						|| dataType == "PRICEOFFSET"
						|| dataType == "AMT"
						|| dataType == "PERCENTAGE")
				{
					if(param is IAlgorithmicOrderParameterConfiguration<double> dblParam)
					{
						dblParam.TypedValue = value.Convert<double>();
						ret = true;
					}
				}
				else if(dataType == "MONTHYEAR"
						|| dataType == "UTCTIMESTAMP"
						|| dataType == "UTCTIMEONLY"
						|| dataType == "UTCDATE"
						|| dataType == "UTCDATEONLY"
						|| dataType == "LOCALMKTDATE")
				{
					if(param is IAlgorithmicOrderParameterConfiguration<DateTime> dateParam)
					{
						dateParam.TypedValue = value.Convert<DateTime>();
						ret = true;
					}
				}
				else if(dataType == "CHAR")
				{
					if(param is IAlgorithmicOrderParameterConfiguration<char> charParam)
					{
						charParam.TypedValue = value.Convert<char>();
						ret = true;
					}
				}
				else if(dataType == "STRING"
						|| dataType == "COUNTRY"
						|| dataType == "CURRENCY"
						|| dataType == "EXCHANGE"
						|| dataType == "DATA")
				{
					if(param is IAlgorithmicOrderParameterConfiguration<string> strParam)
					{
						strParam.TypedValue = value.Convert<string>();
						ret = true;
					}
				}
				else if(dataType == "MULTIPLESTRINGVALUE"
						|| dataType == "MULTIPLECHARVALUE")
				{
					// MULTIPLECHARVALUE is also stored as a list of strings, not a list of chars.
					if(param is IAlgorithmicOrderParameterConfiguration<List<string>> listParam)
					{
						listParam.TypedValue = value.Convert<List<string>>();
						ret = true;
					}
				}
			}
			catch(Exception)
			{
			}

			// A data type not listed above falls through and returns false.
			return ret;
		}

		/// <summary>
		/// Does nothing for an unknown or null configuration. Otherwise it sets the flag and
		/// revalidates, even when the flag did not change.
		/// </summary>
		public void SetParameterEnabled(AlgorithmicOrderMetaParameter parameter, bool value)
		{
			if(_parameters.ContainsKey(parameter))
			{
				IAlgorithmicOrderParameterConfiguration param = _parameters[parameter];
				if(param != null)
				{
					param.Enabled = value;
					Validate();
				}
			}
		}

		/// <summary>
		/// Enabled becomes true exactly for listed parameters and for mandatory ones; every other
		/// stored parameter is disabled. For example, a list holding only LimitPrice, with Volume
		/// mandatory, leaves LimitPrice and Volume enabled and EffectiveTime disabled. One Validate
		/// pass runs after all flags are set.
		/// </summary>
		public void SetParametersEnabled(List<AlgorithmicOrderMetaParameter> parameters)
		{
			foreach(AlgorithmicOrderMetaParameter key in _parameters.Keys)
			{
				IAlgorithmicOrderParameterConfiguration param = _parameters[key];
				if(param != null)
				{
					param.Enabled = parameters.Contains(key) || param.OrderParameterInfo.IsMandatory;
				}
			}

			Validate();
		}

		/// <summary>
		/// An unknown or null configuration reports false.
		/// </summary>
		public bool IsParameterEnabled(AlgorithmicOrderMetaParameter parameter)
		{
			if(_parameters.ContainsKey(parameter))
			{
				IAlgorithmicOrderParameterConfiguration param = _parameters[parameter];
				if(param != null)
				{
					return param.Enabled;
				}
			}

			return false;
		}

		/// <summary>
		/// Re-enables a parameter that is flagged active and mandatory, has a non-empty constant
		/// value and is currently disabled, then resets it to that constant. Parameters without an
		/// IsActive value are skipped. No validation runs here, so callers who need an updated
		/// ValidationResult must trigger it themselves.
		/// </summary>
		public void ApplyConstValuesForRequiredProperties()
		{
			foreach(IAlgorithmicOrderParameterConfiguration param in _parameters.Values)
			{
				if(param.OrderParameterInfo.IsActive.HasValue)
				{
					bool isActiveAndMandatory = param.OrderParameterInfo.IsActive.Value && param.OrderParameterInfo.IsMandatory;
					bool hasConstValue = !string.IsNullOrEmpty(param.OrderParameterInfo.ConstValue);
					if(isActiveAndMandatory && hasConstValue && !param.Enabled)
					{
						// Set the default value for a disabled (NotActive) but mandatory property. 
						// Example: DarkPostingStrategy
						param.Enabled = true;
						param.SetValueToDefaultConstValue();
					}
				}
			}
		}

		/// <summary>
		/// Detaches from the previous interface first so it stops triggering validation here;
		/// passing null only detaches. The new interface's trade logic is stamped with this
		/// strategy's id. No validation runs at once; the next Amount change or another trigger
		/// runs it.
		/// </summary>
		public void SetTradeInterface(ITradeInterface tradeInterface)
		{
			if(_tradeInterface != null)
			{
				_tradeInterface.PropertyChanged -= TradeInterfacePropertyChanged;
			}

			_tradeInterface = tradeInterface;
			if(_tradeInterface != null)
			{
				if(_tradeInterface.TradeLogic != null)
				{
					_tradeInterface.TradeLogic.AlgorithmicOrderStrategyId = _strategyInfo.AlgorithmicOrderStrategyId;
				}

				_tradeInterface.PropertyChanged += TradeInterfacePropertyChanged;
			}
		}

		/// <summary>
		/// Every property name other than Amount, including price changes, is ignored here.
		/// </summary>
		private void TradeInterfacePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string info = e.PropertyName;

			// Validate if we set the Amount on the trade panel/window
			if(info == "Amount")
			{
				Validate();
			}
		}

		/// <summary>
		/// Setting the current value is a no-op, which keeps the rate-provider handler from being
		/// attached twice. Activation subscribes and validates immediately, because rate changes
		/// made while inactive were not observed. Deactivation only unsubscribes.
		/// </summary>
		public bool IsActive
		{
			get => _isActive;

			set
			{
				if(_isActive == value)
					return;

				_isActive = value;

				if(_exchangeRateProvider != null)
				{
					if(_isActive)
					{
						_exchangeRateProvider.PropertyChanged += ExchangeRateProviderPropertyChanged;

						Validate();
					}
					else
					{
						_exchangeRateProvider.PropertyChanged -= ExchangeRateProviderPropertyChanged;
					}
				}
			}
		}

		public double MinimumOrderValueUSD => _strategyInfo.MinAmountUSD;

		/// <summary>
		/// Returns the internal list itself, so changes made by callers affect this strategy.
		/// </summary>
		public IList<AlgorithmicOrderMetaParameter> MandatoryParameters => _mandatoryParameters;

		public int ID => _strategyInfo.AlgorithmicOrderStrategyId;

		public string Name => _strategyInfo.Name;

		public string Description => _strategyInfo.Description;

		public IAlgorithmicOrderBroker Broker => _broker;

		public List<string> Exchanges => _exchanges;

		public InstrumentTypes SupportedInstrumentTypes => (InstrumentTypes)_strategyInfo.InstrumentTypes;

		public AccountType? SupportedAccountType => _strategyInfo.AccountType != null ? (AccountType?)_strategyInfo.AccountType.Value : null;

		/// <summary>
		/// This property is write-only. The value goes to the trade logic of the attached interface
		/// and is silently dropped when no interface or trade logic is attached.
		/// </summary>
		public DurationType[] SupportedOrderDurations
		{
			set
			{
				if(_tradeInterface?.TradeLogic != null)
				{
					_tradeInterface.TradeLogic.AlgorithmicOrderSupportedDurations = value;
				}
			}
		}

		/// <summary>
		/// Support properties for map-based options test whether the map is non-empty; the others
		/// return flags set in ApplyParameter.
		/// </summary>
		public bool SupportsUrgency => _supportedUrgencyLevels.Count > 0;

		public Dictionary<AlgorithmicOrderStrategyUrgency, string> SupportedUrgencyLevels => _supportedUrgencyLevels;

		public bool SupportsMinimumVolume => _supportsMinimumVolume;

		public bool SupportsLimitPrice => _supportsLimitPrice;

		public bool SupportsMinimumQuantity => _supportsMinimumQuantity;

		public bool SupportsVolumeLimit => _supportsVolumeLimit;

		public bool SupportsVolumeReferences => _supportedVolumeReferences.Count > 0;

		public Dictionary<VolumeReference, string> SupportedVolumeReferences => _supportedVolumeReferences;

		public bool SupportsDarkPosting => _supportsDarkPosting;

		public bool SupportsEffectiveTime => _supportsEffectiveTime;

		public bool SupportsExpireTime => _supportsExpireTime;

		public bool SupportsAuctionExclusion => _supportedExcludedAuctions.Count > 0;

		public bool SupportsAuctionInclusion => _supportedIncludedAuctions.Count > 0;

		public Dictionary<AlgorithmicOrderStrategyExcludedAuction, string> SupportedExcludedAuctions => _supportedExcludedAuctions;

		// valid values: ("NONE", "OPEN", "CLOSE", "BOTH", "ALL") or ("N", "O", "C", "A")
		public Dictionary<string, string> SupportedIncludedAuctions => _supportedIncludedAuctions;

		public bool SupportsTargetSchedule => _supportsTargetSchedule;

		public bool SupportsDisplayQuantityShares => _supportsDisplayQuantityShares;

		public bool SupportsDispayQuantityAverageDepth => _supportsDisplayQuantityAverageDepth;

		public bool SupportsIWouldLevel => _supportsIWouldLevel;

		public bool SupportsDarkBlockCross => _supportsDarkBlockCross;

		public bool SupportsDarkBlockPosting => _supportsDarkBlockPosting;

		public bool SupportsDarkBlockLimitPrice => _supportsDarkBlockLimitPrice;

		public bool SupportsNighthawkAllocationRate => _supportsNighthawkAllocationRate;

		public bool SupportsExecutionStyle => _supportedExecutionStyles.Count > 0;

		// valid values: "NORMAL", "OPPORTUNISTIC", "STRICT", "PASSIVE", "AGGRESSIVE", "SUPER-AGGRESSIVE" or "0", "1", 2"
		public Dictionary<string, string> SupportedExecutionStyles => _supportedExecutionStyles;

		public string VolumeLimitText => _volumeLimitText;

		public AlgorithmicOrderStrategyUrgency DefaultUrgency => _defaultUrgency;

		public double DefaultMinimumVolume => _defaultMinimumVolume;

		public double DefaultMinimumQuantity => _defaultMinimumQuantity;

		/// <summary>
		/// Holds the Volume parameter's maximum float value, or 5 in the broker special case, or 0
		/// when there is no Volume parameter or no strategy info for it.
		/// </summary>
		public double DefaultVolumeLimit => _defaultVolumeLimit;

		public VolumeReference DefaultVolumeReference => _defaultVolumeReference;

		public DarkPostingStrategy DefaultDarkPostingStrategy => _defaultDarkPostingStrategy;

		public int DefaultStartTime => _defaultStartTime;

		public int DefaultEndTime => _defaultEndTime;

		public List<AlgorithmicOrderStrategyExcludedAuction> DefaultExcludedAuctions => _defaultExcludedAuctions;

		public string DefaultIncludedAuctions => _defaultIncludedAuctions;

		public string DefaultExecutionStyle => _defaultExecutionStyle;

		public bool DefautUseTargetSchedule => _defaultUseTargetSchedule;

		public DisplayQuantityMode DefaultDisplayQuantityMode => _defaultDisplayQuantityMode;

		public double DefaultDisplayQuantityShares => _defaultDisplayQuantityShares;

		public double DefaultDisplayQuantityAverageDepth => _defaultDisplayQuantityAverageDepth;

		public double DefaultIWouldLevel => _defaultIWouldLevel;

		public bool DefaultUseDarkBlockCross => _defaultUseDarkBlockCross;

		public bool DefaultUseDarkBlockPosting => _defaultUseDarkBlockPosting;

		public double DefaultNighthawkAllocationRate => _defaultNighthawkAllocationRate;

		#region Update OrderParameters

		/// <summary>
		/// Requires an attached trade interface that has trade logic. Builds fresh OrderParameters
		/// from the ticket's current fields, adds the formatted value of each configuration that
		/// yields one, adjusts the effective and expire times, passes the result to the trade logic
		/// and returns the outcome of its placement request.
		/// </summary>
		public bool ProcessOrder()
		{
			var orderParameters = new OrderParameters();
			orderParameters.OrderType = _tradeInterface.OrderType;
			orderParameters.AlgorithmicOrderStrategyId = _strategyInfo.AlgorithmicOrderStrategyId;
			orderParameters.AlgorithmicOrderStrategyDescription = _strategyInfo.Description;
			orderParameters.Amount = _tradeInterface.Amount;
			orderParameters.AlgorithmicOrderParameterList = new AlgorithmicOrderParameterList();
			orderParameters.BuySell = _tradeInterface.BuySell;
			orderParameters.OrderPrice = _tradeInterface.OrderPrice;

			orderParameters.OrderDuration = _tradeInterface.OrderDuration;
			orderParameters.PriceLevel2 = _tradeInterface.PriceLevel2;
			orderParameters.TrailingStopPriceDistance = _tradeInterface.TrailingStopPriceDistance;
			orderParameters.TrailingStopPriceChangeThreshold = _tradeInterface.TrailingStopPriceChangeThreshold;

			// Computed once and passed to every configuration's formatter. A null result from the
			// formatter keeps that parameter out of the order.
			IList<int> activeParameters = GetActiveParameters();

			foreach(IAlgorithmicOrderParameterConfiguration parameter in _parameters.Values)
			{
				object orderParameterValue = parameter.GetFormattedOrderValue(activeParameters);

				if(orderParameterValue != null)
				{
					var tempParam =
						new AlgorithmicOrderParameter<object>(parameter.OrderMetaParameterInfo.MetaParameterId, orderParameterValue);
					orderParameters.AlgorithmicOrderParameterList.Add(tempParam);
				}
			}

			// UtcNow is read once here and passed down, so the schedule lookups for both time
			// parameters share one clock reading.
			PrepareOrderParametersForPlaceOrder(orderParameters, _tradeInterface, _instrumentTradingSchedulesProvider, DateTime.UtcNow);

			_tradeInterface.TradeLogic.SetOrderParameters(orderParameters);

			return _tradeInterface.TradeLogic.RequestPlaceOrder();
		}

		#endregion

		/// <summary>
		/// Attached only while IsActive is true; other property names are ignored.
		/// </summary>
		private void ExchangeRateProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == "ExchangeRate")
			{
				Validate();
			}
		}

		/// <summary>
		/// Returns the ids of configurations that are enabled and whose value is non-null and not
		/// the char 'X'. A string "X" is not excluded, because Equals compares against a boxed
		/// char.
		/// </summary>
		private IList<int> GetActiveParameters()
		{
			return _parameters.Values.Where(x => x.Enabled && x.Value != null && !x.Value.Equals('X')).Select(x => x.ParameterId).ToList();
		}

		/// <summary>
		/// Skips all adjustment when there is no trade interface or instrument, or the instrument
		/// is invalid. Otherwise it finds the effective and expire time parameters; if an id
		/// repeats, the last one wins.
		/// </summary>
		private static void PrepareOrderParametersForPlaceOrder(OrderParameters orderParameters, ITradeInterface tradeInterface,
			IInstrumentTradingSchedulesProvider schedulesProvider, DateTime utcNow)
		{
			if(tradeInterface?.Instrument == null || !tradeInterface.Instrument.IsValid)
				return;

			AlgorithmicOrderParameterList algoParams = orderParameters.AlgorithmicOrderParameterList;
			if(algoParams != null)
			{
				IAlgorithmicOrderParameter parameterExpireTime = null;
				IAlgorithmicOrderParameter parameterEffectiveTime = null;
				foreach(IAlgorithmicOrderParameter parameter in algoParams)
				{
					switch((AlgorithmicOrderMetaParameter)parameter.MetaParameterId)
					{
						case AlgorithmicOrderMetaParameter.EffectiveTime:
							parameterEffectiveTime = parameter;
							break;
						case AlgorithmicOrderMetaParameter.ExpireTime:
							parameterExpireTime = parameter;
							break;
					}
				}

				// The order of these two steps matters. Conversion treats its input as market
				// time, so it must see the rolled values, and the roll must see values not yet
				// converted to UTC.
				RollTimesForwardIfMarketIsClosed(tradeInterface, schedulesProvider, utcNow, parameterEffectiveTime,
					parameterExpireTime);

				ConvertStartEndTradeTimesToUtc(tradeInterface.Instrument, parameterEffectiveTime, parameterExpireTime);
			}
		}

		/// <summary>
		/// Moves the effective time and expiry time into the current or next trading session
		/// when the market is closed or when rolling is forced.
		/// </summary>
		/// <param name="tradeInterface">Trade interface.</param>
		/// <param name="schedulesProvider">Provider of the instrument trading schedules.</param>
		/// <param name="utcNow">Current UTC time.</param>
		/// <param name="effectiveTime">Effective time parameter.</param>
		/// <param name="expireTime">Expire time parameter.</param>
		/// <param name="rollTimesForcibly">Roll the times even if the market is open.</param>
		public static void RollTimesForwardIfMarketIsClosed(ITradeInterface tradeInterface, IInstrumentTradingSchedulesProvider schedulesProvider,
			DateTime utcNow,
			IAlgorithmicOrderParameter effectiveTime, IAlgorithmicOrderParameter expireTime, bool rollTimesForcibly = false)
		{
			// IsMarketClosed reports open when there is no trade logic or market data, so in that
			// case times are rolled only when rollTimesForcibly is set.
			if(IsMarketClosed(tradeInterface) || rollTimesForcibly)
			{
				RollStartEndTradeTimesForward(tradeInterface.Instrument, effectiveTime, expireTime, schedulesProvider, utcNow);
			}
		}

		/// <summary>
		/// Converts the start and end trade times to UTC.
		/// </summary>
		/// <param name="instrument">Instrument.</param>
		/// <param name="effectiveTime">Effective time.</param>
		/// <param name="expireTime">Expire time.</param>
		private static void ConvertStartEndTradeTimesToUtc(InstrumentData instrument, IAlgorithmicOrderParameter effectiveTime,
			IAlgorithmicOrderParameter expireTime)
		{
			if(effectiveTime != null)
			{
				DateTime effectiveDateTime = DateTime.FromOADate(((double)effectiveTime.ValueAsObject));
				effectiveDateTime = TimeZoneHelper.GetUtcTimeFromMarketTime(instrument, effectiveDateTime);

				// The UTC result is written back in the same OA date form, so the fractional part
				// is still the time of day; 0.5 is noon.
				effectiveTime.UpdateValue(effectiveDateTime.ToOADate());
			}

			if(expireTime != null)
			{
				DateTime expireDateTime = DateTime.FromOADate(((double)expireTime.ValueAsObject));

				expireDateTime = TimeZoneHelper.GetUtcTimeFromMarketTime(instrument, expireDateTime);

				expireTime.UpdateValue(expireDateTime.ToOADate());
			}
		}

		/// <summary>
		/// Rolls the start and end trade times to next start and end trade times if needs. 
		/// </summary>
		/// <param name="instrument">Instrument.</param>
		/// <param name="effectiveTime">Effective time.</param>
		/// <param name="expireTime">Expire time.</param>
		/// <param name="schedulesProvider">Provider of the instrument trading schedules.</param>
		/// <param name="utcNow">Current UTC time.</param>
		private static void RollStartEndTradeTimesForward(InstrumentData instrument, IAlgorithmicOrderParameter effectiveTime,
			IAlgorithmicOrderParameter expireTime,
			IInstrumentTradingSchedulesProvider schedulesProvider,
			DateTime utcNow)
		{
			// Without an exchange time zone the values are left unrolled, although the conversion
			// to UTC still runs afterwards.
			if(instrument.Exchange == null || !instrument.Exchange.TimeZoneId.HasValue)
				return;

			if(effectiveTime != null)
			{
				CorrectEffectiveTime(instrument, effectiveTime, schedulesProvider, utcNow);
			}

			if(expireTime != null)
			{
				CorrectExpireTime(instrument, expireTime, schedulesProvider, utcNow);
			}
		}

		private static void CorrectExpireTime(InstrumentData instrument, IAlgorithmicOrderParameter expireTime,
			IInstrumentTradingSchedulesProvider schedulesProvider, DateTime utcNow)
		{
			// The schedule is fetched for utcNow. If the stored value cannot be read as an OA
			// date, the failure is logged and the session end time is used instead, which
			// ChooseValidTradeTime then keeps.
			TradingTimesInfo tradingTimes = schedulesProvider.GetStartEndTimes(instrument, utcNow);
			DateTime parameterValue = tradingTimes.EndTime;

			try
			{
				parameterValue = DateTime.FromOADate(Convert.ToDouble(expireTime.ValueAsObject));
			}
			catch(Exception ex)
			{
				ClientStation.Log.Error($"Failed parsing value \"{expireTime.ValueAsObject}\" as expire time OA date.", ex);
			}

			DateTime tradeTime = ChooseValidTradeTime(tradingTimes, parameterValue, false);
			expireTime.UpdateValue(tradeTime.ToOADate());
		}

		private static void CorrectEffectiveTime(InstrumentData instrument, IAlgorithmicOrderParameter effectiveTime,
			IInstrumentTradingSchedulesProvider schedulesProvider, DateTime utcNow)
		{
			// Mirrors CorrectExpireTime: an unreadable value becomes the session start, and
			// out-of-window times fall back to the start time.
			TradingTimesInfo tradingTimes = schedulesProvider.GetStartEndTimes(instrument, utcNow);
			DateTime parameterValue = tradingTimes.StartTime;

			try
			{
				parameterValue = DateTime.FromOADate(Convert.ToDouble(effectiveTime.ValueAsObject));
			}
			catch(Exception ex)
			{
				ClientStation.Log.Error($"Failed parsing value \"{effectiveTime.ValueAsObject}\" as effective time OA date.", ex);
			}

			DateTime tradeTime = ChooseValidTradeTime(tradingTimes, parameterValue, true);
			effectiveTime.UpdateValue(tradeTime.ToOADate());
		}

		/// <summary>
		/// Moves the date forward to the session start date when the value lies on an earlier day;
		/// later dates are kept. The time of day is kept only when it lies strictly between the
		/// session's start and end times of day. Otherwise it is replaced by the start time for the
		/// effective time or the end time for the expire time.
		/// </summary>
		private static DateTime ChooseValidTradeTime(TradingTimesInfo tradingTimes, DateTime parameterValue, bool fallbackToStartTime)
		{
			// Refresh date of the trade.
			DateTime validTradeDate = tradingTimes.StartTime.Date > parameterValue.Date ? tradingTimes.StartTime.Date : parameterValue.Date;
			// Example, for a session from 09:30 to 16:00 on day D: an effective time of 08:00 on
			// the day before becomes D 09:30. An expire time of 17:00 on D+1 keeps D+1 and becomes
			// 16:00. An expire time of 12:00 on D stays as it is. Exactly 09:30 or 16:00 counts as
			// outside the window.
			TimeSpan tradeTime = parameterValue.TimeOfDay;

			if(tradingTimes.StartTime.TimeOfDay >= tradeTime || tradeTime >= tradingTimes.EndTime.TimeOfDay)
				tradeTime = fallbackToStartTime ? tradingTimes.StartTime.TimeOfDay : tradingTimes.EndTime.TimeOfDay;
			return validTradeDate.Add(tradeTime);
		}

		/// <summary>
		/// Reports closed only when market data exists and carries the MarketClosed price
		/// attribute. A missing interface, trade logic or market data counts as open.
		/// </summary>
		private static bool IsMarketClosed(ITradeInterface tradeInterface)
		{
			bool isClosed = false;
			if(tradeInterface != null && tradeInterface.TradeLogic != null)
			{
				TradeValidationMarketData mktData = tradeInterface.TradeLogic.GetMarketData();
				isClosed = mktData != null && (mktData.PriceAttributes & PriceAttributes.MarketClosed) != 0;
			}

			return isClosed;
		}

		#endregion

		#region IValidator implementation

		/// <summary>
		/// Every assignment, even of an equal result, raises ValidationResultChanged.
		/// </summary>
		public IValidationResult ValidationResult
		{
			get => _validationResult;
			private set
			{
				_validationResult = value;
				OnValidationResultChanged();
			}
		}

		public event EventHandler ValidationResultChanged;

		private void OnValidationResultChanged()
		{
			ValidationResultChanged.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Rebuilds the full list of findings on each call and publishes it in place of the
		/// previous result. Without a validator nothing is published, and without a trade interface
		/// an empty result is published. Checks run in a fixed order: order quantity against the
		/// USD minimum, the amount checks for display and minimum quantity, the two quantity
		/// fields, the time fields, minimum volume against volume, then the remaining parameters.
		/// </summary>
		public void Validate()
		{
			if(_validator == null)
				return;

			var validationInfo = new List<IValidationInfo>();

			if(_tradeInterface != null)
			{
				if(_tradeInterface.TradeLogic != null)
				{
					// Needs trade logic because it reads the logic's order price along with the
					// ticket amount, the instrument and the USD exchange rate.
					_validator.ValidateOrderQuantity(_exchangeRateProvider.USDExchangeRate, MinimumOrderValueUSD, _tradeInterface.TradeLogic.OrderPrice,
						_tradeInterface.Amount, _tradeInterface.Instrument, validationInfo);

					ValidateAmountProperty(validationInfo, AlgorithmicOrderMetaParameter.DisplayQuantityShares);

					ValidateAmountProperty(validationInfo, AlgorithmicOrderMetaParameter.MinimumQuantity);
				}

				if(_parameters != null)
				{
					// Validate min quantity
					if(_parameters.ContainsKey(AlgorithmicOrderMetaParameter.MinimumQuantity))
					{
						IAlgorithmicOrderParameterConfiguration minQuantityParam = _parameters[AlgorithmicOrderMetaParameter.MinimumQuantity];
						if(minQuantityParam.Enabled)
						{
							double tradeAmount = _tradeInterface.Amount;
							// The cast requires the stored value to be a boxed double. A value of
							// another type throws InvalidCastException, and null throws
							// NullReferenceException.
							double minQuantity = (double)minQuantityParam.Value;
							_validator.ValidateMinimumQuantityField(tradeAmount, minQuantity, validationInfo);
						}
					}

					// Validate display quantity
					if(_parameters.ContainsKey(AlgorithmicOrderMetaParameter.DisplayQuantityShares))
					{
						IAlgorithmicOrderParameterConfiguration displayQuantityParam = _parameters[AlgorithmicOrderMetaParameter.DisplayQuantityShares];
						if(displayQuantityParam.Enabled)
						{
							double tradeAmount = _tradeInterface.Amount;
							double displayQuantityShares = (double)displayQuantityParam.Value;
							_validator.ValidateDisplayQuantityField(tradeAmount, displayQuantityShares, validationInfo);
						}
					}

					// Validate start end times
					DateTime parameterTradingDate = DateTime.UtcNow;
					TradingTimesInfo marketTimes = _instrumentTradingSchedulesProvider.GetStartEndTimes(_tradeInterface.Instrument, parameterTradingDate);

					// TryGetValue leaves a missing EffectiveTime or ExpireTime configuration null,
					// and the validator receives it that way.
					_parameters.TryGetValue(AlgorithmicOrderMetaParameter.EffectiveTime, out IAlgorithmicOrderParameterConfiguration startTimeParameter);
					_parameters.TryGetValue(AlgorithmicOrderMetaParameter.ExpireTime, out IAlgorithmicOrderParameterConfiguration endTimeParameter);

					_validator.ValidateTimeFields(startTimeParameter, endTimeParameter, marketTimes,
						_tradeInterface.Instrument, validationInfo, parameterTradingDate, IsMarketClosed(_tradeInterface));

					// Validate min volume parameter
					_parameters.TryGetValue(AlgorithmicOrderMetaParameter.MinimumVolume, out IAlgorithmicOrderParameterConfiguration minVolumeParameter);
					_parameters.TryGetValue(AlgorithmicOrderMetaParameter.Volume, out IAlgorithmicOrderParameterConfiguration maxVolumeParameter);

					_validator.ValidateMinVolumeParameter(minVolumeParameter, maxVolumeParameter, validationInfo);

					// Validate other parameters
					IList<int> activeParameters = GetActiveParameters();
					// Uses the same active-id rule as ProcessOrder, so validation and placement
					// agree on which parameters count.
					_validator.ValidateParameters(_parameters.Values, activeParameters, _tradeInterface.Instrument, validationInfo);
				}
			}

			// The result is assigned even when the list is empty, which clears earlier findings.
			ValidationResult = new ValidationResult(validationInfo, null);
		}

		/// <summary>
		/// Checks a quantity-type parameter as if it were the order amount. It takes the trade
		/// logic's order parameters, replaces Amount with the parameter value and runs a remote
		/// validation. It then copies the first finding whose source is Amount back under the
		/// parameter's own validation source name. A disabled or unknown parameter adds nothing.
		/// </summary>
		private void ValidateAmountProperty(List<IValidationInfo> results, AlgorithmicOrderMetaParameter metaParam)
		{
			if(_parameters.ContainsKey(metaParam))
			{
				OrderParameters orderParameters = _tradeInterface.TradeLogic.GetOrderParameters();
				IAlgorithmicOrderParameterConfiguration param = _parameters[metaParam];
				if(!param.Enabled)
					return;

				// orderParameters is our temporary OrderParameters
				orderParameters.Amount = (double)param.Value;

				var validationResult = new ValidationResult(null, null);

				_tradeInterface.TradeLogic.ValidateOrder(orderParameters, OrderValidationOptions.ValidateRemotely, validationResult,
					null, null);

				if(validationResult.ValidationEntries != null)
				{
					// Only the first entry whose source is Amount is kept; findings from any other
					// source are ignored.
					IValidationInfo amountValidationInfo = validationResult.ValidationEntries.FirstOrDefault(x => x.Source == "Amount");
					if(amountValidationInfo != null)
					{
						var info = new ValidationInfo(amountValidationInfo.Status, metaParam.ValidationSourceName(), amountValidationInfo.Message);
						results.Add(info);
					}
				}
			}
		}

		#endregion
	}
}
