/*
 * Holds the algorithmic order reference data of one connection: thirteen read-only lists, among
 * them strategies, parameters, rules and meta-parameter data, each read from its own named part of
 * one cache file. A load runs on a background thread through an asynchronous delegate, and it
 * starts only once the connection's tradable instruments and module list are ready and FilesReady
 * has been set true; a second load is refused while one is pending. The pending result is
 * collected on the connection's synchronizing thread, or else by the next property read that finds
 * its list still null, and collecting it raises AlgorithmicOrderStrategiesCacheUpdated. New lists
 * replace the stored ones only if every part was read without error; otherwise the earlier lists
 * stay in place. The Strategies list is further narrowed to the strategies valid for the current
 * client type.
 */
namespace Dalneza.Mits2.Communication.Clients
{
using System;
using Internal;
using static Instruments.InstrumentBuilder;
using AlgorithmicOrders;

/// <summary>
/// Its data comes only from the cache file parts, never from connection messages, so the message
/// hooks below decline every type.
/// </summary>
internal class AlgorithmicOrderStrategiesCache : ConnectionSubObject, IAlgorithmicOrderStrategiesCache
{
    #region consts
    /// <summary>
    /// This is the single file that all thirteen cache parts read from; IsCacheToBeUsed also
    /// compares it, ignoring case, against the connection's module names.
    /// </summary>
    private const string CacheFile = "InstrumentCache.AlgoStrategies.xic";
    #endregion

    #region fields
    /// <summary>
    /// Holds every strategy as loaded, before the client-type filter; callers only ever see the
    /// filtered copy through Strategies.
    /// </summary>
    private AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> _strategies;
    /// <summary>
    /// A subset of _strategies built on first read; it is reset to null whenever _strategies is
    /// replaced or cleared, so it is never built from a stale list.
    /// </summary>
    private AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> _filteredStrategies;
    private AlgorithmicOrderInfoList<AlgorithmicOrderStrategyGroupInfo> _strategyGroups;
    private AlgorithmicOrderInfoList<AlgorithmicOrderStrategyExchangeInfo> _strategyExchanges;
    private AlgorithmicOrderInfoList<StpBrokerNamesAndIdsInfo> _stpBrokerNamesAndIds;
    private AlgorithmicOrderInfoList<AlgorithmicOrderParameterInfo> _orderParameters;
    private AlgorithmicOrderInfoList<AlgorithmicOrderParameterConditionInfo> _orderParameterConditions;
    private AlgorithmicOrderInfoList<AlgorithmicOrderParameterPatternInfo> _orderParameterPatterns;
    private AlgorithmicOrderInfoList<AlgorithmicOrderParameterRuleInfo> _orderParameterRules;
    private AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterInfo> _orderMetaParameters;
    private AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterStrategyInfo> _orderMetaParameterStrategies;
    private AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterTypeInfo> _orderMetaParameterTypes;
    private AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterValueKeyInfo> _orderMetaParameterValueKeys;
    private AlgorithmicOrderInfoList<AlgorithmicOrderValidMetaParameterValueInfo> _orderValidMetaParameterValues;
    /// <summary>
    /// Holds the outcome of the last collected load; it is cleared when a new load starts and set
    /// from the delegate's return value when that load is collected.
    /// </summary>
    private bool _cacheBuildingFailed;
    /// <summary>
    /// Each part names its own section within the same cache file; LoadBaseData hands it to the
    /// reader for the matching list.
    /// </summary>
    private readonly InstrumentCachePart _strategiesCachePart = new InstrumentCachePart(CacheFile, "AlgoOrderStrategies");
    private readonly InstrumentCachePart _strategyGroupsCachePart = new InstrumentCachePart(CacheFile, "AlgorithmicStrategyGroups");
    private readonly InstrumentCachePart _strategyExchangesCachePart = new InstrumentCachePart(CacheFile, "AlgorithmicStrategyExchanges");
    private readonly InstrumentCachePart _stpBrokerNamesAndIdsCachePart = new InstrumentCachePart(CacheFile, "StpBrokerNamesAndIds");
    private readonly InstrumentCachePart _orderParametersCachePart = new InstrumentCachePart(CacheFile, "AlgorithmicOrderParameters");
    private readonly InstrumentCachePart _orderParameterConditionsCachePart = new InstrumentCachePart(CacheFile, "AlgorithmicOrderParameterConditions");
    private readonly InstrumentCachePart _orderParameterPatternsCachePart = new InstrumentCachePart(CacheFile, "AlgorithmicOrderParameterPatterns");
    private readonly InstrumentCachePart _orderParameterRulesCachePart = new InstrumentCachePart(CacheFile, "AlgorithmicOrderParameterRules");
    private readonly InstrumentCachePart _orderMetaParametersCachePart = new InstrumentCachePart(CacheFile, "AlgorithmicOrderMetaParameters");
    private readonly InstrumentCachePart _orderMetaParameterStrategiesCachePart = new InstrumentCachePart(CacheFile, "AlgorithmicOrderMetaParameterStrategies");
    private readonly InstrumentCachePart _orderMetaParameterTypesCachePart = new InstrumentCachePart(CacheFile, "AlgorithmicOrderMetaParameterTypes");
    private readonly InstrumentCachePart _orderMetaParameterValueKeysCachePart = new InstrumentCachePart(CacheFile, "AlgorithmicOrderMetaParameterValueKeys");
    private readonly InstrumentCachePart _orderValidMetaParameterValuesCachePart = new InstrumentCachePart(CacheFile, "AlgorithmicOrderValidMetaParameterValues");
    /// <summary>
    /// Gates loading: a load is started only while this is true, and CleanUpCache resets it to
    /// false.
    /// </summary>
    private bool _filesReady;
    /// <summary>
    /// Returns true when the load failed, the reverse of a success flag.
    /// </summary>
    private delegate bool RefreshCacheDelegate(InstrumentCacheInputData icid);
    /// <summary>
    /// Non-null from the moment a load is started until WaitForCacheDataReady collects it;
    /// InitiateRefreshCachedData checks it to refuse a second concurrent load.
    /// </summary>
    private IAsyncResult _newCacheDataAsyncResult;
    private bool _disposed;
    /// <summary>
    /// Supplies the client type that Strategies filters by; disposal unsubscribes this object and
    /// disposes it.
    /// </summary>
    private IClientInformation _clientInformation;
    #endregion


