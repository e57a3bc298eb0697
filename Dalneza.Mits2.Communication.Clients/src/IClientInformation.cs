using System;
using System.Collections.ObjectModel;

using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Encapsulates functionality for client information.
    /// </summary>
    public interface IClientInformation : IDisposable
    {
        #region Public properties

        /// <summary>
        /// The cached client list.
        /// </summary>
        ClientList Clients { get; }
        /// <summary>
        /// The cached account list, refreshed through RefreshAccounts.
        /// </summary>
        AccountList Accounts { get; }
        /// <summary>
        /// The allocation key cache, filled by RefreshAllocationData.
        /// </summary>
        AllocationKeyInfoList AllocationKeys { get; }
        /// <summary>
        /// Reports whether allocation rules were received. AllocationRulesUpdated signals when they
        /// change.
        /// </summary>
        bool AllocationRulesExist { get; }
        /// <summary>
        /// The client this information belongs to.
        /// </summary>
        Client ClientInfo { get; }

        /// <summary>
        /// Retrieves the company's categories on which a client is entitled to receive news.
        /// <para>
        /// Whether or not a client has access to a particular news category is determined by a number of factors including: base currency, category, region and subscription type.
        /// </para>
        /// </summary>
        ReadOnlyCollection<int> NewsAccessRights { get; }

        /// <summary>
        /// Maps keys to the instrument types enabled for algorithmic orders. Filled by
        /// RefreshAlgorithmicOrderEnabledInstrumentTypes;
        /// AlgorithmicOrderEnabledInstrumentTypesUpdated is raised when it changes.
        /// </summary>
        ReadOnlyDictionary<int, InstrumentTypes> AlgorithmicOrderEnabledInstrumentTypes { get; }
        #endregion
        #region Public functions

        #region Locking using accounts

        /// <summary>
        /// Gets the client by client ID.
        /// </summary>
        Client GetClient(int clientId);

        /// <summary>
        /// Retrieves a client by his calculation entity ID.
        /// </summary>
        Client GetClientFromCalculationEntityId(string calculationEntityId);

        /// <summary>
        /// Gets the client by account ID.
        /// </summary>
        Client GetClient(string accountId);

        /// <summary>
        /// Gets the account by account ID.
        /// </summary>
        Account GetAccount(string accountId);

        /// <summary>
        /// Gets all client accounts using a specified client ID.
        /// </summary>
        AccountList GetAccounts(int clientId);

        /// <summary>
        /// Retrieves an account by its calculation entity ID.
        /// </summary>
        Account GetAccountFromCalculationEntityId(string calculationEntityId);

        /// <summary>
        /// Retrieves an account by its account ID.
        /// </summary>
        Account GetAccountFromId(string id);

        /// <summary>
        /// Tests whether the account belongs to the given calculation entity.
        /// </summary>
        bool IsAccountInCalculationEntity(string calculationEntityId, string accountId);

        /// <summary>
        /// Looks up a cached allocation key by its ID.
        /// </summary>
        AllocationKeyInfo GetAllocationKey(int id);
        /// <summary>
        /// Removes an allocation key by ID.
        /// </summary>
        void DeleteAllocationKey(int id);
        /// <summary>
        /// Chooses the allocation key for an account, an amount and an instrument.
        /// </summary>
        AllocationKeyInfo GetPreferredAllocationKey(string accountId, double amount, InstrumentData instrument);

        /// <summary>
        /// Retrieves account info for all accounts.
        /// </summary>
        RefreshStatus RefreshAccounts(EventHandler accountsUpdated = null);

        /// <summary>
        /// Initiates a request to retrieve all allocation information and updates the cache.
        /// </summary>
        RefreshStatus RefreshAllocationData();

        /// <summary>
        /// Initiates a request to retrieve all client information and update the cache.
        /// </summary>
        RefreshStatus RefreshClients(EventHandler clientsUpdated = null, bool forceUpdate = false);

        /// <summary>
        /// Requests news access rights.
        /// </summary>
        RefreshStatus RefreshNewsAccessRights();

        /// <summary>
        /// Requests the enabled instrument types for one client. The result arrives through the
        /// matching Updated event.
        /// </summary>
        RefreshStatus RefreshAlgorithmicOrderEnabledInstrumentTypes(Int32 clientId);

        /// <summary>
        /// Requests balance for the specified account.
        /// </summary>
        bool RequestBalance(Account account, EventHandler<BalanceReceivedEventArgs> callback, Int32 clientId = -1);

        /// <summary>
        /// Requests all allocated positions.
        /// </summary>
        bool RequestAllocatedPositions(Int32 allocationKeyId, EventHandler<AllocatedPositionsReceivedEventArgs> callback);

        /// <summary>
        /// The result is delivered to the callback. After that, GetCalculationEntityId returns the
        /// ID for the same account, and -1 is used when no client ID is given.
        /// </summary>
        bool RequestCalculationEntityIdForAccount(Account account, EventHandler<EventArgs<String>> callback, Int32 clientId = -1);

        /// <summary>
        /// Only for ticket item handlers who have requested CalculationEntityId for account
        /// </summary>
        String GetCalculationEntityId(Account account, Int32 clientId = -1);

        /// <summary>
        /// Unsubscribe all events so that the sender won't be hit by the garbage collector
        /// </summary>
        void UnsubscribeAll(Object sender);

        /// <summary>
        /// Unsubscribe all events related to balance updates
        /// </summary>
        void UnsubscribeBalance(Object sender);

        /// <summary>
        /// Unsubscribe all events related to balance updates
        /// </summary>
        void UnsubscribeBalance(String calculationEntityId, EventHandler<BalanceReceivedEventArgs> callback);

        #endregion
        #endregion
        #region Events

        /// <summary>
        /// Fired when client information has been updated.
        /// </summary>
        event EventHandler ClientsUpdated;

        /// <summary>
        /// Fired when account information has been updated.
        /// </summary>
        event EventHandler AccountsUpdated;

        /// <summary>
        /// Fired when information about allocation keys has been updated.
        /// </summary>
        event EventHandler AllocationKeysUpdated;

        /// <summary>
        /// Fired when information about allocation rule has been updated.
        /// </summary>
        event EventHandler AllocationRulesUpdated;

        /// <summary>
        /// Fired when news access rights have been received.
        /// </summary>
        event EventHandler NewsAccessRightsUpdated;

        /// <summary>
        /// Raised after RefreshAlgorithmicOrderEnabledInstrumentTypes has updated the map.
        /// </summary>
        event EventHandler AlgorithmicOrderEnabledInstrumentTypesUpdated;

        #endregion
    }
}
