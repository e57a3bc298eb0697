/*
 * Adapts the client station's positions-and-orders cache and client-information service to the
 * chart's IPositionsAndOrdersProvider contract. The constructor asks client information to refresh
 * clients and accounts, and each completion sets one bit of _tradingInitializationState; once both
 * bits are set, trading can be reported enabled and AccountsUpdated can fire. RefreshOpenOrders
 * and RefreshPositions register a cache callback once per subscription. Each callback re-reads the
 * full list for _clientId, wraps the items in CS info objects, drops trial-only accounts when real
 * accounts also exist, stores the result and raises the chart event through ISynchronizeInvoke.
 * Chart actions (show, cancel, close, order logic) become ModuleParameters for shell modules, and
 * Dispose or Suspend remove every cache registration made under this instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DravaRia.Common;
using DravaRia.Control.Providers;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Account = DravaRia.Control.Providers.Account;
using ClientAccount = Dalneza.Mits2.Communication.Clients.Account;
using Instrument = DravaRia.Common.Instrument;
using OrderType = Dalneza.Mits2.Communication.OrderType;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
    internal class CSPositionsAndOrdersProvider : IDisposable, IPositionsAndOrdersProvider
    {
        private readonly IPositionsAndOrdersCache _positionsAndOrdersCache;
        private readonly ISynchronizeInvoke _synchronizeInvoke;
        private readonly int _clientId;
        private readonly IShellMethods _shellMethods;

        /// <summary>
        /// Set by Refresh* and cleared by Stop*. The flags decide whether a cache callback still
        /// has to be registered and whether callback results are marshalled to the chart.
        /// </summary>
        private bool _subscribedToPositions = false;
        private bool _subscribedToOpenOrders = false;
        /// <summary>
        /// Last converted and filtered lists. They stay null until the first cache callback, and
        /// Refresh* replays them at once when present.
        /// </summary>
        private IEnumerable<IOpenOrderInfo> _openOrdersInfoList;
        private IEnumerable<IPositionInfo> _positionsInfoList;
        /// <summary>
        /// Nulled by Dispose, which is why Accounts and DefaultAccount check it for null before
        /// use.
        /// </summary>
        private IClientInformation _clientInformation;

        public CSPositionsAndOrdersProvider(IPositionsAndOrdersCache positionsAndOrdersCache, IClientInformation clientInformation,
            int clientId, IShellMethods shellMethods, ISynchronizeInvoke synchronizeInvoke)
        {
            _positionsAndOrdersCache = positionsAndOrdersCache;
            _clientId = clientId;
            _shellMethods = shellMethods;
            // Removed again in Dispose, so each constructed instance must be disposed to drop this
            // shell subscription.
            _shellMethods.Notification += ShellMethods_Notification;

            _clientInformation = clientInformation;
            _synchronizeInvoke = synchronizeInvoke;
            // The two refresh callbacks may complete in either order. Each adds its own bit to the
            // initialization state, so trading is enabled only after both have arrived.
            _clientInformation.RefreshClients(ClientInformation_ClientsUpdated, false);
            _clientInformation.RefreshAccounts(ClientInformation_AccountsUpdated);
        }

        #region IDisposable Members

        public void Dispose()
        {
            //SPPTR-1549: Unsubscribe all because we don't have a ref to the cache's subscriber dictionary for this module
            if (_positionsAndOrdersCache != null)
            {
                // The cache's registrations are keyed on this instance, so one call removes both
                // the orders and the positions callbacks.
                _positionsAndOrdersCache.UnsubscribeAll(this);
            }

            if (_clientInformation != null)
            {
                _clientInformation.UnsubscribeAll(this);
                // After this, Accounts and DefaultAccount return null, and
                // UpdateClientDataInitializeState stops raising AccountsUpdated.
                _clientInformation = null;
            }
            _shellMethods.Notification -= ShellMethods_Notification;
        }

        #endregion IDisposable Members

        #region IPositionsAndOrdersProvider Members

        /// <summary>
        /// Plain delegate properties rather than events. Messages from the order logic providers
        /// made here, and from order callback errors, are forwarded through them.
        /// </summary>
        public EventHandler<EventArgs> ShellHideMessage { get; set; }
        public EventHandler<ShellShowMessageEventArgs> ShellShowMessage { get; set; }

        /// <summary>
        /// Touches only streams that are currently subscribed. Stopping first clears the flag, so
        /// the following Refresh call registers the callback again and replays the cached list; a
        /// stopped stream stays stopped.
        /// </summary>
        public void RefreshAll()
        {
            if (_subscribedToOpenOrders)
            {
                StopOpenOrdersUpdates();
                RefreshOpenOrders();
            }
            if (_subscribedToPositions)
            {
                StopPositionsUpdates();
                RefreshPositions();
            }
        }

        public event EventHandler<OpenOrdersUpdatedEventArgs> OpenOrdersUpdated;

        public event EventHandler<PositionsUpdatedEventArgs> PositionsUpdated;

        public event EventHandler<TradingStateChangedEventArgs> TradingStateChanged;

        public bool IsTradingEnabled
        {
            // Needs both shell trading and the full IsReady mask. For example, with only
            // ClientInfoIsReady set the state is 1, not 3, so the property is false.
            get { return _shellMethods.IsTradingEnabled && _tradingInitializationState == ClientDataInitializeState.IsReady; }
        }

        public void RefreshOpenOrders()
        {
            // Registration happens only on the change from unsubscribed, so repeated calls do not
            // add duplicate cache callbacks.
            if (!_subscribedToOpenOrders)
            {
                _positionsAndOrdersCache.RefreshOrdersList(_clientId,
                    PositionsAndOrdersCache_OrdersCacheUpdated, null, false);
            }

            _subscribedToOpenOrders = true;
            // Replayed synchronously on the caller's thread, so a newly opened chart gets data
            // without waiting for the next cache change.
            if (_openOrdersInfoList != null)
            {
                RaiseOpenOrdersUpdated(_openOrdersInfoList); //SPPTR-1058: update immediately if data is already here
            }
        }

        public void RefreshPositions()
        {
            if (!_subscribedToPositions)
            {
                _positionsAndOrdersCache.RefreshPositionsList(_clientId,
                    PositionsAndOrdersCache_PositionsCacheUpdated, null, false);
            }

            _subscribedToPositions = true;
            if (_positionsInfoList != null)
            {
                RaisePositionsUpdated(_positionsInfoList); //SPPTR-1058: update immediately if data is already here
            }
        }

        public void ShowOpenOrder(IOpenOrderInfo openOrderInfo)
        {
            // The cast requires an item produced by this provider. Any other IOpenOrderInfo
            // implementation throws InvalidCastException here.
            var order = ((CSOpenOrderInfo)openOrderInfo).OrderInfo;
            if (order.OrderRelation == OpenOrderRelation.Primary)
            {
                //don't allow opening primary orders
                return;
            }

            int orderId = order.OrderId;
            // For a non-working order the editor is opened on RelatedOrderId instead of on the
            // order's own id.
            if (IsNonWorkingOrder(order))
            {
                orderId = order.RelatedOrderId; //use StopOrderId or LimitOrderId
            }

            //try to find editor module for this open order
            string moduleName = ModuleNames.GetEditOrderModuleName(order);
            // Order types without an edit module produce no action at all.
            if (!string.IsNullOrEmpty(moduleName))
            {
                var moduleParameters = new ModuleParameters();
                moduleParameters.OrderIds.Add(orderId);
                moduleParameters.Account = order.Account;
                LaunchModule(moduleName, moduleParameters);
            }
        }

        public void ShowPosition(IPositionInfo positionInfo)
        {
            // As with orders, only CSPositionInfo instances are accepted. The editor receives just
            // the position id.
            var pos = ((CSPositionInfo)positionInfo).PositionInfo;

            //try to find editor module for this position
            string moduleName = ModuleNames.GetAddEditRelatedOrdersModuleName(pos);
            if (!string.IsNullOrEmpty(moduleName))
            {
                var moduleParameters = new ModuleParameters();
                moduleParameters.PositionId = pos.PositionId;
                LaunchModule(moduleName, moduleParameters);
            }
        }

        public void CancelOpenOrder(IOpenOrderInfo openOrderInfo)
        {
            var order = ((CSOpenOrderInfo)openOrderInfo).OrderInfo;
            if (order.OrderRelation == OpenOrderRelation.Primary)
            {
                //don't allow cancelling primary orders
                return;
            }

            //cancel this order via "CancelOrdersModule": add not only our orderId, but also related orders (for OCO and IFD)
            var modParams = new ModuleParameters();
            modParams.OrderIds.Add(order.OrderId); //always add our orderId
            modParams.Account = order.Account;

            // OCO orders are cancelled by their own id only. A non-working order adds just
            // RelatedSecondOrderId, and other orders add both related ids. Zero means there is no
            // related order. For example, working order 10 with RelatedOrderId 11 and
            // RelatedSecondOrderId 0 gives OrderIds [10, 11].
            if (!IsOcoOrder(order))
            {
                if (IsNonWorkingOrder(order))
                {
                    if (order.RelatedSecondOrderId != 0)
                        modParams.OrderIds.Add(order.RelatedSecondOrderId); //add related order to cancel
                }
                else
                {
                    if (order.RelatedOrderId != 0)
                        modParams.OrderIds.Add(order.RelatedOrderId); //add related order to cancel

                    if (order.RelatedSecondOrderId != 0)
                        modParams.OrderIds.Add(order.RelatedSecondOrderId); //add related order to cancel
                }
            }

            string moduleName = "Trade.All.CancelOrders";
            LaunchModule(moduleName, modParams);
        }

        public void ClosePosition(IPositionInfo positionInfo)
        {
            var position = ((CSPositionInfo)positionInfo).PositionInfo;
            // Closed positions are ignored. An open one is closed with a market order for its full
            // amount on the opposite side, so a Buy position of 1000 becomes a market Sell of
            // 1000.
            if (position.IsOpen)
            {
                //check if this order can have a close position module
                string moduleName = ModuleNames.GetClosePositionModuleName(position.Instrument.Type);
                if (!String.IsNullOrEmpty(moduleName))
                {
                    //create new launch parameters for close position module
                    var modParams = new ModuleParameters();
                    modParams.Account = position.Account;
                    modParams.PositionId = position.PositionId;
                    modParams.Amount = position.Amount;
                    modParams.Instruments.Add(position.Instrument);
                    modParams.OrderType = OrderType.Market; //market order
                    modParams.BuySell = TradeHelper.OppositeBuySell(position.BuySell); //opposite buy sell

                    _shellMethods.LaunchModule(moduleName, modParams, LaunchState.Normal, null, null);
                }
            }
        }

        public void StopOpenOrdersUpdates()
        {
            // The flag is cleared first, so a callback that runs after this point stores its data
            // but does not marshal it to the chart.
            _subscribedToOpenOrders = false;
            _positionsAndOrdersCache.UnsubscribeOrdersListUpdated(PositionsAndOrdersCache_OrdersCacheUpdated);
            DebugPrint("Unubscribe open orders");
        }

        public void StopPositionsUpdates()
        {
            // Clearing the flag keeps any later positions callback from raising PositionsUpdated.
            _subscribedToPositions = false;
            _positionsAndOrdersCache.UnsubscribeOrdersListUpdated(PositionsAndOrdersCache_PositionsCacheUpdated);
            DebugPrint("Unsubscribe positions");
        }

        public IOrderLogicProvider CreateOrderLogic(Instrument instrument, string accountId)
        {
            //CreateOrderLogicProvider
            var newLogic = new CSOrderLogicProvider(_clientInformation, _shellMethods, _positionsAndOrdersCache,
                _shellMethods.MainWindow, accountId, instrument, null);
            // Messages from the new logic provider reach the chart through this provider's
            // ShellHideMessage and ShellShowMessage delegates.
            newLogic.ShellHideMessage += (s, e) => OnShellHideMessage(e);
            newLogic.ShellShowMessage += (s, e) => OnShellShowMessage(e);
            return newLogic;
        }

        public IOrderLogicProvider CreateOrderLogic(Instrument instrument, int orderId)
        {
            int errorCode;
            // Takes a snapshot of all of this client's positions and orders when the provider is
            // created. Later cache changes do not update the lists passed in.
            PositionInfoList positions = _positionsAndOrdersCache.GetPositionInfoList(_clientId, null, InstrumentTypes.Unknown, out errorCode);
            if (errorCode != ErrorCodes.ERROR_SUCCESS)
            {
                // A failed read is only logged. Creation continues, with an empty list if the
                // cache returned null.
                ClientStation.Log.Error(UIHelper.GetServerErrorCodeText(errorCode)); //show error
            }
            if (positions == null)
            {
                positions = new PositionInfoList(); //avoid nulls
            }
            OrderInfoList orders = _positionsAndOrdersCache.GetOrderInfoList(_clientId, false, null, InstrumentTypes.Unknown); //all open and pending orders of this client (all instruments)
            var newLogic = new CSOrderLogicProvider(_clientInformation, _shellMethods, _positionsAndOrdersCache,
                _shellMethods.MainWindow, orderId, orders, positions, null);
            newLogic.ShellHideMessage += (s, e) => OnShellHideMessage(e);
            newLogic.ShellShowMessage += (s, e) => OnShellShowMessage(e);
            return newLogic;
        }

        public ReadOnlyCollection<Account> Accounts
        {
            get
            {
                // A new read-only list is built on each get.
                if (_clientInformation != null && _clientInformation.Accounts != null)
                {
                    return CreateChartAccountsList(_clientInformation.Accounts);
                }
                return null;
            }
        }

        public Account DefaultAccount
        {
            get
            {
                if (_clientInformation != null && _clientInformation.Accounts != null && _clientInformation.ClientInfo != null)
                {
                    // Rebuilds Accounts on each access. SingleOrDefault throws if more than one
                    // entry has the default account id.
                    return Accounts.SingleOrDefault(a => a.AccountId == _clientInformation.ClientInfo.DefaultAccountId);
                }
                return null;
            }
        }

        public IEnumerable<Account> GetValidAccounts(Instrument instrument, IEnumerable<Account> allAccounts)
        {
            // Requires instrument.ExternalInstrument to be a CSInstrument.
            var instType = ((CSInstrument)instrument.ExternalInstrument).InstrumentData.Type;
            // The queries below are deferred and are evaluated when the result is enumerated.
            var validAccountIds = _clientInformation.Accounts.Where(a => a.CanTrade(instType)).Select(acc => acc.AccountId);
            var validAccounts = allAccounts.Where(acc => validAccountIds.Contains(acc.AccountId));
            var accountGroupNames = validAccounts.Select(a => a.GroupName).Distinct().AsEnumerable();
            
            // Keeps every account that can trade the instrument type, plus every account sharing a
            // group name with one of them. With A (group G1, can trade), B (G1, cannot) and C (G2,
            // cannot), the result is A and B.
            return allAccounts.Where(acc => accountGroupNames.Contains(acc.GroupName)
            || validAccountIds.Contains(acc.AccountId));
        }

        public event EventHandler<AccountsUpdatedEventArgs> AccountsUpdated;
        #endregion IPositionsAndOrdersProvider Members

        /// <summary>
        /// The bits are combined with bitwise OR, and IsReady is 3 only when both readiness bits
        /// are present.
        /// </summary>
        [Flags]
        enum ClientDataInitializeState
        {
            None = 0,
            ClientInfoIsReady = 1,
            AccountsAreReady = 2,
            IsReady = ClientInfoIsReady | AccountsAreReady
        }

        public void Suspend()
        {
            // Leaves the subscription flags set. Resume's RefreshAll then sees them, stops each
            // stream and registers it again. Client information registrations are not touched.
            _positionsAndOrdersCache.UnsubscribeAll(this);
        }

        public void Resume()
        {
            RefreshAll();
        }

        internal ReadOnlyCollection<Account> CreateChartAccountsList(AccountList allAccounts)
        {
            // Grouping is used when the client has both trial-only and non-trial accounts, or when
            // accounts span more than one AccountGroup. Two non-trial accounts that are both in
            // group None give a flat list of two entries.
            bool hasTrialAccounts = allAccounts.Any(a => a.IsTrialOnly) && allAccounts.Any(a => !a.IsTrialOnly);
            var i = allAccounts.Select(a => a.AccountGroup).Distinct().Count();
            IEnumerable<Account> accounts;
            if (hasTrialAccounts || i > 1)
            {
                // The grouped list contains header entries, so group rows appear as Account items
                // with IsGroup set.
                accounts = CreateAccountListWithGrouping(allAccounts)
                .Select(a => new Account(a.AccountId,
                    GetAccountDisplayName(a),
                    a.SharingType.MapAccountSharingType(),
                    a.IsGroup, GetAccountGroupName(a), a.BaseCurrency));
            } 
            else
            {
                accounts = allAccounts
                .Select(a => new Account(a.AccountId,
                    GetAccountDisplayName(a),
                    a.SharingType.MapAccountSharingType(),
                    a.IsGroup, GetAccountGroupName(a), a.BaseCurrency));
            }

            return accounts.ToList().AsReadOnly();
        }

        private List<ClientAccount> CreateAccountListWithGrouping(AccountList allAccounts)
        {
            //create a list of accounts, which would have alphanumeric appearance and group headers 

            var groupedAccounts = new List<ClientAccount>();
            //foreach unique account group 
            foreach (var group in
                allAccounts.Select(a => a.AccountGroup).Distinct().OrderBy(o => o as AccountGroup, new GroupComparer()))
            {
                //add the group as an account
                var clientInfo = _clientInformation?.GetClient(_clientId);
                groupedAccounts
                    .Add(group.AsAccount(clientInfo));

                //add all the accounts which belong to this group
                groupedAccounts.AddRange(
                        allAccounts.Where(a => a.AccountGroup == group)
                    );
            }
            return groupedAccounts;
        }

        private string GetAccountDisplayName(ClientAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            // Group header rows show the group name rather than an account name.
            if (account.IsGroup)
                return GetAccountGroupName(account);

            return account.AccountDisplayName;
        }

        private string GetAccountGroupName(ClientAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            string groupName = string.Empty;
            // The three built-in groups map to localized strings. Any other group uses its own
            // display name.
            if (account.AccountGroup == AccountGroup.None)
            {
                groupName = ClientStation.Strings.AccountGroupNormal;
            }
            else if (account.AccountGroup == AccountGroup.Trial)
            {
                groupName = ClientStation.Strings.AccountGroupTrial;
            }
            else if (account.AccountGroup == AccountGroup.All)
            {
                groupName = ClientStation.Strings.AllAccountsSelection;
            }
            else
            {
                groupName = account.AccountGroup.GroupDisplayName;
            }
            return groupName;
        }

        private IEnumerable<string> ExcludedAccountIds
        {
            get
            {
                // Trial-only account ids are returned only when the client also has non-trial
                // accounts. Otherwise nothing is excluded. The value is recomputed on every
                // access.
                return
                    _clientInformation.Accounts.Any(a => a.IsTrialOnly) && _clientInformation.Accounts.Any(a => !a.IsTrialOnly)
                        ? _clientInformation.Accounts.Where(a => a.IsTrialOnly).Select(a => a.AccountId)
                        : Enumerable.Empty<string>();
            }
        }

        private void ClientInformation_AccountsUpdated(object sender, EventArgs e)
        {
            // Runs when the accounts refresh requested in the constructor completes.
            UpdateClientDataInitializeState(ClientDataInitializeState.AccountsAreReady);
        }

        private void ClientInformation_ClientsUpdated(object sender, EventArgs e)
        {
            UpdateClientDataInitializeState(ClientDataInitializeState.ClientInfoIsReady);
        }

        /// <summary>
        /// Starts at None (0). Bits are only ever added, never cleared, so once IsReady is reached
        /// it stays reached for the instance's lifetime.
        /// </summary>
        private ClientDataInitializeState _tradingInitializationState;

        private void UpdateClientDataInitializeState(ClientDataInitializeState state)
        {
            _tradingInitializationState = _tradingInitializationState | state;
            // TradingStateChanged(true) is raised only while trading is enabled. Each further
            // readiness callback after that raises it again.
            if (IsTradingEnabled)
            {
                OnTradingStateChanged(IsTradingEnabled);
            }
            // AccountsUpdated needs a resolvable default account. DefaultAccount and Accounts each
            // rebuild the account list on every access here.
            if(DefaultAccount != null && Accounts != null && AccountsUpdated != null)
            {
                var accountsUpdatedEventArgs = new AccountsUpdatedEventArgs(DefaultAccount, Accounts);
                AccountsUpdated(this, accountsUpdatedEventArgs);
            }
        }

        /// <summary>
        /// Handler to call modules
        /// </summary>
        private void LaunchModule(string moduleName, ModuleParameters moduleParameters)
        {
            // Shared by show and cancel actions. The module opens in the normal launch state with
            // no further arguments.
            _shellMethods.LaunchModule(moduleName, moduleParameters, LaunchState.Normal, null, null);
        }

        private void PositionsAndOrdersCache_OrdersCacheUpdated(object sender, CacheUpdatedEventArgs e) //SPPTR-1049
        {
            try
            {
                //SPPTR-1545: [CS Order Dialog] Open orders and Positions updates should not depend on
                //selected accounts etc. which is done by cache code. Other wise the users unselects all
                //accounts and then selects it back - the client doesn't received the current
                //updates of this type.
                //Here we are working only with currently logged in client
                //get new orders info list
                OrderInfoList allOrders =
                    _positionsAndOrdersCache.GetOrderInfoList(_clientId, false, null, InstrumentTypes.Unknown); //all open and pending orders of this client (all instruments)
                if (allOrders != null)
                {
                    //convert OrderInfoList to IEnumerable<IOpenOrderInfo>
                    _openOrdersInfoList = allOrders.Select(o => new CSOpenOrderInfo(o, _shellMethods)).ToList();
                    // Filtering runs after conversion, and the stored list is the filtered
                    // sequence that Refresh replays.
                    _openOrdersInfoList = FilterOrdersToExcludeAccounts(_openOrdersInfoList, ExcludedAccountIds);
                    //SPPTR-1058: raise OpenOrdersUpdated event
                    if (
                        _subscribedToOpenOrders) //if module has stopped subscription, we should not update it, because Chart is already closed and ISynchronizeInvoke is already disposed
                    {
                        // The event is raised asynchronously on the chart's synchronizing object
                        // rather than on the thread running this callback.
                        _synchronizeInvoke.BeginInvoke(new Action<IEnumerable<IOpenOrderInfo>>(RaiseOpenOrdersUpdated),
                            new object[] { _openOrdersInfoList });
                    }
                }
            }
            catch (Exception ex)
            {
                ClientStation.Log.Error(GetType().Name + ".PositionsAndOrdersCache_OrdersCacheUpdated", ex);
                // Critical exceptions propagate. All others are logged and shown to the chart
                // through ShellShowMessage.
                if (ex.IsCriticalException())
                {
                    throw;
                }

                OnShellShowMessage(new ShellShowMessageEventArgs(ex.Message, 304, 0));
            }
        }

        private void ChartTradeLogic_Initialized(object sender, EventArgs e)
        {
            // Reports the combined state of shell trading and client-data readiness.
            OnTradingStateChanged(IsTradingEnabled);
        }

        void ShellMethods_Notification(object sender, NotifyEventArgs e)
        {
            //SPPTR-1567 update the trading state if it's changed
            if (e.EventType == ClientStationEvent.TcpInterfaceStateChanged)
            {
                OnTradingStateChanged(_shellMethods.IsTradingEnabled);
            }
        }

        private void RaiseOpenOrdersUpdated(IEnumerable<IOpenOrderInfo> openOrdersInfoList)
        {
            // Reached either from BeginInvoke in the cache callback or synchronously from
            // RefreshOpenOrders.
            OpenOrdersUpdated.SafeInvoke(this, new OpenOrdersUpdatedEventArgs(openOrdersInfoList));
        }

        //events handlers
        private void PositionsAndOrdersCache_PositionsCacheUpdated(object sender, CacheUpdatedEventArgs e) //SPPTR-1049
        {
            //get new positions info list
            int getPositionListErrorCode;
            PositionInfoList positions = _positionsAndOrdersCache.GetPositionInfoList(_clientId, null, InstrumentTypes.Unknown, out getPositionListErrorCode); //all orders / positions of this client (all instruments)
            // On a read error the callback logs and returns, keeping the previous
            // _positionsInfoList and raising nothing.
            if (getPositionListErrorCode != ErrorCodes.ERROR_SUCCESS)
            {
                var message = UIHelper.GetServerErrorCodeText(getPositionListErrorCode);
                ClientStation.Log.Error(message);
                return;
            }
            
            if (positions != null)
            {
                // OrderInfoList is needed for chart CSPositionInfo to decide whether there are related outstanding orders - in
                // which case it will show the Add/Edit Related Orders button
                OrderInfoList orders = _positionsAndOrdersCache.GetOrderInfoList(
                    _clientId, false, null, InstrumentTypes.Unknown); // all orders / positions of this client (all instruments)
                // Requires ClientInfo to be loaded when positions arrive. Every CSPositionInfo
                // receives the full positions and orders lists together with the netting mode.
                var isIntradayNettingMode = _clientInformation.ClientInfo.NettingMode == PositionNettingMode.Intraday;
                _positionsInfoList = positions.Select(p => new CSPositionInfo(_clientInformation, p, _shellMethods, positions, orders, isIntradayNettingMode))
                    .ToList();
                _positionsInfoList = FilterPositionsToExcludeAccounts(_positionsInfoList, ExcludedAccountIds);
                if (_subscribedToPositions) //if module has stopped subscription, we should not update it, because Chart is already closed and ISynchronizeInvoke is already disposed
                {
                    // As with orders, positions are marshalled to the chart through
                    // ISynchronizeInvoke.
                    _synchronizeInvoke.BeginInvoke(new Action<IEnumerable<IPositionInfo>>(RaisePositionsUpdated),
                        new object[] { _positionsInfoList });
                }
            }
        }

        #region CSModuleCommon messages etc.

        private IEnumerable<IPositionInfo> FilterPositionsToExcludeAccounts(IEnumerable<IPositionInfo> allPositions, IEnumerable<string> filteredAccountIds)
        {
            // An empty exclusion list returns the input sequence unchanged. Otherwise positions of
            // excluded accounts are filtered out lazily.
            if (filteredAccountIds.Any())
            {
                return allPositions.Where(pi => !filteredAccountIds.Contains(pi.AccountId));
            }
            return allPositions;
        }

        private IEnumerable<IOpenOrderInfo> FilterOrdersToExcludeAccounts(IEnumerable<IOpenOrderInfo> allOrders, IEnumerable<string> filteredAccountIds)
        {
            // Same rule as for positions: with no excluded ids, every order passes through.
            if (filteredAccountIds.Any())
            {
                return allOrders.Where(oi => !filteredAccountIds.Contains(oi.AccountId));
            }
            return allOrders;
        }

        private void RaisePositionsUpdated(IEnumerable<IPositionInfo> positionsInfoList)
        {
            // Reached from BeginInvoke in the positions callback or synchronously from
            // RefreshPositions.
            PositionsUpdated.SafeInvoke(this, new PositionsUpdatedEventArgs(positionsInfoList));
        }

        void OnTradingStateChanged(bool isEnabled)
        {
            TradingStateChanged.SafeInvoke(this, new TradingStateChangedEventArgs(isEnabled));
        }

        void OnShellHideMessage(EventArgs e)
        {
            ShellHideMessage.SafeInvoke(this, e);
        }

        void OnShellShowMessage(ShellShowMessageEventArgs e)
        {
            ShellShowMessage.SafeInvoke(this, e);
        }

        /// <summary>
        /// Conditional("DEBUG") drops calls to this method from builds without the DEBUG symbol.
        /// The body is empty in any case.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        static void DebugPrint(string message)
        {
        }

        #endregion CSModuleCommon messages etc.


        #region Order type helpers
        /// <summary>
        /// Each order type helper below returns false for a null order. Otherwise it delegates to
        /// an OrderType extension or to TradeHelper on OrderRelation.
        /// </summary>
        public static bool IsAlgorithmicOrder(OrderInfo orderInfo)
        {
            if (orderInfo == null)
            {
                return false;
            }
            return orderInfo.OrderType.IsAlgorithmicOrder();
        }

        public static bool IsMarketOrder(OrderInfo orderInfo)
        {
            if (orderInfo == null)
            {
                return false;
            }
            return orderInfo.OrderType.IsMarketOrder();
        }

        /// <summary>
        /// Used by ShowOpenOrder and CancelOpenOrder to choose which related order id to use.
        /// </summary>
        public static bool IsNonWorkingOrder(OrderInfo orderInfo)
        {
            if (orderInfo == null)
            {
                return false;
            }
            return TradeHelper.IsNonWorkingOrder(orderInfo.OrderRelation);
        }

        /// <summary>
        /// When true, CancelOpenOrder cancels only the order's own id.
        /// </summary>
        public static bool IsOcoOrder(OrderInfo orderInfo)
        {
            if (orderInfo == null)
            {
                return false;
            }
            return TradeHelper.IsOcoOrder(orderInfo.OrderRelation);
        }

        public static bool IsIfDoneOrder(OrderInfo orderInfo)
        {
            if (orderInfo == null)
            {
                return false;
            }
            return TradeHelper.IsIfDoneOrder(orderInfo.OrderRelation);
        }
        #endregion
    }
}