    #region constructor
    public AlgorithmicOrderStrategiesCache(Internal.IConnectionInternal connection)
        : base(connection)
    {
        this.CleanUpCache();
        this.InitiateRefreshCachedData();
        _clientInformation = this.Connection.GetService<IClientInformation>();
        _clientInformation.RefreshClients(null, false);
    }
    #endregion


    #region public IAlgorithmicOrderStrategiesCache Members
    public AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> Strategies
    {
        get
        {
            // The filtered list is built once and kept until the loaded strategies are cleared or
            // replaced, after which it is built again from the current _strategies.
            this.CheckState();
            if (_filteredStrategies != null)
                return _filteredStrategies;

            // CheckStateAndReturnValue hands back its own argument, so with _strategies null this
            // returns null either way; the call's effect is to wait for a pending load to finish
            // first. The client info checks stop the filter from running before a client type is
            // known.
            if (CheckStateAndReturnValue(_strategies) is null || _clientInformation is null || _clientInformation.ClientInfo is null)
                return null;

            // A ClientTypeId of null or 0 keeps a strategy for every client; otherwise it acts as
            // a bit mask, so 6 keeps the strategy for client type 2 (6 & 2 = 2) and drops it for
            // client type 1 (6 & 1 = 0).
            var algorithmicOrderStrategyInfoList = new AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo>();
            // filter strategies based on client type  
            _strategies.FindAll(strategy => (strategy.ClientTypeId is null) || strategy.ClientTypeId == 0 || (strategy.ClientTypeId & (int)_clientInformation.ClientInfo.ClientType) != 0,
                                algorithmicOrderStrategyInfoList);

            _filteredStrategies = algorithmicOrderStrategyInfoList.AsReadOnly();

            return _filteredStrategies;
        }
    }

    /// <summary>
    /// This and each property below returns the stored list when it is set. When the list is null
    /// it first collects any pending load, blocking until that load ends, and still returns null,
    /// so a later read gets the new list.
    /// </summary>
    public AlgorithmicOrderInfoList<AlgorithmicOrderStrategyGroupInfo> StrategyGroups => CheckStateAndReturnValue(_strategyGroups);

