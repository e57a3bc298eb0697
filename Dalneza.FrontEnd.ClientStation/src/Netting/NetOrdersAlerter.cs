/*
 * Nets open orders per instrument contract for an account and keeps the results for subscribed
 * contracts in the base class's NetList. RequestCacheUpdate asks the orders cache for a refresh.
 * UpdateNetList reads the order list, nets it through PositionsAndOrdersNetter, rebuilds NetList
 * from the subscribed results and can add zero entries. ExcludeOrderId passes one order id to the
 * netter and rebuilds the list whenever it changes. NetOrdersDetails and NetPositionDetails pair a
 * net result with its contract and account, and NetOrdersMatches tests whether a detail belongs to
 * a given instrument, contract and account.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients;
using DalnezaComm = Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Netting
{
    /// <summary>    Net orders alerter. </summary>
    public class NetOrdersAlerter : NetAlerterBase<NetOrdersDetails>, INetOrdersAlerter
    {
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;

        readonly PositionsAndOrdersNetter _netter;

        /// <summary>    An integer containing order identifier to exclude. </summary>
        private int _excludeOrderId = -1;

        public NetOrdersAlerter(IServiceProviderExt serviceProvider, bool includeZeroOrders = false) : base(serviceProvider, true, includeZeroOrders)
        {
            // The body runs after the base constructor, so the netter gets whatever
            // PositionsAndOrdersCache the base has set up, and it reads the same cache this
            // alerter refreshes.
            _netter = new PositionsAndOrdersNetter(PositionsAndOrdersCache, new DefaultNetInstrumentLookUp());
        }


        /// <summary>
        /// The value starts at -1 and goes to the netter like any other id. Setting a different
        /// value rebuilds the net list at once; setting the same value does nothing.
        /// </summary>
        public int ExcludeOrderId
        {
            get { return _excludeOrderId; }
            set
            {
                if (_excludeOrderId != value)
                {
                    _excludeOrderId = value;
                    UpdateNetList();
                }
            }
        }

        /// <summary>
        /// Holds the last order list read by UpdateNetList. It stays null until the first read and
        /// becomes null again if the cache returns null.
        /// </summary>
        public IEnumerable<OrderInfo> Orders { get; private set; }


        /// <summary>   Requests the orders for the given account. </summary>
        protected override CacheResult RequestCacheUpdate(string account, EventHandler<CacheUpdatedEventArgs> callback)
        {
            return PositionsAndOrdersCache.RefreshOrdersList(account, callback, null, false, true);
        }


        /// <summary>
        /// The whole rebuild runs inside a catch: non-critical failures are logged and reported
        /// through OnUserError with a localized message instead of escaping, while critical ones
        /// are rethrown after logging.
        /// </summary>
        protected override void UpdateNetList()
        {
            try
            {
                if (PositionsAndOrdersCache != null)
                {
                    // With zero subscriptions the all-instruments branch runs as well, and the
                    // subscription filter below then keeps nothing.
                    if (Subscriptions.Count == 1)
                    {
                        // Request for only a specific instrument.
                        Orders = PositionsAndOrdersCache.GetOrderInfoList(Account, Subscriptions[0].Instrument.Symbol, Subscriptions[0].Instrument.Type);
                    }
                    else
                    {
                        // Request for all instruments.
                        Orders = PositionsAndOrdersCache.GetOrderInfoList(Account, null, default(DalnezaComm.InstrumentTypes));
                    }

                    // A null list returns early and leaves NetList as it was after the previous
                    // run, rather than clearing it.
                    if (Orders == null) return;

                    // The second argument is true only when Account is neither null nor empty.
                    IList<NetOrdersDetails> positions = _netter.NetOrders(Orders, !string.IsNullOrEmpty(Account), ExcludeOrderId);

                    // NetList is cleared and refilled in place with only the results whose
                    // contract is subscribed; for example, if netting yields three contracts and
                    // two are subscribed, two entries remain.
                    NetList.Clear();

                    foreach (NetOrdersDetails netPos in positions)
                    {
                        if (Subscriptions.Contains(netPos.Subscription)) NetList.Add(netPos);
                    }

                    // This runs after filtering, so zero entries are added only for subscriptions
                    // that received no netted result.
                    CheckForZeroOrders();

                }
            }

            catch (Exception ex)
            {
                ClientStation.Log.Error("NetOrdersAlerter.UpdateNetList", ex);
                if (Util.IsCriticalException(ex)) throw;
                OnUserError(Strings.ErrorGettingNetOrders);
            }
        }

        /// <summary>
        /// When IncludeZeroEntries is set, each subscribed contract with no entry, compared with
        /// ==, gets one holding NetOrders.Zero, so every subscription appears in NetList.
        /// </summary>
        private void CheckForZeroOrders()
        {
            if (IncludeZeroEntries)
            {
                foreach (InstrumentContract contract in Subscriptions)
                {
                    bool exists = false;

                    foreach (var alert in NetList)
                    {
                        if (alert.Subscription == contract)
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                        NetList.Add(new Netting.NetOrdersDetails(contract, Account, Dalneza.FrontEnd.ClientStation.Netting.NetOrders.Zero));
                }
            }
        }

        /// <summary>
        /// The instrument must match by ==, and the account must match ignoring case. For options
        /// only, both contract parameters must also be present and satisfy SameContractAs; for
        /// other types they are ignored. A null detail or instrument gives false.
        /// </summary>
        public static bool NetOrdersMatches(NetOrdersDetails netOrders, InstrumentData instrument, ContractParameters contractParameters,
                                             string account)
        {
            if (netOrders == null || instrument == null) return false;
            if (netOrders.Instrument != instrument) return false;
            if (string.Compare(netOrders.AccountId, account, StringComparison.OrdinalIgnoreCase) != 0) return false;

            if (instrument.Type == DalnezaComm.InstrumentTypes.Option)
            {
                if (netOrders.ContractParams == null || contractParameters == null) return false;
                if (!netOrders.ContractParams.SameContractAs(contractParameters, instrument.Type)) return false;
            }

            return true;
        }

        #region INetAlerterBase interface implementation. This gets rid of compiler warnings about no definitions for interface members.
        /// <summary>
        /// These explicit interface events forward add and remove to the base class's events, so
        /// handlers attached through the interface and through the class share one handler list.
        /// </summary>
        event EventHandler<InstrumentAlerterEventArgs<NetOrdersDetails, InstrumentContract>> INetAlerterBase<NetOrdersDetails, InstrumentContract>.SomethingChanged
        {
            add { base.SomethingChanged += value; }
            remove { base.SomethingChanged -= value; }
        }

        event EventHandler<ErrorMessageEventArgs> INetAlerterBase<NetOrdersDetails, InstrumentContract>.UserError
        {
            add { base.UserError += value; }
            remove { base.UserError -= value; }
        }
        #endregion
    }


    #region NetOrdersDetails

    /// <summary>
    /// Shows the instrument and net orders in the debugger's variable view.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Instrument='{Instrument}', NetOrders={NetOrders}")]
    public class NetOrdersDetails : ISubscriptionCarrier<InstrumentContract>
    {
        readonly InstrumentContract _subscription;

        /// <summary>
        /// Requires a contract with an instrument, plus non-null net orders; accountId may be null.
        /// The contract is stored as given.
        /// </summary>
        public NetOrdersDetails(InstrumentContract contract, string accountId, NetOrders netOrders)
        {
            if (contract == null)
                throw new ArgumentNullException("contract");
            if (contract.Instrument == null)
                throw new ArgumentNullException("Instrument");
            if (netOrders == null)
                throw new ArgumentNullException("netOrders");

            _subscription = contract;
            AccountId = accountId;
            NetOrders = netOrders;
        }


        /// <summary>
        /// contractParams is not checked and may be null; NetOrdersMatches compares it only for
        /// options.
        /// </summary>
        public NetOrdersDetails(InstrumentData instrument, ContractParameters contractParams, string accountId, NetOrders netOrders)
        {
            if (instrument == null)
                throw new ArgumentNullException("instrument");
            if (netOrders == null)
                throw new ArgumentNullException("netOrders");

            _subscription = new InstrumentContract(instrument, contractParams);
            AccountId = accountId;
            NetOrders = netOrders;
        }

        public NetOrders NetOrders { get; }

        public InstrumentData Instrument
        {
            // Both constructors always set _subscription to a non-null value, so this
            // null-conditional access never takes its null path.
            get { return _subscription?.Instrument; }
        }


        public ContractParameters ContractParams
        {
            get { return _subscription?.Contract; }
        }


        public InstrumentContract Subscription
        {
            get { return _subscription; }
        }


        public string AccountId { get; }
    }
    #endregion

    #region NetPositionDetails

    /// <summary>   Net position details. </summary>
    public class NetPositionDetails : ISubscriptionCarrier<InstrumentContract>
    {
        readonly InstrumentContract _subscription;

        /// <summary>
        /// Follows the same rules as NetOrdersDetails: the contract, its instrument and the net
        /// position must be non-null, while accountId may be null.
        /// </summary>
        public NetPositionDetails(InstrumentContract contract, string accountId, NetPosition netPosition)
        {
            if (contract == null)
                throw new ArgumentNullException("contract");
            if (contract.Instrument == null)
                throw new ArgumentNullException("Instrument");
            if (netPosition == null)
                throw new ArgumentNullException("netPosition");

            _subscription = contract;
            AccountId = accountId;
            NetPosition = netPosition;
        }


        /// <summary>
        /// contractParams is not checked and may be null.
        /// </summary>
        public NetPositionDetails(InstrumentData instrument, ContractParameters contractParams, string accountId, NetPosition netPosition)
        {
            if (instrument == null)
                throw new ArgumentNullException("instrument");
            if (netPosition == null)
                throw new ArgumentNullException("netPosition");

            _subscription = new InstrumentContract(instrument, contractParams);
            AccountId = accountId;
            NetPosition = netPosition;
        }

        public NetPosition NetPosition { get; }

        public InstrumentData Instrument
        {
            get { return _subscription?.Instrument; }
        }


        public ContractParameters ContractParams
        {
            get { return _subscription?.Contract; }
        }


        public InstrumentContract Subscription
        {
            get { return _subscription; }
        }


        public string AccountId { get; }
    }
    #endregion
}
