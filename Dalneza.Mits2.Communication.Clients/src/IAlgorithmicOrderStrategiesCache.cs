using System;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Exposes functionality for the algorithmic order strategies cache. It dynamically retrieves information on algorithmic order strategies (algoTrading) (if any).
    /// </summary>
    public interface IAlgorithmicOrderStrategiesCache : IDisposable
    {
        #region Public Properties

        /// <summary>
        /// Retrieves the algorithmic order strategies.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> Strategies { get; }

        /// <summary>
        /// Retrieves the algorithmic order strategy groups.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderStrategyGroupInfo> StrategyGroups { get; }

        /// <summary>
        /// Retrieves the algorithmic order strategy exchanges.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderStrategyExchangeInfo> StrategyExchanges { get; }

        /// <summary>
        /// Retrieves the stp broker names and IDs AlgoTrading STP Brokers.
        /// </summary>
        AlgorithmicOrderInfoList<StpBrokerNamesAndIdsInfo> StpBrokerNamesAndIds { get; }

        /// <summary>
        /// Retrieves the algorithmic order parameters.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderParameterInfo> OrderParameters { get; }

        /// <summary>
        /// Retrieves the algorithmic order parameter conditions.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderParameterConditionInfo> OrderParameterConditions { get; }

        /// <summary>
        /// Retrieves the algorithmic order parameter patterns.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderParameterPatternInfo> OrderParameterPatterns { get; }

        /// <summary>
        /// Retrieves the algorithmic order parameter rules.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderParameterRuleInfo> OrderParameterRules { get; }

        /// <summary>
        /// Retrieves the algorithmic order meta-parameters.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterInfo> OrderMetaParameters { get; }

        /// <summary>
        /// Retrieves the algorithmic order meta-parameter strategies.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterStrategyInfo> OrderMetaParameterStrategies { get; }

        /// <summary>
        /// Retrieves the algorithmic order meta-parameter types.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterTypeInfo> OrderMetaParameterTypes { get; }

        /// <summary>
        /// Retrieves the algorithmic order meta-parameter value keys.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterValueKeyInfo> OrderMetaParameterValueKeys { get; }

        /// <summary>
        /// Retrieves the algorithmic order valid meta-parameter values.
        /// </summary>
        AlgorithmicOrderInfoList<AlgorithmicOrderValidMetaParameterValueInfo> OrderValidMetaParameterValues { get; }

        /// <summary>
        /// Indicates if the cache comprises data or not.
        /// </summary>
        bool DataReady { get; }

        /// <summary>
        /// Indicates if the cache has the algorithmic order files or not.
        /// </summary>
        bool FilesReady { get; set; }

        /// <summary>
        /// Indicates if the cache building fails or not.
        /// </summary>
        bool CacheBuildingFailed { get; }

        /// <summary>
        /// Indicates if the cache is to be used or not.
        /// </summary>
        bool IsCacheToBeUsed { get; }

        #endregion
        #region Events

        /// <summary>
        /// This event is raised when new data are retrieved into the cache.
        /// </summary>
        event EventHandler AlgorithmicOrderStrategiesCacheUpdated;

        #endregion
    }
}
