namespace Dalneza.FrontEnd.ClientStation.Services
{
    using System;
    using System.Collections.Generic;

    using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;

    /// <summary>
    /// The PriceAlerter communication interface.
    /// </summary>
    public interface IPriceAlerterCommunication : IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the user info.
        /// </summary>
        UserInfo UserInfo { get; set; }

        /// <summary>
        /// Current state of the link to the alert service. Changes are announced through
        /// ConnectionStatusChanged, so read this for the initial state and subscribe for later
        /// ones. All operations on this interface return void, and their outcomes arrive only
        /// through the completion events below, each with cancelled and error flags.
        /// </summary>
        ConnectionStatus ConnectionStatus { get; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The initialize connection.
        /// </summary>
        /// <param name="settings">
        /// The settings.
        /// </param>
        /// <param name="userInfo">
        /// The user info.
        /// </param>
        void InitializeConnection(PriceAlerterCommunicationSettings settings, UserInfo userInfo);

        /// <summary>
        /// The ping.
        /// </summary>
        void Ping();

        /// <summary>
        /// The get user alert definitions.
        /// </summary>
        void GetUserAlertDefinitions();

        /// <summary>
        /// The add alert definition.
        /// </summary>
        /// <param name="alertDefinition">
        /// The alert definition.
        /// </param>
        void AddAlertDefinition(AlertDefinition alertDefinition);

        /// <summary>
        /// The update alert definition.
        /// </summary>
        /// <param name="alertDefinition">
        /// The alert definition.
        /// </param>
        void UpdateAlertDefinition(AlertDefinition alertDefinition);

        /// <summary>
        /// The update user settings.
        /// </summary>
        /// <param name="userSettings">
        /// The user settings.
        /// </param>
        void UpdateUserSettings(UserSettings userSettings);

        /// <summary>
        /// The get user settings.
        /// </summary>
        void GetUserSettings();

        /// <summary>
        /// The delete alert definition.
        /// </summary>
        /// <param name="alertDefinitionIDs">
        /// The alert details.
        /// </param>
        void DeleteAlertDefinitionBulk(IEnumerable<int> alertDefinitionIDs);

        /// <summary>
        /// Enables or disables the sepecified alert difinition
        /// </summary>

        void EnableAlertDefinition(int alertDefinitionID, bool enabled);

        /// <summary>
        /// The set alert definition is recurring.
        /// </summary>
        /// <param name="alertDefinitionID">
        /// The alert definition i d.
        /// </param>
        /// <param name="isRecurring">
        /// The is recurring.
        /// </param>
        void SetAlertDefinitionIsRecurring(int alertDefinitionID, bool isRecurring);

        /// <summary>
        /// The get alert definition by id.
        /// </summary>
        /// <param name="alertDefinitionID">
        /// The alert definition id.
        /// </param>
        void GetAlertDefinitionByID(int alertDefinitionID);

        #endregion

        #region Events

        /// <summary>
        /// The alert added.
        /// </summary>
        event AlertUpdateCompletedCallback AlertAdded;

        /// <summary>
        /// The alert updated.
        /// </summary>
        event AlertUpdateCompletedCallback AlertUpdated;

        /// <summary>
        /// The alert enabled.
        /// </summary>
        event AlertEnabledCompletedCallback AlertEnabled;

        /// <summary>
        /// The alert is recurring set.
        /// </summary>
        event AlertIsRecurringSetCompletedCallback AlertIsRecurringSet;

        /// <summary>
        /// The alert deleted bulk.
        /// </summary>
        event AlertOperationBulkCompletedCallback AlertDeletedBulk;

        /// <summary>
        /// The alerts list updated.
        /// </summary>
        event AlertsListUpdatedCallback AlertsListUpdated;

        /// <summary>
        /// The ping completed.
        /// </summary>
        event PingCompletedCallback PingCompleted;

        /// <summary>
        /// The alert get completed.
        /// </summary>
        event AlertUpdateCompletedCallback AlertGetCompleted;

        /// <summary>
        /// The user settings updated.
        /// </summary>
        event UserSettingsUpdateCompletedCallback UserSettingsUpdated;

        /// <summary>
        /// The user settings get completed.
        /// </summary>
        event UserSettingsGetCompletedCallback UserSettingsGetCompleted;

        /// <summary>
        /// Matches the ConnectionStatus overload of UIMessageUtils.ReportServerAvailability once
        /// the plugin is supplied. That path marshals to the UI thread through DoMessage, so
        /// handlers that use it may run on any thread. An empty or null serviceMethodName yields
        /// the plain offline message.
        /// </summary>
        event ConnectionStatusChangedCallback ConnectionStatusChanged;

        #endregion
    }
}
