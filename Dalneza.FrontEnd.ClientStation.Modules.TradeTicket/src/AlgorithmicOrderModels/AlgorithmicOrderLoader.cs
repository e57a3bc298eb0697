/*
 * Turns the raw records in an algorithmic order strategies cache into client-side brokers,
 * strategy groups and strategies. LoadAlgorithmicOrderData first joins rules, patterns and
 * conditions into a map from strategy id to rules. It then walks every group and its active
 * strategies, resolving for each strategy its broker, exchanges, parameter configurations and
 * rules. Results are appended to Brokers and StrategyGroups, which GetDefaultStrategy later
 * searches. The lists are never cleared, so each successful load adds to what is already there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
	public class AlgorithmicOrderLoader
	{
		private readonly IAlgorithmicOrderParameterConfigurationFactory _configFactory;

		private IAlgorithmicOrderStrategiesCache _cache;
		private IList<IAlgorithmicOrderStrategyGroup> _strategyGroups = new List<IAlgorithmicOrderStrategyGroup>();
		private IList<IAlgorithmicOrderBroker> _brokers = new List<IAlgorithmicOrderBroker>();
		/// <summary>
		/// Rebuilt at the start of each successful load and read by GetRules(strategy), which
		/// returns null while this is still unset.
		/// </summary>
		private Dictionary<int, List<IAlgorithmicOrderParameterRule>> _strategyIDToRuleMap;

		public AlgorithmicOrderLoader() : this(new AlgorithmicOrderParameterConfigurationFactory())
		{
		}

		/// <summary>
		/// The factory turns each parameter and its meta parameter data into the configuration
		/// object a strategy holds.
		/// </summary>
		public AlgorithmicOrderLoader(IAlgorithmicOrderParameterConfigurationFactory configFactory)
		{
			_configFactory = configFactory;
		}

		public IAlgorithmicOrderStrategiesCache Cache
		{
			get { return _cache; }
			set { _cache = value; }
		}

		public IList<IAlgorithmicOrderStrategyGroup> StrategyGroups
		{
			get { return _strategyGroups; }
			set { _strategyGroups = value; }
		}

		public IList<IAlgorithmicOrderBroker> Brokers
		{
			get { return _brokers; }
			set { _brokers = value; }
		}

		/// <summary>
		/// Returns false and changes nothing when no cache is set or its data is not ready;
		/// otherwise it returns true, even if no group ends up with a strategy.
		/// </summary>
		public bool LoadAlgorithmicOrderData(IExchangeRateProvider exchangeRateProvider, IInstrumentTradingSchedulesProvider instrumentTradingSchedulesProvider)
		{
			if (_cache == null || !_cache.DataReady)
				return false;

			_strategyIDToRuleMap = BuildStrategyIdToRuleMappings();
			var validator = new AlgorithmicOrderStrategyValidator();

			var brokerLookup = new Dictionary<int, IAlgorithmicOrderBroker>();
			foreach (StpBrokerNamesAndIdsInfo info in _cache.StpBrokerNamesAndIds)
			{
				var broker = new AlgorithmicOrderBroker(info.Name);
				Brokers.Add(broker);
				// The indexer lets a repeated broker id overwrite the earlier lookup entry, while
				// both brokers still go into Brokers.
				brokerLookup[info.Id] = broker;
			}

			var metaParamLookup = new Dictionary<int, AlgorithmicOrderMetaParameterInfo>();
			foreach (var metaParameter in _cache.OrderMetaParameters)
			{
				// Add throws ArgumentException if two meta parameters share an id.
				metaParamLookup.Add(metaParameter.MetaParameterId, metaParameter);
			}

			foreach(var groupInfo in _cache.StrategyGroups)
			{
				var strategies = new List<IAlgorithmicOrderStrategy>();

				// Every strategy is scanned once per group, and only those whose group id matches
				// the current group are kept.
				foreach (var strategyInfo in _cache.Strategies)
				{
					// A strategy that is inactive or disabled for the client is skipped without
					// any log entry.
					if (!strategyInfo.IsActive || strategyInfo.IsClientEnabled == false)
						continue;

					if (strategyInfo.AlgorithmicOrderStrategyGroupId != groupInfo.Id)
						continue;

					IAlgorithmicOrderBroker broker;
					brokerLookup.TryGetValue(strategyInfo.BrokerId, out broker);
					// A strategy with an unknown broker id is logged and dropped, and the rest of
					// the load carries on.
					if (broker == null)
					{
						ClientStation.Log.ErrorFormat("Failed to find broker information for broker id {0}. Strategy #{1} - '{2}' will not be available!",
							strategyInfo.BrokerId, strategyInfo.AlgorithmicOrderStrategyId, strategyInfo.Name);
						continue;
					}

					List<string> exchanges = GetExchanges(strategyInfo);
					// GetParameters returns only active parameters that have a meta parameter id,
					// so only those produce configurations.
					var parameters = GetParameters(strategyInfo);
					// Null when the strategy has no active rule. GetRules(paramInfo, rules) then
					// passes null, not an empty list, to the factory.
					var rules = GetRules(strategyInfo);
					var configurations = new List<IAlgorithmicOrderParameterConfiguration>();

					foreach (var p in parameters)
					{
						AlgorithmicOrderParameterInfo paramInfo = p.Key;
						Dictionary<string, string> metaParamValues = p.Value;

						AlgorithmicOrderMetaParameterStrategyInfo orderMetaParameterStrategy = null;
						// The first record matching both the meta parameter and the strategy wins;
						// if none matches, null goes to the factory.
						foreach (var info in _cache.OrderMetaParameterStrategies)
						{
							if (info.MetaParameterId == paramInfo.MetaParameterId && info.AlgorithmicOrderStrategyId == paramInfo.AlgorithmicOrderStrategyId)
							{
								orderMetaParameterStrategy = info;
								break;
							}
						}

						IList<IAlgorithmicOrderParameterRule> paramRules = GetRules(paramInfo, rules);

						// The indexer throws KeyNotFoundException when the id has no record in the
						// cache's meta parameters.
						AlgorithmicOrderMetaParameterInfo metaParam = (paramInfo.MetaParameterId == null) ? null : metaParamLookup[paramInfo.MetaParameterId.Value];

						IAlgorithmicOrderParameterConfiguration config = _configFactory.CreateParameterConfig(paramInfo, metaParam, orderMetaParameterStrategy, paramRules, metaParamValues);
						configurations.Add(config);
					}

					IAlgorithmicOrderStrategy strategy = new AlgorithmicOrderStrategy(strategyInfo, broker, exchanges, configurations, exchangeRateProvider, instrumentTradingSchedulesProvider, validator);
					strategies.Add(strategy);
				}

				// Groups left with no strategy are not added, so StrategyGroups holds only
				// non-empty groups.
				if (strategies.Count > 0)
				{
					IAlgorithmicOrderStrategyGroup strategyGroup = new AlgorithmicOrderStrategyGroup(strategies, groupInfo.Name, groupInfo.Description,
						groupInfo.MonitorAsOrderType, groupInfo.SupportedDurations);
					_strategyGroups.Add(strategyGroup);
				}
			}

			return true;

		}

		/// <summary>
		/// Groups are visited in name order. The first strategy that lists the exchange, has every
		/// bit of type in its supported instrument types, and has either no account type or the
		/// given one supplies the broker. For example, if type has two flags set, a strategy
		/// supporting only one of them is passed over.
		/// </summary>
		public void GetDefaultStrategy(string exchange, InstrumentTypes type, AccountType accountType, out IAlgorithmicOrderStrategyGroup group, out IAlgorithmicOrderBroker broker)
		{
			group = null;
			broker = null;

			foreach (IAlgorithmicOrderStrategyGroup sg in StrategyGroups.Where(sg => sg.HasStrategyForExchange(exchange, type, accountType)).OrderBy(sg => sg.Name))
			{
				// Group is assigned before the strategy check. If no group yields a match, group
				// is left as the last group visited and broker stays null.
				group = sg;
				if (group.Strategies != null)
				{
					IAlgorithmicOrderStrategy strategy = group.Strategies.FirstOrDefault(strat => strat.Exchanges.Contains(exchange) &&
						(strat.SupportedInstrumentTypes & type) == type &&
						(strat.SupportedAccountType == null || strat.SupportedAccountType == accountType));
					if (strategy != null)
					{
						broker = strategy.Broker;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Returns null for null rules; otherwise it returns the rules whose parameter list
		/// contains this parameter's id, which may be an empty list. The cast throws
		/// InvalidCastException for any other rule implementation.
		/// </summary>
		private IList<IAlgorithmicOrderParameterRule> GetRules(AlgorithmicOrderParameterInfo parameter, IEnumerable<IAlgorithmicOrderParameterRule> rules)
		{
			if (rules == null)
				return null;
			var paramRules = new List<IAlgorithmicOrderParameterRule>();
			foreach (var r in rules)
			{
				var rule = (AlgorithmicOrderParameterRule)r;
				if (rule.Parameters != null && rule.Parameters.Contains(parameter.ParameterId))
				{
					paramRules.Add(rule);
				}
			}
			return paramRules;
		}

		/// <summary>
		/// Names keep the order they have in the cache, and duplicates are kept.
		/// </summary>
		private List<string> GetExchanges(AlgorithmicOrderStrategyInfo strategy)
		{
			var exchanges = new List<string>();
			foreach (var exchange in _cache.StrategyExchanges)
			{
				if (exchange.AlgorithmicOrderStrategyId == strategy.AlgorithmicOrderStrategyId)
				{
					exchanges.Add(exchange.Name);
				}
			}
			return exchanges;
		}

		private List<IAlgorithmicOrderParameterRule> GetRules(AlgorithmicOrderStrategyInfo strategy)
		{
			List<IAlgorithmicOrderParameterRule> rules = null;
			if (_strategyIDToRuleMap != null)
			{
				_strategyIDToRuleMap.TryGetValue(strategy.AlgorithmicOrderStrategyId, out rules);
			}
			return rules;
		}

		/// <summary>
		/// Inactive rules are skipped. For each active rule, the indexers throw
		/// KeyNotFoundException if it has no pattern or if one of its patterns has no condition.
		/// </summary>
		private Dictionary<int, List<IAlgorithmicOrderParameterRule>> BuildStrategyIdToRuleMappings()
		{
			var mapping = new Dictionary<int, List<IAlgorithmicOrderParameterRule>>();

			var ruleIdToPatternsMappings = BuildRuleIdToPatternMappings();
			var patternIdToConditionsMappings = BuildPatternIdToConditionMappings();

			foreach(var ruleInfo in _cache.OrderParameterRules)
			{
				if (ruleInfo.IsActive == false)
					continue;

				var patterns = new List<IAlgorithmicOrderParameterPattern>();
				foreach (var patternInfo in ruleIdToPatternsMappings[ruleInfo.RuleId])
				{
					List<AlgorithmicOrderParameterConditionInfo> conditions = patternIdToConditionsMappings[patternInfo.PatternId];
					var pattern = new AlgorithmicOrderParameterPattern(patternInfo, conditions);
					patterns.Add(pattern);
				}

				if (mapping.ContainsKey(ruleInfo.AlgorithmicOrderStrategyId))
					mapping[ruleInfo.AlgorithmicOrderStrategyId].Add(new AlgorithmicOrderParameterRule(ruleInfo, patterns));
				else
					mapping.Add(ruleInfo.AlgorithmicOrderStrategyId, new List<IAlgorithmicOrderParameterRule> { new AlgorithmicOrderParameterRule(ruleInfo, patterns) });
			}

			return mapping;
		}

		/// <summary>
		/// Groups patterns by rule id and keeps their order from the cache.
		/// </summary>
		private Dictionary<int, List<AlgorithmicOrderParameterPatternInfo>> BuildRuleIdToPatternMappings()
		{
			var mapping = new Dictionary<int, List<AlgorithmicOrderParameterPatternInfo>>();

			foreach (var patternInfo in _cache.OrderParameterPatterns)
			{
				if (mapping.ContainsKey(patternInfo.RuleId))
					mapping[patternInfo.RuleId].Add(patternInfo);
				else
					mapping.Add(patternInfo.RuleId, new List<AlgorithmicOrderParameterPatternInfo> { patternInfo });
			}

			return mapping;
		}

		/// <summary>
		/// Groups conditions by pattern id and keeps their order from the cache.
		/// </summary>
		private Dictionary<int, List<AlgorithmicOrderParameterConditionInfo>> BuildPatternIdToConditionMappings()
		{
			var mapping = new Dictionary<int, List<AlgorithmicOrderParameterConditionInfo>>();

			foreach (var conditionInfo in _cache.OrderParameterConditions)
			{
				if (mapping.ContainsKey(conditionInfo.PatternId))
					mapping[conditionInfo.PatternId].Add(conditionInfo);
				else
					mapping.Add(conditionInfo.PatternId, new List<AlgorithmicOrderParameterConditionInfo> { conditionInfo });
			}

			return mapping;
		}

		/// <summary>
		/// Maps each qualifying parameter to a dictionary from valid value to description. The
		/// valid values are those of the same strategy and meta parameter.
		/// </summary>
		private Dictionary<AlgorithmicOrderParameterInfo, Dictionary<string, string>> GetParameters(AlgorithmicOrderStrategyInfo strategyInfo)
		{
			var parameters = new Dictionary<AlgorithmicOrderParameterInfo, Dictionary<string, string>>();
			foreach (var parameter in _cache.OrderParameters)
			{
				if (parameter.AlgorithmicOrderStrategyId != strategyInfo.AlgorithmicOrderStrategyId || parameter.IsActive == false)
					continue;

				if (parameter.MetaParameterId != null)
				{
					var map = new Dictionary<string, string>();

					foreach (AlgorithmicOrderValidMetaParameterValueInfo valueInfo in _cache.OrderValidMetaParameterValues)
					{
						if (valueInfo.AlgorithmicOrderStrategyId == strategyInfo.AlgorithmicOrderStrategyId &&
						    valueInfo.MetaParametersId == parameter.MetaParameterId)
						{
							// Stays empty when no value key matches. Because the loop does not
							// break, the last matching key sets the description.
							string descr = "";
							foreach (var info in _cache.OrderMetaParameterValueKeys)
							{
								if (info.KeyId == valueInfo.ValueKeyId && info.MetaParameterId == parameter.MetaParameterId)
									descr = info.Description;
							}

							// A value that appears twice keeps the description from its last
							// occurrence.
							map[valueInfo.Value] = descr;
						}

					}
					parameters[parameter] = map;
				}


			}
			return parameters;
		}
	}
}
