/*
 * Reacts to events from the server connection in the main window: login progress, login success,
 * connect or login failures, the arrival of client, module, menu and other data, notification
 * messages and user access settings. Most handlers log the event through LogConnectionEvent, set
 * flags on the shared _state object and then call StateHandler, so the next startup step is
 * decided from those flags rather than inside the handler. Login outcomes branch on the login mode
 * or error code. Depending on the branch they show messages, open the settings dialog on a chosen
 * tab, call Login or Connect again, or close the application. _settings, _connectionManager and
 * _serverConnection are shared with the rest of the Shell partial class.
 */
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Authentication;
using Dalneza.FrontEnd.ClientStation.Properties;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Syncfusion.Windows.Forms.Tools;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.UI;
using System.Net.Sockets;
using log4net;
using Dalneza.FrontEnd.ClientStation;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Implements the main window of the application.
    /// </summary>
    internal partial class Shell:IShellMethods
    {
        /// <summary>
        /// Error codes compared with ConnectionErrorEventArgs.ErrorCode and passed to
        /// ShowLoginFailedWarning. The unchecked casts store hex values above int.MaxValue as
        /// negative ints, so the switch cases match the signed codes.
        /// </summary>
        private const int LoginErrorCouldNotConnect = unchecked((int)0x80040008);
        private const int LoginErrorIllegalLoginOrPassword = unchecked((int)0x80040009);
        private const int LoginErrorAlreadyLoggedIn = unchecked((int)0x80040012);
        private const int LoginErrorLockedOut = unchecked((int)0x80040016);
        private const int LoginErrorUserNotAllowed = unchecked((int)0x80040018);
        private const int LoginErrorUserNotAllowed2 = unchecked((int)0x80040019);
        private const int LoginErrorCouldNotConnect2 = unchecked((int)0x80040050);
        private const int LoginErrorSessionKeyDecryptionFailed = unchecked((int)0x80090005);
        private const int LoginErrorSessionKeyDecryptionFailed2 = unchecked((int)0x80090009);

        #region  Communication events

        /// <summary>
        /// Runs when the server accepts a login. It sets up reconnection, logs the session's
        /// encryption and mode, and handles the key maintenance and trial modes. For the successful
        /// modes it stores the session identity in the settings, and at the end it marks the login
        /// as completed and calls StateHandler.
        /// </summary>
        private void serverConnection_LoginCompleted(object sender, EventArgs e)
        {
            // These reconnect settings are applied here, once a login has succeeded, which
            // switches automatic reconnection on from this point.
            _connectionManager.ReconnectWaitTime = 10;
            _connectionManager.MaxConnectAttempts = 100;
            _connectionManager.AutomaticReconnect = true;

            var loggedInMode = _serverConnection.LoggedInMode;
            LogConnectionEvent("LogInCompleted: " + loggedInMode);

            SetStatusText("");

            // A stored password is allowed only when the server is not in password-only mode.
            _settings.AllowStoredPassword = !_serverConnection.PasswordOnlyMode;
            _state.LoginInProgress = false;
            // LoginInProgress is cleared and LoginBeingProcessed is set while this handler runs.
            // The early returns after CloseApplication leave LoginBeingProcessed set.
            _state.LoginBeingProcessed = true;
            UpdateStatusBar();

            int encryptionStrength = 2;
            bool normalMode = loggedInMode == LoginMode.Normal;
            string encryptionInfo = "?";
            // encryptionInfo feeds only the log line below. For example, no encryption in
            // password-only mode logs "Pwd", and TLS12 logs "TLS".
            if (_serverConnection.Encryption == EncryptionMode.None)
            {
                if (_serverConnection.PasswordOnlyMode)
                    encryptionInfo = "Pwd";
                else
                    encryptionInfo = "None";
            }
            else if (_serverConnection.Encryption == EncryptionMode.Standard)
            {
                if (encryptionStrength == 0)
                    encryptionInfo = "N/A";
                else if (encryptionStrength == 1)
                    encryptionInfo = "Weak";
                else
                    encryptionInfo = "Strong";
            }
            else if (_serverConnection.Encryption == EncryptionMode.TLS12)
                encryptionInfo = "TLS";
            // modeInfo stays empty for Normal mode, so the log line names the mode only when it
            // differs, e.g. ", Mode: TrialExpired".
            string modeInfo = "";
            if (!normalMode)
                modeInfo = ", Mode: " + loggedInMode;
            s_infoLog.InfoFormat("Logged in as Client ID: '{0}', User ID: '{1}', Encryption: {2}{3}, ConnectionType={4}", _serverConnection.ClientId, _serverConnection.UserId, encryptionInfo, modeInfo, StringHelper.GetString(_serverConnection.ConnectionSettings.ConnectionType));
            s_infoLog.InfoFormat("Language Code: '{0}'", _serverConnection.LanguageCode);

            switch (loggedInMode)
            {
                case LoginMode.KeyMaintenanceSessionKeyMissing:
                case LoginMode.KeyMaintenanceInvalidSessionKey:
                case LoginMode.KeyMaintenanceNoSessionKeyOnServer:
                    // ShowingKeyGenDialogs keeps the key dialogs from being started again while
                    // they are already showing.
                    if (!_state.ShowingKeyGenDialogs)
                    {
                        ContactPointInfo url = ClientStation.Resources.GetContactPointInfo(ContactPointTypes.Home);
                        string text = "";
                        if (loggedInMode == LoginMode.KeyMaintenanceSessionKeyMissing)
                            text = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.LoginKMOnlyGenKey;
                        if (loggedInMode == LoginMode.KeyMaintenanceInvalidSessionKey)
                            text = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.LoginKMOnlyImportKey1;
                        // Only the missing-key and invalid-key modes set text, so only they take
                        // the settings dialog path. NoSessionKeyOnServer leaves text empty and
                        // falls to the else branch, which only shows an information message with a
                        // contact link.
                        if (text.Length > 0)
                        {
                            _state.ShowingKeyGenDialogs = true;
                            UserMessage.Information(ContactPointHelper.DisplayText(text, url));
                            // The settings dialog opens on the KeyManagement tab, with an array of
                            // the other tabs. Cancelling it closes the application instead of
                            // going on to log in.
                            DialogResult result = ShowSettingsDialog(Dialogs.OptionsForm.OptionTab.KeyManagement, new Dialogs.OptionsForm.OptionTab[]
                            {
                                Dialogs.OptionsForm.OptionTab.Connection,
                                Dialogs.OptionsForm.OptionTab.Security,
                                Dialogs.OptionsForm.OptionTab.Orders,
                                Dialogs.OptionsForm.OptionTab.Confirmations
                            });
                            _state.ShowingKeyGenDialogs = false;
                            if (result == DialogResult.Cancel)
                            {
                                CloseApplication();
                                return;
                            }
                            else
                                text = "";
                        }
                        else if (loggedInMode == LoginMode.KeyMaintenanceNoSessionKeyOnServer)
                        {
                            text = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.LoginKMOnlyKeyNotAuth1;
                            UserMessage.Information(ContactPointHelper.ContactText(text, url), ContactPointHelper.LinkText(url), ContactPointHelper.LinkUrl(url));
                        }
                        // After either key path a fresh Login is started, and cancelling that
                        // login also closes the application.
                        if (Login() == DialogResult.Cancel)
                        {
                            CloseApplication();
                            return;
                        }
                    }
                    break;
            }

            // Trial expiry is reported as a warning but still counts as a logged-in mode in the
            // switch below.
            if (loggedInMode == LoginMode.TrialExpired)
            {
                ContactPointInfo contactInfo = ClientStation.Resources.GetContactPointInfo(ContactPointTypes.Support);
                UserMessage.Warning(ContactPointHelper.ContactText(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.LoginTrialExpired1, contactInfo), ContactPointHelper.LinkText(contactInfo), ContactPointHelper.LinkUrl(contactInfo));
            }

            switch (loggedInMode)
            {
                // The key maintenance modes are not in this list, so they do not set
                // PreviouslyLoggedIn or copy the session identity into the settings here.
                case LoginMode.Normal:
                case LoginMode.ForceLogon:
                case LoginMode.FallBackLogon:
                case LoginMode.TrialExpired:
                case LoginMode.AccountCreated:
                case LoginMode.SingleSignOn:
                case LoginMode.AccountVerificationRequired:
                    _state.PreviouslyLoggedIn = true;
                    _settings.SetApplicationSettings();

                    _settings.SessionId = _serverConnection.SessionId;
                    _settings.ClientId = _serverConnection.ClientId;
                    _settings.UserId = _serverConnection.UserId;
                    _settings.AuthenticationType = _serverConnection.AuthenticationType;

                    // The authentication service URL is computed from _settings after the session,
                    // client, user and authentication type fields above have been copied into it.
                    _settings.ActiveAuthenticationServiceUrl = Sso.GetBaseUrl(_settings);

                    // After a disconnect, the web server login state is reset to its initial
                    // values for the new session.
                    if (_state.Disconnected)
                    {
                        _state.WebServerLoginPending = false;
                        _state.WebServerLoginResult = WebLoginResult.None;
                        _state.WebServerLoginCompleted = false;
                    }
                    break;
            }

            // The key upgrade path asks two questions, then deletes the existing key pair before
            // generating a new one. Login runs again only if the delete succeeded, whether or not
            // generation then worked.
            if (loggedInMode == LoginMode.Normal && encryptionStrength != 2 && (UserMessage.AskQuestion(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ShellWeakKey, false, false) == DialogResult.Yes))
            {
                ContactPointInfo contactInfo = ClientStation.Resources.GetContactPointInfo(ContactPointTypes.Home);
                if (DialogResult.Yes == UserMessage.AskQuestion(ContactPointHelper.DisplayText(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ShellWarnUpgradeKey1, contactInfo), false, false))
                {
                    if (_serverConnection.DeleteKeyPair())
                    {
                        if (_serverConnection.GenerateNewKeyPair())
                        {
                            UserMessage.Information(ContactPointHelper.ContactText(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.OptionsKeyGenerated1, contactInfo), ContactPointHelper.LinkText(contactInfo), ContactPointHelper.LinkUrl(contactInfo));
                        }
                        else
                        {
                            ClientStation.Log.Error("KeyManagement: Could not generate new key pair");
                            UserMessage.Error(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.OptionsKeyGenerateError);
                        }
                        Login();
                    }
                    else
                    {
                        ClientStation.Log.Error("KeyManagement: Could not delete key pair");
                        UserMessage.Error(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.OptionsKeyDeleteError);
                    }
                }
            }

            // Both flags are updated before StateHandler runs, so it sees the login as finished.
            _state.LoginBeingProcessed = false;
            _state.LoginCompleted = true;
            StateHandler();
        }

        /// <summary>
        /// Maps each progress state to status bar text. Connecting, and Identifying on a push
        /// server connection, show the connecting text; Initial and other Identifying cases clear
        /// the text; every other state shows the login-in-progress text.
        /// </summary>
        private void serverConnection_LoginProgressReceived(object sender, ConnectionStatusEventArgs e)
        {
            LogConnectionEvent("LoginProgress: " + e.Text);

            switch (e.StatusCode)
            {
                case ConnectionState.Initial:
                    SetStatusText("");
                    break;
                case ConnectionState.Connecting:
                    SetStatusText(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.StatusConnecting);
                    break;
                case ConnectionState.Identifying:
                    if (_serverConnection.ConnectionSettings.ConnectionType == ConnectionType.PushServer)
                    {
                        SetStatusText(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.StatusConnecting);
                    }
                    else
                    {
                        SetStatusText("");
                    }
                    break;
                default:
                    SetStatusText(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.StatusLoginInProgress);
                    break;
            }

            // On progress, the login failed form is closed and LoginFailedReceivedCounter is reset
            // to 0, so the next failure counts as the first again in LoginFailedTryAgain.
            CloseLoginFailedForm();

            _state.LoginFailedReceivedCounter = 0;
            StateHandler();
        }

        
        /// <summary>
        /// Handles a failed connect or login according to its error code. Credential errors clear
        /// the stored password and warn the user, connection errors offer the connection settings
        /// and a retry, and session key errors send the user to key management. Unknown errors show
        /// a generic error once for each run of failures.
        /// </summary>
        private void serverConnection_ConnectingOrLoginFailed(object sender, ConnectionErrorEventArgs e)
        {
            // The ConnectDataUpdated handler is detached first, so connect data stops reaching
            // this window for the failed attempt.
            _serverConnection.ConnectDataUpdated -= serverConnection_ConnectDataUpdated;

            // The code is printed as eight lowercase hex digits, e.g.
            // LoginErrorIllegalLoginOrPassword is logged as "0x80040009".
            LogConnectionEvent("ConnectingOrLoginFailed (0x" + e.ErrorCode.ToString("x8", CultureInfo.InvariantCulture) + "): " + e.Text);
           
            UpdateStatusBar();
            SetStatusText("");
            Cursor = Cursors.Default;

            // When the connection is disconnected and automatic reconnect is on, the handler
            // returns here. No dialog is shown, LoginInProgress is left unchanged and StateHandler
            // is not called.
            if (_serverConnection.StatusCode == ConnectionState.Disconnected && _connectionManager.AutomaticReconnect)
                return;

            _state.LoginInProgress = false;

            switch (e.ErrorCode)
            {
                case LoginErrorIllegalLoginOrPassword:
                    // The password is cleared and saved, so the stored settings no longer hold the
                    // rejected password. The lockout case below does the same.
                    _settings.Password = "";
                    _settings.SetApplicationSettings();
                    LoginFailedWarnAndRetry(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.LoginFailedIllegalLoginOrPassword, e.ErrorCode, ContactPointTypes.ForgottonPassword);
                    break;

                case LoginErrorLockedOut:
                    _settings.Password = "";
                    _settings.SetApplicationSettings();
                    LoginFailedWarnAndRetry(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.LoginFailedLockedOut1, e.ErrorCode, ContactPointTypes.Support);
                    break;

                case LoginErrorAlreadyLoggedIn:
                    // A failure that follows a reconnect uses a different message text; both texts
                    // have e.Text formatted into them.
                    if (_state.LastLoginWasAReconnect)
                        LoginFailedWarnAndRetry(string.Format(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ReLoginFailedUserAlreadyLoggedIn1, e.Text), e.ErrorCode, ContactPointTypes.Support);
                    else
                        LoginFailedWarnAndRetry(string.Format(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.LoginFailedUserAlreadyLoggedIn1, e.Text), e.ErrorCode, ContactPointTypes.Support);
                    break;

                // For these two codes the server's own text is shown, with no contact link.
                case LoginErrorUserNotAllowed:
                case LoginErrorUserNotAllowed2:
                    LoginFailedWarnAndRetry(e.Text, e.ErrorCode, ContactPointTypes.None);
                    break;

                case LoginErrorCouldNotConnect:
                case LoginErrorCouldNotConnect2:
                case (int)SocketError.TimedOut:
                case (int)SocketError.ConnectionRefused:
                case (int)SocketError.HostUnreachable:
                case (int)SocketError.HostNotFound:
                case (int)SocketError.NoData:
                    {
                        // The login form is disposed before the error is shown. The lambda passed
                        // to UserMessage.Error opens the settings on the Connection tab and turns
                        // OK into Retry; any other result is passed back unchanged.
                        DisposeLoginForm();
                        DialogResult result = UserMessage.Error(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ErrorConnecting, new Exception(e.Text), Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ChangeConnectionSettings, null, () =>
                            {
                                DialogResult tempResult = ShowSettingsDialog(Dialogs.OptionsForm.OptionTab.Connection, new Dialogs.OptionsForm.OptionTab[]
                                {
                                    Dialogs.OptionsForm.OptionTab.Security,
                                    Dialogs.OptionsForm.OptionTab.KeyManagement,
                                    Dialogs.OptionsForm.OptionTab.Orders,
                                    Dialogs.OptionsForm.OptionTab.Confirmations
                                });
                                if (tempResult == DialogResult.OK)
                                {
                                    return DialogResult.Retry;
                                }
                                return tempResult;
                            });
                        // Retry reconnects using the connection settings'
                        // CloseApplicationOnLoginFailed value. Any other answer closes the
                        // application, but only if no login has succeeded before.
                        if (result == DialogResult.Retry)
                        {
                            Connect(_serverConnection.ConnectionSettings.CloseApplicationOnLoginFailed);
                        }
                        else if (!_state.PreviouslyLoggedIn)
                        {
                            CloseApplication();
                        }
                    }
                    // This case returns without calling StateHandler, unlike the cases that break.
                    return;

                case LoginErrorSessionKeyDecryptionFailed:
                case LoginErrorSessionKeyDecryptionFailed2:
                    // Session key errors first log out, then warn with the Home contact point,
                    // then open key management. Cancelling there, or cancelling the Login that
                    // follows, closes the application.
                    ClientStation.Log.Warn("ConnectingOrLoginFailed: Could not decrypt session key. Key may be missing or not activated");
                    Logout(WorkspaceCloseOption.None);
                    ShowLoginFailedWarning(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.LoginFailedSessionKeyMismatch1, e.ErrorCode, ContactPointTypes.Home);
                    if (DialogResult.Cancel == ShowSettingsDialog(Dialogs.OptionsForm.OptionTab.KeyManagement, new Dialogs.OptionsForm.OptionTab[]
                            {
                                Dialogs.OptionsForm.OptionTab.Connection,
                                Dialogs.OptionsForm.OptionTab.Security,
                                Dialogs.OptionsForm.OptionTab.Orders,
                                Dialogs.OptionsForm.OptionTab.Confirmations
                            }))
                    {
                        CloseApplication();
                        return;
                    }
                    else
                    {
                        if (Login()==DialogResult.Cancel)
                        {
                            CloseApplication();
                            return;
                        }
                    }
                    break;

                default:
                    // Only the first failure of a run shows the error dialog. Later calls only
                    // raise the counter until it is reset below.
                    _state.UnknownErrorMessageCounter++;
                    if (_state.UnknownErrorMessageCounter == 1)
                    {
                        ClientStation.Log.Warn(string.Format("ConnectingOrLoginFailed: '{0}', error code: (0x{1})", e.Text, e.ErrorCode.ToString("x8", CultureInfo.InvariantCulture)));
                        CloseLoginFailedForm();
                        DisposeLoginForm();
                        // The login failed form, the login form and the connection are all closed
                        // before the error is shown.
                        if (_serverConnection != null)
                            _serverConnection.LogOut();
                        DialogResult result = UserMessage.Error(Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ErrorConnecting, new Exception(e.Text), Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.ChangeConnectionSettings, null, () =>
                        {
                            DialogResult tempResult = ShowSettingsDialog(Dialogs.OptionsForm.OptionTab.Connection, new Dialogs.OptionsForm.OptionTab[]
                            {
                                Dialogs.OptionsForm.OptionTab.Security,
                                Dialogs.OptionsForm.OptionTab.KeyManagement,
                                Dialogs.OptionsForm.OptionTab.Orders,
                                Dialogs.OptionsForm.OptionTab.Confirmations
                            });
                            if (tempResult == DialogResult.OK)
                            {
                                return DialogResult.Retry;
                            }
                            return tempResult;
                        });
                        // A count above 1 means more failures were reported before this point. The
                        // total is logged, and then the counter is reset to 0.
                        if (_state.UnknownErrorMessageCounter > 1)
                            ClientStation.Log.Info(string.Format("User resumes from {0} calls to Shell.serverConnection_ConnectingOrLoginFailed()", _state.UnknownErrorMessageCounter));
                        _state.UnknownErrorMessageCounter = 0;
                        Logout(WorkspaceCloseOption.None);
                        // Retry returns right after Connect, and closing the application also
                        // returns. Otherwise execution falls through to StateHandler.
                        if (result==DialogResult.Retry)
                        {
                            Connect(_serverConnection.ConnectionSettings.CloseApplicationOnLoginFailed);
                            return;
                        }
                        else if (!_state.PreviouslyLoggedIn)
                        {
                            CloseApplication();
                            return;
                        }
                    }
                    break;
            }
            StateHandler();
        }

        /// <summary>
        /// The first client list event only sets ClientListUpdateReceived and calls StateHandler.
        /// Every later event rebuilds the module list if one exists, refreshes the menu if it is
        /// initialized, closes views of modules no longer listed and raises ClientTreeUpdated.
        /// </summary>
        private void clientInformation_RefreshClients(object sender, EventArgs e)
        {
            LogConnectionEvent("ClientListUpdated");

            if (_state.ClientListUpdateReceived)
            {
                //When the client list has been updated there may also be a new module list.

                ICollection<ModuleItem> closeModules = null;
                if (_state.ModuleListCreated)
                {
                    // The old module collection is read before CreateModuleList replaces it. It is
                    // then passed, together with the new collection, to Algorithms.Subtraction to
                    // get closeModules.
                    var oldMenuItems = _moduleHandler.Modules;
                    _moduleHandler.CreateModuleList(_serverConnection.ModuleList, _serverConnection.MenuItemList, _noUpgrade);
                    closeModules = Algorithms.Subtraction<ModuleItem>(oldMenuItems, _moduleHandler.Modules);
                }

                if (_state.MenuInitialized)
                    RefreshMenu();

                //and close views of any removed modules
                if (closeModules != null && closeModules.Count > 0)
                {
                    // Views are looked up tab by tab, and the closing below runs for each tab that
                    // has a view. The closing itself is keyed by the module item, not by the tab.
                    foreach (TabPageAdv tab in TabViews.TabPages)
                    {
                        var view = GetViewOnTab(tab);
                        if (view != null)
                        {
                            foreach (var item in closeModules)
                            {
                                //NOTE: for singleTracker modules we might have to close more than one view, so loop here
                                IModule m;
                                // The do-while ends only when GetModuleInstance returns null, so
                                // Host.Close must remove the instance it closes or this loop will
                                // not end.
                                do
                                {
                                    m = GetModuleInstance(item);
                                    if (m != null)
                                    {
                                        m.Host.Close(m);
                                    }
                                } while (m != null);
                            }
                        }
                    }
                }

                // ClientTreeUpdated is raised on every later update, even when no module was
                // removed.
                Notify(this, new NotifyEventArgs(ClientStationEvent.ClientTreeUpdated));
            }
            else
            {
                _state.ClientListUpdateReceived = true;
                StateHandler();
            }
        }

        /// <summary>
        /// Like the handlers below it, this one only records in _state that the data has arrived
        /// and then calls StateHandler.
        /// </summary>
        private void serverConnection_ModuleListUpdated(object sender, EventArgs e)
        {
            LogConnectionEvent("ModuleListUpdated");

            _state.ModuleListUpdatedReceived = true;
            StateHandler();
        }

        private void serverConnection_InstrumentBitmapUpdated(object sender, EventArgs e)
        {
            LogConnectionEvent("InstrumentBitmapUpdated");

            _state.InstrumentBitmapReceived = true;
            StateHandler();
        }

        private void serverConnection_MenuStructureUpdated(object sender, EventArgs e)
        {
            LogConnectionEvent("MenuStructureUpdated");

            _state.MenuStructureUpdatedReceived = true;
            StateHandler();
        }

        private void serverConnection_ClientProductAreaDataUpdated(object sender, EventArgs e)
        {
            LogConnectionEvent("ClientProductAreaDataUpdated");

            _state.ClientProductAreaDataUpdatedReceived = true;
            StateHandler();
        }

        private void serverConnection_ReleaseNotesUpdated(object sender, EventArgs e)
        {
            LogConnectionEvent("ReleaseNotesUpdated");

            _state.ReleaseNotesUpdatedReceived = true;
            StateHandler();
        }

        /// <summary>
        /// Routes a notification by kind. Warnings that need confirmation open a modal margin call
        /// form. Trade confirmations are deduplicated and shown with flood limiting, and client
        /// responses are queued once per message id. All other messages are listed, unless they are
        /// remote broadcasts while broadcasts are disabled.
        /// </summary>
        private void serverConnection_NotificationMessageReceived(object sender, NotificationMessageEventArgs e)
        {
            LogConnectionEvent("NotificationMessage");

            if (e.Message.IsWarning && e.Message.IsConfirmationRequired)//MARGIN CALL ONLY
            {
                ClientStation.Log.Info("Margin call: " + e.Message.Text.FirstLine());
                Notify(this, new NotifyEventArgs(ClientStationEvent.MarginCallMessageReceived, e.Message));
                var form = new Dialogs.MarginCallForm(this, _serverConnection);
                form.AddMessage(e.Message);
                form.DisplayMessages();
                // ShowDialog blocks this handler until the margin call form is closed.
                form.ShowDialog(this);
            }
            else if (e.Message.IsTradeConfirmation)
            {
                // A confirmation already in the list is only logged and not shown again, but it is
                // still checked against the notify-pending list below.
                if (_tradeConfirmations.Contains(e.Message))
                {
                    ClientStation.Log.Info("Trade confirmation already displayed: Account ID: " + e.Message.AccountId + ", Order ID: " + e.Message.OrderId.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    ClientStation.Log.Info("Trade confirmation: Account ID: " + e.Message.AccountId + ", Order ID: " + e.Message.OrderId.ToString(CultureInfo.InvariantCulture));
                    _tradeConfirmations.Add(e.Message);
                    // tc is the gap since the last confirmation that passed the check below. With
                    // gaps of 200 ms the flood count rises 1, 2, 3, 4, 5, and at 5 the display
                    // test fails because the gap is under 1000 ms. A gap of 1000 ms or more resets
                    // the count to 0.
                    TimeSpan tc = e.Message.ReceivedTime - _lastTradeConfirmationReceivedTime;
                    if (tc.TotalMilliseconds < 1000.0)
                        _tradeConfirmationFloodCount++;
                    else
                        _tradeConfirmationFloodCount = 0;
                    // Confirmations are shown only when they are not suspended and one of these
                    // holds: the user setting is on, the pending list has reached
                    // MaxPendingTradeConfirmations, or the confirmation form is already visible.
                    if (!_state.SuspendTradeConfirmations && (
                        _settings.ShowTradeConfirmations ||
                        _tradeConfirmations.Count >= MaxPendingTradeConfirmations ||
                        (_tradeConfirmationForm != null && _tradeConfirmationForm.Visible)))
                    {
                        if (_tradeConfirmations.Count > 0 && (tc.TotalMilliseconds > 1000.0 || _tradeConfirmationFloodCount < 5)) DisplayTradeConfirmations();
                        // The time is updated only inside this branch. While confirmations are
                        // suspended or hidden, the next gap is measured from the last confirmation
                        // that passed the check.
                        _lastTradeConfirmationReceivedTime = e.Message.ReceivedTime;
                    }
                    UpdateStatusBar();
                    UpdateUIState();
                }
                // Every trade confirmation, new or repeated, appears at most once in the
                // notify-pending list.
                if (!_tradeConfirmationsNotifyPending.Contains(e.Message))
                    _tradeConfirmationsNotifyPending.Add(e.Message);
            }
            else if (e.Message.IsClientResponse)
            {
                // A client response is skipped if it is the one being handled now, or if a message
                // with the same id is already queued.
                bool active = _state.ClientResponseBeingHandled == e.Message.MessageId;
                if (!active)
                {
                    bool queued = _clientResponseMessages.Any(o => o.MessageId == e.Message.MessageId);
                    if (!queued)
                        _clientResponseMessages.Enqueue(e.Message);
                }
            }
            else
            {
                ClientStation.Log.Debug("Notification message: " + e.Message.Text.FirstLine());
                // Remote broadcasts pass only when BroadcastEnabled is set. They also raise
                // BroadcastMessageReceived before being added to the displayed list.
                if (e.Message.MessageType != NotificationMessageTypes.RemoteBroadcast || _settings.BroadcastEnabled)
                {
                    if (e.Message.MessageType == NotificationMessageTypes.RemoteBroadcast)
                    {
                        Notify(this, new NotifyEventArgs(ClientStationEvent.BroadcastMessageReceived, e.Message));
                    }

                    _notificationMessages.Add(e.Message);
                    DisplayNotificationMessages();
                }
            }
        }

        private void serverConnection_TradeActionCompleted(object sender, TradeActionCompletedEventArgs e)
        {
            // Each completed trade action passes its instrument to AddMRUInstrument when an
            // instrument handler exists.
            LogConnectionEvent("TradeActionCompleted, instrument: " + e.Instrument.Symbol);
            if (_instrumentHandler != null)
                _instrumentHandler.AddMRUInstrument(e.Instrument);
        }

        /// <summary>
        /// Shows the forced disconnect text as an information message. If the message returns
        /// Abort, ShowingDisconnectInfo stays true and StateHandler is skipped.
        /// </summary>
        private void serverConnection_DisconnectInfoReceived(object sender, DisconnectInfoEventArgs e)
        {
            string text = string.Format(CultureInfo.CurrentCulture, Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings.MessageLoginForcedDisconnect, e.Text);

            _state.ShowingDisconnectInfo = true;

            DialogResult res = UserMessage.Information(text);
            if (res == DialogResult.Abort)
                return;

            _state.ShowingDisconnectInfo = false;

            StateHandler();
        }

        /// <summary>
        /// Works out the auto logout setting. If the server does not let it be off, it is enabled.
        /// Otherwise a user-changed setting is disabled only when its timeout is 0, and an
        /// unchanged setting follows the server default: a default of 0 minutes disables it, and 30
        /// enables it.
        /// </summary>
        private void serverConnection_UserAccessInformationUpdated(object sender, EventArgs e)
        {
            UserAccessInformation uai = _serverConnection.UserAccessInformation;
            _autoLogoutDisabledOnServer = uai.AutoLogoutDisabledOnServer;

            if (!uai.AutoLogoutCanBeOff)
            {
                _settings.AutoLogoutEnabled = true;
            }
            else
            {
                if (_settings.AutoLogoutUserChanged)
                {
                    if (_settings.AutoLogoutTimeout == 0)
                    {
                        _settings.AutoLogoutEnabled = false;
                    }
                }
                else
                {
                    if (uai.AutoLogoutDefaultMinutes == 0)
                    {
                        _settings.AutoLogoutEnabled = false;
                    }
                    else
                    {
                        _settings.AutoLogoutEnabled = true;
                    }
                }
            }
            // A timeout of 0 is left as it is. Any other value goes through MathHelper.Clamp with
            // the server's minimum and maximum minutes before _autoLogoutTimeMSecs is recomputed.
            if (_settings.AutoLogoutTimeout != 0)
            {
                _settings.AutoLogoutTimeout = MathHelper.Clamp(_settings.AutoLogoutTimeout, uai.AutoLogoutMinMinutes, uai.AutoLogoutMaxMinutes);
            }

            _autoLogoutTimeMSecs = UpdateAutoLogoutTimeMSecs();
        }

        #endregion Communication events

        #region CallbackForm event handling

        /// <summary>
        /// Both cache update handlers only call StateHandler again.
        /// </summary>
        private void InstrumentCache_InstrumentCacheUpdated(object sender, EventArgs e)
        {
            StateHandler();
        }

        private void AlgorithmicOrderStrategiesCache_AlgorithmicOrderStrategiesCacheUpdated(object sender, EventArgs e)
        {
            StateHandler();
        }


        #endregion CallbackForm event handling

        /// <summary>
        /// Shows a login warning with a contact link. When the contact point lacks a link text or
        /// URL, it falls back to the Faq_Url resource, with parameters added that carry the error
        /// code and the source "Login".
        /// </summary>
        private void ShowLoginFailedWarning(string warningText, int errorCode, ContactPointTypes contactType)
        {
            ContactPointInfo contactInfo = ClientStation.Resources.GetContactPointInfo(contactType);
            string contactLinkText=ContactPointHelper.LinkText(contactInfo);
            string contactLinkUrl=ContactPointHelper.LinkUrl(contactInfo);
            if (string.IsNullOrEmpty(contactLinkText) || string.IsNullOrEmpty(contactLinkUrl))
            {
                string contactUrl = ClientStation.Resources.GetString("Faq_Url");
                if (!string.IsNullOrEmpty(contactUrl))
                {
                    // Only for this help desk URL is a question or folder parameter chosen from
                    // the error code. Other URLs get only the error code and source parameters.
                    if (contactUrl.Contains("helpdesk.example"))
                    {
                        switch (errorCode)
                        {
                            case LoginErrorIllegalLoginOrPassword:
                                Util.AddUrlParameter(ref contactUrl, "Question", "139");
                                break;
                            case LoginErrorAlreadyLoggedIn:
                                Util.AddUrlParameter(ref contactUrl, "Question", "142");
                                break;
                            case LoginErrorSessionKeyDecryptionFailed:
                            case LoginErrorSessionKeyDecryptionFailed2:
                                Util.AddUrlParameter(ref contactUrl, "Question", "140");
                                break;
                            default:
                                Util.AddUrlParameter(ref contactUrl, "QuestionFolder", "51");
                                break;
                        }
                    }
                    // errorCode.ToString() gives a negative decimal for the constants above,
                    // because they have the high bit set.
                    Util.AddUrlParameter(ref contactUrl, "CSv2ErrorCode", errorCode.ToString());
                    Util.AddUrlParameter(ref contactUrl, "CSv2ErrorSource", "Login");
                }
                else
                    contactUrl = null;
                // If Faq_Url is empty, the link URL becomes null while the link text is still the
                // generic help text.
                contactLinkText = ClientStation.Strings.ClickHereToGetHelp;
                contactLinkUrl = contactUrl;
            }
            warningText = ContactPointHelper.ContactText(warningText, contactInfo);
            UserMessage.Warning(warningText, errorCode, contactLinkText, contactLinkUrl);
        }

        /// <summary>
        /// Every connection event is logged at debug level with the current status code. If the
        /// connection instance is null, a warning is logged instead.
        /// </summary>
        private void LogConnectionEvent(string text)
        {
            if (_serverConnection != null)
                ClientStation.Log.Debug("[ConnectionEvent] " + text + " [StatusCode: " + _serverConnection.StatusCode + "]");
            else
                ClientStation.Log.Warn("[ConnectionEvent] " + text + " connection instance is null.");
        }

        /// <summary>
        /// Shows login failed warning form, and ask if it should try to connect again
        /// </summary>
        /// <returns>False, if client should continue to try log in, true otherwise.</returns>
        private bool LoginFailedTryAgain()
        {
            // Counts failures since the last progress event. Only the first failure, and only when
            // no form exists, shows the dialog; later failures return true without asking.
            _state.LoginFailedReceivedCounter++;

            if (_state.LoginFailedReceivedCounter == 1 && _loginFailedForm == null)
            {
                _loginFailedForm = new Dialogs.LoginFailedForm();
                DialogResult result = _loginFailedForm.ShowDialog(this);

                if (result == DialogResult.Cancel)
                {
                    ClientStation.Log.Error("serverConnection_LoginFailed: User cancels connection attempts.");
                    CloseLoginFailedForm();
                    if (_serverConnection != null)
                        _serverConnection.LogOut();
                    // On Cancel after an earlier successful login, the workspace is logged out but
                    // the method still returns true.
                    Logout(WorkspaceCloseOption.None);
                    if (!_state.PreviouslyLoggedIn)
                    {
                        CloseApplication();
                        return false;
                    }
                }
                else if (result == DialogResult.Abort)
                {
                    // Abort returns false without logging out or closing anything.
                    return false;
                }
            }
            return true;
        }

        private void LoginFailedWarnAndRetry(string warningText, int errorCode, ContactPointTypes contactType)
        {
            // BeginInvoke queues the call on the window's UI thread and returns at once, so the
            // warning and retry run after the current event handler has finished. The three
            // arguments are captured by the lambda.
            BeginInvoke(new MethodInvoker(() => HandleLoginFailedWarnAndRetry(warningText, errorCode, contactType)));
        }
    }
}
