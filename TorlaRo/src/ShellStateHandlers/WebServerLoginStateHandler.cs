using System;
using Dalneza.FrontEnd.ClientStation.ShellExtensions;
using log4net;

namespace Dalneza.FrontEnd.ClientStation.ShellStateHandlers
{
    /// <summary>
    /// Finalizes the web server login process.
    /// </summary>
    internal class WebServerLoginStateHandler : IStateHandlerExtension
    {
        /// <summary>
        /// Shell.
        /// </summary>
        private readonly IShell _shell;

        /// <summary>
        /// Logger.
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServerLoginStateHandler"/> class.
        /// </summary>
        /// <param name="shell">Shell object.</param>
        /// <param name="log">Logger.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="shell"/> is null.</exception>
        /// <exception cref="ArgumentNullException">If <paramref name="log"/> is null.</exception>
        public WebServerLoginStateHandler(IShell shell, ILog log)
        {
            // Both dependencies are required because HandleState uses them on every path.
            if (shell == null)
            {
                throw new ArgumentNullException("shell");
            }

            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            _shell = shell;
            _log = log;
        }

        #region IStateHandlerExtension Members

        /// <summary>
        /// Verifies if the application state fulfills the handler's requirements.
        /// </summary>
        /// <param name="extensionState">Application state.</param>
        /// <returns>
        /// Result of the verification.
        /// </returns>
        /// <exception cref="ArgumentNullException">If <paramref name="extensionState"/> is null.</exception>
        public bool IsValidState(StateHandlerExtensionState extensionState)
        {
            if (extensionState == null)
            {
                throw new ArgumentNullException("extensionState");
            }

            // The handler runs only once per login attempt: while pending, not yet completed, and
            // with a result set.
            if (!extensionState.ShellState.WebServerLoginPending ||   // Web server login not pending
                extensionState.ShellState.WebServerLoginCompleted ||   // Web server login already completed
                (extensionState.ShellState.WebServerLoginResult == WebLoginResult.None))   // We should have some result
            {
                return false;
            }            

            return true;
        }

        /// <summary>
        /// Handles the application state.
        /// </summary>
        /// <param name="extensionState">The application state to handle.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="extensionState"/> is null.</exception>
        public void HandleState(StateHandlerExtensionState extensionState)
        {
            if (extensionState == null)
            {
                throw new ArgumentNullException("extensionState");
            }

            // Finalize web server login process
            if (extensionState.ShellState.WebServerLoginResult == WebLoginResult.Succeeded)
            {
                // On success the status text is cleared; a later reconnect message may replace it.
                _shell.SetStatusText(string.Empty);
                _log.Info("WebServerLoginStateHandler.HandleState() - web server login succeeded.");

                // The home notification is sent only while connected, and only when this login was
                // started for the home check.
                if (!extensionState.ShellState.Disconnected && extensionState.ShellState.WebServerLoginTriggeresHome)
                {
                    // This must be sent before the flags are reset below, since reset clears
                    // WebServerLoginTriggeresHome.
                    _shell.Notify(_shell, new NotifyEventArgs(ClientStationEvent.WebServerCheckSucceededHome, null));  // It should be done before web login flag reset!
                }
            }
            else
            {
                // Any result other than Succeeded, including unexpected values, is treated as a
                // failure.
                _shell.SetStatusText(Resources.Shell.Strings.ErrorWebServerLoginFailed);
                _log.Warn(@"WebServerLoginStateHandler.StateHandler() - web server login failed (" + extensionState.ShellState.WebServerLoginResult + ").");
            }

            // Check disconnect flag
            if (extensionState.ShellState.Disconnected)
            {
                _shell.SetStatusText(Resources.Shell.Strings.StatusReconnected);
                _shell.Notify(_shell, new NotifyEventArgs(ClientStationEvent.ClientStationConnected, null));
            }

            // Resetting these flags and marking the login completed makes IsValidState return
            // false until a new login is pending.
            extensionState.ShellState.WebServerLoginTriggeresHome = false;
            extensionState.ShellState.Disconnected = false;
            extensionState.ShellState.WebServerLoginPending = false;
            extensionState.ShellState.WebServerLoginCompleted = true;
        }
        #endregion
    }
}