    public AlgorithmicOrderInfoList<AlgorithmicOrderStrategyExchangeInfo> StrategyExchanges => CheckStateAndReturnValue(_strategyExchanges);

    public AlgorithmicOrderInfoList<StpBrokerNamesAndIdsInfo> StpBrokerNamesAndIds => CheckStateAndReturnValue(_stpBrokerNamesAndIds);

    public AlgorithmicOrderInfoList<AlgorithmicOrderParameterInfo> OrderParameters => CheckStateAndReturnValue(_orderParameters);

    public AlgorithmicOrderInfoList<AlgorithmicOrderParameterConditionInfo> OrderParameterConditions => CheckStateAndReturnValue(_orderParameterConditions);

    public AlgorithmicOrderInfoList<AlgorithmicOrderParameterPatternInfo> OrderParameterPatterns => CheckStateAndReturnValue(_orderParameterPatterns);

    public AlgorithmicOrderInfoList<AlgorithmicOrderParameterRuleInfo> OrderParameterRules => CheckStateAndReturnValue(_orderParameterRules);

    public AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterInfo> OrderMetaParameters => CheckStateAndReturnValue(_orderMetaParameters);

    public AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterStrategyInfo> OrderMetaParameterStrategies => CheckStateAndReturnValue(_orderMetaParameterStrategies);

    public AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterTypeInfo> OrderMetaParameterTypes => CheckStateAndReturnValue(_orderMetaParameterTypes);

    public AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterValueKeyInfo> OrderMetaParameterValueKeys => CheckStateAndReturnValue(_orderMetaParameterValueKeys);

    public AlgorithmicOrderInfoList<AlgorithmicOrderValidMetaParameterValueInfo> OrderValidMetaParameterValues => CheckStateAndReturnValue(_orderValidMetaParameterValues);

    public event EventHandler AlgorithmicOrderStrategiesCacheUpdated;
    #endregion

    #region internal ConnectionSubObject Members
    /// <summary>
    /// No message type is claimed and none is handled, because the data here comes from cache
    /// files.
    /// </summary>
    public override bool IsMessageTypeSupported(MessageTypes type) => false;

    public override bool TreatMessage(MitsMessage message) => false;

    /// <summary>
    /// Clearing also resets FilesReady, so nothing is loaded again until FilesReady is set true
    /// once more.
    /// </summary>
    internal override void InvalidateCachedData()
    {
        base.InvalidateCachedData();
        this.CleanUpCache();
    }

    #endregion

    #region properties
    /// <summary>
    /// True only after a successful load has set all thirteen lists. The filtered strategy list is
    /// left out of the check because it is built on demand from _strategies.
    /// </summary>
    public bool DataReady => !this.IsDisposed &&
            _strategies != null &&
            _strategyGroups != null &&
            _strategyExchanges != null &&
            _stpBrokerNamesAndIds != null &&
            _orderParameters != null &&
            _orderParameterConditions != null &&
            _orderParameterPatterns != null &&
            _orderParameterRules != null &&
            _orderMetaParameters != null &&
            _orderMetaParameterStrategies != null &&
            _orderMetaParameterTypes != null &&
            _orderMetaParameterValueKeys != null &&
            _orderValidMetaParameterValues != null;

    /// <summary>
    /// Reports the failure flag of the last collected load, and reads false once the object is
    /// disposed.
    /// </summary>
    public bool CacheBuildingFailed => !this.IsDisposed && _cacheBuildingFailed;

    public bool FilesReady
    {
        get { return _filesReady; }
        set
        {
            // Acting only on a real change keeps repeated sets from starting loads. Setting false
            // also reaches InitiateRefreshCachedData, which returns at once because it checks this
            // flag.
            if (value != _filesReady)
            {
                _filesReady = value;
                this.InitiateRefreshCachedData();
            }
        }
    }

    public bool IsCacheToBeUsed
    {
        get
        {
            // Without a module list there is nothing to match, so the cache is reported as unused.
            if (this.Connection.ModuleList == null)
                return false;
            return this.Connection.ModuleList.Find(
                mi => 0 == String.Compare(CacheFile, mi.ModuleName, StringComparison.InvariantCultureIgnoreCase)) != null;
        }
    }
    #endregion

