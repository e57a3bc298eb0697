using System;
using Dalneza.FrontEnd.ClientStation.Modules.ManagementService;
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;

namespace Dalneza.FrontEnd.ClientStation.Services
{
    /// <summary>
    /// Helper delegate for completion of Ping operation
    /// </summary>
    /// <param name="result">The result of Ping operation</param>
    /// <param name="cancelled">Was the operation cancelled indication</param>
    /// <param name="error">An error occured during operation</param>
    public delegate void PingCompletedCallback(bool result, bool cancelled, Exception error);

    /// <summary>
    /// Helper delegate for completion of update operation
    /// </summary>
    /// <param name="result">The result of the operation</param>
    /// <param name="userSettings">User settings</param>
    /// <param name="cancelled">Was the operation cancelled indication</param>
    /// <param name="error">An error occured during operation</param>
    public delegate void TMUserSettingsUpdateCompletedCallback(int result, UserSettingsTM userSettings,
        bool cancelled, Exception error);

    /// <summary>
    /// Helper delegate for completion of  get operation
    /// </summary>
    /// <param name="result">The result of the operation</param>
    /// <param name="userSettings">User settings</param>
    /// <param name="cancelled">Was the operation cancelled indication</param>
    /// <param name="error">An error occured during operation</param>
    public delegate void TMUserSettingsGetCompletedCallback(int result, UserSettingsTM userSettings,
        bool cancelled, Exception error);

    /// <summary>
    /// Defines how connection status is changed
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>
        /// Online is value 0, so an uninitialised ConnectionStatus reads as Online.
        /// </summary>
        Online,
        Offline
    }

    /// <summary>
    /// serviceMethodName may be null or empty; UIMessageUtils.ReportServerAvailability then shows
    /// only the offline message. The signature matches that method, so its arguments can be passed
    /// straight through.
    /// </summary>
    public delegate void ConnectionStatusChangedCallback(ConnectionStatus connectionStatus, string serviceMethodName);

    /// <summary>
    /// Communication with the server module that handles TradeMaker user settings.
    /// </summary>
    public interface ITMCommunication : IDisposable
    {
        UserInfo UserInfo { get; set; }
        ConnectionStatus ConnectionStatus { get; }

        void InitializeConnection(TMCommunicationSettings settings,
            UserInfo userInfo);
        void Ping();
        void UpdateUserSettingsTM(UserSettingsTM userSettings);
        void GetUserSettingsTM();

        /// <summary>
        /// The operations above return void, so results arrive only through these events, each
        /// carrying cancelled and error values.
        /// </summary>
        event PingCompletedCallback PingCompleted;
        event TMUserSettingsUpdateCompletedCallback UserSettingsUpdated;
        event TMUserSettingsGetCompletedCallback UserSettingsGetCompleted;
        event ConnectionStatusChangedCallback ConnectionStatusChanged;
    }
}
