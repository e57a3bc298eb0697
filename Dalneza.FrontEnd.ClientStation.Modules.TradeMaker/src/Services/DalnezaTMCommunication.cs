/*
 * Keeps one process-wide connection object to the management server, created lazily by
 * GetDalnezaTMCommunication from the first caller's shell. Initialize builds a
 * ManagementServiceWrapper and takes the server URL from the app settings, falling back to the
 * session's server URL. It fills a UserInfo from the shell's connection and starts the connection,
 * and only then subscribes to status and ping events, sends a ping and requests the user's
 * settings. Connection status is cached from the status event in a volatile field that the
 * ConnectionStatus property reads. UpdateUserInfo re-runs the connection setup on the existing
 * instance, and Dispose unhooks the events and disposes the wrapper.
 */
using System;
using System.Configuration;

using Dalneza.Mits2.Communication;

using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Modules.ManagementService;
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;
using Dalneza.FrontEnd.ClientStation.Services.TradeMaker;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Services
{
    /// <summary>
    /// Holds the shared connection to the management server. GetDalnezaTMCommunication creates it
    /// on first use.
    /// </summary>
    [ClientStationService(ServiceType = typeof(DalnezaTMCommunication))]
    public class DalnezaTMCommunication
    {
        /// <summary>
        /// Key looked up in the application's appSettings to override the management service URL.
        /// </summary>
        private class PrivateConsts
        {
            public const string AppSettingUrlName = "PriceAlerter.ManagementService";
        }

        /// <summary>
        /// Becomes null after Dispose, which is why InitializeConnectionSettings and UpdateSettings
        /// check it before use.
        /// </summary>
        private ManagementServiceWrapper _managementServiceWrapper;
        /// <summary>
        /// The single shared instance, assigned only by GetDalnezaTMCommunication.
        /// </summary>
        private static DalnezaTMCommunication s_instance;
        private IShell _shell;
        private volatile bool _disposed;
        /// <summary>
        /// Holds the enum's default value until the wrapper raises its first
        /// ConnectionStatusChanged. It is volatile so that reads through ConnectionStatus see the
        /// value most recently written by the event handler.
        /// </summary>
        private volatile ConnectionStatus _connectionStatus;

        public ManagementServiceWrapper ManagementService
        {
            get { return _managementServiceWrapper; }
        }

        public ConnectionStatus ConnectionStatus
        {
            get { return _connectionStatus; }
        }

        /// <summary>
        /// The wrapper must exist before InitializeConnectionSettings runs, because that method
        /// hands it to InitializeSettings. An exception from URL parsing propagates out of this
        /// method.
        /// </summary>
        public void Initialize(IShell shell)
        {
            _shell = shell;
            _managementServiceWrapper = new ManagementServiceWrapper(shell);
            InitializeConnectionSettings(shell);
        }

        private void _managementServiceWrapper_ConnectionStatusChanged(ConnectionStatus connectionStatus, string serviceMethodName)
        {
            _connectionStatus = connectionStatus;
        }

        /// <summary>
        /// A failed ping is only logged at debug level. Nothing is retried and the cached status is
        /// not changed here.
        /// </summary>
        private void _managementServiceWrapper_PingCompleted(bool result, bool cancelled, Exception error)
        {
            if (!result || error != null)
            {
                ClientStation.Log.Debug("Ping operation failed.", error);
            }
        }

        private void InitializeConnectionSettings(IShell shell)
        {
            // The connection is initialized before the handlers are attached and before Ping, so
            // the ping already uses the resolved URL and user identity.
            InitializeSettings(_managementServiceWrapper, shell);
            if (_managementServiceWrapper != null)
            {
                _managementServiceWrapper.ConnectionStatusChanged += _managementServiceWrapper_ConnectionStatusChanged;
                _managementServiceWrapper.PingCompleted += _managementServiceWrapper_PingCompleted;

                // The ping result comes back through PingCompleted, which was subscribed just
                // above. Any response to GetUserSettingsTM is not handled in this class.
                _managementServiceWrapper.Ping();
                _managementServiceWrapper.GetUserSettingsTM();
            }
        }

        /// <summary>
        /// A URL present in appSettings wins, even if it is empty. Only when the key is absent does
        /// the session's PriceAlerterServerUrl apply. If both the key and SessionInfo are missing,
        /// url stays null and new Uri throws ArgumentNullException. An empty or relative string
        /// makes new Uri throw UriFormatException, because this constructor needs an absolute URI.
        /// </summary>
        private static TMCommunicationSettings GetCommunicationSettings(IShell shell)
        {
            string url = ConfigurationManager.AppSettings[PrivateConsts.AppSettingUrlName];
            if (url == null && shell.SessionInfo != null)
            {
                url = shell.SessionInfo.PriceAlerterServerUrl ?? string.Empty;
            }
            return new TMCommunicationSettings(new Uri(url));
        }

        /// <summary>
        /// Static and typed on ITMCommunication, so it only calls InitializeConnection. The client,
        /// user and session ids come from the shell's connection, and the version from
        /// TradeMakerUtils.
        /// </summary>
        private static void InitializeSettings(ITMCommunication managementService, IShell shell)
        {
            TMCommunicationSettings settings = GetCommunicationSettings(shell);

            ClientStation.Log.Debug(string.Format("TradeMakerCommunication is connecting to {0}.", settings.ManagementServiceUrl));

            UserInfo userInfo = new UserInfo();
            userInfo.ClientId = shell.Connection.ClientId;
            userInfo.UserId = shell.Connection.UserId;
            userInfo.SessionId = shell.Connection.SessionId;
            userInfo.Version = TradeMakerUtils.GetVersion().ToString();

            managementService.InitializeConnection(settings, userInfo);
        }

        /// <summary>
        /// Repeats the steps of InitializeSettings on the existing wrapper with the given shell's
        /// identity. It does not resubscribe, ping, fetch user settings or replace _shell.
        /// </summary>
        private void UpdateSettings(IShell shell)
        {
            if (_managementServiceWrapper != null)
            {
                TMCommunicationSettings settings = GetCommunicationSettings(shell);

                ClientStation.Log.Debug(string.Format("TradeMakerCommunication is connecting to {0}.", settings.ManagementServiceUrl));

                UserInfo userInfo = new UserInfo();
                userInfo.ClientId = shell.Connection.ClientId;
                userInfo.UserId = shell.Connection.UserId;
                userInfo.SessionId = shell.Connection.SessionId;
                userInfo.Version = TradeMakerUtils.GetVersion().ToString();

                _managementServiceWrapper.InitializeConnection(settings, userInfo);
            }
        }

        /// <summary>
        /// Clean up our services
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Work is done only on the first call with disposing set to true. _disposed is set even
        /// when disposing is false, so a later Dispose(true) would skip the cleanup.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed & disposing)
            {
                if (_shell != null)
                {
                    _shell = null;
                }

                if (_managementServiceWrapper != null)
                {
                    _managementServiceWrapper.PingCompleted -= _managementServiceWrapper_PingCompleted;
                    _managementServiceWrapper.ConnectionStatusChanged -= _managementServiceWrapper_ConnectionStatusChanged;
                    _managementServiceWrapper.Dispose();
                    _managementServiceWrapper = null;
                }
            }

            _disposed = true;
        }

        public static DalnezaTMCommunication GetDalnezaTMCommunication(IShell shell)
        {
            // Make sure an instance exists for trader instrument information. This has to be done because if they delete
            // an alert and there are no other alerts for that instrument, there won't be a refresh from the server.
            if (s_instance == null)
            {
                // Only the first caller's shell is used. Later calls return this instance and
                // ignore their shell argument. It is kept only once Initialize has succeeded.
                var instance = new DalnezaTMCommunication();
                instance.Initialize(shell);
                s_instance = instance;
            }

            // Later callers receive the instance whose connection was set up from the first shell.
            // UpdateUserInfo is the way to push another shell's identity into it.
            return s_instance;
        }

        /// <summary>
        /// Does nothing if no instance has been created yet; it never creates one.
        /// </summary>
        public static void UpdateUserInfo(IShell shell)
        {
            if (s_instance != null)
            {
                s_instance.UpdateSettings(shell);
            }
        }
    }
}

namespace Dalneza.FrontEnd.ClientStation.Services.PriceAlerter
{
    /// <summary>
    /// Settings used by the TradeMakerCommunication (uses the management server)
    /// </summary>
    public class TMCommunicationSettings
    {
        private Uri _managementServiceUrl;

        /// <summary>
        /// The URL is stored as given, with no validation, and it can be replaced later through the
        /// property.
        /// </summary>
        public TMCommunicationSettings(Uri managementServiceUrl)
        {
            _managementServiceUrl = managementServiceUrl;
        }

        /// <summary>
        /// Sets/gets the URL for the management server
        /// </summary>
        public Uri ManagementServiceUrl
        {
            set { _managementServiceUrl = value; }
            get { return _managementServiceUrl; }
        }
    }
}
