using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Enums;
using Enums = Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>Contains the methods necessary to control the connection and login state of MITS.</summary>
    public interface IConnectionControl : IConnection, IDisposable, IServiceProviderExt
    {
        #region Method declarations

        /// <summary>Initiates attempt to connect to server.</summary>
        void InitiateConnect(ConnectionSettings connectionSettings);

        /// <summary>Initiates login attempt when a valid connection to the server exists.</summary>
        /// <param name="credentials"> Currently this parameter is only interpreted if the authentication method is set to password.(Empty for other authentication methods) </param>
        /// <param name="loginParameters">A structure containing relevant login parameters.</param>
        void InitiateLogin(UserCredentials credentials, LoginExtraParameters loginParameters);

        /// <summary>Server side logout</summary>
        void LogOut();

        /// <summary>The LogManager used to log all contact with the server. This value must be set BEFORE the InitiateConnect in order to have logging of the login procedure.</summary>
        ILogManager LogManager { get; set; }

        /// <summary>The DataPath which will be used by the Connect.dll for saving state related data.</summary>
        /// <remarks>When running over 1 channel, the data path is set by the Hosting Program.</remarks>
        string DataPath { get; set; }

        #endregion Method declarations

        #region Properties
        // connection errors
        /// <summary>Error code representing current error.</summary>
        int ErrorCode { get; }

        /// <summary>Error text representing current error.</summary>
        string ErrorText { get; }

        /// <summary>Connection state code.</summary>
        /// <seealso cref="Dalneza.Mits2.Communication.ConnectionState"/>
        ConnectionState StatusCode { get; }

        // connection info
        /// <summary>Shows whether or not the current connection is logged in.</summary>
        bool IsLoggedIn { get; }

        /// <summary>The current logged in mode.</summary>
        /// <seealso cref="Dalneza.Mits2.Communication.LoginMode"/>
        LoginMode LoggedInMode { get; }

        /// <summary>true if front end should start encrypting messages.</summary>
        /// <seealso cref="Dalneza.Mits2.Communication.EncryptionMode"/>
        EncryptionMode Encryption { get; }

        /// <summary>The connection is logged in without all the normal logon procedures. Only key management is allowed.</summary>
        bool KeyManagementOnly { get; }

        /// <summary> Returns true when logged in to the trading server in password-only mode.</summary>
        bool PasswordOnlyMode { get; }

        /// <summary>
        /// True when the stored key does not match the one the server expects for this user.
        /// </summary>
        bool KeyMismatch { get; }
        // key related

        /// <summary>True if the key container is NullOrEmpty</summary>
        bool IsKeyContainerNullOrEmpty { get; }

        #endregion Properties

        #region Events

        /// <summary>Raised when the server has accepted us as a trusted connection.</summary>
        event EventHandler Connected;

        /// <summary>Raised when connection to server has been lost.</summary>
        event EventHandler<ConnectionErrorEventArgs> Disconnected;

        /// <summary>Raised when login progress is received.</summary>
        event EventHandler<ConnectionStatusEventArgs> LoginProgressReceived;

        /// <summary>Raised when login is completed.</summary>
        event EventHandler LoginCompleted;

        /// <summary>Raised when login fails.</summary>
        event EventHandler<ConnectionErrorEventArgs> LoginFailed;

        /// <summary>Raised when the app server announces a disconnect/re-connect. This event is only relevant if the connection is actually used by an application.</summary>
        event EventHandler<ServerDisconnectingEventArgs> ServerDisconnecting;

        /// <summary>Raised when the session is ended, at which point no further communication is possible, and the session must be restarted.</summary>
        event EventHandler<DisconnectInfoEventArgs> DisconnectInfoReceived;

        /// <summary>This event is raised when the application customization has changed. An application customization change will typically mean that the menu structure and possibly also the ModuleInfoList has been updated.</summary>
        event EventHandler AppCustomizationChanged;

        /// <summary>This event is raised when the language list has been updated.</summary>
        event EventHandler LanguageListUpdated;

        /// <summary>This event is raised when the Module list has been updated.</summary>
        event EventHandler ModuleListUpdated;

        /// <summary>This event is raised when the menu structure list has been updated.</summary>
        event EventHandler MenuStructureUpdated;

        /// <summary>This event is raised when the release notes have been updated.</summary>
        event EventHandler ReleaseNotesUpdated;

        /// <summary>This event is raised when the ClientProductAreaData has been updated.</summary>
        event EventHandler ClientProductAreaDataUpdated;

        /// <summary>
        /// Raised when UserAccessInformation has been replaced with newer data.
        /// </summary>
        event EventHandler UserAccessInformationUpdated;

        /// <summary>
        /// Raised when the instrument bitmap data has been updated.
        /// </summary>
        event EventHandler InstrumentBitmapUpdated;

        /// <summary>This event is raised when the reject reasons list has been updated.</summary>
        event EventHandler RejectReasonsListUpdated;

        /// <summary>Notification built by
        /// func NetMsgQueryNotificationRsp::FixNotificationGenerateRsp(NetMsgQueryNotificationReq*,NetMsgQueryNotificationRsp*)
        /// where all threats are fixed which happen in implementations of
        /// ICpAlertable::EventNotifyClientConnectionStatechange(void)</summary>
        event EventHandler<NotificationMessageEventArgs> NotificationMessageReceived;

        /// <summary>This event is raised when there is an exception within a callback that the connection registered with the Controller. The DataDictionary will also log a fatal error to the LogManager.</summary>
        event EventHandler<ExceptionEventArgs> ClientEventException;

        /// <summary>
        /// Raised when a trader has received PushId or ParentPushId from a UserAccountStateChange event due to executing
        /// a login, place order, enter orders or create order trade data with user account state tag.
        /// </summary>
        event EventHandler<TradeActionCompletedEventArgs> TradeActionCompleted;

        /// <summary>
        /// Raised by RefreshConnectData for each entity type that has new data.
        /// </summary>
        event EventHandler<ConnectDataUpdatedEventArgs> ConnectDataUpdated;

        #endregion Events

        #region Additional methods

        /// <summary>The LanguageType. Defined by Enums</summary>
        string LanguageCode { get; set; }

        /// <summary>The CultureCode. Will take the following values: en-GB, pt-PT, de-DE.</summary>
        string CultureCode { get; set; }

        /// <summary>
        /// Acknowledges a trade confirmation; the account, order, message and publish ids together
        /// identify which confirmation was seen.
        /// </summary>
        bool TradeConfirmationSeen(string accountId, int orderId, int messageId, long publishId);

        /// <summary>
        /// Acknowledges a notification message as seen; the return value tells whether the
        /// acknowledgement was accepted.
        /// </summary>
        bool NotificationMessageSeen(NotificationMessage message);

        /// <summary>
        /// Holds back ServerEventMessageReceived until ReleaseServerEventMessages is called; calls
        /// are meant to be paired.
        /// </summary>
        void SuspendServerEventMessages();

        /// <summary>
        /// Ends a suspension started by SuspendServerEventMessages.
        /// </summary>
        void ReleaseServerEventMessages();

        /// <summary>The list of available languages and their code.</summary>
        LanguageInfoList LanguageInfoList { get; }

        /// <summary>The list of available release notes.</summary>
        ReleaseNoteList ReleaseNoteList { get; }

        /// <summary>
        /// Access rights of the logged-in user; refreshed as UserAccessInformationUpdated is
        /// raised.
        /// </summary>
        UserAccessInformation UserAccessInformation { get; }

        /// <summary>
        /// Id of the last release note the user has been shown, used to tell which notes in
        /// ReleaseNoteList are new.
        /// </summary>
        int LastReleaseNoteId { get; set; }

        /// <summary>Adds 'this' IConnectionControl as service to the supplied container and registers itself to be disposed via this container.</summary>
        /// <param name="container">Container to which this is added.</param>
        void RegisterServices(IServiceContainerExt container);

        /// <summary>Will trigger the ConnectDataUpdated event if there is new data available for certain entities. See <see cref="Enums.ConnectDataTypes"/>.</summary>
        bool RefreshConnectData();

        #region ApiMisc

        /// <summary>All the related Key Management APIs are now available through the use of IConnectionControl functions: 
        /// GenerateNewKeyPair() and SaveKeyPair() and RestoreKeyPair(), DetectStrongKey(). </summary>
        bool GenerateNewKeyPair();

        /// <summary>All the related Key Management APIs are now available through the use of IConnectionControl functions: 
        /// GenerateNewKeyPair() and SaveKeyPair() and RestoreKeyPair(), DetectStrongKey(). </summary>
        bool SaveKeyPair(string pinCode, string pathFile);

        /// <summary>All the related Key Management APIs are now available through the use of IConnectionControl functions: 
        /// GenerateNewKeyPair() and SaveKeyPair() and RestoreKeyPair(), DetectStrongKey(). </summary>
        bool RestoreKeyPair(string pinCode, string pathFile);

        /// <summary>All the related Key Management APIs are now available through the use of IConnectionControl functions: 
        /// GenerateNewKeyPair() and SaveKeyPair() and RestoreKeyPair(), DetectStrongKey(). </summary>
        bool DetectStrongKey();

        /// <summary>All the related Key Management APIs are now available through the use of IConnectionControl functions: 
        /// GenerateNewKeyPair() and SaveKeyPair() and RestoreKeyPair(), DetectStrongKey(). </summary>
        bool DeleteKeyPair();

        #endregion
        #endregion Additional methods
    }
}