    #region private Helpers
    /// <summary>
    /// Returns the object to its empty state with every list null and FilesReady false, so
    /// DataReady reads false and the getters return null until a new load is started and collected.
    /// </summary>
    private void CleanUpCache()
    {
        _filesReady = false;
        _strategies = null;
        _filteredStrategies = null;
        _strategyGroups = null;
        _strategyExchanges = null;
        _stpBrokerNamesAndIds = null;
        _orderParameters = null;
        _orderParameterConditions = null;
        _orderParameterPatterns = null;
        _orderParameterRules = null;
        _orderMetaParameters = null;
        _orderMetaParameterStrategies = null;
        _orderMetaParameterTypes = null;
        _orderMetaParameterValueKeys = null;
        _orderValidMetaParameterValues = null;
    }

    private void InitiateRefreshCachedData()
    {
        // A pending load must be collected by WaitForCacheDataReady before another one can start.
        if (_newCacheDataAsyncResult != null)
            return; // already doing it
        // Every input the readers need must be present; if any is missing, the call returns
        // without starting anything.
        if (!this.Connection.TradableInstruments.IsReady || this.Connection.ModuleList == null || this.Connection.ModuleList.Count <= 0 || !this.FilesReady)
            return;

        _cacheBuildingFailed = false;

        RefreshCacheDelegate refreshDelegate = new RefreshCacheDelegate(InternalRefreshCachedData);
        // Gathers the connection's inputs into one object, which the background load and each
        // reader then receive.
        InstrumentCacheInputData icid = new InstrumentCacheInputData
        {
            Log = this.Log,
            DataPath = this.Connection.DataPath,
            TradeableInstruments = this.Connection.TradableInstruments,
            ModuleList = this.Connection.ModuleList,
            PartnerLegalInstruments = this.Connection.PartnerLegalInstruments,
            ClientLegalInstruments = this.Connection.ClientLegalInstruments
        };
        // BeginInvoke on a delegate runs InternalRefreshCachedData on a thread-pool thread. The
        // delegate itself is passed as state so that WaitForCacheDataReady can recover it and call
        // EndInvoke.
        _newCacheDataAsyncResult = refreshDelegate.BeginInvoke(icid, RefreshCachedDataAsyncCallback, refreshDelegate);
    }

    /// <summary>
    /// Runs on the background thread; its true-on-failure result becomes _cacheBuildingFailed once
    /// the load is collected.
    /// </summary>
    private bool InternalRefreshCachedData(InstrumentCacheInputData icid)
    {
        this.LoadBaseData(icid, out bool errorOccured);
        return errorOccured;
    }

    /// <summary>
    /// Invoked on the pool thread when the load ends. When the synchronizing object needs
    /// marshalling, the method queues itself on that object's thread and runs again there, so
    /// collection and the update event happen on that thread.
    /// </summary>
    private void RefreshCachedDataAsyncCallback(IAsyncResult ar)
    {
        if (this.IsDisposed)
            return;
        // With no connection or synchronizing object, nothing is collected here; the pending
        // result then waits for a property read that finds a null list.
        if (this.Connection != null && this.Connection.SynchronizingObject != null)
        {
            if (this.Connection.SynchronizingObject.InvokeRequired)
                this.Connection.SynchronizingObject.BeginInvoke(new AsyncCallback(RefreshCachedDataAsyncCallback), new object[] { ar });
            else
                this.WaitForCacheDataReady();
        }
    }

    /// <summary>
    /// Collects the pending load. EndInvoke blocks until the load ends; then its failure flag is
    /// stored, the handle is cleared so a new load may start, and the update event is raised
    /// whether the load failed or not. Returns false when nothing was pending or when the load
    /// failed.
    /// </summary>
    private bool WaitForCacheDataReady()
    {
        if (_newCacheDataAsyncResult == null)
            return false;
        RefreshCacheDelegate refreshDelegate = (RefreshCacheDelegate)_newCacheDataAsyncResult.AsyncState;
        _cacheBuildingFailed = refreshDelegate.EndInvoke(_newCacheDataAsyncResult);
        _newCacheDataAsyncResult = null;
        this.RaiseConnectionEvent(this.AlgorithmicOrderStrategiesCacheUpdated, "AlgorithmicOrderStrategiesCache.AlgorithmicOrderStrategiesCacheUpdated");
        return !this._cacheBuildingFailed;
    }

