/*
 * Caches, per connection, the client list, account list, allocation keys and rules, news access
 * rights, algorithmic-order instrument types, calculation entity IDs and account balances. Refresh
 * and Request methods send request messages. TreatMessage parses the replies and stores them
 * through the Handle methods, which raise the matching events. Request timestamps in TimeInfo
 * throttle how often each request type is re-sent. Balances are fetched in two stages: an account
 * is first mapped to a calculation entity ID, and that ID then keys a CacheElement kept current by
 * a one-second timer. Reset wipes all cached state at construction, on invalidation and on
 * dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication.Clients.Internal;
using JetBrains.Annotations;
using static Dalneza.Mits2.Communication.Logger;
using Strings = Dalneza.Mits2.Communication.Clients.Internal.Strings;

namespace Dalneza.Mits2.Communication.Clients
{
    internal class ClientInformation : ConnectionSubObject, IClientInformation
    {
        /// <summary>
        /// Created by StartTimer in the constructor and ticks every DelayTimerInterval ms to run
        /// MaintainCache. StopTimer disposes it and sets it back to null.
        /// </summary>
        private System.Timers.Timer _timer;

        /// <summary>
        /// Raised when HandleAccountsReceived stores a changed list, or when a client update
        /// relinks accounts. RefreshAccounts adds a given handler only if it is not already
        /// subscribed.
        /// </summary>
        public event EventHandler AccountsUpdated;

        /// <summary>
        /// Raised when HandleClientsReceived stores a changed list, or when HandleAccountsReceived
        /// drops clients that own no account. RefreshClients adds a given handler only if it is not
        /// already subscribed.
        /// </summary>
        public event EventHandler ClientsUpdated;

        /// <summary>
        /// Raised only when a received key list differs in content from the cached one.
        /// </summary>
        public event EventHandler AllocationKeysUpdated;

        /// <summary>
        /// Raised only when received rules differ from the rules already held by _ruleSearch.
        /// </summary>
        public event EventHandler AllocationRulesUpdated;

        /// <summary>
        /// Raised on every news rights reply, whether or not the rights changed.
        /// </summary>
        public event EventHandler NewsAccessRightsUpdated;

        /// <summary>
        /// Raised on every reply, for any client ID, after the per-client dictionary has been
        /// replaced.
        /// </summary>
        public event EventHandler AlgorithmicOrderEnabledInstrumentTypesUpdated;

        /// <summary>
        /// Set, whenever the stored client list is replaced, to the entry whose ClientId equals
        /// Connection.ClientId. It is null after Reset or when the reply lacks that client.
        /// </summary>
        public Client ClientInfo { get; private set; }

        /// <summary>
        /// Returns IDs of the news categories that the client is allowed to access. 
        /// </summary>
        public ReadOnlyCollection<int> NewsAccessRights { get; private set; }

        #region Client cache

        /// <summary>
        /// Table names passed to ReadDataTableFromMultipartAdoFormat when each reply type is
        /// parsed. Each tells the reader which table to expect, so they are used exactly as
        /// written.
        /// </summary>
        private const string AccountListTableName = "AccountList";
        private const string ClientDataTableName = "ClientData";
        private const string AccountGroupListTableName = "AccountgroupList";
        private const string AllocationKeyListTableName = "AllocationtKeyList";
        private const string AllocationRuleListTableName = "AllocationRuleList";
        private const string AllocatedPositionInfoListTableName = "AllocatedPositionInfoList";

        /// <summary>
        /// Column names read from each row of the calculation entity list in
        /// TreatClientCalculationEntityList. Missing values fall back to the defaults given to
        /// SafeGetValue there.
        /// </summary>
        private const string AccountGroupGroupIdColumnName = "GroupId";
        private const string AccountGroupCalculationEntityColumnName = "CalculationEntity";
        private const string AccountGroupEntityTypeColumnName = "EntityType";
        private const string AccountGroupAccountIdColumnName = "AccountId";

        /// <summary>
        /// Holds the send and receive timestamps that drive the Refresh throttling. Reset zeroes
        /// it, and so does TreatDisconnected.
        /// </summary>
        private readonly TimeInfo _timeInfo = new TimeInfo();
        /// <summary>
        /// Fetched on first use by GetInstrumentCache and then reused for every allocated-positions
        /// reply.
        /// </summary>
        private IInstrumentCache _instrumentCache;
        /// <summary>
        /// Subscribed to balance trade info in the constructor. Dispose unsubscribes it and
        /// disposes it.
        /// </summary>
        private ITradeInfoSupport _tradeInfoSupport;
        /// <summary>
        /// Replaced as a whole and always made read-only. Reset sets it to an empty list, so it is
        /// not null afterwards.
        /// </summary>
        private ClientList _clientList;
        private AccountList _accountList;
        /// <summary>
        /// Null until the first key list is stored. The AllocationKeys getter replaces null with a
        /// stored empty read-only list.
        /// </summary>
        private AllocationKeyInfoList _allocationKeyList;
        /// <summary>
        /// Null until rules first arrive. AllocationRulesExist and GetPreferredAllocationKey check
        /// for null before using it.
        /// </summary>
        private TradeAllocationRuleSearch _ruleSearch;
        /// <summary>
        /// Balance cache keyed by calculation entity ID. RequestBalance creates it on first use,
        /// and Reset only empties it.
        /// </summary>
        private Dictionary<string, CacheElement> _balanceRequests;
        /// <summary>
        /// Outstanding allocated-position callbacks. An entry is removed once its key's reply has
        /// been delivered, or when its sender unsubscribes.
        /// </summary>
        private List<AllocatedPositionsRequest> _allocatedPositionsRequests;
        /// <summary>
        /// Never changed in place. HandleAlgorithmicOrderEnabledInstrumentTypes builds a new
        /// dictionary and swaps it in, so a reference taken earlier keeps its old contents.
        /// </summary>
        private ReadOnlyDictionary<int, InstrumentTypes> _algorithmicOrderEnabledInstrumentTypes;
        /// <summary>
        /// Client IDs whose instrument-types request is still unanswered. It lets
        /// RefreshAlgorithmicOrderEnabledInstrumentTypes return Pending instead of sending a second
        /// request.
        /// </summary>
        private List<int> _expectedAlgorithmicOrderEnabledInstrumentTypesMessagesClientIds;
        private CacheElementHelper<string, CacheElement, BalanceReceivedEventArgs> _balanceCacheElementHelper;

        /// <summary>
        /// Maps a lookup key to the server's calculation entity ID.
        /// HandleCalculationEntityIdListReceived fills it, and both RequestCalculationEntityId and
        /// GetCalculationEntityId read it.
        /// </summary>
        private readonly Dictionary<CalculationEntityIdRequest, string> _calculationEntityIds = new Dictionary<CalculationEntityIdRequest, string>();
        /// <summary>
        /// Reverse map from calculation entity ID to client ID. GetClientFromCalculationEntityId
        /// uses it, and through that so do balance refresh and balance handling.
        /// </summary>
        private readonly Dictionary<string, int> _calculationEntityIdToClientId = new Dictionary<string, int>();
        /// <summary>
        /// Filled only for SpecificAccount records and emptied by Reset.
        /// </summary>
        private readonly Dictionary<string, string> _calculationEntityIdToAccountId = new Dictionary<string, string>();
        /// <summary>
        /// Callbacks waiting for a calculation entity ID, grouped by lookup key. Only one list
        /// request is sent per client while any entry for that client is pending.
        /// </summary>
        private readonly Dictionary<CalculationEntityIdRequest, List<EventHandler<System.EventArgs<string>>>> _pendingCalculationEntityIdRequests 
            = new Dictionary<CalculationEntityIdRequest, List<EventHandler<System.EventArgs<string>>>>();

        /// <summary>
        /// The kind of lookup a key stands for. As a byte, it travels in the third item of the
        /// parsed entity-list tuples.
        /// </summary>
        internal enum CalculationEntityIdRequestType : byte
        {
            SpecificAccount,
            AllAccounts,
            AccountGroup,
        }

        /// <summary>
        /// Read as an int from the EntityType column and cast. None, or any value outside Client,
        /// AccountGroup and Account, makes the row parser return null, so the row is dropped.
        /// </summary>
        private enum CalculationEntityType
        {
            None,
            Client,
            AccountGroup,
            Account,
        }

        /// <summary>
        /// Lookup key made of request type, client ID and ID. Equals and GetHashCode compare these
        /// three values, so separately built instances find the same dictionary entry.
        /// </summary>
        internal class CalculationEntityIdRequest
        {
            /// <summary>
            /// Maps an account to a key. A group account (group 5, client 7) gives (AccountGroup,
            /// 7, "5"). An account with an empty AccountId, or a group whose GroupId is -2, gives
            /// (AllAccounts, clientId argument, ""), taking the client from the parameter, which
            /// defaults to -1. Any other account gives (SpecificAccount, its ClientId, its
            /// AccountId).
            /// </summary>
            public CalculationEntityIdRequest(Account account, int clientId = -1)
            {
                if (account.IsGroup && account.AccountGroup.GroupId != -2)
                {
                    RequestType = CalculationEntityIdRequestType.AccountGroup;
                    ClientId = account.ClientId;
                    Id = account.AccountGroup.GroupId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (account.AccountId == string.Empty || account.IsGroup && account.AccountGroup.GroupId == -2)
                {
                    RequestType = CalculationEntityIdRequestType.AllAccounts;
                    ClientId = clientId;
                    Id = string.Empty;
                }
                else
                {
                    RequestType = CalculationEntityIdRequestType.SpecificAccount;
                    ClientId = account.ClientId;
                    Id = account.AccountId;
                }
            }

            /// <summary>
            /// Builds a key from explicit parts. The entity-list parser and
            /// IsAccountInCalculationEntity use it to rebuild the same keys the account constructor
            /// makes.
            /// </summary>
            public CalculationEntityIdRequest(CalculationEntityIdRequestType requestType, int clientId, string id)
            {
                RequestType = requestType;
                ClientId = clientId;
                Id = id;
            }

            public CalculationEntityIdRequestType RequestType { get; }
            public int ClientId { get; }
            public string Id { get; }

            /// <summary>
            /// Anything that is not a CalculationEntityIdRequest is unequal. Id is compared with
            /// string ==, which is ordinal, so "a" and "A" are different keys.
            /// </summary>
            public override bool Equals(object obj)
            {
                CalculationEntityIdRequest other = obj as CalculationEntityIdRequest;
                if (other == null)
                {
                    return false;
                }
                return RequestType == other.RequestType && ClientId == other.ClientId && Id == other.Id;
            }
            /// <summary>
            /// Combines the three parts with XOR and a multiply by 37 at each step. A null Id is
            /// hashed as "", so equal keys always produce equal hashes.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = RequestType.GetHashCode() * 37;
                hash = (hash ^ ClientId.GetHashCode()) * 37;
                hash = (hash ^ ((Id ?? "").GetHashCode())) * 37;
                return hash;
            }
        }

        #region Balance
        /// <summary>
        /// One cached balance per calculation entity ID, each with its own balance service.
        /// ContainsData turns true once a Balance has been stored, and Reset clears the balance but
        /// keeps the service.
        /// </summary>
        private class CacheElement : CacheElementBase<BalanceReceivedEventArgs>
        {
            public override bool ContainsData
            {
                get { return Balance != null; }
            }

            public Balance Balance { get; set; }
            public IBalanceService BalanceService { get; set; }

            public override void Reset()
            {
                base.Reset();
                Balance = null;
            }

            public override void Dispose()
            {
                Balance = null;
                // Only services that derive from ConnectionSubObjectBase are disposed here; the
                // reference is dropped in every case.
                if (BalanceService is ConnectionSubObjectBase c)
                {
                    c.Dispose();
                }

                BalanceService = null;
                base.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Pairs an allocation key ID with the callback waiting for its positions. Dispose only
        /// drops the callback.
        /// </summary>
        private class AllocatedPositionsRequest : IDisposable
        {
            public AllocatedPositionsRequest(int allocationKeyId, EventHandler<AllocatedPositionsReceivedEventArgs> callback)
            {
                AllocationKeyId = allocationKeyId;
                Callback = callback;
            }

            public int AllocationKeyId { get; }

            public EventHandler<AllocatedPositionsReceivedEventArgs> Callback { get; private set; }

            public void Dispose()
            {
                Callback = null;
            }
        }

        /// <summary>
        /// Throttling limits in milliseconds, plus the last Environment.TickCount values. A stored
        /// value of 0 means the request has not been sent or the data has not been received.
        /// </summary>
        private class TimeInfo
        {
            public const int ClientInfoMinimumRequestInterval = 60000;      // ms
            public const int AccountListMinimumRequestInterval = 60000;     // ms
            public const int AllocationDataMinimumRequestInterval = 60000;  // ms
            public const int NewsAccessRightsMinimumRequestInterval = 300000;  // ms
            public const int AccountListAndClientInfoRefreshInterval = 300000; // ms. Five minutes (=300 seconds).

            public int ClientInfoLastReceivedTick { get; set; }

            public int AccountListLastReceivedTick { get; set; }

            public int ClientInfoRequestSentTick { get; set; }

            public int AccountListRequestSentTick { get; set; }

            public int AllocationDataRequestSentTick { get; set; }

            public int NewsAccessRightsRequestSentTick { get; set; }

            /// <summary>
            /// Zeroing every tick makes each "RequestSentTick == 0" test pass, so the next Refresh
            /// call sends at once.
            /// </summary>
            public void Reset()
            {
                NewsAccessRightsRequestSentTick = AllocationDataRequestSentTick = AccountListRequestSentTick = AccountListLastReceivedTick = ClientInfoRequestSentTick = ClientInfoLastReceivedTick = 0;
            }
        }

        public AccountList Accounts
        {
            get { return _accountList; }
        }

        public ClientList Clients
        {
            get { return _clientList; }
        }

        /// <summary>
        /// Before any key list arrives, stores and returns an empty read-only list. The same
        /// instance is returned on every later call until a real list replaces it.
        /// </summary>
        public AllocationKeyInfoList AllocationKeys
        {
            get
            {
                if (_allocationKeyList == null)
                {
                    _allocationKeyList = new AllocationKeyInfoList();
                    _allocationKeyList.MakeReadOnly();
                }
                return _allocationKeyList;
            }
        }

        public ReadOnlyDictionary<int, InstrumentTypes> AlgorithmicOrderEnabledInstrumentTypes
        {
            get { return _algorithmicOrderEnabledInstrumentTypes; }
        }

        /// <summary>
        /// True only once rules have been received and at least one of them is held.
        /// </summary>
        public bool AllocationRulesExist
        {
            get
            {
                return _ruleSearch != null && _ruleSearch.AllocationRulesCount > 0;
            }
        }

        /// <summary>
        /// Recomputed every time the client list is replaced; true if any client uses intraday
        /// netting.
        /// </summary>
        public bool AnyClientInIntradayNettingMode { get; private set; }

        /// <summary>
        /// True only when both limits have passed. For example, if TicksSince gives 400000 since
        /// the last receipt (over 300000) and 70000 since the last send (over 60000), an update is
        /// needed. With 30000 since the last send it is not, because a request is still considered
        /// in flight.
        /// </summary>
        private bool ClientInfoNeedsUpdate => (TicksSince(_timeInfo.ClientInfoLastReceivedTick) > TimeInfo.AccountListAndClientInfoRefreshInterval)
                                              && (_timeInfo.ClientInfoRequestSentTick == 0 || TicksSince(_timeInfo.ClientInfoRequestSentTick) > TimeInfo.ClientInfoMinimumRequestInterval);

        /// <summary>
        /// Same two-part test as ClientInfoNeedsUpdate, using the account list timestamps and the
        /// account list minimum interval.
        /// </summary>
        private bool AccountListNeedsUpdate => (TicksSince(_timeInfo.AccountListLastReceivedTick) > TimeInfo.AccountListAndClientInfoRefreshInterval)
                                               && (_timeInfo.AccountListRequestSentTick == 0 || TicksSince(_timeInfo.AccountListRequestSentTick) > TimeInfo.AccountListMinimumRequestInterval);

        /// <summary>
        /// Set by HandleClientsReceived and HandleAccountsReceived only when the stored list is
        /// non-empty; cleared by Reset.
        /// </summary>
        private bool ClientInfoReceived { get; set; }

        private bool AccountListReceived { get; set; }

        /// <summary>
        /// Set when a differing key list or rule list is stored. The Send helpers use these flags
        /// to skip requests that are not forced.
        /// </summary>
        private bool AllocationKeysReceived { get; set; }

        private bool AllocationRulesReceived { get; set; }

        private bool NewsAccessRightsReceived { get; set; }

        #endregion

        /// <summary>
        /// Reset runs first so that the lists and dictionaries exist before any event or trade info
        /// callback can reach them. The timer starts last, once the balance helper it depends on is
        /// in place.
        /// </summary>
        public ClientInformation([NotNull] Internal.IConnectionInternal connection)
            : base(connection)
        {
            Reset();
            Connection.ServerEventMessageReceived += Connection_ServerEventMessageReceived;
            _balanceCacheElementHelper = new CacheElementHelper<string, CacheElement, BalanceReceivedEventArgs>(connection);
            _tradeInfoSupport = Connection.GetService<ITradeInfoSupport>();
            _tradeInfoSupport?.RefreshTradeInfoList(TradeInfoTypes.Balance, 0, 0, TradeInfo_TradeInfoUpdated);
            StartTimer();
        }

        /// <summary>
        /// Stops the timer before the trade info service and balance helper are disposed. Reset
        /// then wipes the cache, and the public events are cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopTimer();
                if (_tradeInfoSupport != null)
                {
                    _tradeInfoSupport.UnsubscribeAll(this);
                    _tradeInfoSupport.Dispose();
                    _tradeInfoSupport = null;
                }
                if (_balanceCacheElementHelper != null)
                {
                    _balanceCacheElementHelper.Dispose();
                    _balanceCacheElementHelper = null;
                }
                Reset();
                Connection.ServerEventMessageReceived -= Connection_ServerEventMessageReceived;
                AccountsUpdated = null;
                ClientsUpdated = null;
                AllocationKeysUpdated = null;
                AllocationRulesUpdated = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Exactly these six message types are handled. TreatMessage rejects any other type before
        /// parsing.
        /// </summary>
        public override bool IsMessageTypeSupported(MessageTypes type)
        {
            switch (type)
            {
                case MessageTypes.msgClientData:
                case MessageTypes.msgAccountList:
                case MessageTypes.msgTradeAllocation:
                case MessageTypes.msgNewsAccessRights:
                case MessageTypes.msgAlgorithmicOrderEnabledInstrumentTypes:
                case MessageTypes.msgClientCalculationEntityList:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false for unsupported types without logging. A ProtocolViolationException from a
        /// length check is logged, and false is returned. Critical exceptions are rethrown; any
        /// other exception is logged and swallowed, leaving the result false.
        /// </summary>
        public override bool TreatMessage(MitsMessage message)
        {
            if (!IsMessageTypeSupported(message.Type))
            {
                return false;
            }
            Log.DebugFormat("ClientInformation msg: Type={0} Length={1}", message.Type, message.Length);
            bool retVal = false;
            try
            {
                switch (message.Type)
                {
                    case MessageTypes.msgClientData:
                        retVal = TreatClientData(message);
                        break;
                    case MessageTypes.msgAccountList:
                        retVal = TreatAccountList(message);
                        break;
                    case MessageTypes.msgTradeAllocation:
                        retVal = TreatTradeAllocation(message);
                        break;
                    case MessageTypes.msgNewsAccessRights:
                        retVal = TreatNewsAccessRights(message);
                        break;
                    case MessageTypes.msgAlgorithmicOrderEnabledInstrumentTypes:
                        retVal = TreatAlgorithmicOrderEnabledInstrumentTypes(message);
                        break;
                    case MessageTypes.msgClientCalculationEntityList:
                        retVal = TreatClientCalculationEntityList(message);
                        break;
                    default:
                        LogWarn("ClientInformation.TreatMessage() - unexpected message type: " + message.Type);
                        break;
                }
            }
            catch (System.Net.ProtocolViolationException ex)
            {
                LogError("ClientInformation.TreatMessage() - error processing incoming message.", ex);
            }
            catch (Exception ex)
            {
                if (ExceptionHelper.IsCriticalException(ex)) throw;
                LogError("ClientInformation.TreatMessage() - error handling incoming message.", ex);
            }
            return retVal;
        }

        /// <summary>
        /// Invalidation drops all cached data, pending requests and timestamps through Reset.
        /// </summary>
        internal override void InvalidateCachedData()
        {
            base.InvalidateCachedData();
            Reset();
        }

        /// <summary>
        /// Only the timestamps are cleared, and cached lists survive. After reconnecting, the next
        /// Refresh call of each kind sends immediately regardless of throttling.
        /// </summary>
        public override void TreatDisconnected()
        {
            base.TreatDisconnected();
            _timeInfo.Reset();
        }

        /// <summary>
        /// Never returns null: Client.None stands in when the list is missing or has no such ID.
        /// </summary>
        public Client GetClient(int clientId)
        {
            CheckState();
            if (_clientList == null)
            {
                return Client.None;
            }
            return _clientList.Find(clientId) ?? Client.None;
        }

        /// <summary>
        /// Depends on a previous calculation entity list reply having filled
        /// _calculationEntityIdToClientId. An unknown, null or empty ID yields Client.None.
        /// </summary>
        public Client GetClientFromCalculationEntityId(string calculationEntityId)
        {
            CheckState();
            if (_clientList == null || String.IsNullOrEmpty(calculationEntityId))
            {
                return Client.None;
            }

            int clientId;
            if (_calculationEntityIdToClientId.TryGetValue(calculationEntityId, out clientId))
            {
                return GetClient(clientId);
            }

            return Client.None;
        }

        /// <summary>
        /// Non-group accounts only. Three keys are tried in order: client-wide, the account's
        /// group, then the account itself. For account "A1" of client 7 in group 3, these are
        /// (AllAccounts,7,""), (AccountGroup,7,"3") and (SpecificAccount,7,"A1"). The first stored
        /// ID that equals calculationEntityId gives true.
        /// </summary>
        public bool IsAccountInCalculationEntity(string calculationEntityId, string accountId)
        {
            Account account = GetAccount(accountId);
            if (account == null || account == Account.None || account.IsGroup)
            {
                return false;
            }

            string result;

            CalculationEntityIdRequest rClient = new CalculationEntityIdRequest(CalculationEntityIdRequestType.AllAccounts, account.ClientId, String.Empty);
            if (_calculationEntityIds.TryGetValue(rClient, out result) && calculationEntityId.Equals(result, StringComparison.InvariantCulture))
            {
                return true;
            }

            CalculationEntityIdRequest rGroup = new CalculationEntityIdRequest(CalculationEntityIdRequestType.AccountGroup, account.ClientId, account.AccountGroup.GroupId.ToString());
            if (_calculationEntityIds.TryGetValue(rGroup, out result) && calculationEntityId.Equals(result, StringComparison.InvariantCulture))
            {
                return true;
            }

            CalculationEntityIdRequest rAccount = new CalculationEntityIdRequest(CalculationEntityIdRequestType.SpecificAccount, account.ClientId, account.AccountId);
            if (_calculationEntityIds.TryGetValue(rAccount, out result) && calculationEntityId.Equals(result, StringComparison.InvariantCulture))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resolves through the account's ClientId, so the account list must already be loaded.
        /// </summary>
        public Client GetClient(string accountId)
        {
            CheckState();
            Account account = GetAccount(accountId);
            if (account == Account.None)
            {
                return Client.None;
            }
            return GetClient(account.ClientId);
        }

        public Account GetAccount(string accountId)
        {
            CheckState();
            if (_accountList == null)
            {
                return Account.None;
            }
            return _accountList.Find(accountId) ?? Account.None;
        }

        /// <summary>
        /// Always returns a new read-only list, empty if no accounts are cached. Callers cannot
        /// change the cached list through it.
        /// </summary>
        public AccountList GetAccounts(int clientId)
        {
            CheckState();
            if (_accountList == null)
            {
                AccountList result = new AccountList();
                result.MakeReadOnly();
                return result;
            }

            AccountList accounts = new AccountList();
            _accountList.FindAll(account => account.ClientId == clientId, accounts);
            accounts.MakeReadOnly();
            return accounts;
        }

        /// <summary>
        /// Scans _calculationEntityIds linearly and uses the first entry whose value matches. Null
        /// means the ID is unknown, and Account.None means it is client-wide. The callers rely on
        /// this difference.
        /// </summary>
        private Account GetAccountFromCalculationEntityIdInternal(string calculationEntityId)
        {
            CheckState();

            if (_accountList == null)
            {
                return null;
            }


            // When nothing matches, FirstOrDefault returns a default pair whose Key is null.
            var kvp = _calculationEntityIds.FirstOrDefault(kv => kv.Value == calculationEntityId);
            if (kvp.Key != null)
            {
                if (kvp.Key.RequestType == CalculationEntityIdRequestType.SpecificAccount)
                {
                    return GetAccount(kvp.Key.Id);
                }
                else if (kvp.Key.RequestType == CalculationEntityIdRequestType.AccountGroup)
                {
                    int groupId;
                    if (!int.TryParse(kvp.Key.Id, out groupId))
                    {
                        return null;
                    }

                    // Takes any one account of that client in that group as the source of the
                    // group, then turns the group into a synthetic account through AsAccount.
                    Account account = _accountList.Find(a => a.ClientId == kvp.Key.ClientId && a.AccountGroup.GroupId == groupId);
                    if (account == null)
                    {
                        return null;
                    }

                    Client accountClient = GetClient(kvp.Key.ClientId);
                    if (accountClient == null)
                    {
                        return null;
                    }

                    return account.AccountGroup.AsAccount(accountClient);
                }
                else if (kvp.Key.RequestType == CalculationEntityIdRequestType.AllAccounts)
                {
                    return Account.None;
                }
            }

            return null;
        }

        /// <summary>
        /// Public form of the lookup that returns Account.None instead of null.
        /// </summary>
        public Account GetAccountFromCalculationEntityId(string calculationEntityId)
        {
            return GetAccountFromCalculationEntityIdInternal(calculationEntityId) ?? Account.None;
        }

        /// <summary>
        /// Tries the string as a calculation entity ID first, then as an account ID. A client-wide
        /// entity returns Account.None, which is not null, so it never falls through to GetAccount.
        /// </summary>
        public Account GetAccountFromId(string id)
        {
            return GetAccountFromCalculationEntityIdInternal(id) ?? GetAccount(id);
        }

        /// <summary>
        /// Returns null while no key list has been received; otherwise returns what Find gives for
        /// the ID.
        /// </summary>
        public AllocationKeyInfo GetAllocationKey(int id)
        {
            CheckState();
            if (_allocationKeyList == null)
            {
                return null;
            }
            return _allocationKeyList.Find(id);
        }

        /// <summary>
        /// IDs of 0 or below are ignored. The cached key list is not changed here, and the
        /// DeleteKey reply is only acknowledged by TreatTradeAllocation.
        /// </summary>
        public void DeleteAllocationKey(int id)
        {
            CheckState();
            if (id <= 0)
            {
                return;
            }
            if (Connection.ClientId == 0)
            {
                LogWarn("ClientInformation.DeleteAllocationKey() - ClientId cannot be 0.");
                return;
            }
            if (!SendDeleteAllocationKeyRequest(id))
            {
                LogWarn("ClientInformation.DeleteAllocationKey() - unable to send Delete Allocation Key request for a key: " + id);
            }
        }

        /// <summary>
        /// Returns null until rules exist. A null instrument is replaced by
        /// InstrumentData.NoInstrument, so the rule search always gets a type and a Uic.
        /// </summary>
        public AllocationKeyInfo GetPreferredAllocationKey(string accountId, double amount, InstrumentData instrument)
        {
            if (_ruleSearch == null)
            {
                return null;
            }
            CheckState();
            var instr = instrument ?? InstrumentData.NoInstrument;
            int allocationKeyId = _ruleSearch.FindAllocationKey(accountId, amount, instr.Type, instr.Uic);
            AllocationKeyInfo result = GetAllocationKey(allocationKeyId);
            return result;
        }

        /// <summary>
        /// The handler is subscribed before the ClientId check, so it stays registered even when
        /// Error is returned. If data is already cached, the handler is called at once. The result
        /// is UpToDate when no update is needed or no handler was given; otherwise it is Pending or
        /// Error, which tells the caller the handler fires again if the reply changes the list.
        /// </summary>
        public RefreshStatus RefreshClients(EventHandler clientsUpdated = null, bool forceUpdate = false)
        {
            CheckState();
            bool clientInfoNeedsUpdate = (ClientInfoNeedsUpdate || !ClientInfoReceived) || forceUpdate;
            bool dataReceived = ClientInfoReceived;
            RefreshStatus result = clientInfoNeedsUpdate ? RefreshStatus.Pending : RefreshStatus.UpToDate;
            SubscribeEventHandle(ref ClientsUpdated, clientsUpdated);
            if (Connection.ClientId == 0)
            {
                LogWarn("ClientInformation.RefreshClients() - ClientId cannot be 0");
                return RefreshStatus.Error;
            }
            if (clientInfoNeedsUpdate)
            {
                // forceUpdate skips the 60000 ms send throttle; otherwise a request sent less than
                // a minute ago is not repeated.
                if ((_timeInfo.ClientInfoRequestSentTick == 0 || TicksSince(_timeInfo.ClientInfoRequestSentTick) > TimeInfo.ClientInfoMinimumRequestInterval) || forceUpdate)
                {
                    var msg = CreateClientDataRequest(Connection.ClientId);
                    if (!Send(MessageTypes.msgClientData, msg))
                    {
                        result = RefreshStatus.Error;
                    }
                    // The send time is stored even when Send failed, so a failed request is not
                    // retried until the interval passes unless it is forced.
                    _timeInfo.ClientInfoRequestSentTick = Environment.TickCount;
                }
            }
            if (dataReceived)
            {
                RaiseClientsUpdated(clientsUpdated);
                if (!clientInfoNeedsUpdate || clientsUpdated == null)
                {
                    return RefreshStatus.UpToDate;
                }
            }
            return result;
        }

        /// <summary>
        /// Same pattern as RefreshClients, except that the ClientId check is made only when a
        /// request is actually sent. Allocation data is force-refreshed whenever accounts are
        /// already known.
        /// </summary>
        public RefreshStatus RefreshAccounts(EventHandler accountsUpdated = null)
        {
            CheckState();
            bool accountListNeedsUpdate = AccountListNeedsUpdate || !AccountListReceived;
            bool dataReceived = AccountListReceived;
            RefreshStatus result = accountListNeedsUpdate ? RefreshStatus.Pending : RefreshStatus.UpToDate;
            SubscribeEventHandle(ref AccountsUpdated, accountsUpdated);
            if (dataReceived)
            {
                RefreshAllocationData(true);
            }
            if (accountListNeedsUpdate)
            {
                if (_timeInfo.AccountListRequestSentTick == 0 || TicksSince(_timeInfo.AccountListRequestSentTick) > TimeInfo.AccountListMinimumRequestInterval)
                {
                    if (Connection.ClientId == 0)
                    {
                        LogWarn("ClientInformation.RefreshAccounts() - ClientId cannot be 0.");
                        return RefreshStatus.Error;
                    }
                    var msg = CreateAccountListRequest(Connection.ClientId);
                    if (!Send(MessageTypes.msgAccountList, msg))
                    {
                        result = RefreshStatus.Error;
                    }
                    _timeInfo.AccountListRequestSentTick = Environment.TickCount;
                }
            }
            if (dataReceived)
            {
                RaiseAccountsUpdated(accountsUpdated);
                if (!accountListNeedsUpdate || accountsUpdated == null)
                {
                    return RefreshStatus.UpToDate;
                }
            }
            return result;
        }

        /// <summary>
        /// The public overload always forces the key and rule requests. The 60000 ms throttle in
        /// the private overload still applies.
        /// </summary>
        public RefreshStatus RefreshAllocationData()
        {
            return RefreshAllocationData(true);
        }

        /// <summary>
        /// Sends at most once per 300000 ms. Inside that window, the result is UpToDate if rights
        /// have arrived and Pending otherwise. Right after a send it is Pending, or Error if Send
        /// failed.
        /// </summary>
        public RefreshStatus RefreshNewsAccessRights()
        {
            CheckState();
            RefreshStatus result = RefreshStatus.Pending;
            if (_timeInfo.NewsAccessRightsRequestSentTick == 0 || TicksSince(_timeInfo.NewsAccessRightsRequestSentTick) > TimeInfo.NewsAccessRightsMinimumRequestInterval)
            {
                var msg = CreateNewsAccessRightsRequest();
                if (!Send(MessageTypes.msgNewsAccessRights, msg))
                {
                    result = RefreshStatus.Error;
                }
                _timeInfo.NewsAccessRightsRequestSentTick = Environment.TickCount;
            }
            else if (NewsAccessRightsReceived)
            {
                return RefreshStatus.UpToDate;
            }
            return result;
        }

        /// <summary>
        /// Each client's types are requested once and kept until Reset, with no expiry. The ID is
        /// recorded before sending, so after a failed send later calls still report Pending.
        /// </summary>
        public RefreshStatus RefreshAlgorithmicOrderEnabledInstrumentTypes(int clientId)
        {
            CheckState();
            if (_algorithmicOrderEnabledInstrumentTypes.ContainsKey(clientId))
            {
                return RefreshStatus.UpToDate;
            }
            if (_expectedAlgorithmicOrderEnabledInstrumentTypesMessagesClientIds.Contains(clientId))
            {
                return RefreshStatus.Pending;
            }
            _expectedAlgorithmicOrderEnabledInstrumentTypesMessagesClientIds.Add(clientId);
            RefreshStatus result = RefreshStatus.Pending;
            var msg = new MsgStream();
            msg.WriteInt32(clientId);
            if (!Send(MessageTypes.msgAlgorithmicOrderEnabledInstrumentTypes, msg))
            {
                result = RefreshStatus.Error;
            }
            return result;
        }

        /// <summary>
        /// Builds the lookup key from the account and queues or answers the callback.
        /// </summary>
        public bool RequestCalculationEntityIdForAccount(Account account, EventHandler<System.EventArgs<string>> callback, int clientId = -1)
        {
            return RequestCalculationEntityId(new CalculationEntityIdRequest(account, clientId), callback);
        }

        /// <summary>
        /// A cached ID is delivered synchronously and gives true. Otherwise the callback is queued
        /// under its key. Only the first pending request for a client sends a list request, because
        /// one reply covers every entity of that client. False means only that the send failed; the
        /// callback stays queued.
        /// </summary>
        private bool RequestCalculationEntityId(CalculationEntityIdRequest request, EventHandler<System.EventArgs<string>> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            string result;
            if (_calculationEntityIds.TryGetValue(request, out result))
            {
                callback.SafeInvoke(this, new System.EventArgs<string>(result));
                return true;
            }

            if (_pendingCalculationEntityIdRequests.Keys.Any(r => r.ClientId == request.ClientId))
            {
                if (!_pendingCalculationEntityIdRequests.ContainsKey(request))
                {
                    _pendingCalculationEntityIdRequests.Add(request, new List<EventHandler<System.EventArgs<string>>>());
                }

                _pendingCalculationEntityIdRequests[request].Add(callback);
            }
            else
            {
                _pendingCalculationEntityIdRequests.Add(request, new List<EventHandler<System.EventArgs<string>>>());
                _pendingCalculationEntityIdRequests[request].Add(callback);

                var msg = CreateClientCalculationEntityIdListRequest(request.ClientId);
                if (!Send(MessageTypes.msgClientCalculationEntityList, msg))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Cache lookup only: returns null when the ID is not yet known and sends no request.
        /// </summary>
        public string GetCalculationEntityId(Account account, int clientId = -1)
        {
            string result;

            if (_calculationEntityIds.TryGetValue(new CalculationEntityIdRequest(account, clientId), out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// If the entity ID is cached, the lambda runs synchronously and result takes the inner
        /// RequestBalance outcome. Otherwise the lambda runs when the entity list arrives; its
        /// outcome is discarded and this method returns true.
        /// </summary>
        public bool RequestBalance(Account account, EventHandler<BalanceReceivedEventArgs> callback, int clientId = -1)
        {
            bool result = true;

            if (!RequestCalculationEntityIdForAccount(account, (_, args) => result = RequestBalance(args.Value, callback), clientId))
            {
                return false;
            }

            return result;
        }

        /// <summary>
        /// A null ID is treated as "". Cached data still valid under the 60000 ms limit subscribes
        /// the callback and calls it immediately. Otherwise InternalRefreshBalance decides, and
        /// Pending counts as success.
        /// </summary>
        private bool RequestBalance(string calculationEntityId, EventHandler<BalanceReceivedEventArgs> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            if (calculationEntityId == null)
            {
                calculationEntityId = String.Empty;
            }
            CheckState();
            if (_balanceRequests == null)
            {
                _balanceRequests = new Dictionary<string, CacheElement>();
            }
            CacheElement ce;
            bool dataAvailable = TryGetBalanceCacheElement(calculationEntityId, out ce);
            if (dataAvailable && ce != null && _balanceCacheElementHelper.IsDataValid(ce, TimeInfo.ClientInfoMinimumRequestInterval))
            {
                // Schedules the next automatic refresh of this element one interval from now.
                ce.AutomaticUpdateAfter = TimeInfo.ClientInfoMinimumRequestInterval;
                _balanceCacheElementHelper.SubscribeHandleToCacheElement(new CacheInputData<BalanceReceivedEventArgs>(-1, calculationEntityId, callback, false, false), ce);
                callback(this, new BalanceReceivedEventArgs(calculationEntityId, ce.Balance));
                return true;
            }
            return InternalRefreshBalance(new CacheInputData<BalanceReceivedEventArgs>(-1, calculationEntityId, callback, false, false)) != CacheResult.Error;
        }

        /// <summary>
        /// The request is queued before the ClientId check, so it stays queued when false is
        /// returned. Every call sends its own message, and one reply answers all queued requests
        /// for that key.
        /// </summary>
        public bool RequestAllocatedPositions(int allocationKeyId, EventHandler<AllocatedPositionsReceivedEventArgs> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            CheckState();
            if (_allocatedPositionsRequests == null)
            {
                _allocatedPositionsRequests = new List<AllocatedPositionsRequest>();
            }
            AllocatedPositionsRequest request = new AllocatedPositionsRequest(allocationKeyId, callback);
            _allocatedPositionsRequests.Add(request);

            if (Connection.ClientId == 0)
            {
                Log.Warn("ClientInformation.RequestAllocatedPositions() - ClientId cannot be 0.");
                return false;
            }
            var msg = CreateAllocatedPositionsRequest(Connection.ClientId, allocationKeyId);
            return Send(MessageTypes.msgTradeAllocation, msg);
        }

        /// <summary>
        /// Unsubscribes sender from Account, ClientInfo, AllocationKey, AllocationRule and Balance subscription lists.
        /// </summary>
        /// <param name="sender">The object whose event handlers shall be removed from every event subscription list.</param>
        public void UnsubscribeAll(object sender)
        {
            // Calls after dispose do nothing, because the helper and lists may already be gone.
            if (IsDisposed)
            {
                return;
            }
            CheckThread();
            UnsubscribeBalance(sender);
            UnsubscribeAccounts(sender);
            UnsubscribeClients(sender);
            UnsubscribeAllocationKeys(sender);
            UnsubscribeAllocationRules(sender);
            UnsubscribeNewsAccessRights(sender);
            UnsubscribeAllocatedPositions(sender);
            UnsubscribeAlgorithmicOrderEnabledInstrumentTypes(sender);
        }

        /// <summary>
        /// Removes every balance subscription whose handler belongs to sender; a null sender
        /// throws.
        /// </summary>
        public void UnsubscribeBalance(object sender)
        {
            CheckState();
            if (sender == null)
            {
                throw new ArgumentNullException("sender");
            }
            _balanceCacheElementHelper.UnsubscribeSenderFromCacheElements(_balanceRequests, sender);
        }

        /// <summary>
        /// Removes the single callback from the element for that calculation entity ID.
        /// </summary>
        public void UnsubscribeBalance(string calculationEntityId, EventHandler<BalanceReceivedEventArgs> callback)
        {
            CheckState();
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            _balanceCacheElementHelper.UnsubscribeHandlerFromCacheElements(_balanceRequests, new CacheInputData<BalanceReceivedEventArgs>(-1, calculationEntityId, callback, false, false));
        }

        /// <summary>
        /// Fails when disposed, logged out, or when the entity ID maps to no client, or to client 0
        /// or -1. The cache element is created on first use with its own balance service. A request
        /// still outstanding yields Pending without resending. A failed send clears RequestSend and
        /// schedules a retry after 60000 ms.
        /// </summary>
        private CacheResult InternalRefreshBalance(CacheInputData<BalanceReceivedEventArgs> cid)
        {
            if (IsDisposed || (Connection != null && !Connection.IsLoggedIn))
            {
                return CacheResult.Error;
            }
            if (_balanceRequests == null || cid == null || _balanceCacheElementHelper == null)
            {
                return CacheResult.Error;
            }

            Client client = GetClientFromCalculationEntityId(cid.CalculationEntityId);
            if (client == null || client.ClientId == 0 || client.ClientId == -1)
            {
                Log.Warn("ClientInformation.InternalRefreshBalance: ClientId=0");
                return CacheResult.Error;
            }

            CacheElement ce;
            bool exists = TryGetBalanceCacheElement(cid.CalculationEntityId, out ce);
            if (!exists || ce == null)
            {
                ce = new CacheElement { CalculationEntityId = cid.CalculationEntityId, BalanceService = Connection.GetInternalService<IBalanceService>() };
                _balanceRequests.Add(cid.CalculationEntityId, ce);
            }
            _balanceCacheElementHelper.SubscribeHandleToCacheElement(cid, ce);
            if (_balanceCacheElementHelper.IsRequestSend(ce))
            {
                // Request was already send, do not resend yet
                return CacheResult.Pending;
            }

            if (ce.BalanceService.RequestBalance(client.ClientId, cid.CalculationEntityId, TreatBalanceData))
            {
                ce.RequestSend = Environment.TickCount;
                return CacheResult.Pending;
            }
            ce.RequestSend = 0;
            ce.AutomaticUpdateAfter = TimeInfo.ClientInfoMinimumRequestInterval;
            return CacheResult.Error;
        }

        /// <summary>
        /// Treats a cache that was never created as empty, so callers need not check
        /// _balanceRequests for null.
        /// </summary>
        private bool TryGetBalanceCacheElement(string calculationEntityId, out CacheElement e)
        {
            if (_balanceRequests == null)
            {
                e = null;
                return false;
            }
            return (_balanceRequests.TryGetValue(calculationEntityId, out e));
        }

        #region event helper methods

        /// <summary>
        /// Adds newHandler only if it is not already in the invocation list. doSubscribe is set to
        /// false before each comparison and back to true after a mismatch. With list [A, B] and B
        /// as newHandler, the loop breaks with false; with C, it ends with true.
        /// </summary>
        private static void SubscribeEventHandle(ref EventHandler handler, EventHandler newHandler)
        {
            if (newHandler == null)
            {
                return;
            }
            bool doSubscribe = true;
            if (handler != null)
            {
                var list = handler.GetInvocationList();
                foreach (var i in list)
                {
                    doSubscribe = false;
                    if (i.Equals(newHandler))
                    {
                        break;
                    }
                    doSubscribe = true;
                }
            }
            if (doSubscribe)
            {
                // subscribe to event
                handler = (EventHandler)Delegate.Combine(handler, newHandler);
            }
        }

        // generic method to unsubscribe multiple callback methods with the same object
        private void UnsubscribeEventHandler(ref EventHandler handler, object sender)
        {
            if (sender == null)
            {
                throw new ArgumentNullException("sender");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            var existingHandlers = handler.GetInvocationList();
            foreach (var i in existingHandlers)
            {
                if (i.Target.Equals(sender))
                {
                    // unsubscribe existing event handler
                    handler = (EventHandler)Delegate.Remove(handler, (EventHandler)i);
                    return;
                }
            }
        }

        /// <summary>
        /// Each Unsubscribe method below does nothing when its event has no subscribers.
        /// </summary>
        private void UnsubscribeClients(object sender)
        {
            if (ClientsUpdated == null)
            {
                return;
            }
            UnsubscribeEventHandler(ref ClientsUpdated, sender);
            Log.Trace("ClientInformation.UnsubscribeClients");
        }

        private void UnsubscribeAccounts(object sender)
        {
            if (AccountsUpdated == null)
            {
                return;
            }
            UnsubscribeEventHandler(ref AccountsUpdated, sender);
            Log.Trace("ClientInformation.UnsubscribeAccounts");
        }

        private void UnsubscribeAllocationKeys(object sender)
        {
            if (AllocationKeysUpdated == null)
            {
                return;
            }
            UnsubscribeEventHandler(ref AllocationKeysUpdated, sender);
            Log.Trace("ClientInformation.UnsubscribeAllocationKeys");
        }

        private void UnsubscribeAllocationRules(object sender)
        {
            if (AllocationRulesUpdated == null)
            {
                return;
            }
            UnsubscribeEventHandler(ref AllocationRulesUpdated, sender);
            Log.Trace("ClientInformation.UnsubscribeAllocationRules");
        }

        private void UnsubscribeNewsAccessRights(object sender)
        {
            if (NewsAccessRightsUpdated == null)
            {
                return;
            }
            UnsubscribeEventHandler(ref NewsAccessRightsUpdated, sender);
            Log.Trace("ClientInformation.NewsAccessRights");
        }
        
        private void UnsubscribeAlgorithmicOrderEnabledInstrumentTypes(object sender)
        {
            if (AlgorithmicOrderEnabledInstrumentTypesUpdated == null)
            {
                return;
            }
            UnsubscribeEventHandler(ref AlgorithmicOrderEnabledInstrumentTypesUpdated, sender);
            Log.Trace("ClientInformation.AlgorithmicOrderEnabledInstrumentTypes");
        }

        /// <summary>
        /// Matches by reference on the callback's Target. Matching requests are removed from the
        /// list and then disposed, which drops their callbacks.
        /// </summary>
        private void UnsubscribeAllocatedPositions(object sender)
        {
            if (sender == null)
            {
                throw new ArgumentNullException("sender");
            }
            if (_allocatedPositionsRequests == null)
            {
                return;
            }
            List<AllocatedPositionsRequest> requestsToBeRemoved = _allocatedPositionsRequests.FindAll(r => r.Callback.Target == sender);
            _allocatedPositionsRequests.RemoveAll(r => r.Callback.Target == sender);
            foreach (AllocatedPositionsRequest request in requestsToBeRemoved)
            {
                request.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Layout: ClientId (read and not checked) then a one-chunk flag, then the table. If the
        /// reader reports more chunks, MoreDataExpected is called and the list is not stored. The
        /// list is handled only on the final chunk.
        /// </summary>
        private bool TreatClientData(MitsMessage message)
        {
            if (!message.Body.CanReadBytes(1 + 4))
            {   // ClientId (4 bytes) + flag (1 byte)
                throw new System.Net.ProtocolViolationException(String.Format(Strings.InvalidMessage1, message.Type));
            }
            message.Body.ReadInt();
            // flag "Response data in one chunk" ignored here (always true)
            message.Body.SkipByte();
            bool more;
            ClientList clientList = new ClientList(1);
            if (!ReadDataTableFromMultipartAdoFormat(message.Body, ClientDataTableName, clientList, row => new Client(row), out more))
            {
                return false;
            }
            if (more)
            {
                MoreDataExpected();
            }
            else
            {
                HandleClientsReceived(clientList);
            }
            return true;
        }

        /// <summary>
        /// On a service error, the account and client lists are refreshed instead, since the entity
        /// or client may have changed. No balance is stored.
        /// </summary>
        private void TreatBalanceData(object sender, BalanceRequestEventArgs args)
        {
            if (args.ErrorCode != BalanceRequestErrorCode.NoError)
            {
                RefreshAccounts();
                RefreshClients();
                return;
            }
            HandleBalanceReceived(args.CalculationEntityId, args.BalanceData);
        }

        /// <summary>
        /// The length check covers the sub-function byte, the client ID and one more byte. A
        /// negative client ID marks multi-chunk data, which ReadClientId reports through
        /// dataInOneChunk.
        /// </summary>
        private bool TreatTradeAllocation(MitsMessage message)
        {
            if (!message.Body.CanReadBytes(1 + 4 + 1))
            {   // TradeAllocationSubFunc (1 byte) + ClientId (4 bytes) + "Response data in one chunk" (1 byte)
                throw new System.Net.ProtocolViolationException(String.Format(Strings.InvalidMessage1, message.Type));
            }
            TradeAllocationSubFunc chunkType = (TradeAllocationSubFunc)message.Body.ReadByte();
            bool dataInOneChunk;
            ReadClientId(message, out dataInOneChunk);
            switch (chunkType)
            {
                case TradeAllocationSubFunc.KeyList:
                    return TreatAllocationKeysReceived(message, dataInOneChunk);
                case TradeAllocationSubFunc.RuleList:
                    return TreatAllocationRulesReceived(message, dataInOneChunk);
                case TradeAllocationSubFunc.RequestPositions:
                    return TreatAllocatedPositionsReceived(message, dataInOneChunk);
                case TradeAllocationSubFunc.DeleteKey:
                    // No specific action needed, client is noticed of allocation key deletion by msgServerEventMessage.
                    return true;
                default:
                    LogWarn("ClientInformation.TreatTradeAllocation() MessageTypes.msgTradeAllocation: Unsupported sub message type: " + chunkType);
                    return false;
            }
        }

        /// <summary>
        /// A null-table flag comes first; when it is false, a table name string follows and is
        /// skipped before the rows.
        /// </summary>
        private bool TreatAllocationKeysReceived(MitsMessage message, bool dataInOneChunk)
        {
            bool nullTable = message.Body.ReadBoolean();
            if (!nullTable)
            {
                if (!message.Body.CanReadString())
                {   // The table name is usually sent in the 1st chunk only
                    throw new System.Net.ProtocolViolationException(String.Format(Strings.InvalidMessage1, message.Type));
                }
                message.Body.ReadUnicodeString();
            }
            bool more;
            AllocationKeyInfoList akList = new AllocationKeyInfoList();
            if (!ReadDataTableFromMultipartAdoFormat(message.Body, dataInOneChunk, AllocationKeyListTableName, akList, row => new AllocationKeyInfo(row), out more))
            {
                return false;
            }
            if (more)
            {
                MoreDataExpected();
            }
            else
            {
                HandleAllocationKeysReceived(akList);
            }
            return true;
        }

        /// <summary>
        /// Same framing as the key list: flag, optional table name, then rule rows.
        /// </summary>
        private bool TreatAllocationRulesReceived(MitsMessage message, bool dataInOneChunk)
        {
            bool nullTable = message.Body.ReadBoolean();
            if (!nullTable)
            {
                if (!message.Body.CanReadString())
                {   // The table name is usually sent in the 1st chunk only
                    throw new System.Net.ProtocolViolationException(String.Format(Strings.InvalidMessage1, message.Type));
                }
                message.Body.ReadUnicodeString();
            }
            bool more;
            List<TradeAllocationRule> rules = new List<TradeAllocationRule>();
            if (!ReadDataTableFromMultipartAdoFormat(message.Body, dataInOneChunk, AllocationRuleListTableName, rules, row => new TradeAllocationRule(row), out more))
            {
                return false;
            }
            if (more)
            {
                MoreDataExpected();
            }
            else
            {
                HandleAllocationRulesReceived(rules);
            }
            return true;
        }

        /// <summary>
        /// The allocation key ID precedes the rows and selects which queued callbacks the positions
        /// go to.
        /// </summary>
        private bool TreatAllocatedPositionsReceived(MitsMessage message, bool dataInOneChunk)
        {
            if (!message.Body.CanReadBytes(4))
            {   // AllocationKeyId (4 bytes)
                throw new System.Net.ProtocolViolationException(String.Format(Strings.InvalidMessage1, message.Type));
            }
            bool more;
            int allocationKeyId = message.Body.ReadInt();

            PositionInfoList positionList = new PositionInfoList();
            if (!ReadDataTableFromMultipartAdoFormat(message.Body, dataInOneChunk, AllocatedPositionInfoListTableName, positionList, row => new PositionInfo(row, GetInstrumentCache()), out more))
            {
                return false;
            }
            if (more)
            {
                MoreDataExpected();
            }
            else
            {
                HandleAllocatedPositionsReceived(allocationKeyId, positionList);
            }
            return true;
        }

        /// <summary>
        /// Count, then that many 4-byte IDs. For count 3, CanReadBytes must confirm 12 bytes before
        /// anything is read.
        /// </summary>
        private bool TreatNewsAccessRights(MitsMessage message)
        {
            if (!message.Body.CanReadInt())
            {
                throw new System.Net.ProtocolViolationException("Cannot read the size of news rights array.");
            }
            int count = message.Body.ReadInt();
            if (!message.Body.CanReadBytes(count * sizeof(int)))
            {
                throw new System.Net.ProtocolViolationException(String.Format("Length of message does not equal to size of news rights array, message length={0}, array length={1}, size of element={2}", message.Body.Length - message.Body.Position, count, sizeof(int)));
            }
            List<int> newsAccessRights = new List<int>();
            for (int i = 0; i < count; i++)
            {
                newsAccessRights.Add(message.Body.ReadInt());
            }
            HandleNewsAccessRights(newsAccessRights);
            return true;
        }

        /// <summary>
        /// Two ints: the client ID, then the enabled InstrumentTypes flags.
        /// </summary>
        private bool TreatAlgorithmicOrderEnabledInstrumentTypes(MitsMessage message)
        {
            if (!message.Body.CanReadInt())
            {
                throw new System.Net.ProtocolViolationException("Cannot read the ClientId (AlgorithmicOrderEnabledInstrumentTypes message).");
            }
            int clientId = message.Body.ReadInt32();

            if (!message.Body.CanReadInt())
            {
                throw new System.Net.ProtocolViolationException(String.Format("Cannot read the InstrumentTypes (AlgorithmicOrderEnabledInstrumentTypes message) for ClientId: {0}.", clientId));
            }
            InstrumentTypes enabledInstrumentTypes = (InstrumentTypes)message.Body.ReadInt32();


            HandleAlgorithmicOrderEnabledInstrumentTypes(enabledInstrumentTypes, clientId);
            return true;
        }

        /// <summary>
        /// The sign of the client ID decides the chunk mode; the account rows follow directly.
        /// </summary>
        private bool TreatAccountList(MitsMessage message)
        {
            if (!message.Body.CanReadInt())
            {   // ClientId (4 bytes) 
                throw new System.Net.ProtocolViolationException(String.Format(Strings.InvalidMessage1, message.Type));
            }
            bool dataInOneChunk;
            ReadClientId(message, out dataInOneChunk);
            bool more;
            AccountList accountList = new AccountList();
            if (!ReadDataTableFromMultipartAdoFormat(message.Body, dataInOneChunk, AccountListTableName, accountList, row => new Account(row), out more))
            {
                return false;
            }
            if (more)
            {
                MoreDataExpected();
            }
            else
            {
                HandleAccountsReceived(accountList);
            }
            return true;
        }

        /// <summary>
        /// A negative ID means the data spans several chunks. For example, -42 becomes client 42
        /// with dataInOneChunk false. A mismatch with the connection's client is only logged, and
        /// the value read is returned.
        /// </summary>
        private int ReadClientId(MitsMessage message, out bool dataInOneChunk)
        {
            dataInOneChunk = true;
            int clientId = message.Body.ReadInt();
            if (clientId < 0)
            {
                clientId = Math.Abs(clientId);
                dataInOneChunk = false;
            }
            if (Connection.ClientId != clientId)
            {
                Log.WarnFormat("ClientInformation - Invalid ClientId. Expected {0}, Received {1}.", Connection.ClientId, clientId);
            }
            return clientId;
        }

        /// <summary>
        /// Fetched from the connection on first use and cached in _instrumentCache.
        /// </summary>
        private IInstrumentCache GetInstrumentCache()
        {
            return _instrumentCache ?? (_instrumentCache = Connection.GetService<IInstrumentCache>());
        }

        /// <summary>
        /// Layout: ClientId, two spare bytes, then one row per entity. Each row becomes (ID,
        /// calculation entity ID, request type byte). The ID is "" for a client-wide row, the group
        /// number for a group row and the account ID for an account row.
        /// </summary>
        private bool TreatClientCalculationEntityList(MitsMessage message)
        {
            if (!message.Body.CanReadBytes(6))	// ClientId (4 bytes) + spare (2 bytes)
            {   
                throw new System.Net.ProtocolViolationException(String.Format(Strings.InvalidMessage1, message.Type));
            }

            bool dataInOneChunk;
            var clientId = ReadClientId(message, out dataInOneChunk);

            // skip spare
            message.Body.SkipInt16();

            List<Tuple<string, string, byte>> records = new List<Tuple<string, string, byte>>();
            bool more;
            if (!ReadDataTableFromMultipartAdoFormat(message.Body, dataInOneChunk, AccountGroupListTableName, records,
                row =>
                {
                    int groupId = row.SafeGetValue(AccountGroupGroupIdColumnName, -1);
                    string calculationEntityId = row.SafeGetValue(AccountGroupCalculationEntityColumnName, string.Empty);
                    
                    string id;
                    string accountId = row.SafeGetValue(AccountGroupAccountIdColumnName, string.Empty);
                    CalculationEntityType type = (CalculationEntityType)row.SafeGetValue(AccountGroupEntityTypeColumnName, 0);
                    CalculationEntityIdRequestType rType;
                    switch (type)
                    {
                        case CalculationEntityType.Client:
                            id = String.Empty;
                            rType = CalculationEntityIdRequestType.AllAccounts;
                            break;
                        case CalculationEntityType.AccountGroup:
                            id = groupId.ToString();
                            rType = CalculationEntityIdRequestType.AccountGroup;
                            break;
                        case CalculationEntityType.Account:
                            id = accountId;
                            rType = CalculationEntityIdRequestType.SpecificAccount;
                            break;
                        // Rows of unknown type become null and are filtered out before handling.
                        default:
                            return null;
                    }

                    return Tuple.Create(id, calculationEntityId, (byte)rType);
                },
                out more))
            {
                return false;
            }

            if (more)
            {
                MoreDataExpected();
            }
            else
            {
                // The parsed records are handled under the client ID read from the message, not
                // Connection.ClientId.
                HandleCalculationEntityIdListReceived(clientId, records.Where(r => r != null));
            }
            return true;
        }

        /// <summary>
        /// Keys and rules share one 60000 ms throttle. When accounts are known and none is a
        /// pre-allocation account, FindIndex gives -1 and UpToDate returns without sending or
        /// stamping the time. forceRefresh skips only the received-flag check in the Send helpers,
        /// not this throttle.
        /// </summary>
        private RefreshStatus RefreshAllocationData(bool forceRefresh)
        {
            CheckState();
            RefreshStatus result = RefreshStatus.Pending;
            if (_timeInfo.AllocationDataRequestSentTick == 0 || TicksSince(_timeInfo.AllocationDataRequestSentTick) > TimeInfo.ClientInfoMinimumRequestInterval)
            {
                if (AccountListReceived)
                {
                    int preAllocationAccountCount = _accountList.FindIndex(account => account.IsPreAllocationAccount);
                    if (preAllocationAccountCount == -1)
                    {
                        // No need to send requests to client if client is not a pre-allocation account.
                        return RefreshStatus.UpToDate;
                    }
                }
                if (Connection.ClientId == 0)
                {
                    LogWarn("ClientInformation.RefreshAllocationData() - ClientId cannot be 0.");
                    return RefreshStatus.Error;
                }

                if (!SendAllocationKeyRequest(forceRefresh))
                {
                    result = RefreshStatus.Error;
                }
                if (!SendAllocationRuleRequest(forceRefresh))
                {
                    result = RefreshStatus.Error;
                }

                _timeInfo.AllocationDataRequestSentTick = Environment.TickCount;
            }
            return result;
        }

        /// <summary>
        /// The lists become empty read-only instances, so callers never see null. Allocation keys
        /// and rules return to null, all maps and pending callbacks are dropped, and the timestamps
        /// are zeroed. Balance elements are only removed from the dictionary.
        /// </summary>
        private void Reset()
        {
            if (_balanceRequests != null)
            {
                _balanceRequests.Clear();
            }
            AccountListReceived = false;
            AllocationKeysReceived = false;
            AllocationRulesReceived = false;
            ClientInfoReceived = false;
            NewsAccessRightsReceived = false;
            ClientInfo = null;
            _clientList = new ClientList();
            _clientList.MakeReadOnly();
            AnyClientInIntradayNettingMode = false;
            _accountList = new AccountList();
            _accountList.MakeReadOnly();
            _allocationKeyList = null;
            _ruleSearch = null;
            // Fresh empty snapshot; copies made by HandleAlgorithmicOrderEnabledInstrumentTypes
            // start from this.
            _algorithmicOrderEnabledInstrumentTypes = new ReadOnlyDictionary<int, InstrumentTypes>(new Dictionary<int, InstrumentTypes>());
            _expectedAlgorithmicOrderEnabledInstrumentTypesMessagesClientIds = new List<int>();

            _pendingCalculationEntityIdRequests.Clear();
            _calculationEntityIds.Clear();
            _calculationEntityIdToClientId.Clear();
            _calculationEntityIdToAccountId.Clear();
            _timeInfo.Reset();
        }

        #region methods related to sending request for messages to the server

        /// <summary>
        /// The size passed to MsgStream equals the bytes written: 4 for the ID plus 1 for the flag.
        /// </summary>
        private static MsgStream CreateClientDataRequest(int clientId)
        {
            MsgStream msg = new MsgStream(1 + 4);
            msg.WriteInt(clientId);
            msg.WriteBoolean(true); // Force sending the data in one chunk
            return msg;
        }

        private static MsgStream CreateAccountListRequest(int clientId)
        {
            MsgStream msg = new MsgStream(4);
            msg.WriteInt(clientId);
            return msg;
        }

        /// <summary>
        /// Sub-function byte, client ID, then a chunk flag byte: 1 + 4 + 1 bytes, as in the size.
        /// </summary>
        private static MsgStream CreateAllocationKeyRequest(int clientId)
        {
            MsgStream msg = new MsgStream(1 + 4 + 1);
            msg.WriteByte((byte)TradeAllocationSubFunc.KeyList);
            msg.WriteInt(clientId);
            msg.WriteByte((byte)1); // Force sending the data in one chunk
            return msg;
        }

        private static MsgStream CreateAllocationRuleRequest(int clientId)
        {
            MsgStream msg = new MsgStream(1 + 4 + 1);
            msg.WriteByte((byte)TradeAllocationSubFunc.RuleList);
            msg.WriteInt(clientId);
            msg.WriteByte((byte)1); // Force sending the data in one chunk
            return msg;
        }

        /// <summary>
        /// Sub-function byte, client ID and key ID, 9 bytes. No chunk flag is sent in this request.
        /// </summary>
        private MsgStream CreateAllocatedPositionsRequest(int clientId, int allocationKeyId)
        {
            MsgStream msg = new MsgStream(1 + 4 + 4);
            msg.WriteByte((byte)TradeAllocationSubFunc.RequestPositions);
            msg.WriteInt(clientId);
            msg.WriteInt(allocationKeyId);
            return msg;
        }

        private static MsgStream CreateDeleteAllocationKeyRequest(int clientId, int allocationKeyId)
        {
            MsgStream msg = new MsgStream(1 + 4 + 4);
            msg.WriteByte((byte)TradeAllocationSubFunc.DeleteKey);
            msg.WriteInt(clientId);
            msg.WriteInt(allocationKeyId);
            return msg;
        }

        /// <summary>
        /// Only the client ID is sent; the reply lists every calculation entity of that client.
        /// </summary>
        private static MsgStream CreateClientCalculationEntityIdListRequest(int clientId)
        {
            MsgStream msg = new MsgStream();
            msg.WriteInt(clientId);
            return msg;
        }

        /// <summary>
        /// The news rights request carries an empty body.
        /// </summary>
        private static MsgStream CreateNewsAccessRightsRequest()
        {
            MsgStream msg = new MsgStream();
            return msg;
        }

        /// <summary>
        /// Returns true without sending when keys are already held and the refresh is not forced,
        /// so the caller does not report an error.
        /// </summary>
        private bool SendAllocationKeyRequest(bool forceRefresh)
        {
            if (AllocationKeysReceived && !forceRefresh)
            {
                return true;
            }

            MsgStream msg = CreateAllocationKeyRequest(Connection.ClientId);
            return Send(MessageTypes.msgTradeAllocation, msg);
        }

        private bool SendAllocationRuleRequest(bool forceRefresh)
        {
            if (AllocationRulesReceived && !forceRefresh)
            {
                return true;
            }

            MsgStream msg = CreateAllocationRuleRequest(Connection.ClientId);
            return Send(MessageTypes.msgTradeAllocation, msg);
        }

        private bool SendDeleteAllocationKeyRequest(int allocationKeyId)
        {
            MsgStream msg = CreateDeleteAllocationKeyRequest(Connection.ClientId, allocationKeyId);
            return Send(MessageTypes.msgTradeAllocation, msg);
        }

        #endregion

        #region methods that handle received messages

        /// <summary>
        /// Stamps the receive time. If accounts are known, it drops foreign clients without
        /// accounts, strips groups from DispoNet GUI client accounts and relinks every account. It
        /// then resolves owners and replaces the list only on a content change or an empty current
        /// list. Account subscribers are told separately when relinking reports client-specific
        /// accounts.
        /// </summary>
        private void HandleClientsReceived(ClientList clientInfoList)
        {
            if (clientInfoList.Count == 0)
            {
                LogWarnFormat("ClientInformation.HandleClientsReceived() - Did not receive any client data for ClientId={0}.", Connection.ClientId);
            }

            _timeInfo.ClientInfoLastReceivedTick = Environment.TickCount;

            bool containsClientSpecificAccounts = false;

            if (AccountListReceived) // We have already received accounts for the current client
            {
                List<Client> clientsToBeRemoved = new List<Client>();
                foreach (Client client in clientInfoList)
                {
                    // The logged-in client is always kept. Any other client stays only if at least
                    // one cached account belongs to it.
                    if (client.ClientId != Connection.ClientId && _accountList.All(a => a.ClientId != client.ClientId))
                    {
                        clientsToBeRemoved.Add(client);
                        continue;
                    }

                    if (client.ClientType == ClientTypes.DispoNet_GuiClient)
                    {
                        // Remove client-specific account group from accounts belonging to a dispo network client.
                        foreach (Account account in _accountList.Where(a => a.ClientId == client.ClientId && a.AccountGroup != AccountGroup.None && a.AccountGroup != AccountGroup.Trial))
                        {
                            account.AccountGroup = AccountGroup.None;
                        }
                    }
                }

                foreach (Client clientToBeRemoved in clientsToBeRemoved)
                {
                    clientInfoList.Remove(clientToBeRemoved);
                }

                // Account update needed even if client information hasn't changed (linking the clients to their own accounts)
                foreach (Account account in _accountList)
                {
                    // UpdateClient runs on every account, and any true result marks the account
                    // list as changed for AccountsUpdated.
                    containsClientSpecificAccounts |= account.UpdateClient(clientInfoList);
                }
            }
            if (clientInfoList.Count == 0)
            {
                LogWarnFormat("ClientInformation.HandleClientsReceived() - Did not receive any usable client data for ClientId={0}.", Connection.ClientId);
            }
            // resolve owners, connect child clients to their owners
            foreach (Client client in clientInfoList)
            {
                if (client != null)
                {
                    // Owners are looked up in the same new list, so the links point at the
                    // instances that are about to be stored.
                    client.Owner = clientInfoList.Find(client.OwnerId);
                }
            }

            // Comparison is by content, so an identical reply keeps the existing instances and
            // raises nothing.
            bool clientsChanged = !Algorithms.AreEquivalent(_clientList, clientInfoList, Client.SameContent);
            if (clientsChanged || _clientList == null || _clientList.Count == 0)
            {
                ClientInfo = clientInfoList.Find(Connection.ClientId);
                if (ClientInfo == null)
                {
                    LogErrorFormat("ClientInformation.HandleClientsReceived() - Did not receive client data for logged in users client ClientId={0}.", Connection.ClientId);
                }
                _clientList = clientInfoList;
                _clientList.Sort();
                _clientList.MakeReadOnly();
                AnyClientInIntradayNettingMode = _clientList.Any(c => c.NettingMode == PositionNettingMode.IntradayNetting);
                ClientInfoReceived = _clientList.Count > 0;
                RaiseClientsUpdated(ClientsUpdated);
            }
            if (containsClientSpecificAccounts)
            {
                RaiseAccountsUpdated(AccountsUpdated);
            }
        }

        /// <summary>
        /// Mirrors the client cleanup from the account side: once the account list changes, clients
        /// without accounts are dropped and the client list is re-sorted. Allocation data is
        /// refreshed unforced even when the accounts are unchanged.
        /// </summary>
        private void HandleAccountsReceived(AccountList newAccountList)
        {
            if (newAccountList.Count == 0)
            {
                LogWarnFormat("ClientInformation.HandleAccountsReceived() - Did not receive any account data for ClientId={0}.", Connection.ClientId);
            }
            _timeInfo.AccountListLastReceivedTick = Environment.TickCount;
            bool accountsChanged = !Algorithms.AreEquivalent(_accountList, newAccountList, Account.SameContent);
            if (accountsChanged || _accountList == null || _accountList.Count == 0)
            {
                _accountList = newAccountList;
                _accountList.MakeReadOnly();
                AccountListReceived = newAccountList.Count > 0;
                // The cleanup runs on a copy, because the stored client list is read-only and is
                // being enumerated.
                List<Client> cleanList = _clientList.ToList();
                foreach (Client client in _clientList)
                {
                    if (client.ClientId != Connection.ClientId && _accountList.All(a => a.ClientId != client.ClientId))
                    {
                        cleanList.Remove(client);
                        continue;
                    }

                    if (client.ClientType == ClientTypes.DispoNet_GuiClient)
                    {
                        // Remove client-specific account group from accounts belonging to a dispo network client.
                        foreach (Account account in _accountList.Where(a => a.ClientId == client.ClientId && a.AccountGroup != AccountGroup.None && a.AccountGroup != AccountGroup.Trial))
                        {
                            account.AccountGroup = AccountGroup.None;
                        }
                    }
                }
                if (cleanList.Count != _clientList.Count)
                {
                    _clientList = new ClientList(cleanList);
                    _clientList.Sort();
                    _clientList.MakeReadOnly();
                    AnyClientInIntradayNettingMode = _clientList.Any(c => c.NettingMode == PositionNettingMode.IntradayNetting);
                    ClientInfoReceived = _clientList.Count > 0;
                    RaiseClientsUpdated(ClientsUpdated);
                }
                // resolve clients, account.Client can be null if the account does not belong to the client, but is accessible by the client
                foreach (Account account in _accountList)
                {
                    account.UpdateClient(_clientList);
                }
                RaiseAccountsUpdated(AccountsUpdated);
            }
            RefreshAllocationData(false);
        }

        /// <summary>
        /// A list equal in content to the stored one, including the lazily created empty list, is
        /// ignored. A changed list is sorted by name in the current culture, checked against the
        /// accounts and then announced.
        /// </summary>
        private void HandleAllocationKeysReceived(AllocationKeyInfoList allocationKeyList)
        {
            Log.DebugFormat("ClientInformation.HandleAllocationKeysReceived() - Received {0} allocation keys for ClientId={1}.", allocationKeyList.Count, Connection.ClientId);
            bool allocationKeyListsDiffer = !Algorithms.AreEquivalent(_allocationKeyList, allocationKeyList, AllocationKeyInfo.SameContent);
            if (allocationKeyListsDiffer)
            {
                AllocationKeysReceived = true;
                allocationKeyList.Sort(AllocationKeyInfoComparer.NameCurrentCultureComparer);
                _allocationKeyList = allocationKeyList;
                _allocationKeyList.MakeReadOnly();
                VerifyAllocationKeys();
                RaiseAllocationKeysUpdated();
            }
        }

        /// <summary>
        /// The first rule set creates the search; later differing sets update it in place through
        /// Update.
        /// </summary>
        private void HandleAllocationRulesReceived(ICollection<TradeAllocationRule> rules)
        {
            bool allocationRulesDiffer = _ruleSearch == null || !Algorithms.AreEquivalent(_ruleSearch.Rules, rules, TradeAllocationRule.SameContent);
            if (allocationRulesDiffer)
            {
                AllocationRulesReceived = true;
                if (_ruleSearch == null)
                {
                    _ruleSearch = new TradeAllocationRuleSearch(rules);
                }
                else
                {
                    _ruleSearch.Update(rules);
                }
                RaiseAllocationRulesUpdated();
            }
        }

        /// <summary>
        /// Every queued request for the key receives the same event args and is then disposed and
        /// removed. handledRequests is a snapshot, so a request added by a callback waits for the
        /// next reply.
        /// </summary>
        private void HandleAllocatedPositionsReceived(int allocationKeyId, PositionInfoList positionList)
        {
            List<AllocatedPositionsRequest> handledRequests = _allocatedPositionsRequests.FindAll(request => request.AllocationKeyId == allocationKeyId);
            AllocatedPositionsReceivedEventArgs e = new AllocatedPositionsReceivedEventArgs(allocationKeyId, positionList);
            foreach (AllocatedPositionsRequest request in handledRequests)
            {
                if (request.Callback != null)
                {
                    request.Callback(this, e);
                    request.Dispose();
                    _allocatedPositionsRequests.Remove(request);
                }
            }
        }

        /// <summary>
        /// Replaces the collection and announces it without comparing it to the previous rights.
        /// </summary>
        private void HandleNewsAccessRights(IList<int> newsAccessRights)
        {
            NewsAccessRights = new ReadOnlyCollection<int>(newsAccessRights);
            NewsAccessRightsReceived = true;

            Log.DebugFormat("ClientInformation.HandleNewsAccessRights() - Received news access.");
            RaiseNewsAccessRightsUpdated();
        }

        /// <summary>
        /// Copies the current snapshot, sets this client's value and swaps the copy in. The client
        /// is no longer marked as awaiting a reply.
        /// </summary>
        private void HandleAlgorithmicOrderEnabledInstrumentTypes(InstrumentTypes enabledInstrumentTypes, int clientId)
        {
            Dictionary<int, InstrumentTypes> newDictionary = new Dictionary<int, InstrumentTypes>(_algorithmicOrderEnabledInstrumentTypes);
            newDictionary[clientId] = enabledInstrumentTypes;
            _algorithmicOrderEnabledInstrumentTypes = new ReadOnlyDictionary<int, InstrumentTypes>(newDictionary);
            if (_expectedAlgorithmicOrderEnabledInstrumentTypesMessagesClientIds.Contains(clientId))
            {
                _expectedAlgorithmicOrderEnabledInstrumentTypesMessagesClientIds.Remove(clientId);
            }
            RaiseAlgorithmicOrderEnabledInstrumentTypesUpdated();
            Log.DebugFormat("ClientInformation.HandleAlgorithmicOrderEnabledInstrumentTypes - Received expected messagefor ClientId: {0}.", clientId);
        }

        /// <summary>
        /// Ignored when no cache element exists for the ID, for example after Reset. The client and
        /// account are resolved from the entity maps. Subscribers get RaiseCacheElementUpdated only
        /// when the balance differs by Balance's != operator, while the AddOn notification is sent
        /// every time. Clearing RequestSend allows the next refresh.
        /// </summary>
        private void HandleBalanceReceived(string calculationEntityId, Dictionary<string, double> accountData)
        {
            CacheElement ce;
            bool exists = TryGetBalanceCacheElement(calculationEntityId, out ce);
            if (!exists || ce == null || _balanceCacheElementHelper == null)
            {
                return;
            }

            Client client = GetClientFromCalculationEntityId(calculationEntityId);
            Balance newBalance = new Balance(accountData, client, GetAccountFromCalculationEntityId(calculationEntityId));
            bool dataHasChanged = !ce.ContainsData || ce.Balance != newBalance;
            ce.Balance = newBalance;
            ce.DataReceived = newBalance != null ? Environment.TickCount : 0;
            ce.RequestSend = 0;
            ce.AutomaticUpdateAfter = TimeInfo.ClientInfoMinimumRequestInterval;

            var e = new BalanceReceivedEventArgs(calculationEntityId, newBalance);
            if (dataHasChanged)
            {
                _balanceCacheElementHelper.RaiseCacheElementUpdated(ce, e);
            }
            _balanceCacheElementHelper.RaiseCacheElementUpdated_AddOn(ce, e);
        }

        /// <summary>
        /// Stores every received entity ID in the lookup maps and answers the pending callbacks.
        /// A second list for the same client overwrites the entries that are already present.
        /// </summary>
        private void HandleCalculationEntityIdListReceived(int clientId, IEnumerable<Tuple<string, string, byte>> records)
        {
            foreach (var r in records)
            {
                var id = r.Item2;
                // Rebuilds the same key the account constructor produces, so cached lookups by
                // account find this entry.
                var request = new CalculationEntityIdRequest((CalculationEntityIdRequestType)r.Item3, clientId, r.Item1);

                _calculationEntityIds[request] = id;
                _calculationEntityIdToClientId[id] = clientId;
                if (request.RequestType == CalculationEntityIdRequestType.SpecificAccount)
                {
                    _calculationEntityIdToAccountId[id] = r.Item1;
                }

                // A client-wide record answers every pending AllAccounts request of that client.
                if (request.RequestType == CalculationEntityIdRequestType.AllAccounts)
                {
                    foreach (var handlers in _pendingCalculationEntityIdRequests.Where(kvp => kvp.Key.ClientId == clientId && kvp.Key.RequestType == CalculationEntityIdRequestType.AllAccounts))
                    {
                        foreach (var handler in handlers.Value)
                        {
                            handler.SafeInvoke(this, new System.EventArgs<string>(id));
                        }
                    }
                }
                else
                {
                    var accountGroupIdOrAccountId = r.Item1;
                    // Group and account records match pending requests on client ID and Id alone.
                    foreach (var handlers in _pendingCalculationEntityIdRequests.Where(kvp => kvp.Key.ClientId == clientId && kvp.Key.Id == accountGroupIdOrAccountId))
                    {
                        foreach (var handler in handlers.Value)
                        {
                            handler.SafeInvoke(this, new System.EventArgs<string>(id));
                        }
                    }
                }
            }

            // All pending requests for the client are removed, answered or not. A request with no
            // matching record never gets a callback and must be made again.
            var toBeRemoved = new List<CalculationEntityIdRequest>();
            foreach (var kvp in _pendingCalculationEntityIdRequests.Where(kvp => kvp.Key.ClientId == clientId))
            {
                toBeRemoved.Add(kvp.Key);
            }
            foreach (var id in toBeRemoved)
            {
                _pendingCalculationEntityIdRequests.Remove(id);
            }
        }
        #endregion

        #region event raising

        /// <summary>
        /// A null handler is skipped; otherwise it is raised through RaiseConnectionEvent under the
        /// given event name.
        /// </summary>
        private void RaiseClientsUpdated(EventHandler handler)
        {
            if (handler == null)
            {
                return;
            }
            RaiseConnectionEvent(handler, "ClientInformation.ClientsUpdated");
        }

        private void RaiseAccountsUpdated(EventHandler handler)
        {
            if (handler == null)
            {
                return;
            }
            RaiseConnectionEvent(handler, "ClientInformation.AccountsUpdated");
        }

        private void RaiseAllocationKeysUpdated()
        {
            // Copied to a local so the null check and the raise use the same delegate.
            EventHandler handlers = AllocationKeysUpdated;
            if (handlers != null)
            {
                RaiseConnectionEvent(handlers, "ClientInformation.AllocationKeysUpdated");
            }
        }

        private void RaiseAllocationRulesUpdated()
        {
            EventHandler handlers = AllocationRulesUpdated;
            if (handlers != null)
            {
                RaiseConnectionEvent(handlers, "ClientInformation.AllocationRulesUpdated");
            }
        }

        private void RaiseNewsAccessRightsUpdated()
        {
            EventHandler handlers = NewsAccessRightsUpdated;
            if (handlers != null)
            {
                RaiseConnectionEvent(handlers, "ClientInformation.NewsAccessRightsUpdated");
            }
        }
        private void RaiseAlgorithmicOrderEnabledInstrumentTypesUpdated()
        {
            EventHandler handlers = AlgorithmicOrderEnabledInstrumentTypesUpdated;
            if (handlers != null)
            {
                RaiseConnectionEvent(handlers, "ClientInformation.AlgorithmicOrderEnabledInstrumentTypesUpdated");
            }
        }
        #endregion

        /// <summary>
        /// Only logs keys whose AccountId is not in the account list; the keys are kept.
        /// </summary>
        private void VerifyAllocationKeys()
        {
            if (_accountList == null)
            {
                return;
            }
            foreach (AllocationKeyInfo allocationKeyInfo in _allocationKeyList)
            {
                if (_accountList.Find(allocationKeyInfo.AccountId) == null)
                {
                    LogWarnFormat("ClientInformation.ValidateAllocationKeys - Allocation key ({0}) does not match to any account in the account list.", allocationKeyInfo);
                }
            }
        }

        #region generic balance cache handling

        /// <summary>
        /// Runs once per timer tick. It does nothing when disposed or logged out; otherwise it
        /// drops unused elements and refreshes the ones the helper reports as due.
        /// </summary>
        private void MaintainCache()
        {
            if (IsDisposed || (Connection != null && !Connection.IsLoggedIn))
            {
                return;
            }
            if (_balanceRequests == null || _balanceCacheElementHelper == null)
            {
                return;
            }
            _balanceCacheElementHelper.RemoveUnusedCacheElements(_balanceRequests);
            IEnumerable<CacheInputData<BalanceReceivedEventArgs>> refreshRequests = _balanceCacheElementHelper.FindCacheElementsToUpdate(_balanceRequests);
            foreach (CacheInputData<BalanceReceivedEventArgs> cid in refreshRequests)
            {
                InternalRefreshBalance(cid);
            }
        }

        /// <summary>
        /// Each element for this client, or with ClientId -1, whose entity contains the account
        /// gets its update delay cut to 300 ms. The next maintenance ticks then refresh it soon
        /// after a trade.
        /// </summary>
        private bool InternalScheduleRefreshBalance(int clientId, string accountId)
        {
            if (_balanceRequests == null)
            {
                return false;
            }
            foreach (CacheElement ce in _balanceRequests.Values)
            {
                if (ce.ClientId == -1 || clientId == ce.ClientId)
                {
                    if (IsAccountInCalculationEntity(ce.CalculationEntityId, accountId))
                    {
                        ce.AutomaticUpdateAfter = BalanceCacheMinUpdateDelay;
                    }
                }
            }
            return true;
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            MaintainCache();
        }

        private const int BalanceCacheUpdateAfter = TimeInfo.ClientInfoMinimumRequestInterval;
        private const int BalanceCacheMinUpdateDelay = 300; // ms, updates shall not be sent too frequently
        private const int DelayTimerInterval = 1000; // ms

        /// <summary>
        /// Does nothing if the timer already exists. SynchronizingObject makes Elapsed run through
        /// the connection's synchronizing object rather than on a pool thread.
        /// </summary>
        private void StartTimer()
        {
            if (_timer == null)
            {
                _timer = new System.Timers.Timer{
                    SynchronizingObject = Connection.SynchronizingObject,
                    // interval in ms
                    Interval = DelayTimerInterval
                                             };
                _timer.Elapsed += Timer_Elapsed;
                _timer.Enabled = true;
            }
        }

        /// <summary>
        /// The handler is detached before disposal, so a late tick cannot reach MaintainCache.
        /// </summary>
        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Enabled = false;
                _timer.Elapsed -= Timer_Elapsed;
                _timer.SynchronizingObject = null;
                _timer.Dispose();
                _timer = null;
            }
        }

        #endregion

        #region server event handling

        private void Connection_ServerEventMessageReceived(object sender, ServerEventMessageEventArgs e)
        {
            // Only the "AK" subtype is acted on; it forces key and rule requests, still limited by
            // the 60000 ms throttle.
            if (e.Message.MessageSubtype == "AK")
            {
                Log.DebugFormat("ClientInformation.Connection_ServerEventMessageReceived() - received message sub type {0} for ClientID={1}, Account={2}", e.Message.MessageSubtype, e.Message.ClientId, e.Message.AccountId);
                RefreshAllocationData(true);
            }
        }

        /// <summary>
        /// Each balance trade info for a cached account schedules a quick refresh of the balances
        /// that include that account. Unknown accounts are skipped.
        /// </summary>
        private void TradeInfo_TradeInfoUpdated(object sender, TradeInfoUpdatedEventArgs e)
        {
            CheckState();
            if (e.Data != null && e.Data.Count > 0)
            {
                TradeInfoList balanceList = e.Data;
                foreach (TradeInfo balance in balanceList)
                {
                    Account account = GetAccount(balance.AccountId);
                    if (account == Account.None)
                    {
                        continue;
                    }
                    InternalScheduleRefreshBalance(account.ClientId, balance.AccountId);
                }
            }
        }

        #endregion

        #region logging

        /// <summary>
        /// Static wrappers that forward to the shared Logger.Log instance.
        /// </summary>
        private static void LogWarn(string message)
        {
            Logger.Log.Warn(message);
        }

        private static void LogWarnFormat(string format, params object[] args)
        {
            Logger.Log.WarnFormat(format, args);
        }

        private static void LogError(string message, Exception ex)
        {
            Logger.Log.Error(message, ex);
        }

        private static void LogErrorFormat(string format, params object[] args)
        {
            Logger.Log.ErrorFormat(format, args);
        }

        #endregion
    }
}
