using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Configuration;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;
using Dalneza.FrontEnd.ClientStation.Modules.PriceAlerter;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Modules.PriceAlerterCommunication;
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation.Services
{
    [ClientStationServiceAttribute()]
    public class PriceAlerterCommunication : IClientStationService, IDisposable
    {
        #region Private Constants

        private static class PrivateConsts
        {
            public const string AppSettingUrlName = "PriceAlerter.ManagementService";
            public const int AlertsRefreshInterval = 500;
            public const int AlertConfirmationsInBatch = 200;

            public static readonly TimeSpan AlertNotificationDelayMinutes = TimeSpan.FromMinutes(15);
        }
        #endregion

        #region Alert Confirm Form

        private static readonly object _alertConfirmationSyncRoot = new object();

        private AlertConfirmationForm AlertConfirmationForm
        {
            get
            {
                lock (_alertConfirmationSyncRoot)
                {
                    if (_alertConfirmationForm == null)
                        _alertConfirmationForm = new AlertConfirmationForm(_shell);

                    return _alertConfirmationForm;
                }
            }
        }

        #endregion

        #region Properties

        public ManagementServiceWrapper ManagementService
        {
            get { return _managementServiceWrapper; }
        }

        public ConnectionStatus ConnectionStatus
        {
            get { return _connectionStatus; }
        }


        public PASystemWideVariables PASystemWideVariables
        {
            get { return _pASystemWideVariables; }
        }
        #endregion

        #region IClientStationService Members

        public void RegisterServices(IClientStationServices services) { }

        #region IClientStationService Members

        public void Initialize(IShell shell)
        {
            _alertTriggerInfos = new Stack<AlertTriggerInfo>();

            _pASystemWideVariables = new PASystemWideVariables();
            _shell = shell;
            _managementServiceWrapper = new ManagementServiceWrapper(shell);
            InitializeConnectionSettings(shell);

            _clientInformation = _shell.Services.GetService<IClientInformation>();
            if (_clientInformation != null)
                _clientInformation.RefreshClients(ClientInformation_ClientsUpdated, false);


            _shell.Connection.ServerEventMessageReceived += Connection_ServerEventMessageReceived;
            _shell.Connection.ConnectionStateChanged += Connection_ConnectionStateChanged;

            _shell.LanguageChanged += _shell_LanguageChanged;
            _shell.LocaleChanged += _shell_LocaleChanged;
            _shell.Notification += _shell_Notification;

            _alertRefreshTimer = new Timer();
            _alertRefreshTimer.Interval = 500; //ms
            _alertRefreshTimer.Tick += _alertRefreshTimer_Tick;
        }

        private void Connection_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            if (e.IsLoggedInStandard && _managementServiceWrapper != null)
            {
                _managementServiceWrapper.UserInfo.SessionId = _shell.Connection.SessionId;
            }
        }

        private void Connection_ServerEventMessageReceived(object sender, ServerEventMessageEventArgs e)
        {
            try
            {
                ProcessComingAlert(e.Message);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        private void _managementServiceWrapper_ConnectionStatusChanged(ConnectionStatus connectionStatus, string serviceMethodName)
        {
            _connectionStatus = connectionStatus;
        }

        void onAccountReady()
        {
            if (_managementServiceWrapper != null)
            {
                _managementServiceWrapper.UserInfo = new UserInfo();
                _managementServiceWrapper.UserInfo.UserId = _shell.Connection.UserId;
                _managementServiceWrapper.UserInfo.ClientId = _shell.Connection.ClientId;
                _managementServiceWrapper.UserInfo.Version = PriceAlerterUtils.GetVersion().ToString();
                _managementServiceWrapper.UserInfo.AccountId = _account;
                _managementServiceWrapper.UserInfo.SessionId = _shell.Connection.SessionId;
            }
        }


        private void ClientInformation_ClientsUpdated(object sender, EventArgs e)
        {
            OnClientsUpdated();
        }

        private void _managementServiceWrapper_PingCompleted(bool result, bool cancelled, Exception error)
        {
            if (!result || error != null)
            {
                ClientStation.Log.Debug("Ping operation failed.", error);
            }
        }

        void _shell_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            try
            {
                KillAlertConfirmationForm();
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        void _shell_LocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            try
            {
                AlertConfirmationForm.SetLocale(e.LocaleCode);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        void _shell_Notification(object sender, NotifyEventArgs e)
        {
            try
            {
                ProcessShellNotify(e.EventType);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        void _alertRefreshTimer_Tick(object sender, EventArgs e)
        {
            if (AlertConfirmationForm.Ready && _alertTriggerInfos.Count > 0)
            {
                var size = PrivateConsts.AlertConfirmationsInBatch;

                if (size > _alertTriggerInfos.Count)
                    size = _alertTriggerInfos.Count;

                var alerts = new AlertTriggerInfo[size];

                var lastAlert = _alertTriggerInfos.Peek();

                for (var i = size - 1; i >= 0; i--)
                {
                    alerts[i] = _alertTriggerInfos.Pop();
                }

                ShowTriggeredAlertPopup(alerts);
                RefreshTriggeredAlert(lastAlert);
            }

            if (_alertTriggerInfos.Count <= 0)
            {
                _alertRefreshTimer.Stop();
            }
        }

        #endregion

        #endregion

        #region Private methods

        private void InitializeConnectionSettings(IShell shell)
        {
            InitializeSettings(_managementServiceWrapper, shell);

            if (_managementServiceWrapper != null)
            {
                _managementServiceWrapper.ConnectionStatusChanged += _managementServiceWrapper_ConnectionStatusChanged;
                _managementServiceWrapper.PingCompleted += _managementServiceWrapper_PingCompleted;

                _managementServiceWrapper.Ping();
                _managementServiceWrapper.GetUserSettings();
            }

        }

        private void ProcessComingAlert(ServerEventMessage m)
        {
            if (string.Compare(m.MessageSubtype, "PA", true) == 0)
            {
                var ti = AlertNotificationParser.ParseTriggerInfoXml(m);

                if (ti != null)
                {

                    switch (ti.AlertOperation)
                    {
                        case "trg":
                            {
                                if (DateTime.UtcNow - ti.TriggeredTime <= PrivateConsts.AlertNotificationDelayMinutes && AlertConfirmationForm.DisplayedMessagesCount + _alertTriggerInfos.Count < PrivateConsts.AlertConfirmationsInBatch)
                                {
                                    ShowTriggeredAlertPopup(new[] { ti });
                                    RefreshTriggeredAlert(ti);
                                }
                                else
                                {
                                    _alertRefreshTimer.Stop();
                                    _alertTriggerInfos.Push(ti);
                                    _alertRefreshTimer.Start();
                                }
                                break;
                            }
                        case "exp":
                            RefreshExpiredAlert(ti);
                            break;
                        case "err":
                            RefreshErrorAlert(ti);
                            break;
                        case "del":
                            RefreshDeletedAlert(ti);
                            break;
                        case "sps":
                        case "rsm":
                            RefreshSuspendedAlert(ti);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void RefreshErrorAlert(AlertTriggerInfo ati)
        {
            ClientStation.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PriceAlertDefinitionStatusChanged,
                new AlertDeletedNotificationInfo(ati.AlertDefinition.AlertDefinitionID, AlertDeletedNotificationInfo.NotificationWay.FromServerToAllDisableDueToError)));
        }

        private void RefreshDeletedAlert(AlertTriggerInfo ati)
        {
            ClientStation.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PriceAlertDefinitionStatusChanged,
                new AlertDeletedNotificationInfo(ati.AlertDefinition.AlertDefinitionID, AlertDeletedNotificationInfo.NotificationWay.FromServerToAllDeleted)));
        }

        private void RefreshTriggeredAlert(AlertTriggerInfo ati)
        {
            ClientStation.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PriceAlertDefinitionStatusChanged,
                new AlertDeletedNotificationInfo(ati.AlertDefinition.AlertDefinitionID, AlertDeletedNotificationInfo.NotificationWay.FromServerToAllTriggered)));
        }

        private void RefreshExpiredAlert(AlertTriggerInfo ati)
        {
            ClientStation.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PriceAlertDefinitionStatusChanged,
                new AlertDeletedNotificationInfo(ati.AlertDefinition.AlertDefinitionID, AlertDeletedNotificationInfo.NotificationWay.FromServerToAllExpired)));
        }

        private void RefreshSuspendedAlert(AlertTriggerInfo ati)
        {
            if (ati.IsSuspended.HasValue)
            {
                ClientStation.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PriceAlertDefinitionStatusChanged,
                    new AlertSuspendedNotificationInfo(ati.AlertDefinition.AlertDefinitionID, ati.IsSuspended.Value)));
            }
        }

        //we batch alerts and display them in the the order in which they got triggered
        private void ShowTriggeredAlertPopup(IEnumerable<AlertTriggerInfo> alerts)
        {
            if (AlertConfirmationForm.AddAlerts(alerts.Where(ati => ati.IsPopupRequired).OrderBy(ati => ati.TriggeredTime)))
                PlaySound();
        }

        private void PlaySound()
        {
#if DEBUG
            Debug.WriteLine("---- playing sound");
#endif
            ClientStation.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PlaySound, "CustomPriceAlert"));
        }

        private static PriceAlerterCommunicationSettings GetCommunicationSettings(IShell shell)
        {
            string strUri = ConfigurationManager.AppSettings[PrivateConsts.AppSettingUrlName];

            if (strUri == null)
            {
                if(shell.SessionInfo != null)
                {
                    strUri = shell.SessionInfo.PriceAlerterServerUrl ?? string.Empty;
                }
            }
            return new PriceAlerterCommunicationSettings(new Uri(strUri));
        }

        private static void InitializeSettings(IPriceAlerterCommunication managementService, IShell shell)
        {
            var communicationSettings = GetCommunicationSettings(shell);

            ClientStation.Log.Debug($"PriceAlerterCommunication is connecting to {communicationSettings.ManagementServiceUrl}.");

            var userInfo = new UserInfo();

            userInfo.ClientId = shell.Connection.ClientId;
            userInfo.UserId = shell.Connection.UserId;
            userInfo.SessionId = shell.Connection.SessionId;
            userInfo.Version = PriceAlerterUtils.GetVersion().ToString();

            if (managementService != null)
                managementService.InitializeConnection(communicationSettings, userInfo);
        }

        private void KillAlertConfirmationForm()
        {
            lock (_alertConfirmationSyncRoot)
            {
                if (_alertConfirmationForm != null && !_alertConfirmationForm.IsDisposed)
                {
                    _alertConfirmationForm.CloseWithoutAlertsConfirmation();
                    _alertConfirmationForm.Dispose();

                    _alertConfirmationForm = null;
                }
            }
        }
        private void ProcessShellNotify(ClientStationEvent eventType)
        {
            switch (eventType)
            {
                case ClientStationEvent.PostLogout:
                    KillAlertConfirmationForm();
                    break;
            }
        }

        private void OnClientsUpdated()
        {
            try
            {
                if (_clientInformation != null && _clientInformation.ClientInfo != null)
                    _account = _clientInformation.ClientInfo.DefaultAccountId;

                if (!string.IsNullOrEmpty(_account))
                    onAccountReady();
                else
                    throw new Exception($"Unable to retrieve the user's default account. ClientID: {ClientStation.Shell.Connection.ClientId}.");
            }
            catch (Exception e)
            {
                ExceptionHandling.HandleException(e);
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed && disposing)
            {
                _pASystemWideVariables = null;

                if (_alertRefreshTimer != null)
                {
                    _alertRefreshTimer.Tick -= _alertRefreshTimer_Tick;
                    _alertRefreshTimer.Dispose();
                    _alertRefreshTimer = null;
                }

                if (_shell != null)
                {
                    _shell.Connection.ServerEventMessageReceived -= Connection_ServerEventMessageReceived;
                    _shell.Connection.ConnectionStateChanged -= Connection_ConnectionStateChanged;

                    _shell.LanguageChanged -= _shell_LanguageChanged;
                    _shell.LocaleChanged -= _shell_LocaleChanged;
                    _shell.Notification -= _shell_Notification;

                    _shell = null;
                }

                if (_clientInformation != null)
                {
                    _clientInformation.UnsubscribeAll(this);
                    _clientInformation.Dispose();
                    _clientInformation = null;
                }

                if (_managementServiceWrapper != null)
                {
                    _managementServiceWrapper.PingCompleted -= _managementServiceWrapper_PingCompleted;
                    _managementServiceWrapper.ConnectionStatusChanged -= _managementServiceWrapper_ConnectionStatusChanged;
                    _managementServiceWrapper.Dispose();
                    _managementServiceWrapper = null;
                }

                KillAlertConfirmationForm();

                _pASystemWideVariables = null;
            }
            _disposed = true;
        }
        #endregion

        //for test only
        [Conditional("DEBUG")]
        public void RaiseConnection_ServerEventMessageReceived(string text)
        {
            var e = new ServerEventMessageEventArgs(new ServerEventMessage(NotificationMessageTypes.Alart, "PA", 1,1,1,1, "1", DateTime.UtcNow.ToString(), text));

            Connection_ServerEventMessageReceived(this, e);
        }

        public static PriceAlerterCommunication GetPriceAlerterCommunication(IShell shell)
        {
            return shell.Services.GetService<PriceAlerterCommunication>();
        }

        private ManagementServiceWrapper _managementServiceWrapper;
        private IShell _shell;
        private volatile bool _disposed;
        private AlertConfirmationForm _alertConfirmationForm;
        private volatile ConnectionStatus _connectionStatus;
        private PASystemWideVariables _pASystemWideVariables;
        private IClientInformation _clientInformation;
        private string _account;
        private Timer _alertRefreshTimer;
        private Stack<AlertTriggerInfo> _alertTriggerInfos;
    }
}