    /// <summary>
    /// Reads the thirteen parts in a fixed order into fresh lists. A part that reports an error
    /// does not stop the later parts, but any error, or any non-fatal exception, leaves the stored
    /// lists untouched.
    /// </summary>
    private void LoadBaseData(InstrumentCacheInputData icid, out bool errorOccured)
    {
        AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> newStrategies = null;
        AlgorithmicOrderInfoList<AlgorithmicOrderParameterConditionInfo> newOrderParameterConditions = null;
        AlgorithmicOrderInfoList<AlgorithmicOrderParameterPatternInfo> newOrderParameterPatterns = null;
        AlgorithmicOrderInfoList<AlgorithmicOrderParameterInfo> newOrderParameters = null;
        AlgorithmicOrderInfoList<AlgorithmicOrderParameterRuleInfo> newOrderParameterRules = null;
        AlgorithmicOrderInfoList<AlgorithmicOrderStrategyExchangeInfo> newStrategyExchanges = null;
        AlgorithmicOrderInfoList<AlgorithmicOrderStrategyGroupInfo> newStrategyGroups = null;
        AlgorithmicOrderInfoList<StpBrokerNamesAndIdsInfo> newStpBrokerNamesAndIds = null;
        AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterInfo> newOrderMetaParameters = null;
        AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterStrategyInfo> newOrderMetaParameterStrategies = null;
        AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterTypeInfo> newOrderMetaParameterTypes = null;
        AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterValueKeyInfo> newOrderMetaParameterValueKeys = null;
        AlgorithmicOrderInfoList<AlgorithmicOrderValidMetaParameterValueInfo> newOrderValidMetaParameterValues = null;

        try
        {
            errorOccured = false;
            bool lastErrorOccured;
            newStrategies = new AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo>();
            new AlgorithmicOrderStrategyReader(icid).LoadBaseData(_strategiesCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo>)newStrategies, out lastErrorOccured);
            // OR-ing the flags keeps an earlier error from being cleared by a later part that
            // succeeds.
            errorOccured = errorOccured || lastErrorOccured;
            newStrategyGroups = new AlgorithmicOrderInfoList<AlgorithmicOrderStrategyGroupInfo>();
            new AlgorithmicOrderStrategyGroupReader(icid).LoadBaseData(_strategyGroupsCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderStrategyGroupInfo>)newStrategyGroups, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
            newStrategyExchanges = new AlgorithmicOrderInfoList<AlgorithmicOrderStrategyExchangeInfo>();
            new AlgorithmicOrderStrategyExchangeReader(icid).LoadBaseData(_strategyExchangesCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderStrategyExchangeInfo>)newStrategyExchanges, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
            newStpBrokerNamesAndIds = new AlgorithmicOrderInfoList<StpBrokerNamesAndIdsInfo>();
            new StpBrokerNamesAndIdsReader(icid).LoadBaseData(_stpBrokerNamesAndIdsCachePart, (AlgorithmicOrderInfoList<StpBrokerNamesAndIdsInfo>)newStpBrokerNamesAndIds, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
            newOrderParameters = new AlgorithmicOrderInfoList<AlgorithmicOrderParameterInfo>();
            new AlgorithmicOrderParameterReader(icid).LoadBaseData(_orderParametersCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderParameterInfo>)newOrderParameters, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
            newOrderParameterConditions = new AlgorithmicOrderInfoList<AlgorithmicOrderParameterConditionInfo>();
            new AlgorithmicOrderParameterConditionReader(icid).LoadBaseData(_orderParameterConditionsCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderParameterConditionInfo>)newOrderParameterConditions, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
            newOrderParameterPatterns = new AlgorithmicOrderInfoList<AlgorithmicOrderParameterPatternInfo>();
            new AlgorithmicOrderParameterPatternReader(icid).LoadBaseData(_orderParameterPatternsCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderParameterPatternInfo>)newOrderParameterPatterns, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
            newOrderParameterRules = new AlgorithmicOrderInfoList<AlgorithmicOrderParameterRuleInfo>();
            new AlgorithmicOrderParameterRuleReader(icid).LoadBaseData(_orderParameterRulesCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderParameterRuleInfo>)newOrderParameterRules, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
            newOrderMetaParameters = new AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterInfo>();
            new AlgorithmicOrderMetaParameterReader(icid).LoadBaseData(_orderMetaParametersCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterInfo>)newOrderMetaParameters, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
            newOrderMetaParameterStrategies = new AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterStrategyInfo>();
            new AlgorithmicOrderMetaParameterStrategyReader(icid).LoadBaseData(_orderMetaParameterStrategiesCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterStrategyInfo>)newOrderMetaParameterStrategies, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
            newOrderMetaParameterTypes = new AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterTypeInfo>();
            new AlgorithmicOrderMetaParameterTypeReader(icid).LoadBaseData(_orderMetaParameterTypesCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterTypeInfo>)newOrderMetaParameterTypes, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
            newOrderMetaParameterValueKeys = new AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterValueKeyInfo>();
            new AlgorithmicOrderMetaParameterValueKeyReader(icid).LoadBaseData(_orderMetaParameterValueKeysCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderMetaParameterValueKeyInfo>)newOrderMetaParameterValueKeys, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
            newOrderValidMetaParameterValues = new AlgorithmicOrderInfoList<AlgorithmicOrderValidMetaParameterValueInfo>();
            new AlgorithmicOrderValidMetaParameterValueReader(icid).LoadBaseData(_orderValidMetaParameterValuesCachePart, (AlgorithmicOrderInfoList<AlgorithmicOrderValidMetaParameterValueInfo>)newOrderValidMetaParameterValues, out lastErrorOccured);
            errorOccured = errorOccured || lastErrorOccured;
        }
        catch (Exception e) when (!ExceptionHelper.IsFatalException(e))
        {
            // Fatal exceptions do not pass the filter and leave the method; all others mark the
            // load as failed and are logged.
            errorOccured = true;
            icid.Log.Error("AlgorithmicOrderStrategiesCache - error reading algorithmic order strategy details", e);
        }
        // The new lists replace the stored ones together, and only after every part succeeded.
        // _filteredStrategies is reset so the next Strategies read filters the new list.
        if (!errorOccured)
        {
            _strategies = newStrategies.AsReadOnly();
            _filteredStrategies = null;
            _strategyGroups = newStrategyGroups.AsReadOnly();
            _strategyExchanges = newStrategyExchanges.AsReadOnly();
            _stpBrokerNamesAndIds = newStpBrokerNamesAndIds.AsReadOnly();
            _orderParameters = newOrderParameters.AsReadOnly();
            _orderParameterConditions = newOrderParameterConditions.AsReadOnly();
            _orderParameterPatterns = newOrderParameterPatterns.AsReadOnly();
            _orderParameterRules = newOrderParameterRules.AsReadOnly();
            _orderMetaParameters = newOrderMetaParameters.AsReadOnly();
            _orderMetaParameterStrategies = newOrderMetaParameterStrategies.AsReadOnly();
            _orderMetaParameterTypes = newOrderMetaParameterTypes.AsReadOnly();
            _orderMetaParameterValueKeys = newOrderMetaParameterValueKeys.AsReadOnly();
            _orderValidMetaParameterValues = newOrderValidMetaParameterValues.AsReadOnly();
        }
    }
    /// <summary>
    /// Runs the state check on every read. A null value means no load has been collected yet, so
    /// the method collects any pending load, blocking until it ends; it then returns the argument
    /// itself, so a null argument still gives null for this call.
    /// </summary>
    private T CheckStateAndReturnValue<T>(T value) where T : class
    {
        this.CheckState();
        if (value is null && !this.WaitForCacheDataReady())
            return null;
        return value;
    }
    #endregion

    #region disposal
    /// <summary>
    /// When disposing, the method removes this object's subscriptions, disposes the client
    /// information service, drops the event handlers and clears the lists. The _disposed flag makes
    /// any later call skip all of this.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                if (_clientInformation is not null)
                {
                    _clientInformation.UnsubscribeAll(this);
                    _clientInformation.Dispose();
                    _clientInformation = null;
                }
                this.AlgorithmicOrderStrategiesCacheUpdated = null;
                this.CleanUpCache();
            }
            base.Dispose(disposing);
        }

        _disposed = true;
    }

    /// <summary>
    /// The finalizer passes false, so only the base disposal runs and the managed members are left
    /// alone.
    /// </summary>
    ~AlgorithmicOrderStrategiesCache() => this.Dispose(false);
    #endregion
}   // class AlgorithmicOrderStrategiesCache
}
